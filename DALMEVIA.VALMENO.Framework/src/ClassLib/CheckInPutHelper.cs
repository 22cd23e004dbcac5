using System.Text.RegularExpressions;
using System.Windows;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// 邮箱和手机号输入检测类
    /// </summary>
    public class CheckInPutHelper
    {
        /// <summary>
        /// 检测是否为手机号
        /// </summary>
        /// <param name="str_handset"></param>
        /// <param name="regular"></param>
        /// <returns></returns>
        public static bool IsTell(string str_handset,string regular)
        {
            // The pattern comes from the caller and is not anchored here. A null input or pattern
            // throws.
            return Regex.IsMatch(str_handset, regular);
            
        }
        /// <summary>
        /// 是否email
        /// </summary>
        /// <param name="str_postalcode"></param>
        /// <returns></returns>
        public static bool IsEmaile(string str_postalcode)
        {
            // The address may be padded with whitespace on either side, and the last label must be
            // 2 to 5 word characters.
            Regex reg = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");

            return reg.IsMatch(str_postalcode);
        }
    }
}
