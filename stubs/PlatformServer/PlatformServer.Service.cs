// Stand-in for the platform server: the service providers the main app's online-service / contact window
// (007 SelLocalAppForm, AppBLL.GetAppFacilitator) asks for with getFacilitatorList {clickType: "1" online
// service, "0" contact details}. It answers the providers a test adds (Facilitators) and, for a run, those of
// facilitators.json (a JSON array) in the package folder, in that order; it counts the clicks of each clickType.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly Dictionary<string, int> _facilitatorClicks = new Dictionary<string, int>();

        /// <summary>The providers (FacilitatorModel's fields: facilitatorName, phone, email, address, contact,
        /// serviceUrl, windowWidth, windowHeigth, ...).</summary>
        public List<object> Facilitators { get; } = new List<object>();

        /// <summary>How often getFacilitatorList was asked with clickType.</summary>
        public int FacilitatorClicks(string clickType)
        {
            lock (_facilitatorClicks) return _facilitatorClicks.TryGetValue(clickType, out int n) ? n : 0;
        }

        [Call("getFacilitatorList", Auth = true)]
        Reply GetFacilitatorList(Call call)
        {
            string clickType = call.Value("clickType");
            if (!CheckSign(call.Json as JObject) || clickType == null)
                return Reply.Status143("400", "签名错误或缺少clickType", null);
            lock (_facilitatorClicks)
            {
                _facilitatorClicks.TryGetValue(clickType, out int n);
                _facilitatorClicks[clickType] = n + 1;
            }
            List<JToken> list;
            lock (Facilitators) list = Facilitators.Select(f => JToken.FromObject(f)).ToList();
            string file = Path.Combine(PackageFolder, "facilitators.json");
            if (File.Exists(file))
                list.AddRange(JArray.Parse(File.ReadAllText(file)));
            return Reply.Status143("200", "成功", list);
        }
    }
}
