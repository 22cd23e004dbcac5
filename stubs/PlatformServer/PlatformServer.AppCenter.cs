// Stand-in for the platform server: the app-centre calls (011). RequestData getUpdateInfoAndAuth
// {orgid, clientVersions[{clientId, clientVersion}]} authorizes each app the package folder offers
// for the company (a trial, no purchase) and counts it as one download of that app; ProductRankingUrl
// ranks the offered apps by those downloads; ProductRecommendUrl lists the apps the caller recommends
// (RecommendedProducts), in that order. An optional "<package>.json" beside a package sets more of its
// fields, e.g. {"productInstallPath": "AppX\\AppX.exe", "platformVersion": "1.6.0", "productShowName": "..."}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly Dictionary<string, int> _appDownloads = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The product ids ProductRecommendUrl answers, in order.</summary>
        public List<string> RecommendedProducts { get; } = new List<string>();

        /// <summary>Fields from "&lt;package&gt;.json" (when there is one) over those read from the package file.</summary>
        void AddProductSettings(Package p, Dictionary<string, object> info)
        {
            string json = p.FullPath + ".json";
            if (!System.IO.File.Exists(json)) return;
            foreach (JProperty f in JObject.Parse(System.IO.File.ReadAllText(json)).Properties())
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
                list.Add(new
                {
                    OrgID = orgId, AppID = appId, IsCanTry = "1", IsShowPayButton = "0", PayButtonText = "", PayUrl = "",
                    IsShowPayHistoryButton = "0", PayHistoryButtonText = "", PayHistoryUrl = "", AppAuthorizeText = "试用",
                    IsAdventRemind = "0", IsStartSoftware = "1", ProductReminder = "",
                });
            }
            return list;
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
