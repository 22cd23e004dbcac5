// Stand-in for the platform server: the service providers the main app's online-service / contact window
// (007 SelLocalAppForm, AppBLL.GetAppFacilitator) asks for with getFacilitatorList {clickType: "1" online
// service, "0" contact details}. It answers the providers a test adds (Facilitators) and, for a run, those of
// facilitators.json (a JSON array) in the package folder, in that order.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        /// <summary>The providers (FacilitatorModel's fields: facilitatorName, phone, email, address, contact,
        /// serviceUrl, windowWidth, windowHeigth, ...).</summary>
        public List<object> Facilitators { get; } = new List<object>();

        [Call("getFacilitatorList", Auth = true)]
        Reply GetFacilitatorList(Call call)
        {
            if (!CheckSign(call.Json as JObject) || call.Value("clickType") == null)
                return Reply.Status143("400", "签名错误或缺少clickType", null);
            return Reply.Status143("200", "成功", WithFile(Facilitators, "facilitators.json"));
        }
    }
}
