/*
 * Registers the feedback plugin with the host through IPlugin. It reports its names, requires
 * login by default, and hands out one lazily created PluginMainUI as both its main form and its UI
 * object. It offers no side or advertising panel, always lets the main app close, and its show and
 * close hooks do nothing.
 */
using System.Runtime.CompilerServices;

using DALMEVIA.VALMENO.Framework;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    public class PluginEntry : IPlugin
    {
        PluginMainUI _mainui = null;
        string _pluginName = "我要反馈";
        string _pluginMainMenuTitle = "意见反馈";
        bool _isNeedLogin = true;
        #region IPlugin 成员
        public  string PluginName
        {
            
            get
            {
                return _pluginName;
            }
            set { _pluginName = value; }
        }
        public  string PluginIco
        {
            
            get
            {
                // Returns fixed text that does not follow changes made through the PluginName
                // setter.
                return "我要反馈";
            }
        }

        /// <summary>
        /// 获取主菜单标题
        /// </summary>
        public  string PluginMainMenuTitle
        {
            get { return _pluginMainMenuTitle; }
            set { _pluginMainMenuTitle = value; }
        }

        /// <summary>
        /// 获取主界面形状,如果没有,可以返回null
        /// </summary>
        public System.Windows.Controls.UserControl PluginMainForm
        {
            get
            {
                // The tabs are built only when the host first asks for the form. Later reads,
                // including those through PluginUI, get the same instance.
                if(_mainui == null)
                    _mainui = new PluginMainUI();
                return _mainui;
            }
        }

        /// <summary>
        /// 检查插件是否可以安全关闭
        /// </summary>
        /// <returns>如果可以安全关闭，返回 true；否则，返回 false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanCloseMainApp()
        {
            // This always returns true, so this plugin never blocks the host from closing.
            return true;
        }

        /// <summary>
        /// 插件被主窗体管理器调用时的相应处理过程
        /// </summary>
        /// <param name="param">相应的参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PluginMainFormShow(object param = null)
        {
        }

        /// <summary>
        /// 插件是否要显示主界面右侧功能面板
        /// </summary>
        public bool IsShowMainFormRightPanel
        {
            // All three panel flags return false and PluginRightForm returns null, so the host
            // gets no side panel content from this plugin.
            get { return false; }
        }

        /// <summary>
        /// 插件是否要显示主界面右面功能面板
        /// </summary>
        public bool IsShowMainFormRightPanel_Contact
        {
            get { return false; }
        }

        /// <summary>
        /// 获取用于显示的用户控件界面
        /// </summary>
        /// <returns>用户控件界面</returns>
        public System.Windows.Controls.UserControl PluginRightForm
        {
            get { return null; }
        }

        /// <summary>
        /// 插件是否要显示主界面广告功能面板
        /// </summary>
        public bool IsShowMainFormRightPanel_Adv
        {
            get { return false; }
        }
        /// <summary>
        /// 插件是否需要登录
        /// </summary>
        public bool IsNeedLogin
        {
            get
            {
                return _isNeedLogin;
            }
            set { _isNeedLogin = value; }
        }

        public object PluginUI
        {
            get { return PluginMainForm; }
        }

        public bool IsOpenUrl { get; set; }

        public bool IsOfflineMode { get; set; }

        public string OfflineHTML { get; set; }

        public string Url { get; set; }

        public void CloseBrowser()
        {
        }
        #endregion
    }
}
