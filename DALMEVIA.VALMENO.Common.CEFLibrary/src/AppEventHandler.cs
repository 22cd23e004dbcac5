using System;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    /// <summary>
    /// 页面中的 app 对象，例如 app.show("credence/php/bgqy.php?flag=1")
    /// </summary>
    class AppEventHandler : JSEventHandler
    {
        private DALMEVIAChromiumWebBrowser _browser;

        public void setBrowser(DALMEVIAChromiumWebBrowser browser)
        {
            _browser = browser;
        }

        /// <summary>
        /// 页面加载完后调用，能调用成功说明 app 对象已绑定
        /// </summary>
        public bool Test()
        {
            return true;
        }

        /// <summary>
        /// 在当前浏览器中打开页面，相对地址按当前页面地址解析
        /// </summary>
        public void show(string url)
        {
            _browser.Load(new Uri(new Uri(_browser.Address), url).ToString());
        }
    }
}
