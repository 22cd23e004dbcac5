/*
 * Checks a password string against a regular expression that requires both a digit and a letter.
 */
using System.Xml.Serialization;

using System.Web;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace DALMEVIA.VALMENO.Framework
{
    public class PasswordHelper
    {
        /// <summary>
        /// 验证密码权限，6-16位数字和字母的组合
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isPwd(string str)
        {
            // IgnorePatternWhitespace lets the layout and the # notes sit inside the pattern. For
            // example, "abc123" passes, while "abcdef" fails because it has no digit.
            Regex reg2 = new Regex(@"
                                (?=.*[0-9])                     #必须包含数字
                                (?=.*[a-zA-Z])                  #必须包含小写或大写字母
                                .{6,15}                         #至少6个字符，最多15个字符
                                ", RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            return reg2.IsMatch(str);
        }
    }
}
