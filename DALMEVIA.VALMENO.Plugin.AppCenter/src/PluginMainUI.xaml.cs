/*
 * Builds the app center view and registers itself as the IAppCenter service. It shows a my-app
 * list read from the database and a store list fetched from the web, as child controls of two
 * panels, plus ranking and recent-use views backed by view models. The constructor starts a
 * background load, and until the store list's first load finishes, SetupApp requests are queued
 * and replayed afterwards. Public methods may run on any thread: data is fetched on the caller's
 * thread, and panel changes go through Dispatcher.Invoke, which blocks until the UI thread has run
 * them. List items are matched to apps by the AppID of their AppInfoModel DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Plugin.AppStore.ViewModel;
using DALMEVIA.VALMENO.Plugin.MyApp.ViewModel;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 应用中心主界面：我的应用、应用商店、排行和最近使用；作为 IAppCenter 服务供其它插件调用。
    /// 调用可能来自后台线程，界面操作都经过 Dispatcher。
    /// </summary>
    public partial class PluginMainUI : UserControl, IAppCenter
    {
        /// <summary>
        /// Set for the duration of a refresh and read by CanRefreshMyAppList and
        /// CanRefreshAppStoreList from other threads. It is volatile so those reads see the latest
        /// value.
        /// </summary>
        private volatile bool _refreshingMyApp;
        private volatile bool _refreshingAppStore;
        private AppRankingViewModel _rankingViewModel;
        private RecentUseViewModel _recentUseViewModel;
        //应用商店列表首次加载完之前交来的安装请求，加载结束时执行；之后为 null
        private List<Action> _setupsWhileLoading = new List<Action>();
        /// <summary>
        /// Guards _setupsWhileLoading, which SetupApp reads on the caller's thread while the loader
        /// swaps it to null on the background thread.
        /// </summary>
        private readonly object _setupLock = new object();

        public PluginMainUI()
        {
            InitializeComponent();
            // The XAML views must already carry these view model types as DataContext when
            // InitializeComponent returns. A different type throws InvalidCastException, and a
            // missing one leaves the field null.
            _rankingViewModel = (AppRankingViewModel)appRankingView.DataContext;
            _recentUseViewModel = (RecentUseViewModel)recentUseView.DataContext;
            ServiceManager.Instance.RemoveService(typeof(IAppCenter));
            ServiceManager.Instance.AddService(typeof(IAppCenter), this);
            //应用商店和最近使用在后台加载
            Action load = () =>
            {
                RefreshAppStoreList();
                RefreshRecentUseList();
                //加载期间 PluginEntry.UpdateCallBack 不刷新我的应用和排行（首次打开时多是如此），加载完后刷新
                RefreshMyAppList();
                Dispatcher.Invoke(new Action(RefreshAppRankingList));
            };
            // BeginInvoke runs the load on a thread-pool thread, so the constructor returns
            // without waiting for the database or web calls.
            load.BeginInvoke(null, null);
        }

        /// <summary>
        /// 隐藏加载中提示
        /// </summary>
        public void HideLoading()
        {
            Dispatcher.Invoke(new Action(() => gridLoading.Visibility = Visibility.Collapsed));
        }

        #region IAppCenter

        public void RefreshMyAppList()
        {
            _refreshingMyApp = true;
            try
            {
                // The database read runs on the caller's thread. ToList copies the result so the
                // UI lambda works on a fixed list.
                List<AppInfoModel> list = AppBLLNew.GetMyAppListFromDB().ToList();
                Dispatcher.Invoke(new Action(() =>
                {
                    // Handlers are detached before Clear, because AppOpenClose's events would
                    // otherwise still reference and call the removed items.
                    UnRegReadStartParamEvent();
                    myAppPanel.Children.Clear();
                    list.ForEach(AddMyAppItem);
                }));
            }
            finally
            {
                _refreshingMyApp = false;
            }
        }

        public void RefreshAppStoreList()
        {
            _refreshingAppStore = true;
            try
            {
                // This call fills AppBLLNew.AppStoreInfoList, which is copied on the next line
                // before the UI thread reads it.
                AppBLLNew.GetAppStoreInfoFromWeb();
                List<AppInfoModel> list = AppBLLNew.AppStoreInfoList.ToList();
                Dispatcher.Invoke(new Action(() =>
                {
                    appStorePanel.Children.Clear();
                    foreach (AppInfoModel model in list)
                    {
                        appStorePanel.Children.Add(new AppStoreListItem
                        {
                            AppID = model.AppID,
                            ShowName = model.ShowName,
                            Summary = model.Summary,
                            NewVer = model.NewVer,
                            AppSize = model.AppSize,
                            DataContext = model
                        });
                    }
                }));
            }
            finally
            {
                _refreshingAppStore = false;
                List<Action> setups;
                // The queue is taken and set to null under the lock, then run outside it; from
                // then on SetupApp no longer queues. This happens in finally, so queued requests
                // run even if the web fetch threw, and they then fail in SetupAppFromStore if the
                // item is missing.
                lock (_setupLock)
                {
                    setups = _setupsWhileLoading;
                    _setupsWhileLoading = null;
                }
                if (setups != null)
                {
                    // Each replay calls SetupApp again with its original arguments on this
                    // background thread. It scrolls again when not coming from open-app, then goes
                    // straight to SetupAppFromStore.
                    setups.ForEach(setup => setup());
                }
            }
        }

        public void RefreshAppRankingList()
        {
            _rankingViewModel.RefreshRankingList();
        }

        public void RefreshRecentUseList()
        {
            _recentUseViewModel.RefreshRecentUseList();
        }

        /// <summary>
        /// 安装应用：从打开应用过来时不切换到应用商店
        /// </summary>
        public bool SetupApp(string appid, bool isFromOpenApp)
        {
            if (!isFromOpenApp)
            {
                ScrollAppStoreListItemIntoView(appid);
            }
            lock (_setupLock)
            {
                // While the first store load is pending, the request is queued and true is
                // returned before it is known whether the app is in the store.
                if (_setupsWhileLoading != null)
                {
                    _setupsWhileLoading.Add(() => SetupApp(appid, isFromOpenApp));
                    return true;
                }
            }
            return SetupAppFromStore(appid);
        }

        public void SwitchPage(int idx)
        {
            Dispatcher.Invoke(new Action(() => tabMain.SelectedIndex = idx));
        }

        public bool SetupAppFromStore(string appid)
        {
            // FindItem marshals to the UI thread itself, and Setup is then invoked there too.
            // Returns false and logs when no store item has this AppID.
            AppStoreListItem item = FindItem<AppStoreListItem>(appStorePanel, appid);
            if (item == null)
            {
                LogHelper.WriteLog("应用商店中找不到应用" + appid);
                return false;
            }
            Dispatcher.Invoke(new Action(item.Setup));
            return true;
        }

        public void ScrollAppStoreListItemIntoView(string appid)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Tab index 1 is selected before the lookup; BringIntoView only scrolls if that
                // tab holds appStorePanel.
                tabMain.SelectedIndex = 1;
                AppStoreListItem item = FindItem<AppStoreListItem>(appStorePanel, appid);
                if (item != null)
                {
                    item.BringIntoView();
                }
            }));
        }

        public void RemoveAppFromMyAppList(string appid)
        {
            RemoveItem<MyAppListItem>(myAppPanel, appid);
        }

        public void RemoveAppFromAppStoreList(string appid)
        {
            RemoveItem<AppStoreListItem>(appStorePanel, appid);
        }

        /// <summary>
        /// 解除我的应用列表各项对读取启动参数事件的绑定
        /// </summary>
        public void UnRegReadStartParamEvent()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (MyAppListItem item in myAppPanel.Children.OfType<MyAppListItem>())
                {
                    AppOpenClose.ReadStartParamBegined -= item.ShowLoading;
                    AppOpenClose.ReadStartParamComplated -= item.HideLoading;
                }
            }));
        }

        public void AddAppToMyAppList(AppInfoModel model)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Adding is skipped when an item with this AppID already exists, so repeated calls
                // don't duplicate it.
                if (FindItem<MyAppListItem>(myAppPanel, model.AppID) == null)
                {
                    AddMyAppItem(model);
                }
            }));
        }

        /// <summary>
        /// 列表项按自己的模型和任务管理器中的任务状态重新显示
        /// </summary>
        public void UpdateMyAppState(string appid, AppState state)
        {
            ReloadItem<MyAppListItem>(myAppPanel, appid);
        }

        public void UpdateAppStoreState(string appid, AppState state)
        {
            ReloadItem<AppStoreListItem>(appStorePanel, appid);
        }

        public bool CanRefreshMyAppList()
        {
            return !_refreshingMyApp;
        }

        public bool CanRefreshAppStoreList()
        {
            return !_refreshingAppStore;
        }

        public void AppSetupReportProgress(string appid, string msg, long maxvalue, long curvalue)
        {
            AppStoreListItem item = FindItem<AppStoreListItem>(appStorePanel, appid);
            if (item != null)
            {
                item.AppSetupReportProgress(msg, maxvalue, curvalue);
            }
        }

        public void AppUnSetupReportProgress(string appid, string msg, long maxvalue, long curvalue)
        {
            // Uninstall and update progress go to the my-app item and install progress to the
            // store item; progress for an app with no item is dropped.
            MyAppListItem item = FindItem<MyAppListItem>(myAppPanel, appid);
            if (item != null)
            {
                item.AppUnSetupReportProgress(msg, maxvalue, curvalue);
            }
        }

        public void AppUpdateReportProgress(string appid, string msg, long maxvalue, long curvalue)
        {
            MyAppListItem item = FindItem<MyAppListItem>(myAppPanel, appid);
            if (item != null)
            {
                item.AppUpdateReportProgress(msg, maxvalue, curvalue);
            }
        }

        #endregion

        #region 列表项

        private void AddMyAppItem(AppInfoModel model)
        {
            myAppPanel.Children.Add(new MyAppListItem
            {
                AppID = model.AppID,
                ShowName = model.ShowName,
                Summary = model.Summary,
                ShowVer = model.ShowVer,
                AppSize = model.AppSize,
                DataContext = model
            });
        }

        private T FindItem<T>(Panel panel, string appid) where T : FrameworkElement
        {
            // Dispatcher.Invoke runs directly when already on the UI thread, which is why
            // RemoveItem and ReloadItem can call FindItem inside their own Invoke. The first child
            // of type T whose AppInfoModel has an equal AppID wins; children with other
            // DataContexts never match.
            return Dispatcher.Invoke(new Func<T>(() => panel.Children.OfType<T>()
                .FirstOrDefault(i => i.DataContext is AppInfoModel && ((AppInfoModel)i.DataContext).AppID == appid)));
        }

        private void RemoveItem<T>(Panel panel, string appid) where T : FrameworkElement
        {
            Dispatcher.Invoke(new Action(() =>
            {
                T item = FindItem<T>(panel, appid);
                if (item != null)
                {
                    panel.Children.Remove(item);
                }
            }));
        }

        private void ReloadItem<T>(Panel panel, string appid) where T : FrameworkElement
        {
            Dispatcher.Invoke(new Action(() =>
            {
                T item = FindItem<T>(panel, appid);
                if (item != null)
                {
                    object model = item.DataContext;
                    // Setting the same object again would raise no change. DataContext is
                    // therefore cleared and restored so every binding re-reads the model.
                    item.DataContext = null;
                    item.DataContext = model;
                }
            }));
        }

        #endregion
    }
}
