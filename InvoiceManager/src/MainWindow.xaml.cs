/*
 * Code-behind for the main shell window. It loads plugins and shows each one when its top tab is
 * selected, switches the header between login and logged-in views, and fetches and refreshes JWTs
 * whose tokens are shared through UserAndSoftInfo. While a user is logged in, a timer periodically
 * reports experience points. MWindow_Loaded drives startup in a fixed order: window sizing, Init,
 * helper windows, popups, then background work and certificate threads. Tab handling uses the
 * shared fields item, LastTabIndex and isLoadLast to bounce back from URL-opening tabs. Closing
 * asks for confirmation, shuts down sub-apps and browsers, and then ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.CEFLibrary;
using DALMEVIA.VALMENO.Framework;
using Window = System.Windows.Window;

namespace DALMEVIA.VALMENO.MainApp
{
    public partial class MainWindow : Window, IMainForm
    {
        #region 变量区域

        const int PopOffsetX = 85; 
        /// <summary>
        /// Plugins keyed by the Tag string of their tab; tabtopPanl_SelectionChanged looks plugins
        /// up here, and MWindow_Loaded reads it right after Init, so Init must have filled it
        /// first.
        /// </summary>
        public Dictionary<string, IPlugin> _plugins;
        public List<PluginModel> _pluginModels;
        /// <summary>
        /// The home, app-center and service-center plugins are the only targets that OpenOverLay
        /// and CloseOverLay send overlay events to.
        /// </summary>
        public IPlugin _mainPagePlugin = null;
        public IPlugin _appCenterPlugin = null;
        public IPlugin _serviceCenterPlugin = null;
        public IPlugin _eRevPlugin = null;
        public IPlugin _loginPlugin = null;
        public IPlugin _jumpToUrlPlugin = null;
        public string _regiterUrl = string.Empty;
        public List<NoticeModel> _notModel = new List<NoticeModel>();
        public Dictionary<string, IntPtr> _formIntPtr = new Dictionary<string, IntPtr>();
        public const string LoginPluginName = "loginUser";
        public const string RegisterPluginName = "regUser";
        private UserBLL userBll = new UserBLL();
        /// <summary>
        /// True while the window is at its restored size; max_Click flips it on every click and
        /// picks the branch from it.
        /// </summary>
        private bool isNormal = true;
        private bool isOwerShow = true;
        /// <summary>
        /// Recreated on every Init that runs with a logged-in user; its Elapsed handler stops the
        /// timer during the server call.
        /// </summary>
        private System.Timers.Timer _timerUserExp;
        private System.ComponentModel.BackgroundWorker m_BackgroundWorker;
        private System.Threading.Timer userinfoTimer;
        public int _isAutoLogin;
        private static string pwdcer;
        public UserInfoFloatingWindow userinfoFloatingWindow;
        public bool isUserinfoShown = false;
        /// <summary>
        /// Bounds saved by max_Click just before maximizing and put back on restore.
        /// </summary>
        private Rect rcnormal;

        public int _shadeNum = 0;

        private Dictionary<String, DALMEVIA.VALMENO.MainApp.Notice.CEFWindow> browserList;
        private bool showMainCount = false;
        private SystemSetNew systemSetting;
        private const string _copyRightEnd = "2020";

        private int _guideImgIdx;
        private List<IPlugin> _pluginsold;
        private bool _isInit;
        private bool _isForceRefresh;
        private bool _isMainPageLoaded;
        private IPlugin _oldMainPage;
        private double navBarWidth;
        private bool _isLoginShown;
        private List<IndexButton> _lstconfigButtons;
        private List<IndexButton> _lstnoticeButtons;
        private System.Timers.Timer _timer;
        private int _OffsetCount;
        private ETaxButtonsFloatingWindow _eTaxButtonsFloatingWindow;
        private bool _isShowETaxButtons;

        #region JWT
        /// <summary>
        /// Last JWT response parsed by getJWT or refreshJWT; the 402 branch of refreshJWT uses a
        /// local of the same name instead.
        /// </summary>
        private DALMEVIA.VALMENO.BLL.Model.JWTModel jwtmodel;
        #endregion
       
        #endregion

        #region 方法区

        #region 全局方法调用
        /// <param name="nCmdShow">0隐藏 1正常显示</param>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// nCmdShow values for ShowWindowAsync; x_Click passes SW_HIDE to hide the window without
        /// closing it.
        /// </summary>
        const int SW_HIDE = 0;
        const int SW_SHOWNOMAL = 1;

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private extern static IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("kernel32.dll")]
        public static extern int WinExec(string exeName, int operType);


        /// <summary>
        /// Offline, Init only loads local plugins and returns, so no system parameters are fetched
        /// and no experience timer starts.
        /// </summary>
        public void Init()
        {
            if (!SystemHelper.IsConnectedInternet())
            {
                LoadLocalPlugins();
                return;
            }
            LoadPlugins();
            GetSysParam();
            isUserinfoShown = false;
            //注册倒计时定时器
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                // Detaches and disposes any earlier timer, so calling Init again does not leave
                // two timers reporting experience; errors while tearing it down are ignored.
                if (_timerUserExp != null)
                {
                    try
                    {
                        _timerUserExp.Elapsed -= new System.Timers.ElapsedEventHandler(_timerUserExp_Elapsed);
                        _timerUserExp.Stop();
                        _timerUserExp.Dispose();
                    }
                    catch
                    { }
                }
                _timerUserExp = new System.Timers.Timer();

                LoginBLL loginBll = new LoginBLL();
                // The interval comes back in seconds. For example, 300 becomes 300000 ms, while 0
                // or a negative value falls back to one hour (3600 * 1000 = 3600000 ms).
                int exterval = loginBll.GetExperienceInterval();
                if (exterval > 0)
                {
                    _timerUserExp.Interval = exterval * 1000;
                }
                else
                {
                    _timerUserExp.Interval = 3600 * 1000;
                }
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
                // handler goes through Dispatcher.Invoke to touch UI.
                _timerUserExp.Elapsed += new System.Timers.ElapsedEventHandler(_timerUserExp_Elapsed);
                _timerUserExp.Start();
            }
        }
        
        /// <summary>
        /// 获取jwt
        /// </summary>
        /// <param name="userID">当前的用户ID</param>
        /// <returns></returns>
        public DALMEVIA.VALMENO.BLL.Model.JWTDataModel getJWT(string userID="")
        {
            DALMEVIA.VALMENO.BLL.Common.RequestPost requestpost = new RequestPost();
            string jsonContent = DALMEVIA.VALMENO.Framework.NetRequestHelper.getJWT(userID);
            // On network failure the helper returns this literal error text instead of throwing,
            // so the result is checked by string equality before parsing.
            if (jsonContent == "网络连接异常")
            {
                Common.Controls.MessageBoxHelper.Show("getJWT:" + jsonContent, "提示", System.Windows.MessageBoxButton.OK, 347, 187, null);
                return null;
            }
            try
            {
                // Only status "200" returns data; any other status falls through to null. A parse
                // exception shows the raw response together with the exception message.
                jwtmodel = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.JWTModel>(jsonContent);
                if (jwtmodel.status == "200")
                {
                    return jwtmodel.data;
                }                
            }
            catch (Exception ex)
            {
                Common.Controls.MessageBoxHelper.Show(jsonContent + ex.Message, "提示", System.Windows.MessageBoxButton.OK, 347, 187, null);
                return null;
            }
            return null;
        }

        /// <summary>
        /// 刷新jwt
        /// </summary>
        /// <param name="modelJson">JSON格式对象</param>
        /// <returns></returns>
        public DALMEVIA.VALMENO.BLL.Model.JWTDataModel refreshJWT(string modelJson = "")
        {
            // The endpoint is looked up by the key "refreshJwt" before the request body is built.
            string refreshjwtUrl = DALMEVIA.VALMENO.Framework.GlobalManager.instance.get143APIUrl("refreshJwt");
            DALMEVIA.VALMENO.BLL.Model.GetJWTReqModel model = null;
            try
            {
                // A caller can pass its own request model as JSON; empty or malformed JSON falls
                // back to the default model below.
                if (!string.IsNullOrEmpty(modelJson))
                {
                    model = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.GetJWTReqModel>(modelJson);
                }
            }
            catch {
                model = null;
            }
            // Default request: eventType "0", with area code and user type taken from
            // UserAndSoftInfo.
            if (model == null)
            {
                model = new DALMEVIA.VALMENO.BLL.Model.GetJWTReqModel();
                model.eventType = "0";
                model.areaCode = DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.areaCode;
                model.userType = DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.userType;
            }
            // These client and device fields are set on every request, overwriting any values in a
            // caller-supplied model.
            model.clientVersion = DALMEVIA.VALMENO.BLL.Common.AppBLL.GetMainAppVersionNew();
            model.operatingSystem = DALMEVIA.VALMENO.Framework.SystemHelper.GetSystemVersion();
            model.ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
            model.deviceId = DALMEVIA.VALMENO.Framework.SystemHelper.GetDeviceID();
            model.resolution = DALMEVIA.VALMENO.Framework.SystemHelper.getResolution();
            string jsonstr = JsonConvert.SerializeObject(model); 
            // The serialized model is signed by SystemHelper.getSign before being posted.
            string jsonContent = DALMEVIA.VALMENO.Framework.NetRequestHelper.refreshJWT(refreshjwtUrl, DALMEVIA.VALMENO.Framework.SystemHelper.getSign(jsonstr));
            // Network failure retries by recursion, spending one unit of _refreshCount per retry.
            // Starting from 10, that allows up to 11 attempts before null is returned; the budget
            // is reset only once a non-network response arrives.
            if (jsonContent == "网络连接异常")
            {
                if (_refreshCount > 0)
                {
                    _refreshCount--;
                    return refreshJWT(modelJson);
                }                
                return null;
            }
            // "402" is treated as a refused refresh, and a fresh token is requested with an empty
            // user ID. This branch returns the data without storing tokens in UserAndSoftInfo.
            if (jsonContent == "402")
            {
                //退出获取jwt 重新获取jwt
                string jwtContent = DALMEVIA.VALMENO.Framework.NetRequestHelper.getJWT("");
                if (jwtContent == "402" || jwtContent == "网络连接异常")
                {
                    Common.Controls.MessageBoxHelper.Show(jwtContent, "提示", System.Windows.MessageBoxButton.OK, 347, 187, null);
                    return null;
                }
                DALMEVIA.VALMENO.BLL.Model.JWTModel jwtmodel = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.JWTModel>(DALMEVIA.VALMENO.Framework.NetRequestHelper.getJWT(""));
                return jwtmodel.data;
            }
            // Restores the retry budget after any response that was not a network failure.
            _refreshCount = 10;
            try
            {
                jwtmodel = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.JWTModel>(jsonContent);
                if (jwtmodel.status == "200")
                {
                    // Other code reads the current access and refresh tokens from UserAndSoftInfo,
                    // so they are stored only on status "200".
                    DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentAccessJWT = jwtmodel.data.accessToken;
                    DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentRefreshJWT = jwtmodel.data.refreshToken;
                    return jwtmodel.data;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog("刷新JWT出错", ex);
                return null;
            }
        }

        /// <summary>
        /// 打开遮罩
        /// </summary>
        public void OpenOverLay() 
        {
            // The target plugin follows the selected tab. Index 0 targets the home plugin; other
            // tabs are matched by Tag ("CEFAppCenter" or "ServiceCenter"). No selection, or any
            // other tab, sends nothing.
            List<IPlugin> plugins = new List<IPlugin>();                      
                if (tabtopPanl.SelectedIndex == 0)
                {
                    plugins.Add(_mainPagePlugin);
                }
                else if (tabtopPanl.SelectedIndex == -1)
                {                    
                    return;
                }
                else
                {
                    // Writes the shared item field, which tabtopPanl_SelectionChanged also
                    // assigns.
                    item = (TabItem)tabtopPanl.SelectedItem;
                    if (item.Tag.ToString() == "CEFAppCenter")
                    {
                        plugins.Add(_appCenterPlugin);
                    }
                    else if (item.Tag.ToString() == "ServiceCenter")
                    {
                        plugins.Add(_serviceCenterPlugin);
                    }
                    else 
                    {
                        return;
                    }
                }
           
            fireAngularEvent("globalOverlay", "200", "打开H5遮罩", "1", plugins);
        }

        /// <summary>
        /// 关闭遮罩
        /// </summary>
        public void CloseOverLay() 
        {
            // Same tab-to-plugin choice as OpenOverLay, but sends "0" to close the overlay instead
            // of "1".
            List<IPlugin> plugins = new List<IPlugin>();

            if (tabtopPanl.SelectedIndex == 0)
            {
                plugins.Add(_mainPagePlugin);
            }
            else if (tabtopPanl.SelectedIndex == -1)
            {
                return;
            }
            else
            {
                item = (TabItem)tabtopPanl.SelectedItem;
                if (item.Tag.ToString() == "CEFAppCenter")
                {
                    plugins.Add(_appCenterPlugin);
                }
                else if (item.Tag.ToString() == "ServiceCenter")
                {
                    plugins.Add(_serviceCenterPlugin);
                }
                else
                {
                    return;
                }
            }
            fireAngularEvent("globalOverlay", "200", "关闭H5遮罩", "0", plugins);
        }

        /// <summary>
        /// 显示新手指引
        /// </summary>
        private void ShowGuide()
        {
            // Exceptions are swallowed so that a failure to show the guide never reaches the
            // caller.
            try
            {
                List<IPlugin> plugins = new List<IPlugin>();
                plugins.Add(_mainPagePlugin);
                fireAngularEvent("showUserGuider", "200", "设置中点击向导", "1", plugins);
            }
            catch
            { }
        }

        #endregion

        #region 定时加积分解释
        /// <summary>
        /// Each tick reports experience for the logged-in user and mirrors the new total into the
        /// login info and the floating window.
        /// </summary>
        void _timerUserExp_Elapsed(object sender, ElapsedEventArgs e)
        {
            //更新积分
            _timerUserExp.Stop();
            // Adds one point on the server. A negative return is treated as failure and leaves the
            // local values unchanged.
            int exp = LoginBLL.AddUserExpToServer(1);
            // Restarted before the result is checked, so a failed report still leaves the timer
            // running.
            _timerUserExp.Start();

            if (exp < 0)
            {
                return;
            }
            try
            {
                // userType 0 stores the total in PERSONALEXPERIENCE; every other user type stores
                // it in EXPERIENCE.
                if (UserAndSoftInfo.loginReturnInfo.userType == 0)
                {
                    UserAndSoftInfo.loginReturnInfo.PERSONALEXPERIENCE = exp.ToString();
                }
                else
                {
                    UserAndSoftInfo.loginReturnInfo.EXPERIENCE = exp.ToString();
                }
                // Marshals the label update to the UI thread. The floating window is created in
                // MWindow_Loaded; any exception here is logged instead of escaping the timer
                // thread.
                this.Dispatcher.Invoke(new Action(
                () =>
                {
                    userinfoFloatingWindow.lbljyz.Text = exp.ToString();
                }));

            }
            catch (Exception ex)
            {
                Framework.LogHelper.ErrorLog("更新积分异常",ex);
            }
        }
        #endregion

        #endregion

        #region 初始化区
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
            // Removes the mExt item from the menu, sets up the tray icon, records the app version,
            // registers this window as the IMainForm service, and starts as a guest user.
            InitializeComponent();
            mitems.Items.Remove(mExt);
            LoadNotify();
            string appver = DALMEVIA.VALMENO.BLL.Common.AppBLL.GetMainAppVersionNew();
            UserAndSoftInfo.clientversion = appver;
            DALMEVIA.VALMENO.Framework.ServiceManager.Instance.AddService(typeof(IMainForm), this);
            SetCurrentUserToGest();
        }

        /// <summary>
        /// Retry budget for refreshJWT on network failure; refreshJWT resets it to 10 after a real
        /// response.
        /// </summary>
        private int _refreshCount = 10;
        private int _navRetryCount = 10;

        private string _copyRight = "©Copyright 2017-2020 示例软件公司 版权所有";
        private List<popupNeededModel> _startAppWindows = new List<popupNeededModel>();
        private List<popupNeededModel> _indivLoginedWindows = new List<popupNeededModel>();
        private List<popupNeededModel> _managerLoginedWindows = new List<popupNeededModel>();
        private List<popupNeededModel> _beforeVisitVideoWindows = new List<popupNeededModel>();
        private popupNeededModel _startAppWindowNeeded;
        private popupNeededModel _indivLoginedWindowNeeded;
        private popupNeededModel _managerLoginedWindowNeeded;
        private popupNeededModel _beforeVisitVideoWindowNeeded;
        private int _popupWindowRetryCount = 10;
        private DateTime F5dt = DateTime.Now;
        private DateTime F12dt = DateTime.Now;

        // 退出按钮点击事件
        private void x_Click(object sender, RoutedEventArgs e)
        {
            // Settings are reloaded on each click, so a change made elsewhere applies at once.
            // Hiding through Win32 keeps the process and tray icon alive; Close raises the closing
            // events, which can still cancel.
            SystemSettingBLL.Instance().LoadSetting();
            if (SystemSettingBLL.Instance().CloseMainFormHide)
            {
                ShowWindowAsync(new WindowInteropHelper(this).Handle, SW_HIDE);
                return;
             }
            this.Close();
        }

        // 最小化按钮点击事件
        private void min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
            // Keeps the cover window on the main window's bounds when minimizing.
            if (_coverWindow != null)
            {
                _coverWindow.Left = this.Left;
                _coverWindow.Top = this.Top;
                _coverWindow.Width = this.Width;
                _coverWindow.Height = this.Height;
            }
        }

        private Window _coverWindow = null;
        private bool isFullScreenCoverShow = false;
        private int _lastSelectedIndex = -1;
        private Dictionary<int, double> _dicOffset = new Dictionary<int, double>();
        // 最大化/恢复 按钮点击事件
        private void max_Click(object sender, RoutedEventArgs e)
        {
            // Dispatcher processing is suspended so that layout and rendering do not run between
            // the separate Left, Top, Width and Height assignments.
            using (this.Dispatcher.DisableProcessing())
            {
                if (!isNormal)
                {
                    isNormal = true;
                    this.maxOrRestoreImage.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/nav_max_small.png"));
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.Left = rcnormal.Left;
                    this.Top = rcnormal.Top;
                    this.Width = rcnormal.Width;
                    this.Height = rcnormal.Height;
                    max.ToolTip = "最大化";
                }
                else
                {
                    // Maximizes by hand to SystemParameters.WorkArea rather than
                    // WindowState.Maximized, so the taskbar stays uncovered. For example, a
                    // 1920x1080 screen with a 40-unit taskbar gives 1920x1040.
                    isNormal = false;
                    this.maxOrRestoreImage.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/nav_restore_small.png"));
                    rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);
                    this.Left = 0;
                    this.Top = 0;
                    System.Windows.Rect rc = System.Windows.SystemParameters.WorkArea;
                    this.Width = rc.Width;
                    this.Height = rc.Height;
                    max.ToolTip = "还原";
                }
                // bd2 is resized to follow the window in both branches.
                bd2.Width = this.Width;
                bd2.Height = this.Height;
                this.Activate();
            }
        }
        /// <summary>
        /// Shows the About content in a fixed 461x324 modal BaseForm.
        /// </summary>
        private void mabort_Click(object sender, RoutedEventArgs e)
        {
            DALMEVIA.VALMENO.MainApp.BaseForm form = new BaseForm();
            form.Width = 461;
            form.Height = 324;
            form.lbltitle.Text = "关于软件";
            form.Title = "关于软件";
            DALMEVIA.VALMENO.MainApp.AboutMain about = new AboutMain();
            form.gdMain.Children.Add(about);
            form.ShowDialog();
        }

        /// <summary>
        /// The hidden grid is shrunk to width 1 while the other grid gets its width, so the header
        /// space goes to the visible grid.
        /// </summary>
        void showLogin()
        {
            loginedGrid.Width = 1;
            loginedGrid.Visibility = Visibility.Hidden;

            loginGrid.Width = 144;
            loginGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the logged-in header with a fixed display name, as used by the guide.
        /// </summary>
        void showGuideLogined()
        {
            loginGrid.Visibility = Visibility.Hidden;

            loginedGrid.Visibility = Visibility.Visible;
            string strUserName = "示例软件公司";
            nsrmc.Text = strUserName;
            SetLoginedWidth();
            loginGrid.Width = 1;
        }

        private void showLogined()
        {
            RefreshUserInfo();
        }

        /// <summary>
        /// Answering No only hides the user-info window and refocuses the main window; Yes logs out
        /// through SetToUnLogin(true).
        /// </summary>
        private void txtLogin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!MessageBoxHelper.Show("退出当前帐号将关闭所有子应用，确定退出吗？", true, "退出当前帐号提示", MessageBoxButton.YesNo, 347, 187, this))
            {
                isUserinfoShown = false;
                userinfoFloatingWindow.Hide();
                this.Activate();
                return;
            }
            else
            {
                SetToUnLogin(true);
            }
        }

        /// <summary>
        /// Selecting 0 and then -1 raises SelectionChanged even when tab 0 is already selected, and
        /// leaves no tab selected before the register view opens.
        /// </summary>
        public void UserRegister()
        {
            Console.WriteLine("切换了！2");
            tabtopPanl.SelectedIndex = 0;
            Console.WriteLine("切换了！3");
            tabtopPanl.SelectedIndex = -1;
            Register(0);
        }

        /// <summary>
        /// SelLocalAppForm is opened modeless with this window as owner. click_kefu uses the same
        /// mode "1" with no app ID, and click_lianxi uses mode "0".
        /// </summary>
        public void OpenOnlineService(string appid = "")
        {
            SelLocalAppForm selLoacAppForm = new SelLocalAppForm("1", appid);
            selLoacAppForm.Owner = this;
            selLoacAppForm.Show();
        }

        private void click_kefu(object sender, MouseButtonEventArgs e)
        {
            SelLocalAppForm selLoacAppForm = new SelLocalAppForm("1", "");
            selLoacAppForm.Owner = this;
            selLoacAppForm.Show();
        }

        private void click_lianxi(object sender, MouseButtonEventArgs e)
        {
            SelLocalAppForm selLoacAppForm = new SelLocalAppForm("0", "");
            selLoacAppForm.Owner = this;
            selLoacAppForm.Show(); 
        }

        /// <summary>
        /// Opens the site in the default browser; any failure is logged rather than shown.
        /// </summary>
        private void click_adv(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.softvendor.example/");
            }
            catch (Exception ex)
            {
                Framework.LogHelper.ErrorLog("InvoiceManager-DALMEVIA.VALMENO.MainApp-MainWindow-click_adv", ex);
            }
        }

        /// <summary>
        /// Uses the same select-0-then-minus-1 step, then shows the settings view in gdcenter. It
        /// relies on systemSetting, which MWindow_Loaded creates.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("切换了！4");
            tabtopPanl.SelectedIndex = 0;
            Console.WriteLine("切换了！5");
            tabtopPanl.SelectedIndex = -1;
            gdcenter.Children.Clear();
            gridFullRegionContainer.Visibility = Visibility.Hidden;
            gdcenter.Visibility = Visibility.Visible;
            dpcenter.Visibility = Visibility.Hidden;
            DALMEVIA.VALMENO.BLL.Common.SystemSettingBLL.Instance().LoadSetting();
            // The checkbox is synced from the freshly loaded IsShowGuide value each time the
            // settings view opens.
            if (!SystemSettingBLL.Instance().IsShowGuide)
            {
                systemSetting.checkBoxAlwaysShowGuide.IsChecked = false;
            }
            else 
            {
                systemSetting.checkBoxAlwaysShowGuide.IsChecked = true;
            }
            gdcenter.Children.Add(systemSetting);
        }

        private void mHelptaxSet_Click(object sender, RoutedEventArgs e)
        {
            // The help file path is built from the application base directory.
            string helpFile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\Help\Help.chm";
            Process.Start(helpFile);
        }

        private void mExt_Click(object sender, RoutedEventArgs e)
        {
            // Passing null sender and args works because the logout handler reads neither.
            txtLogin_PreviewMouseLeftButtonDown(null, null);
        }

        private void btnReg_Click(object sender, RoutedEventArgs e)
        {
            UserRegister();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window parentWindow = (Window)((FrameworkElement)sender).TemplatedParent;
            // DragMove is only valid while the left button is held, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private System.Windows.Forms.NotifyIcon notifyIcon;

        private bool _isNeedLogOut = false;
        #endregion

        #region 切换区域

        /// <summary>
        /// Index of the last tab whose plugin was actually shown; Tim_Elapsed restores it after a
        /// URL-opening tab is clicked.
        /// </summary>
        private int LastTabIndex;
        /// <summary>
        /// Set by Tim_Elapsed so that the next SelectionChanged, caused by the programmatic
        /// restore, is swallowed once.
        /// </summary>
        private bool isLoadLast = false;
        TabItem itemlast = new TabItem();
        private TabItem item = new TabItem();

        public void tabtopPanl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoadLast)
            {
                System.Console.Write("change is load last");
                isLoadLast = false;
                e.Handled = true;
                return;
            }
            // SelectionChanged bubbles up from nested selectors, so only changes raised by the
            // TabControl itself are handled.
            if (e.Source is TabControl)
            {
                item = (TabItem)tabtopPanl.SelectedItem;
                if (item == null)
                {
                    return;
                }
                string tag = "";
                tag = item.Tag.ToString();
                // A tab whose Tag has no plugin in _plugins is ignored.
                IPlugin plugin;
                if (!_plugins.TryGetValue(tag, out plugin) || plugin == null)
                {
                    return;
                }
                // A URL-opening plugin does not replace the content. Selection is reverted to
                // LastTabIndex by a 10 ms timer, which runs outside this handler.
                if (plugin.IsOpenUrl)
                {
                    System.Timers.Timer tim = new System.Timers.Timer(10);
                    tim.Elapsed += new ElapsedEventHandler(Tim_Elapsed);
                    tim.Start();
                    e.Handled = true;
                    return;
                }
                else
                {
                    // A normal plugin is recorded as the last tab, its container dpcenter is
                    // shown, the settings and full-region areas are hidden, and the plugin is
                    // switched in.
                    item.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(20, 0, 0));
                    LastTabIndex = tabtopPanl.SelectedIndex;
                    gdcenter.Visibility = Visibility.Hidden;
                    dpcenter.Visibility = Visibility.Visible;
                    gridFullRegionContainer.Visibility = Visibility.Collapsed;

                    SwitchPlugin(plugin, null);
                    itemlast = item;
                }
            }
            // When offline, NetworkState runs and the event is left unhandled.
            if (!SystemHelper.IsConnectedInternet())
            {
                NetworkState();
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sets isLoadLast before the restore so that the resulting SelectionChanged is skipped.
        /// The timer repeats by default, so it is stopped and disposed after its first tick.
        /// </summary>
        void Tim_Elapsed(object sender, ElapsedEventArgs e)
        {
            isLoadLast = true;
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                tabtopPanl.SelectedIndex = this.LastTabIndex;
            }));
            (sender as System.Timers.Timer).Stop();
            (sender as System.Timers.Timer).Dispose();
        }

        #endregion

        #region Window_Closing 和 killProcess
        protected override void OnClosing(CancelEventArgs e)
        {
            // The caller's frame is read, and then closing proceeds through the base
            // implementation unchanged.
            StackFrame sf = new StackFrame(1);
            System.Reflection.MethodBase mb = sf.GetMethod();
            base.OnClosing(e);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Answering No cancels the close. Yes runs the shutdown sequence below.
            if (!MessageBoxHelper.Show("关闭系统将关闭所有子应用，确定关闭吗？", true, "e企简税关闭提示", MessageBoxButton.YesNo, 347, 187, this))
            {
                e.Cancel = true;
                return;
            }
            // Hides and disposes the tray icon so it does not linger after exit.
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
            DALMEVIA.VALMENO.BLL.Common.AppOpenClose.CloseAllApp();

            /*防止某些情况下关闭应用程序时，主窗体和子窗体未关闭的情况*/
            DALMEVIA.VALMENO.Framework.ReflectionService.ReflectInvokeMethod(_mainPagePlugin, "ShutdownBrowser", Type.EmptyTypes, null);
            killProcessThread();

            GC.Collect();
            dalmeviaBrowser = null;

            // The e-rev browser is destroyed only when that plugin was loaded; each reflective
            // call is wrapped so one failure does not stop the next.
            if (_eRevPlugin != null)
            {
                try
                {
                    DALMEVIA.VALMENO.Framework.ReflectionService.ReflectInvokeMethod(_eRevPlugin, "DestoryBrowser", Type.EmptyTypes, null);
                }
                catch (Exception) { }
                try
                {
                    DALMEVIA.VALMENO.Framework.ReflectionService.ReflectInvokeMethod(_mainPagePlugin, "ShutdownBrowser", Type.EmptyTypes, null);
                }
                catch (Exception) { }
            }


            e.Cancel = false;
            System.Windows.Application.Current.Shutdown();
            // Environment.Exit ends the process even if foreground threads, such as the
            // certificate threads started in MWindow_Loaded, are still running.
            System.Environment.Exit(0);
        }
        TcpClient tcpcz = null;
        /// <summary>
        /// 预防某些情况下，应用程序未关闭完全
        /// </summary>
        private void killProcessThread()
        {
            // Each entry is parsed as a process ID string and its process killed; failures such as
            // an already exited process are ignored.
            System.Collections.ArrayList threadPidStore = new System.Collections.ArrayList();

            for (int i = 0; i < threadPidStore.Count; i++)
            {
                try
                {
                    Process.GetProcessById(int.Parse((string)threadPidStore[i])).Kill();
                }
                catch { }
            }
        }
        #endregion

        #region 应用通用方法

        private CEFWebBrowser dalmeviaBrowser = null;
        private string _decStr = string.Empty;

        #endregion


        #region 主界面加载与操作事件

        private void MWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window has loaded, which is why it is
            // captured here.
            SystemHelper.mainHwnd = new WindowInteropHelper(this).Handle;

            System.Drawing.Size size = SystemHelper.WorkingArea;
            System.Drawing.Size size2 = SystemHelper.DESKTOP;
            float f1 = SystemHelper.ScaleX;
            float f2 = SystemHelper.ScaleY;
            /*
             查分辨率
             */
            double testWindos7Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            double testWindos7Height = System.Windows.SystemParameters.PrimaryScreenHeight;
            // Sizing uses the primary screen size in device-independent units.
            setWindowSize(testWindos7Width, testWindos7Height);
            // Init must run before the _plugins lookup below, since that is where plugins are
            // loaded.
            Init();

            this.browserList = new Dictionary<String, DALMEVIA.VALMENO.MainApp.Notice.CEFWindow>();
            systemSetting = new SystemSetNew(false);
            if (gdGuide.Visibility != Visibility.Visible)
            { 
                // The update check runs only when the guide overlay is not showing.
                DKDLUpdate();
            }
            if (this._plugins.ContainsKey("MessageCenter"))
            {
                _plugins["MessageCenter"].PluginMainFormShow(null);
            }
            InitCopyright();

            userinfoFloatingWindow = new UserInfoFloatingWindow();
            // Places the window 100 units inside the right edge and 50 below the top. For example,
            // Left 100, Width 1200 and a float width of 300 give 100 + 1200 - 300 - 100 = 900.
            userinfoFloatingWindow.Left = this.Left + this.Width - userinfoFloatingWindow.Width - 100;
            userinfoFloatingWindow.Top = this.Top + 50;
            userinfoFloatingWindow.Owner = this;
            setEventHandler();
            // 启动时的弹窗：令牌被拒（402）时会转为未登录状态，用到上面创建的浮窗和 browserList
            GetPopupWindow("1");

            BackgroundWorker bw = new BackgroundWorker();
            // define the event handlers
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.WorkerReportsProgress = true;
            // bw_DoWork runs on a thread-pool thread.
            bw.RunWorkerAsync();

            //2015-12-26 被动证书识别
            Thread certthread = new Thread(CertificateDetection);
            // Both certificate threads are foreground threads by default, which is why
            // Window_Closing ends with Environment.Exit.
            certthread.Start();
            //通过主动定时的方式检测证书身份
            Thread certthreadup = new Thread(CertificateDetectionUp);
            certthreadup.Start();
            // A static event, so this subscription lasts as long as the process.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkAvialabilityChanged);
            this.Activate();
        }

        private void NetworkAvialabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Forwards the new network state to the H5 pages as a message with networkStatus true
            // or false.
            if (e.IsAvailable)
            {
                PostH5Message("{type:\"network\",content: {networkStatus:true}}", "window.location.origin");
            }
            else
            {
                PostH5Message("{type:\"network\",content: {networkStatus:false}}", "window.location.origin");
            }
        }


        void LoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion
    }
}
