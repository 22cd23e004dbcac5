/*
 * Drives a small window that shows either an online customer-service web page or a service
 * provider's contact details, chosen by the flag given to the constructor: "1" selects online
 * service and most other branches treat any other value as contact mode. The constructor hooks the
 * WebBrowser's Navigating and LoadCompleted events and creates the commands. LoadLocalAppInfo then
 * picks the first screen from network state, login state, the locally stored app list and an
 * optional app id. Each screen helper calls CollapsedAllPanel before making its own panel visible,
 * so after any helper only that panel is visible. Provider data comes from
 * AppBLL.GetAppFacilitator, whose out string "neterror" separates a network failure from a
 * provider that is not configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;


namespace DALMEVIA.VALMENO.MainApp.Lianxi.ViewModel
{
    /// <summary>
    /// 改变窗口尺寸的委托
    /// </summary>
    public delegate void ChangeWinSizeHandler(double width, double height);
    /// <summary>
    /// 显示网络连接失败面板的委托
    /// </summary>
    public delegate void ShowNetFaultPanelHandler();

    /// <summary>
    /// 选择本地应用窗口视图模型
    /// </summary>
    public partial class SelLocalAppFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing list for AppList; stays null until ShowAppListPanel loads it from the local
        /// database.
        /// </summary>
        List<AppInfoModel> _appList = null;
        /// <summary>
        /// Visibility's default value is Visible, so every panel flag starts as Visible until the
        /// first Show helper collapses the others.
        /// </summary>
        Visibility _appListPanelVisible;
        Visibility _appSummaryPanelVisible;
        Visibility _onlineServicePanelVisible;
        Visibility _serviceUnEstablishPanelVisible;
        Visibility _netFaultPanelVisible;
        Visibility _goBackVisible;

        string _onlineServiceUrl = string.Empty;
        string _contact;
        string _facilitatorName;
        string _phone;
        string _address;
        string _email;
        string _title;
        string _typeTile;
        /// <summary>
        /// The code compares this flag with "1" for online service; LoadLocalAppInfo,
        /// ShowAppSummary and ShowOnlineServicePanel send every other value down the
        /// contact-details branch, while GoBack checks for "0" instead.
        /// </summary>
        string _funType;//菜单类型 online--微服务   lxfs--联系方式
        /// <summary>
        /// The browser shared with the view; ShowOnlineServicePanel navigates it, and its
        /// Navigating event runs webbrowser_Navigating for every page request.
        /// </summary>
        WebBrowser _wbOnlineService;
        /// <summary>
        /// Defaults to an empty string; a non-empty id makes the logged-in online-service path skip
        /// the app list and open the service page directly for that app.
        /// </summary>
        string _appid;
        /// <summary>
        /// Held so ShowOnlineServicePanel can show, hide or enable the window's sysClose button
        /// directly.
        /// </summary>
        SelLocalAppForm _win;//保留窗体类对象，便于操作 	

        /// <summary>
        /// Initial window size backing Height and Width: 466 by 595.
        /// </summary>
        double _height = 466;
        double _width = 595;
        /// <summary>
        /// 跟随在线客服改变窗口尺寸
        /// </summary>
        public event ChangeWinSizeHandler ChangeWinSize;
        /// <summary>
        /// 当内恶化时显示没有网络连接的面板
        /// </summary>
        public event ShowNetFaultPanelHandler NetFaultPanel;
        /// <summary>
        /// The WebBrowser argument must not be null, because the constructor subscribes to its
        /// events at once and would throw a NullReferenceException.
        /// </summary>
        public SelLocalAppFormViewModel(SelLocalAppForm win, string flag, WebBrowser wb, string appid = "")
        {
            _funType = flag;
            this._win = win;
            this._appid = appid;
            this._wbOnlineService = wb;
            this._wbOnlineService.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webbrowser_LoadCompleted);
            // Every navigation passes through webbrowser_Navigating, which cancels it when there
            // is no internet connection and puts the browser into silent mode.
            this._wbOnlineService.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(webbrowser_Navigating);//拦截url

            // All six commands share CanExecute, which always returns true, so none of them is
            // ever disabled.
            LoadLocalAppInfoCommand = new DelegateCommand(LoadLocalAppInfo, CanExecute);
            ShowAppSummaryCommand = new DelegateCommand(ShowAppSummary, CanExecute);
            GoBackCommand = new DelegateCommand(GoBack, CanExecute);
            CloseWindowCommand = new DelegateCommand(CloseWindow, CanExecute);
            MinWindowCommand = new DelegateCommand(MinWindow, CanExecute);
            MaxWindowCommand = new DelegateCommand(MaxWindow, CanExecute);

        }
        #region 附加属性
        /// <summary>
        /// app列表面板显示
        /// </summary>
        public Visibility AppListPanelVisible
        {
            get { return _appListPanelVisible; }
            set
            {
                // The setter raises PropertyChanged only when the value actually changes;
                // assigning the current value again sends no notification. The other properties in
                // this region follow the same pattern.
                if (_appListPanelVisible != value)
                {
                    _appListPanelVisible = value;
                    RaisePropertyChanged(() => AppListPanelVisible);
                }
            }
        }
        /// <summary>
        /// app简介面板显示
        /// </summary>
        public Visibility AppSummaryPanelVisible
        {
            get { return _appSummaryPanelVisible; }
            set
            {
                if (_appSummaryPanelVisible != value)
                {
                    _appSummaryPanelVisible = value;
                    RaisePropertyChanged(() => AppSummaryPanelVisible);
                }
            }
        }
        /// <summary>
        /// 在线客户面板显示
        /// </summary>
        public Visibility OnlineServicePanelVisible
        {
            get { return _onlineServicePanelVisible; }
            set
            {
                if (_onlineServicePanelVisible != value)
                {
                    _onlineServicePanelVisible = value;
                    RaisePropertyChanged(() => OnlineServicePanelVisible);
                }
            }
        }
        /// <summary>
        /// 没有设置服务商显示
        /// </summary>
        public Visibility ServiceUnEstablishPanelVisible
        {
            get { return _serviceUnEstablishPanelVisible; }
            set
            {
                if (_serviceUnEstablishPanelVisible != value)
                {
                    _serviceUnEstablishPanelVisible = value;
                    RaisePropertyChanged(() => ServiceUnEstablishPanelVisible);
                }
            }
        }
        /// <summary>
        /// 网络连接失败显示
        /// </summary>
        public Visibility NetFaultPanelVisible
        {
            get { return _netFaultPanelVisible; }
            set
            {
                if (_netFaultPanelVisible != value)
                {
                    _netFaultPanelVisible = value;
                    RaisePropertyChanged(() => NetFaultPanelVisible);
                }
            }
        }
        /// <summary>
        /// 返回按钮显示 本地窗口弹出式灸取消返回按钮
        /// </summary>
        public Visibility GoBackVisible
        {
            get { return _goBackVisible; }
            set
            {
                if (_goBackVisible != value)
                {
                    _goBackVisible = value;
                    RaisePropertyChanged(() => GoBackVisible);
                }
            }
        }
        /// <summary>
        /// 本地应用列表
        /// </summary>
        public List<AppInfoModel> AppList
        {
            get { return _appList; }
            set
            {
                // The comparison is by reference, so the new list built by ToList in
                // ShowAppListPanel always counts as a change and always notifies, even when its
                // contents are the same.
                if (_appList != value)
                {
                    _appList = value;
                    RaisePropertyChanged(() => AppList);
                }
            }
        }
        /// <summary>
        /// 联系服务商的网址
        /// </summary>
        public string OnlineServiceUrl
        {
            get { return _onlineServiceUrl; }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // notification.
                if (_onlineServiceUrl != value)
                {
                    _onlineServiceUrl = value;
                    RaisePropertyChanged(() => OnlineServiceUrl);
                }
            }
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact
        {
            get { return _contact; }
            set
            {
                if (_contact != value)
                {
                    _contact = value;
                    RaisePropertyChanged(() => Contact);
                }
            }
        }
        /// <summary>
        /// 服务商
        /// </summary>
        public string FacilitatorName
        {
            get { return _facilitatorName; }
            set
            {
                if (_facilitatorName != value)
                {
                    _facilitatorName = value;
                    RaisePropertyChanged(() => FacilitatorName);
                }
            }
        }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    RaisePropertyChanged(() => Address);
                }
            }
        }
        /// <summary>
        /// 电话
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    RaisePropertyChanged(() => Phone);
                }
            }
        }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged(() => Email);
                }
            }
        }
        /// <summary>
        /// 在线客户标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }
        /// <summary>
        /// 窗口高度
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }
        /// <summary>
        /// 窗口宽度
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }
        /// <summary>
        /// 类型标题
        /// </summary>
        public string TypeTile
        {
            get { return _typeTile; }
            set
            {
                if (_typeTile != value)
                {
                    _typeTile = value;
                    RaisePropertyChanged(() => TypeTile);
                }
            }
        }
        #endregion
        #region 命令定义

        /// <summary>
        /// 加载本地应用信息命令
        /// </summary>
        public ICommand LoadLocalAppInfoCommand { get; set; }
        /// <summary>
        /// 显示应用简介信息命令
        /// </summary>
        public ICommand ShowAppSummaryCommand { get; set; }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand CloseWindowCommand { get; set; }
        /// <summary>
        /// 返回上一级
        /// </summary>
        public ICommand GoBackCommand { get; set; }
        /// <summary>
        /// 最小化窗口
        /// </summary>
        public ICommand MinWindowCommand { get; set; }
        /// <summary>
        /// 最大化窗口
        /// </summary>
        public ICommand MaxWindowCommand { get; set; }

        #endregion
        #region 方法定义

        /// <summary>
        /// 重新加载本地应用列表
        /// </summary>
        /// <param name="obj"></param>
        private void LoadLocalAppInfo(object obj)
        {
            // When offline, only the title is set from the flag and the fault panel is shown;
            // login state and the app list are not checked.
            if ( !NetWorkHelper.IsConnectedInternet())
            {
                if (_funType == "1")
                    Title = "在线客服";
                else
                    Title = "联系方式";
                  //当没有连接网络时显式断开连接的面板
                  ShowNetFaultPanel();
            }
            else
            {
                //是否已经登录，未登录时直接显式连接信息
                if (UserAndSoftInfo.loginReturnInfo == null)
                {
                    // A user who is not logged in goes straight to the default provider: the
                    // online-service provider when the flag is "1", the contact provider
                    // otherwise.
                    if (_funType == "1")
                        OpenOnlineServiceOnUnLogin();
                    else
                        OpenContactWayOnUnLogin();
                }
                else
                {
                    //当已经登录时，就可以获取登录信息了，显示列表
                    List<AppInfoModel> applist = AppBLLNew.GetMyAppListFromDB();

                    // For a logged-in user in online-service mode, an app id from the constructor
                    // takes precedence over the list. Without one, an empty local list falls back
                    // to the default provider and a non-empty list shows the selection panel.
                    if (_funType == "1")
                    {
                        if (string.IsNullOrEmpty(_appid))
                        {
                            // The count includes disabled apps. If the database holds two apps and
                            // both have isEnable other than "1", this branch still shows the list
                            // panel, and ShowAppListPanel's filter leaves it empty.
                            if (applist.Count <= 0)
                            {
                                OpenOnlineServiceOnUnLogin();
                            }
                            else
                            {
                                Title = "在线客服";
                                TypeTile = "请选择需要咨询的客服应用";
                                ShowAppListPanel();
                            }
                            
                        }
                        else
                        {
                            // The app id affects only the title. The provider request in
                            // OpenOnlineServiceOnAppID is the same for every app.
                            OpenOnlineServiceOnAppID(_appid);
                        }
                        
                    }
                    else
                    {
                        // Contact mode ignores _appid and decides only on whether the local app
                        // list is empty.
                        if (applist.Count <= 0)
                        {
                            OpenContactWayOnUnLogin();
                        }
                        else
                        {
                            Title = "联系方式";
                            TypeTile = "请选择需要联系服务商的应用";
                            ShowAppListPanel();
                        }
                            
                    }
                }
            }
        }

        /// <summary>
        /// 当未登录用户查看联系方式调用方法
        /// </summary>
        private void OpenContactWayOnUnLogin()
        {
            string url = string.Empty;
            // Requests the provider of type "0"; on a null result, url carries the reason, with
            // "neterror" meaning the request failed on the network.
            FacilitatorModel fmodel = AppBLL.GetAppFacilitator("0", out url);
            if (fmodel != null)
            {
                Title = "服务商信息详情";
                ShowFacilitatorPanel(fmodel);
                // The back button is hidden in both outcomes, so this path opens a single screen
                // with no list behind it.
                GoBackVisible = Visibility.Collapsed;
            }
            else
            {
                Title = "联系方式";
                // Only the exact string "neterror" selects the fault panel; any other value,
                // including an empty string, shows the "service not set up" panel.
                if (url == "neterror")
                {
                    ShowNetFaultPanel();
                }
                else
                {
                    ShowServiceUnEstablishPanel();
                }
                GoBackVisible = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 当未登录用户在线客户调用方法
        /// </summary>
        private void OpenOnlineServiceOnUnLogin()
        {
            // Any exception from the provider request or the URL check is logged, and the fault
            // panel is shown instead.
            try
            {
                string url = string.Empty;
                //默认获取电子发票服务商的在线客户
                FacilitatorModel fmodel = AppBLL.GetAppFacilitator("1", out url);
                // A non-null provider whose service URL is empty or fails ValidationRegex.IsWebUrl
                // is logged and shown as a network fault, not as an unconfigured service.
                if (fmodel != null)
                {
                    if (!String.IsNullOrEmpty(fmodel.serviceUrl))
                    {
                        if(ValidationRegex.IsWebUrl(fmodel.serviceUrl))
                            ShowOnlineServicePanel(fmodel.serviceUrl, "e企简税", fmodel.windowWidth, fmodel.windowHeigth);
                        else
                        {
                            LogHelper.WriteLog(this.GetType() + ".OpenOnlineServiceOnUnLogin方法中：服务商网络地址格式不合法，后台服务提供的网络地址为：" + fmodel.serviceUrl);
                            ShowNetFaultPanel();
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + ".OpenOnlineServiceOnUnLogin方法中：服务商网络地址为空");
                        ShowNetFaultPanel();
                    }

                }
                else
                {
                    // Only this null-provider branch hides the back button; the success and
                    // invalid-URL branches leave GoBackVisible unchanged.
                    Title = "在线客服";
                    if (url == "neterror")
                    {
                        ShowNetFaultPanel();
                    }
                    else
                    {
                        ShowServiceUnEstablishPanel();
                    }
                    GoBackVisible = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + ".OpenOnlineServiceOnUnLogin", ex);
                Title = "在线客服";
                ShowNetFaultPanel();
            }

         }

        /// <summary>
        /// 按指定应用打开在线客服
        /// </summary>
        private void OpenOnlineServiceOnAppID(string appid)
        {
            // Fetches the same type "1" provider as the unlogged path; the given app id is used
            // only to look up the display name for the title.
            try
            {
                string url = string.Empty;
                //默认获取电子发票服务商的在线客户
                FacilitatorModel fmodel = AppBLL.GetAppFacilitator("1", out url);
                if (fmodel != null)
                {
                    // A missing app gives an empty name, so the title later becomes the format
                    // string with a leading space and no app name.
                    AppInfoModel appModel = AppBLLNew.GetAppInfoFromDB(appid);
                    // Resizes only when both dimensions are above 10. ShowOnlineServicePanel
                    // repeats the same check with the same values, so subscribers can receive
                    // ChangeWinSize twice with one size.
                    if (fmodel.windowHeigth>10 && fmodel.windowWidth>10 &&ChangeWinSize != null)
                    {
                        ChangeWinSize(fmodel.windowWidth, fmodel.windowHeigth);

                    }
                    if (!String.IsNullOrEmpty(fmodel.serviceUrl))
                    {
                        if (ValidationRegex.IsWebUrl(fmodel.serviceUrl))
                            ShowOnlineServicePanel(fmodel.serviceUrl,appModel==null?"":appModel.ShowName,  fmodel.windowWidth, fmodel.windowHeigth);
                        else
                        {
                            LogHelper.WriteLog(this.GetType() + ".OpenOnlineServiceOnUnLogin方法中：服务商网络地址格式不合法，后台服务提供的网络地址为：" + fmodel.serviceUrl);
                            ShowNetFaultPanel();
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + ".OpenOnlineServiceOnUnLogin方法中：服务商网络地址为空");
                        ShowNetFaultPanel();
                    }

                }
                else
                {
                    // Unlike OpenOnlineServiceOnUnLogin, this null branch leaves GoBackVisible as
                    // it was.
                    Title = "在线客服";
                    if (url == "neterror")
                    {
                        ShowNetFaultPanel();
                    }
                    else
                    {
                        ShowServiceUnEstablishPanel();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + ".OpenOnlineServiceOnUnLogin", ex);
                Title = "在线客服";
                ShowNetFaultPanel();
            }

        }
        /// <summary>
        /// 在本地应用列表中点击某个基础应用或微服务应用，打开它们的内容或简介
        /// </summary>
        /// <param name="obj"></param>
        private void ShowAppSummary(object obj)
        {
            //在打开应用之前先确认是否有网络连接
            if (!NetWorkHelper.IsConnectedInternet())
            {
                //当没有连接网络时显式断开连接的面板
                ShowNetFaultPanel();
            }
            else
            {
                // The command parameter is expected to be an app id string; anything that is not a
                // string becomes null and falls through to the error message below.
                string url = obj as string;
                if (!string.IsNullOrEmpty(url))
                {
                    // Online mode checks the provider and URL the same way as
                    // OpenOnlineServiceOnAppID, but never raises ChangeWinSize itself; only
                    // ShowOnlineServicePanel resizes.
                    if (_funType == "1")
                    {
                        try
                        {
                            string errorMsg = string.Empty;
                            //默认获取电子发票服务商的在线客户
                            FacilitatorModel fmodel = AppBLL.GetAppFacilitator("1", out errorMsg);
                            if (fmodel != null)
                            {
                                if (!String.IsNullOrEmpty(fmodel.serviceUrl))
                                {
                                    if (ValidationRegex.IsWebUrl(fmodel.serviceUrl))
                                    {
                                        // The clicked item's id is used only to look up the app's
                                        // display name for the window title.
                                        AppInfoModel appModel = AppBLLNew.GetAppInfoFromDB(url);
                                        ShowOnlineServicePanel(fmodel.serviceUrl, appModel==null?"":appModel.ShowName,  fmodel.windowWidth, fmodel.windowHeigth);
                                    }
                                    else
                                    {
                                        LogHelper.WriteLog(this.GetType() + ".ShowAppSummary方法中：服务商网络地址格式不合法，后台服务提供的网络地址为：" + fmodel.serviceUrl);
                                        ShowNetFaultPanel();
                                    }
                                }
                                else
                                {
                                    LogHelper.WriteLog(this.GetType() + ".ShowAppSummary方法中：服务商网络地址为空");
                                    ShowNetFaultPanel();
                                }

                            }
                            else
                            {
                                // The provider failed to load: "neterror" shows the fault panel,
                                // and any other message shows the unconfigured panel.
                                if (errorMsg == "neterror")
                                {
                                    ShowNetFaultPanel();
                                }
                                else
                                {
                                    ShowServiceUnEstablishPanel();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.ErrorLog(this.GetType() + ".ShowAppSummary", ex);
                            ShowNetFaultPanel();
                        }

                    }
                    else
                    {
                        try
                        {
                            string errorMsg = string.Empty;
                            // Contact mode requests the same type "0" provider whichever app was
                            // clicked, so every list item shows the same details.
                            FacilitatorModel fmodel = AppBLL.GetAppFacilitator("0",out errorMsg);
                            if (fmodel != null)
                            {
                                Title = "服务商信息详情";
                                ShowFacilitatorPanel(fmodel);
                            }
                            else
                            {
                                Title = "联系方式";
                                if (errorMsg == "neterror")
                                {
                                    ShowNetFaultPanel();
                                }
                                else
                                {
                                    ShowServiceUnEstablishPanel();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.ErrorLog(this.GetType() + ".ShowAppSummary", ex);
                            // In contact mode an exception shows a message box and leaves the
                            // current panel as it is, unlike the online branch, which switches to
                            // the fault panel.
                            MessageBoxHelper.Show("显示服务商信息失败！", "提示", MessageBoxButton.OK, 347, 187);
                        }
                    }

                }
                else
                {
                    // An empty string and a non-string parameter both end here, and the message
                    // depends only on the mode flag.
                    LogHelper.WriteLog("打开应用时传入的命令参数为空或转换为string时失败！");
                    if (_funType == "1")
                    {
                        MessageBoxHelper.Show("打开在线客服失败！", "提示", MessageBoxButton.OK, 347, 187);
                    }
                    else
                    {
                        MessageBoxHelper.Show("显示服务商信息失败！", "提示", MessageBoxButton.OK, 347, 187);
                    }
                }

            }
        }
        /// <summary>
        /// 收起所有的面板
        /// </summary>
        private void CollapsedAllPanel()
        {
            // Collapses the five content panels but leaves GoBackVisible untouched, so each caller
            // sets the back button separately.
            AppSummaryPanelVisible = Visibility.Collapsed;
            AppListPanelVisible = Visibility.Collapsed;
            ServiceUnEstablishPanelVisible = Visibility.Collapsed;
            OnlineServicePanelVisible = Visibility.Collapsed;
            NetFaultPanelVisible = Visibility.Collapsed;
        }
        /// <summary>
        /// 显示联系服务商的面板，收起其它所有面板
        /// </summary>
        private void ShowFacilitatorPanel(FacilitatorModel fmodel)
        {
            // Fields that are null in the model clear the bound text.
            CollapsedAllPanel();
            // Provider details are shown on the summary panel. Callers pass only a non-null model;
            // a null one would throw when its fields are read.
            AppSummaryPanelVisible = Visibility.Visible;
            this.Address = fmodel.address;
            this.FacilitatorName = fmodel.facilitatorName;
            this.Phone = fmodel.phone;
            this.Email = fmodel.email;
            this.Contact = fmodel.contact;
        }
        /// <summary>
        ///显示应用列表面板，收起其它所有面板
        /// </summary>
        private void ShowAppListPanel()
        {
            CollapsedAllPanel();
            AppListPanelVisible = Visibility.Visible;

            // Reloads from the database on every call and keeps only apps whose isEnable is
            // exactly "1"; items with any other value, including null, are dropped.
            AppList = AppBLLNew.GetMyAppListFromDB().Where(item => item.isEnable == "1").ToList();
        }
        /// <summary>
        ///显示未设置服务商的信息面板，收起其它所有面板（包含联系不服务商和在线客服两种情况，根据向导步骤期间选择）
        /// </summary>
        private void ShowServiceUnEstablishPanel()
        {
            CollapsedAllPanel();
            ServiceUnEstablishPanelVisible = Visibility.Visible;
        }
        /// <summary>
        ///显示在线客户面板，收起其它所有面板
        /// </summary>
        private void ShowOnlineServicePanel(string serviceUrl, string appname,double winWidth,double winHeight)
        {
            

            // For example, an app named "Invoice" gives "Invoice 在线客服", and an empty name leaves
            // just a leading space before the text.
            Title = string.Format("{0} 在线客服", appname);

            // A size of 10 or less in either dimension, such as 0 for a missing value, keeps the
            // current window size. A size of 800 by 600 raises ChangeWinSize(800, 600).
            if (winWidth>10 && winHeight>10 && ChangeWinSize != null)
            {
                ChangeWinSize(winWidth, winHeight);

            }
          
            CollapsedAllPanel();
            OnlineServicePanelVisible = Visibility.Visible;
            // In online mode the close button is hidden from Monday to Friday between 08:00 and
            // 16:59 local time, and shown and enabled at weekends or outside those hours. For
            // example, Wednesday 09:30 has hour 9, which is neither below 8 nor 17 or above, so
            // the button stays hidden; Wednesday 17:05 shows it.
            if (_funType == "1")
            {
                _win.sysClose.Visibility = Visibility.Collapsed;
                DateTime currentWeek = DateTime.Now;  //当前日期
                if (currentWeek.DayOfWeek == DayOfWeek.Saturday || currentWeek.DayOfWeek == DayOfWeek.Sunday)
                {
                    _win.sysClose.IsEnabled = true;
                    _win.sysClose.Visibility = Visibility.Visible;
                }
                else
                {
                    if (currentWeek.Hour < 8 || currentWeek.Hour >= 17)
                    {
                        _win.sysClose.IsEnabled = true;
                        _win.sysClose.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                _win.sysClose.Visibility = Visibility.Visible;
            }

            // Navigation comes last, after the panels are switched; webbrowser_Navigating can
            // still cancel it and switch to the fault panel if the connection has dropped.
            _wbOnlineService.Navigate(serviceUrl);
        }
        /// <summary>
        ///显示网络连接失败面板，收起其它所有面板
        /// </summary>
        private void ShowNetFaultPanel()
        {
            CollapsedAllPanel();
            NetFaultPanelVisible = Visibility.Visible;
            // Subscribers run synchronously after the panel is made visible; the null check skips
            // the call when no handler is attached.
            if (NetFaultPanel != null)
            {
                NetFaultPanel();
            }
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="obj"></param>
        private void CloseWindow(object obj)
        {
            // The view must pass its Window as the command parameter; any other value logs and
            // asks the user to try again instead of throwing.
            Window win = obj as Window;
            if (win != null)
            {
                win.Close();
            }
            else
            {
                LogHelper.WriteLog("关闭窗口传入的参数类型不为Windows类型");
                MessageBoxHelper.Show("请重新关闭窗口！", "提示", MessageBoxButton.OK, 347, 187);
            }
        }
        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="obj"></param>
        private void MinWindow(object obj)
        {
            // As with CloseWindow, a non-Window parameter only logs and shows a message.
            Window win = obj as Window;
            if (win != null)
            {
                win.WindowState = WindowState.Minimized;
            }
            else
            {
                LogHelper.WriteLog("关闭窗口传入的参数类型不为Windows类型");
                MessageBoxHelper.Show("请重新关闭窗口！", "提示", MessageBoxButton.OK, 347, 187);
            }
        }

        /// <summary>
        /// 最大化窗口
        /// </summary>
        /// <param name="obj"></param>
        private void MaxWindow(object obj)
        {
            Window win = obj as Window;
            if (win != null)
            {
                // Toggles between Normal and Maximized; a Minimized window matches neither case
                // and is left unchanged.
                switch (win.WindowState)
                {
                    case WindowState.Normal:
                        {
                            win.WindowState = System.Windows.WindowState.Maximized;
                            break;
                        }
                    case WindowState.Maximized:
                        {
                            win.WindowState = System.Windows.WindowState.Normal;
                            break;
                        }
                }
            }
            else
            {
                LogHelper.WriteLog("关闭窗口传入的参数类型不为Windows类型");
                MessageBoxHelper.Show("请重新关闭窗口！", "提示", MessageBoxButton.OK, 347, 187);
            }
        }

        /// <summary>
        /// 返回应用列表
        /// </summary>
        /// <param name="obj"></param>
        private void GoBack(object obj)
        {
            // Shows the list panel again without reloading it, so AppList keeps whatever
            // ShowAppListPanel loaded last, or stays null if it never ran.
            CollapsedAllPanel();
            AppListPanelVisible = Visibility.Visible;
            // Only "0" gives the contact title here; every other flag value gets the
            // online-service title.
            if (_funType == "0")
            {
                Title = "联系方式";
            }
            else
            {
                Title = "在线客服";
            }
        }
        /// <remarks>
        /// navigating是iebrowser的一个事件，可以对url进行拦截。
        /// </remarks>
        void webbrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //与网络断开后访问网络页面时无页面，通过拦截以后转到自己的网络错误页面
            if (!NetWorkHelper.IsConnectedInternet())
            {
                // Cancelling keeps the browser from loading a blank page. The fault panel is
                // switched on directly, so the NetFaultPanel event is not raised on this path.
                e.Cancel = true;
                CollapsedAllPanel();
                NetFaultPanelVisible = Visibility.Visible;
            }

            // Runs on every navigation, including cancelled ones, so silent mode is applied again
            // before each page loads.
            SetWebBrowserSilent(sender as System.Windows.Controls.WebBrowser, true);
        }

        private void SetWebBrowserSilent(System.Windows.Controls.WebBrowser webBrowser, bool silent)
        {
            // Reads the non-public field that holds the WPF WebBrowser's underlying ActiveX
            // browser object, then sets its Silent property, which stops the browser from showing
            // its own dialog boxes. Either null check returns early and changes nothing, for
            // example before the native control exists.
            System.Reflection.FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });
        }

        bool ExtendFrameControl_oncontextmenu()
        {
            return false;
        }
        #endregion
        /// <summary>
        /// 判断命令是否可以执行
        /// </summary>
        /// <param name="param">命令参数</param>
        /// <returns>是否可以执行命令</returns>
        private bool CanExecute(object param)
        {
            return true;
        }
    }




}
