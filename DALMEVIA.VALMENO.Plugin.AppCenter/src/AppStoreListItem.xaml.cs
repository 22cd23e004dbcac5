/*
 * Shows one app-store entry whose data context is an AppInfoModel, and starts that app's
 * installation. Its text blocks bind to the control's own dependency properties.
 * DataContextChanged loads the icon and sets the install button from the model's CurOrgIsSetup
 * flag and any running task in AppTaskManager. Setup checks disk space and the platform version,
 * sends an authorization request, then hands the install to AppTaskManager on a background thread
 * with callbacks for success, failure and progress. Progress goes to the IAppCenter service, while
 * success and failure update this item's button through the Dispatcher.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using DALMEVIA.VALMENO.BLL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppStoreListItem.xaml 的交互逻辑
    /// </summary>
    public partial class AppStoreListItem : UserControl
    {
        #region 依赖属性

        /// <summary>
        /// 应用ID
        /// </summary>
        public static readonly DependencyProperty AppIDProperty =
            DependencyProperty.Register("AppID", typeof(string), typeof(AppStoreListItem));

        /// <summary>
        /// 显示的名称
        /// </summary>
        public static readonly DependencyProperty ShowNameProperty =
            DependencyProperty.Register("ShowName", typeof(string), typeof(AppStoreListItem));

        /// <summary>
        /// 摘要
        /// </summary>
        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register("Summary", typeof(string), typeof(AppStoreListItem));

        /// <summary>
        /// 版本
        /// </summary>
        public static readonly DependencyProperty NewVerProperty =
            DependencyProperty.Register("NewVer", typeof(string), typeof(AppStoreListItem));

        /// <summary>
        /// 大小
        /// </summary>
        public static readonly DependencyProperty AppSizeProperty =
            DependencyProperty.Register("AppSize", typeof(string), typeof(AppStoreListItem));

        /// <summary>
        /// 应用图标
        /// </summary>
        public static readonly DependencyProperty AppStoreLogoProperty =
            DependencyProperty.Register("AppStoreLogo", typeof(System.Windows.Media.Imaging.BitmapImage), typeof(MyAppListItem));
        #endregion
        /// <summary>
        /// Set on each data-context change; the icon click and Setup both read it.
        /// </summary>
        private AppInfoModel _model = null;
        /// <summary>
        /// Counts icon loads, so the logo is fetched only for the first AppInfoModel context; later
        /// contexts keep the first image.
        /// </summary>
        private int _counter = 0;
        public AppStoreListItem()
        {
            InitializeComponent();

            InitBinding();

            // Button state and icon come only from this handler, not from the bindings made in
            // InitBinding.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(AppStoreListItem_DataContextChanged);
        }

        private void AppStoreListItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null context returns here before _model changes.
            if (this.DataContext == null)
            {
                return;
            }

            _model = this.DataContext as AppInfoModel;

            // A context of another type has just set _model to null; the method returns and leaves
            // the button and icon as they were.
            if (_model == null)
            {
                return;
            }

            // An empty ProductIconUrl is logged and the default logo is shown instead of fetching
            // one.
            if (this._counter == 0)
            {
                if (!string.IsNullOrEmpty(_model.ProductIconUrl))
                {
                    this.imgAppStoreLogo.Source = AppOpenClose.GetAppLogo(_model.AppID, _model.ProductIconUrl);
                }
                else
                {
                    LogHelper.WriteLog(_model.AppID + "应用的图标URL为空，这里使用默认图标来显示");
                    this.imgAppStoreLogo.Source = AppOpenClose.GetDefalutAppLogo();
                }

                _counter++;
            }

            //根据授权信息判断是否为已经安装过应用,如果安装过将DataContext里的CurOrgIsSetup置为true
            //根据CurOrgIsSetup为true判断按钮显示已安装

            if (_model.CurOrgIsSetup)
            {
                // CurOrgIsSetup true disables the button as installed; otherwise it is enabled
                // again, so the state always follows the current model.
                btnSetup.IsEnabled = false;
                btnSetup.Content = "已安装";
            }
            else
            {
                btnSetup.IsEnabled = true;
                btnSetup.Content = "安装";
            }

            // A task in Setuping state overrides the flag above. An item whose context changes
            // while that install runs shows the bar from the task's stored MaxValue and CurValue
            // instead of an enabled button.
            var taskState = AppTaskManager.Instance.GetAppTaskState(_model.AppID);

            if (taskState != null && taskState.TaskState == AppTaskState.Setuping)
            {
                prgSetup.Visibility = Visibility.Visible;
                btnSetup.IsEnabled = false;
                btnSetup.Content = "安装中";

                prgSetup.Maximum = taskState.MaxValue;
                prgSetup.Value = taskState.CurValue;
            }
        }

        #region 初始化

        private void InitBinding()
        {
            // Each binding uses this control as Source rather than the DataContext, so the text
            // shows what is assigned to the dependency properties.
            Binding bindingShowName = new Binding("ShowName")
            {
                Source = this
            };
            appShowName.SetBinding(TextBlock.TextProperty, bindingShowName);

            Binding bindingSummary = new Binding("Summary")
            {
                Source = this
            };
            appSummary.SetBinding(TextBlock.TextProperty, bindingSummary);

            Binding bindingVer = new Binding("NewVer")
            {
                Source = this
            };
            appver.SetBinding(TextBlock.TextProperty, bindingVer);

            Binding bindingSize = new Binding("AppSize")
            {
                Source = this
            };
            appsize.SetBinding(TextBlock.TextProperty, bindingSize);
        }

        #endregion

        #region 属性

        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppID
        {
            get { return (string)GetValue(AppIDProperty); }
            set { SetValue(AppIDProperty, value); }
        }

        /// <summary>
        /// 显示的名称
        /// </summary>
        public string ShowName
        {
            get { return (string)GetValue(ShowNameProperty); }
            set { SetValue(ShowNameProperty, value); }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return (string)GetValue(SummaryProperty); }
            set { SetValue(SummaryProperty, value); }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public string NewVer
        {
            get { return (string)GetValue(NewVerProperty); }
            set { SetValue(NewVerProperty, value); }
        }

        /// <summary>
        /// 大小
        /// </summary>
        public string AppSize
        {
            get { return (string)GetValue(AppSizeProperty); }
            set { SetValue(AppSizeProperty, value); }
        }

        public System.Windows.Media.Imaging.BitmapImage AppStoreLogo
        {
            get { return (System.Windows.Media.Imaging.BitmapImage)GetValue(AppStoreLogoProperty); }
            set { SetValue(AppStoreLogoProperty, value); }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 点击图标进入详细
        /// </summary>
        private void clickAppIcon(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a modal detail window for the model taken from the last AppInfoModel context.
            AppDetailForm frm = new AppDetailForm();
            frm.UpdateAppModel(_model);
            frm.ShowDialog();
        }

        /// <summary>
        /// 安装按钮单击事件
        /// </summary>
        private void SetupButton_Click(object sender, RoutedEventArgs e)
        {
            Setup();
        }
        #endregion

        #region 公共函数

        /// <summary>
        /// 应用安装进度条更新
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="maxvalue">最大值</param>
        /// <param name="curvalue">当前值</param>
        public void AppSetupReportProgress(string msg, long maxvalue, long curvalue)
        {
            // Can be called from any thread, since the update is marshalled to the UI thread. It
            // puts the item into installing state; for example, maxvalue 200 and curvalue 50 fill
            // a quarter of the bar.
            this.Dispatcher.Invoke(new Action(() =>
            {
                prgSetup.Visibility = Visibility.Visible;
                btnSetup.IsEnabled = false;
                btnSetup.Content = "安装中";

                prgSetup.Maximum = maxvalue;
                prgSetup.Value = curvalue;
            }));
        }
        #endregion

        #region 安装

        /// <summary>
        /// 安装
        /// </summary>
        public void Setup()
        {
            string needSpace;
            // Disk space and platform version are checked before any UI change; on failure the
            // returned message is shown and nothing is started.
            bool enoughSpace = BLL.Update.UpdateBLL.CheckHardDiskFreeSpace(out needSpace);

            if (!enoughSpace)
            {
                MessageBoxHelper.Show(needSpace, "提示");
                return;
            }

            string strMsg = "";
            if (!AppBLL.CheckAppNeedPlatVerNew(_model.AppNeedPlatformMinVer, out strMsg))
            {
                MessageBoxHelper.Show(strMsg, "提示");
                return;
            }



            // The lambdas below capture this local, so a later context change that replaces _model
            // does not change which app the background work uses.
            AppInfoModel model = _model;

            //界面UI先设置，不然会在异步过程中有延后效果
            prgSetup.Visibility = Visibility.Visible;
            btnSetup.IsEnabled = false;
            btnSetup.Content = "安装中";

            //此处应该做授权，先将注册信息发送到服务器
            Action asyncAuthorize = () =>
            {
                AppBLLNew.AppAuthorizeSync(model.AppID, model.NewVer);
            };
            // The authorization request is started without waiting or a callback, and the install
            // below starts straight after it, without waiting for it.
            asyncAuthorize.BeginInvoke(null, null);


            Action asyncSetup = () =>
            {
                // AppSetup takes four callbacks, in order: related-app success (empty here),
                // first-install success with a local path, failure with a result, and progress
                // with message, maximum and current values.
                AppTaskManager.Instance.AppSetup(model.AppID,
                 //关联应用安装成功后的操作Action

                 (string yyid) =>
                 {

                 },

                 //首次安装任务成功后回调Action
                 (string localPath) =>
                 {
                     //做一次检测，如果指定应用安装目录是合法的，则在保存应用的时候更新应用本身的标记
                     if (!string.IsNullOrEmpty(localPath))
                     {
                         // An empty local path keeps the model's existing LocalPath when it is
                         // written to the database.
                         model.LocalPath = localPath;
                     }

                     //先将应用信息写入到本地DB
                     AppBLLNew.AddAppInfoToDB(model);

                     //设置应用商店和我的应用需要刷新
                     AppBLLNew.NeedReGetAppStore = true;
                     AppBLLNew.NeedReGetMyAppList = true;


                     //设置UI显示
                     this.Dispatcher.Invoke(new Action(() =>
                     {
                         prgSetup.Visibility = Visibility.Visible;
                         btnSetup.IsEnabled = false;
                         btnSetup.Content = "已安装";
                     }));

                     // Runs after the button update, since Dispatcher.Invoke waits for it. The
                     // ranking list is refreshed only when the service is registered and
                     // implements IAppCenter.
                     AppTaskManager.Instance.RefreshAppUI(true, true, false);

                     object obj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                     if (obj != null)
                     {
                         IAppCenter appService = obj as IAppCenter;
                         if (appService != null)
                         {
                             appService.RefreshAppRankingList();
                         }
                     }
                 },

                 //任务失败回调Action
                 (r) =>
                 {
                     // This result leaves the UI alone, so the button stays disabled with the
                     // installing label.
                     if (r.ResultCode == AppTaskResultCode.跳转到应用自安装界面)
                     {
                         //如果是跳转到应用安装界面，则不做处理，等待应用回调
                     }
                     else
                     {
                         this.Dispatcher.Invoke(new Action(() =>
                         {
                             // Any other failure enables the button again for another attempt and
                             // shows a message; the progress bar stays visible.
                             prgSetup.Visibility = Visibility.Visible;
                             btnSetup.IsEnabled = true;
                             btnSetup.Content = "安装";

                             MessageBoxHelper.Show(string.Format("{0}安装失败，请联系服务商！", model.ShowName), "提示");
                         }));
                     }
                 },

                 //进度报告
                 (msg, MaxValue, CurValue) =>
                 {
                     // Progress goes to the IAppCenter service with the AppID rather than straight
                     // to this control; nothing happens if the service is absent.
                     object obj = ServiceManager.Instance.GetService(typeof(IAppCenter));
                     if (obj != null)
                     {
                         IAppCenter appService = obj as IAppCenter;
                         if (appService != null)
                         {
                             appService.AppSetupReportProgress(model.AppID, msg, MaxValue, CurValue);
                         }
                     }
                 }
                );
            };
            // Runs the AppSetup call on a thread-pool thread so the click handler returns at once;
            // no callback or EndInvoke waits for it to finish.
            asyncSetup.BeginInvoke(null, null);
        }

        #endregion
    }
}
