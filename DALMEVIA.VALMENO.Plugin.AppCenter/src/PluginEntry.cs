/*
 * Plugin entry point for the app center. It lazily creates one PluginMainUI that PluginUI and
 * PluginMainForm share, and it reports fixed values for name, icon, menu title and panel options.
 * PluginMainFormShow turns a pending "store" switch request into page index 1 and starts an
 * asynchronous delegate. The delegate's completion callback, UpdateCallBack, refreshes the app
 * lists through the registered IAppCenter service, switches to the requested page, clears the
 * request and calls HideLoading on the main UI.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin
{
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Created on first access to PluginUI or PluginMainForm; UpdateCallBack also uses it, so
        /// one of those getters must run before the callback fires, or it throws.
        /// </summary>
        PluginMainUI _mainui = null;

        #region IPlugin 接口实现

        public object PluginUI
        {
            get
            {
                if (_mainui == null)
                    _mainui = new PluginMainUI();
                return _mainui;

            }
        }

        public string PluginName
        {
            get { return "AppCenter"; }
            // This setter and the other empty setters discard the value, so these properties stay
            // constant.
            set { }
        }
        public string PluginIco
        {
            get { return "nav_application.png"; }
        }

        public string PluginMainMenuTitle
        {
            get { return "应用中心"; }
            set { }
        }

        public UserControl PluginMainForm
        {
            get
            {
                if (_mainui == null)
                    _mainui = new PluginMainUI();
                return _mainui;
            }
        }

        public bool CanCloseMainApp()
        {
            return true;
        }
        /// <summary>
        /// 插件处理部份 
        /// </summary>
        /// <param name="param">1应用商店</param>
        public void PluginMainFormShow(object param = null)
        {
            // An explicit param wins; otherwise a pending switch value of "store" selects page 1,
            // and any other value leaves param null.
            if (param == null && !String.IsNullOrEmpty(GlobalManager.instance.SwitchAppPluginParam))
            {
                if (GlobalManager.instance.SwitchAppPluginParam == "store") param = 1;
            }

            Action action = () =>
            {
                try
                {
                }
                catch (WebException ex)
                {
                    LogHelper.ErrorLog(GetType() + ".PluginMainFormShow", ex);
                    MessageBoxHelper.Show("网络异常,请检查网络！", "提示", MessageBoxButton.OK, 347, 187);

                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog(GetType() + ".PluginMainFormShow", ex);
                }
            };
            // BeginInvoke runs the delegate on a thread-pool thread and then calls UpdateCallBack
            // on that same thread, with param passed along as AsyncState.
            action.BeginInvoke(UpdateCallBack, param);
        }
        /// <summary>
        /// 异步调用完成
        /// </summary>
        /// <param name="r">可以用AsyncState 获取param</param>
        public void UpdateCallBack(IAsyncResult r)
        {
            {
                // If no IAppCenter service is registered, nothing is refreshed and no page switch
                // happens, but HideLoading still runs.
                var u = ServiceManager.Instance.GetService(typeof(IAppCenter));
                if (u != null)
                {
                    var app = u as IAppCenter;
                    if (app != null)
                    {
                        // The lists are refreshed only when the service reports that both of them
                        // may be refreshed.
                        if (app.CanRefreshAppStoreList() && app.CanRefreshMyAppList())
                        {
                            app.RefreshMyAppList();

                            // Dispatcher.Invoke runs the ranking refresh on the UI thread and
                            // blocks this background thread until it finishes; RefreshMyAppList
                            // above runs on the background thread.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                app.RefreshAppRankingList();
                            }));
                        }
                        if (r.AsyncState != null)
                        {
                            //切换切换左侧栏目，当前为应用市场
                            string param = r.AsyncState.ToString();
                            // A "store" request reaches here as 1, becomes "1" and parses back to
                            // 1; a non-numeric param makes int.Parse throw.
                            int index = int.Parse(param);
                            app.SwitchPage(index);
                            //用完后清空是否是从其它插件跳过来的标志
                            GlobalManager.instance.SwitchAppPluginParam = "";
                        }
                    }
                }
                _mainui.HideLoading();
            }
        }

        public bool IsOpenUrl()
        {
            return false;
        }

        public string Url()
        {
            return "";
        }

        /// <summary>
        /// These explicit interface members forward to the public methods, so IsOpenUrl is always
        /// false and Url is always empty; their setters ignore the value.
        /// </summary>
        bool IPlugin.IsOpenUrl { get { return IsOpenUrl(); } set { } }

        string IPlugin.Url { get { return Url(); } set { } }

        /// <summary>
        /// Unlike the fixed properties, these two auto-properties keep whatever the host assigns.
        /// </summary>
        public bool IsOfflineMode { get; set; }

        public string OfflineHTML { get; set; }

        public void CloseBrowser()
        {
        }

        #region IPlugin 成员

        public bool IsShowMainFormRightPanel
        {
            get { return false; }
        }

        public bool IsShowMainFormRightPanel_Contact
        {
            get { return true; }
        }

        public UserControl PluginRightForm
        {
            get { return null; }
        }

        #endregion

        #region IPlugin 成员


        public bool IsShowMainFormRightPanel_Adv
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region IPlugin 成员


        public bool IsNeedLogin
        {
            get { return true; }
            set { }
        }

        #endregion


        #endregion
    }
}
