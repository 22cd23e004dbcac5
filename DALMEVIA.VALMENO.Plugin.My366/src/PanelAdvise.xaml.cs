/*
 * Hosts an embedded browser that shows a server-side feedback form and reacts to the pages it
 * visits. When the control loads, Goto builds the form address from a system parameter and the
 * logged-in user's details, then navigates to it. The Navigating handler checks every navigation.
 * With no internet, it swaps the browser for an error image. A query that carries funName is
 * treated as the form reporting back: a dialog is shown, the form is reloaded and that navigation
 * is cancelled. LoadCompleted hides the scrollbars and shows the error image again when the
 * browser lands on a built-in error page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using System.Windows.Navigation;
using mshtml;
using System.Runtime.CompilerServices;


namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// PanelAdvise.xaml 的交互逻辑
    /// </summary>
    public partial class PanelAdvise : UserControl
    {
        private int _type;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PanelAdvise()
        {
            InitializeComponent();
            _type = 0;
            this.Loaded += new RoutedEventHandler(PluginMainUI_Loaded);
            webBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowserMain_Navigating);
            webBrowser.Navigated += new NavigatedEventHandler(wb_Navigated);
            webBrowser.LoadCompleted += new LoadCompletedEventHandler(wb_LoadCompleted);
        }

        #region 浏览器事件处理
        /// <summary>
        /// 浏览器新页面加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void wb_Navigated(object sender, NavigationEventArgs e)
        {
            Uri uri = e.Uri;
        }

        /// <summary>
        /// 浏览器导航事件
        /// 即将跳转之前
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void WebBrowserMain_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // When offline, the navigation is cancelled and the error image replaces the browser.
            // The query is still examined below, so a funName callback seen while offline still
            // shows its dialog and calls Goto.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                e.Cancel = true;
                webBrowser.Visibility = Visibility.Hidden;
                imgNeterror.Visibility = Visibility.Visible;
            }
            Uri uri = e.Uri;
            string query = uri.Query;
            // The page reports a submission by navigating to an address whose query holds funName.
            // For example, ?funName=reachSuccess selects the first branch. A missing key gives
            // null, which the checks below treat like an empty value.
            string funName = System.Web.HttpUtility.ParseQueryString(query).Get("funName");

            string text = "";
            // The first and last branches build the same text. So any non-empty funName other than
            // the middle branch's value gives this confirmation, with the current local time
            // appended.
            if (!string.IsNullOrEmpty(funName) && funName.Equals("reachSuccess"))
            {
                text = "您的资料已成功传到示例科技平台，平台工作人员近期会与您联系，感谢您对示例科技盈e账通的支持！" + Environment.NewLine;
                text += "今后我们将为您提高更好的产品和服务。" + Environment.NewLine;
                text += "如有疑问请联系4000000000" + Environment.NewLine;
                text += "你的反馈信息时间为：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                //为方便测试，先改为不居中
                MessageBoxHelper.ShowNoCenter(text, "系统提示", false, MessageBoxButton.OK, 370, 220);
                // Goto starts a new navigation back to the blank form, and cancelling the current
                // navigation keeps the callback address itself from loading.
                Goto();
                e.Cancel = true;
            }
            else if (!string.IsNullOrEmpty(funName) && funName.Equals("PLACEHOLDER_FUN_NAME"))
            {
                MessageBoxHelper.Show("PLACEHOLDER_MESSAGE", "系统提示", MessageBoxButton.OK, 347, 187);
                Goto();
                e.Cancel = true;
            }
            else if (!string.IsNullOrEmpty(funName))
            {
                text = "您的资料已成功传到示例科技平台，平台工作人员近期会与您联系，感谢您对示例科技盈e账通的支持！" + Environment.NewLine;
                text += "今后我们将为您提高更好的产品和服务。" + Environment.NewLine;
                text += "如有疑问请联系4000000000" + Environment.NewLine;
                text += "你的反馈信息时间为：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                //为方便测试，先改为不居中
                MessageBoxHelper.ShowNoCenter(text, "系统提示", false, MessageBoxButton.OK, 370, 220);
                Goto();
                e.Cancel = true;
            }
            // This is repeated on every navigation. When the underlying browser object is not
            // available yet, the call has no effect, so a later navigation applies it.
            SetWebBrowserSilent(sender as WebBrowser, true);

        }

        /// <summary>
        /// 禁用window脚本错误提示
        /// </summary>
        /// <param name="webBrowser"></param>
        /// <param name="silent"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // Reads the WPF WebBrowser's non-public field that holds the wrapped IWebBrowser2
            // object. It then sets that object's Silent property through late binding, which
            // suppresses script error dialogs. If the field is absent or null, nothing happens.
            System.Reflection.FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fi != null)
            {
                object browser = fi.GetValue(webBrowser);
                if (browser != null)
                {
                    browser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, browser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// 浏览器加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void wb_LoadCompleted(object sender, NavigationEventArgs e)
        {
            HTMLDocument doc = (HTMLDocument)webBrowser.Document;
            if (doc == null)
            {
                imgNeterror.Visibility = Visibility.Visible;
                webBrowser.Visibility = Visibility.Hidden;
                return;
            }
            string url = doc.url;
            doc.documentElement.style.overflow = "hidden";
            doc.body.setAttribute("scroll", "no", 1);
            // Addresses with the res: scheme are the browser's built-in pages, such as the one
            // shown when a site cannot be reached, so they count as a failed load. Any other
            // address shows the browser and hides the error image.
            if (url.StartsWith("res://"))
            {
                imgNeterror.Visibility = Visibility.Visible;
                webBrowser.Visibility = Visibility.Hidden;
            }
            else
            {
                imgNeterror.Visibility = Visibility.Hidden;
                webBrowser.Visibility = Visibility.Visible;
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PluginMainUI_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs each time the control enters the visual tree. PluginMainUI adds a new
            // PanelAdvise on every click of its feedback tab, so each click loads the form from
            // scratch.
            Goto();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Goto()
        {
            // The parameter supplies everything before feedback/index.aspx, so it must end with
            // its own path separator. When it is missing or empty, nothing is navigated and the
            // browser keeps its current content.
            string cusName = DALMEVIA.VALMENO.BLL.Common.LoginBLL.GetSysParamValue("servicesName");
            if (string.IsNullOrEmpty(cusName))
                return;
            DALMEVIA.VALMENO.BLL.Model.subSoftInfo info = DALMEVIA.VALMENO.BLL.Common.SystemBLL.Instance().GetSubSoftInfoByName("盈e账通");
            string temp = "{0}feedback/index.aspx?username={1:s}&nsrsbh={2:s}&nsrlx={3:s}&version={4:s}";
            string url = string.Format(temp, cusName,
                BLL.Model.UserAndSoftInfo.userName,
                BLL.Model.UserAndSoftInfo.loginReturnInfo.TAXPAYERID,
                BLL.Model.UserAndSoftInfo.loginReturnInfo.isIndividualUser ? "个体户" : "企业户",
                info.subVersion
                );
            // EscapeUriString percent-encodes the non-ASCII taxpayer-type label and any spaces,
            // but leaves the ?, & and = delimiters intact.
            url = Uri.EscapeUriString(url);
            try
            {
                webBrowser.Navigate(url);
            }
            catch (Exception)
            {
                LogHelper.WriteLog(string.Format("意见反馈加载页面失败,url={0}", url));
            }
        }
    }
}
