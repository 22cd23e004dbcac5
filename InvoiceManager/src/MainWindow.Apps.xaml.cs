/*
 * Connects web pages running in embedded Chromium (CefSharp) windows to native desktop actions:
 * opening links and popup windows, and installing, upgrading, opening and uninstalling local apps.
 * Most app operations deserialize a JSON request, do the work (often through a modal setup dialog
 * or a process launch), then report back through fireAngularEvent. That method builds a
 * window.fireAngularEvent script call and sends it to the main page and app center plugins. Popup
 * windows are tracked in browserList by window ID and are owned by the shared cover window, which
 * the mouse, size and location handlers keep matched to this window's bounds. Timer and socket
 * callbacks run off the UI thread and go through the dispatcher before touching controls.
 */
namespace DALMEVIA.VALMENO.MainApp
{
    using CefSharp;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using DALMEVIA.DAL;
    using DALMEVIA.VALMENO.BLL;
    using DALMEVIA.VALMENO.BLL.Common;
    using DALMEVIA.VALMENO.BLL.Model;
    using DALMEVIA.VALMENO.BLL.Update;
    using DALMEVIA.VALMENO.Common.Controls;
    using DALMEVIA.VALMENO.Common.CEFLibrary;
    using DALMEVIA.VALMENO.Framework;
    using DALMEVIA.VALMENO.Framework.EventPublish;
    using DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin;

    public partial class MainWindow : Window, IMainForm
    {
        /// <summary>
        /// Forwards a click on the start-server element to startcerCheckClick with a null sender
        /// and null args, so that handler must not rely on either argument.
        /// </summary>
        private void startServer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startcerCheckClick(null, null);
        }

        public void SetPublishMsg(string str_notice)
        {
            // Publishes the notice text through the shared Prism event aggregator; subscribers to
            // PublishNoticeInfoEvent receive the raw string, and nothing comes back to the caller.
            EventAggregatorRepository eventAggregatorRepository = EventAggregatorRepository.GetInstance();
            eventAggregatorRepository.eventAggregator.GetEvent<PublishNoticeInfoEvent>().Publish(str_notice);
        }

        private void OpenLinkWithSystemBrowser(string address)
        {
            // The address is passed to Process.Start as it is, so it opens outside the
            // application, in whatever the system starts for that target, rather than in the
            // embedded browser window used below.
            Process.Start(address);
        }

