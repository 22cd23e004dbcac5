/*
 * Connects the user-center screen to the host through IPlugin, building one PluginMainUI lazily
 * and handing out that same instance from every member that needs it. PluginUI, PluginMainForm,
 * the Url setter, PluginMainFormShow and refresh each create it on first use, so any of them may
 * be called first. The panel flags and the icon name are fixed values, and the remaining
 * auto-properties store what the host sets.
 */
using DALMEVIA.VALMENO.Framework;
using System.Windows.Controls;
using System.Windows;
using DALMEVIA.VALMENO.Plugin.UserCenter;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using System.Security.Principal;

namespace DALMEVIA.VALMENO.Plugin
{
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Shared view instance; stays null until the first member that needs the UI runs.
        /// </summary>
        public PluginMainUI _mainui=null;
        //页面显示后需要打开的URL
        string _url;

        public object PluginUI
        {
            get
            {
                if (_mainui == null)
                {
                    _mainui = new PluginMainUI();
                }

                return _mainui;
            }
        }

        public string PluginIco
        {
            get
            {
                return "nav_user.png";
            }
        }

        public string PluginName{get;set;}

        /// <summary>
        /// Returns the same object as PluginUI, typed as UserControl.
        /// </summary>
        public UserControl PluginMainForm
        {
            get
            {
                if (_mainui == null)
                {
                    _mainui = new PluginMainUI();
                }

                return _mainui;
            }
        }


        /// <summary>
        /// Returning true means this plugin never blocks the main application from closing.
        /// </summary>
        public bool CanCloseMainApp()
        {
            
            return true;
        }


        public bool IsOpenUrl{get;set;}

        public bool IsOfflineMode{get;set;}

        public string OfflineHTML{get;set;}

        /// <summary>
        /// 页面显示后需要打开的URL
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            // The setter makes sure the view exists before the value is stored.
            set
            {
                if (_mainui == null)
                {
                    _mainui = new PluginMainUI();
                }
                _url = value;
            }

        }


        public void PluginMainFormShow(object param=null)
        {
            if (_mainui == null)
            {
                _mainui = new PluginMainUI();
            }

        }


        /// <summary>
        /// The generic right panel is off, while the contact and advertising panels below are on.
        /// </summary>
        public bool IsShowMainFormRightPanel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 显示联系面板
        /// </summary>
        public bool IsShowMainFormRightPanel_Contact
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 不需要显示
        /// </summary>
        public UserControl PluginRightForm
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 显示企业印象教育培训广告
        /// </summary>
        public bool IsShowMainFormRightPanel_Adv
        {
            get
            {
                return true;
            }
        }

        public string PluginMainMenuTitle{get;set;}

        public void CloseBrowser()
        {
        }

        public bool IsNeedLogin
        {
            get;
            set;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void refresh()
        {
            if (_mainui == null)
            {
                _mainui = new PluginMainUI();
            }
            // Refresh is passed to the view with argument 0, after the view has been created if
            // needed.
            _mainui.Refresh(0);
        }
    }


}
