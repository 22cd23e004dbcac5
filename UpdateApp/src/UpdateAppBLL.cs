/*
 * Checks that every file listed in AppFileList.xml in the application base directory exists and
 * that its MD5 matches the value the list records. It stops and returns false at the first missing
 * list, missing file or mismatch, and logs why.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using DALMEVIA.VALMENO.BLL.Update;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.UpdateApp
{
    public class UpdateAppBLL
    {
        #region 自检
        /// <summary>
        /// 自检
        /// </summary>
        /// <returns></returns>
        public static bool CheckMyself()
        {
            string xmlPath = UpdateGlobalManager.instance.AppFileListFilePath;
            if (!File.Exists(xmlPath))
            {
                Log.WriteLog(xmlPath + "清单文件不存在");
                return false;
            }
            XmlDocument root = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities.
            root.XmlResolver = null;
            root.Load(xmlPath);
            if (root.DocumentElement == null)
            {
                return false;
            }
            XmlNode xn = root.DocumentElement;
            // An empty root element passes the check.
            foreach (XmlNode node in xn.ChildNodes)
            {
                // Every child node must be an element with both Name and MD5 attributes. A comment
                // node has null Attributes, and a missing attribute yields null, so either case
                // throws.
                string fileName = node.Attributes["Name"].Value;
                string md5 = node.Attributes["MD5"].Value;
                string fileFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(fileFullPath))
                {
                    Log.WriteLog(fileFullPath + "程序文件不存在");
                    return false;
                }
                string localMD5 = Md5ToString.MD5File(fileFullPath);
                // This is an ordinal, case-sensitive comparison, so the list's value must match
                // Md5ToString's output exactly.
                if (localMD5 != md5)
                {
                    Log.WriteLog(string.Format("自检失败，文件{0}的MD5不匹配：[{1}]---[{2}]", fileName, md5, localMD5));
                    return false;
                }
            }
            Log.WriteLog("通过自检");
            return true;
        }
        #endregion
    }
}
