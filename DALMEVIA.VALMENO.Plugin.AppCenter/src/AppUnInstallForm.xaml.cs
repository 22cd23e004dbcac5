/*
 * Uninstalls one application in the background and shows its progress and result in this dialog.
 * The window masks the main window through its public MaskWindow method when it opens and calls
 * CloseWindow when it closes, both found by reflection. Once the window has rendered, the
 * uninstall runs on a thread-pool delegate and reports progress through bll_DownLoadProgress. A
 * second delegate then sets the result text, and its completion callback starts a 500 ms
 * DispatcherTimer. That timer's single tick enables the close button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using System.Security.Cryptography;
using DALMEVIA.VALMENO.Framework;
using System.Reflection;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppUnInstallForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppUnInstallForm : Window
    {
        /// <summary>
        /// Non-null only between StartStateTimer and StopStateTimer; it serves as a one-shot 500 ms
        /// delay before the close button can be used.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _stateTimer;
        private string _appid=string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="appid"></param>
        public AppUnInstallForm(string appid)
        {
            InitializeComponent();
            Window owner = Application.Current.MainWindow;

            // MaskWindow here pairs with the CloseWindow call in Window_Closed.
            MethodInfo methodinfo = owner.GetType().GetMethod("MaskWindow");
            methodinfo.Invoke(owner, null);
            _appid = appid;
            // Close stays disabled until the result is shown and the timer has ticked once.
            btnClose.IsEnabled = false;
            // Starting on ContentRendered lets the dialog appear before any uninstall work begins.
            ContentRendered += new EventHandler(AppUnInstallForm_ContentRendered);
        }

        private void AppUnInstallForm_ContentRendered(object sender, EventArgs e)
        {
            //这里开始卸载应用
            string appExceptNotice = string.Empty;
            Action action;
            // With no AppID nothing is uninstalled; only the failure text is shown, and the same
            // callback path still enables the close button.
            if (string.IsNullOrEmpty(_appid))
            {
                action = new Action(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        LogHelper.WriteLog("待卸载应用的AppID为空，卸载成功");
                        tbTishi.Text = "卸载失败！";
                    }));
                });
                // The callback fires after the delegate returns, and Dispatcher.Invoke blocks
                // until the UI update is done, so the timer always starts after the result text is
                // set.
                action.BeginInvoke(new AsyncCallback(this.ComplateCallBack), null);
            }
            else
            {
                // The uninstall runs off the UI thread, so the window stays responsive while
                // progress is reported.
                new Action(() =>
                {
                    // The bool result only chooses which text is shown; either way
                    // ComplateCallBack follows.
                    if (AppUnInstallBLL.UnInstallApp(_appid, ref appExceptNotice, bll_DownLoadProgress))
                    {
                        //卸载成功
                        action = new Action(() =>
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                tbTishi.Text = "卸载成功！";
                            }));
                        });
                        action.BeginInvoke(new AsyncCallback(this.ComplateCallBack), null);
                    }
                    else
                    {
                        action = new Action(() =>
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                tbTishi.Text = "卸载失败！";
                            }));
                        });
                        action.BeginInvoke(new AsyncCallback(this.ComplateCallBack), null);
                    }
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Runs on a pool thread, so it marshals to the UI thread; a DispatcherTimer created there
        /// also ticks there.
        /// </summary>
        public void ComplateCallBack(IAsyncResult r)
        {
            this.Dispatcher.Invoke(new Action(() => { StartStateTimer(); }));
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        private void StartStateTimer()
        {
            // The null check keeps at most one timer alive.
            if (_stateTimer == null)
            {
                _stateTimer = new System.Windows.Threading.DispatcherTimer();
                _stateTimer.Interval = TimeSpan.FromMilliseconds(500);
                _stateTimer.Tick += new EventHandler(_stateTimer_Tick);
                _stateTimer.Start();
            }
        }

        private void _stateTimer_Tick(object sender, EventArgs e)
        {
            // The first tick, about 500 ms after the result text appears, enables close and stops
            // the timer, so it never ticks twice.
            btnClose.IsEnabled = true;
            StopStateTimer();
        }

        /// <summary>
        /// 关闭定时器
        /// </summary>
        private void StopStateTimer()
        {
            if (_stateTimer != null)
            {
                // Resetting to null lets StartStateTimer create a fresh timer later; this is also
                // reached from btnClose_Click.
                _stateTimer.Stop();
                _stateTimer = null;
            }
        }

        /// <summary>
        /// BLL层显示卸载过程
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="maxvalue"></param>
        /// <param name="curvalue"></param>
        /// <param name="par1"></param>
        private void bll_DownLoadProgress(string msg, int maxvalue, int curvalue, object par1)
        {
            // Called from the uninstall thread, which waits here until the UI is updated. Maximum
            // is set before Value because the progress bar clamps Value to Maximum. With an old
            // maximum of 100, a new one of 500 and a value of 300, setting Value first would leave
            // it at 100.
            this.Dispatcher.Invoke(new Action(() =>
            {
                progressbar.Maximum = maxvalue;
                progressbar.Value = curvalue;
                tbTishi2.Text = msg;
            }));
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            StopStateTimer();
            // Setting DialogResult closes a window shown through ShowDialog.
            DialogResult = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Any failure here, such as the owner lacking CloseWindow, is swallowed so that
            // closing the dialog never throws.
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
    }
}
