// Stand-in for the platform server's feedback pages, which can't be had here: 017's 意见反馈 form (PanelAdvise,
// "{servicesName}feedback/index.aspx?username=..&nsrsbh=..&nsrlx=..&version=..") and 反馈列表 (MySuggestion, the
// "myworldurl" format: myworld/index.aspx). It is not those pages: a plain HTML page showing the values it was given.
// The system parameters servicesName and myworldurl point at it by default (PlatformServer.Settings.cs), and so does
// PopupWindowSize's URL, the page 007's MQTT notice popups open (notice/middle.html).
using System.Linq;
using System.Net;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        [Call("index.aspx")]
        [Call("middle.html")]
        Reply FeedbackPage(Call call)
        {
            string rows = string.Concat(call.Query.AllKeys.Where(k => k != null).Select(k =>
                "<tr><th>" + WebUtility.HtmlEncode(k) + "</th><td>" + WebUtility.HtmlEncode(call.Query[k]) + "</td></tr>"));
            return Reply.Text("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(call.Path)
                + "</title></head><body><p>" + WebUtility.HtmlEncode(call.Path) + "</p><table>" + rows + "</table></body></html>",
                200, "text/html; charset=utf-8");
        }
    }
}
