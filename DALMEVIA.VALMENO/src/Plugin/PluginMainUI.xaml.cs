/*
 * Drives a desktop home page with a rotating ad banner, a row of the user's enabled apps and
 * in-place app updates, and registers itself as the IMainPage service so other parts of the
 * program can reach it. On load, LoadAD builds one image grid per ad into adgrid and
 * adbll.homePageAdList, indicator ellipses are laid out below them, and a DispatcherTimer advances
 * adbll.curPageIndex. The timer, arrow-button and indicator handlers all read and write that
 * shared index, and each change is followed by CurPageNumber to recolor the indicators. App
 * buttons carry their AppInfoModel in Tag. Clicking one opens the app; if opening reports a
 * pending update, Update runs StartNewUpdateTask on a thread-pool thread, and its callback
 * branches to UpdateSuccess or UpdateFail, which marshal back through Dispatcher.Invoke to reset
 * the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;

using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using System.Windows.Threading;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.BLL;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 桌面容器
    /// </summary>
    public partial class PluginMainUI : UserControl,IMainPage
    {
        #region 变量定义
        /// <summary>
        /// Holds the banner state shared by every paging handler: the slide grids in
        /// homePageAdList, the current index curPageIndex and the auto-rotate delay intervalTime.
        /// </summary>
        AdBLL adbll = new AdBLL();
        /// <summary>
        /// The ad records most recently chosen by LoadAD, either the user's own ads or, when the
        /// user has none, the ones stored under the empty user id.
        /// </summary>
        List<ADInfo> ADInfoList = new List<ADInfo>();
        /// <summary>
        /// 左翻按钮
        /// </summary>
        Button btnLeft = new Button();
        /// <summary>
        /// 右翻按钮
        /// </summary>
        Button btnRight = new Button();
       
        //定时器
        DispatcherTimer tmr = new DispatcherTimer();
        //计时器2，用来处理桌面加载图片时出现白色背景
        DispatcherTimer tmr2 = new DispatcherTimer();

        /// <summary>
        /// Indicator ellipses in slide order; each one's Tag holds its slide index as a string,
        /// which CurPageNumber and bl_MouseEnter rely on.
        /// </summary>
        List<Ellipse> pageList = new List<Ellipse>();
        #endregion

        #region 构造函数
        public PluginMainUI()
        {
            InitializeComponent();
            //给widget框架中，提供通过托管读取本桌面插件内容的回调接口
            ServiceManager.Instance.RemoveService(typeof(IMainPage));
            // Any earlier IMainPage registration is removed first, so after construction the
            // service manager resolves IMainPage to this newest instance.
            ServiceManager.Instance.AddService(typeof(IMainPage), this);
            // Hooks the loading overlay before the app list is built, so an app start triggered
            // from the list already shows and hides gridLoading.
            RegReadStartParamEvent();
            //更新我的应用
            UpdateMyAppList();
        }

        
        #endregion


        #region Load 载入事件
        /// <summary>
        /// 广告页面导航时，根据参数处理跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adweb_Navigating(object sender, NavigatingCancelEventArgs e)
        {                        
            // Silent mode is reapplied on every navigation because the underlying browser object
            // may not exist until the first navigation begins.
            SetWebBrowserSilent(sender as WebBrowser,true);
            Uri uriAd = e.Uri;
            string queryAd = uriAd.Query;
            // The query key bajw selects the action and param carries its argument. Value 1 opens
            // param in the default browser, 2 opens the app whose id is param, and 3 only blocks
            // the navigation. Any other value, or a missing key, lets the page load normally.
            string needReturnAd = System.Web.HttpUtility.ParseQueryString(queryAd).Get("bajw");
            string urlAd = System.Web.HttpUtility.ParseQueryString(queryAd).Get("param");
            if (needReturnAd == "1")
            {
                // Only absolute http or https addresses are handed to Process.Start; anything else
                // is dropped, but the navigation is still cancelled below.
                if (IsWebUrl(urlAd))
                {
                    System.Diagnostics.Process.Start(urlAd);
                }
                // Cancelling keeps the banner on its current page instead of loading the target
                // inside the embedded browser.
                e.Cancel = true;
            }
            else if (needReturnAd == "2")
            {
                if (!String.IsNullOrEmpty(urlAd))
                {
                    AppOpenClose.OpenAppFullNew(urlAd);
                }
                e.Cancel = true;
            }
            else if (needReturnAd == "3")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 判断是否为http/https网址
        /// </summary>
        /// <param name="url">网址</param>
        /// <returns></returns>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // Returns true only for a non-empty absolute URI with an http or https scheme; a
            // relative path or an ftp address yields false.
            return !String.IsNullOrEmpty(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 设置浏览器静默(不弹错误窗口)
        /// 需要引用System.Reflection
        /// </summary>
        /// <param name="webBrowser">要设置的WebBrowser控件浏览器</param>
        /// <param name="silent">是否静默</param>
        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // The WPF WebBrowser keeps its ActiveX IWebBrowser2 object in the private field
            // _axIWebBrowser2; setting its Silent property through late binding suppresses script
            // error dialogs.
            System.Reflection.FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (fi != null)
            {
                object browser = fi.GetValue(webBrowser);

                // Before the control has created its ActiveX object the field is null, and in that
                // case the call does nothing.
                if (browser != null)
                    browser.GetType().InvokeMember("Silent",
                        System.Reflection.BindingFlags.SetProperty, null, browser, new object[] { silent });
            }
        }

       
        /// <summary>
        /// 浏览器导航完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wb_Navigated(object sender, NavigationEventArgs e)
        {
        }
        #endregion

        #region 事件
        /// <summary>
        /// 更多应用 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblmoreapp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Without a connection the market tab is not opened; the user only sees the
            // disconnected tip.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                NetWorkHelper.ShowNetDisConnectedTip();
                return;
            }

            try
            {
                System.Windows.Window window = System.Windows.Application.Current.MainWindow;
                // The main window's type is resolved at run time and SetSelectedTab is called by
                // reflection. If that method is missing, methodInfo is null and the resulting
                // exception is logged by the general catch below.
                System.Reflection.MethodInfo methodInfo = window.GetType().GetMethod("SetSelectedTab");
                methodInfo.Invoke(window, new object[] { ConstHelper.AppMarket_STRING });

            }
            catch (System.Net.WebException we)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".lblmoreapp_MouseUp()", we);
                // Only a WebException shows a message to the user; every other failure is logged
                // silently.
                MessageBoxHelper.Show("网络错误。", "提示", MessageBoxButton.OK, 347, 187);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".lblmoreapp_MouseUp()", ex);
            }
        }

        #endregion

        #region 界面初始化
        /// <summary>
        /// Order matters: slides must exist before ShowPageAd(0) can show the first one, and the
        /// indicators must exist before CurPageNumber can color them.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {              
          
            //加载广告
            LoadAD();
            //显示首项广告
            adbll.ShowPageAd(0);
            //加载广告切换小球提示
            LoadPageNumber();
            //切换小球变色
            CurPageNumber();
           
            // Auto-rotation is set up only when more than one slide exists; with one slide or
            // none, no tick handler is attached.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs args)
            {
                //后台任务
                if (adbll.homePageAdList.Count > 1)
                {
                    //广告自动轮播
                    tmr.Interval = new TimeSpan(0, 0, 4);

                    // The first tick comes after 4 seconds; tmr_Elapsed then switches the interval
                    // to adbll.intervalTime for every later tick.
                    tmr.Tick += new EventHandler(tmr_Elapsed);
                    tmr.Start();
                }
            };
            worker.RunWorkerAsync();

        }

        #endregion

        #region 事件定义
        private void adweb_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        /// <summary>
        /// 广告定时器，自动轮播
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tmr_Elapsed(object sender, EventArgs e)
        {
            // The timer is stopped while the index and interval change, and restarted in the
            // finally block so that rotation resumes even if ShowPageAd throws.
            tmr.Stop();
            if (adbll.homePageAdList.Count == 1)
            {
                adbll.curPageIndex = 0;
            }
            // Wraps around. With 3 slides, index 2 goes back to 0 and index 0 moves to 1. With one
            // slide, the index is forced to 0 above and stays 0 here.
            if (adbll.curPageIndex == adbll.homePageAdList.Count - 1)
            {
                adbll.curPageIndex = 0;
            }
            else
            {
                adbll.curPageIndex += 1;
            }
            CurPageNumber();
            // Setting the interval takes effect when the timer is started again in the finally
            // block.
            tmr.Interval = new TimeSpan(0, 0, adbll.intervalTime);
            try
            {
                //切换广告             
                adbll.ShowPageAd(adbll.curPageIndex);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                tmr.Start();
            }
        }

        /// <summary>
        /// 右翻按钮鼠标左开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rightimg_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 左翻按钮鼠标左开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void leftimg_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 右翻按钮鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rightimg_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 左翻按钮鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void leftimg_MouseEnter(object sender, MouseEventArgs e)
        {
        }    
        

        /// <summary>
        /// 向右翻页 按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnRight_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the timer, the right arrow stops at the last slide. With 3 slides at index 2,
            // the index stays 2 and the same slide is shown again.
            if (adbll.curPageIndex == adbll.homePageAdList.Count - 1)
            {
                adbll.curPageIndex = adbll.homePageAdList.Count - 1;
            }
            else
            {
                adbll.curPageIndex += 1;
            }
            adbll.ShowPageAd(adbll.curPageIndex);
            CurPageNumber();
        }

        /// <summary>
        /// 向左翻页 按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnLeft_Click(object sender, RoutedEventArgs e)
        {

            // The left arrow stops at the first slide rather than wrapping to the last.
            if (adbll.curPageIndex == 0)
            {
                adbll.curPageIndex = 0;
            }
            else
            {
                adbll.curPageIndex -= 1;
            }
            adbll.ShowPageAd(adbll.curPageIndex);
            CurPageNumber();
        }
        #endregion

        #region 加载广告页面
        /// <summary>
        /// 加载广告页面
        /// </summary>
        public void LoadAD()
        {
            string userId = "";
            String adStauts = "";
            // The user id comes from the current login if there is one, otherwise from the last
            // saved user configuration; it ends up as an empty string when neither has a value.
            if (UserAndSoftInfo.loginReturnInfo != null)
            { userId = UserAndSoftInfo.loginReturnInfo.USER_ID; }
            else
            {
                //自登录
                userId = GlobalManager.instance.GetLastUserInfoConfig(GlobalManager.ConfigKey.UserID_STRING);
                if (string.IsNullOrEmpty(userId))
                {
                    userId = "";
                }
            }

            //有用户时先从服务器取用户广告存入本地；取不到时沿用本地已有的广告（程序不带全局广告，只用本地库里已有的）
            if (!string.IsNullOrEmpty(userId))
            {
                try
                {
                    // The organisation id is sent only when a login exists; for a user known only
                    // from the saved configuration, an empty string is sent.
                    List<ADInfo> serverAds = adbll.GetAd(UserAndSoftInfo.loginReturnInfo == null ? "" : UserAndSoftInfo.loginReturnInfo.ORGID, userId);
                    if (serverAds != null)
                    {
                        // Server ads are stored locally, so the read from the local store below
                        // picks them up. A failed fetch is only logged, and ads stored earlier are
                        // still used.
                        adbll.AddAdInfo(userId, serverAds);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog(this.GetType().ToString() + ".LoadAD()", ex);
                }
            }

            //先看用户广告是存在
            ADInfoList = adbll.GetLocalAd(userId);
            // adStauts records where the images live: "0" means each IMGURL is an absolute URI,
            // while "-1" means IMGURL is a file name under AppDatas/GlobalAd in the program
            // folder.
            if (ADInfoList.Count == 0)
            {
                //再看全局的广告是否存在
                adStauts = "-1";
                ADInfoList = adbll.GetLocalAd("");
            }
            else
            {
                adStauts = "0";
                // An empty user id reads the same store key as the fallback, so those ads are
                // treated as file names too.
                if (userId == "")
                {
                    adStauts = "-1";
                }
            }

            // When no ads are found at all, the existing slides and adgrid children are left
            // unchanged.
            if (ADInfoList != null && ADInfoList.Count > 0)
            {
                adbll.homePageAdList.Clear();
                // Clearing adgrid also removes anything else added to it earlier, such as
                // indicator ellipses or arrow buttons, so those have to be added again after this
                // call.
                this.adgrid.Children.Clear();
                //广告加载
                foreach (ADInfo ad in ADInfoList)
                {
                    Grid gr = new Grid();
                    gr.Background = new SolidColorBrush(Colors.White);

                    Image img = new Image();
                    img.Cursor = Cursors.Hand;
                    // The jump type goes in Tag and the jump argument in DataContext;
                    // img_MouseLeftButtonDown reads both back when the image is clicked.
                    img.Tag = ad.JUMPTYPE;
                    img.DataContext = ad.JUMPPARAM;
                    if (adStauts.Equals("0"))
                    {                       
                        img.Source = new BitmapImage(new Uri(ad.IMGURL, UriKind.Absolute));
                    }
                    else
                    {
                        String filedir = AppDomain.CurrentDomain.BaseDirectory + "AppDatas//GlobalAd//" + ad.IMGURL;
                        // The path is built by plain string concatenation, with the doubled slash
                        // kept as written, and it is resolved as relative or absolute.
                        img.Source = new BitmapImage(new Uri(filedir, UriKind.RelativeOrAbsolute));
                    }
                    img.Stretch = Stretch.UniformToFill;
                    img.MouseLeftButtonDown += new MouseButtonEventHandler(img_MouseLeftButtonDown);
                    img.HorizontalAlignment = HorizontalAlignment.Center;
                    img.VerticalAlignment = VerticalAlignment.Center;

                    //添加事件
                    gr.MouseEnter += new MouseEventHandler(pageGrid_MouseEnter);
                    // Hovering any slide pauses rotation, and leaving it resumes rotation; see
                    // pageGrid_MouseEnter and pageGrid_MouseLeave.
                    gr.MouseLeave += new MouseEventHandler(pageGrid_MouseLeave);

                    //图片添加到GRID
                    gr.Children.Add(img);
                    //GRID添加到 上层GRID
                    this.adgrid.Children.Add(gr);
                    //添加到 列表
                    adbll.homePageAdList.Add(gr);
                }
            }
        }
        //打开广告的URL
        void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
             // A click while logged out calls SwitchUser(false) on the main window by reflection
             // and ignores the ad's target.
             if (UserAndSoftInfo.loginReturnInfo==null || UserAndSoftInfo.userName == null)//如果没有登录，先显示登录页面
                    {                       
                        System.Windows.Window window = System.Windows.Application.Current.MainWindow;
                        System.Reflection.MethodInfo methodInfo = window.GetType().GetMethod("SwitchUser");
                        methodInfo.Invoke(window, new object[] { false });
                        return;
                    }
             // Jump type "1" opens the parameter in the default browser if it is an http or https
             // address, and "2" opens the app with that id; any other type does nothing.
             if (img.Tag.ToString() == "1")
             {
                 if (IsWebUrl(img.DataContext.ToString()))
                 {
                     System.Diagnostics.Process.Start(img.DataContext.ToString());
                 }
             }
             else if (img.Tag.ToString() == "2")//如果是应用，则打开应用
             {
                 if (!String.IsNullOrEmpty(img.DataContext.ToString()))
                 {
                     AppOpenClose.OpenAppFullNew(img.DataContext.ToString());
                 }
             }

        }

        /// <summary>
        /// 鼠标离开页面时，使自动翻页继续滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pageGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restarts auto-rotation and hides the arrows. The same handler is attached to the
            // arrow buttons, so leaving a button also resumes rotation.
            tmr.Start();
            btnLeft.Visibility = Visibility.Hidden;
            btnRight.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// 鼠标在DataTemplate移动，使自动翻页停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pageGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Pauses rotation while the pointer is over a slide or an arrow button, so moving from
            // a slide onto an arrow keeps it paused.
            tmr.Stop();
            btnLeft.Visibility = Visibility.Visible;
            btnRight.Visibility = Visibility.Visible;
        }
        #endregion
        
        #region 加载 左右 按钮
        /// <summary>
        /// 切换显示的广告
        /// </summary>
        /// <param name="index">广告编号</param>
        public void SwitchImage(int index)
        {
        }

        /// <summary>
        /// 如果广告少于1条，则不加载 左右按钮
        /// </summary>
        private void LoadAboutPage()
        {
            btnLeft.Content = "";
            btnRight.Content = "";
            btnLeft.Style = (Style)this.FindResource("btnLeftStyle");
            // Both buttons get the same style resource; their sides differ only through the
            // alignment set next.
            btnRight.Style = (Style)this.FindResource("btnLeftStyle");
            btnLeft.HorizontalAlignment = HorizontalAlignment.Left;
            btnRight.HorizontalAlignment = HorizontalAlignment.Right;
           
            // Paging handlers are attached each time this runs, and the buttons are single fields,
            // so each extra call adds another Click subscription to the same buttons.
            btnLeft.Click += new RoutedEventHandler(btnLeft_Click);
            btnRight.Click += new RoutedEventHandler(btnRight_Click);
            btnLeft.Visibility = Visibility.Hidden;
            btnRight.Visibility = Visibility.Hidden;

            //添加事件
            btnLeft.MouseEnter += new MouseEventHandler(pageGrid_MouseEnter);
            btnRight.MouseEnter += new MouseEventHandler(pageGrid_MouseEnter);
            btnLeft.MouseLeave += new MouseEventHandler(pageGrid_MouseLeave);
            btnRight.MouseLeave += new MouseEventHandler(pageGrid_MouseLeave);

            // A button that already has a parent cannot be added again, so a repeated call would
            // throw here; the catch keeps that from escaping.
            try
            {
                this.adgrid.Children.Add(btnLeft);
                this.adgrid.Children.Add(btnRight);
            }
            catch (Exception ex)
            {
               
            }
        }
        #endregion

         #region 广告切换小球
        /// <summary>
        /// 加载数字
        /// </summary>
        private void LoadPageNumber()
        {
            //布局智能提示小球
            pageList.Clear();
            // Indicators start at a left margin of 0, or -126 when there are six or more slides,
            // and each next one is moved 50 further. With 6 slides the margins are -126, -76, -26,
            // 24, 74 and 124.
            int shifting = 0;
            if (adbll.homePageAdList.Count >= 6)//如果广告数不少于6，
            {
                shifting = -126;
            }
            for (int i = 0; i < adbll.homePageAdList.Count; i++)
            {
                Ellipse bl = new Ellipse();
                bl.Style = (Style)this.FindResource("bottomCircle");
                // The bottom margin of 20 keeps the indicators above the lower edge of adgrid;
                // their horizontal placement comes from the bottomCircle style together with this
                // left offset.
                bl.Margin = new Thickness(shifting, 0, 0, 20);
                bl.Visibility = Visibility.Visible;
                //添加事件
                bl.MouseEnter += new MouseEventHandler(bl_MouseEnter);
                //添加序号属性
                bl.Tag = i.ToString();
                shifting += 50;
                this.adgrid.Children.Add(bl);
                pageList.Add(bl);
            }
        }

        /// <summary>
        /// 智能提示小球，进入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void bl_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse c = (Ellipse)sender;
            // Hovering an indicator jumps straight to its slide without touching the timer, so the
            // rotation continues from that slide.
            adbll.curPageIndex = Convert.ToInt32(c.Tag.ToString());
            adbll.ShowPageAd(adbll.curPageIndex);
            CurPageNumber();
        }

        /// <summary>
        /// 设置智能切换小球
        /// </summary>
        private void CurPageNumber()
        {
            foreach (Ellipse item in pageList)
            {
                item.Visibility = Visibility.Visible;
                // Compares as strings: the indicator whose Tag equals the current index gets
                // WhiteSmoke and all others get Gray. If no Tag matches, every indicator is gray.
                if (item.Tag.ToString().Equals(adbll.curPageIndex.ToString()))
                {
                    item.Fill = new SolidColorBrush(Colors.WhiteSmoke);
                }
                else
                {
                    item.Fill = new SolidColorBrush(Colors.Gray);
                }
            }
        }
     #endregion


        #region 用户登录时，处理界面
        public void UpdateMyAppList()
        {
            // Dispatcher.Invoke runs the rebuild on the UI thread and waits for it, so the method
            // can be called from any thread; it first clears all existing app buttons.
            Dispatcher.Invoke(delegate()
             {
                 myapppanel.Children.Clear();

                 List<DALMEVIA.VALMENO.BLL.Model.AppInfoModel> homePageAppList = AppBLLNew.GetMyAppListFromDB();
                 // A null list and an empty list are handled the same way: the system app area
                 // gdapp is shown and the personal panel is hidden.
                 if (homePageAppList == null)//如果为null，只加载系统应用
                 {
                     gdapp.Visibility = Visibility.Visible;
                     myapppanel.Visibility = Visibility.Hidden;
                 }
                 else if (homePageAppList.Count == 0)//如果为空，只加载系统应用
                 {
                     gdapp.Visibility = Visibility.Visible;
                     myapppanel.Visibility = Visibility.Hidden;
                 }
                 else
                 {
                     //只加载可用的应用
                     homePageAppList = homePageAppList.Where(item => item.isEnable == "1").ToList();
                     //加载前8个
                     if (homePageAppList.Count > 8)
                         homePageAppList = homePageAppList.Take(8).ToList();
                     gdapp.Visibility = Visibility.Hidden;
                     myapppanel.Visibility = Visibility.Visible;
                     for (int i = 0; i < homePageAppList.Count; i++)
                     {
                         AppInfoModel curapp = homePageAppList.ElementAt(i);
                         MyAppButtonImage btImage = new MyAppButtonImage();
                         btImage.AppID = curapp.AppID;
                         btImage.Width = 100;
                         btImage.Height = 120;
                         btImage.Margin = new Thickness(10, 0, 0, 0);
                         btImage.SetLabel(curapp.ShowName);
                         btImage.HorizontalContentAlignment = HorizontalAlignment.Center;
                         btImage.VerticalContentAlignment = VerticalAlignment.Top;

                         // The full app record is kept in Tag; btImage_MouseLeftButtonUp and
                         // Update read it back from there.
                         btImage.Tag = curapp;
                         btImage.Cursor = Cursors.Hand;
                         if (!String.IsNullOrEmpty(curapp.ProductIconUrl))
                         {
                             btImage.GetIco().Source = AppOpenClose.GetAppLogo(curapp.AppID, curapp.ProductIconUrl);
                         }
                         else
                         {
                             LogHelper.WriteLog(curapp.AppID + "的应用logo为空，使用默认logo");
                             btImage.GetIco().Source = AppOpenClose.GetDefalutAppLogo();
                         }
                         // The handler is attached to MouseLeftButtonDown, so a press starts the
                         // open.
                         btImage.MouseLeftButtonDown += new MouseButtonEventHandler(btImage_MouseLeftButtonUp);
                         myapppanel.Children.Add(btImage);


                         //更新进度
                         DALMEVIA.VALMENO.BLL.AppTaskStateInfo taskInfo = DALMEVIA.VALMENO.BLL.AppTaskManager.Instance.GetAppTaskState(curapp.AppID);
                         // An app whose update is still running keeps its disabled state and
                         // progress bar when the list is rebuilt, using the values held by
                         // AppTaskManager.
                         if (taskInfo != null)
                         {
                             if (taskInfo.TaskState == DALMEVIA.VALMENO.BLL.AppTaskState.Updateing)
                             {
                                 btImage.IsEnabled = false;
                                 btImage.SetProgressVisible(System.Windows.Visibility.Visible);
                                 btImage.SetProgressValue(taskInfo.MaxValue, taskInfo.CurValue);
                             }
                         }

                     }
                     ///第一次肯定是用户登录的时候刷新应用列表，在这需要避免二次加载应用列表时，应用市场显示有多余的应用
                     if (homePageAppList.Count < 8)
                     {
                         MyAppButtonImage btImage = new MyAppButtonImage();
                         // The id "plus" marks this add button; the click handler checks for it
                         // and opens the app market instead of an app.
                         btImage.AppID = "plus";
                         btImage.Width = 100;
                         btImage.Height = 120;
                         btImage.Margin = new Thickness(10, 0, 0, 0);
                         btImage.SetLabel("");
                         btImage.HorizontalContentAlignment = HorizontalAlignment.Center;
                         btImage.VerticalContentAlignment = VerticalAlignment.Top;
                         btImage.GetLabel().TextAlignment = TextAlignment.Center;

                         btImage.Cursor = Cursors.Hand;
                         btImage.GetIco().Source = AppOpenClose.GetHomeAddAppLogo();
                         btImage.MouseLeftButtonDown += new MouseButtonEventHandler(btImage_MouseLeftButtonUp);
                         myapppanel.Children.Add(btImage);
                     }
                 }
             }
             );
        }

        public void RefreshNewsInfo()
        {
            // The control receives a back reference to this page before it is asked for the list
            // with an empty query.
            ucCommonProblemInfo._main = this;
            ucCommonProblemInfo.QueryCommonProblemList("");
        }

        #endregion

        #region 打开应用
        void btImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                NetWorkHelper.ShowNetDisConnectedTip();
                return;
            }
            MyAppButtonImage appbtn = sender as MyAppButtonImage;

            if (appbtn != null)
            {
                // For the add button, SwitchAppPluginParam is cleared before the market tab is
                // selected, and any failure is only logged.
                if (appbtn.AppID == "plus")//如果是添加按钮，则打开应用市场
                {
                    try
                    {
                        GlobalManager.instance.SwitchAppPluginParam = "";
                        System.Windows.Window window = System.Windows.Application.Current.MainWindow;
                        System.Reflection.MethodInfo methodInfo = window.GetType().GetMethod("SetSelectedTab");
                        methodInfo.Invoke(window, new object[] { ConstHelper.AppMarket_STRING });
                    }
                    catch (System.Net.WebException we)
                    {
                        LogHelper.ErrorLog(this.GetType().ToString() + ".btImage_MouseLeftButtonUp()", we);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.ErrorLog(this.GetType().ToString() + ".btImage_MouseLeftButtonUp()", ex);
                    }
                    return;
                }

                //如果应用已经安装
                AppInfoModel localApp = appbtn.Tag as AppInfoModel;
                if (localApp != null)
                {
                    string curAppID=localApp.AppID;
                    // AppOpenClose calls this handler when the app needs an update before it can
                    // open; the handler then starts Update for this same button.
                    AppOpenClose.NeesUpdateHandler notifyneedupdate = new AppOpenClose.NeesUpdateHandler((appid)=>{Update(appbtn);}); 
                    AppOpenClose.OpenAppFullNew(curAppID, null,notifyneedupdate);
                }
            }
        }

     
        #endregion

        #region 更新应用 与 异步更新进度回调
        public void Update(MyAppButtonImage appBtn)
        {
            AppInfoModel appInfo = appBtn.Tag as AppInfoModel;
            string appid = appInfo.AppID;
            string errmsg;
            // The update is refused, with a message, when this platform is below the app's minimum
            // required version.
            if (!AppBLL.CheckAppNeedPlatVerNew(appInfo.AppNeedPlatformMinVer,out errmsg))
            {
                MessageBoxHelper.Show(errmsg, "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            // If the app is running, the user is asked to confirm before continuing; answering no
            // leaves everything unchanged.
            if (AppOpenClose.IsAppRun(appid, appInfo.InstallPath))
            {
                if (!MessageBoxHelper.Show("应用已经打开，更新应用前，需要关闭应用。是否继续更新应用？", "提示", MessageBoxButton.YesNo, 347, 187))
                {
                    return;
                }
            }

            UserBLL.UpdateUserAction(ConstHelper.ActionKind.AppAction,
                string.Format("开始更新应用 {0}", appInfo.AppName), "发送更新应用请求");
            //更新应用
             appBtn.IsEnabled = false;
             // A maximum of 1 with a value of 0 shows an empty bar until the first progress report
             // arrives.
             appBtn.SetProgressValue(1, 0);
             appBtn.SetProgressVisible(System.Windows.Visibility.Visible);
             Func<bool> updatemethod = () => { return StartNewUpdateTask(appid, appBtn); };
             // BeginInvoke runs StartNewUpdateTask on a thread-pool thread and then calls
             // NewUpdateTaskCallBack on that thread, with appBtn passed as AsyncState.
             updatemethod.BeginInvoke(NewUpdateTaskCallBack,appBtn);
        }

        /// <summary>
        /// 这是新的更新逻辑 完全参考手机应用市场的更新逻辑，下载，覆盖，修改信息，全部完成后才覆盖本地应用信息
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appBtn"></param>
        /// <returns></returns>
        private bool StartNewUpdateTask(string appid, MyAppButtonImage appBtn)
        {
            UpdateLog.WriteLog(appid, "开始完整的应用更新下载...");
            // The installed record supplies InstallPath, and the cached update info supplies the
            // new version, the download address and the checksum.
            AppInfoModel curApp = AppBLLNew.GetAppInfoFromDB(appid);
            //从缓存（内存）获取应用更新信息
             AppUpdateInfoModel appinfo = AppBLLNew.GetAppUpdateInfo_Memory(appid);
            // With no cached update info, the method returns true and the success path runs
            // without downloading anything.
            if (appinfo != null)
            {
                // Marking the task as Updateing lets UpdateMyAppList restore the disabled state
                // and progress bar if the list is rebuilt during the update.
                AppTaskManager.Instance.SetAppTaskState(appid, new AppTaskStateInfo() { TaskState = AppTaskState.Updateing});
                UpdateLog.WriteLog(appid, string.Format("开始下载应用更新 {0} {1} {2} {3} {4}", appinfo.clientId, appinfo.clientVersion, curApp.InstallPath, appinfo.url, appinfo.md5));
                // ReportProgress receives appBtn back as its last argument, which is how progress
                // reaches the right button.
                UpdateResult ret = UpdateBLL.UpdateAppV02(appinfo.clientId, appinfo.clientVersion,curApp.InstallPath,appinfo.url, appinfo.md5, ReportProgress, appBtn);
                // Only ResultCode.Error counts as failure; every other result code is reported as
                // success.
                if (ret.ResultCode == ResultCode.Error)
                {
                    UpdateLog.WriteLog(appid, "应用更新出错。" + ret.ExceptMsg);
                    return false;
                }
                else
                {
                    UpdateLog.WriteLog(appid, "应用更新结束。");
                    return true;
                }
            }
            
            return true;//没有检测到有更新，直接返回true
        }

        public void NewUpdateTaskCallBack(IAsyncResult r)
        {
             // Casting to AsyncResult gives access to the original delegate, which is needed to
             // call EndInvoke on it.
             System.Runtime.Remoting.Messaging.AsyncResult result = r as System.Runtime.Remoting.Messaging.AsyncResult;
             MyAppButtonImage curappbtn=null;
             if (r.AsyncState != null)
                 curappbtn = r.AsyncState as MyAppButtonImage;
             UpdateLog.WriteLog(curappbtn.AppID, "开始更新结果回调函数。");
            //获取委托目标方法的返回值
            Func<bool> updatefunc = (Func<bool>)result.AsyncDelegate;
            // EndInvoke returns the update result and rethrows any exception thrown by
            // StartNewUpdateTask. Such an exception is logged and counted as a failed update.
            bool updateresult = false;
            try
            {
                // When StartNewUpdateTask returns false, or throws, updateresult stays or becomes
                // false, and the app is rolled back by UpdateFail.
                updateresult = updatefunc.EndInvoke(r);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".NewUpdateTaskCallBack()", ex);
            }
            if (updateresult)
            {
                UpdateSuccess(curappbtn);
            }
            else
            {
                //如果是更新不成功，则需要将应用恢复
                UpdateFail(curappbtn);
            }
        }

        /// <summary>
        /// 失败时 处理界面
        /// </summary>
        /// <param name="appbtn"></param>
        private void UpdateFail(MyAppButtonImage appbtn)
        {
            //恢复
            new Action(delegate()
            {
                // Runs on another thread-pool thread. It restores the previous install, deletes
                // the update folder and clears the task state; if the rollback throws, only the
                // folder is deleted.
                try
                {
                    AppInfoModel tmpAppInfo=AppBLLNew.GetAppInfoFromDB(appbtn.AppID);
                    UpdateBLL.UpdateAppRollback(tmpAppInfo.AppID, tmpAppInfo.InstallPath);
                    //删除更新文件夹
                    UpdateBLL.DelUpdateFolder(appbtn.AppID);
                    AppTaskManager.Instance.ClearAppTask(appbtn.AppID);
                    UpdateLog.WriteLog(appbtn.AppID, "更新失败，已恢复应用。");
                }
                catch (Exception ex)
                {
                    UpdateBLL.DelUpdateFolder(appbtn.AppID);
                }
                // Control changes and the app center notification are marshalled to the UI thread,
                // and the app state is set back to Normal.
                Dispatcher.Invoke(new Action(delegate()
                {
                    appbtn.IsEnabled = true;
                    appbtn.SetProgressVisible(Visibility.Hidden);
                    object service = ServiceManager.Instance.GetService(typeof(IAppCenter));
                    if (service != null)
                    {
                        IAppCenter appcenter = service as IAppCenter;
                        appcenter.UpdateMyAppState(appbtn.AppID, AppState.Normal);
                        appcenter.RefreshMyAppList();
                    }

                    AppInfoModel app = appbtn.Tag as AppInfoModel;
                      MessageBoxHelper.Show(string.Format("应用 {0} 更新失败。", app.ShowName), "提示", MessageBoxButton.OK, 347, 187);
                }));
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 成功时 处理界面
        /// </summary>
        /// <param name="appbtn"></param>
        private void UpdateSuccess(MyAppButtonImage appbtn)
        {
            // The update info is read before it is removed from memory below, because its
            // clientVersion is needed later for the version write and the upload.
            AppUpdateInfoModel appinfo = AppBLLNew.GetAppUpdateInfo_Memory(appbtn.AppID);
            AppInfoModel curapp = AppBLLNew.GetAppInfoFromDB(appbtn.AppID);
            //删除更新文件夹
            UpdateBLL.DelUpdateFolder(appbtn.AppID);

            #region 2014-02-12 解决应用更新提示100%后重启无效的问题
            //应用更新完成,从内存中移除应用更新信息
            AppBLLNew.RemoveUpdateInfoFromMemory(appbtn.AppID);
            //应用更新完成，应该从缓存中移除应用打开角色信息，解决应用更不成功的问题
            AppBLLNew.RemoveAppOpenRoleFromCache(appbtn.AppID);
            #endregion

            #region P00005 2013-02-08更新应用时，先修改本地版本号再底转应用，可以解决由于应用更新情况写入失败，导致重新下载更新的问题以及优化了转底逻辑
            //更新本地数据库的新的版本号
            if (appinfo != null)
                AppBLL.UpdateAppVerToLocalDBNew(appbtn.AppID, appinfo.clientVersion);
            // The task is cleared after the new version number is written, so a rebuilt list stops
            // showing progress only once the record is current.
            AppTaskManager.Instance.ClearAppTask(appbtn.AppID);
            UpdateLog.WriteLog(appbtn.AppID, "应用更新完毕，改写本地应用版本号完成。");
            #endregion


            //应用更新，如果不是来源市场（自有应用），需要上传到E签保
            if (appinfo != null)
                AppBLL.UploadAllOrgidAppToServerNew(appinfo.clientId,curapp.AppName,curapp.ShowName,appinfo.clientVersion);
            UpdateLog.WriteLog(appbtn.AppID, "应用更新完毕，已上传应用更新数据到E签保。");

            //刷新UI
            object service = ServiceManager.Instance.GetService(typeof(IAppCenter));
            if (service != null)
            {
                IAppCenter appcenter = service as IAppCenter;
                appcenter.UpdateMyAppState(appbtn.AppID, AppState.WorkComplete);

                //刷新myapplist和appstorelist
                while (!appcenter.CanRefreshMyAppList() || !appcenter.CanRefreshAppStoreList())
                { System.Threading.Thread.Sleep(1 * 1000); }//期望等待1秒

                Dispatcher.Invoke(new Action(delegate()
                {
                    // Tag is replaced with the fresh database record, so later clicks and updates
                    // use the new version and install data.
                    appbtn.Tag = AppBLLNew.GetAppInfoFromDB(appbtn.AppID);
                    appbtn.IsEnabled = true;
                    appbtn.SetProgressVisible(System.Windows.Visibility.Hidden);
                }));

                if (appcenter != null)
                {
                    try
                    {
                        AppInfoModel tmpAppModel = AppBLLNew.GetAppInfoFromDB(appbtn.AppID);
                        // A missing record means the app was removed while the update ran; the
                        // user is told, and the list is refreshed anyway.
                        if (tmpAppModel == null)
                        {
                            LogHelper.WriteLog("AppCenter.OpenUpdateAppPage()的Injointo_Handler()中找不到应用（数据库中已没有该应用）appid=" + appbtn.AppID + ",该应用有可能是用户安装时间段内被卸载了");
                            MessageBoxHelper.Show("应用" + curapp.ShowName + "更新时，找不到该应用在数据库中的记录，有可能是用户安装时间段内被卸载了", "提示", MessageBoxButton.OK, 347, 187);
                        }
                    }
                    catch (Exception curex)
                    {
                        LogHelper.ErrorLog(this.GetType() + "的Injointo_Handler()中在调取AppBLL.GetAppListFromDB()出现异常", curex);
                        MessageBoxHelper.Show("应用" + curapp.ShowName + "更新时，找不到该应用在数据库中的记录，有可能是用户安装时间段内被卸载了", "提示", MessageBoxButton.OK, 347, 187);
                    }

                    appcenter.RefreshMyAppList();
                }
            }
            else
            {
                Dispatcher.Invoke(new Action(delegate()
                {
                    appbtn.Tag = AppBLLNew.GetAppInfoFromDB(appbtn.AppID);
                    appbtn.IsEnabled = true;
                    appbtn.SetProgressVisible(System.Windows.Visibility.Hidden);
                }));
            }
        }
        #endregion

        #region 应用更新过程中,进度通知
        //进度回调函数
        private void ReportProgress(string msg, int maxvalue, int curvalue, object par1)
        {
            // Progress callbacks come from the update thread, so each one is marshalled to the UI
            // thread. par1 is the button passed to UpdateAppV02, and any other value is ignored.
            Dispatcher.Invoke(delegate()
            {
                if (par1 != null)
                {
                    MyAppButtonImage adbtn = par1 as MyAppButtonImage;
                    if (adbtn != null)
                    {
                        adbtn.SetProgressValue(maxvalue, curvalue);
                    }
                }
            });
        }
        public void AppReportProgress(string appid, long maxvalue, long curvalue)
        {
            Dispatcher.Invoke(delegate()
            {
                //设置应用里的进度条
                foreach (MyAppButtonImage myappbtn in myapppanel.Children)
                {
                    if (myappbtn.AppID == appid)
                    {
                        myappbtn.SetProgressValue(maxvalue, curvalue);
                        break;
                    }
                }
            });
        }
        #endregion

        #region 资源加载效果
        private void RegReadStartParamEvent()
        {
            // Removing before adding means this instance holds at most one subscription to each
            // event, even if registration runs more than once.
            AppOpenClose.ReadStartParamBegined -= ShowLoading;
            AppOpenClose.ReadStartParamBegined += ShowLoading;
            AppOpenClose.ReadStartParamComplated -= HideLoading;
            AppOpenClose.ReadStartParamComplated += HideLoading;
        }
        private void ShowLoading()
        {
            // The loading events can be raised from any thread, so the visibility change is
            // dispatched to the UI thread.
            Dispatcher.Invoke(new Action(()=>{this.gridLoading.Visibility = System.Windows.Visibility.Visible;}));
        }
        private void HideLoading()
        {
            Dispatcher.Invoke(new Action(() => { this.gridLoading.Visibility = System.Windows.Visibility.Hidden; }));
        }
        #endregion
        
    }
}
