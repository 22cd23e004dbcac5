/*
 * Reads one value from an INI file through the Windows GetPrivateProfileString API, giving back an
 * empty string when the section, key or file is missing.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace CertificateDetectionService.Common
{
    /// <summary>
    /// INI 文件读取
    /// </summary>
    public class INIHelper
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 读取 section 下 key 的值；文件或键不存在时返回空字符串
        /// </summary>
        public static string Read(string section, string key, string path)
        {
            StringBuilder temp = new StringBuilder(1024);
            // The buffer holds 1024 characters including the terminator, so a longer value comes
            // back cut short.
            GetPrivateProfileString(section, key, "", temp, 1024, path);
            return temp.ToString();
        }
    }
}
