/*
 * Adapts one embedded browser page to the host's plugin interface. The MainUI property builds the
 * browser lazily from Url on first read. Url must therefore be set before PluginUI,
 * PluginMainForm, LoadUrl or ReloadLoadUrl is first used, and later Url changes only take effect
 * through ReloadLoadUrl. RunJS, RefreshBrowser, CloseBrowser and ShutdownBrowser check _mainui
 * directly and do nothing before the browser exists. LoadUrl instead goes through MainUI and so
 * creates it.
 */
using System.Windows.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 浏览器插件：主程序为导航中每个未指定dll的页面创建一个，页面地址由 Url 给出。
    /// 主程序通过反射调用 LoadUrl、RunJS、RefreshBrowser、ReloadLoadUrl、CloseBrowser、ShutdownBrowser、DestoryBrowser。
    /// </summary>
    public class PluginEntry : IPlugin
    {
        MainUI _mainui = null;
        string _url = "";

        /// <summary>
        /// 第一次使用时以当前 Url 创建
        /// </summary>
        public MainUI MainUI
        {
            get
            {
                // Created once only; changing Url afterwards does not rebuild the control.
                if (_mainui == null)
                    _mainui = new MainUI(Url);
                return _mainui;
            }
        }

        #region IPlugin 成员

        public object PluginUI
        {
            get { return MainUI; }
        }

        public string PluginName { get; set; }

        public string PluginIco
        {
            get { return ""; }
        }

        public string PluginMainMenuTitle { get; set; }

        public UserControl PluginMainForm
        {
            get { return MainUI; }
        }

        public UserControl PluginRightForm
        {
            get { return null; }
        }

        public bool CanCloseMainApp()
        {
            return true;
        }

        public bool IsOpenUrl { get; set; }

        public bool IsOfflineMode { get; set; }

        public string OfflineHTML { get; set; }

        public string Url
        {
            get { return _url; }
            // Null is stored as an empty string, so MainUI never receives a null address.
            set { _url = value ?? ""; }
        }

        /// <summary>
        /// 主程序每次显示本插件时调用：页面已在 MainUI 创建时按 Url 打开，换页走 LoadUrl / ReloadLoadUrl，这里不重新加载
        /// </summary>
        public void PluginMainFormShow(object param = null)
        {
        }

        public bool IsShowMainFormRightPanel
        {
            get { return false; }
        }

        public bool IsShowMainFormRightPanel_Contact
        {
            get { return false; }
        }

        public bool IsShowMainFormRightPanel_Adv
        {
            get { return false; }
        }

        public void CloseBrowser()
        {
            if (_mainui != null)
                _mainui.browser.CloseBrowser();
        }

        public bool IsNeedLogin { get; set; }

        #endregion

        public void LoadUrl(string url)
        {
            // Going through the MainUI property means a first call creates the browser at Url and
            // then loads url on top of it.
            MainUI.browser.LoadUrl(url);
        }

        public void RunJS(string js)
        {
            if (_mainui != null)
                _mainui.browser.RunJS(js);
        }

        /// <summary>
        /// 重新加载当前页面（F5）
        /// </summary>
        public void RefreshBrowser()
        {
            // Reloads from the address held by the inner browser object, not from Url, so it
            // reflects wherever the page now is.
            if (_mainui != null)
                _mainui.browser.LoadUrl(_mainui.browser.browser.Address);
        }

        /// <summary>
        /// 重新加载 Url（Url 被改后调用）
        /// </summary>
        public void ReloadLoadUrl()
        {
            // Same path as LoadUrl, so it also creates the browser if it does not exist yet.
            LoadUrl(Url);
        }

        public void ShutdownBrowser()
        {
            if (_mainui != null)
                _mainui.browser.ShutdownBrowser();
        }

        public void DestoryBrowser()
        {
            // Only closes the browser; it does not call ShutdownBrowser.
            CloseBrowser();
        }
    }
}
