/*
 * Implements the host framework's plugin contract by supplying a name, a menu title, an icon pack
 * URI and flags that tell the host which right-panel areas to show and whether login is needed.
 * The main and right user controls are created on first property access and cached, so the host
 * gets the same instance each time. Before the main panel is shown, the plugin looks up the main
 * page service and asks it to update the app list and refresh news. Closing the main app is never
 * vetoed.
 */
using DALMEVIA.VALMENO.Framework;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 我的E366的ZXT.VALMENO.FrameWork 组件
    /// </summary>
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Created on first read of PluginMainForm and reused afterwards; PluginUI hands out this
        /// same instance.
        /// </summary>
        private PluginMainUI _mainui;
        /// <summary>
        /// Created on first read of PluginRightForm and reused afterwards.
        /// </summary>
        private PluginRightUI _rightui;
        private string _pluginName = "MyVALMENO";
        private string _pluginMainMenuTitle = "我的E366";
        private bool _isNeedLogin = false;

        #region IPlugin 成员

        /// <summary>
        /// Plugin 不能重复
        /// </summary>
        public string PluginName
        {
            get { return _pluginName; }
            set { _pluginName = value; }
        }

        public string PluginIco
        {
            // Pack URI to an image resource in the framework assembly rather than this plugin's
            // own; the icon is fixed and has no setter.
            get { return "pack://application:,,,/DALMEVIA.VALMENO.Framework;component/Images/VALMENO.png"; }
        }

        /// <summary>
        /// 显示主菜单标题。
        /// 只有标题，不显示图标
        /// </summary>
        public string PluginMainMenuTitle
        {
            get { return _pluginMainMenuTitle; }
            set { _pluginMainMenuTitle = value; }
        }

        /// <summary>
        /// Plugin 主面板ui
        /// 装载到MainView中
        /// </summary>
        public UserControl PluginMainForm
        {
            get
            {
                // Built only when first requested, so a plugin whose panel is never shown creates
                // no main control.
                if (_mainui == null)
                {
                    _mainui = new PluginMainUI();
                }
                return _mainui;
            }
        }

        /// <summary>
        /// 通知插件关闭主程序。插件如果否决本次关闭，则应返回false,阻止关闭。
        /// </summary>
        /// <returns></returns>
        public bool CanCloseMainApp()
        {
            return true;
        }

        /// <summary>
        /// 显示主面板之前被调用
        /// </summary>
        /// <param name="param"></param>
        public void PluginMainFormShow(object param = null)
        {
            // Lookup may return null, and the as-cast yields null for a service of another type;
            // in either case the method does nothing. The param argument is not used.
            object obj = ServiceManager.Instance.GetService(typeof(IMainPage));
            if (obj != null)
            {
                IMainPage mainpage = obj as IMainPage;
                if (mainpage != null)
                {
                    mainpage.UpdateMyAppList();
                    mainpage.RefreshNewsInfo();
                }
            }
           
        }

        public bool IsShowMainFormRightPanel
        {
            get { return true; }
        }

        /// <summary>
        /// 主面板的右侧默认区域
        /// </summary>
        public bool IsShowMainFormRightPanel_Contact
        {
            get { return true; }
        }

        /// <summary>
        /// 装载到主面板右边区域的UI
        /// </summary>
        public System.Windows.Controls.UserControl PluginRightForm
        {
            get
            {
                if (_rightui == null)
                    _rightui = new PluginRightUI();
                return _rightui;
            }
        }

        /// <summary>
        /// 主面板右侧是否显示广告Gif区域
        /// </summary>
        public bool IsShowMainFormRightPanel_Adv
        {
            get { return true; }
        }

        /// <summary>
        /// 主面板是否需要显示登录
        /// </summary>
        public bool IsNeedLogin
        {
            get { return _isNeedLogin; }
            set { _isNeedLogin = value; }
        }

        public object PluginUI
        {
            // Reading this property also triggers creation of the cached main control.
            get { return PluginMainForm; }
        }

        /// <summary>
        /// These four are plain auto-properties with no behavior in this class; they start as false
        /// or null.
        /// </summary>
        public bool IsOpenUrl { get; set; }

        public bool IsOfflineMode { get; set; }

        public string OfflineHTML { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Does nothing; no code in this class opens a browser.
        /// </summary>
        public void CloseBrowser()
        {
        }

        #endregion

        #region Build-in

        public PluginEntry()
            : base()
        {
            // These assignments repeat the field defaults; the controls stay uncreated until their
            // properties are read.
            _mainui = null;
            _rightui = null;
        }

        #endregion
    }
}
