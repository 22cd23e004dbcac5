/*
 * Installs a downloaded app package. The static SetupApp hands an install request to the app
 * center plugin, while an instance built with an app id and install path does the file work.
 * StartSetup expects the archive <appid>.dl in the product download folder, recreates the
 * extraction folder <appid>, unzips into it with every entry checked to stay inside, copies the
 * extracted top-level folders to the parent of the main program directory, then deletes the
 * archive, its .dlcfg file and the extraction folder. Results are the strings "1" and "0".
 */
using System;
using System.IO;
using DALMEVIA.VALMENO.BLL.Model;
using ICSharpCode.SharpZipLib.Zip;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class AppSetupBLL
    {
        /// <summary>
        /// Names the archive, its .dlcfg file and the extraction folder under
        /// PathModel.ProductDownloadPath.
        /// </summary>
        private string _appid;
        private string _installPath;

        public AppSetupBLL(string appid, string installPath)
        {
            _appid = appid;
            _installPath = installPath;
        }

        public delegate void ReportProgressHander(Int64 total, long curvalue);

        public delegate bool SetupRelationAppHander(string appid);

        public static bool SetupApp(string appid, bool isFromOpenApp)
        {
            // With no IAppCenter service registered, the main form is asked to activate the
            // AppCenter plugin; a missing or mistyped main form ends the call with false.
            if (ServiceManager.Instance.GetService(typeof(IAppCenter)) == null)
            {
                object obj = ServiceManager.Instance.GetService(typeof(IMainForm));
                if (obj != null)
                {
                    IMainForm form = obj as IMainForm;
                    if (form != null)
                    {
                        form.ActivePlugin("AppCenter");
                    }
                    else
                    {
                        LogHelper.WriteLog(typeof(AppSetupBLL).ToString() + ".SetupApp方法中：转换IMainForm接口的实例值为空");
                        return false;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppSetupBLL).ToString() + ".SetupApp方法中：获取IMainForm接口的实例值为空");
                    return false;
                }
            }
            // Looked up again after activation; if it is still absent, the result is false. True
            // only means the request reached IAppCenter.SetupApp, not that installation finished.
            object unknown = ServiceManager.Instance.GetService(typeof(IAppCenter));
            if (unknown != null)
            {
                IAppCenter form = unknown as IAppCenter;
                if (form != null)
                {
                    form.SetupApp(appid, isFromOpenApp);
                    return true;
                }
            }
            return false;
        }

        //开始安装
        public string StartSetup()
        {
            string orginPath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dl");
            string setupPath = Path.Combine(PathModel.ProductDownloadPath, _appid);

            try
            {
                // A folder left by an earlier attempt is removed so files from an older package
                // cannot mix with this one.
                if (Directory.Exists(setupPath))
                {
                    Directory.Delete(setupPath, true);
                }

                System.IO.Directory.CreateDirectory(setupPath);
                UnZip(orginPath, setupPath);
                
                DirectoryInfo tempInfo = new DirectoryInfo(PathModel.MainPath());
                // Each top-level folder from the archive becomes a sibling of the main program
                // directory.
                string parentPath = tempInfo.Parent.FullName;
                string[] dirfilelist = Directory.GetFileSystemEntries(setupPath);

                // CopyDirectory returns at once for an entry that is a file, so only top-level
                // folders are installed; loose files at the archive root are deleted with the
                // extraction folder.
                for (int i = 0; i < dirfilelist.Length; i++)
                {
                    CopyDirectory(dirfilelist[i], parentPath);
                }

                string finalpath = Path.Combine(parentPath, _installPath);

                // Cleanup runs only after every copy succeeded; on an exception the archive and
                // extraction folder stay and "0" is returned.
                DelAppTempFiles();
            }
            catch (Exception e)
            {
                LogHelper.ErrorLog(null, e);
                return "0";
            }

            return "1";
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        private void UnZip(string zipedFile, string strDirectory)
        {
            // An empty target means the working directory; the trailing backslash allows plain
            // concatenation and makes baseFullPath end in a separator for the containment check.
            if (strDirectory == "")
                strDirectory = Directory.GetCurrentDirectory();
            if (!strDirectory.EndsWith("\\"))
                strDirectory = strDirectory + "\\";
            string baseFullPath = Path.GetFullPath(strDirectory);

            try
            {
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        string directoryName = "";
                        string pathToZip = "";
                        pathToZip = theEntry.Name;
                        // For entry "lib/a.dll", directoryName becomes "lib\\" and fileName
                        // "a.dll"; a folder entry such as "lib/" gives an empty fileName, so only
                        // the folder is created.
                        if (pathToZip != "")
                            directoryName = Path.GetDirectoryName(pathToZip) + "\\";
                        string fileName = Path.GetFileName(pathToZip);
                        // Folder and file paths are checked before anything is created, so an
                        // entry whose name climbs out with .. segments stops the extraction with
                        // an IOException.
                        EnsureInsideDirectory(baseFullPath, strDirectory + directoryName);
                        if (fileName != "")
                            EnsureInsideDirectory(baseFullPath, strDirectory + directoryName + fileName);
                        Directory.CreateDirectory(strDirectory + directoryName);
                        if (fileName != "")
                        {
                            if ((File.Exists(strDirectory + directoryName + fileName)) || (!File.Exists(strDirectory + directoryName + fileName)))
                            {
                                // File.Create replaces an existing file; the loop copies the
                                // current entry in 2048-byte blocks until Read returns 0 at its
                                // end.
                                using (FileStream streamWriter = File.Create(strDirectory + directoryName + fileName))
                                {
                                    int size = 2048;
                                    byte[] data = new byte[2048];
                                    while (true)
                                    {
                                        size = s.Read(data, 0, data.Length);
                                        if (size > 0)
                                            streamWriter.Write(data, 0, size);
                                        else
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("解压缩异常", ex);
                // Logged and rethrown, so StartSetup's catch turns it into "0".
                throw ex;
            }
        }

        /// <summary>
        /// Compares resolved paths, ignoring case. With base "C:\\dl\\app\\", entry
        /// "..\\app2\\x.dll" resolves to "C:\\dl\\app2\\x.dll", lacks the prefix and is rejected;
        /// the base's trailing separator keeps the sibling app2 from matching.
        /// </summary>
        private static void EnsureInsideDirectory(string baseFullPath, string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("压缩包中的条目路径超出解压目录：" + path);
            }
        }

        //复制文件夹到指定目录
        public bool CopyDir(string sourceDirName, string destDirName)
        {
            try
            {
                // Trailing backslashes let names be appended directly; an empty path throws in
                // Substring and ends in the catch with false.
                if (sourceDirName.Substring(sourceDirName.Length - 1) != "\\")
                {
                    sourceDirName = sourceDirName + "\\";
                }
                if (destDirName.Substring(destDirName.Length - 1) != "\\")
                {
                    destDirName = destDirName + "\\";
                }

                // A missing source folder copies nothing and still returns true.
                if (Directory.Exists(sourceDirName))
                {
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }
                    //拷贝文件
                    foreach (string file in Directory.GetFiles(sourceDirName))
                    {
                        File.Copy(file, destDirName + Path.GetFileName(file), true);
                        // Resetting to Normal lets copied read-only files be overwritten or
                        // deleted later.
                        File.SetAttributes(destDirName + Path.GetFileName(file), FileAttributes.Normal);
                    }
                    //拷贝子目录
                    foreach (string folder in Directory.GetDirectories(sourceDirName))
                    {
                        string subSourceDirName = folder;
                        string subDestDirName = destDirName + folder.Substring(folder.LastIndexOf("\\") + 1);
                        CopyDir(subSourceDirName, subDestDirName);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("复制文件错误", ex);
                return false;
            }
        }

        /// <summary>
        /// Copies srcdir into a folder of the same name under desdir: "X\\app" into "P" fills
        /// "P\\app", and "X\\app\\lib" recurses with "P\\app" as target. Files overwrite existing
        /// ones.
        /// </summary>
        private void CopyDirectory(string srcdir, string desdir)
        {
            string folderName = Path.GetFileName(srcdir);
            string desfolderdir = desdir + "\\" + folderName;

            // Avoids a doubled separator when desdir already ends with a backslash.
            if (desdir.LastIndexOf("\\") == (desdir.Length - 1))
            {
                desfolderdir = desdir + folderName;
            }

            if (!Directory.Exists(srcdir)) return;

            string[] filenames = Directory.GetFileSystemEntries(srcdir);
            foreach (string file in filenames)
            {
                if (Directory.Exists(file))
                {
                    string curdir = desfolderdir + "\\" + Path.GetFileName(file);
                    if (!Directory.Exists(curdir))
                    {
                        Directory.CreateDirectory(curdir);
                    }
                    CopyDirectory(file, desfolderdir);
                }
                else
                {
                    string srcfileName = Path.GetFileName(file);
                    srcfileName = desfolderdir + "\\" + srcfileName;

                    if (!Directory.Exists(desfolderdir))
                    {
                        Directory.CreateDirectory(desfolderdir);
                    }

                    File.Copy(file, srcfileName, true);
                }
            }
        }

        private void DelAppTempFiles()
        {
            string orginPath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dl");
            string cfgPath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg");
            string downpath = Path.Combine(PathModel.ProductDownloadPath, _appid);

            // Each item is deleted only if present, so items already gone are skipped.
            if (File.Exists(orginPath))
            {
                File.Delete(orginPath);
            }

            if (File.Exists(cfgPath))
            {
                File.Delete(cfgPath);
            }

            if (Directory.Exists(downpath))
            {
                Directory.Delete(downpath, true);
            }
        }

        //删除应用程序
        private void DelAppSetupFolder()
        {
            // For _installPath "AppA\\a.exe" the parent folder name is "AppA", and that folder
            // under the parent of the main program directory is deleted.
            DirectoryInfo tempinfo = new DirectoryInfo(_installPath);
            DirectoryInfo parentinfo = new DirectoryInfo(PathModel.MainPath());
            string path = Path.Combine(parentinfo.Parent.FullName  , tempinfo.Parent.Name);

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