        private void OpenLinkWithDALMEVIABrowser(string address)
        {
            // One embedded browser window is created on first use and then reused, so later links
            // load into the same window instead of opening new ones.
            if (dalmeviaBrowser == null)
                dalmeviaBrowser = new CEFWebBrowser(address, true);
            else
            {
                dalmeviaBrowser.LoadNewPage(address, true);
            }
            
            // Making the cover window the owner keeps the browser above it; Activate brings it
            // forward, and resetting WindowState to Normal restores it if the user had minimized
            // it.
            dalmeviaBrowser.Owner = _coverWindow;
            dalmeviaBrowser.Show();
            dalmeviaBrowser.Activate();
            dalmeviaBrowser.WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// 打开cef窗口
        /// </summary>
        /// <param name="param"></param>
        private void OpenCEFWindow(String param)
        {
            // The whole request is queued on the window's dispatcher without waiting, so the
            // caller returns before the popup exists, and any deserialization error is raised on
            // the UI thread instead of reaching the caller.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                popupWindowModel popupWindow = JsonConvert.DeserializeObject<popupWindowModel>(param);
                if (browserList.Count > 0)
                {
                    // A request whose popwindowType and openLocation both match an already open
                    // popup is merged into it with AddWindowData; the return only leaves this
                    // lambda, so no new window or cover is created.
                    foreach (var item in browserList)
                    {
                        var cefwindow = item.Value;
                        if (popupWindow.popJson.popwindowType == cefwindow.windowType && popupWindow.openLocation == cefwindow.openLocation)
                        {
                            cefwindow.AddWindowData(popupWindow);
                            cefwindow.Focus();
                            return;
                        }
                    }
                }
                // openLocation "1" marks a centred popup that needs the full-screen cover shown
                // first; GetCenterWindowCount counts windows by the same value.
                if (popupWindow.openLocation == "1")
                {
                    OpenFullScreenCover();// 打开遮罩窗口
                }
                DALMEVIA.VALMENO.MainApp.Notice.CEFWindow newcefwindow = new DALMEVIA.VALMENO.MainApp.Notice.CEFWindow();
                newcefwindow.SetWindowData(popupWindow);
                newcefwindow.Show();
                // Owner is assigned after Show. The new window is then registered under its
                // _windowID so that CloseCEFWindow and SetPopwindowHeader can find it later.
                newcefwindow.Owner = _coverWindow;// 设置遮罩为cefwindow的owner
                newcefwindow.Activate();
                browserList.Add(newcefwindow._windowID, newcefwindow);
            }));
        }

        /// <summary>
        /// 获取中心打开的cef页面的数量
        /// </summary>
        /// <returns></returns>
        private int GetCenterWindowCount()
        {
            // Counts only entries whose window and current model are non-null and whose
            // openLocation is "1"; for example, three open popups with locations "1", "2" and "1"
            // give 2.
            if (browserList == null || browserList.Count == 0)
            {
                return 0;
            }
            // 获取中心打开的cef页面
            return browserList.Where(t => t.Value != null && t.Value.currentModel != null && t.Value.currentModel.openLocation == "1").Count();
        }

        /// <summary>
        /// 关闭cef窗口
        /// </summary>
        /// <param name="windowID"></param>
        private void CloseCEFWindow(String windowID)
        {
            // An unknown ID does nothing. The lookup happens on the calling thread, while closing
            // the window, disposing its Chromium browser, removing the entry and hiding the cover
            // are queued in that order on the application dispatcher.
            if (browserList.Keys.Contains(windowID))
            {
                var closeWindow = browserList[windowID];
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    closeWindow.Close();
                    closeWindow.browser.browser.Dispose();
                    browserList.Remove(windowID);
                    HideFullScreenCover();// 关闭遮罩窗口
                }));
            }
        }

        /// <summary>
        /// 设置cef对话框是否显示标题栏
        /// </summary>
        /// <param name="windowID">cef对话框id</param>
        /// <param name="isshow">是否显示标题栏（0不显示，1显示）</param>
        /// <param name="caption">标题栏对话框的标题</param>
        private void SetPopwindowHeader(String windowID, string isshow, string caption)
        {
            if (browserList.Keys.Contains(windowID))
            {
                // The looked-up window stays open here; SetVisible receives the caption first and
                // the show flag second, which is the reverse of this method's parameter order.
                var closeWindow = browserList[windowID];
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    closeWindow.SetVisible(caption, isshow);
                }));
            }
        }
        /// <summary>
        /// 传参工具方法
        /// </summary>
        /// <param name="method">方法名字</param>
        /// <param name="code">返回码</param>
        /// <param name="msg">操作信息</param>
        /// <param name="body">传的参数</param>
        /// <param name="sendPlugins">发送目标</param>
        public void fireAngularEvent(string method, string code, string msg, string body, List<IPlugin> sendPlugins)
        {
            // RunJS is looked up by reflection with a single string parameter, so every plugin in
            // sendPlugins must expose a RunJS(string) method.
            Type[] method1ParamTypes = { "1".GetType() };
            // method, code and msg are JSON-serialized so that quotes inside them are escaped. For
            // example, method "updateAppInfo", code "200", msg "ok" and an empty body produce
            // window.fireAngularEvent("updateAppInfo",[{"code":"200","msg":"ok","data":""}]).
            object[] method1Paras = {
             "window.fireAngularEvent(" +
                                       JsonConvert.SerializeObject(method) + ",[{\"code\":" + JsonConvert.SerializeObject(code) + ",\"msg\":" + JsonConvert.SerializeObject(msg) + ",\"data\":" + ToScriptJson(body) + "}])" };
            // The same script string goes to each plugin in list order; a null list throws before
            // any plugin runs.
            foreach (var item in sendPlugins)
            {
                var plugin = item;
                ReflectionService.ReflectInvokeMethod(plugin, "RunJS", method1ParamTypes, method1Paras);
            }
        }

        /// <summary>
        /// Decides how the body appears after "data": in the script. Null or empty becomes an empty
        /// string literal. Text that parses as JSON is re-emitted in compact form, so {"a": 1}
        /// becomes {"a":1}. Anything else, such as abc, becomes the quoted string "abc".
        /// </summary>
        private static string ToScriptJson(string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                return "\"\"";
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(body)))
                {
                    // With DateParseHandling.None, date-like strings keep the exact text they
                    // arrived with instead of being parsed and rewritten in another date format.
                    reader.DateParseHandling = DateParseHandling.None;
                    return JToken.ReadFrom(reader).ToString(Formatting.None);
                }
            }
            catch (JsonException)
            {
                // Json.NET parse failures derive from JsonException, so non-JSON text lands here
                // and is embedded as a quoted, escaped string instead of breaking the script.
                return JsonConvert.SerializeObject(body);
            }
        }
        #region 安装业务方法
        /// <summary>
        /// 安装应用
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="isFromOpenApp"></param>
        /// <returns></returns>
        private bool InstallApp(String appInfo, bool isFromOpenApp)
        {
            AppInfoModel model = JsonConvert.DeserializeObject<AppInfoModel>(appInfo);
            // The outcome of every branch below goes to both the main page plugin and the app
            // center plugin.
            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);
            // Only productType "1" is actually installed, through a modal setup dialog whose
            // _downloadResult explains any failure.
            if (model.productType == "1")
            {
                AppSetupForm form = new AppSetupForm(model, false);
                bool? result = form.ShowDialog();
                ResultTypeEnum rtype = form._downloadResult;
                string code = "";
                string msg = "";
                // ShowDialog returns a nullable bool, so any result other than true, including
                // null, counts as failure. The download result then picks the code: NetError gives
                // 301, MD5Error 302 and Error 303; anything else gives 304 with the enum name
                // appended to the message.
                if (result == true)
                {
                    code = "200";
                    msg = "安装成功";
                }
                else
                {
                    if (rtype == ResultTypeEnum.NetError)
                    {
                        code = "301";
                        msg = "服务器连接异常,请您先检查网络状态！";
                    }
                    else if (rtype == ResultTypeEnum.MD5Error)
                    {
                        code = "302";
                        msg = "失败,MD5校验不通过";
                    }
                    else if (rtype == ResultTypeEnum.Error)
                    {
                        code = "303";
                        msg = "下载失败,请检查网络状态！";
                    }
                    else
                    {
                        code = "304";
                        msg = "安装失败！" + rtype.ToString();
                    }
                }
                // Both outcomes send the same install body with the app ID and local version; only
                // the code, the message and the return value differ.
                if (result == true)
                {
                    fireAngularEvent("updateAppInfo", code, msg, "{" +
                    "\"opeModel\":\"install\"," +
                    "\"productId\":\"" + model.AppID + "\"," +
                    "\"productVersion\":\"" + model.LocalVer + "\"" +
                    "}", sendPlugins);
                    return true;
                }
                else
                {
                    fireAngularEvent("updateAppInfo", code, msg, "{" +
                    "\"opeModel\":\"install\"," +
                    "\"productId\":\"" + model.AppID + "\"," +
                    "\"productVersion\":\"" + model.LocalVer + "\"" +
                    "}", sendPlugins);
                    return false;
                }
            }
            else
            {
                // Types "2" and "9" need no local install and are answered with 200; any other
                // type gets 400. This branch always returns false, whatever code it reports.
                if (model.productType == "2")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为URL应用转发成功信息", "{" +
                            "\"opeModel\":\"install\"," +
                            "\"productId\":\"" + model.AppID + "\"," +
                            "\"productVersion\":\"" + model.LocalVer + "\"" +
                            "}", sendPlugins);
                }
                else if (model.productType == "9")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为快捷方式应用转发成功信息", "{" +
                            "\"opeModel\":\"install\"," +
                            "\"productId\":\"" + model.AppID + "\"," +
                            "\"productVersion\":\"" + model.LocalVer + "\"" +
                            "}", sendPlugins);
                }
                else
                {
                    fireAngularEvent("updateAppInfo", "400", "未知应用", "{" +
                            "\"opeModel\":\"install\"," +
                            "\"productId\":\"" + model.AppID + "\"," +
                            "\"productVersion\":\"" + model.LocalVer + "\"" +
                            "}", sendPlugins);
                }
                return false;
            }
        }


        /// <summary>
        /// 升级应用
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="isFromOpenApp"></param>
        /// <returns></returns>
        private bool UpgradeApp(String appInfo, bool isFromOpenApp)
        {
            // The request holds a JSON list, optionally followed by an extra segment after a '▓'
            // separator. With no separator, the whole string is the JSON list and the form is
            // built without the extra argument.
            String[] infoArray = appInfo.Split('▓');
            List<CEFAppUpdateInfoModel> models = JsonConvert.DeserializeObject<List<CEFAppUpdateInfoModel>>(infoArray[0]);

            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);


            AppSetupForm form;
            if (infoArray.Count() > 1)
            {
                form = new AppSetupForm(models, infoArray[1], true);
            }
            else
            {
                form = new AppSetupForm(models, true);
            }

            // The first model supplies the product ID and version in both replies, so the list
            // must hold at least one entry. A dialog result of null is reported as failure with
            // 400.
            bool? result = form.ShowDialog();
            if (result == true)
            {
                fireAngularEvent("updateAppInfo", "200", "升级成功", "{" +
                "\"opeModel\":\"upgrade\"," +
                "\"productId\":\"" + models[0].productId + "\"," +
                "\"productVersion\":\"" + models[0].productVersion + "\"" +
                "}", sendPlugins);
                return true;
            }
            else
            {
                fireAngularEvent("updateAppInfo", "400", "升级失败", "{" +
                "\"opeModel\":\"upgrade\"," +
                "\"productId\":\"" + models[0].productId + "\"," +
                "\"productVersion\":\"" + models[0].productVersion + "\"" +
                "}", sendPlugins);
                return false;
            }
        }

        /// <summary>
        /// 打开应用继续接口
        /// </summary>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        private bool OpenAppCallBack(String appInfo)
        {
            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);
            // Relays an outcome produced elsewhere: code, msg and data come straight from the
            // request, and data passes through ToScriptJson, so it may be JSON or plain text.
            OpenAppModel model = JsonConvert.DeserializeObject<OpenAppModel>(appInfo);
            LogHelper.WriteLog("发送回调");
            fireAngularEvent("updateAppInfo", model.code, model.msg, model.data, sendPlugins);
            return true;
        }
        #endregion
        #region CEF后台服务

        /// <summary>
        /// 打开应用
        /// </summary>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        private bool OpenApp(String appInfo)
        {
            // An empty request returns false without sending any event to the pages.
            if (string.IsNullOrEmpty(appInfo))
            {
                return false;
            }

            LogHelper.WriteLog("执行打开应用操作");
            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);
            AppInfoModel srmodel = JsonConvert.DeserializeObject<AppInfoModel>(appInfo);
            // For local programs, the code and message start as success and are overwritten by
            // each failure check; the event at the end of this branch reports whichever values are
            // left.
            if (srmodel.productType == "1")
            {
                String exepath = srmodel.LocalPath;
                String code = "200";
                String msg = "打开成功";
                String data = "";
                // LocalPath is the file that must exist, and it is checked before any process is
                // started: an empty path gives 300 and a missing file gives 400.
                if (string.IsNullOrEmpty(exepath))
                {
                    LogHelper.WriteLog("路径未配置");
                    code = "300";
                    msg = "路径未配置";
                    data = "{" +
                        "\"opeModel\":\"open\"," +
                        "\"productId\":\"" + srmodel.AppID + "\"," +
                        "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                        "}";
                }
                else if (!File.Exists(exepath))
                {
                    LogHelper.WriteLog("路径对应文件不存在");
                    code = "400";
                    msg = "路径对应文件不存在";
                    data = "{" +
                        "\"opeModel\":\"open\"," +
                        "\"productId\":\"" + srmodel.AppID + "\"," +
                        "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                        "}";
                }
                else
                {
                    // Running detection compares the file name of InstallPath, without its
                    // extension, to every process name, ignoring case. For example,
                    // C:\Apps\Foo.exe matches a process named foo; a match reports 500 and returns
                    // at once without launching.
                    Process[] processes = System.Diagnostics.Process.GetProcesses();
                    foreach (Process process in processes)
                    {
                        if (string.Equals(Path.GetFileNameWithoutExtension(srmodel.InstallPath), process.ProcessName, StringComparison.OrdinalIgnoreCase))
                        {
                            code = "500";
                            LogHelper.WriteLog("已经在运行");
                            msg = "已经在运行";
                            data = "{" +
                            "\"opeModel\":\"open\"," +
                            "\"productId\":\"" + srmodel.AppID + "\"," +
                            "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                            "}";
                            fireAngularEvent("updateAppInfo", code, msg, data, sendPlugins);
                            return true;
                        }
                    }
                    // When isTaxDisc is "1", reading the tax disc and launching are queued on the
                    // dispatcher and this method returns true straight away. The final event below
                    // is then skipped, and the only reply comes from inside the queued action.
                    if (srmodel.isTaxDisc == "1")
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // A failed TaxReadInfo reports 600 and stops before launching;
                            // otherwise 200 is reported once OpenAppFullNew returns, without
                            // looking at its return value.
                            bool isok = TaxReadInfo();
                            if (isok == false)
                            {
                                code = "600";
                                msg = "税盘调用失败";
                                data = "{" +
                    "\"opeModel\":\"open\"," +
                    "\"productId\":\"" + srmodel.AppID + "\"," +
                    "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                    "}";
                                fireAngularEvent("updateAppInfo", code, msg, data, sendPlugins);
                                return;
                            }
                            code = "200";
                            msg = "打开成功";
                            LogHelper.WriteLog("即将打开应用");
                            int type = DALMEVIA.VALMENO.BLL.Common.AppOpenClose.OpenAppFullNew(srmodel, null, null, null);
                            LogHelper.WriteLog("打开应用成功");
                            data = "{" +
                    "\"opeModel\":\"open\"," +
                    "\"productId\":\"" + srmodel.AppID + "\"," +
                    "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                    "}";
                            fireAngularEvent("updateAppInfo", code, msg, data, sendPlugins);
                        }));

                        return true;
                    }
                    else
                    {
                        // Without the tax disc step, the launcher's return value selects the
                        // reply: values 0 to 6 map, in order, to codes 200 and 600 to 605.
                        int type = DALMEVIA.VALMENO.BLL.Common.AppOpenClose.OpenAppFullNew(srmodel, null, null, null);
                        switch (type)
                        {
                            case 0:
                                code = "200";
                                msg = "打开成功";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 1:
                                code = "600";
                                msg = "未获取到应用信息，请重新登录后重试";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 2:
                                code = "601";
                                msg = "应用配置为url";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 3:
                                code = "602";
                                msg = "应用类型配置为dll";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 4:
                                code = "603";
                                msg = "无法打开，路径不存在";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 5:
                                code = "604";
                                msg = "启动本地应用失败";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            case 6:
                                code = "605";
                                msg = "传了序列号参数，但是序列号写入失败";
                                data = "{" +
                                "\"opeModel\":\"open\"," +
                                "\"productId\":\"" + srmodel.AppID + "\"," +
                                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                                "}";
                                break;
                            // Any other return value leaves the initial 200 code and message with
                            // an empty data body, which ToScriptJson sends as an empty string.
                            default:
                                break;
                        }
                    }

                }
                fireAngularEvent("updateAppInfo", code, msg, data, sendPlugins);
                return true;
            }
            else
            {
                // Types "2" and "9" are only acknowledged with 200, and any other type gets 300.
                // Every path past the empty check returns true, so callers learn the outcome only
                // from the event.
                if (srmodel.productType == "2")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为URL应用转发成功信息", "{" +
                    "\"opeModel\":\"open\"," +
                    "\"productId\":\"" + srmodel.AppID + "\"," +
                    "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                    "}", sendPlugins);
                    return true;
                }
                else if (srmodel.productType == "9")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为快捷方式应用转发成功信息", "{" +
                "\"opeModel\":\"open\"," +
                "\"productId\":\"" + srmodel.AppID + "\"," +
                "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                "}", sendPlugins);
                    return true;
                }
                else
                {
                    fireAngularEvent("updateAppInfo", "300", "未知应用类型", "{" +
                    "\"opeModel\":\"open\"," +
                    "\"productId\":\"" + srmodel.AppID + "\"," +
                    "\"productVersion\":\"" + srmodel.LocalVer + "\"" +
                    "}", sendPlugins);
                    return true;
                }
            }
        }

        /// <summary>
        /// 安装exe标准的退出代码
        /// </summary>
        /// <param name="exitCode"></param>
        /// <returns></returns>
        private bool InstallExeComplete(string exitCode)
        {
            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);
            // Maps an installer exit code string to a reply: "0" gives 200, "1" gives 301, and the
            // four other listed codes give 300, 400, 500 and 600. Any other string, including
            // null, falls through to 700. The reply body holds only opeModel, and the method
            // always returns true.
            switch (exitCode)
            {
                case "0":
                    fireAngularEvent("updateAppInfo", "200", "安装成功", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                case "1":
                    fireAngularEvent("updateAppInfo", "301", "安装失败，安装程序非正常退出", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                case "27014":
                    fireAngularEvent("updateAppInfo", "300", "安装失败，未知错误", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                case "27015":
                    fireAngularEvent("updateAppInfo", "400", "安装失败，MD5校验失败", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                case "27016":
                    fireAngularEvent("updateAppInfo", "500", "安装失败，网络错误", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                case "27017":
                    fireAngularEvent("updateAppInfo", "600", "安装失败，URL错误", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
                default:
                    fireAngularEvent("updateAppInfo", "700", "安装失败，未知错误", "{" +
                        "\"opeModel\":\"installExe\"" +
                        "}", sendPlugins);
                    break;
            }

            return true;
        }



        /// <summary>
        /// 卸载应用
        /// </summary>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        private bool UninstallApp(String appInfo, bool isForceClose)
        {
            // Only productType "1" removes anything; other types are acknowledged without work.
            // Every path returns true, and the outcome is carried by the event.
            AppInfoModel model = JsonConvert.DeserializeObject<AppInfoModel>(appInfo);

            LogHelper.WriteLog("开始卸载应用：" + model.AppName);

            List<IPlugin> sendPlugins = new List<IPlugin>();
            sendPlugins.Add(_mainPagePlugin);
            sendPlugins.Add(_appCenterPlugin);

            if (model.productType == "1")
            {
                // InstallPath must be non-empty and must not start with '/', '\' or '.'. It must
                // also either contain a backslash or end with ".exe". For example, "C:\Apps\Foo"
                // and "Foo.exe" pass, while "Foo" and ".\Foo.exe" are rejected with 400.
                if (string.IsNullOrEmpty(model.InstallPath))
                {
                    fireAngularEvent("updateAppInfo", "400", "路径不合法", "{" +
                                             "\"opeModel\":\"uninstall\"," +
                                             "\"productId\":\"" + model.AppID + "\"," +
                                             "\"productVersion\":\"" + model.LocalVer + "\"" +
                                             "}", sendPlugins);
                    return true;
                }
                else
                {
                    if (model.InstallPath.StartsWith("/") | model.InstallPath.StartsWith("\\") | model.InstallPath.StartsWith("."))
                    {
                        fireAngularEvent("updateAppInfo", "400", "路径不合法", "{" +
                                           "\"opeModel\":\"uninstall\"," +
                                           "\"productId\":\"" + model.AppID + "\"," +
                                           "\"productVersion\":\"" + model.LocalVer + "\"" +
                                           "}", sendPlugins);
                        return true;
                    }
                    else
                    {
                        if (!(model.InstallPath.Contains("\\") || model.InstallPath.EndsWith(".exe")))
                        {
                            fireAngularEvent("updateAppInfo", "400", "路径不合法", "{" +
                                           "\"opeModel\":\"uninstall\"," +
                                           "\"productId\":\"" + model.AppID + "\"," +
                                           "\"productVersion\":\"" + model.LocalVer + "\"" +
                                           "}", sendPlugins);
                            return true;
                        }
                    }
                }

                LogHelper.WriteLog("开始执行卸载");

                // isForceClose is passed through to the uninstall task unchanged.
                string result = AppTaskManager.Instance.AppUnSetup(model, isForceClose);

                // Success is recognised only by this exact returned text; any other text is
                // appended to the failure message so that the page shows the reason.
                if (result == "删除成功")
                {
                    //卸载成功
                    fireAngularEvent("updateAppInfo", "200", "卸载成功", "{" +
                                "\"opeModel\":\"uninstall\"," +
                                "\"productId\":\"" + model.AppID + "\"," +
                                "\"productVersion\":\"" + model.LocalVer + "\"" +
                                "}", sendPlugins);
                    return true;
                }
                else
                {
                    //卸载失败
                    fireAngularEvent("updateAppInfo", "400", "卸载失败，" + result, "{" +
                                               "\"opeModel\":\"uninstall\"," +
                                               "\"productId\":\"" + model.AppID + "\"," +
                                               "\"productVersion\":\"" + model.LocalVer + "\"" +
                                               "}", sendPlugins);
                    return true;
                }
            }
            else
            {
                //URL应用，默认卸载成功
                if (model.productType == "2")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为URL应用转发成功信息", "{" +
                                             "\"opeModel\":\"uninstall\"," +
                                             "\"productId\":\"" + model.AppID + "\"," +
                                             "\"productVersion\":\"" + model.LocalVer + "\"" +
                                             "}", sendPlugins);
                    return true;
                }
                else if (model.productType == "9")
                {
                    fireAngularEvent("updateAppInfo", "200", "此为快捷方式应用转发成功信息", "{" +
                                             "\"opeModel\":\"uninstall\"," +
                                             "\"productId\":\"" + model.AppID + "\"," +
                                             "\"productVersion\":\"" + model.LocalVer + "\"" +
                                             "}", sendPlugins);
                    return true;
                }
                else
                {
                    fireAngularEvent("updateAppInfo", "300", "未知应用类型", "{" +
                                             "\"opeModel\":\"uninstall\"," +
                                             "\"productId\":\"" + model.AppID + "\"," +
                                             "\"productVersion\":\"" + model.LocalVer + "\"" +
                                             "}", sendPlugins);
                    return true;
                }
            }
        }

        /// <summary>
        /// 安装弹框
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="isFromOpenApp"></param>
        /// <returns></returns>
        private bool SetupApp(String appid, bool isFromOpenApp)
        {

            // Without an internet connection, the user sees the disconnected tip and nothing else
            // happens. False is returned only here and when the app is missing from the local
            // database.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                NetWorkHelper.ShowNetDisConnectedTip();
                return false;
            }

            AppInfoModel model = AppBLLNew.GetAppInfoFromDB(appid, "");
            // The list of modifiable items is passed to the setup form empty.
            List<string> canBeModified = new List<string>();

            if (model == null)
            {
                LogHelper.WriteLog("在本地应用信息中均找不到" + appid + "应用");
                MessageBoxHelper.Show("安装失败！", "提示", MessageBoxButton.OK, 347, 187, null);
                return false;
            }

            // When called from the open-app path, the local record is refreshed with the newest
            // server values for install path, names, version, setup URL and MD5 before the dialog
            // starts. If the server returns nothing, the local values are kept.
            if (isFromOpenApp)
            {
                //获取系统最新的应用信息
                AppServerInfoModel newAppModel = AppBLLNew.GetNewestAppInfoFromWeb(appid);
                if (newAppModel != null)
                {
                    model.InstallPath = newAppModel.productInstallPath;
                    model.AppName = newAppModel.productName;
                    model.ShowName = newAppModel.productShowName;
                    model.LocalVer = newAppModel.productVersion;
                    model.AppSetupUrl = newAppModel.productInstallUrl;
                    model.AppSetupMD5 = newAppModel.productMd5;
                }
            }


            AppSetupForm form = new AppSetupForm(model, canBeModified);
            bool? result = form.ShowDialog();
            // After a successful setup, the app center's three lists and the main page's app list
            // are refreshed, each only if its service is registered and implements the expected
            // interface. A cancelled dialog still returns true.
            if (result == true)
            {
                Object service = ServiceManager.Instance.GetService(typeof(IAppCenter));
                if (service != null)
                {
                    IAppCenter appcenter = service as IAppCenter;
                    if (appcenter != null)
                    {
                        appcenter.RefreshMyAppList();
                        appcenter.RefreshAppStoreList();
                        appcenter.RefreshAppRankingList();
                    }
                }


                Object service2 = ServiceManager.Instance.GetService(typeof(IMainPage));
                if (service2 != null)
                {
                    IMainPage mainPage = service2 as IMainPage;
                    if (mainPage != null)
                    {
                        mainPage.UpdateMyAppList();
                    }
                }
            }
            return true;
        }
        #endregion

        private void ProxySet_Click(object sender, RoutedEventArgs e)
        {
            // The proxy settings control is hosted in a generic 720 by 220 form and is given that
            // form so it can act on it; ShowDialog blocks until the form closes.
            BaseForm form = new BaseForm();
            form.Width = 720;
            form.Height = 220;
            form.lbltitle.Text = "代理设置";

            DALMEVIA.VALMENO.MainApp.UserControls.ProxySet proxy = new DALMEVIA.VALMENO.MainApp.UserControls.ProxySet(form);
            form.gdMain.Children.Add(proxy);

            form.Title = "代理设置";
            form.ShowDialog();
        }

        private void MWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // While the left button is held, as during a drag, the cover window is kept at this
            // window's exact bounds and the user-info window near its top-right corner. For
            // example, Left 100, Width 1200 and a 300-wide user-info window give Left 100 + 1200 -
            // 300 - 100 = 900, with Top 50 below this window's top.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_coverWindow != null)
                {
                    _coverWindow.Left = this.Left;
                    _coverWindow.Top = this.Top;
                    _coverWindow.Width = this.Width;
                    _coverWindow.Height = this.Height;
                }
                if (userinfoFloatingWindow != null)
                {
                    userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width - 100;
                    userinfoFloatingWindow.Top = this.Top + 50;
                }
            }
            // The event is marked handled whether or not the button is pressed, so parent elements
            // never see mouse moves from here.
            e.Handled = true;
        }

        private void MWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // After a resize, the same placement as in the mouse-move handler is reapplied, and
            // the tax buttons are repositioned afterwards.
            if (userinfoFloatingWindow != null)
            {
                userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width-100;
                userinfoFloatingWindow.Top = this.Top + 50;
            }
            if (_coverWindow != null)
            {
                _coverWindow.Left = this.Left;
                _coverWindow.Top = this.Top;
                _coverWindow.Width = this.Width;
                _coverWindow.Height = this.Height;
            }
            SetETaxButtonsPosition();
        }

        private void MWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the window applies the same placement rules as a resize.
            if (userinfoFloatingWindow != null)
            {
                userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width-100;
                userinfoFloatingWindow.Top = this.Top + 50;
            }
            if (_coverWindow != null)
            {
                _coverWindow.Left = this.Left;
                _coverWindow.Top = this.Top;
                _coverWindow.Width = this.Width;
                _coverWindow.Height = this.Height;
            }
            SetETaxButtonsPosition();
        }

        private void LoginedGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // isUserinfoShown stops the window from being repositioned on every re-entry. This
            // handler expects userinfoFloatingWindow to exist, as it has no null check.
            if (!isUserinfoShown)
            {
                userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width-100;
                userinfoFloatingWindow.Top = this.Top + 50;
                userinfoFloatingWindow.Visibility = Visibility.Visible;
                isUserinfoShown = true;
            }
        }

        private void LoginedGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving toward the user-info window keeps it open. Otherwise, a one-shot timer
            // checks again after 500 ms; Timeout.Infinite as the period means it fires only once.
            // The timer is stored in userinfoTimer, which keeps a reference to it while it waits.
            if (!userinfoFloatingWindow.IsMouseOver)
            {
                userinfoTimer = new Timer(userInfoCloseCallBack, "Processing timer event", 500, Timeout.Infinite);
            }
        }

        private void userInfoCloseCallBack(Object state)
        {
            // The timer fires on a thread-pool thread, so the check runs synchronously on the UI
            // dispatcher. The window is hidden only if the pointer is over neither it nor the
            // logged-in grid; otherwise this callback leaves it visible and starts no new timer.
            this.Dispatcher.Invoke(new Action(delegate ()
            {
                if (!userinfoFloatingWindow.IsMouseOver && !loginedGrid.IsMouseOver)
                {
                    userinfoTimer = null;
                    userinfoFloatingWindow.Visibility = Visibility.Hidden;
                    isUserinfoShown = false;
                }
            }));
        }

        private void NsrDropDownButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking toggles the window. When it is shown this way, a 1000 ms one-shot timer
            // hides it again unless the pointer is then over the window or the grid.
            if (isUserinfoShown)
            {
                userinfoFloatingWindow.Visibility = Visibility.Hidden;
                isUserinfoShown = false;
            }
            else
            {
                userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width-100;
                userinfoFloatingWindow.Top = this.Top + 50;
                userinfoFloatingWindow.Visibility = Visibility.Visible;
                userinfoTimer = new Timer(userInfoCloseCallBack, "Processing timer event", 1000, Timeout.Infinite);
                isUserinfoShown = true;
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {

            // The TcpClient arrives as the async state, so the connect call must have passed the
            // client itself as its state object.
            TcpClient client = (TcpClient)ar.AsyncState;

            try
            {
                // This runs off the UI thread, so label and button changes go through
                // Dispatcher.Invoke. A connected client shows the normal status and hides the
                // start-server button; a failed connection shows the red abnormal status and
                // offers the button.
                if (client.Connected)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Foreground = new SolidColorBrush(Colors.White);
                        taxState.Text = "正常";
                        startServer.Visibility = Visibility.Hidden;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Foreground = new SolidColorBrush(Colors.Red);
                        taxState.Text = "异常";
                        startServer.Visibility = Visibility.Visible;
                    }));
                }
            }
            catch (Exception)
            {
                // If the status update itself throws, a second attempt sets the abnormal text and
                // shows the button but leaves the text colour unchanged. Any failure of that
                // attempt is swallowed, so nothing escapes this callback.
                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Text = "异常";
                        startServer.Visibility = Visibility.Visible;
                    }));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Handles the connection status the same way as ConnectCallback, and also starts
        /// systemSetting's work once the connection succeeds.
        /// </summary>
        private void ConnectCallbackUp(IAsyncResult ar)
        {

            TcpClient client = (TcpClient)ar.AsyncState;

            try
            {
                if (client.Connected)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Foreground = new SolidColorBrush(Colors.White);
                        taxState.Text = "正常";
                        if (systemSetting != null)
                        {
                            // StartWork errors are logged here because an exception inside the
                            // invoked delegate would otherwise reach the outer catch and flip the
                            // status to abnormal even though the connection succeeded.
                            try
                            {
                                systemSetting.StartWork();
                            }
                            catch (Exception ex)
                            {
                                LogHelper.ErrorLog("systemSetting.StartWork", ex);
                            }
                        }

                        startServer.Visibility = Visibility.Hidden;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Foreground = new SolidColorBrush(Colors.Red);
                        taxState.Text = "异常";
                        startServer.Visibility = Visibility.Visible;
                    }));
                }
            }
            catch (Exception)
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        taxState.Text = "异常";
                        startServer.Visibility = Visibility.Visible;
                    }));
                }
                catch (Exception) { }
            }

        }

        private void ZXTEMainWindow_Initialized(object sender, EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window's Win32 handle source may not exist yet. When it does, adding WndProc as
            // a hook routes this window's native messages to it; when it is null, no hook is
            // added.
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hWndSource != null)
            {
                IntPtr hWnd = hWndSource.Handle;
                hWndSource.AddHook(WndProc);
            }
        }
    }
}
