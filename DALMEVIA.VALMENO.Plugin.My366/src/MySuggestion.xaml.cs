/*
 * Hosts an embedded web page whose address comes from the system parameter "myworldurl". The
 * address is filled in with user, taxpayer and version data and with the values of the search text
 * box and the state combo box. Goto builds that URL and navigates to it when the control loads and
 * on each search click. Before each navigation the layout is adjusted from the URL's query string
 * and script errors are silenced. After each completed load, the page is shown with scrolling
 * switched off, or the network error image is shown in its place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using System.Web;
using System.Reflection;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 我的366页面
    /// </summary>
    public partial class MySuggestion : UserControl
    {
        public MySuggestion()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MySuggestion_Loaded);
            browser.Navigating += new NavigatingCancelEventHandler(WebBrowserMain_Navigating);
            browser.LoadCompleted += new LoadCompletedEventHandler(wb_LoadCompleted);
        }

        private void MySuggestion_Loaded(object sender, RoutedEventArgs e)
        {
            Goto();
        }

        private void WebBrowserMain_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Uri url = e.Uri;
            string query = url.Query;
            // A query parameter errorbrome equal to "bromeError" switches to full-height mode: the
            // search panel is hidden and the browser and error image span both grid rows. Any
            // other value, or no parameter, puts both back in row 1 under the search panel.
            var bromeError = HttpUtility.ParseQueryString(query).Get("errorbrome");
            if (!String.IsNullOrEmpty(bromeError)
                && bromeError.Equals("bromeError"))
            {
                searchPanel.Visibility = System.Windows.Visibility.Collapsed;
                Grid.SetRow(browser, 0);
                Grid.SetRowSpan(browser, 2);
                Grid.SetRow(imgNeterror, 0);
                Grid.SetRowSpan(imgNeterror, 2);
            }
            else
            {
                searchPanel.Visibility = System.Windows.Visibility.Visible;
                Grid.SetRow(browser, 1);
                Grid.SetRowSpan(browser, 1);
                Grid.SetRow(imgNeterror, 1);
                Grid.SetRowSpan(imgNeterror, 1);
            }
            // Silent mode is reapplied on every navigation; sender is the browser raising the
            // event.
            SetWebBrowserSilent(sender as System.Windows.Controls.WebBrowser, true);
        }

        /// <summary>
        /// Reads the private _axIWebBrowser2 field of the WPF WebBrowser by reflection and sets the
        /// Silent property on that COM object, which stops script error dialogs from appearing. If
        /// the field or its value is null, nothing changes.
        /// </summary>
        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            FieldInfo fieldInfo = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo != null)
            {
                object objComWebBrowser = fieldInfo.GetValue(webBrowser);
                if (objComWebBrowser != null)
                    objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });
            }
        }

        private void wb_LoadCompleted(object sender, NavigationEventArgs e)
        {
            //是否加载成功
            var doc = (mshtml.HTMLDocument)browser.Document;
            // A null document counts as a failed load, so the error image replaces the browser.
            if (doc == null)
            {
                imgNeterror.Visibility = System.Windows.Visibility.Visible;
                browser.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                string url = doc.url;
                // Scrolling is turned off on both the root element and the body, so the page shows
                // no scroll bars of its own.
                doc.documentElement.style.overflow = "hidden";
                doc.body.setAttribute("scroll", "no", 1);
                // A document whose URL starts with res: is handled like a null document and stays
                // hidden behind the error image.
                if (url.StartsWith("res:"))
                {
                    imgNeterror.Visibility = System.Windows.Visibility.Visible;
                    browser.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }
                imgNeterror.Visibility = System.Windows.Visibility.Hidden;
                browser.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void Goto()
        {
            string myworldurl = LoginBLL.GetSysParamValue("myworldurl");
            // Without a configured URL template nothing is loaded.
            if (string.IsNullOrEmpty(myworldurl)) return;
            string question = tbSearch.Text.Trim();
            ComboBoxItem stateItem = (ComboBoxItem)cbstate.SelectedItem;
            string state = string.Empty;
            // A combo box item tagged "-1" leaves the state argument empty; any other tag is
            // passed through as it is.
            if (stateItem.Tag.ToString() != "-1")
            {
                state = stateItem.Tag.ToString();
            }

            var subsoftInfo = SystemBLL.Instance().GetSubSoftInfoByName("我的366");
            string questionToken = Guid.NewGuid().ToString("N");
            // The template is filled by position: {0} user name, {1} taxpayer id, {2} one of two
            // literal values chosen by isIndividualUser, {3} sub-version, {4} the question
            // placeholder, {5} state.
            string searchUrl = string.Format(myworldurl
                , UserAndSoftInfo.userName
                , UserAndSoftInfo.loginReturnInfo.TAXPAYERID
                , UserAndSoftInfo.loginReturnInfo.isIndividualUser ? "twxhqyz_gr" : "twxhqyz_zgr"
                , subsoftInfo.subVersion
                , questionToken
                , state);
            // EscapeUriString leaves characters such as & and # unescaped, so the question is
            // added only after this step. The 32-hex-digit token passes through unchanged and is
            // then replaced by the EscapeDataString form of the question. For example, "a&b"
            // becomes "a%26b" instead of splitting the query.
            searchUrl = Uri.EscapeUriString(searchUrl);
            searchUrl = searchUrl.Replace(questionToken, Uri.EscapeDataString(question));
            try
            {
                browser.Navigate(searchUrl);
            }
            catch (Exception ex)
            {
                // A failed navigation is only logged; the page stays as it was.
                LogHelper.WriteLog(string.Format("我的366，url打开失败,url:{0}", searchUrl));
                return;
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Goto();
        }

    }
}
