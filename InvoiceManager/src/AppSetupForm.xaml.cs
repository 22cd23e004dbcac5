/*
 * Modal window that downloads and installs one application, or updates a list of applications one
 * after another, showing progress and status text. After the first render, the install or update
 * path builds an AppInfoModel and runs StartDownloadTask through a thread-pool delegate.
 * DownLoadCallBack then closes a running copy and chains StartSetupTask the same way, and
 * SetupCallBack reports the outcome. The background steps touch controls only through
 * Dispatcher.Invoke. A 10 ms DispatcherTimer stops the download when no bytes have arrived since
 * the last tick and the network is down, and the main window's shade is shown on construction and
 * hidden on close.
 */
using log4net;
using System.Windows;
using System;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;
using System.Collections.Generic;
using System.Windows.Threading;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// AppSetupForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppSetupForm : Window
    {
        /// <summary>
        /// The app being handled. In update mode it is rebuilt from the current list entry on each
        /// InitUpdate call, and the download and setup steps read it.
        /// </summary>
        private AppInfoModel _model;
        /// <summary>
        /// Update list whose entries are processed in order using _currentUpgradeIndex.
        /// </summary>
        private List<CEFAppUpdateInfoModel> _updateModels;

        /// <summary>
        /// Outcome of the latest download, set by DownLoadCallBack from the worker's return value.
        /// </summary>
        public ResultTypeEnum _downloadResult;
        DispatcherTimer _netStateTimer;
        /// <summary>
        /// Written by the progress callback and compared with _lastBytes on each timer tick to
        /// detect a stalled transfer.
        /// </summary>
        private long _currentBytes;
        private long _lastBytes;
        AppDownloadBLL _downloadBLL;
       
        private List<string> _lstRelAppid;//关联登录的更新商品的id
        private bool _isUpgrade;//判断是否为更新，默认为安装

        private string isUpgradeStr;//临时变量  _isUpgrade ? "更新" : "安装";

        /// <summary>
        /// Decides what a successful setup does next: when false, SetupCallBack moves on to the
        /// next entry without user action; when true, the window waits for the close button.
        /// </summary>
        private bool _isUpgradeLast;//是否为最后一个需要安装或更新的应用
        private int _currentUpgradeIndex;//当前更新的
        private bool isInstallSuccess;//最后一个是否更新成功

        private string _closeProcess;//要关闭的进程

        /// <summary>
        /// Install constructor. With isUpgrade false, the single app is marked as last, so the
        /// close button ends the dialog.
        /// </summary>
        public AppSetupForm(AppInfoModel model,bool  isUpgrade=false)
        {
            Topmost = true;//窗口置顶
            _isUpgrade = isUpgrade;
            if (!_isUpgrade)
            {
                _isUpgradeLast = true;
            }
            isUpgradeStr = _isUpgrade ? "更新" : "安装";
            InitializeComponent();
            Window curr = Application.Current.MainWindow;
            System.Reflection.MethodInfo showShadeMethod = curr.GetType().GetMethod("ShowMainShade");
            showShadeMethod.Invoke(curr, null);
            this._model = model;
            this.ContentRendered += AppSetupForm_ContentRendered;
        }
        /// <summary>
        /// Batch update constructor. closeProcesses is copied into each entry's model as
        /// closeProcess.
        /// </summary>
        public AppSetupForm(List<CEFAppUpdateInfoModel> model,string closeProcesses, bool isUpgrade = true)
        {
            Topmost = true;//窗口置顶
            _isUpgrade = isUpgrade;
            isUpgradeStr = _isUpgrade ? "更新" : "安装";
            InitializeComponent();
            Window curr = Application.Current.MainWindow;
            System.Reflection.MethodInfo showShadeMethod = curr.GetType().GetMethod("ShowMainShade");
            showShadeMethod.Invoke(curr, null);
            this._updateModels = model;
            this._closeProcess = closeProcesses;
            this.ContentRendered += AppSetupForm_ContentRendered;
        }

        /// <summary>
        /// Same as the previous constructor but without a process to close, so closeProcess stays
        /// null.
        /// </summary>
        public AppSetupForm(List<CEFAppUpdateInfoModel> model, bool isUpgrade = true)
        {
            Topmost = true;//窗口置顶
            _isUpgrade = isUpgrade;
            isUpgradeStr = _isUpgrade ? "更新" : "安装";
            InitializeComponent();
            Window curr = Application.Current.MainWindow;
            System.Reflection.MethodInfo showShadeMethod = curr.GetType().GetMethod("ShowMainShade");
            showShadeMethod.Invoke(curr, null);
            this._updateModels = model;
            this.ContentRendered += AppSetupForm_ContentRendered;
        }

        /// <summary>
        /// Leaves _isUpgrade false, so ContentRendered takes the install path; the app is also
        /// marked as last.
        /// </summary>
        public AppSetupForm(AppInfoModel model,List<string>  lstRelAppid=null)
        {
            Topmost = true;//窗口置顶
            this._lstRelAppid = lstRelAppid;
            _isUpgradeLast = true;
            InitializeComponent();
            Window curr = Application.Current.MainWindow;
            System.Reflection.MethodInfo showShadeMethod = curr.GetType().GetMethod("ShowMainShade");
            showShadeMethod.Invoke(curr, null);
            this._model = model;
            this.ContentRendered += AppSetupForm_ContentRendered;
        }

        /// <summary>
        /// Work starts only after the first render, so the status texts and progress bar are
        /// already on screen when the background steps update them.
        /// </summary>
        private void AppSetupForm_ContentRendered(object sender, EventArgs e)
        {
            if (_isUpgrade)
            {
                InitUpdate();
            }
            else
            {
                InitSetup();
            }
        }

        #region 更新场
        private void InitUpdate()
        {
            // An empty list ends here with a message, and no download starts.
            if (_updateModels.Count == 0)
            {
                LogHelper.WriteLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered方法中，更新路径为空，安装路径的源来自于登陆后插入的同步数据或服务端提供的应用商店信息");
                MessageBoxHelper.Show("没有更新信息，请与系统管理员联系重新设置！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            try
            {
                // A one-item list is marked last from the start. Longer lists get the flag from
                // btnClose_Click once the index reaches the final entry.
                if (_updateModels.Count == 1)
                {
                    _isUpgradeLast = true;
                }
                // Copies the current entry's install path, id, upgrade URL and MD5 into a fresh
                // AppInfoModel, together with the process name to close.
                CEFAppUpdateInfoModel updateModel = _updateModels[_currentUpgradeIndex];
                _model = new AppInfoModel();
                _model.InstallPath = updateModel.productInstallPath;
                _model.AppID = updateModel.productId;
                _model.AppSetupUrl = updateModel.productUpgradeUrl;
                _model.AppSetupMD5 = updateModel.md5;
                _model.closeProcess = _closeProcess;

                if (string.IsNullOrEmpty(_model.InstallPath))
                {
                    LogHelper.WriteLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered方法中，安装路径为空，安装路径的源来自于登陆后插入的同步数据或服务端提供的应用商店信息");
                    MessageBoxHelper.Show("应用的安装路径为空，请与系统管理员联系重新设置！", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }

                try
                {
                    // A timer is created only when none exists. StopNetStateTimer nulls the field
                    // after each download, so the next entry gets a new timer.
                    if (_netStateTimer == null)
                    {
                        _netStateTimer = new DispatcherTimer();
                        _netStateTimer.Interval = TimeSpan.FromMilliseconds(10);
                        _netStateTimer.Tick += _netStateTimer_Tick;
                        _netStateTimer.Start();
                    }
                    //下载应用
                    Func<ResultTypeEnum> worker = new Func<ResultTypeEnum>(StartDownloadTask);
                    // BeginInvoke on a Func runs StartDownloadTask on a thread-pool thread and
                    // calls DownLoadCallBack on that side when it finishes.
                    worker.BeginInvoke(DownLoadCallBack, null);
                    // Holds the UI thread for 200 ms after the download is queued.
                    System.Threading.Thread.Sleep(200);

                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered", ex);
                    MessageBoxHelper.Show(isUpgradeStr + "出错！" + ex.Message, "提示", MessageBoxButton.OK, 347, 187);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered", ex);
                MessageBoxHelper.Show(isUpgradeStr + "出错！" + ex.Message, "提示", MessageBoxButton.OK, 347, 187);
            }
        }

        #endregion

        #region 安装场
        private void InitSetup()
        {
            // Install mode uses the model passed in directly. An empty InstallPath stops here,
            // before any download.
            if (string.IsNullOrEmpty(_model.InstallPath))
            {
                LogHelper.WriteLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered方法中，安装路径为空，安装路径的源来自于登陆后插入的同步数据或服务端提供的应用商店信息");
                MessageBoxHelper.Show("应用的安装路径为空，请与系统管理员联系重新设置！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            try
            {
                if (_netStateTimer == null)
                {
                    _netStateTimer = new DispatcherTimer();
                    _netStateTimer.Interval = TimeSpan.FromMilliseconds(10);
                    _netStateTimer.Tick += _netStateTimer_Tick;
                    _netStateTimer.Start();
                }

                //下载应用
                Func<ResultTypeEnum> worker = new Func<ResultTypeEnum>(StartDownloadTask);
                worker.BeginInvoke(DownLoadCallBack, null);

            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered", ex);
                MessageBoxHelper.Show(isUpgradeStr + "出错：" + ex.Message, "提示", MessageBoxButton.OK, 347, 187);
            }
        }
        #endregion

        /// <summary>
        /// Runs off the UI thread. The download object is kept in _downloadBLL so the timer can
        /// stop it, and its progress event feeds DownLoadProgress.
        /// </summary>
        public ResultTypeEnum StartDownloadTask()
        {
            UpdateLog.WriteLog(_model.AppID, "*******************开始" + isUpgradeStr + "任务********************");
            this.Dispatcher.Invoke(new Action(() =>
            {
                tbTishi.Text = "正在下载应用，请稍后……";
                tbTishi2.Text = "当前应用正在执行下载操作";
            }));

            _downloadBLL = new AppDownloadBLL(_model.AppID, _model.AppSetupUrl, _model.AppSetupMD5);
            _downloadBLL.DownLoadProgress += DownLoadProgress;
            return _downloadBLL.StartDownLoad(false);
        }

        public void DownLoadCallBack(IAsyncResult r)
        {
            // Ends the stall check as soon as the download call has returned.
            StopNetStateTimer();
            UpdateLog.WriteLog(_model.AppID, "下载应用异步调用完成,执行回调方法");
            // EndInvoke needs the original delegate, which is recovered from the AsyncResult. It
            // returns StartDownloadTask's result or rethrows that method's exception here.
            System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)r;
            Func<ResultTypeEnum> task = (Func<ResultTypeEnum>)result.AsyncDelegate;
            _downloadResult = task.EndInvoke(r);

            // Only OK continues to setup. Every other result ends this entry with a message chosen
            // by the result type and enables the close button.
            if (_downloadResult == ResultTypeEnum.OK)
            {
                UpdateLog.WriteLog(_model.AppID, "下载完成");

                //如果应用正在运行，先关闭应用
                if (AppOpenClose.IsAppRun(_model.AppID, _model.InstallPath))
                {
                    AppOpenClose.CloseApp(_model, _model.InstallPath);
                }

                // Setup runs on another thread-pool thread, with SetupCallBack as its
                // continuation.
                Func<string> worker = new Func<string>(StartSetupTask);
                worker.BeginInvoke(SetupCallBack, null);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateLog.WriteLog(_model.AppID, "安装失败原因是" + _downloadResult);
                    if (_downloadResult == ResultTypeEnum.NetError)
                    {
                        tbTishi.Text = "服务器连接异常,请您先检查网络状态！";
                        tbTishi2.Text = "当前应用安装失败";
                    }
                    else if (_downloadResult == ResultTypeEnum.MD5Error)
                    {
                        tbTishi.Text = "应用安装失败！";
                        tbTishi2.Text = "当前应用安装失败,MD5校验不通过";
                    }
                    else if (_downloadResult == ResultTypeEnum.Error)
                    {
                        tbTishi.Text = "应用安装失败！";
                        tbTishi2.Text = "当前应用下载失败";
                    }
                    else
                    {
                        tbTishi.Text = "应用安装失败！";
                        tbTishi2.Text = "当前应用安装失败";
                    }

                    btnClose.IsEnabled = true;
                }));
            }
        }

        public string StartSetupTask()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                tbTishi.Text = "正在" + isUpgradeStr + "应用，请稍后……";
                tbTishi2.Text = "当前应用正在执行" + isUpgradeStr + "操作";
            }));
            // StartSetup returns a string, and SetupCallBack treats "1" as success and anything
            // else as failure.
            AppSetupBLL bll = new AppSetupBLL(_model.AppID, _model.InstallPath);
            return bll.StartSetup();
        }

        public void SetupCallBack(IAsyncResult r)
        {
            UpdateLog.WriteLog(_model.AppID, "应用异步调用完成,执行回调方法");
            System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)r;
            Func<string> task = (Func<string>)result.AsyncDelegate;
            string hresult = task.EndInvoke(r);
            // On success for an entry that is not last, btnClose_Click is called directly to move
            // on; for the last entry, the window shows completion and waits. A failure only
            // enables the close button, and clicking it still advances to the next entry when one
            // remains.
            if (hresult == "1")
            {
                isInstallSuccess = true;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateLog.WriteLog(_model.AppID, "应用" + isUpgradeStr + "完成");
                    if (!_isUpgradeLast)
                    {
                        btnClose_Click(null, null);
                    }
                    else
                    {
                        tbTishi.Text = "应用" + isUpgradeStr + "完成！";
                        tbTishi2.Text = "当前应用" + isUpgradeStr + "完成";
                        btnClose.IsEnabled = true;
                    }
                }));
            }
            else
            {
                UpdateLog.WriteLog(_model.AppID, isUpgradeStr + "失败");
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tbTishi.Text = "应用" + isUpgradeStr + "失败！";
                    tbTishi2.Text = "当前应用" + isUpgradeStr + "失败";
                    btnClose.IsEnabled = true;
                }));
            }
        }

        /// <summary>
        /// Called from the download side. For example, 512 of 2048 bytes sets the bar to 25.
        /// </summary>
        private void DownLoadProgress(long curbytes, long allbytes)
        {
            _currentBytes = curbytes;
            this.Dispatcher.Invoke(new Action(() =>
            {
                //进度更新
                progressbar.Value = ((double)curbytes / allbytes) * 100;
                tbbyte.Text = string.Format("字节数：{0} / {1}", curbytes, allbytes);
            })); ;
        }

        /// <summary>
        /// Runs on the UI thread every 10 ms. For example, if two ticks both read 5000 bytes while
        /// the internet check fails, the download is stopped.
        /// </summary>
        void _netStateTimer_Tick(object sender, EventArgs e)
        {
            if (_currentBytes == _lastBytes && !NetWorkHelper.IsConnectedInternet())
            {
                if (_downloadBLL != null)
                {
                    _downloadBLL.StopDownLoad();
                }
            }
            _lastBytes = _currentBytes;
        }

        /// <summary>
        /// With three entries: after index 0 finishes, this moves to 1 and starts it. Moving to 2
        /// starts that entry and, because 2 equals Count - 1, marks it last. Its success then waits
        /// for a final click that sets DialogResult from isInstallSuccess.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_isUpgradeLast)
            {
                if (isInstallSuccess)
                {
                    this.DialogResult = true;
                }
                else
                {
                    this.DialogResult = false;
                }
                this.Close();
            }
            else
            {

                _currentUpgradeIndex += 1;
                // Reset so that an earlier success cannot count for the next entry.
                isInstallSuccess = false;
                InitUpdate();
                if (_currentUpgradeIndex == _updateModels.Count - 1)
                {
                    _isUpgradeLast = true;
                }
            }
        }

        /// <summary>
        /// Nulling the field lets the next InitUpdate or InitSetup call create a fresh timer.
        /// </summary>
        private void StopNetStateTimer()
        {
            if (_netStateTimer != null)
            {
                _netStateTimer.Stop();
                _netStateTimer = null;
            }


        }

        /// <summary>
        /// Hides the main window shade that the constructors showed. Any failure while doing so is
        /// ignored.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                Window curr = Application.Current.MainWindow;
                System.Reflection.MethodInfo showShadeMethod = curr.GetType().GetMethod("HiddenMainShade");
                showShadeMethod.Invoke(curr, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
