/*
 * Runs a modal install window for one app. After the window content renders, it can first
 * force-install a list of related app IDs in the background. It then either records an install
 * that is already present, or downloads the package and runs the installer on thread-pool threads.
 * Control passes from ContentRendered to InitSetup, then StartDownloadTask, DownLoadCallBack,
 * StartSetupTask and SetupCallBack, each step started with BeginInvoke and its result collected by
 * EndInvoke in the next callback. Background steps touch controls only through Dispatcher.Invoke,
 * and _downloadResult decides the DialogResult when the close button is clicked.
 */
using System;
using System.Windows;

namespace DALMEVIA.VALMENO.Plugin {
    
    
    /// <summary>
    /// AppSetupForm
    /// </summary>
    public partial class AppSetupForm : System.Windows.Window {
        
        #region 变量

        /// <summary>
        /// 应用数据模型
        /// </summary>
        private BLL.Model.AppInfoModel _model;

        /// <summary>
        /// 下载结果
        /// </summary>
        private Framework.ResultTypeEnum _downloadResult;

        /// <summary>
        /// 监测网络状态的计时器
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _netStateTimer;

        /// <summary>
        /// 当前的字节数
        /// </summary>
        private long _currentBytes;

        /// <summary>
        /// 上一次的字节数
        /// </summary>
        private long _lastBytes;

        /// <summary>
        /// 下载逻辑类
        /// </summary>
        private BLL.Common.AppDownloadBLL _downloadBLL;
        #endregion

        /// <summary>
        /// Related app IDs to install silently before this app. Null skips that stage; an empty
        /// list still takes the asynchronous path and goes straight on to InitSetup.
        /// </summary>
        private System.Collections.Generic.List<string> _lstRelAppid = null; 

        /// <summary>
        /// 初始化安装窗口
        /// </summary>
        /// <param name="model">应用模型</param>
        public AppSetupForm(BLL.Model.AppInfoModel model, System.Collections.Generic.List<string> lstRelAppid = null)
        {
            _lstRelAppid = lstRelAppid;
            InitializeComponent();

            // Calls the public method ShowMainShade on the application's main window by
            // reflection, so the window type is not referenced here; Window_Closed makes the
            // matching HiddenMainShade call.
            System.Windows.Window win = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo method = win.GetType().GetMethod("ShowMainShade");
            method.Invoke(win, null);

            this._model = model;

            // Setup starts only after ContentRendered, so the window is on screen before any
            // background work posts updates to it.
            this.ContentRendered += new EventHandler(AppSetupForm_ContentRendered);
        }

        #region 安装部分

        /// <summary>
        /// 安装窗口加载完成后开始下载任务
        /// </summary>
        private void AppSetupForm_ContentRendered(object sender, EventArgs e)
        {
            if (this._lstRelAppid == null) {
                InitSetup();
            }
            else {
                // Installs each related app in order on a thread-pool thread. The first failure
                // shows a message and ends the loop, but the completion callback still runs
                // InitSetup for this app afterwards.
                Action asyncSetup = new Action(() => {
                    foreach (string appid in this._lstRelAppid) {
                        bool setup = BLL.Common.AppBLL.SetupAppForceSilent(appid);
                        if ( !setup ) {
                            Common.Controls.MessageBoxHelper.Show("安装失败，请到应用中心卸载后重新安装！", "提示");
                            return;
                        }
                    }
                });
                asyncSetup.BeginInvoke(new AsyncCallback(r => {
                    // The AsyncCallback runs on a worker thread, so InitSetup is marshalled back
                    // to the UI thread because it sets the progress bar and text blocks.
                    this.Dispatcher.Invoke(new Action(() => {
                        InitSetup();
                    }));
                }), null);
            }
        }

