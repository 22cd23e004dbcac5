/*
 * Installs a downloaded application update and checks whether related applications need a forced
 * update. StartSetup closes the app and extracts `<ProductDownloadPath>\<appid>.zip` into a
 * same-named folder with UnZip. It then copies one top-level folder of the extracted archive over
 * the install tree with CopyDirectory and deletes the temporary files. For app ids containing
 * "DKL" it also runs UpdateDKLDB. IsRelationAppForceUpdate is a static server query that shares no
 * state with the update path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DALMEVIA.VALMENO.Framework;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using DALMEVIA.VALMENO.BLL.Model;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// Each instance serves one app id; the two constructor values are the only state, and every
    /// instance method reads them again instead of caching derived paths.
    /// </summary>
    public class AppUpdateBLL
    {
        /// <summary>
        /// Names the downloaded archive and its extraction folder, and decides whether the DKL
        /// database step runs.
        /// </summary>
        private string _appid;
        /// <summary>
        /// Only the name of this path's parent directory is used, both as the folder looked up
        /// inside the archive and as the folder replaced under the install root.
        /// </summary>
        private string _installPath;

        public AppUpdateBLL(string appid, string installPath)
        {
            _appid = appid;
            _installPath = installPath;
        }

        /// <summary>
        /// 软件升级更新操作
        /// </summary>
        public ResultTypeEnum StartSetup()
        {
            // The app is closed before anything is extracted or copied, so its files are not in
            // use while being overwritten.
            AppOpenClose.CloseApp(_appid);
            //压缩包路径
            string zipFilePath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".zip");
            //压缩包解压路径
            string zipFileUnPath = Path.Combine(PathModel.ProductDownloadPath, _appid);
            try
            {
                // Clearing the extraction folder first keeps leftovers from an earlier extraction
                // from being copied along with the new files.
                if (Directory.Exists(zipFileUnPath))
                    Directory.Delete(zipFileUnPath, true);
                Directory.CreateDirectory(zipFileUnPath);
                UnZip(zipFilePath, zipFileUnPath);
                //升级文件目录1
                DirectoryInfo directInfo = new DirectoryInfo(_installPath);
                //升级文件目录2
                string fileUpdatePath1 = Path.Combine(zipFileUnPath, directInfo.Parent.Name);
                // Worked example: with _installPath C:\Suite\Plugins\Foo and MainPath
                // C:\Suite\Main, the source is `<extract>\Plugins` and fileInstallPath becomes
                // C:\Suite\Plugins, then its parent C:\Suite, so CopyDirectory writes into
                // C:\Suite\Plugins.
                DirectoryInfo entFileInfo = new DirectoryInfo(PathModel.MainPath());
                //安装目录
                string fileInstallPath = Path.Combine(entFileInfo.Parent.FullName, directInfo.Parent.Name);
                fileInstallPath = Directory.GetParent(fileInstallPath).FullName;
                //拷贝文件
                CopyDirectory(fileUpdatePath1, fileInstallPath);
                // Temp files are removed only after a successful copy; any exception skips this,
                // leaving the zip and extracted folder in place.
                DelAppTempFiles();
                // The match is case-sensitive and is made anywhere in the id.
                if (_appid.Contains("DKL"))
                {
                    UpdateDKLDB();
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("升级安装文件失败", ex);
                return ResultTypeEnum.Error;
            }
            return ResultTypeEnum.OK;
        }

        /// <summary>
        /// 解压方法
        /// </summary>
        /// <param name="zipedFile"></param>
        /// <param name="strDirectory"></param>
        private void UnZip(string zipedFile, string strDirectory)
        {
            // An empty target means the process's current directory; a trailing backslash is
            // appended because entry paths are joined by plain concatenation.
            if (strDirectory == "")
                strDirectory = Directory.GetCurrentDirectory();
            if (!strDirectory.EndsWith(@"\"))
                strDirectory = strDirectory + @"\";

            try
            {
                // The resolved base path is the prefix every entry's full path must start with.
                string baseFullPath = Path.GetFullPath(strDirectory);
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
                {
                    ZipEntry theEntry;
                    // GetNextEntry positions the stream at the next entry, so the Read calls below
                    // return only that entry's bytes until they yield 0.
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        string directoryName = "";
                        string pathToZip = "";
                        pathToZip = theEntry.Name;
                        // An entry with no directory part gets "\" as directoryName, and
                        // GetFullPath in IsWithinDirectory normalizes the resulting double
                        // separator.
                        if (pathToZip != "")
                            directoryName = Path.GetDirectoryName(pathToZip) + @"\";
                        string fileName = Path.GetFileName(pathToZip);
                        // Entries whose resolved path falls outside the base, for example a name
                        // containing "..\", are logged and skipped instead of written.
                        if (!IsWithinDirectory(baseFullPath, strDirectory + directoryName + fileName))
                        {
                            LogHelper.WriteLog("解压缩文件跳过无效条目:" + pathToZip);
                            continue;
                        }
                        // Directory entries such as "sub/" have an empty file name, so for them
                        // only the folder is created.
                        Directory.CreateDirectory(strDirectory + directoryName);
                        if (fileName != "")
                        {
                            if ((File.Exists(strDirectory + directoryName + fileName)) || (!File.Exists(strDirectory + directoryName + fileName)))
                            {
                                // File.Create truncates an existing file, so a file extracted
                                // earlier under the same name is overwritten.
                                using (FileStream streamWriter = File.Create(strDirectory + directoryName + fileName))
                                {
                                    // Copies in chunks of up to 2048 bytes until Read returns 0 at
                                    // the end of the current entry.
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
                // The error is logged and rethrown, so StartSetup's handler sees it and returns
                // Error.
                LogHelper.ErrorLog("解压缩文件失败", ex);
                throw;
            }
        }

        private static bool IsWithinDirectory(string baseFullPath, string targetPath)
        {
            string targetFullPath = Path.GetFullPath(targetPath);
            // Case-insensitive prefix test on fully resolved paths, matching Windows path
            // comparison.
            return targetFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }

        
        /// <summary>
        /// 拷贝目录(并覆盖目标目录同名文件)
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        public bool CopyDir(string sourceDirName, string destDirName)
        {
            // Unlike CopyDirectory, this copies the contents of the source straight into the
            // destination and reports failure as false instead of throwing.
            try
            {
                // An empty name makes Substring throw, which the handler below turns into false.
                if (sourceDirName.Substring(sourceDirName.Length - 1) != @"\")
                {
                    sourceDirName = sourceDirName + @"\";
                }
                if (destDirName.Substring(destDirName.Length - 1) != @"\")
                {
                    destDirName = destDirName + @"\";
                }
                //如果源文件夹存在，目标文件夹不存在则创建
                if (Directory.Exists(sourceDirName))
                {
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }
                    //拷贝文件
                    string[] oFiles = Directory.GetFiles(sourceDirName);
                    for (int i = 0; i < oFiles.Length; i++)
                    {
                        string strFile = oFiles[i];
                        File.Copy(strFile, destDirName + Path.GetFileName(strFile), true);
                        // Resetting attributes to Normal clears flags such as read-only copied
                        // from the source, so later overwrites of these files can succeed.
                        File.SetAttributes(destDirName + Path.GetFileName(strFile), FileAttributes.Normal);
                    }
                    //创建该文件夹下的子文件夹,使用递归方式遍历子文件夹内的文件

                    string[] oSubDirs = Directory.GetDirectories(sourceDirName);
                    for (int i = 0; i < oSubDirs.Length; i++)
                    {
                        string strSubDir = oSubDirs[i];
                        string subSourceDirName = strSubDir;
                        // The child's destination is its last path segment appended to the
                        // destination folder, which ends in a backslash.
                        string subDestDirName = destDirName + strSubDir.Substring(strSubDir.LastIndexOf(@"\") + 1);
                        //在子文件夹内递归遍历
                        CopyDir(subSourceDirName, subDestDirName);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure midway leaves the files already copied in place.
                LogHelper.ErrorLog(null, ex);
                return false;
            }
        }

        /// <summary>
        /// 拷贝目录
        /// </summary>
        /// <param name="srcdir">需拷贝的目录</param>
        /// <param name="desdir">拷贝到的目录</param>
        private void CopyDirectory(string srcdir, string desdir)
        {
            // The source folder's own name is kept: copying C:\x\Plugins into C:\Suite produces
            // C:\Suite\Plugins.
            string folderName = Path.GetFileName(srcdir);

            string destfolderdir = desdir + @"\" + folderName;
            // Avoids a doubled separator when desdir already ends with a backslash.
            if (desdir.LastIndexOf(@"\") == (desdir.Length - 1))
            {
                destfolderdir = desdir + folderName;
            }
            if (!Directory.Exists(srcdir))
                return;
            // Returns files and subfolders together; the Directory.Exists test below tells them
            // apart.
            string[] filenames = Directory.GetFileSystemEntries(srcdir);
            foreach (string file in filenames)// 遍历所有的文件和目录
            {
                if (Directory.Exists(file))// 先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                {
                    string currentdir = destfolderdir + @"\" + Path.GetFileName(file);
                    if (!Directory.Exists(currentdir))
                    {
                        Directory.CreateDirectory(currentdir);
                    }
                    // The recursion receives this level's destination folder, so the child's name
                    // is appended again inside the call, giving destfolderdir\child.
                    CopyDirectory(file, destfolderdir);
                }
                else// 否则直接 Copy文件
                {
                    string srcfileName = Path.GetFileName(file);

                    srcfileName = destfolderdir + @"\" + srcfileName;
                    // Created lazily so a folder is only made where a file lands; subfolders are
                    // created in the branch above.
                    if (!Directory.Exists(destfolderdir))
                    {
                        Directory.CreateDirectory(destfolderdir);
                    }

                    // Existing files are overwritten, and destination files with no counterpart in
                    // the source are left in place.
                    File.Copy(file, srcfileName, true);
                }
            }
        }

        /// <summary>
        /// 删除下载文件的压缩包及其压缩目录
        /// </summary>
        private void DelAppTempFiles()
        {
            //压缩包路径
            string zipFilePath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".zip");
            //压缩包解压路径
            string zipFileUnPath = Path.Combine(PathModel.ProductDownloadPath, _appid);
            // Each delete is guarded by an existence check, so calling this again or after a
            // partial cleanup does not throw.
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);
            if (Directory.Exists(zipFileUnPath))
                Directory.Delete(zipFileUnPath, true);
        }

        /// <summary>
        /// 删除下载文件安装临时目录
        /// </summary>
        private void DelAppSetupFolder()
        {
            //升级文件目录1
            DirectoryInfo appfile = new DirectoryInfo(_installPath);
            // Targets the same folder that StartSetup copies into, `<parent of MainPath>\<parent
            // name of _installPath>`, and deletes it recursively.
            DirectoryInfo entFileInfo = new DirectoryInfo(PathModel.MainPath());
            //安装目录
            string fileInstallPath = Path.Combine(entFileInfo.Parent.FullName, appfile.Parent.Name);
            if (Directory.Exists(fileInstallPath))
                Directory.Delete(fileInstallPath, true);
        }

        private void UpdateDKLDB()
        {
            // Every path here is derived from the running process's base directory, not from
            // _installPath.
            string basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            DirectoryInfo dkl_di = new DirectoryInfo(basePath);
            //上层目录 
            string parentDir = dkl_di.Parent.FullName;
            //报表路径 
            string reportDir = parentDir + @"\DataBase\BizInfo\";
            //库路径 
            string dllDir = parentDir + @"\BaseTool\VALMENO.Resource\CheckDatabase.dll";
            DirectoryInfo sbfolders = new DirectoryInfo(reportDir);
            // Each subfolder of DataBase\BizInfo is expected to hold a SYSCONFIG.db.
            DirectoryInfo[] folders = sbfolders.GetDirectories();
            string tp = "";

            // Both branches end in break, so at most the first subfolder is read: a single row
            // supplies tp directly; otherwise the first row with non-empty NSRMC does, and tp
            // stays empty if none has one.
            foreach (DirectoryInfo folder in folders)
            {
                string sqlPath = Path.Combine(folder.FullName, "SYSCONFIG.db");
                AccessOperater operater = new AccessOperater(sqlPath);
                DataSet ds = operater.SelectToDataSet("SELECT NSRMC FROM SI_NSRJBXX", "SI_NSRJBXX");
                if (ds.Tables[0].Rows.Count == 1)
                {
                    tp = ds.Tables[0].Rows[0][0].ToString();
                    break;

                }
                DataRow[] dr = ds.Tables[0].Select("LEN(NSRMC)>0");
                if (dr.Length > 0)
                    tp = dr[0][0].ToString();
                break;
            }

            string credentialsInfo = "";
            // The WSZC.db file in the BizInfo folder supplies credentialsInfo from its first row,
            // or leaves it empty when the table has no rows.
            AccessOperater dkloperater = new AccessOperater(Path.Combine(reportDir, "WSZC.db"));
            DataSet credentialsInfods = dkloperater.SelectToDataSet("SELECT nsrmc FROM SI_NSRJBXX", "SI_NSRJBXX");
            if (credentialsInfods.Tables[0].Rows.Count > 0)
            {
                credentialsInfo = credentialsInfods.Tables[0].Rows[0][0].ToString();
            }

            foreach (DirectoryInfo folder in folders)
            {
                IntPtr region = Marshal.StringToHGlobalAnsi("");
                IntPtr oldVersion = Marshal.StringToHGlobalAnsi(tp);
                IntPtr newVersion = Marshal.StringToHGlobalAnsi(credentialsInfo);
                // Per folder, the DLL export is resolved only when compareVersion reports
                // credentialsInfo as greater than tp; an empty value on either side skips it.
                if (compareVersion(tp, credentialsInfo))
                {
                    IntPtr dbPath = Marshal.StringToHGlobalAnsi(folder.FullName + @"\");
                    IntPtr backPath = Marshal.StringToHGlobalAnsi(folder.FullName + @"\backup\" );
                    // Loads CheckDatabase.dll from BaseTool and binds its UpgradeBizDatabase
                    // export to the delegate declared below.
                    DllInvoke invoker = new DllInvoke(dllDir);
                    UpgradeBizDatabase Update = (UpgradeBizDatabase)invoker.Invoke("UpgradeBizDatabase", typeof(UpgradeBizDatabase));
                }
                // Pauses 100 ms after each folder whether or not it matched.
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Returns true only when newVersion is strictly higher, compared numerically part by part
        /// from the left.
        /// </summary>
        private bool compareVersion(string dbOlderVersion, string newVersion)
        {
            if (dbOlderVersion == string.Empty)
                return false;
            else if (newVersion == string.Empty)
                return false;

            string[] newVersionSplit = newVersion.Split('.');
            string[] dbOlderVersionSplit = dbOlderVersion.Split('.');
            // Example: new "2.1.0" against old "2.0.5" is equal at part 0 and 1 > 0 at part 1,
            // giving true; equal versions fall through to false.
            for (int i = 0; i < newVersionSplit.Length; i++)
            {
                //判断服务不相同，比较版本大小，前面一样，后面不一样可判断版本大小
                if (int.Parse(newVersionSplit[i]) > int.Parse(dbOlderVersionSplit[i]))
                {
                    return true;
                }
                else if (int.Parse(newVersionSplit[i]) < int.Parse(dbOlderVersionSplit[i]))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// StdCall signature for the UpgradeBizDatabase export; the IntPtr arguments are expected
        /// to be ANSI strings allocated with Marshal.StringToHGlobalAnsi.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool UpgradeBizDatabase(IntPtr ptr,IntPtr regionStr, IntPtr oldVer, IntPtr newVer, IntPtr dbPath, IntPtr backPath, bool upgradeMode);

        /// <summary>
        /// StdCall signature for a CheckInfo export taking one pointer argument and returning an
        /// int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CheckInfo(IntPtr ATaxpayerID);


        /// <summary>
        /// 是否存在应用关联强制更新
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool? IsRelationAppForceUpdate(string appid, out string forceUpdateRelAppNames)
        {
            // Returns null when the server info cannot be fetched or a related-app query throws,
            // true when at least one related app must be force-updated, and false otherwise.
            forceUpdateRelAppNames = string.Empty;//应用关联强制更新的应用名称
            AppServerInfoModel appinfo = AppBLLNew.GetNewestAppInfoFromWeb(appid);
            //只要服务器端需要强制更新，则本地需要强制更新
            if (appinfo != null)
            {
                // Related apps are checked only when isRelation is "0" and productRelation holds a
                // comma-separated id list.
                if (appinfo.isRelation == "0" && !string.IsNullOrEmpty(appinfo.productRelation))
                {
                    string[] appids = appinfo.productRelation.Split(',');
                    if (appids.Count() > 0)
                    {
                        List<string> appidsList = appids.ToList();

                        foreach (var item in appidsList)
                        {
                            try
                            {
                                string errormsg;
                                // Each id is queried separately; one that yields no info is logged
                                // and skipped, but any exception aborts the whole check with null.
                                AppServerInfoModel relappinfo = AppBLL.GetOpenAppRole(item, out errormsg);
                                if (relappinfo != null)
                                {
                                    // An app counts as forced only when productUpgrade is "0" and
                                    // isForce is "1".
                                    if (relappinfo.productUpgrade == "0" && relappinfo.isForce == "1")
                                    {
                                        // Names are appended with a leading comma, so two matches
                                        // give ",A,B".
                                        forceUpdateRelAppNames = forceUpdateRelAppNames + "," + relappinfo.productShowName;
                                    }
                                }
                                else
                                {
                                    LogHelper.WriteLog("应用["+item+"]服务端未更新该升级操作");
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.ErrorLog(typeof(AppUpdateBLL).ToString()+"::查询应用是否存在强制更新出错", ex);
                                return null;
                            }
                        }
                        if (!string.IsNullOrEmpty(forceUpdateRelAppNames))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                LogHelper.WriteLog(typeof(AppUpdateBLL).ToString()+"::下载本地软件的服务器数据失败:" + appid);
                return null;
            }
        }
    }
}
