/*
 * Reads values from ini files through the Win32 GetPrivateProfileString call. The result is copied
 * into a StringBuilder buffer of fixed size.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// ini 文件读取（Windows API）
    /// </summary>
    public class OperateIniFile
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public static string Read(string section, string key, string path)
        {
            // The buffer holds 1024 characters, and the API truncates longer values to fit it.
            StringBuilder temp = new StringBuilder(1024);
            // A missing file, section or key returns the default passed here, so it looks the same
            // as an entry with no value.
            GetPrivateProfileString(section, key, "", temp, 1024, path);
            return temp.ToString();
        }
    }
}