        private void InitSetup()
        {
            // A null or empty InstallPath stops here with a log entry and a message, and neither
            // the download nor the install is started.
            if (string.IsNullOrEmpty(_model.InstallPath))
            {
                Framework.LogHelper.WriteLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered方法中，安装路径为空，安装路径的源来自于登陆后插入的同步数据或服务端提供的应用商店信息");
                Common.Controls.MessageBoxHelper.Show("应用的安装路径为空，请与系统管理员联系重新设置！", "提示");
            }
            else
            {
                try
                {
                    // When the app is used by another org and its install directory already
                    // exists, nothing is downloaded. The local record is written as succeeded, the
                    // app is reported to the server and the bar is shown full at once; setting
                    // _downloadResult to OK makes btnClose_Click return DialogResult true.
                    if (BLL.Common.AppBLL.IsOtherOrgUseApp(this._model.AppID) && BLL.Common.AppOpenClose.AppInstallDirExist(this._model.InstallPath))
                    {
                        BLL.Common.AppBLL.AddAppInfoToLocalDBNew(this._model.AppID, this._model.LocalVer, BLL.Model.AppLocalSetupState.Succ);

                        //已安装的应用上报到服务器
                        BLL.Common.AppBLL.UploadOrgidAppToServer(this._model.AppID, this._model.AppName, this._model.ShowName, this._model.LocalVer);

                        this.progressbar.Maximum = 100;
                        this.progressbar.Value = 100;
                        this.tbbyte.Visibility = Visibility.Hidden;
                        this.tbTishi.Text = "应用安装完成！";
                        this.tbTishi2.Text = "当前应用安装完成";
                        this.btnClose.IsEnabled = true;

                        _downloadResult = Framework.ResultTypeEnum.OK;
                    }
                    else
                    {
                        // The timer is created only once and ticks every 10 ms to compare byte
                        // counts; DownLoadCallBack stops it and sets it back to null.
                        if (this._netStateTimer == null)
                        {
                            this._netStateTimer = new System.Windows.Threading.DispatcherTimer();
                            this._netStateTimer.Interval = TimeSpan.FromMilliseconds(10);
                            this._netStateTimer.Tick += new EventHandler(_netStateTimer_Tick);
                            this._netStateTimer.Start();
                        }

                        //开始异步下载任务
                        Func<Framework.ResultTypeEnum> asyncDown = new Func<Framework.ResultTypeEnum>(StartDownloadTask);
                        // BeginInvoke runs StartDownloadTask on a thread-pool thread, and
                        // DownLoadCallBack collects its return value. The surrounding try/catch
                        // covers only starting the task, not exceptions raised inside it.
                        asyncDown.BeginInvoke(new AsyncCallback(DownLoadCallBack), null);
                    }
                }
                catch (Exception ex)
                {
                    Framework.LogHelper.ErrorLog(this.GetType().ToString() + ".AppSetupForm_ContentRendered", ex);
                    Common.Controls.MessageBoxHelper.Show("安装出错！", "提示");
                }
            }
        }

        #endregion

        #region 下载部分

