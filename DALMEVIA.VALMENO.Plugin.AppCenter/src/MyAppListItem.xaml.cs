/*
 * A WPF list row for one installed app. When its DataContext becomes an AppInfoModel, it loads the
 * logo once and sets up the open, update, uninstall, buy and purchase-history buttons from the
 * app's enable flag, its cached update info and its stored authorization record. Update and
 * uninstall are handed to AppTaskManager on a background delegate with four callbacks: a
 * running-app confirmation, success, failure and progress. UI work in those callbacks goes through
 * the Dispatcher. Task progress is sent to the IAppCenter and IMainPage services by app id. The
 * public ...ReportProgress methods let callers on any thread drive this row's progress bar and
 * busy label through StartTasking.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Update;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 我的应用列表项
    /// </summary>
    public partial class MyAppListItem : UserControl
    {

        /// <summary>
        /// Five string dependency properties registered without metadata, so they have no default
        /// value and no change callback. InitBinding binds ShowName, Summary, ShowVer and AppSize
        /// to text blocks; AppID is not bound here.
        /// </summary>
        public static readonly  DependencyProperty AppIDProperty =  DependencyProperty.Register("AppID", typeof(string),  typeof(MyAppListItem));
        public static readonly  DependencyProperty ShowNameProperty =  DependencyProperty.Register("ShowName", typeof(string),  typeof(MyAppListItem));
        public static readonly  DependencyProperty SummaryProperty =  DependencyProperty.Register("Summary", typeof(string),  typeof(MyAppListItem));
        public static readonly  DependencyProperty ShowVerProperty =  DependencyProperty.Register("ShowVer", typeof(string),  typeof(MyAppListItem));
        public static readonly  DependencyProperty AppSizeProperty =  DependencyProperty.Register("AppSize", typeof(string),  typeof(MyAppListItem));

        /// <summary>
        /// Copy of the current model's AppID, set in the DataContext handler. It is used for the
        /// task-state lookup and for the online-service call in Buy_Click.
        /// </summary>
        private string _appid = "";
        /// <summary>
        /// Gates the logo load. It is 0 only before the first AppInfoModel arrives, so later
        /// DataContext changes keep the logo that was loaded first.
        /// </summary>
        private int _counter = 0;
        /// <summary>
        /// The DataContext cast to AppInfoModel. The button handlers and Update dereference it, so
        /// they assume a model has already been assigned.
        /// </summary>
        private AppInfoModel _model = null;

        /// <summary>
        /// 构造
        /// </summary>
        public MyAppListItem()
        {
            // InitializeComponent creates the named elements (appShowName, appSummary and so on),
            // so it must run before InitBinding calls SetBinding on them.
            InitializeComponent();
            InitBinding();

            // All model-driven setup (logo, buttons, restored update progress) happens in this
            // handler rather than in the constructor.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(MyAppListItem_DataContextChanged);
        }

        /// <summary>
        /// 应用程序ID
        /// </summary>
        public string AppID
        {
            get{ return  base.GetValue(AppIDProperty) as string; }
            set{ base.SetValue(AppIDProperty, value); }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string ShowName
        {
            get{ return  base.GetValue(ShowNameProperty) as string; }
            set{ base.SetValue(ShowNameProperty, value); }
        }

        /// <summary>
        /// summary
        /// </summary>
        public string Summary
        {
            get{ return  base.GetValue(SummaryProperty) as string; }
            set{ base.SetValue(SummaryProperty, value); }
        }

        /// <summary>
        /// 显示版本
        /// </summary>
        public string ShowVer
        {
            get{ return  base.GetValue(ShowVerProperty) as string; }
            set{ base.SetValue(ShowVerProperty, value); }
        }

        /// <summary>
        /// 应用程序大小
        /// </summary>
        public string AppSize
        {
            get{return  base.GetValue(AppSizeProperty) as string; }
            set{base.SetValue(AppSizeProperty, value); }
        }

        /// <summary>
        /// 初始化绑定
        /// </summary>
        private void InitBinding()
        {
            // Each binding uses this control as its Source, so the text follows the dependency
            // properties and not the DataContext. This file never copies model values into these
            // properties; they change only when set from outside.
            Binding b = new Binding("ShowName") { Source = this };
            appShowName.SetBinding(TextBlock.TextProperty, b);

            Binding b1 = new Binding("Summary") { Source = this };
            appSummary.SetBinding(TextBlock.TextProperty, b1);

            Binding b2 = new Binding("ShowVer") { Source = this };
            appshowver.SetBinding(TextBlock.TextProperty, b2);

            Binding b3 = new Binding("AppSize") { Source = this };
            appsize.SetBinding(TextBlock.TextProperty, b3);
        }

        /// <summary>
        /// 列表项数据上下文修改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyAppListItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext returns before _model is touched, so the previous model and UI
            // stay in place.
            if (this.DataContext == null) return;

            _model = this.DataContext as AppInfoModel;

            // A DataContext of another type has already set _model to null at this point, so the
            // handlers that read _model depend on the next AppInfoModel arriving.
            if (_model == null) return;

            _appid = _model.AppID;

            if (_model != null)
            {
                if (_counter == 0)
                {
                    // The logo is cleared, then set either from the icon URL or to the default
                    // image.
                    imgAppLogo.Source = null;
                    //原路径不放图标文件，为兼容以前的插件处理下
                    if (!string.IsNullOrEmpty(_model.ProductIconUrl))
                    {
                        // A non-empty ProductIconUrl is passed with the app id to GetAppLogo. An
                        // empty one is logged and replaced by the default logo.
                        imgAppLogo.Source = AppOpenClose.GetAppLogo(_model.AppID, _model.ProductIconUrl);
                    }
                    else
                    {
                        LogHelper.WriteLog(_model.AppID + "应用的图标URL为空，这里使用默认图标来显示");
                        imgAppLogo.Source = AppOpenClose.GetDefalutAppLogo();
                    }
                    _counter++;
                }

                // The buttons are recomputed on every model change, unlike the logo, so new update
                // or authorization data is picked up when the row is rebound.
                RefreshOperateButtons();
                
                //处理升级的显示状态
                AppTaskStateInfo taskInfo = AppTaskManager.Instance.GetAppTaskState(_appid);
                // Only an update in progress is restored here. The task's stored values are copied
                // to the bar, so with MaxValue 200 and CurValue 50 the bar reopens a quarter full
                // with the update label.
                if (taskInfo != null && taskInfo.TaskState == AppTaskState.Updateing)
                {
                    StartTasking(AppTaskState.Updateing);
                    prgMyapp.Maximum = taskInfo.MaxValue;
                    prgMyapp.Value = taskInfo.CurValue;

                }
            }
            else
            {
                LogHelper.WriteLog(this.GetType() + ".MyAppListItem_DataContextChanged，在我的应用基本信息缓存中找不到" + _model.AppID + "的数据模型");
            }
        }

        /// <summary>
        /// 刷新操作按钮
        /// </summary>
        private void RefreshOperateButtons()
        {
            //刷新应用更新按钮的显示或隐藏
            AppUpdateInfoModel upInfo = AppBLLNew.GetAppUpdateInfo_Memory(_model.AppID);
            // A missing model or a null isEnable is treated as "1". Only "0" takes the first
            // branch; every other value takes the open-button branch.
            string str=string.Empty;
            if(_model==null || _model.isEnable==null)
            {
                str = "1";
            }
            else
            {
                str = _model.isEnable;
            }
            // For "0": without update info, btnUpdate and the split button are hidden and
            // uninstall is shown. With update info, the split button reads 更新 and its update entry
            // is hidden, whichever isforce value is set.
            if (str == "0")
            {
                if (upInfo == null)
                {
                    btnUpdate.Visibility = Visibility.Collapsed;
                    spbtn.Visibility = Visibility.Collapsed;
                    btnUnInstall.Visibility = Visibility.Visible;

                }
                else
                {
                    if (upInfo.isforce == "Y")
                    {
                        spbtn.Content = "更新";
                        spbtn.Visibility = Visibility.Visible;
                        spbtnUpdate.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spbtn.Content = "更新";
                        spbtn.Visibility = Visibility.Visible;
                        spbtnUpdate.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // For any other flag, the split button reads 打开. Update info with isforce "Y"
                // relabels it 更新 and shows its uninstall entry. Other update info leaves it as 打开.
                // spbtn_Click compares this label text.
                spbtn.Content = "打开";
                spbtn.Visibility = Visibility.Visible;
                if (upInfo == null)
                {
                    spbtnUpdate.Visibility = Visibility.Collapsed; 
                }
                else
                {
                    if (upInfo.isforce == "Y")
                    {
                        spbtn.Visibility = Visibility.Visible;
                        spbtn.Content = "更新";
                        spbtnUnInstall.Visibility = Visibility.Visible;
                        spbtnUpdate.Visibility = Visibility.Collapsed; 
                    }
                }
            }

            //刷新购买按钮的显示或隐藏
            AppAuthorizeModel authInfo = AppBLLNew.GetAppAuthorizeFromDB(_model.AppID);
            // With no authorization record, both purchase buttons are hidden. Otherwise each
            // button gets its text even when hidden, and is shown only when its flag is "1" and
            // its text is non-empty.
            if (authInfo == null)
            {
                btnBuy.Visibility = Visibility.Collapsed;

                btnBuyLog.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnBuy.Content = authInfo.PayButtonText;
                if (authInfo.IsShowPayButton == "1" && !string.IsNullOrEmpty(authInfo.PayButtonText))
                    btnBuy.Visibility = Visibility.Visible;
                else
                    btnBuy.Visibility = Visibility.Collapsed;
                btnBuyLog.Content = authInfo.PayHistoryButtonText;
                if (authInfo.IsShowPayHistoryButton == "1" && !string.IsNullOrEmpty(authInfo.PayHistoryButtonText))
                    btnBuyLog.Visibility = Visibility.Visible;
                else
                    btnBuyLog.Visibility = Visibility.Collapsed;
            }
        }

  
        #region 卸载功能

        /// <summary>
        /// 卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnInstall_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // Both this handler and external callers of the public UnInstall method go through the
            // same confirmation.
            UnInstall();
        }

        /// <summary>
        /// (UI线程)卸载进度汇报
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="maxvalue"></param>
        /// <param name="curvalue"></param>
        public void AppUnSetupReportProgress(string msg, long maxvalue, long curvalue)
        {
            // Callable from any thread. Invoke is synchronous, so the caller waits until the bar
            // is updated. StartTasking runs on every report, so a row not yet showing the busy
            // label switches to it on the first report.
            this.Dispatcher.Invoke(new Action(() =>
            {
                StartTasking(AppTaskState.UnSetuping);
                prgMyapp.Maximum = maxvalue;
                prgMyapp.Value = curvalue;
            }));
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public void UnInstall()
        {
            try
            {
                // Declining returns before any UI state changes.
                if (!MessageBoxHelper.Show(
                    "确定要卸载该应用吗？", "提示", MessageBoxButton.YesNo, 347, 187))
                    return;

                // The busy state is set on the UI thread before the work is queued, so it shows at
                // once.
                StartTasking(AppTaskState.UnSetuping);
                // Delegate BeginInvoke runs the body on a thread-pool thread. The surrounding
                // catch only sees exceptions raised before the delegate is queued.
                new Action(() =>
                {
                    //调用统一卸载接口
                    string   appid = _model.AppID;
                    // The id is captured in appid first, so the failure and progress callbacks use
                    // that copy. The local version is passed with the id.
                    AppTaskManager.Instance.AppUnSetup(_model.AppID, _model.LocalVer,
                        new AppTaskManager.AppIsRunHandler(() =>
                        {
                            // Called on the worker thread. Dispatcher.Invoke blocks it until the
                            // user answers, and res stays true unless the user picks No.
                            bool res = true;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (!MessageBoxHelper.Show("该应用已启动，卸载将自动关闭该应用，确定要卸载吗？", "提示", MessageBoxButton.YesNo, 347, 187))
                                    res = false;
                            }));
                            return res;
                        })
                        , new AppTaskManager.AppTaskSuccessHandler(() =>
                        {
                            //设置需要重新获取用户拥有的应用
                            AppBLLNew.NeedReGetAppStore = true;
                            // On success, both flags are set so the store and my-app data are
                            // fetched again. The IAppCenter lists are then refreshed on the UI
                            // thread.
                            AppBLLNew.NeedReGetMyAppList = true;
                            //相关界面刷新
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                                IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                                appCenterPlugin.RefreshMyAppList();
                                appCenterPlugin.RefreshAppRankingList();
                            }));
                        })
                        , new AppTaskManager.AppTaskFailHandler((AppTaskResult res) =>
                        {
                            // On failure, the busy state is cleared first. The failure message is
                            // logged under the app id, and the flags and refresh are the same as
                            // on success.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                //修改任务处理状态
                                EndTasking();
                                AppLog.WriteLog(appid, res.ExceptMsg);
                                //设置需要重新获取用户拥有的应用
                                AppBLLNew.NeedReGetAppStore = true;
                                AppBLLNew.NeedReGetMyAppList = true;
                                //相关界面刷新
                                object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                                IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                                appCenterPlugin.RefreshMyAppList();
                                appCenterPlugin.RefreshAppRankingList();
                            }));
                        })
                        , new AppTaskManager.AppTaskProgressReportHandler((string msg, long maxvalue, long curvalue) =>
                        {
                            // Runs on the worker without the Dispatcher. When the IAppCenter
                            // service is absent or of another type, the report is dropped.
                            object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                            if (appCenterPluginObj != null)
                            {
                                IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                                if (appCenterPlugin != null)
                                {
                                    // Progress goes through IAppCenter, keyed by appid, and not
                                    // straight to this control. The row showing the app may be
                                    // replaced when the list is refreshed.
                                    appCenterPlugin.AppUnSetupReportProgress(appid, msg, maxvalue, curvalue);
                                }
                            }
                        }));

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {

                // Failures before the delegate is queued, such as in the confirmation or
                // StartTasking, are logged, and the my-app list is refreshed.
                LogHelper.ErrorLog("卸载应用", ex);
                object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                appCenterPlugin.RefreshMyAppList();
            }
        }
        #endregion

        #region 升级功能

        /// <summary>
        /// 进度显示
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="maxvalue"></param>
        /// <param name="curvalue"></param>
        /// <param name="par1"></param>
        private void ReportProgress(string msg, int maxvalue, int curvalue, Object par1)
        {
            // Sets only the bar's range and value, without touching the busy label. par1 is not
            // read.
            this.Dispatcher.Invoke(new Action(() =>
            {
                prgMyapp.Maximum = maxvalue;
                prgMyapp.Value = curvalue;
            }));
        }

        /// <summary>
        /// 鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Also reached from spbtn_Click when the split button reads 更新.
            Update();


        }

    
        public void AppUpdateReportProgress(string msg, long maxvalue, long curvalue)
        {
            // The update counterpart of AppUnSetupReportProgress. It shows the 更新中 label and
            // blocks the caller until the UI thread has applied the values.
            this.Dispatcher.Invoke(new Action(() =>
            {
                StartTasking(AppTaskState.Updateing);
                prgMyapp.Maximum = maxvalue;
                prgMyapp.Value = curvalue;
            }));

        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {

            string errmsg;
            // The checks run in order: disk space, internet, platform minimum version, install
            // directory. Each failure shows a message and returns before StartTasking, so no busy
            // state appears.
            bool ret = UpdateBLL.CheckHardDiskFreeSpace(out errmsg);
            if (!ret)
            {
                MessageBoxHelper.Show(errmsg, "提示", System.Windows.MessageBoxButton.OK, 347, 187); 
                return;
            }

            //升级前再次检查网络
            if (!NetWorkHelper.IsConnectedInternet())
            {
                NetWorkHelper.ShowNetDisConnectedTip();
                return;
            }


            //升级前判断电石运行平台的版本是否满足该应用运行所依赖的最低版本，不满足要求则不能升级。
            string deOSVersion = AppBLL.GetMainAppVersionNew();

            string depMsg = null;
            // The app's minimum required platform version is checked. On failure, depMsg holds the
            // text shown to the user.
            if (!AppBLL.CheckAppNeedPlatVerNew(_model.AppNeedPlatformMinVer, out depMsg))
            {
                MessageBoxHelper.Show(depMsg, "提示", System.Windows.MessageBoxButton.OK, 347, 187); 
                return;
            }

            // When the install directory is missing, the user may reinstall with SetupApp(id,
            // false), which shows a message if it fails. The method returns in every case, so no
            // update follows.
            if (!AppOpenClose.AppInstallDirExist(_model.InstallPath))
            {
                //应用安装目录不存在
                if (MessageBoxHelper.Show("该应用的安装目录不存在，是否进行安装", "提示", MessageBoxButton.YesNo, 347, 187))
                {
                    if (!AppSetupBLL.SetupApp(_model.AppID, false))
                    {
                        MessageBoxHelper.Show("安装失败，请到应用中心卸载后重新安装", "提示", MessageBoxButton.OK, 347, 187); 
                    }
                }
                return;
            }

            //更新应用用户行为
            UserBLL.UpdateUserAction("应用中心", string.Format("更新应用：{0}", _model.AppName), "按钮");

            // TextBlock is not focusable by default, so Focusable must be set before Focus() can
            // take focus.
            appSummary.Focusable = true;
            appSummary.Focus();

            // The same pattern as UnInstall: the busy state is set on the UI thread, then the task
            // runs on a thread-pool delegate.
            StartTasking(AppTaskState.Updateing);
            new Action(() =>
            {
                // The name and id are captured before the task, so the failure message and
                // progress reports use these values.
                string appname = _model.ShowName;
                string appid  = _model.AppID;
                AppTaskManager.Instance.AppUpdate(_model.AppID
                    , new AppTaskManager.AppIsRunHandler(() =>
                    {

                        // The same blocking confirmation as in uninstall. The inner return only
                        // leaves the dispatched lambda; res carries the answer out.
                        bool res = true;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!MessageBoxHelper.Show("该应用已启动，更新将自动关闭该应用，确定要更新吗？", "提示", MessageBoxButton.YesNo, 347, 187))
                            {
                                res = false;
                                return;
                            }
                        }));
                        return res;

                    })
                    , new AppTaskManager.AppTaskSuccessHandler(() =>
                    {
                        
                        //更新主界面和应用中心界面的显示
                        AppBLLNew.RemoveUpdateInfoFromMemory(appid);
                        // After the cached update info is removed, the next RefreshOperateButtons
                        // finds none. This handler runs on the worker thread without the
                        // Dispatcher.
                        AppBLLNew.NeedReGetMyAppList = true;
                        AppTaskManager.Instance.RefreshAppUI(false, true, false);
                    })
                    , new AppTaskManager.AppTaskFailHandler((AppTaskResult res) =>
                    {
                        // On failure, the error is logged under the app id, the user is told using
                        // the captured name, and the app UI is refreshed, all on the UI thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            AppLog.WriteLog(appid, string.Format("升级失败：{0}", res.ExceptMsg));
                            MessageBoxHelper.Show(string.Format("{0}更新失败，请联系服务商或稍后重试！", appname), "提示", MessageBoxButton.OK, 347, 187); 
                            AppBLLNew.NeedReGetMyAppList = true;
                            AppTaskManager.Instance.RefreshAppUI(false, true, false);
                        }));
                    })
                    , new AppTaskManager.AppTaskProgressReportHandler((string msg, long maxvalue, long curvalue) =>
                    {
                        // Progress goes to IAppCenter by app id with the message, and to IMainPage
                        // with only the id and the values. Either service is skipped when not
                        // registered.
                        object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                        if (appCenterPluginObj != null)
                        {
                            IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                            if (appCenterPlugin != null)
                            {
                                appCenterPlugin.AppUpdateReportProgress(appid, msg, maxvalue, curvalue);
                            }
                        }

                        object mainPageObj = ServiceManager.Instance.GetService(typeof(IMainPage));
                        if (mainPageObj != null)
                        {
                            IMainPage mainPage = mainPageObj as IMainPage;
                            mainPage.AppReportProgress(appid, maxvalue, curvalue);
                        }
                    }));


            }).BeginInvoke(null, null);
        }

        #endregion

        #region "打开应用功能实现"
        /// <summary>
        /// 鼠标左键点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the logo opens a modal detail dialog filled from the current model.
            AppDetailForm detail = new AppDetailForm();
            detail.UpdateAppModel(_model);
            detail.ShowDialog();
        }

        /// <summary>
        /// 拆分按钮，点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void spbtn_Click(object sender, RoutedEventArgs e)
        {
            // Registration happens before the label check, so this row's loading overlay is hooked
            // up for either branch.
            RegReadStartParamEvent();
            // The label set by RefreshOperateButtons picks the action: 更新 runs an update, and any
            // other text launches the app.
            if (spbtn.Content.ToString().Trim() == "更新")
            {
                btnUpdate_Click(sender, e);
                
            }
            else
            {
                //点击切换，直接生成启动模型
                AppInfoModel model = this.DataContext as AppInfoModel;
                // Reads the model from DataContext directly, not from _model, so the current
                // context is used even if the handler returned early.
                string appid = model.AppID;
                string appname =model.ShowName;
                // The first callback runs Update on this row and removes the app's cached open
                // role. The second refreshes the app UI.
                AppOpenClose.OpenAppFullNew(model.AppID, null,
                new AppOpenClose.NeesUpdateHandler((string aid) =>  //先关闭当前应用，在下载
                {
                    Update();
                    AppBLLNew.RemoveAppOpenRoleFromCache(appid);
                    
                }), 
                new AppOpenClose.PowerChangeHandler((string aid) => //启动中途刷新应用界面
                    {
                        AppTaskManager.Instance.RefreshAppUI(false,true,false);
                    })
                    );
                //刷新主界面最近使用应用列表
                object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                // After the launch request, the recent-use list is refreshed when IAppCenter is
                // available.
                if (appCenterPluginObj != null)
                {
                    IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                    if (appCenterPlugin != null)
                    {
                        appCenterPlugin.RefreshRecentUseList();
                    }
                }
            }

        }

        /// <summary>
        /// 注册读取启动参数开始与结束的事件
        /// </summary>
        private void RegReadStartParamEvent()
        {
            // IAppCenter is first asked to drop existing read-start-param handlers, then this
            // row's ShowLoading and HideLoading are added to the static AppOpenClose events.
            // Without the IAppCenter service, nothing is registered.
            object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IAppCenter));
            if (appCenterPluginObj != null)
            {
                IAppCenter appCenterPlugin = appCenterPluginObj as IAppCenter;
                if (appCenterPlugin != null)
                {
                    //先解除绑定
                    appCenterPlugin.UnRegReadStartParamEvent();

                    AppOpenClose.ReadStartParamBegined += new Action(ShowLoading);
                    AppOpenClose.ReadStartParamComplated += new Action(HideLoading);
                }
            }
        }

        /// <summary>
        /// 显示加载中提示
        /// </summary>
        public void ShowLoading()
        {
            // Dispatcher.Invoke lets these be called from any thread, as the static events may be
            // raised off the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                gridLoading.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 隐藏加载中提示
        /// </summary>
        public void HideLoading()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gridLoading.Visibility = Visibility.Collapsed;
            }));
        }

        #endregion

        #region 更新/卸载中状态实现
        /// <summary>
        /// Shows the progress bar and busy label. Updateing shows 更新中 and UnSetuping shows 卸载中; any
        /// other state shows the label with empty text.
        /// </summary>
        private void StartTasking(AppTaskState taskState)
        {
            prgMyapp.Visibility = Visibility.Visible;
            string taskStr = "";
            switch (taskState)
            {
                case AppTaskState.Updateing:
                    taskStr = "更新中";
                    break;
                case AppTaskState.UnSetuping:
                    taskStr = "卸载中";
                    break;
                default:
                    break;
            }
            btnTasking.Content = taskStr;
            btnTasking.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Reverses StartTasking. In this file it is called only from the uninstall failure
        /// callback.
        /// </summary>
        private void EndTasking()
        {
            prgMyapp.Visibility = Visibility.Collapsed;
            btnTasking.Content = "";
            btnTasking.Visibility = Visibility.Collapsed;
        }
    
        #endregion

        #region 续费/续费记录处理
        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            // The authorization record is read again at click time. A missing record returns
            // silently; an empty PayUrl shows a message built from the button text.
            AppAuthorizeModel authInfo = AppBLLNew.GetAppAuthorizeFromDB(_model.AppID);
            if (authInfo == null)
                return;

            if (string.IsNullOrEmpty(authInfo.PayUrl))
            {
                MessageBoxHelper.Show(string.Format("{0}地址获取失败，请联系服务商", authInfo.PayButtonText), "提示", MessageBoxButton.OK, 347, 187); 
                return;
            }

            GoToPayForm goform = new GoToPayForm(authInfo.PayUrl);
            // Only a true dialog result refreshes the app UI. False or null opens the online
            // service for _appid through IMainForm, and each failure there is logged and shown as
            // 打开客服失败.
            if (goform.ShowDialog() == true)
            {
                AppTaskManager.Instance.RefreshAppUI(false,true,false);
            }
            else
            {
                try
                {
                    //获取IMainForm插件服务
                    object appCenterPluginObj = ServiceManager.Instance.GetService(typeof(IMainForm));
                    if (appCenterPluginObj != null)
                    {
                        IMainForm appCenterPlugin = appCenterPluginObj as IMainForm;

                        if (appCenterPlugin != null)
                        {
                            appCenterPlugin.OpenOnlineService(_appid);
                        }
                        else
                        {
                            LogHelper.WriteLog(this.GetType() + ".Buy_Click方法中：转换IMainForm接口实例的值为空！");
                            MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK, 347, 187); 
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + ".Buy_Click方法中：获取IMainForm接口实例的值为空！");
                        MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK, 347, 187); 
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog(this.GetType() + ".Buy_Click", ex);
                    MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK, 347, 187); 
                }
            }
        }

        private void BuyLog_Click(object sender, RoutedEventArgs e)
        {
            AppAuthorizeModel authInfo = AppBLLNew.GetAppAuthorizeFromDB(_model.AppID);
            if (authInfo == null)
                return;

            // Missing authorization returns silently; an empty history URL shows a message built
            // from the button text.
            if (string.IsNullOrEmpty(authInfo.PayHistoryUrl))
            {
                MessageBoxHelper.Show(string.Format("{0}地址获取失败，请联系服务商", authInfo.PayHistoryButtonText), "提示", MessageBoxButton.OK, 347, 187); 
                return;
            }

            // Process.Start with a URL passes it to the shell. It runs on a thread-pool delegate,
            // so the UI thread does not wait, and exceptions from it are not caught here.
            new Action(() =>
            {
                System.Diagnostics.Process.Start(authInfo.PayHistoryUrl);
            }).BeginInvoke(null, null);
        }
        #endregion

    }
}
