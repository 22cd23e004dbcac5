/*
 * Handles the online-service page's load-completed event by switching the raising browser into
 * silent mode.
 */
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DALMEVIA.VALMENO.MainApp.Lianxi.ViewModel
{
    public partial class SelLocalAppFormViewModel
    {
        /// <summary>
        /// 在线客服页面加载完成：页面里的脚本错误不弹窗
        /// </summary>
        void webbrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            SetWebBrowserSilent(sender as WebBrowser, true);
        }
    }
}
