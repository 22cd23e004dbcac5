/*
 * Handles work that reaches the main window from outside its own UI: notices from a message queue,
 * and window messages caught by a hook on the window procedure. GetMQMessage turns a JSON notice
 * into a popup browser window, reusing one already in browserList for the same type and location.
 * It also shows the message-center plugin, or forwards a notice list to the main page plugin.
 * WndProc is hooked once the window handle exists; it reads each message's string payload with
 * getStringFromParam and dispatches it to a handler, and several payloads pack fields separated by
 * '▓'. Shared state includes browserList, _plugins, _coverWindow, showMainCount and the overlay
 * image controls that setWindowConver and unSetWindowConver toggle as a pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Interop;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using System.Timers;
using System.Net.Sockets;
using DALMEVIA.VALMENO.Common.CEFLibrary;
using System.Drawing;
using CefSharp;
using System.Runtime.InteropServices.ComTypes;
using System.Net.NetworkInformation;
using DALMEVIA.VALMENO.BLL.Update;
using Microsoft.Practices.Prism.PubSubEvents;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.MainApp.Notice;

namespace DALMEVIA.VALMENO.MainApp
{
    public partial class MainWindow : System.Windows.Window, IMainForm
    {
        /// <summary>
        /// 获取MQ信息
        /// </summary>
        /// <param name="notice"></param>
        /// <param name="infoType"></param>
        ///  infoType -1 登入前  0 实名通知 1 涉税提醒 2 公告通知 3 首次获取公告
        public void GetMQMessage(string notice, int infoType = -1)
        {
            // Blocks the calling thread for 500 ms before anything else happens, including before
            // mqLock is taken.
            System.Threading.Thread.Sleep(500);
            // Calls run one at a time under mqLock. For infoTypes -1, 0 and 2 the popup work is
            // only queued with BeginInvoke, so the lock orders the queuing and not the windows.
            // For infoType 3, Dispatcher.Invoke holds the lock until the notice list has been
            // sent.
            lock (mqLock)
            {
                // Runs for every infoType. Type 1 matches neither branch below, so this refresh is
                // all it gets.
                if (_plugins.ContainsKey("MessageCenter"))
                {
                    _plugins["MessageCenter"].PluginMainFormShow(null);
                }
                string loginUserId = "0";
                if (infoType == -1 || infoType == 0 || infoType == 2)
                {
                    // With no login info, or with AutoPopMsg switched off, types -1, 0 and 2 end
                    // here: no popup and no second message-center refresh.
                    if (UserAndSoftInfo.loginReturnInfo != null)
                    {
                        loginUserId = UserAndSoftInfo.loginReturnInfo.USER_ID;
                        if (DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoPopMsg)
                        {
                            // An empty notice skips the popup, but the message-center refresh
                            // below is still queued before returning.
                            if (!string.IsNullOrEmpty(notice))
                            {
                                // Only id and popupType are read from the parsed notice. The raw
                                // JSON is also copied into mqNotice so the page gets the whole
                                // notice. Malformed JSON throws here, inside the lock.
                                NoticeInfo mqmsg = JsonConvert.DeserializeObject<NoticeInfo>(notice);
                                // The returned operation is not waited on, so GetMQMessage returns
                                // before any popup exists.
                                var opetation = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    //开辟线程去打开窗口，解决消息机制不能取所有权的问题
                                    Thread t = new Thread(new ThreadStart(delegate
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(delegate
                                        {
                                            // popupType "0" is the small popup at location "0". A
                                            // popupType other than "0" or "1" produces no window.
                                            if (mqmsg.popupType == "0")
                                            {
                                                popupWindowModel pm = new popupWindowModel();
                                                pm.openLocation = "0";
                                                pm.openUrl = UserAndSoftInfo.MiddlePageUrl;
                                                pm.openType = "";
                                                pm.popJson = new popJson();
                                                pm.popJson.from = "1";
                                                pm.popJson.noticeId = mqmsg.id;
                                                pm.popJson.openLocation = "0";
                                                pm.popJson.popwindowType = "2";
                                                pm.popJson.openType = "";
                                                pm.popJson.mqNotice = notice;
                                                // Records whether any open window already shows this
                                                // kind of popup, so that a second window is not
                                                // opened for it.
                                                var isHave = false;
                                                if (browserList.Count > 0)
                                                {
                                                    foreach (var item in browserList)
                                                    {
                                                        var cefwindow = item.Value;
                                                        // A window matches when its windowType is "2" and
                                                        // its openLocation is "0". Every match gets the
                                                        // model appended and is brought to the front, so two
                                                        // matching windows would both receive the notice.
                                                        if (pm.popJson.popwindowType == cefwindow.windowType && pm.openLocation == cefwindow.openLocation)
                                                        {
                                                            cefwindow.Topmost = true;
                                                            cefwindow.AddWindowData(pm);
                                                            cefwindow.Activate();
                                                            isHave = true;
                                                        }
                                                    }
                                                }
                                                // Only when nothing matched is a new CEFWindow made,
                                                // shown topmost and registered in browserList under
                                                // its _windowID, where the next notice of the same
                                                // kind will find it.
                                                if (!isHave)
                                                {
                                                    CEFWindow win = new CEFWindow();
                                                    win.SetWindowData(pm);
                                                    // Restores the main window to its normal state
                                                    // before the cover window's bounds are copied from
                                                    // it.
                                                    this.WindowState = WindowState.Normal;
                                                    // The cover is only resized to the main window's
                                                    // bounds here; this branch does not open it.
                                                    if (_coverWindow != null)
                                                    {
                                                        _coverWindow.Left = this.Left;
                                                        _coverWindow.Top = this.Top;
                                                        _coverWindow.Width = this.Width;
                                                        _coverWindow.Height = this.Height;
                                                    }
                                                    win.Topmost = true;
                                                    win.Show();
                                                    win.Activate();
                                                    browserList.Add(win._windowID, win);
                                                }
                                            }

                                            // popupType "1" is the popup at location "1" that sits
                                            // over the full-screen cover.
                                            if (mqmsg.popupType == "1")
                                            {
                                                popupWindowModel pm = new popupWindowModel();
                                                pm.openLocation = "1";
                                                pm.openUrl = UserAndSoftInfo.MiddlePageUrl;
                                                pm.openType = "";
                                                pm.popJson = new popJson();
                                                pm.popJson.from = "1";
                                                pm.popJson.noticeId = mqmsg.id;
                                                pm.popJson.openLocation = "1";
                                                pm.popJson.popwindowType = "2";
                                                pm.popJson.openType = "";
                                                pm.popJson.mqNotice = notice;

                                                // Unlike the "0" branch, the first match gets the
                                                // data and the delegate ends there. At most one
                                                // existing window is updated, and no cover or new
                                                // window is opened.
                                                if (browserList.Count > 0)
                                                {
                                                    foreach (var item in browserList)
                                                    {
                                                        var cefwindow = item.Value;
                                                        if (pm.popJson.popwindowType == cefwindow.windowType && pm.openLocation == cefwindow.openLocation)
                                                        {
                                                            cefwindow.AddWindowData(pm);
                                                            // Leaves only the dispatcher delegate, not
                                                            // GetMQMessage.
                                                            return;
                                                        }
                                                    }
                                                }
                                                // The cover is opened before the popup is created so
                                                // that it can become the popup's owner below.
                                                OpenFullScreenCover();
                                                CEFWindow win = new CEFWindow();
                                                win.SetWindowData(pm);
                                                this.WindowState = WindowState.Normal;
                                                if (_coverWindow != null)
                                                {
                                                    _coverWindow.Left = this.Left;
                                                    _coverWindow.Top = this.Top;
                                                    _coverWindow.Width = this.Width;
                                                    _coverWindow.Height = this.Height;
                                                }
                                                win.Show();
                                                browserList.Add(win._windowID, win);
                                                // An owned window stays above its owner and is
                                                // closed with it, so the popup stays above the cover
                                                // and goes when the cover closes.
                                                win.Owner = _coverWindow;
                                            }
                                        }));
                                    }));
                                    // A background thread does not keep the process alive at exit.
                                    t.IsBackground = true;
                                    t.Start();
                                }));
                            }
                            // This is queued at the same dispatcher priority after the popup
                            // delegate, so it runs after that delegate has started its thread.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (_plugins.ContainsKey("MessageCenter"))
                                {
                                    _plugins["MessageCenter"].PluginMainFormShow(null);
                                }
                            }));
                            return;
                        }
                    }
                }
                else if (infoType == 3)
                {

                    //公告列表
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // For infoType 3 the notice is one NoticeModel, wrapped in a one-element
                        // list so the page receives a JSON array. For example {"id":"7"} is sent
                        // as [{"id":"7"}] under getNoticeToHTML with code 200, to the main page
                        // plugin only.
                        NoticeModel info = JsonConvert.DeserializeObject<NoticeModel>(notice);
                        List<NoticeModel> noticeList = new List<NoticeModel>();
                        noticeList.Add(info);
                        List<IPlugin> _sendPlugins = new List<IPlugin>();
                        _sendPlugins.Add(_mainPagePlugin);
                        fireAngularEvent("getNoticeToHTML", "200", "获取公告成功", JsonConvert.SerializeObject(noticeList), _sendPlugins);
                    }));
                }
            }
        }

        #region 设置客户端窗体内容大小
        /// <summary>
        /// The window handle exists only from SourceInitialized onward, so this is the earliest
        /// point where the message hook can be attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Called directly instead of being subscribed to the SourceInitialized event, so the
            // hook is added exactly once per source initialization.
            win_SourceInitialized(this, e);
        }

        private void win_SourceInitialized(object sender, EventArgs e)
        {
            //绑定消息事件和回调方法（进程间通讯）
            IntPtr handle = new WindowInteropHelper(this).Handle;
            // From here on, WndProc sees every message sent to this window's handle before WPF
            // processes it.
            HwndSource.FromHwnd(handle).AddHook(WndProc);
        }

        /// <summary>
        /// handled is never set, so after its case runs each message still goes through WPF's
        /// normal processing. The hook runs on the UI thread, so the Dispatcher.Invoke calls inside
        /// it execute inline.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Logs every message, including frequent ones such as mouse and paint messages.
            Console.WriteLine("收到消息：" + msg.ToString());
            // msg is cast to MessageType; any value without a case below falls through and returns
            // IntPtr.Zero.
            switch ((MessageType)msg)
            {
                case MessageType.WM_DISPLAYCHANGE:// 分辨率改变                    
                    // Only the desktop width and height reach setWindowSize.
                    System.Drawing.Size size = SystemHelper.WorkingArea;
                    System.Drawing.Size sizeDesk = SystemHelper.DESKTOP;
                    float x = SystemHelper.ScaleX;
                    float y = SystemHelper.ScaleY;
                    double width = sizeDesk.Width;
                    double height = sizeDesk.Height;
                    setWindowSize(width, height);
                    break;
                case MessageType.WM_COPYDATA:
                    #region        
                    //收到WM_COPYDATA消息后，wParam存储着消息源传经来的Handle信息，lParam中存储着消息结构体COPYDATASTRUCT。这二个变量在理论上可以实现不同进程间的通讯。 
                    switch (wParam.ToInt32())
                    {
                        case 123://隐藏个人信息窗口
                            {
                                Console.WriteLine("隐藏了！");
                                // The flag is cleared before the floating window is hidden, so the
                                // flag and the window agree.
                                isUserinfoShown = false;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    userinfoFloatingWindow.Visibility = Visibility.Hidden;
                                }));
                            }
                            break;
                        case 124://打开应用IDE程序
                            {
                                LogHelper.WriteLog("收到打开应用消息");
                                // The app parameter arrives as the COPYDATASTRUCT string that
                                // lParam points to.
                                string param = getStringFromParam(lParam);
                                OpenApp(param);
                            }
                            break;
                        case 125://在浏览器打开url地址
                            {
                                string param = getStringFromParam(lParam);
                                OpenLinkWithDALMEVIABrowser(param);
                            }
                            break;
                        default:
                            break;
                    }
                    #endregion
                    break;
                // This message number has no name in MessageType. It logs, then calls the Show
                // handler with null sender and arguments.
                case (MessageType)36987:
                    Log.WriteLog("收到Windows消息：显示窗体");
                    Log.WriteLog(msg.ToString());
                    Show(null, null);
                    break;
                case MessageType.WM_OPENLINKWITHSYSTEMBROWSER://0x403
                    {
                        string param = getStringFromParam(lParam);
                        OpenLinkWithSystemBrowser(param);
                    }
                    break;
                case MessageType.WM_OPENLINKWITHZXTBROWSER://0x405
                    {
                        string param = getStringFromParam(lParam);
                        OpenLinkWithDALMEVIABrowser(param);
                    }
                    break;
                case MessageType.WM_OPENCEFWINDOW:
                    {
                        string param = getStringFromParam(lParam);

                        OpenCEFWindow(param);
                    }
                    break;
                case MessageType.WM_CLOSECEFWINDOW:
                    {
                        string param = getStringFromParam(lParam);
                        //根据窗体id关闭CEF
                        CloseCEFWindow(param);
                    }
                    break;
                case MessageType.WM_SETCEFWINDOWHEADER:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload needs three '▓'-separated fields; "a▓b▓c" calls
                        // SetPopwindowHeader("a", "b", "c"). Fewer than three throws
                        // IndexOutOfRangeException inside the hook.
                        var p = param.Split('▓');
                        SetPopwindowHeader(p[0], p[1], p[2]);
                    }
                    break;
                case MessageType.WM_INSTALLAPP:
                    //更新插件
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        string param = getStringFromParam(lParam);
                        string[] params1 = param.Split('▓');
                        openExeFile(params1[0], params1[1]);
                    }));
                    break;
                case MessageType.WM_UPDATEAPP:
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is handed to InstallApp unchanged, with true as its second
                        // argument.
                        InstallApp(param, true);
                    }));
                    break;
                case MessageType.WM_UPGRADEAPP:
                    {
                        string param = getStringFromParam(lParam);
                        UpgradeApp(param, true);
                    }
                    break;
                case MessageType.WM_OPENAPPCALLBACK:
                    {
                        string param = getStringFromParam(lParam);
                        OpenAppCallBack(param);
                    }
                    break;
                case MessageType.WM_UNINSTALLAPP:
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        string param = getStringFromParam(lParam);
                        UninstallApp(param, true);
                    }));
                    break;

                case MessageType.WM_INSTALLEXECOMPLETE:
                    {
                        string param = getStringFromParam(lParam);
                        this.InstallExeComplete(param);
                    }
                    break;
                case MessageType.WM_NOTIFYLOGOUT:
                    {
                        // This logout message and WM_USERLOGOUT both end in SetToUnLogin(true).
                        SetToUnLogin(true);
                    }
                    break;
                case MessageType.WM_CHANGEMAINPAGE:
                    {
                        string param = getStringFromParam(lParam);
                        JumpToPluginFromH5(param);
                    }
                    break;
                //按F5时，刷新界面
                case (MessageType.WM_KEYDOWN):
                    {
                        // Key code 116 is F5. Only a second press within 500 ms of the previous
                        // one refreshes. With presses at 0, 300 and 900 ms, the second refreshes
                        // (300 ≤ 500), but the third does not, because F5dt was moved to 300 and
                        // 600 > 500.
                        if (wParam.ToInt32() == 116)
                        {
                            DateTime now = System.DateTime.Now;
                            if (now - F5dt <= TimeSpan.FromMilliseconds(500))
                            {
                                // The selected tab index is used as an index into _pluginModels,
                                // and its pluginName as a key into _plugins. An index or name
                                // missing from either throws.
                                var plg = _plugins[_pluginModels[tabtopPanl.SelectedIndex].pluginName];
                                // Only type-1 plugins that have a Url are reloaded, through their
                                // parameterless RefreshBrowser method called by reflection.
                                if (!string.IsNullOrEmpty(plg.Url)&&  _pluginModels[tabtopPanl.SelectedIndex].pluginType == 1)
                                {

                                    ReflectionService.ReflectInvokeMethod(plg, "RefreshBrowser", Type.EmptyTypes, null);
                                }
                            }
                            F5dt = now;
                        }
                    }
                    break;
                case MessageType.WM_SHOWNOTICE:
                    {
                        // A new NotificationMessage window is created for each such message.
                        NotificationMessage notification = new NotificationMessage();
                        notification.Show();
                    }
                    break;
                case MessageType.WM_SHOWNOTIFYWINDOW:
                    {
                        string param = getStringFromParam(lParam);
                        ShowNotifyWindow(param, null);
                    }
                    break;
                case MessageType.WM_SHOWLARGENOTIFYWINDOW:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload must be JSON for a LargeNotifyModel; it opens the centered
                        // window instead of the corner one.
                        ShowNotifyWindow(null, JsonConvert.DeserializeObject<LargeNotifyModel>(param));
                    }
                    break;
                case MessageType.WM_SETLOGINED:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is two '▓'-separated fields passed in order to SetToLogin. A
                        // payload without '▓' throws.
                        String[] pass = param.Split('▓');
                        SetToLogin(pass[0], pass[1]);
                    }
                    break;
                case MessageType.WM_NEWLOGIN:
                    {
                        Login();
                    }
                    break;
                case MessageType.WM_POSTH5MESSAGE:
                    {
                        string param = getStringFromParam(lParam);
                        String[] pass = param.Split('▓');
                        // A payload that does not split into exactly two fields is dropped without
                        // posting anything.
                        if (pass.Length != 2)
                            return IntPtr.Zero;
                        PostH5Message(pass[0], pass[1]);
                    }
                    break;
                case MessageType.WM_REFLUSHJWT:
                    {
                        string param = getStringFromParam(lParam);
                        refreshJWT(param);
                    }
                    break;
                case MessageType.WM_SETWINDOWCONVER:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is "id▓loginType" for setWindowConver; for example "1▓0"
                        // shows the login view with the logo overlay.
                        String[] pass = param.Split('▓');
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            setWindowConver(pass[0], pass[1]);
                        }));
                    }
                    break;
                case MessageType.WM_UNSETWINDOWCONVER:
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            string param = getStringFromParam(lParam);
                            unSetWindowConver(param);
                        }));
                    }
                    break;
                case MessageType.WM_UPDATESCORES:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is the new score text, shown as sent.
                        updateUserScore(param);
                    }
                    break;
                case MessageType.WM_REINIT:
                    {
                        Init();
                    }
                    break;
                case MessageType.WM_CEFLOADCOMPLETE:
                    // Marshalled to the window's dispatcher; since the hook already runs on the UI
                    // thread, CEFLoadComplete runs before the hook returns.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        string page = getStringFromParam(lParam);
                        CEFLoadComplete(page);
                    }));
                    break;
                //获取子窗口焦点
                case MessageType.WM_GETFOCUSWINDOW:
                    {
                        // Has the same effect as WM_COPYDATA command 123: it clears
                        // isUserinfoShown and hides the user-info floating window.
                        Console.WriteLine("隐藏了！");
                        isUserinfoShown = false;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            userinfoFloatingWindow.Visibility = Visibility.Hidden;
                        }));
                    }
                    break;

                case MessageType.WM_OPENPRODUCT:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is the product id passed on to the page as JSON by
                        // OpenProduct.
                        OpenProduct(param);
                    }
                    break;
                case MessageType.WM_OPENCMD:
                    {
                        string param = getStringFromParam(lParam);
                        // The payload is script text that is run in the main page plugin.
                        OpenCmd(param);
                    }
                    break;
                case (MessageType.WM_SHOWFULLSCREENCOVER):
                    {
                        OpenFullScreenCover();
                        break;
                    }
                case (MessageType.WM_HIDEFULLSCREENCOVER):
                    {
                        HideFullScreenCover();
                        break;
                    }
                case MessageType.WM_JUMPTOREGISTER:
                    {
                        UserRegister();
                        break;
                    }
                case MessageType.WM_JUMPTOPAGE:
                    {
                        String param = getStringFromParam(lParam);
                        JumpToPage(param);
                        break;
                    }
                case MessageType.WM_USERLOGOUT:
                    {
                        SetToUnLogin(true);
                        break;
                    }
                case MessageType.WM_UPDATEUSERINFO:
                    {
                        string param = getStringFromParam(lParam);
                        UpdateUserInfo(param);
                        break;
                    }
                case MessageType.WM_REFRESHJWT:
                    {
                        string param = getStringFromParam(lParam);
                        SetJWT(param);
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        #endregion

        #region 通知弹窗
        /// <summary>
        /// 通知弹窗（uiApp.ShowNotifyWindow / ShowLargeNotifyWindow 及其他进程发来）：address 在右下角窗口打开；
        /// large 在遮罩之上的居中窗口按它的大小打开，isHTML 时 url 是页面内容
        /// </summary>
        private void ShowNotifyWindow(string address, LargeNotifyModel large)
        {
            // openLocation "0" is the corner popup used for a plain address, and "1" is the popup
            // over the full-screen cover used for a LargeNotifyModel.
            popupWindowModel pm = new popupWindowModel();
            pm.openLocation = large == null ? "0" : "1";
            // When isHTML is set, url holds page markup and is turned into a data URI. "<b>x</b>"
            // becomes data:text/html;charset=utf-8,%3Cb%3Ex%3C%2Fb%3E.
            pm.openUrl = large == null ? address : (large.isHTML ? "data:text/html;charset=utf-8," + Uri.EscapeDataString(large.url) : large.url);
            // Only openLocation is copied into popJson; from, noticeId and popwindowType keep
            // their defaults, unlike the MQ popups.
            pm.popJson = new popJson();
            pm.popJson.openLocation = pm.openLocation;
            CEFWindow win = new CEFWindow();
            win.SetWindowData(pm);
            // There is no search for an open matching window, so each call adds a new window to
            // browserList.
            browserList.Add(win._windowID, win);
            if (large == null)
            {
                win.Topmost = true;
                win.Owner = this;
            }
            else
            {
                // Width and height apply only when both are positive; otherwise the CEFWindow
                // keeps its own size.
                if (large.Width > 0 && large.Height > 0)
                {
                    win.Width = large.Width;
                    win.Height = large.Height;
                }
                OpenFullScreenCover();
                // Owning the popup by the cover keeps it above the cover, as in the MQ "1" popups.
                win.Owner = _coverWindow;
            }
            // Shown only after Owner is set, so it appears with its final ownership.
            win.Show();
        }
        #endregion

        #region 打开产品型号IDE
        private void OpenProduct(string productId)
        {
            List<IPlugin> _sendPlugins = new List<IPlugin>();
            _sendPlugins.Add(_mainPagePlugin);
            // The id is JSON-serialized so quotes and backslashes are escaped, and null becomes an
            // empty string. "P1" is sent as {"productId":"P1"}.
            fireAngularEvent("openProduct", "200", "打开应用", "{\"productId\":" + JsonConvert.SerializeObject(productId ?? "") + "}", _sendPlugins);
        }
        #endregion

        #region 执行命令
        private void OpenCmd(String url)
        {
            List<IPlugin> _sendPlugins = new List<IPlugin>();
            // The one-entry type array selects the RunJS overload that takes a single string when
            // it is called by reflection.
            Type[] paramTypes = new Type[1];
            paramTypes[0] = "1".GetType();
            object[] param = new object[1];
            param[0] = url;
            _sendPlugins.Add(_mainPagePlugin);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (IPlugin plugin in _sendPlugins)
                {
                    // Both Invoke calls target the UI dispatcher; from the UI thread they run
                    // inline.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ReflectionService.ReflectInvokeMethod(plugin, "RunJS", paramTypes, param);
                    }));
                }
            }))
                ;
            // Activates the main window after the script has been handed to the page.
            Activate();
        }

        /// <summary>
        /// CEF页面初始化完成时调用（主要用于首页）
        /// </summary>
        private void CEFLoadComplete(string page = "")
        {
            // Only page "1" leads to popups; any other value, including the default empty string,
            // does nothing.
            if (page == "1")
            {
                // The argument to showPopupWindows is "1" when no user is logged in, "2" for an
                // individual user and "3" for every other logged-in user.
                if (UserAndSoftInfo.loginReturnInfo == null)
                {
                    showPopupWindows("1");
                    return;
                }

                if (UserAndSoftInfo.loginReturnInfo.isIndividualUser)
                {
                    showPopupWindows("2");
                    return;
                }
                showPopupWindows("3");
            }
        }

        #endregion

        private void updateUserScore(string score)
        {
            // Without a logged-in user the score is dropped.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return;
            }
            //0: 个人用户   1: 企业用户
            if (UserAndSoftInfo.loginReturnInfo.userType == 0)
            {
                // The score is stored only when the floating window exists; if it is null, neither
                // the stored field nor a label is changed.
                if (userinfoFloatingWindow != null)
                {
                    UserAndSoftInfo.loginReturnInfo.PERSONALEXPERIENCE = score;
                    userinfoFloatingWindow.lbljyz.Text = score;
                }
            }
            else
            {
                if (userinfoFloatingWindow != null)
                {
                    // Users with any userType other than 0 keep the score in EXPERIENCE instead of
                    // PERSONALEXPERIENCE, and it is shown in the same label.
                    UserAndSoftInfo.loginReturnInfo.EXPERIENCE = score;
                    userinfoFloatingWindow.lbljyz.Text = score;
                }
            }
        }
        public void setWindowConver(string id, string loginType)
        {
            // id "6" shows only the background panel and hides all four overlay images. It returns
            // before loginType is read, so the login area is left as it was.
            if (id == "6")
            {
                this.stpBG.Visibility = Visibility.Visible;
                this.logoConver.Visibility = Visibility.Hidden;
                this.navConver.Visibility = Visibility.Hidden;
                this.loginConver.Visibility = Visibility.Hidden;
                this.menuConver.Visibility = Visibility.Hidden;
                return;
            }
            // loginType "1" shows the logged-in view only when login info exists, and otherwise
            // falls back to the guide view. Unknown values leave the login area unchanged.
            switch (loginType)
            {
                case "0":
                    showLogin();
                    break;
                case "1":
                    if (UserAndSoftInfo.loginReturnInfo != null)
                    {
                        showLogined();
                        break;
                    }
                    showGuideLogined();
                    break;
                case "2":
                    showGuideLogined();
                    break;

            }
            // For ids "1" to "4", exactly one of the four overlays (logo, nav, login, menu, in
            // that order) gets aeroImage.png, and the other three get FileInfo.png.
            switch (id)
            {
                case "0"://引导
                    this.stpBG.Visibility = Visibility.Visible;
                    this.logoConver.Visibility = Visibility.Hidden;
                    this.navConver.Visibility = Visibility.Hidden;
                    this.loginConver.Visibility = Visibility.Hidden;
                    this.menuConver.Visibility = Visibility.Hidden;
                    break;
                case "1":
                    this.stpBG.Visibility = Visibility.Hidden;
                    this.logoConver.Visibility = Visibility.Visible;
                    // siteoforigin pack URIs resolve against the application's launch folder, so
                    // the images are read from Resource/system beside the program and not from
                    // embedded resources.
                    this.logoConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/aeroImage.png"));
                    this.navConver.Visibility = Visibility.Visible;
                    this.navConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.loginConver.Visibility = Visibility.Visible;
                    this.loginConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.menuConver.Visibility = Visibility.Visible;
                    this.menuConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.newMainStpBG.Visibility = Visibility.Visible;
                    break;
                case "2"://账号不开放
                    // id "2" sets showMainCount, which makes a later unSetWindowConver leave the
                    // overlays showing unless it is called with loginType "3".
                    isOwerShow = false;
                    showMainCount = true;
                    this.stpBG.Visibility = Visibility.Hidden;
                    this.logoConver.Visibility = Visibility.Visible;
                    this.logoConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.navConver.Visibility = Visibility.Visible;
                    this.navConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/aeroImage.png"));
                    this.loginConver.Visibility = Visibility.Visible;
                    this.loginConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.menuConver.Visibility = Visibility.Visible;
                    this.menuConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.newMainStpBG.Visibility = Visibility.Visible;
                    break;
                case "3":
                    this.stpBG.Visibility = Visibility.Hidden;
                    this.logoConver.Visibility = Visibility.Visible;
                    this.logoConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.navConver.Visibility = Visibility.Visible;
                    this.navConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.loginConver.Visibility = Visibility.Visible;
                    this.loginConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/aeroImage.png"));
                    this.menuConver.Visibility = Visibility.Visible;
                    this.menuConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.newMainStpBG.Visibility = Visibility.Visible;
                    break;
                case "4":
                    this.stpBG.Visibility = Visibility.Hidden;
                    this.logoConver.Visibility = Visibility.Visible;
                    this.logoConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.navConver.Visibility = Visibility.Visible;
                    this.navConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.loginConver.Visibility = Visibility.Visible;
                    this.loginConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/FileInfo.png"));
                    this.menuConver.Visibility = Visibility.Visible;
                    this.menuConver.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/aeroImage.png"));
                    this.newMainStpBG.Visibility = Visibility.Visible;
                    break;
                case "5":
                    // id "5" changes only isOwerShow and shows no overlays, but the login area
                    // switch above has still run.
                    isOwerShow = false;
                    break;

            }
        }
        public void unSetWindowConver(string loginType = "0")
        {

            // Picks the login area view first. "0" and "3" choose between the logged-in and login
            // views according to whether login info exists.
            switch (loginType)
            {
                case "0":
                    if (UserAndSoftInfo.loginReturnInfo != null)
                    {
                        showLogined();
                        break;
                    }
                    showLogin();
                    break;
                case "1":
                    showLogined();
                    break;
                case "2":
                    showGuideLogined();
                    break;
                case "3":
                    if (UserAndSoftInfo.loginReturnInfo != null)
                    {
                        showLogined();
                    }
                    else
                    {
                        showLogin();
                    }
                    // Only loginType "3" clears showMainCount, so only it can hide overlays left
                    // up by setWindowConver id "2". For example, after setWindowConver("2", "0"),
                    // unSetWindowConver("0") keeps them and unSetWindowConver("3") hides them.
                    showMainCount = false;
                    break;
            }
            // While showMainCount is true, the overlays and backgrounds stay visible even though
            // the login area was switched.
            if (!showMainCount)
            {
                this.stpBG.Visibility = Visibility.Hidden;
                this.logoConver.Visibility = Visibility.Hidden;
                this.navConver.Visibility = Visibility.Hidden;
                this.loginConver.Visibility = Visibility.Hidden;
                this.newMainStpBG.Visibility = Visibility.Hidden;
                this.menuConver.Visibility = Visibility.Hidden;
            }
        }
        public void PostH5Message(string data, string orign)
        {
            Type[] types = new Type[1];
            types[0] = "1".GetType();
            object[] param = new object[1];
            // data and orign are pasted into the script as they are, so each must already be a
            // JavaScript expression. data {"a":1} with orign '*' gives
            // window.postMessage({"a":1},'*').
            string paramStr = "window.postMessage(" + data + "," + orign + ")";
            param[0] = paramStr;
            // Broadcast to every plugin that has a non-empty Url, not only the main page.
            foreach (IPlugin plugin in _plugins.Values)
            {

                IPlugin plg = plugin;
                if (!String.IsNullOrEmpty(plg.Url))
                {
                    ReflectionService.ReflectInvokeMethod(plg, "RunJS", types, param);
                }
            }
        }
        /// <summary>
        /// 两个param参数都为路径
        /// </summary>
        /// <param name="exeName"></param>
        /// <param name="param"></param>
        private void openExeFile(string exeName, string param = "")
        {
            List<IPlugin> _sendPlugins = new List<IPlugin>();
            // The result goes to both the main page and the app-center plugins.
            _sendPlugins.Add(_mainPagePlugin);
            _sendPlugins.Add(_appCenterPlugin);
            string statusCode = "200";
            string msg = "打开成功";
            // Status is 400 when the file does not exist, 300 when the started process has already
            // exited at the check, and 200 otherwise. Exceptions from Process.Start are not caught
            // and escape the method.
            if (!File.Exists(exeName))
            {
                statusCode = "400";
                msg = "路径未找到";
            }
            else
            {
                ProcessStartInfo info = new ProcessStartInfo(exeName, param);//定义一个程序的启动信息  
                // The working directory is the executable's own folder, so relative paths used by
                // the started program resolve there.
                info.WorkingDirectory = System.IO.Path.GetDirectoryName(exeName); //定义程序的路径  
                Process process = Process.Start(info);
                if (process.HasExited)
                {
                    statusCode = "300";
                    msg = "打开失败";
                }
            }
            // The opeModel field tells the receiving page that this result comes from an exe
            // launch.
            fireAngularEvent("updateAppInfo", statusCode, msg, "{\"opeModel\":\"openExe\"}", _sendPlugins);
        }

        private string getStringFromParam(IntPtr lParam)
        {
            // Used for the named custom messages as well as WM_COPYDATA, so each of those senders
            // must also pass a pointer to a COPYDATASTRUCT in lParam. The string returned is a
            // managed copy and does not depend on the sender's buffer after the message returns.
            COPYDATASTRUCT copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            return copyData.lpData;
        }

        void CertificateDetection(Object obj)
        {
            // The timer is held only in a local, and it repeats every 10,000 ms (10 s), raising
            // Elapsed on a thread-pool thread.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(TimeEvent);
            timer.Interval = 1000 * 10;
            timer.Enabled = true;
        }

        void CertificateDetectionUp(Object obj)
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(TimeEventUp);
            // This timer fires every 600,000 ms, which is 10 minutes, and drives TimeEventUp.
            timer.Interval = 60000 * 10;
            timer.Enabled = true;
        }

        private void TimeEvent(object sender, ElapsedEventArgs e)
        {
            // Each tick connects to port 1113 at the address from NetWorkHelper.GetAddressIP. The
            // client is passed as the async state for ConnectCallback.
            String ip = NetWorkHelper.GetAddressIP();
            // A new client replaces the one in tcpcz on every tick. A freshly created client is
            // never connected, so BeginConnect is reached on each tick.
            this.tcpcz = new TcpClient();
            if (this.tcpcz.Connected == false)
            {
                this.tcpcz.BeginConnect(ip, 1113, this.ConnectCallback, this.tcpcz);
            }
        }

        private void TimeEventUp(object sender, ElapsedEventArgs e)
        {
            // Same connection as TimeEvent on the slower timer, but completion goes to
            // ConnectCallbackUp.
            String ip = NetWorkHelper.GetAddressIP();
            this.tcpcz = new TcpClient();
            if (this.tcpcz.Connected == false)
            {
                this.tcpcz.BeginConnect(ip, 1113, this.ConnectCallbackUp, this.tcpcz);
            }
        }
    }
}
