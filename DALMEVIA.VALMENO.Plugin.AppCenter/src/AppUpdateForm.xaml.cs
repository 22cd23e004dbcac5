/*
 * Runs an application update in the background and shows its progress in this dialog. After the
 * update succeeds, the code takes one of two paths. If the app is enabled ("1"), the new version
 * is recorded locally and uploaded to the server right away. Otherwise the app is relaunched with
 * this window's handle, and the same recording waits until WndProc receives message 36994. While
 * it waits, a 500 ms timer counts ticks. After ten ticks it gives up, shows a failure and rolls
 * the update back. _settled ensures that only one of those two finishing paths runs. The main
 * window is masked by reflection on open and released on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Update;
using System.Timers;

using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Reflection;
using System.Windows.Interop;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppUpdateForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppUpdateForm : Window
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a pool thread, so its handler marshals every UI
        /// change through the Dispatcher.
        /// </summary>
        private System.Timers.Timer _timerJiaoyan;
        /// <summary>
        /// Counts timer ticks since the relaunch; it is reset to 0 before the timer starts.
        /// </summary>
        private int _waitTimes = 0;
        /// <summary>
        /// Set to 1 by whichever of WndProc and the timeout rollback runs first; the other then
        /// does nothing.
        /// </summary>
        private int _settled = 0;
        private AppInfoModel _model;
        /// <summary>
        /// Set true only on the UI thread in the two success paths; it stays false on failure or
        /// timeout.
        /// </summary>
        public bool IsUpdateSuccess = false;
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="model"></param>
        public AppUpdateForm(AppInfoModel model)
        {
            InitializeComponent();
            Window owner = Application.Current.MainWindow;

            // MaskWindow here pairs with the CloseWindow call in Window_Closed.
            MethodInfo methodinfo = owner.GetType().GetMethod("MaskWindow");
            methodinfo.Invoke(owner, null);
            _model = model;

            ContentRendered += new EventHandler(AppSetupForm_ContentRendered);

        }

        private void AppSetupForm_ContentRendered(object sender, EventArgs e)
        {
            var winhandle = new WindowInteropHelper(this).Handle;

            // StartNewUpdateTask runs on a pool thread, and NewUpdateTaskCallBack runs on a pool
            // thread once it finishes.
            Func<bool> func = new Func<bool>(StartNewUpdateTask);
            func.BeginInvoke(NewUpdateTaskCallBack, null);
        }

        #endregion

        #region 关闭窗口
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion

        #region 新版升级方式StartNewDownload
        private bool StartNewUpdateTask()
        {
            UpdateLog.WriteLog(_model.AppID, "开始执行StartNewUpdateTask执行升级任务！");

            AppServerInfoModel sModel = AppBLL.MyAppServerRoleInfo[_model.AppID];
            // With no server entry for this AppID nothing is updated and false is returned, so the
            // caller takes the failure path.
            if (sModel != null)
            {
                UpdateLog.WriteLog(_model.AppID, string.Format("升级模块类型{0}，升级模块名称{1}，升级模块安装路径{2}，升级模块路径{3}", sModel.productId, sModel.productVersion, sModel.productInstallPath, sModel.productUpgradeUrl, sModel.md5));
                //调用更新功能
                UpdateResult result = UpdateBLL.UpdateApp(sModel.productId, sModel.productVersion, sModel.productInstallPath, sModel.productUpgradeUrl, sModel.md5, UpdateProgress);
                // Any result code other than Error counts as success.
                if (result.ResultCode == ResultCode.Error)
                {
                    UpdateLog.WriteLog(_model.AppID, "升级遇到错误停止：" + result.ExceptMsg);
                    return false;
                }
                else
                {
                    UpdateLog.WriteLog(_model.AppID, "更新操作执行完成-------------------------------------------");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 异步升级任务回调
        /// </summary>
        /// <param name="r"></param>
        public void NewUpdateTaskCallBack(IAsyncResult r)
        {
            UpdateLog.WriteLog(_model.AppID, "开始执行NewUpdateTaskCallBack");

            // A delegate's BeginInvoke hands back an AsyncResult, which gives the delegate back so
            // EndInvoke can return its bool and rethrow any exception from the task. Such an
            // exception is logged and counted as a failed update.
            AsyncResult res = r as AsyncResult;

            Func<bool> updateTask = res.AsyncDelegate as Func<bool>;
            bool isUpdateOk = false;
            try
            {
                isUpdateOk = updateTask.EndInvoke(r);
            }
            catch (Exception ex)
            {
                UpdateLog.WriteLog(_model.AppID, "升级任务异常：" + ex.Message);
            }

            if (isUpdateOk)
            {
                UpdateLog.WriteLog(_model.AppID, "更新成功--------------------------------------------");
                #region Update成功后执行动作

                UpdateLog.WriteLog(_model.AppID, "开始执行更新成功操作！");
                // Order matters: the update folder is deleted first, then the local version is
                // written, then the server copy, and only then is success shown.
                if (_model.isEnable == "1")
                {
                    AppServerInfoModel serverModel = AppBLL.MyAppServerRoleInfo[_model.AppID];

                    //先删除小版本update，本地ClientInfo缓存
                    UpdateBLL.DelUpdateFolder(_model.AppID);

                    //先更新本地的版本号到本地的宝迪里，保证“打开应用能起到升级的作用”
                    AppBLL.UpdateAppVerToLocalDBNew(_model.AppID, serverModel.productVersion);
                    //再更新服务端的版本号
                    UpdateLog.WriteLog(_model.AppID, "开始上传服务端版本号");

                    // This path runs on the callback's pool thread, so these calls do not block
                    // the UI; only the final display change is marshalled.
                    AppBLL.UploadAllOrgidAppToServer(serverModel.productId,
                                                serverModel.productName,
                                                serverModel.productShowName,
                                                serverModel.productVersion);


                    UpdateLog.WriteLog(_model.AppID, "上传服务端版本号完成");

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        tbTishi.Text = "应用升级成功";
                        tbTishi2.Text = "应用升级成功！";
                        btnClose.IsEnabled = true;
                        IsUpdateSuccess = true;
                    }));

                }
                else
                {
                    // The relaunch and the timer creation run on the UI thread. The handle passed
                    // is this window's handle, the same one whose WndProc hook handles message
                    // 36994.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        //打开
                        _waitTimes = 0;
                        tbTishi.Text = "应用升级成功";
                        tbTishi2.Text = "应用升级成功！";
                        UpdateLog.WriteLog(_model.AppID, "本地版本号更新成功，开始启动新应用程序");

                        AppOpenClose.SetParamsAndOpenApp(_model.AppID, "1", new WindowInteropHelper(this).Handle);

                        // At 500 ms per tick with the check waitTimes > 10, giving up happens on
                        // the 11th tick, about 5.5 seconds after the relaunch.
                        _timerJiaoyan = new System.Timers.Timer(500d);
                        _timerJiaoyan.Elapsed += new System.Timers.ElapsedEventHandler(_timerJiaoyan_Elapsed);
                        _timerJiaoyan.Enabled = true;
                        _timerJiaoyan.Start();
                    }));
                }
                #endregion
            }
            else
            {
                UpdateLog.WriteLog(_model.AppID, "更新失败--------------------------------------------");
                // On failure the update folder is removed before the error is shown and close is
                // enabled.
                UpdateBLL.DelUpdateFolder(_model.AppID);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tbTishi.Text = "升级遇到问题";
                    tbTishi2.Text = "升级遇到问题！";
                    btnClose.IsEnabled = true;
                }));
            }
        }

        private void _timerJiaoyan_Elapsed(object sender, ElapsedEventArgs e)
        {
            _waitTimes++;
            UpdateLog.WriteLog(_model.AppID, string.Format("校验当前更新窗口是否已经获取到参数，获取不到就轮训，获取不到次数{0}", _waitTimes));
            // Ticks 1 to 10 only log; from tick 11 on, each tick tries to settle.
            if (_waitTimes > 10)
            {
                // Returns if WndProc or an earlier tick has already settled, so the rollback below
                // runs at most once.
                if (Interlocked.CompareExchange(ref _settled, 1, 0) != 0)
                    return;
                try
                {
                    //如果大于10次，停掉定时器
                    _timerJiaoyan.Stop();
                    UpdateLog.WriteLog(_model.AppID, "当前更新窗口没有获取到运行参数，直接停止定时器");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        tbTishi.Text = "升级遇到问题";
                        tbTishi2.Text = "升级遇到问题！";
                        btnClose.IsEnabled = true;
                    }));
                }
                catch (Exception ex)
                {
                    UpdateLog.WriteLog(_model.AppID, string.Format("当前更新窗口轮训校验报错{0}", ex.Message));
                }
                finally
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        tbTishi.Text = "升级遇到问题";
                        tbTishi2.Text = "升级遇到问题！";
                        btnClose.IsEnabled = true;
                    }));
                }
                // The rollback runs on its own pool thread after the failure is shown. It restores
                // the install path and removes the update folder, and it still removes the folder
                // if the rollback throws.
                new Action(() =>
                {
                    try
                    {
                        AppServerInfoModel sModel = AppBLL.MyAppServerRoleInfo[_model.AppID];
                        UpdateBLL.UpdateAppRollback(sModel.productId, sModel.productInstallPath);
                        UpdateBLL.DelUpdateFolder(_model.AppID);
                        UpdateLog.WriteLog(_model.AppID, "升级失败，执行更新应用回滚操作成功！");
                    }
                    catch (Exception)
                    {
                        UpdateBLL.DelUpdateFolder(_model.AppID);
                    }

                }).BeginInvoke(null, null);
            }
        }

        #endregion

        #region UpdateProgress
        /// <summary>
        /// 升级过程更新进度条
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="maxvalue"></param>
        /// <param name="curvalue"></param>
        /// <param name="par1"></param>
        private void UpdateProgress(string msg, int maxvalue, int curvalue, object par1)
        {
            // Called from the update thread. Maximum is set before Value so the new value is not
            // clamped by the old maximum.
            this.Dispatcher.Invoke(new Action(() =>
            {
                tbbyte.Text = msg;
                progressbar.Maximum = maxvalue;
                progressbar.Value = curvalue;
            }));
        }
        #endregion

        #region WndProc
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists only once the source is initialized, so the message hook
            // can be attached no earlier than here.
            base.OnSourceInitialized(e);
            win_SourceInitialized(this, e);

        }

        private void win_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
        }

        /// <summary>
        /// 程序之间通信
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only message 36994 is acted on. Every message returns zero with handled left false,
            // so normal WPF processing continues.
            if (msg == 36994)
            {
                // Whichever path sets _settled first wins. A message arriving after the timeout
                // rollback is therefore ignored, and the version is not recorded over a
                // rolled-back install.
                if (Interlocked.CompareExchange(ref _settled, 1, 0) != 0)
                    return IntPtr.Zero;
                Debug.Print("升级自动启动");
                Debug.Print(msg.ToString());
                // The timer exists only on the path where the app was relaunched.
                if (_timerJiaoyan != null)
                    _timerJiaoyan.Stop();
                UpdateLog.WriteLog(_model.AppID, "更新日志窗口接收到消息，同时停止检测定时器");
                // This runs on the UI thread inside the hook, so the local and server version
                // calls block the UI until they return.
                AppServerInfoModel sModel = AppBLL.MyAppServerRoleInfo[_model.AppID];

                //先删除小版本update，本地ClientInfo缓存
                UpdateBLL.DelUpdateFolder(_model.AppID);

                //先更新本地的版本号到本地的宝迪里，保证“打开应用能起到升级的作用”
                AppBLL.UpdateAppVerToLocalDBNew(_model.AppID, sModel.productVersion);
                //再更新服务端的版本号
                UpdateLog.WriteLog(_model.AppID, "开始上传服务端版本号");

                AppBLL.UploadAllOrgidAppToServer(sModel.productId,
                                            sModel.productName,
                                            sModel.productShowName,
                                            sModel.productVersion);


                UpdateLog.WriteLog(_model.AppID, "上传服务端版本号完成");

                this.Dispatcher.Invoke(new Action(() =>
                {
                    tbTishi.Text = "应用升级成功";
                    tbTishi2.Text = "应用升级成功！";
                    btnClose.IsEnabled = true;
                    IsUpdateSuccess = true;
                }));
            }
            return IntPtr.Zero;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Failures here, such as a missing CloseWindow or a null main window, are swallowed so
            // that closing the dialog never throws.
            try
            {
                Window owner = Application.Current.MainWindow;
                MethodInfo methodinfo = owner.GetType().GetMethod("CloseWindow");
                methodinfo.Invoke(owner, null);
            }
            catch (Exception)
            {
            }
        }

        #endregion WndProc
    }
}