        /// <summary>
        /// Runs on a worker thread. It posts the downloading text, creates the downloader and
        /// subscribes DownLoadProgress, then waits in StartDownLoad for the result. _downloadBLL is
        /// kept in a field so the timer can call StopDownLoad on it.
        /// </summary>
        public Framework.ResultTypeEnum StartDownloadTask()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.tbTishi.Text = "正在下载应用，请稍后……";
                this.tbTishi2.Text = "当前应用正在执行下载操作";
            }));

            this._downloadBLL = new BLL.Common.AppDownloadBLL(_model.AppID, _model.AppSetupUrl, _model.AppSetupMD5);
            this._downloadBLL.DownLoadProgress += new BLL.Common.AppDownloadBLL.DownLoadProgressDelegate(DownLoadProgress);
            return this._downloadBLL.StartDownLoad();

        }

        public void DownLoadCallBack(IAsyncResult r)
        {
            // The timer is stopped first, whatever the outcome, so stall checks end once the
            // download has returned.
            StopNetStateTimer();

            System.Diagnostics.Debug.Print("下载应用异步调用完成,执行回调方法");
            // For a delegate BeginInvoke the IAsyncResult is a Remoting AsyncResult, and its
            // AsyncDelegate is the Func created in InitSetup. EndInvoke on it yields the download
            // result or rethrows an exception thrown by StartDownloadTask.
            System.Runtime.Remoting.Messaging.AsyncResult result = r as System.Runtime.Remoting.Messaging.AsyncResult;
            Func<Framework.ResultTypeEnum> asyncDown = (Func<Framework.ResultTypeEnum>)result.AsyncDelegate;
            this._downloadResult = asyncDown.EndInvoke(r);
            // Only OK goes on to installation, chained the same way through StartSetupTask and
            // SetupCallBack. NetError gets its own network message, and every other value ends
            // with the general failure text and an enabled close button.
            if (_downloadResult == Framework.ResultTypeEnum.OK)
            {
                System.Diagnostics.Debug.Print("下载完成");
                //调用安装程序
                Func<string> asyncstrartup = new Func<string>(StartSetupTask);
                asyncstrartup.BeginInvoke(new AsyncCallback(SetupCallBack), null);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (this._downloadResult == Framework.ResultTypeEnum.NetError)
                    {
                        this.tbTishi.Text = "服务器连接异常,请您先检查网络状态！";
                        this.tbTishi2.Text = "当前应用安装失败";
                    }
                    else
                    {
                        this.tbTishi.Text = "应用安装失败！";
                        this.tbTishi2.Text = "当前应用安装失败";
                    }
                    this.btnClose.IsEnabled = true;
                }));
            }
        }

        #endregion

        #region 安装部分

        /// <summary>
        /// Also runs on a worker thread; the string from StartSetup goes to SetupCallBack, which
        /// treats only "1" as success.
        /// </summary>
        public string StartSetupTask()
        {
           

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.tbTishi.Text = "正在安装应用，请稍后……";
                this.tbTishi2.Text = "当前应用正在执行安装操作";
            }));

            BLL.Common.AppSetupBLL appSetup = new global::DALMEVIA.VALMENO.BLL.Common.AppSetupBLL(_model.AppID, _model.InstallPath);
            return appSetup.StartSetup();

        }

        public void SetupCallBack(IAsyncResult r)
        {
            System.Diagnostics.Debug.Print("安装应用异步调用完成,执行回调方法");
            System.Runtime.Remoting.Messaging.AsyncResult result = r as System.Runtime.Remoting.Messaging.AsyncResult;
            Func<string> asyncstrartup = (Func<string>)result.AsyncDelegate;
            string strStartupResult = asyncstrartup.EndInvoke(r);

            // Any other result only writes a debug line: this method changes no UI text and does
            // not enable btnClose on that path.
            if (strStartupResult == "1")
            {
                System.Diagnostics.Debug.Print("安装完成");
               
                //先检测本地是否安装过(防止按钮置灰后操作重复安装的情况)，安装过则只更新数据

                if (BLL.Common.AppBLL.IsUseAppForOrgNew(BLL.Model.UserAndSoftInfo.loginReturnInfo.ORGID, this._model.AppID))
                {
                    BLL.Common.AppBLL.UpdateLocalDBWithAppNew(this._model.AppID, this._model.LocalVer);
                }
                else
                {
                    BLL.Common.AppBLL.AddAppInfoToLocalDBNew(this._model.AppID, this._model.LocalVer, BLL.Model.AppLocalSetupState.Succ);
                }

                //已安装的应用上报到服务器
                BLL.Common.AppBLL.UploadOrgidAppToServer(this._model.AppID, this._model.AppName, this._model.ShowName, this._model.LocalVer);
                    
                //设置UI显示
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.tbTishi.Text = "应用安装完成！";
                    this.tbTishi2.Text = "当前应用安装完成";
                    this.btnClose.IsEnabled = true;
                }));
            }
            else
            {
                System.Diagnostics.Debug.Print("安装失败");
            }

        }

        #endregion

        #region 方法

        /// <summary>
        /// 下载进度方法
        /// </summary>
        /// <param name="curbytes">当前字节数</param>
        /// <param name="allbytes">总共字节数</param>
        private void DownLoadProgress(long curbytes, long allbytes)
        {
            // The byte count is stored before the Dispatcher call, so the timer sees progress as
            // soon as the worker reports it.
            this._currentBytes = curbytes;
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Percentage of bytes received; for example, 2,500,000 of 10,000,000 bytes gives
                // 25.
                this.progressbar.Value = ((double)curbytes / allbytes) * 100;
                this.tbbyte.Text = string.Format("字节数：{0} / {1}", curbytes, allbytes);
            }));
        }

        /// <summary>
        /// 启动监测网络计时器事件
        /// </summary>
        private void _netStateTimer_Tick(object sender, EventArgs e)
        {
            // A download is stopped only when two checks agree: no bytes arrived since the
            // previous tick, and the internet check reports no connection.
            if (this._currentBytes == this._lastBytes)
            {
                bool isConnected = Framework.NetWorkHelper.IsConnectedInternet();
                if (!isConnected)
                {
                    if (this._downloadBLL != null)
                    {
                        this._downloadBLL.StopDownLoad();
                    }
                }
            }

            // Saving the current count makes each tick compare against the count seen one interval
            // earlier.
            this._lastBytes = this._currentBytes;
        }

        /// <summary>
        /// 停止监测网络状态计时器
        /// </summary>
        private void StopNetStateTimer()
        {
            if (this._netStateTimer != null)
            {
                this._netStateTimer.Stop();
                this._netStateTimer = null;
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only OK yields DialogResult true; every other value of _downloadResult yields false.
            if (this._downloadResult != Framework.ResultTypeEnum.OK)
            {
                this.DialogResult = false;
            }
            else
            {
                this.DialogResult = true;
            }

            this.Close();
        }

        /// <summary>
        /// 关闭窗口时通过反射隐藏遮罩
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Any exception from the reflected HiddenMainShade call is caught and ignored, so
            // closing completes even when the main window does not expose that method.
            try
            {
                System.Windows.Window win = System.Windows.Application.Current.MainWindow;
                System.Reflection.MethodInfo method = win.GetType().GetMethod("HiddenMainShade");
                method.Invoke(win, null);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
