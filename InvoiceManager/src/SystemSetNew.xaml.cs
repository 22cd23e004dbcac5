/*
 * Builds a WPF settings panel: it loads saved application options into check boxes and radio
 * buttons, and writes each change back through the SystemSettingBLL singleton, saving at once. It
 * also reads the connected tax device: it detects the device type, opens the matching crypto
 * provider, checks the driver, reads the disc, and compares the disc's taxpayer id with the
 * logged-in user. It then gets a certificate password from the server record, from the device
 * check or from the AddCertificatePwd dialog, and uploads the disc record through TaxDiscBLL. The
 * constructor runs initSetting, which loads settings synchronously but queues the control filling,
 * the creation of settingControl and setTaxData on the dispatcher. StartWork, the worker and the
 * timer callback all use settingControl, so they need that queued work to have run first. The
 * static taxdiscModel and pwdcer are shared by every instance of the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using System.Threading;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using veltelix;
using System.ComponentModel;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// SystemSetNew.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetNew : UserControl
    {
        /// <summary>
        /// Created only inside the dispatcher callback queued by initSetting, and replaced each
        /// time initSetting runs again; it stays null until that callback has run.
        /// </summary>
        SettingControl settingControl;
        System.Threading.Timer _spAutoUploader;
        private Boolean _isSuccess = false;
        private readonly object lockObj = new object();
        /// <summary>
        /// Saved by initSetting so that the later re-runs from StartWork and workerThread_DoWork
        /// reuse the constructor's choice about showing warning boxes.
        /// </summary>
        private bool _showWarns;
        /// <summary>
        /// Each initSetting call replaces this with a new BackgroundWorker and attaches the DoWork
        /// and RunWorkerCompleted handlers; StopWork cancels whichever instance is current.
        /// </summary>
        BackgroundWorker workerThread = null;

        /// <summary>
        /// Static, so it is shared across panel instances; only the code 4 branch of
        /// LoadTaxDiscInformation assigns it and sends it to the AddCertificatePwd dialog.
        /// </summary>
        private static TaxdiscModel taxdiscModel = null;
        /// <summary>
        /// Holds the latest DriveCheckHelper.CheckDrive result; LoadTaxDiscInformation overwrites
        /// it after each driver installation attempt.
        /// </summary>
        msg data = null;

        /// <summary>
        /// Static password taken from the most recently accepted AddCertificatePwd dialog in
        /// LoadTaxDiscInformation; it is copied into the uploaded model and into the password box.
        /// </summary>
        private static string pwdcer;
        /// <summary>
        /// Set to whether the AddCertificatePwd dialog in LoadTaxDiscInformation was accepted;
        /// TaxReadInfo uses its own local variables of the same name instead.
        /// </summary>
        public bool result = false;

        /// <summary>
        /// Its Tick handler stops it before refreshing, so each Start yields a single refresh on
        /// the UI thread.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// With showWarns false, setTaxData skips its message boxes for a missing device, multiple
        /// devices, provider errors and read errors; driver installation prompts are not governed
        /// by this flag.
        /// </summary>
        public SystemSetNew(bool showWarns = true)
        {
            InitializeComponent();            
            // Runs after InitializeComponent because the queued callback assigns named XAML
            // controls such as checkBoxAutoStart and GbBillingUpload.
            initSetting(showWarns);
        }

        #region 滚动条==================06-14
        /// <summary>
        /// Keeps the tab strip in step with scrolling: each section label's position inside the
        /// scrolled content is found, and the tab whose section spans the current offset is
        /// selected.
        /// </summary>
        private void s_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The current vertical scroll offset, which is compared against each section's content
            // position.
            double d = this.s.VerticalOffset;
            // Transforming (0, d) from a label's space into the viewer gives the label's viewport
            // Y plus d, which is its Y inside the content. For example, with lbl2 at content Y 400
            // and d = 450, the label sits at -50 in the viewport, so p2.Y = -50 + 450 = 400.
            Point p = new Point(0, d);
            Point p1 = lbl1.TransformToVisual(this.s).Transform(p);
            Point p2 = lbl2.TransformToVisual(this.s).Transform(p);
            Point p3 = lbl3.TransformToVisual(this.s).Transform(p);
            Point p4 = lbl4.TransformToVisual(this.s).Transform(p);
            Point p5 = lbl5.TransformToVisual(this.s).Transform(p);
            double offset = this.s.VerticalOffset; //当前滚动的高度(下面的滚动标志）

            // Ranges include both ends and are tested in order, so an offset exactly on a boundary
            // selects the earlier section. An offset above lbl1 matches no branch and leaves the
            // selection unchanged. Example: p2.Y = 400, p3.Y = 800 and d = 450 select index 1.
            if (d >= p1.Y && d <= p2.Y)
            {
                // Changing SelectedIndex raises tab_SelectionChanged, which swaps the tab images
                // and group borders to match.
                this.tab.SelectedIndex = 0;
                return;
            }
            else if (d >= p2.Y && d <= p3.Y)
            {
                this.tab.SelectedIndex = 1;
                return;
            }
            else if (d >= p3.Y && d <= p4.Y)
            {
                this.tab.SelectedIndex = 2;
                return;
            }
            else if (d >= p4.Y && d <= p5.Y)
            {
                this.tab.SelectedIndex = 3;
                return;
            }
            else if (d >= p5.Y)
            {
                this.tab.SelectedIndex = 4;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Reads persisted settings on the calling thread, then queues the UI assignments with
        /// BeginInvoke. The controls are therefore filled only after this method returns and the
        /// dispatcher processes the queued callback.
        /// </summary>
        private void initSetting(bool showWarns = true)
        {
            _showWarns = showWarns;
            // Must run before the queued callback, because every value the callback reads comes
            // from the singleton's loaded state.
            DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().LoadSetting();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // WPF raises Checked or Unchecked when IsChecked changes, so any handler attached
                // to these controls also runs during this load.
                checkBoxAutoStart.IsChecked = DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoStart;

                #region 自动登录
                // ZHYRCK users leave the auto-login box as it is, ZZYH users map to AutoLogin, and
                // every other user type maps to ManagerAutoLogin. The auto-login Checked and
                // Unchecked handlers use the same mapping, so the three places must stay in step.
                if (UserAndSoftInfo.userType != DALMEVIA.VALMENO.BLL.UserType.ZHYRCK.ToString())
                {
                    if(UserAndSoftInfo.userType == DALMEVIA.VALMENO.BLL.UserType.ZZYH.ToString())
                        checkBoxAutoLogin.IsChecked = DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoLogin;
                    else
                        checkBoxAutoLogin.IsChecked = DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().ManagerAutoLogin;
                }
                    
                #endregion
                checkBoxAlwaysShowGuide.IsChecked = DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().IsShowGuide;
                // Exactly one of the two radio buttons is set, so the close behaviour shown always
                // reflects CloseMainFormHide.
                if (DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().CloseMainFormHide)
                {
                    radioButtonCloseHide.IsChecked = true;
                }
                else
                {
                    radioButtonCloseExit.IsChecked = true;
                }
                checkBoxAutoPosMsg.IsChecked = DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoPopMsg;

                //脱机自动上传
                settingControl = new SettingControl();
                // Reads the tax device and writes its taxpayer, device and URL values into the IDC
                // settings. It also enables or disables GbBillingUpload, and may show warnings or
                // start driver installation before the control is shown.
                setTaxData(showWarns);
                // Grey foreground for the embedded control; margin and alignment place it at the
                // top left, 20 units below the group header.
                settingControl.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);

                settingControl.Margin = new Thickness(0, 20, 0, 0);
                settingControl.HorizontalAlignment = HorizontalAlignment.Left;
                settingControl.VerticalAlignment = VerticalAlignment.Top;


                // Placed inside GbBillingUpload, so when setTaxData disables the group, WPF's
                // inherited IsEnabled disables the embedded control as well.
                GbBillingUpload.Content = settingControl;
            }));
            // The worker is created and wired here, but this method does not call RunWorkerAsync
            // on it.
            workerThread = new BackgroundWorker();
            workerThread.WorkerSupportsCancellation = true;
            workerThread.DoWork += new DoWorkEventHandler(workerThread_DoWork);
            workerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerThread_RunWorkerCompleted);
        }

        /// <summary>
        /// When the worker is started, this runs on a pool thread. A positive count from
        /// StartAutoThing triggers a full reload of settings and device data through initSetting.
        /// </summary>
        void workerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            int count = settingControl.StartAutoThing("10");
            if (count > 0)
                initSetting(_showWarns);
        }

        void workerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the same sequence as the worker on the caller's thread. It requires settingControl
        /// to exist, so the dispatcher callback from initSetting must have run first.
        /// </summary>
        public void StartWork()
        {
            int count = settingControl.StartAutoThing("10");
            if (count > 0)
                initSetting(_showWarns);
        }
        /// <summary>
        /// CancelAsync only raises the worker's CancellationPending flag; the null check covers a
        /// call made before initSetting has created the worker.
        /// </summary>
        public void StopWork()
        {
            if(workerThread != null)
            {
                workerThread.CancelAsync();
            }              
        }

        /// <summary>
        /// 定时完成纳税人发票数据的下载
        /// </summary>
        private void timerDoAutoThing(object state)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                  new System.Action(() =>
                  {
                      // The TaxpayerCode is written by setTaxData after a successful device read,
                      // so StartAutoThing runs only once a disc's taxpayer has been stored.
                      if (!string.IsNullOrEmpty(IDC.Instance.GetSettings("").TaxpayerCode))
                      {
                          settingControl.StartAutoThing("10");
                      }
                  }));
        }

        /// <summary>
        /// 设置是否开机自启动
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The system-level auto start is applied before the preference is persisted, so both
            // agree after a successful call.
            AutoRunHelper.AutoStart(cb.IsChecked.Value);
            SystemSettingBLL.Instance().AutoStart = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// 开机自动登录
        /// </summary>
        private void checkBoxAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (UserAndSoftInfo.userType != DALMEVIA.VALMENO.BLL.UserType.ZHYRCK.ToString())
            {
                if (UserAndSoftInfo.userType == DALMEVIA.VALMENO.BLL.UserType.ZZYH.ToString())
                    DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoLogin = cb.IsChecked.Value;
                else
                    DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().ManagerAutoLogin = cb.IsChecked.Value;
            }
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// 关闭按钮触发事件
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // Selecting this button stores CloseMainFormHide = true; RadioButton1_Checked stores
            // false for the other choice.
            if (rb.IsChecked.Value)
            {
                //关闭按钮默认为最小化
                SystemSettingBLL.Instance().CloseMainFormHide = true;
                SystemSettingBLL.Instance().SaveSetting();
            }
        }

        /// <summary>
        /// Counterpart of RadioButton_Checked: selecting this button stores CloseMainFormHide =
        /// false, which makes closing the main window exit.
        /// </summary>
        private void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.IsChecked.Value)
            {
                //关闭按钮默认为退出系统
                SystemSettingBLL.Instance().CloseMainFormHide = false;
                SystemSettingBLL.Instance().SaveSetting();
            }
        }

        /// <summary>
        /// Checked and Unchecked share this body shape: both copy the box's current state into
        /// AutoPopMsg and save.
        /// </summary>
        private void checkBoxAutoPosMsg_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoPopMsg = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// Same steps as CheckBox_Checked; keeping both handlers identical means either event
        /// leaves AutoRunHelper and the saved AutoStart in agreement.
        /// </summary>
        private void checkBoxAutoStart_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            AutoRunHelper.AutoStart(cb.IsChecked.Value);
            SystemSettingBLL.Instance().AutoStart = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// Mirror of checkBoxAutoLogin_Checked; the user-type branches must match it and
        /// initSetting.
        /// </summary>
        private void checkBoxAutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (UserAndSoftInfo.userType != DALMEVIA.VALMENO.BLL.UserType.ZHYRCK.ToString())
            {
                if (UserAndSoftInfo.userType == DALMEVIA.VALMENO.BLL.UserType.ZZYH.ToString())
                    DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().AutoLogin = cb.IsChecked.Value;
                else
                    DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().ManagerAutoLogin = cb.IsChecked.Value;
            }
            DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().SaveSetting();
        }

        private void checkBoxAutoPosMsg_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoPopMsg = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// Restyles the tabs by the selected header's exact text. The chosen section gets its
        /// "slected" image and a black group border; every other section gets its "normal" image
        /// and the #FFD5DFE5 border. A header matching none of the five strings changes nothing.
        /// </summary>
        private void tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem item = (TabItem)tab.SelectedItem;
            if (item.Header.Equals("登录"))
            {
                // siteoforigin URIs resolve against the application's launch location, so these
                // image files must sit beside the installed program under Resource/system.
                itemLogin.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_login_slected.png")));
                itemMain.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_mian_normal.png")));
                itemMessge.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_notice_normal.png")));
                itemtaxSet.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_disk_normal.png")));
                gbLogin.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                gbMain.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbRemind.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbTaxSet.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                GbBillingUpload.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
            }
            else if (item.Header.Equals("主面板"))
            {
                itemMessge.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_notice_normal.png")));
                itemLogin.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_login_normal.png")));
                itemMain.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_mian_slected.png")));
                itemtaxSet.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_disk_normal.png")));

                gbMain.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                gbLogin.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbRemind.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbTaxSet.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                GbBillingUpload.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
            }
            else if (item.Header.Equals("提醒"))
            {
                itemMessge.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_notice_slected.png")));
                itemMain.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_mian_normal.png")));
                itemLogin.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_login_normal.png")));
                itemtaxSet.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_disk_normal.png")));

                gbRemind.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                gbLogin.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbMain.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbTaxSet.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                GbBillingUpload.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
            }
            else if (item.Header.Equals("税盘设置"))
            {
                itemMessge.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_notice_normal.png")));
                itemMain.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_mian_normal.png")));
                itemLogin.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_login_normal.png")));
                itemtaxSet.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_disk_slected.png")));

                gbTaxSet.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                gbLogin.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbMain.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbRemind.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                GbBillingUpload.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
            }
            else if (item.Header.Equals("开票上传"))
            {
                itemMessge.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_notice_normal.png")));
                itemMain.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_mian_normal.png")));
                itemLogin.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_login_normal.png")));
                itemtaxSet.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/set_disk_normal.png")));

                GbBillingUpload.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                gbLogin.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbMain.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbRemind.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
                gbTaxSet.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFD5DFE5"));
            }
        }



        #region 是否显示初次登录向导
        /// <summary>
        /// 是否显示初次登录向导
        /// </summary>
        private void cbShowGuide_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().IsShowGuide = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void cbShowGuide_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().IsShowGuide = cb.IsChecked.Value;
            SystemSettingBLL.Instance().SaveSetting();
        }
        #endregion

        /// <summary>
        /// Checks the drive state with DriveCheckHelper.CheckDrive and branches on its code: -1
        /// handles errors by message text, 0 means no disc, 3 means several discs, 1 or 2 check the
        /// driver and then the password, and 4 means no password. After a successful driver
        /// installation, the whole check runs again recursively.
        /// </summary>
        private void LoadTaxDiscInformation()
        {
            // Without a connection the certificate controls are disabled and no device access is
            // attempted.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                taxServiceStatus.Text = "税盘认证服务状态：未启用（请检查网络是否正常）";
                btnUpdate.IsEnabled = false;
                this.txtCertificatePwd.IsEnabled = false;
                return;
            }
            //初始化税盘信息 
            data = DriveCheckHelper.CheckDrive();
            // Code -1 branches on msgData text, and every -1 path ends at the return below.
            if (data.code == -1)
            {
                LogHelper.WriteLog(data.msgData);
                if (data.msgData.Equals("安全驱动未安装"))
                {
                    btnUpdate.IsEnabled = false;
                    this.txtCertificatePwd.IsEnabled = false;
                    // After the installation attempt, the drive is checked again; if it now
                    // reports the driver installed, the controls are enabled and the method starts
                    // over on the new state.
                    DriveCheckHelper.DriveInstallation(data, 0);

                    data = DriveCheckHelper.CheckDrive();
                    if (data.isInstallationDrive)
                    {
                        btnUpdate.IsEnabled = true;
                        this.txtCertificatePwd.IsEnabled = true;
                        LoadTaxDiscInformation();
                        return;
                    }
                    else
                    {
                        this.taxServiceStatus.Text = "税盘认证服务状态：未启用（安全驱动未安装）";
                        this.lblStype.Text = data.msgData;
                        this.lblDiskNo.Text = data.msgData;  
                        btnUpdate.IsEnabled = false;
                        this.txtCertificatePwd.IsEnabled = false;
                    }
                }
                else if (data.msgData.Equals("服务未启动"))
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("服务未启动", "提示", MessageBoxButton.OK, 347, 187);
                    string exePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
                    if (File.Exists(exePath))
                    {
                        System.Diagnostics.Process.Start(exePath, "0");
                    }
                }
                else if (data.msgData.IndexOf("System.IO.FileNotFoundException: 文件未找到： decodecert.dll") > -1)
                {
                    taxServiceStatus.Text = "税盘认证服务状态：未启用（安全驱动未安装）";
                    this.lblStype.Text = data.msgData;
                    this.lblDiskNo.Text = data.msgData;
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                }
                else
                {
                    taxServiceStatus.Text = "税盘认证服务状态：未启用（" + data.msgData + "）";
                    this.lblStype.Text = data.msgData;
                    this.lblDiskNo.Text = data.msgData;
                    btnUpdate.IsEnabled = false;
                    this.txtCertificatePwd.IsEnabled = false;
                }
                return;
            }
            else if (data.code == 0)
            {
                taxServiceStatus.Text = "税盘认证服务状态：未启用（未插盘）";
                btnUpdate.IsEnabled = false;
                this.txtCertificatePwd.IsEnabled = false;
                return;
            }
            else if (data.code == 3)
            {
                btnUpdate.IsEnabled = false;
                this.txtCertificatePwd.IsEnabled = false;
                taxServiceStatus.Text = "税盘认证服务状态：未启用（当前有多个税盘）";
                return;
            }
            else if (data.code == 2 || data.code == 1)
            {
                // For codes 1 and 2, a missing driver is installed and rechecked first; every path
                // through this driver block returns.
                if (!data.isInstallationDrive)
                {
                    taxServiceStatus.Text = "税盘认证服务状态：未启用（未安装驱动）";
                    btnUpdate.IsEnabled = false;
                    this.txtCertificatePwd.IsEnabled = false;
                    DriveCheckHelper.DriveInstallation(data, 0);

                    data = DriveCheckHelper.CheckDrive();
                    if (data.isInstallationDrive)
                    {
                        btnUpdate.IsEnabled = true;
                        this.txtCertificatePwd.IsEnabled = true;
                        LoadTaxDiscInformation();
                        return;
                    }
                    else
                    {
                        taxServiceStatus.Text = "税盘认证服务状态：未启用（驱动未安装）";
                        this.lblStype.Text = data.msgData;
                        this.lblDiskNo.Text = data.msgData;
                        btnUpdate.IsEnabled = false;
                        this.txtCertificatePwd.IsEnabled = false;
                        return;
                    }
                }
                else
                {
                    string taxPayerNo = UserAndSoftInfo.taxpayer_No;
                    // A disc belonging to another taxpayer stops the process with a message
                    // showing the disc's taxpayer id.
                    if (!data.TaxpayerId.Equals(taxPayerNo))
                    {
                        string msg = "验证税控设备错误：纳税人识别号不一致！" + "\r\n\r\n" + "税控设备中的税号为：" + data.TaxpayerId;
                        btnUpdate.IsEnabled = false;
                        this.txtCertificatePwd.IsEnabled = false;
                        taxServiceStatus.Text = "税盘认证服务状态：未启用（" + msg + ")";
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }

                    this.lblStype.Text = data.type;
                    this.lblDiskNo.Text = data.discId;
                    // The password reported by the drive check is shown first. The branches below
                    // then choose between accepting it and asking again.
                    this.txtCertificatePwd.Password = data.certificatePwd;
                    // An empty password sets the "no password" status and falls through to the
                    // dialog. A non-empty password with empty msgData is accepted and returns. A
                    // non-empty password with msgData marks it as incorrect and falls through to
                    // the dialog.
                    if (data.certificatePwd == "")
                        this.taxServiceStatus.Text = "税盘认证服务状态：未启用（无密码）";
                    else
                    {
                        if (string.IsNullOrEmpty(data.msgData))
                        {
                            btnUpdate.IsEnabled = true;
                            this.txtCertificatePwd.IsEnabled = true;
                            return;
                        }
                        else
                            this.taxServiceStatus.Text = "税盘认证服务状态：未启用（证书密码不正确）";
                    }

                    // Used only to seed the dialog; once the dialog is accepted, it is replaced by
                    // the server's record for this disc.
                    TaxdiscModel _taxdiscModel = new TaxdiscModel
                    {
                        discNo = data.discId,
                        taxpayerId = taxPayerNo,
                        discType = data.stype.ToString(),
                        ip = "",
                        port = "",
                        certificatePwd = ""
                    };
                    AddCertificatePwd addCertificatePwd = new AddCertificatePwd(_taxdiscModel);
                    result = addCertificatePwd.ShowDialog() == true;
                    // The result field and pwdcer are both taken from this dialog.
                    if (result)
                    {
                        pwdcer = addCertificatePwd._taxdiscModel.certificatePwd;
                        // The server record is fetched by disc id and taxpayer, then given the new
                        // password, the current local IP and port 1113 before upload.
                        _taxdiscModel = TaxDiscBLL.Instance().GetTaxDiscByDiscId(data.discId, taxPayerNo);

                        _taxdiscModel.certificatePwd = SystemSetNew.pwdcer;
                        _taxdiscModel.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                        _taxdiscModel.port = "1113";
                        // Offline after the dialog: this returns without uploading and skips the
                        // final enabling of the controls.
                        if (!NetWorkHelper.IsConnectedInternet())
                            return;

                        #region 上传税盘信息
                        _taxdiscModel.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                        DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(_taxdiscModel);
                        // The upload counts as accepted only when the returned status string is
                        // "200"; otherwise the server's message is shown.
                        if (uploadResult.status == "200")
                        {
                            this.btnUpdate.IsEnabled = true;
                            this.txtCertificatePwd.Password = SystemSetNew.pwdcer;
                        }
                        else
                        {
                            DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(uploadResult.message, "提示", MessageBoxButton.OK, 347, 187);
                        }
                        #endregion
                    }
                }
            }
            else if (data.code == 4)
            {
                string taxPayerNo = UserAndSoftInfo.taxpayer_No;
                if (!data.TaxpayerId.Equals(taxPayerNo))
                {
                    string msg = "验证税控设备错误：纳税人识别号不一致！" + "\r\n\r\n" + "税控设备中的税号为：" + data.TaxpayerId;
                    btnUpdate.IsEnabled = false;
                    this.txtCertificatePwd.IsEnabled = false;
                    taxServiceStatus.Text = "税盘认证服务状态：未启用（" + msg + ")";
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                this.lblStype.Text = data.type;
                this.lblDiskNo.Text = data.discId;
                taxServiceStatus.Text = "税盘认证服务状态：未启用（无密码）";

                taxdiscModel = new TaxdiscModel
                {
                    discNo = data.discId,
                    taxpayerId = taxPayerNo,
                    discType = data.stype.ToString(),
                    ip = "",
                    port = "",
                    certificatePwd = ""
                };
                this.lblStype.Text = data.type;
                this.lblDiskNo.Text = taxdiscModel.discNo;
                AddCertificatePwd addCertificatePwd = new AddCertificatePwd(taxdiscModel);
                // Unlike the code 1/2 path, a cancelled dialog here returns before the controls
                // are re-enabled.
                result = addCertificatePwd.ShowDialog().Value;
                if (result)
                {
                    pwdcer = addCertificatePwd._taxdiscModel.certificatePwd;
                    this.txtCertificatePwd.Password = pwdcer;
                    taxdiscModel.certificatePwd = pwdcer;
                    taxdiscModel.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                    taxdiscModel.port = "1113";
                    // Re-set from the logged-in user immediately before upload, matching the value
                    // the model was created with.
                    taxdiscModel.taxpayerId = UserAndSoftInfo.taxpayer_No;

                    if (!NetWorkHelper.IsConnectedInternet())
                        return;

                    taxdiscModel.certificatePwd = addCertificatePwd._taxdiscModel.certificatePwd;
                    taxdiscModel.ip = NetWorkHelper.GetAddressIP();
                    DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(taxdiscModel);
                    if (uploadResult.status == "200")
                    {
                        btnUpdate.IsEnabled = true;
                        this.txtCertificatePwd.Password = pwdcer;
                    }
                    else
                    {
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(uploadResult.message, "提示", MessageBoxButton.OK, 347, 187);
                    }
                }
                else
                    return;
            }
            // Reached by code 1/2 paths after the dialog (whether accepted or cancelled), by an
            // accepted code 4 path that stayed online, and by any code not handled above.
            btnUpdate.IsEnabled = true;
            this.txtCertificatePwd.IsEnabled = true;
        }

        /// <summary>
        /// Stopping the timer first makes the refresh run once per Start. The refresh handler does
        /// not use its sender or event arguments, so passing null is enough.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            btnRefresh_Click(null, null);
        }

        /// <summary>
        /// An individual user without an organisation is sent to the user centre instead of reading
        /// the device.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (UserAndSoftInfo.loginReturnInfo.isIndividualUser && string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                MessageBoxHelper.Show("当前用户未关联企业，请在用户中心进行关联。", "提示", MessageBoxButton.OK, 347, 187);
                Window mainWindow = Application.Current.MainWindow;
                // The main window is called by reflection, so its type must expose a single public
                // JumpToPlugin method taking the plugin name. If none is found, GetMethod returns
                // null and the Invoke call fails.
                var method = mainWindow.GetType().GetMethod("JumpToPlugin");
                method.Invoke(mainWindow, new object[] { "用户中心" });
                return;
            }
            TaxReadInfo();
        }


        /// <summary>
        /// Reads the disc, reconciles its certificate password with the server record, and ensures
        /// the local certificate service is running. Returns false when any step reports failure.
        /// </summary>
        public bool TaxReadInfo()
        {
            bool ret = true;
            // Type codes: 0 means no device, 1 to 4 choose a provider name and label, and -2 means
            // several devices. Any other value keeps an empty provider name and leaves the label
            // unchanged, as type 4 does.
            int stype = TaxDiskOperationLibrary.TaxDiskOperationHelper.GetTaxDiskType();
            string dllName = "";
            if (stype == 0)
            {
                MessageBoxHelper.ShowNoCenter("系统读取税控设备信息失败，可能的原因：" + "\r\n" +
                                                  "1. 未插入税控设备；" + "\r\n" +
                                                  "2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。" + "\r\n", "提示", true, MessageBoxButton.OK, 370, 220);
                // No device returns true after the message, so callers see the same value as a
                // successful read.
                return true;
            }
            if (stype == 1)//金税盘
            {
                dllName = "Aisino Cryptographic Service Provider V1.0";
                lblStype.Text = "金税盘";
            }
            else if (stype == 2)//税控盘
            {
                dllName = "NISEC CSP V1.0";
                lblStype.Text = "税控盘";
            }
            else if (stype == 3)//天地融
            {
                dllName = "Watchdata CSP v4.0";
                lblStype.Text = "税控钥匙";
            }
            else if (stype == 4)//IC卡
            {
                dllName = "";
                lblStype.Text = "税控钥匙";
            }
            else if (stype == -2)
            {
                MessageBoxHelper.Show("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。", "提示", MessageBoxButton.OK, 347, 187);
                return false;
            }

            // The provider name decides which cryptographic provider is opened. Code 0 continues;
            // 187 and 185 start driver installation and fail; 167 succeeds without reading the
            // disc; any other code shows the provider's message.
            TaxDiskOperationLibrary.MessageInfo Cryp = TaxDiskOperationLibrary.TaxDiskOperationHelper.Cryp(dllName);
            if (Cryp.code == 0)
            {
                TaxDiskOperationLibrary.MessageInfo DriveCheck = TaxDiskOperationLibrary.TaxDiskOperationHelper.DriveCheck(dllName, "");

                if (DriveCheck.code != 0)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                    ret = false;
                }
                else
                {
                    ret = true;
                    string errStr = "";
                    // Only a null result is checked here; errStr is filled but not inspected, and
                    // a null result leaves ret true with no message.
                    TaxDiskOperationLibrary.TaxDiskInfo taxDiskInfo = TaxDiskOperationLibrary.TaxDiskOperationHelper.GetTaxDiskInfo(ref errStr, dllName, "");

                    if (taxDiskInfo != null)
                    {
                        lblDiskNo.Text = taxDiskInfo.discId;

                        // Pre-filled record used for the dialog and upload whenever the stored
                        // password is missing or fails verification; it carries port 1113, the
                        // port the connection test below uses.
                        TaxdiscModel model = new TaxdiscModel
                        {
                            discNo = taxDiskInfo.discId,
                            taxpayerId = taxDiskInfo.TaxpayerId,
                            discType = stype.ToString(),
                            ip = "",
                            port = "1113",
                            certificatePwd = ""
                        };
                        if (taxDiskInfo.TaxpayerId.Equals(UserAndSoftInfo.taxpayer_No))
                        {
                            string errorNo = "";
                            // Looks up the server's stored record for this disc; errorNo reports a
                            // lookup error message when the record has no usable password.
                            TaxdiscModel _taxdiscModel = TaxDiscBLL.Instance().GetTaxDiscByDiscIdNew(taxDiskInfo.discId, taxDiskInfo.TaxpayerId, out errorNo);
                            if (_taxdiscModel != null)
                            {
                                if (!string.IsNullOrEmpty(_taxdiscModel.certificatePwd))
                                {
                                    #region 验证证书口令密码格式（普通）

                                    // The stored password is verified against the device itself
                                    // before it is shown or re-uploaded.
                                    TaxDiskOperationLibrary.MessageInfo Info = TaxDiskOperationLibrary.TaxDiskOperationHelper.CheckPwd(dllName, _taxdiscModel.certificatePwd);
                                    // Logging is wrapped so that a logging failure cannot
                                    // interrupt the password check.
                                    try
                                    {
                                        LogHelper.WriteLogInfo($"验证税盘密码:location:DALMEVIA.VALMENO.MainApp.SystemSetNew  788,strProvider:{dllName},result:{(Info.code == 0 ? "正确" : "错误")}");
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    if (Info.code == 0)
                                    {
                                        this.txtCertificatePwd.Password = _taxdiscModel.certificatePwd;
                                        btnUpdate.IsEnabled = true;
                                        this.txtCertificatePwd.IsEnabled = true;
                                        this.txtCertificatePwd.BorderThickness = new Thickness(1);
                                        ret = true;
                                        // Status "1" re-uploads with the current IP. Status "0"
                                        // uploads only when GetTaxDiscByDiscId for the taxpayer
                                        // returns false. Other status values upload nothing, and
                                        // ret stays true whatever these uploads return.
                                        if (_taxdiscModel.status.Equals("1"))
                                        {
                                            _taxdiscModel.ip = NetWorkHelper.GetAddressIP();
                                            DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(_taxdiscModel);
                                            if (uploadResult.status == "200")
                                            {
                                                ret = true;
                                            }
                                        }
                                        else if (_taxdiscModel.status.Equals("0"))
                                        {
                                            bool res = TaxDiscBLL.Instance().GetTaxDiscByDiscId(taxDiskInfo.TaxpayerId);
                                            if (!res)
                                            {
                                                _taxdiscModel.ip = NetWorkHelper.GetAddressIP();
                                                DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(_taxdiscModel);
                                                if (uploadResult.status == "200")
                                                {
                                                    ret = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The stored password failed verification, so a new one is
                                        // requested with the device-based model rather than the
                                        // server record.
                                        AddCertificatePwd addCertificatePwd = new AddCertificatePwd(model);
                                        bool result = addCertificatePwd.ShowDialog().Value;
                                        if (result)
                                        {
                                            this.txtCertificatePwd.Password = addCertificatePwd._taxdiscModel.certificatePwd;
                                            model.certificatePwd = addCertificatePwd._taxdiscModel.certificatePwd;
                                            btnUpdate.IsEnabled = true;
                                            this.txtCertificatePwd.IsEnabled = true;
                                            this.txtCertificatePwd.BorderThickness = new Thickness(1);

                                            model.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                                            DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(model);
                                            if (uploadResult.status == "200")
                                            {
                                                ret = true;
                                            }
                                            else
                                            {
                                                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(uploadResult.message, "提示", MessageBoxButton.OK, 347, 187);
                                                ret = false;
                                            }
                                        }
                                        else
                                            ret = false;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // With a record but no stored password, a server-side error
                                    // stops here; otherwise the user is asked for a password.
                                    if (!string.IsNullOrEmpty(errorNo))
                                    {
                                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(errorNo, "提示", MessageBoxButton.OK, 347, 187);
                                        return false;
                                    }
                                    AddCertificatePwd addCertificatePwd = new AddCertificatePwd(model);
                                    bool result = addCertificatePwd.ShowDialog().Value;
                                    if (result)
                                    {
                                        this.txtCertificatePwd.Password = addCertificatePwd._taxdiscModel.certificatePwd;
                                        model.certificatePwd = addCertificatePwd._taxdiscModel.certificatePwd;
                                        btnUpdate.IsEnabled = true;
                                        this.txtCertificatePwd.IsEnabled = true;
                                        this.txtCertificatePwd.BorderThickness = new Thickness(1);
                                        model.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                                        DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(model);
                                        if (uploadResult.status == "200")
                                        {
                                            ret = true;
                                        }
                                        else
                                        {
                                            DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(uploadResult.message, "提示", MessageBoxButton.OK, 347, 187);
                                            ret = false;
                                        }
                                    }
                                    else
                                        ret = false;
                                }
                            }
                            else
                            {
                                // No server record exists for this disc, so the user supplies the
                                // password and a new record is uploaded.
                                AddCertificatePwd addCertificatePwd = new AddCertificatePwd(model);
                                bool result = addCertificatePwd.ShowDialog().Value;
                                if (result)
                                {
                                    this.txtCertificatePwd.Password = addCertificatePwd._taxdiscModel.certificatePwd;
                                    model.certificatePwd = addCertificatePwd._taxdiscModel.certificatePwd;
                                    btnUpdate.IsEnabled = true;
                                    this.txtCertificatePwd.IsEnabled = true;
                                    this.txtCertificatePwd.BorderThickness = new Thickness(1);
                                    model.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                                    DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(model);
                                    if (uploadResult.status == "200")
                                    {
                                        ret = true;
                                    }
                                    else
                                    {
                                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(uploadResult.message, "提示", MessageBoxButton.OK, 347, 187);
                                        ret = false;
                                    }
                                }
                                else
                                    ret = false;
                            }    
                        }
                        else
                        {
                            // The disc's taxpayer id differs from the logged-in user's, so nothing
                            // is uploaded.
                            DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.ShowNoCenter("系统读取税控设备信息失败，可能的原因：\r\n" +
                                                                             "1. 税控设备中信息与您当前纳税人信息不匹配；\r\n" +
                                                                             "2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。\r\n", "提示", true, MessageBoxButton.OK, 370, 220);
                            ret = false;
                        }
                    }
                }
            }
            else if (Cryp.code == 187)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
                ret = false;
            }
            else if (Cryp.code == 185)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
                ret = false;
            }
            else if (Cryp.code == 167)
            {
                ret = true;
            }
            else
            {
                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(Cryp.msgData, "提示", MessageBoxButton.OK, 347, 187);
                ret = false;
            }
            // The device is closed after every provider-result branch that got this far, before
            // the service is checked.
            TaxDiskOperationLibrary.TaxDiskOperationHelper.CloseDevice();
            if (ret)
            {
                // When the read succeeded but the certificate detection service is not running,
                // the service executable is started and the method waits for it.
                bool res = DriveCheckHelper.IsServiceStart("CertificateDetectionService");
                if (!res)
                {
                    string exePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
                    System.Diagnostics.Process.Start(exePath);
                    this.Cursor = System.Windows.Input.Cursors.No;
                    // An empty marker file is created, and the loop below keeps polling until it
                    // no longer exists; its removal is the signal that ends the wait.
                    string fileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "TestTxt.txt";
                    FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                    fs.Close();
                    bool isExit = true;
                    while (isExit)
                    {
                        if (!File.Exists(fileName))
                        {
                            isExit = false;
                        }
                    }
                    this.Cursor = System.Windows.Input.Cursors.Arrow;

                    #region 客户端连接
                    string ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                    // Tests the local port 1113 on this machine's address, passing 5 as the third
                    // argument; failure reports that the service is not ready and makes the method
                    // return false.
                    bool isQuit = SocketLibrary.ClientSocket.TestConnection(ip, 1113, 5);
                    if (!isQuit)
                    {
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("本地证书服务未完全启动，请稍后重试！", "提示", MessageBoxButton.OK, 347, 187);
                        ret = false;
                    }
                    #endregion
                }
            }
            return ret;
        }

        private void tabtopPanl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The button works as a toggle by its text: "修改" switches to edit mode and enables the
        /// password box, and "保存" validates and uploads the new password. Only a successful upload
        /// switches it back.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            // The connection check comes before both modes, so even entering edit mode needs the
            // network.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("服务器连接异常,请您先检查网络状态！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }

            if (btn.Content.Equals("修改"))
            {
                btn.Content = "保存";
                this.txtCertificatePwd.IsEnabled = true;
                this.txtCertificatePwd.BorderThickness = new Thickness(1);
            }
            else if (btn.Content.Equals("保存"))
            {
                // An empty password is rejected before the device is touched.
                if (string.IsNullOrEmpty(txtCertificatePwd.Password))
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("请输入证书口令密码", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                int stype = TaxDiskOperationLibrary.TaxDiskOperationHelper.GetTaxDiskType();
                string dllName = "";
                if (stype == 0)
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("请插入税控盘或金税盘！", "提示", MessageBoxButton.OK, 347, 187);
                    return ;
                }
                if (stype == 1)//金税盘
                {
                    dllName = "Aisino Cryptographic Service Provider V1.0";
                    lblStype.Text = "金税盘";
                }
                else if (stype == 2)//税控盘
                {
                    dllName = "NISEC CSP V1.0";
                    lblStype.Text = "税控盘";
                }
                else if (stype == 3)//天地融
                {
                    dllName = "Watchdata CSP v4.0";
                    lblStype.Text = "税控钥匙";
                }
                else if (stype == 4)//IC卡
                {
                    dllName = "";
                    lblStype.Text = "税控钥匙";
                }
                else if (stype == -2)
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                // Same provider mapping as TaxReadInfo, but here code 167 falls into the final
                // branch and shows the provider's message instead of succeeding.
                TaxDiskOperationLibrary.MessageInfo Cryp = TaxDiskOperationLibrary.TaxDiskOperationHelper.Cryp(dllName);
                if (Cryp.code == 0)
                {
                    TaxDiskOperationLibrary.MessageInfo DriveCheck = TaxDiskOperationLibrary.TaxDiskOperationHelper.DriveCheck(dllName, "");
                    if (DriveCheck.code != 0)
                    {
                        DriveCheckHelper.DriveInstallation(null, 0);
                        return;
                    }
                }
                else if (Cryp.code == 187)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                    return;
                }
                else if (Cryp.code == 185)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                    return;
                }
                else
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(Cryp.msgData, "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                // Reached only when both the provider open and the driver check returned 0, since
                // every other branch has returned.
                TaxDiskOperationLibrary.TaxDiskOperationHelper.CloseDevice();
                // Minimum lengths depend on the type: type 1 needs at least 8 characters (so
                // "1234567" is rejected) and type 2 at least 6. Other types have no length rule
                // here.
                if (stype == 1)
                {
                    if (txtCertificatePwd.Password.Length < 8)
                    {
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("金税盘口令要求大于等于8位", "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }
                }
                if (stype == 2)
                {
                    if (txtCertificatePwd.Password.Length < 6)
                    {
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("税控盘口令要求大于等于6位", "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }
                }
                // The password is checked on the device before anything is uploaded; a non-zero
                // code blocks the save.
                msg data = DriveCheckHelper.CheckPwd(stype, txtCertificatePwd.Password);
                if (data.code != 0)
                {
                    string PwdMax = "";
                    // The marker is 9 characters long, so Substring(index + 9, 1) takes the single
                    // character right after it. For example, "...0x381063C2..." yields "2", which
                    // selects the longer lock-out warning.
                    if (data.msgData.IndexOf("0x381063C") > -1)
                        PwdMax = data.msgData.Substring(data.msgData.IndexOf("0x381063C") + 9, 1);

                    // A count of zero returns without showing any message. Counts of 1 or 2 get
                    // the longer lock-out warning below. Any other count gets the short warning.
                    // If the marker is absent, PwdMax stays empty and the check's message is
                    // shown without uploading.
                    if (!string.IsNullOrEmpty(PwdMax) && int.Parse(PwdMax) == 0)
                    {
                        return;
                    }
                    else if (!string.IsNullOrEmpty(PwdMax) && int.Parse(PwdMax) <= 2)
                    {
                        string retryMessage = "  打开加密设备时验证用户口令失败，您还剩" + "\r\n\r\n" + PwdMax + "次重试机会！" + "\r\n\r\n" + "  继续输错口令将导致证书锁死，将无法开票" + "\r\n\r\n" + "及勾选认证，请您谨慎操作！" + "\r\n\r\n" + "  提示：成功登录开票软件后即可恢复口令重" + "\r\n\r\n" + "试次数";
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(retryMessage, "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }
                    else if (!string.IsNullOrEmpty(PwdMax))
                    {
                        string retryMessage = "     打开加密设备时验证用户口令失败，" + "\r\n\r\n" + "     您还剩" + PwdMax + "次重试机会！";
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(retryMessage, "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(data.msgData, "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                // The disc number comes from the label filled by an earlier read, not from a new
                // read in this handler.
                TaxdiscModel model = new TaxdiscModel
                {
                    discNo = lblDiskNo.Text,
                    taxpayerId = UserAndSoftInfo.taxpayer_No,
                    discType = stype.ToString(),
                    ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP(),
                    port = "1113",
                    certificatePwd = txtCertificatePwd.Password
                };
                DALMEVIA.VALMENO.Framework.RequestData.ReturnDataModelNew uploadResult = TaxDiscBLL.Instance().UpLoadTaxDisc(model);
                // On success the panel returns to view mode: the button reads "修改" again, and the
                // box is disabled with no border.
                if (uploadResult.status == "200")
                {
                    btn.Content = "修改";
                    this.txtCertificatePwd.IsEnabled = false;
                    txtCertificatePwd.BorderThickness = new Thickness(0);
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("保存成功", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                else
                {
                    // On failure the button keeps "保存", so the user can correct the password and
                    // retry.
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("上传税盘信息失败", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
            }
        }

        /// <summary>
        /// Re-reads the device with warnings shown, refreshing the upload settings and the group's
        /// enabled state.
        /// </summary>
        private void btntaxSet_Click(object sender, RoutedEventArgs e)
        {
            setTaxData();
        }

        /// <summary>
        /// 读取完税控盘信息设置开票上传是否可用
        /// </summary>
        private void setTaxData(bool showWarns = true)
        {
            int stype = TaxDiskOperationLibrary.TaxDiskOperationHelper.GetTaxDiskType();
            string dllName = "";
            if (stype == 0)
            {
                if (showWarns)
                {
                    MessageBoxHelper.ShowNoCenter("系统读取税控设备信息失败，可能的原因：" + "\r\n" +
                                                  "                    1. 未插入税控设备；" + "\r\n" +
                                                  "                    2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。" + "\r\n                    ", "提示", true, MessageBoxButton.OK, 370, 220);
                }
                GbBillingUpload.IsEnabled = false;
                return;
            }
            if (stype == 1)//金税盘
            {
                dllName = "Aisino Cryptographic Service Provider V1.0";
            }
            else if (stype == 2)//税控盘
            {
                dllName = "NISEC CSP V1.0";
            }
            else if (stype == 3)//天地融
            {
                dllName = "Watchdata CSP v4.0";
            }
            else if (stype == 4)//IC卡
            {
                dllName = "";
            }
            else if (stype == -2)
            {
                if (showWarns)
                {
                    MessageBoxHelper.Show("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。", "提示", MessageBoxButton.OK, 347, 187);
                }
                GbBillingUpload.IsEnabled = false;
                return;
            }
            TaxDiskOperationLibrary.MessageInfo Cryp = TaxDiskOperationLibrary.TaxDiskOperationHelper.Cryp(dllName);
            if (Cryp.code == 0)
            {
                TaxDiskOperationLibrary.MessageInfo DriveCheck = TaxDiskOperationLibrary.TaxDiskOperationHelper.DriveCheck(dllName, "");

                // A failed driver check disables uploads before installation starts;
                // DriveInstallation runs whatever showWarns is.
                if (DriveCheck.code != 0)
                {
                    GbBillingUpload.IsEnabled = false;
                    DriveCheckHelper.DriveInstallation(null, 0);
                }
                else
                {

                    string errStr = "";
                    TaxDiskOperationLibrary.TaxDiskInfo taxDiskInfo = TaxDiskOperationLibrary.TaxDiskOperationHelper.GetTaxDiskInfo(ref errStr, dllName, "");
                    // Unlike TaxReadInfo, a non-empty errStr is treated as failure here. It shows
                    // a message only when warnings are on, and returns without changing
                    // GbBillingUpload.
                    if (string.IsNullOrEmpty(errStr))
                    {
                        if (taxDiskInfo != null)
                        {
                            veltelix.Model.SettingModel setting = new veltelix.Model.SettingModel();
                            setting.TaxpayerCode = taxDiskInfo.TaxpayerId;
                            setting.TaxpayerName = taxDiskInfo.OrgName;
                            setting.DeviceNo = taxDiskInfo.discId;

                            // The service URL comes from the system parameter "SaleCollectionURL"
                            // rather than from the device.
                            string url = DALMEVIA.VALMENO.BLL.Common.LoginBLL.GetSysParamValue("SaleCollectionURL");
                            setting.WebServiceUrl = url;
                            // These settings are what timerDoAutoThing reads; once the
                            // TaxpayerCode is set here, its automatic run is allowed.
                            IDC.Instance.SetSettings(setting);
                            GbBillingUpload.IsEnabled = true;
                        }
                    }
                    else
                    {
                        if (showWarns)
                        {
                            DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(errStr + "可能的原因： 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。", "提示", MessageBoxButton.OK, 347, 187);
                        }
                        return;
                    }
                }
            }
            else if (Cryp.code == 187)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
                GbBillingUpload.IsEnabled = false;
            }
            else if (Cryp.code == 185)
            {
                GbBillingUpload.IsEnabled = false;
                DriveCheckHelper.DriveInstallation(null, 0);
            }
            else
            {
                if (showWarns)
                {
                    DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(Cryp.msgData, "提示", MessageBoxButton.OK, 347, 187);
                }
                GbBillingUpload.IsEnabled = false;
            }
            // The device is closed after every branch that reached the provider step, except the
            // errStr path, which has already returned.
            TaxDiskOperationLibrary.TaxDiskOperationHelper.CloseDevice();
        }
    }
}
