/*
 * Uninstalls an app in three reported steps: close it, delete its folder, then notify the server.
 * Deletion clears read-only attributes first and, for install paths containing a backslash,
 * retries a blocked delete up to ten times. The local database record is removed after the folder
 * is gone, or when the folder is kept because another organization still uses the app.
 */
using System;
using System.IO;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;
using System.Threading;
using System.Windows;
using DALMEVIA.VALMENO.Common.Controls;
using System.Security.AccessControl;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class AppUnInstallBLL
    {
        /// <summary>
        /// Attempt counter for ForceDelPath; static and shared by all calls, so DeleteAppDirectory
        /// resets it right before each forced delete.
        /// </summary>
        private static int forceNum = 0;

        public delegate void UpdateProgressHandler(string msg, int maxvalue, int curvalue, object par1);

        /// <summary>
        /// 卸载应用：关闭应用，删除应用目录和本地记录，并通知服务器
        /// </summary>
        /// <param name="appExceptNotice">失败原因</param>
        public static bool UnInstallApp(string appid, ref string appExceptNotice, UpdateProgressHandler progress)
        {
            try
            {
                AppInfoModel model = AppBLLNew.GetAppInfoFromDB(appid);
                string installPath = model == null ? "" : model.InstallPath;
                // Progress is step 1, 2 and 3 of 3; the handler may be null.
                if (progress != null) progress("正在关闭应用", 3, 1, null);
                // With no known install path the close step is skipped; an
                // InvalidOperationException while closing is logged and ignored so deletion still
                // runs.
                if (!string.IsNullOrEmpty(installPath))
                {
                    try
                    {
                        AppOpenClose.CloseApp(appid, installPath);
                    }
                    catch (InvalidOperationException ex)
                    {
                        //遍历进程时有进程退出
                        LogHelper.ErrorLog(typeof(AppUnInstallBLL).ToString() + ".UnInstallApp关闭应用", ex);
                    }
                }
                if (progress != null) progress("正在删除应用", 3, 2, null);
                // On failure the server is not notified and the local record stays.
                if (!DeleteAppDirectory(appid, installPath))
                {
                    appExceptNotice = "应用文件被占用，删除失败";
                    return false;
                }
                if (progress != null) progress("卸载完成", 3, 3, null);
                AppBLL.DelOrgIDAppFromServer(appid);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppUnInstallBLL).ToString() + ".UnInstallApp", ex);
                // Other errors, including one from the non-retrying delete branch or the server
                // call, reach the caller as the exception message.
                appExceptNotice = ex.Message;
                return false;
            }
        }

        //删除已安装应用目录
        public static bool DeleteAppDirectory(string appid, string installpath)
        {
            // If another organization still uses the app, no files are touched, but the local
            // record is still deleted and true returned.
            if (!AppBLL.IsOtherOrgUseApp(appid) && !string.IsNullOrEmpty(installpath))
            {
                int index = installpath.IndexOf("\\");
                if (index > -1)
                {
                    // Only the first segment is used: "AppA\\bin\\a.exe" gives "AppA", deleted
                    // under the parent of the main program directory.
                    string tofolder = installpath.Substring(0, index);

                    DirectoryInfo tempinfo = new DirectoryInfo(PathModel.MainPath());
                    string fn = Path.Combine(tempinfo.Parent.FullName , tofolder);

                    if (Directory.Exists(fn))
                    {
                        CancelDirReadOnly(fn);
                        forceNum = 0;

                        // Returning here skips the local record deletion below.
                        if (!ForceDelPath(fn)) {
                            return false;
                        }
                    }
                }
                else
                {
                    DirectoryInfo tempinfo = new DirectoryInfo(installpath);
                    DirectoryInfo parentinfo = new DirectoryInfo(PathModel.MainPath());
                    // Without a backslash, the folder is named after installpath's parent
                    // directory and deleted once with no retry, so a locked file throws to the
                    // caller.
                    string path = Path.Combine(parentinfo.Parent.FullName , tempinfo.Parent.Name);

                    if (Directory.Exists(path))
                    {
                        CancelDirReadOnly(path);
                        Directory.Delete(path, true);
                    }
                }
            }
            
            AppBLL.DelAppInfoFromLocalDB(appid);

            return true;
        }

        public static bool DeleteApp(string installpath)
        {
            DirectoryInfo tempinfo = new DirectoryInfo(installpath);
            DirectoryInfo parentinfo = new DirectoryInfo(PathModel.MainPath());
            string path = Path.Combine(parentinfo.Parent.FullName , tempinfo.Parent.Name);

            if (Directory.Exists(path))
            {
                CancelDirReadOnly(path);
                Directory.Delete(path, true);
            }
            
            return true;
        }


        //强制删除，用于解决解压目录删除后重解压导致文件找不到的问题
        private static bool ForceDelPath(string targetDir)
        {
            // Each failure waits 100 ms and recurses; attempts 1 to 10 run and the 11th call
            // returns false, so a locked folder costs about one second.
            forceNum++;

            if (forceNum > 10)
            {
                return false;
            }

            try
            {
                Directory.Delete(targetDir, true);
            }
            catch
            {
                Thread.Sleep(100);
                return ForceDelPath(targetDir);
            }

            return true;
        }

        //文件目录取消只读属性
        private static void CancelDirReadOnly(string dirPath)
        {
            try
            {
                // Everything below dirPath is listed first; the root folder's own attributes are
                // not reset. Recursive Directory.Delete fails on read-only files, so the delete
                // paths call this first; errors here are only logged.
                string[] dirs = Directory.GetDirectories(dirPath, "*.*", SearchOption.AllDirectories);
                string[] files = Directory.GetFiles(dirPath, "*.*", SearchOption.AllDirectories);

                foreach (string tempdir in dirs)
                {
                    DirectoryInfo dirinfo = new DirectoryInfo(tempdir);
                    dirinfo.Attributes = default(FileAttributes);
                }

                foreach (string tempfile in files)
                {
                    File.SetAttributes(tempfile, FileAttributes.Normal);
                }
            }
            catch(Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppUnInstallBLL).ToString() + "CancelDirReadOnly", ex);
            }
        }
    }
}
