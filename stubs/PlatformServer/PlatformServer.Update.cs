// Stand-in for the platform server: the update calls. The packages are the files of the package
// folder: "<productId>_<version>.zip" (e.g. DALMEVIA_iManager_1.5.0.zip) is a version of a product,
// "silent/<productId>_<version>.zip" (e.g. silent/DALMEVIA_iManager_1.5.0.3.zip) a silent upgrade
// of main version 1.5.0. Version, MD5, size and date are read from the files; an optional
// "<package>.txt" beside one holds its description, an optional "<package>.force" marks it forced.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public class Package
    {
        public string ProductId, File, FullPath, Md5, Description;
        public Version Version;
        public long Size;
        public DateTime Date;
        public bool Silent, IsForce;
    }

    public partial class PlatformServer
    {
        static readonly Regex PackageName = new Regex(@"^(?<id>.+)_(?<ver>\d+(\.\d+){1,3})\.zip$", RegexOptions.IgnoreCase);
        readonly Dictionary<string, Tuple<DateTime, long, string>> _md5Cache = new Dictionary<string, Tuple<DateTime, long, string>>();
        readonly List<JObject> _uploads = new List<JObject>();

        /// <summary>What clients uploaded through uploadClientSoftwareInfo.</summary>
        public IList<JObject> Uploads { get { lock (_uploads) return _uploads.ToList(); } }

        /// <summary>The packages in the folder now, oldest version first.</summary>
        public List<Package> Packages()
        {
            List<Package> list = new List<Package>();
            foreach (string path in Directory.GetFiles(PackageFolder, "*.zip", SearchOption.AllDirectories))
            {
                string rel = path.Substring(PackageFolder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                Match m = PackageName.Match(Path.GetFileName(path));
                bool silent = rel.StartsWith("silent/", StringComparison.OrdinalIgnoreCase);
                if (!m.Success || (rel.Contains("/") && !silent)) continue;
                FileInfo fi = new FileInfo(path);
                string txt = path + ".txt";
                list.Add(new Package
                {
                    ProductId = m.Groups["id"].Value,
                    Version = new Version(m.Groups["ver"].Value),
                    File = rel,
                    FullPath = path,
                    Size = fi.Length,
                    Date = fi.LastWriteTime,
                    Md5 = Md5Of(fi),
                    Silent = silent,
                    Description = System.IO.File.Exists(txt) ? System.IO.File.ReadAllText(txt).Trim() : "",
                    IsForce = System.IO.File.Exists(path + ".force"),
                });
            }
            return list.OrderBy(p => p.Version).ToList();
        }

        string Md5Of(FileInfo fi)
        {
            lock (_md5Cache)
            {
                if (_md5Cache.TryGetValue(fi.FullName, out var c) && c.Item1 == fi.LastWriteTimeUtc && c.Item2 == fi.Length)
                    return c.Item3;
            }
            string md5;
            using (MD5 alg = MD5.Create())
            using (FileStream fs = fi.OpenRead())
                md5 = string.Concat(alg.ComputeHash(fs).Select(b => b.ToString("X2")));
            lock (_md5Cache) _md5Cache[fi.FullName] = Tuple.Create(fi.LastWriteTimeUtc, fi.Length, md5);
            return md5;
        }

        /// <summary>Non-silent versions of a product newer than the given one (all when it is empty or not a version).</summary>
        public List<Package> NewerThan(string productId, string version)
        {
            Version.TryParse(version ?? "", out Version v);
            return Packages().Where(p => !p.Silent && string.Equals(p.ProductId, productId, StringComparison.OrdinalIgnoreCase) && (v == null || p.Version > v)).ToList();
        }

        Reply Download(string file)
        {
            Package p = Packages().FirstOrDefault(x => string.Equals(x.File, file, StringComparison.OrdinalIgnoreCase));
            return p == null ? Reply.Text("no such package: " + file, 404) : Reply.File(p.FullPath);
        }

        public string PackageUrl(Package p, string baseUrl) { return baseUrl + "packages/" + Uri.EscapeUriString(p.File); }

        /// <summary>A package as the client's AppServerInfoModel / AppUpdateInfoModel read it.</summary>
        public Dictionary<string, object> ProductInfo(Package p, string baseUrl)
        {
            string url = PackageUrl(p, baseUrl);
            string ver = p.Version.ToString();
            string date = p.Date.ToString("yyyy-MM-dd HH:mm:ss");
            string force = p.IsForce ? "Y" : "N";
            Dictionary<string, object> info = new Dictionary<string, object>
            {
                ["productId"] = p.ProductId, ["clientId"] = p.ProductId,
                ["productName"] = p.ProductId, ["productShowName"] = p.ProductId,
                ["productVersion"] = ver, ["clientVersion"] = ver,
                ["productMd5"] = p.Md5, ["md5"] = p.Md5,
                ["productSize"] = Math.Round(p.Size / 1048576.0, 2).ToString("0.##"),
                ["productDate"] = date, ["updateDate"] = date, ["createDate"] = date,
                ["productUpgradeUrl"] = url, ["productInstallUrl"] = url, ["url"] = url,
                ["description"] = p.Description, ["productRecord"] = p.Description, ["productPresent"] = p.Description,
                ["isForce"] = force, ["isforce"] = force,
                ["isLocalInstalled"] = "0",
            };
            AddProductSettings(p, info);
            return info;
        }

        /// <summary>143 channel: the newest silent upgrade of the main version the client names.</summary>
        [Call("silentUpgradeConfig", Auth = true)]
        Reply SilentUpgradeConfig(Call call)
        {
            JObject body = call.Json as JObject;
            if (!CheckSign(body))
                return Reply.Status143("400", "签名错误", null);
            string mainVer = (string)body["mainProductVersion"];
            Package p = Version.TryParse(mainVer ?? "", out Version main)
                ? Packages().LastOrDefault(x => x.Silent && x.Version.ToString().StartsWith(main + ".") && x.Version.ToString().Split('.').Length == main.ToString().Split('.').Length + 1)
                : null;
            if (p == null)
                return Reply.Status143("404", "无静默升级配置", new object[0]);
            return Reply.Status143("200", "成功", new[]
            {
                new { mainProductVersion = main.ToString(), slientUpgradePath = PackageUrl(p, call.BaseUrl), slientUpgradeVersion = p.Version.ToString(), md5 = p.Md5 }
            });
        }

        /// <summary>RequestData getUpdates {orgid, clientVersions[{clientId, clientVersion}]}: the newer versions of each, oldest first.</summary>
        [Business("getUpdates")]
        object GetUpdates(Call call, JToken content)
        {
            List<object> list = new List<object>();
            foreach (JToken cv in (content?["clientVersions"] as JArray) ?? new JArray())
                list.AddRange(NewerThan((string)cv["clientId"], (string)cv["clientVersion"]).Select(p => ProductInfo(p, call.BaseUrl)));
            return list;
        }

        /// <summary>RequestData getProduct [{productId, productVersion, productDate}]: the newest version of each product
        /// the client doesn't have (another version, or a newer date).</summary>
        [Business("getProduct")]
        object GetProduct(Call call, JToken content)
        {
            List<object> list = new List<object>();
            foreach (JToken item in (content as JArray) ?? new JArray())
            {
                Package p = NewerThan((string)item["productId"], null).LastOrDefault();
                DateTime.TryParse((string)item["productDate"], out DateTime had);
                if (p != null && (p.Version.ToString() != (string)item["productVersion"] || p.Date > had))
                    list.Add(ProductInfo(p, call.BaseUrl));
            }
            return list;
        }

        /// <summary>RequestData getAppStore {orgid}: the newest version of every product except the main app and the updater.</summary>
        [Business("getAppStore")]
        object GetAppStore(Call call, JToken content)
        {
            if (string.IsNullOrEmpty((string)content?["orgid"]))
                throw new BusinessException("0001", "orgid不能为空");
            return Packages().Where(p => !p.Silent && p.ProductId != "DALMEVIA_iManager" && p.ProductId != "DALMEVIA_Update")
                .GroupBy(p => p.ProductId).Select(g => ProductInfo(g.Last(), call.BaseUrl)).ToList();
        }

        /// <summary>GetServerUrl channel: AppBLL.UploadOrgidAppToServer posts {orgId, operatingSystem, clientSofts[...]}.</summary>
        [Call("uploadClientSoftwareInfo")]
        Reply UploadClientSoftwareInfo(Call call)
        {
            JObject body = call.Json as JObject;
            if (body == null || string.IsNullOrEmpty((string)body["orgId"]))
                return Reply.Status143("400", "orgId不能为空");
            lock (_uploads) _uploads.Add(body);
            return Reply.Status143("200", "成功");
        }

        /// <summary>AppBLL.DelOrgIDAppFromServer (an uninstall) ?orgId=..&amp;clientId=..: the app leaves what the company's clients reported.</summary>
        [Call("deleteClientSoftwareInfo")]
        Reply DeleteClientSoftwareInfo(Call call)
        {
            string orgId = call.Value("orgId"), clientId = call.Value("clientId");
            if (string.IsNullOrEmpty(orgId) || string.IsNullOrEmpty(clientId))
                return Reply.Status143("400", "orgId和clientId不能为空");
            lock (_uploads)
                foreach (JObject u in _uploads.Where(u => (string)u["orgId"] == orgId))
                    foreach (JToken s in ((u["clientSofts"] as JArray) ?? new JArray()).Where(s => (string)s["clientId"] == clientId).ToList())
                        s.Remove();
            return Reply.Status143("200", "成功");
        }
    }
}
