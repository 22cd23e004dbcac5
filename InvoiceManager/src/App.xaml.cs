/*
 * Starts the main application. The update check first decides from the command-line arguments
 * whether to continue; if not, it shows its message and exits with code 1. Otherwise it starts
 * waiting on the pipe, then builds and shows the main window.
 */
using System;
using System.Windows;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// App.xaml 的交互逻辑：InvoiceManager.exe updateapp | startapp | dkl [ck] [cls] [rpu] [handle句柄]
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 等待升级程序回发消息的管道（mainappPipe）
        /// </summary>
        private PipeMessageManager _pipeManager;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string msg = "";
            if (!MainAppUpdateBLL.Update(e.Args, ref msg))
            {
                MessageBoxHelper.Show(msg, "提示");
                // Return after Shutdown so no pipe or window is created for a run that is ending.
                this.Shutdown(1);
                return;
            }
            _pipeManager = new PipeMessageManager();
            // Started before the window is built, so waiting begins as early as possible in
            // startup.
            _pipeManager.WaitMessage();

            MainWindow mainWindow = new MainWindow();
            // 登录前启动后台缓存任务（应用信息、地区、税务机关）；窗口已取得游客令牌
            DataCacheBLL.StartTask_BeforeLogin();
            this.MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
