// Stand-in for the platform server: the app-centre calls (011). RequestData getUpdateInfoAndAuth
// {orgid, clientVersions[{clientId, clientVersion}]} gives the company's power over each app the package folder
// offers (as openProductUpgradeBusiness does) and counts it as one download of that app; ProductRankingUrl
// ranks the offered apps by those downloads; ProductRecommendUrl lists the apps the caller recommends
// (RecommendedProducts), in that order. An optional "<package>.json" beside a package sets more of its
// fields, e.g. {"productInstallPath": "AppX\\AppX.exe", "platformVersion": "1.6.0", "productShowName": "..."}.
// Opening an app (AppOpenClose.OpenAppFullNew): openProductUpgradeBusiness answers the app's role for the company
// (the installed version's package, or the newer one with productUpgrade "1"; the json may set productReminder and
// productTryReminderMessage) and its power: unpaid, a company that has neither tried nor bought the app is reminded
// and may not start it but may try it (AppOpenForm); in the trial ZXTFPGL_SQRJSYJC granted, or bought (only a test's
// AddPurchase says so), it starts. GetAppStartParameter its start parameters (isNewVersion "1" for the newest
// version, isTaxDisc "0" unless the json says "1"), and the tirip service ZXTFPGL_SQRJSYJC (AppOpenForm's trial)
// grants a company one trial of an app and refuses a second.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly Dictionary<string, int> _appDownloads = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _appTrials = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _appPurchases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Marks the company as having bought the app (for tests; nothing else does).</summary>
        public void AddPurchase(string orgId, string appId)
        {
            lock (_appTrials) _appPurchases.Add(orgId + "/" + appId);
        }

        /// <summary>The company's power over the app, as the role's fields, from the trial (ZXTFPGL_SQRJSYJC) and purchase
        /// (AddPurchase) records: unpaid, a company with neither is reminded and may try the app but not start it.</summary>
        Dictionary<string, string> Power(string orgId, string appId)
        {
            bool bought, tried;
            lock (_appTrials)
            {
                bought = _appPurchases.Contains(orgId + "/" + appId);
                tried = _appTrials.Contains(orgId + "/" + appId);
            }
            string neither = bought || tried ? "0" : "1";
            return new Dictionary<string, string>
            {
                ["isAdventRemind"] = neither, ["isTry"] = neither, ["isStartSoftware"] = neither == "1" ? "0" : "1",
                ["isPurchase"] = bought ? "1" : "0", ["isPay"] = "0", ["isPayHistory"] = "0",
            };
        }

        const string UnpaidReminder = "该应用需要试用或购买后才能使用。";

        /// <summary>The product ids ProductRecommendUrl answers, in order.</summary>
        public List<string> RecommendedProducts { get; } = new List<string>();

        /// <summary>Fields from "&lt;package&gt;.json" (when there is one) over those read from the package file; not the
        /// company's power over the app, which only the trial and purchase records give.</summary>
        void AddProductSettings(Package p, Dictionary<string, object> info)
        {
            string json = p.FullPath + ".json";
            if (!System.IO.File.Exists(json)) return;
            string[] power = { "isAdventRemind", "isStartSoftware", "isTry", "isPay", "isPurchase" };
            foreach (JProperty f in JObject.Parse(System.IO.File.ReadAllText(json)).Properties().Where(f => !power.Contains(f.Name)))
                info[f.Name] = (string)f.Value;
        }

        [Business("getUpdateInfoAndAuth")]
        object GetUpdateInfoAndAuth(Call call, JToken content)
        {
            string orgId = (string)content?["orgid"];
            if (string.IsNullOrEmpty(orgId))
                throw new BusinessException("0001", "orgid不能为空");
            List<object> list = new List<object>();
            foreach (JToken cv in (content["clientVersions"] as JArray) ?? new JArray())
            {
                string appId = (string)cv["clientId"];
                if (NewerThan(appId, null).Count == 0) continue;
                lock (_appDownloads) _appDownloads[appId] = (_appDownloads.TryGetValue(appId, out int n) ? n : 0) + 1;
                Dictionary<string, string> power = Power(orgId, appId);
                list.Add(new
                {
                    OrgID = orgId, AppID = appId, IsCanTry = power["isTry"], IsShowPayButton = "0", PayButtonText = "", PayUrl = "",
                    IsShowPayHistoryButton = "0", PayHistoryButtonText = "", PayHistoryUrl = "",
                    AppAuthorizeText = power["isPurchase"] == "1" ? "已购买" : power["isStartSoftware"] == "1" ? "试用中" : "未购买",
                    IsAdventRemind = power["isAdventRemind"], IsStartSoftware = power["isStartSoftware"], ProductReminder = power["isTry"] == "1" ? UnpaidReminder : "",
                });
            }
            return list;
        }

        /// <summary>AppBLL.GetOpenAppRole posts {ClientID, Ver, orgID, userId, ...}: the app's AppServerInfoModel for the company.</summary>
        [Call("openProductUpgradeBusiness")]
        Reply OpenProductUpgrade(Call call)
        {
            string appId = call.Value("ClientID"), ver = call.Value("Ver"), orgId = call.Value("orgID");
            List<Package> versions = NewerThan(appId, null), newer = NewerThan(appId, ver);
            if (versions.Count == 0 || string.IsNullOrEmpty(orgId))
                return Reply.Json(new { SUCCESS = "", ERROR = "1", MESSAGE = "应用不存在", list = new object[0] });
            Dictionary<string, object> info = ProductInfo(newer.Count > 0 ? newer.Last() : versions.LastOrDefault(p => p.Version.ToString() == ver) ?? versions.Last(), call.BaseUrl);
            Dictionary<string, string> power = Power(orgId, appId);
            foreach (KeyValuePair<string, string> f in new Dictionary<string, string> { { "productReminder", power["isTry"] == "1" ? UnpaidReminder : "" }, { "productTryReminderMessage", "" } })
                if (!info.ContainsKey(f.Key)) info[f.Key] = f.Value;
            info["productUpgrade"] = newer.Count > 0 ? "1" : "0";
            foreach (KeyValuePair<string, string> f in power)
                info[f.Key] = f.Value;
            return Reply.Json(new { SUCCESS = "成功", ERROR = "", MESSAGE = "", list = new[] { info } });
        }

        /// <summary>AppBLL.GetAppStartParameter ?userId=..&amp;userType=..&amp;productId=..&amp;productVersion=..&amp;orgId=..</summary>
        [Call("GetAppStartParameter", Auth = true)]
        Reply GetAppStartParameter(Call call)
        {
            string appId = call.Value("productId"), ver = call.Value("productVersion");
            Package p = NewerThan(appId, null).LastOrDefault(x => x.Version.ToString() == ver);
            if (p == null)
                return Reply.Json(new { type = "ERROR", message = "应用版本不存在" });
            string isNewVersion = NewerThan(appId, ver).Count == 0 ? "1" : "0";
            object isTaxDisc;
            ProductInfo(p, call.BaseUrl).TryGetValue("isTaxDisc", out isTaxDisc);
            string parameter = string.Format(isNewVersion == "1" ? "u:{0},o:{1}" : "{0} {1}", call.Value("userId"), call.Value("orgId"));
            return Reply.Json(new { type = "SUCCESS", message = "成功", data = new { parameter, isNewVersion, isTaxDisc = (string)isTaxDisc == "1" ? "1" : "0" } });
        }

        /// <summary>AppBLL.AppTry (MSGROOT: TAXPAYERID, ORGID, PRODUCTID, ...): a company's one trial of an app.</summary>
        [Tirip("ZXTFPGL_SQRJSYJC")]
        string AppTry(Call call, XElement content)
        {
            string orgId = (string)content.Element("ORGID"), appId = (string)content.Element("PRODUCTID");
            if (string.IsNullOrEmpty(orgId) || NewerThan(appId, null).Count == 0)
                throw new BusinessException("10000401", "应用或企业不存在");
            lock (_appTrials)
                if (!_appTrials.Add(orgId + "/" + appId))
                    throw new BusinessException("10000402", "该企业已试用过此应用，请购买后使用");
            return null;
        }

        /// <summary>The newest version of each offered app (not the main app or the updater).</summary>
        List<Package> OfferedApps()
        {
            return Packages().Where(p => !p.Silent && p.ProductId != "DALMEVIA_iManager" && p.ProductId != "DALMEVIA_Update")
                .GroupBy(p => p.ProductId, StringComparer.OrdinalIgnoreCase).Select(g => g.Last()).ToList();
        }

        [Call("ProductRankingUrl")]
        Reply ProductRanking(Call call)
        {
            List<object> list;
            lock (_appDownloads)
                list = OfferedApps().Select(p => new { p, n = _appDownloads.TryGetValue(p.ProductId, out int n) ? n : 0 })
                    .OrderByDescending(x => x.n).Select(x => (object)new { product = ProductInfo(x.p, call.BaseUrl), downloadCount = x.n }).ToList();
            return Reply.Json(new { STATUS = "200", MESSAGE = "成功", list });
        }

        [Call("ProductRecommendUrl")]
        Reply ProductRecommend(Call call)
        {
            List<Package> offered = OfferedApps();
            List<object> list = RecommendedProducts
                .Select(id => offered.FirstOrDefault(p => string.Equals(p.ProductId, id, StringComparison.OrdinalIgnoreCase)))
                .Where(p => p != null).Select(p => (object)new { product = ProductInfo(p, call.BaseUrl) }).ToList();
            return Reply.Json(new { STATUS = "200", MESSAGE = "成功", list });
        }
    }
}
