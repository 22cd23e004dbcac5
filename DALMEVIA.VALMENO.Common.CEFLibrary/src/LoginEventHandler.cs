/*
 * JavaScript-facing login handler whose IndividualUserLogin returns an empty string for any input.
 */
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class LoginEventHandler : JSEventHandler
    {
        private DALMEVIA.VALMENO.BLL.Common.LoginBLL loginbll;

        #region 1.1 用户登录 IndividualUserLogin(account, password, nsrsbh,url)
        public string IndividualUserLogin(string account, string password, string nsrsbh, string url)
        {
            return "";
        }
        #endregion
    }
}
