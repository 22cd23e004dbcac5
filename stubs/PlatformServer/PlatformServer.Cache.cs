// Stand-in for the platform server: what the client caches at start-up, after login and on its main page.
// getAreaList / getGroupList (002 DataCacheBLL, before login) answer the areas and tax offices the caller adds
// (AddArea, AddGroup) changed since the client's newest updateTime; RequestData getClientSofts (AppBLLNew's
// sync after login) answers the apps a company's clients reported through uploadClientSoftwareInfo (less those
// an uninstall took away, deleteClientSoftwareInfo); getAdUrl
// (016's carousel) answers the ads of Ads for the user; GetCommonProblemList (016's FAQ and its search) the
// problems AddProblem put in the area, GetCommonProblemByContent one of them; getIndustryList (005's company details)
// the industries AddIndustry put under a parent code. For a run, the areas, tax offices, ads, problems and industries
// of areas.json, groups.json, ads.json, problems.json and industries.json in the package folder (JSON arrays of
// records with the same fields) are answered too, read per call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly List<Dictionary<string, string>> _areas = new List<Dictionary<string, string>>();
        readonly List<Dictionary<string, string>> _groups = new List<Dictionary<string, string>>();
        readonly List<Dictionary<string, object>> _problems = new List<Dictionary<string, object>>();
        readonly List<Dictionary<string, object>> _industries = new List<Dictionary<string, object>>();

        /// <summary>The ads getAdUrl answers: each one's fields as the client's ADInfo names them; "userid" is whose it is.</summary>
        public List<Dictionary<string, string>> Ads { get; } = new List<Dictionary<string, string>>();

        static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

        /// <summary>An area (parentCode "000000" for a province).</summary>
        public void AddArea(string areaCode, string areaName, string parentCode)
        {
            string now = Now();
            lock (_areas) _areas.Add(new Dictionary<string, string> { { "areaCode", areaCode }, { "areaName", areaName }, { "areaShortName", areaName },
                { "areaSuperCode", parentCode }, { "isValidate", "1" }, { "createTime", now }, { "updateTime", now } });
        }

        /// <summary>A tax office (parentId "00000000000" for a province's office) in an area.</summary>
        public void AddGroup(string groupId, string groupName, string parentId, string areaCode)
        {
            string now = Now();
            lock (_groups) _groups.Add(new Dictionary<string, string> { { "groupId", groupId }, { "groupName", groupName }, { "groupShort", groupName },
                { "groupParent", parentId }, { "areaCode", areaCode }, { "isValidate", "1" }, { "createTime", now }, { "updateTime", now } });
        }

        /// <summary>A common problem of an area; returns its id.</summary>
        public string AddProblem(string areaCode, string title, string content, int clickAmount)
        {
            string id = Guid.NewGuid().ToString("N"), now = Now();
            lock (_problems) _problems.Add(new Dictionary<string, object> { { "ID", id }, { "AreaCode", areaCode }, { "Title", title }, { "Content", content },
                { "ClickAmount", clickAmount }, { "CreateDate", now }, { "Operators", "admin" }, { "publishDate", now } });
            return id;
        }

        /// <summary>An industry (parentCode "000000" for a top-level one).</summary>
        public void AddIndustry(int industryCategoryID, string industryCategoryName, string parentCode)
        {
            lock (_industries) _industries.Add(new Dictionary<string, object> { { "industryCategoryID", industryCategoryID },
                { "industryCategoryName", industryCategoryName }, { "pIndustryCode", parentCode } });
        }

        /// <summary>The records added here and those of the package folder's file (a JSON array; what a record leaves
        /// out is taken from defaults, given the file's time).</summary>
        List<T> WithFile<T>(List<T> records, string file, Func<string, object> defaults = null)
        {
            List<T> all;
            lock (records) all = records.ToList();
            string path = Path.Combine(PackageFolder, file);
            if (!File.Exists(path))
                return all;
            string time = File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (JObject r in JArray.Parse(File.ReadAllText(path)))
            {
                JObject o = defaults == null ? new JObject() : JObject.FromObject(defaults(time));
                o.Merge(r);
                all.Add(o.ToObject<T>());
            }
            return all;
        }

        /// <summary>{managerId, updateTime}: the records changed at or after updateTime.</summary>
        Reply ChangedSince(Call call, List<Dictionary<string, string>> records, string file)
        {
            if (!CheckSign(call.Json as JObject))
                return Reply.Status143("400", "签名错误", null);
            DateTime.TryParse(call.Value("updateTime"), out DateTime since);
            return Reply.Status143("200", "成功", WithFile(records, file, t => new { isValidate = "1", createTime = t, updateTime = t })
                .Where(r => DateTime.Parse(r["updateTime"]) >= since).ToList());
        }

        [Call("getAreaList", Auth = true)]
        Reply GetAreaList(Call call) { return ChangedSince(call, _areas, "areas.json"); }

        [Call("getGroupList", Auth = true)]
        Reply GetGroupList(Call call) { return ChangedSince(call, _groups, "groups.json"); }

        /// <summary>EnterpriseBLL.GetIndustryCategories: {pIndustryCode, type}; the industries under that code.</summary>
        [Call("getIndustryList", Auth = true)]
        Reply GetIndustryList(Call call)
        {
            string parent = call.Value("pIndustryCode");
            if (!CheckSign(call.Json as JObject) || parent == null)
                return Reply.Status143("400", "签名错误或缺少pIndustryCode", null);
            return Reply.Status143("200", "成功", WithFile(_industries, "industries.json").Where(i => Convert.ToString(i["pIndustryCode"]) == parent).ToList());
        }

        /// <summary>RequestData getClientSofts {orgid, osName}: the newest version each app was reported with for the company.</summary>
        [Business("getClientSofts")]
        object GetClientSofts(Call call, JToken content)
        {
            string orgId = (string)content?["orgid"];
            if (string.IsNullOrEmpty(orgId))
                throw new BusinessException("0001", "orgid不能为空");
            return Uploads.Where(u => (string)u["orgId"] == orgId).SelectMany(u => (u["clientSofts"] as JArray) ?? new JArray())
                .GroupBy(s => (string)s["clientId"]).Select(g => new { clientId = g.Key, clientVersion = (string)g.Last()["clientVersion"] }).ToList();
        }

        /// <summary>?orgId=..&amp;userId=..: the user's ads.</summary>
        [Call("getAdUrl")]
        Reply GetAdUrl(Call call)
        {
            string userId = call.Value("userId") ?? "";
            return Reply.Json(new { SUCCESS = "成功", message = "", ERROR = "", ads = WithFile(Ads, "ads.json").Where(a => (a.ContainsKey("userid") ? a["userid"] : "") == userId).ToList() });
        }

        /// <summary>?keyWords=..&amp;areaCode=..: the area's problems whose title or content holds the key words (all for none).</summary>
        [Call("GetCommonProblemList")]
        Reply GetCommonProblemList(Call call)
        {
            string area = call.Value("areaCode") ?? "", words = call.Value("keyWords") ?? "";
            return Reply.Json(new { SUCCESS = "成功", ERROR = "", data = Problems().Where(p => (string)p["AreaCode"] == area
                && (((string)p["Title"]).Contains(words) || ((string)p["Content"]).Contains(words))).ToList() });
        }

        List<Dictionary<string, object>> Problems()
        {
            return WithFile(_problems, "problems.json", t => new { ClickAmount = 0, CreateDate = t, Operators = "admin", publishDate = t });
        }

        /// <summary>Form id=..: one problem in the detail's fields.</summary>
        [Call("GetCommonProblemByContent")]
        Reply GetCommonProblemByContent(Call call)
        {
            string id = call.Value("id");
            Dictionary<string, object> p = Problems().FirstOrDefault(x => (string)x["ID"] == id);
            if (p == null)
                return Reply.Json(new { SUCCESS = "", ERROR = "没有该问题" });
            return Reply.Json(new { SUCCESS = "成功", ERROR = "", data = new { id, title = p["Title"], content = p["Content"], clickAmount = p["ClickAmount"],
                createDate = p["CreateDate"], updateDate = p["CreateDate"], operators = p["Operators"], publishDate = p["publishDate"] } });
        }
    }
}
