/*
 * Hosts a CefSharp WinForms browser inside a WPF user control, starting the process-wide CEF
 * runtime if it is not yet running and then building a browser with its JavaScript-bound objects
 * and handlers. InitBrowser builds every browser. It is called from the constructor, from LoadHtml
 * and LoadUrl when the current browser has been disposed, and from the load-end check when a page
 * fails to answer app.Test(). Each rebuild keeps the old browser in browserLast, hides it and
 * disposes it on the UI thread two seconds later through a timer, while the new one becomes
 * host.Child. Window ID and info live in fields, so each rebuilt browser receives them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using CefSharp;
using CefSharp.WinForms;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    /// <summary>
    /// CefBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class CefBrowser : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The browser currently shown in host. It is replaced, not reused, on each InitBrowser
        /// call, so code holding an earlier reference may hold a disposed control.
        /// </summary>
        public DALMEVIAChromiumWebBrowser browser;
        /// <summary>
        /// Address the next built browser loads, and the text Browser_FrameLoadEnd looks for in
        /// loaded URLs. Only the constructor and the disposed branch of LoadUrl set it.
        /// </summary>
        private string _address;

        /// <summary>
        /// Private copies kept so InitBrowser can hand them to each newly built browser.
        /// </summary>
        String _windowID, _windowInfo;
        /// <summary>
        /// 窗口ID
        /// </summary>
        public String WindowID;
        /// <summary>
        /// Sets the ID on this control and on the current browser; later rebuilds take it from
        /// _windowID.
        /// </summary>
        public void setWindowID(String winID)
        {
            this._windowID = winID;
            this.WindowID = winID;
            this.browser.WindowID = this._windowID;
        }

        /// <summary>
        /// Unlike setWindowID, keeps no public copy. The value reaches the current browser now and
        /// each rebuilt browser through InitBrowser.
        /// </summary>
        public void setWindowInfo(String windowInfo)
        {
            _windowInfo = windowInfo;

            this.browser.WindowInfo = this._windowInfo;
        }

        
        /// <summary>
        /// Counts failed app.Test() checks across rebuilds; it is compared with MaxTryCount before
        /// being incremented.
        /// </summary>
        int _trycout = 0;
        const int MaxTryCount = 3;
        /// <summary>
        /// Previous browser, hidden and waiting for _timer_Elapsed to dispose it.
        /// </summary>
        public DALMEVIAChromiumWebBrowser browserLast;

        /// <summary>
        /// Delay timer that disposes browserLast; a new one is created for each rebuild that has a
        /// previous browser.
        /// </summary>
        System.Timers.Timer _timer;
        /// <summary>
        /// InitializeComponent runs first so that host exists before InitBrowser assigns its child.
        /// </summary>
        public CefBrowser(string address,bool isTest = false)
        {
            this._address = address;
            InitializeComponent();

            CefSettings settings = new CefSettings();

            // The Flash plugin is looked up next to the executable.
            string pepflashplayer = System.Windows.Forms.Application.StartupPath + "\\pepflashplayer.dll";
            settings.CefCommandLineArgs.Add("enable-npapi", "1");
            settings.CefCommandLineArgs.Add("ppapi-flash-path", pepflashplayer);
            settings.CefCommandLineArgs.Add("ppapi-flash-version", "21.0.0.213");

            settings.CefCommandLineArgs.Add("RemoteDebuggingPort", "8088");
            settings.CefCommandLineArgs.Add("disable-gpu", "1");
            settings.AcceptLanguageList = "zh_CN";
            settings.Locale = "zh_CN";
            
            // The cache sits under the current working directory, which can differ from the
            // startup path used for the plugin.
            settings.CachePath = System.IO.Directory.GetCurrentDirectory() + "\\Database\\cef";
            settings.CefCommandLineArgs.Add("enable-simple-cache-backend", "enable");
            settings.UserAgent = "Mozilla/5.0 (Windows NT 6.2; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/49.0.2623.110 Safari/537.36 eqjs_cefbrowser";

            // Only the first instance in the process reaches Cef.Initialize, so settings built by
            // any later CefBrowser are ignored.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings, false, false);
                Cef.EnableHighDPISupport();
            }

         
            InitBrowser(false);
        }
        /// <summary>
        /// 设置浏览器初始化的工作都在这里做
        /// </summary>
        /// <param name="istest">因为加载浏览器内核较慢，
        /// 所以采用了再次新创建browser，与之前的放到缓存中，解决显示页面慢的问题，http访问的页面可以这样做，
        /// file形式访问的页面由于资源加载比较慢，所以这样会导致，css等资源发生变化</param>
        private void InitBrowser(bool istest = false)
        {
            // The outgoing browser, null on the first call, is kept alive until the timer disposes
            // it.
            browserLast = browser;

            // The new browser starts loading _address as soon as it is created, filling the host.
            browser = new DALMEVIAChromiumWebBrowser(this._address)
            {
                Location = new System.Drawing.Point(0, 0),
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            //app对应于app.show("credence/php/bgqy.php?flag=1");
            AppEventHandler appEventHandler = new AppEventHandler();
            // Each rebuild creates a new AppEventHandler and gives it this specific browser
            // instance.
            appEventHandler.setBrowser(browser);

            // CefSharp binds JavaScript objects only when they are registered before the
            // underlying browser is created. Each rebuild therefore registers fresh handler
            // instances under the same four names.
            browser.RegisterAsyncJsObject("app", appEventHandler);
            // Restores the ID and info, so they survive recreation.
            browser.WindowID = this._windowID;
            browser.WindowInfo = this._windowInfo;
            //uiApp提供与CEF相关所有操作的处理
            browser.RegisterAsyncJsObject("uiApp", new UIEventHandler());
            //requestApp提供接口请求的服务
            browser.RegisterAsyncJsObject("requestApp", new RequestEventHandler());
            browser.RegisterAsyncJsObject("messageApp", new MessageEventHandler());


            ///以下为重要设置

            browser.DownloadHandler = new DownloadHandler();

            browser.DialogHandler = new DialogHandler();

            browser.DragHandler = new DragHandler();

            // Popups go through LifeSpanHandlerJump, which turns them into application messages
            // instead of CEF windows.
            browser.LifeSpanHandler = new LifeSpanHandlerJump();

            browser.MenuHandler = new MenuHandler();

            browser.RequestHandler = new RequestHandler();

            browser.ConsoleMessage += Browser_ConsoleMessage;

            browser.LoadError += Browser_LoadError;

            // Drives the app.Test() check, which can trigger a rebuild.
            browser.FrameLoadEnd += Browser_FrameLoadEnd;



            //将浏览器添加到Form上

            host.Child = null;
            // The old browser is hidden at once and is disposed by _timer_Elapsed after 2000 ms.
            if (browserLast != null)
            {
                browserLast.Visible = false;
                _timer = new System.Timers.Timer();
                _timer.Interval = 2000;
                _timer.Elapsed += _timer_Elapsed;
                _timer.Start();
            }

            // Attaching to the WindowsFormsHost shows the new browser.
            host.Child = this.browser;

        }

        /// <summary>
        /// Only the main frame of a URL containing _address starts the check; subframes and other
        /// pages are ignored. The check runs in a Task because it waits for a script result, and
        /// that wait must not block the thread raising this event.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if(e.Url.Contains(_address) && e.Frame.IsMain && !e.Frame.IsDisposed)
            {
                // The event args and the browser of this moment go in as task state. A rebuild
                // that replaces the browser field therefore does not change which browser is
                // tested.
                Task t = new Task((k) =>
                {
                    List<Object> objs = k as List<Object>;
                    FrameLoadEndEventArgs ef = objs[0] as FrameLoadEndEventArgs;
                    DALMEVIAChromiumWebBrowser _browser = objs[1] as DALMEVIAChromiumWebBrowser;
                    if (_browser.IsDisposed)
                    {
                        return;
                    }
                        

                    // Success is false when the script throws or the bound app object cannot be
                    // called.
                    var task = CefSharp.WebBrowserExtensions.EvaluateScriptAsync(_browser,"app.Test()");
                    task.Wait();

                    if (!task.Result.Success)
                    {
                        // The post-increment compares the old value. The test passes for counts 0,
                        // 1 and 2 and fails from 3 on, so this check triggers at most three
                        // rebuilds.
                        if (_trycout++ < MaxTryCount)
                        {
                            // A rebuild touches WPF and WinForms controls, so it is marshaled
                            // synchronously to this control's UI thread.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                InitBrowser(true);
                            }));

                        }
                    }
                }, new List<Object>() { e, browser });
                t.Start();
            }                      
        }

        /// <summary>
        /// Load errors are only logged, with the code and the text as two separate entries.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            WriteLog(String.Format("e.ErrorCode:{0}", e.ErrorCode));
            WriteLog(String.Format("e.ErrorText:{0}", e.ErrorText));
        }

        private void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
        }

        public static void WriteLog(string str)
        {
            if (!System.IO.Directory.Exists("Log"))
            {
                System.IO.Directory.CreateDirectory("Log");
            }
            var msg = String.Format("{0}", str);

            String name = DateTime.Now.ToString("yyyy-MM-dd") + "Log.txt";

            using (System.IO.StreamWriter sw
                = new System.IO.StreamWriter("Log\\" + name, true))
            {
                sw.WriteLine("***********************************************************************");
                sw.WriteLine(DateTime.Now.ToString("HH:mm:ss"));
                sw.WriteLine(msg);
                sw.WriteLine("---------------------------------------------------------");
                sw.Close();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped and released here, while disposing
        /// the WinForms control is queued to the UI thread.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timer.Enabled = false;
            _timer.Dispose();
            _timer = null;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                browserLast.Dispose();
            }));
        }

        /// <summary>
        /// 关闭浏览器的调试窗口
        /// </summary>
        public void CloseDevTools()
        {
            // DevTools calls need the underlying browser to exist; before that, the call does
            // nothing.
            if (browser.IsBrowserInitialized)
            {
                browser.CloseDevTools();
            }
            
        }

        /// <summary>
        /// 显示浏览器的调试窗口
        /// </summary>
        public void ShowDevTools()
        {
           if (browser.IsBrowserInitialized)
            {
                browser.ShowDevTools();
            }
        }

        /// <summary>
        /// Once the browser is disposed, LoadHtml and LoadUrl detect it and build a new one.
        /// </summary>
        public void CloseBrowser()
        {
            browser.Dispose();
        }

        /// <summary>
        /// Shuts down the CEF runtime for the whole process, which affects every browser, not only
        /// this one.
        /// </summary>
        public void ShutdownBrowser()
        {
            Cef.Shutdown();
        }

        public void LoadHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return;
            }

            // A disposed browser is first rebuilt for the stored _address; its content is then
            // replaced with the HTML.
            if (browser.IsDisposed)
            {
                host.Child = null;
                InitBrowser();
                browser.LoadHtml(html, "http://home.example/");
            }
            else
            {
                browser.LoadHtml(html, "http://home.example/");


            }

        }

        /// <summary>
        /// When the browser is disposed, the new address is stored and the rebuilt browser loads it
        /// from its constructor. Otherwise the live browser navigates while _address keeps its old
        /// value, so Browser_FrameLoadEnd still matches the earlier address.
        /// </summary>
        public void LoadUrl(string address)
        {
            if (browser.IsDisposed)
            {
                host.Child = null;
                this._address = address;
                InitBrowser();
                return;
            }
            else
            {
                host.Child = null;
                browser.Load(address);
                host.Child = browser;
                
            }
                
        }

        /// <summary>
        /// Fire-and-forget, with no result returned; nothing runs before the browser is
        /// initialized.
        /// </summary>
        public void RunJS(String js)
        {
            if (browser.IsBrowserInitialized)
            {
                browser.ExecuteScriptAsync(js);
            }
           
        }
    }
}
