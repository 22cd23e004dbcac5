// Stand-in for the platform server: the main app's (007) calls. getNavList answers the navigation list
// (the plug-ins of this build by their dll and class names, given out of pluginIndex order), getPsystemValueByKey
// a system parameter (PopupWindowSize: the popup window sizes and the message middle page, by default the plain
// page of PlatformServer.Feedback.cs on the host the client reached), getPopupWindowCount
// how many popups to show for an occasion (none until SetPopups says so), logout forgets the caller's tokens;
// upLoadTaxDisc keeps a tax disk's record (its certificate password and port) in the records of PlatformServer.TaxDisc.cs,
// getTaxDiscByDiscNo answers it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly Dictionary<string, string> _systemParams = new Dictionary<string, string>();
        readonly Dictionary<string, object> _popups = new Dictionary<string, object>();

        /// <summary>Sets a system parameter's value (a JSON string for PopupWindowSize).</summary>
        public void SetSystemParam(string key, string value)
        {
            lock (_systemParams) _systemParams[key] = value;
        }

        /// <summary>Sets the popups to show for openType (1 start, 2 individual login, 3 manager login, 4 before a video).</summary>
        public void SetPopups(string openType, int centerCount, int cornerCount, string url)
        {
            lock (_popups) _popups[openType] = new { centerCount, cornerCount, url, openType };
        }

        /// <summary>The navigation list: the browser pages (type 1) and this build's plug-in dlls (type 3: 016, 005, 011, 017).</summary>
        public static object[] NavList(string baseUrl)
        {
            return new object[]
            {
                Nav(8, "regUser", "注册", 1, "", "", baseUrl + "h5/register.html", "0"),
                Nav(2, "MyVALMENO", "办税服务", 3, "DALMEVIA.VALMENO", "DALMEVIA.VALMENO.Plugin.PluginEntry", "", "0"),
                Nav(1, "CEFMainPage", "首页", 1, "", "", baseUrl + "h5/index.html", "0"),
                Nav(5, "UserCenter", "用户中心", 3, "DALMEVIA.VALMENO.Plugin.UserCenter", "DALMEVIA.VALMENO.Plugin.PluginEntry", "", "1"),
                Nav(7, "loginUser", "登录", 1, "", "", baseUrl + "h5/login.html", "0"),
                Nav(4, "ERevenue", "电子税务局", 1, "", "", baseUrl + "h5/etax.html", "0"),
                Nav(3, "AppCenter", "应用中心", 3, "DALMEVIA.VALMENO.Plugin.AppCenter", "DALMEVIA.VALMENO.Plugin.PluginEntry", "", "0"),
                Nav(6, "我要反馈", "我要反馈", 3, "DALMEVIA.VALMENO.Plugin.My366", "DALMEVIA.VALMENO.Plugin.PluginEntry", "", "1"),
            };
        }

        static object Nav(int index, string name, string title, int type, string dll, string cls, string url, string needLogin)
        {
            return new
            {
                pluginID = index,
                pluginName = name,
                pluginClass = cls,
                pluginTitle = title,
                pluginType = type,
                pluginUrl = url,
                pluginDll = dll,
                pluginIndex = index,
                isNeedLogin = needLogin,
                CanCloseMainApp = "1",
            };
        }

        [Call("getNavList", Auth = true)]
        Reply GetNavList(Call call)
        {
            if (!CheckSign(call.Json as JObject))
                return Reply.Status143("400", "签名错误", null);
            return Reply.Status143("200", "成功", NavList(call.BaseUrl));
        }

        [Call("getPsystemValueByKey", Auth = true)]
        Reply GetSystemValueByKey(Call call)
        {
            string key = call.Value("key");
            string value;
            lock (_systemParams)
            {
                if (key == null || !_systemParams.TryGetValue(key, out value) && (value = DefaultSystemParam(key, call)) == null)
                    return Reply.Status143("0", "没有该参数：" + key, null);
            }
            return Reply.Status143("200", "成功", new { value });
        }

        [Call("getPopupWindowCount", Auth = true)]
        Reply GetPopupWindowCount(Call call)
        {
            string openType = call.Value("openType");
            object data;
            lock (_popups)
            {
                if (openType == null || !_popups.TryGetValue(openType, out data))
                    data = new { centerCount = 0, cornerCount = 0, url = "", openType };
            }
            return Reply.Status143("200", "成功", data);
        }

        /// <summary>Forgets the caller's token pair: it must get new tokens (getJwt) to go on.</summary>
        [Call("logout", Auth = true)]
        Reply Logout(Call call)
        {
            string access = call.Header("accessToken");
            lock (_tokens) _tokens.RemoveAll(t => t.Access == access);
            return Reply.Status143("200", "退出成功", null);
        }

        /// <summary>TaxDiscBLL.UpLoadTaxDisc: {taxpayerId, discType, userPwd, discNo, discPort}.</summary>
        [Call("upLoadTaxDisc", Auth = true)]
        Reply UpLoadTaxDisc(Call call)
        {
            string discNo = call.Value("discNo");
            if (string.IsNullOrEmpty(discNo) || string.IsNullOrEmpty(call.Value("taxpayerId")))
                return Reply.Status143("0", "税盘编号和纳税人识别号不能为空", null);
            lock (_taxDiscs)
            {
                Dictionary<string, string> disc;
                if (!_taxDiscs.TryGetValue(discNo, out disc)) _taxDiscs[discNo] = disc = new Dictionary<string, string> { { "discNo", discNo }, { "Status", "1" } };
                disc["TaxpayerId"] = call.Value("taxpayerId");
                disc["DiscType"] = call.Value("discType");
                disc["CertificatePwd"] = call.Value("userPwd");
                disc["Port"] = call.Value("discPort");
            }
            return Reply.Status143("200", "上传成功", null);
        }

        /// <summary>TaxDiscBLL.GetTaxDiscByDiscIdNew: {taxpayerId, discNo}; data is the list of matching records.</summary>
        [Call("getTaxDiscByDiscNo", Auth = true)]
        Reply GetTaxDiscByDiscNoNew(Call call)
        {
            string discNo = call.Value("discNo"), taxpayerId = call.Value("taxpayerId");
            lock (_taxDiscs)
            {
                Dictionary<string, string> disc;
                bool found = discNo != null && _taxDiscs.TryGetValue(discNo, out disc) && (string.IsNullOrEmpty(taxpayerId) || disc["TaxpayerId"] == taxpayerId);
                return Reply.Status143("200", "成功", found ? new[] { new Dictionary<string, string>(_taxDiscs[discNo]) } : new Dictionary<string, string>[0]);
            }
        }
    }
}
