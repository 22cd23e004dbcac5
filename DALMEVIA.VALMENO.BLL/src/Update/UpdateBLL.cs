/*
 * Upgrades the main program, the upgrade program and individual applications through static
 * methods that download, unpack, back up, copy and roll back files. Each target works in a folder
 * Update\{id} under the main program folder, which holds the downloaded Setup.zip, the unpacked
 * UnZipTmp folder, the Bak backup and the UpdateRecord.xml progress record. For the main program
 * and the upgrade program, these steps are separate public methods whose order the caller sets;
 * rollback copies Bak back and can delete files that Setup recorded as newly added. An application
 * goes through UpdateAppV02 alone, which runs download, MD5 check, unzip, close, backup and copy,
 * and restores the backup if the copy fails. Most failures are logged and returned as an
 * UpdateResult with code Error, and several housekeeping steps only log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.BLL.Update
{
    /// <summary>
    /// 升级引擎：主程序、升级程序及应用的下载、备份、解压、安装、数据库升级和回滚。
    /// 每个升级对象在 主程序目录\Update\{id}\ 下工作：Setup.zip、UnZipTmp、Bak、UpdateRecord.xml。
    /// </summary>
    public class UpdateBLL
    {
        /// <summary>
        /// 磁盘至少需要的剩余空间（字节）
        /// </summary>
        private const long NeedFreeSpace = 200L * 1024 * 1024;

        /// <summary>
        /// 备份主程序时跳过的目录（数据、升级工作目录、升级程序自身、日志）
        /// </summary>
        private static readonly string[] MainAppBakSkipFolders = { "Update", "UpdateApp", "DataBase", "Log", "Logs" };

        /// <summary>
        /// Matches the native export run after the SQL script: stdcall, all strings passed as ANSI
        /// pointers, and, under default marshalling, the bool passed as a 4-byte Windows BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool UpgradeBizDatabase(IntPtr ptr, IntPtr regionStr, IntPtr oldVer, IntPtr newVer, IntPtr dbPath, IntPtr backPath, bool upgradeMode);

        #region 路径
        /// <summary>
        /// Cached on first read. Assigning a value replaces the root for every path built below.
        /// </summary>
        private static string _appRootPath;

        /// <summary>
        /// 主程序目录（InvoiceManager.exe、DataBase、UpdateApp 所在目录）。
        /// 在升级程序中运行时为其上级目录。
        /// </summary>
        public static string AppRootPath
        {
            get
            {
                if (string.IsNullOrEmpty(_appRootPath))
                {
                    DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'));
                    // If the base directory is a folder named UpdateApp (any case), its parent is
                    // the root. For example, C:\App\UpdateApp\ gives C:\App, while C:\App\ stays
                    // C:\App.
                    _appRootPath = string.Equals(di.Name, "UpdateApp", StringComparison.OrdinalIgnoreCase) ? di.Parent.FullName : di.FullName;
                }
                return _appRootPath;
            }
            set { _appRootPath = value; }
        }

        /// <summary>
        /// 升级程序所在目录
        /// </summary>
        public static string GetUpdateAppRootPath()
        {
            return Path.Combine(AppRootPath, "UpdateApp");
        }

        /// <summary>
        /// 启动器的完整路径
        /// </summary>
        public static string GetStartAppFilePath()
        {
            return Path.Combine(AppRootPath, UpdateDefine.StartAppName);
        }

        /// <summary>
        /// 升级对象的工作目录
        /// </summary>
        private static string GetUpdateFolder(string id)
        {
            // Every work folder sits under one Update folder of the main root, which is why
            // MainAppBakSkipFolders excludes Update from the main backup.
            return Path.Combine(Path.Combine(AppRootPath, "Update"), id);
        }

        private static string GetUnZipTmpPath(string id)
        {
            return Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateUnZipTmpFolderName);
        }

        private static string GetBakPath(string id)
        {
            return Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateBakFolderName);
        }

        /// <summary>
        /// 升级包（Setup.zip）的保存路径，目录不存在时创建
        /// </summary>
        public static string GetAppUpdateZipFilePath(string id)
        {
            // Creates the folder so that callers can write to the returned path straight away.
            Directory.CreateDirectory(GetUpdateFolder(id));
            return Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateZipFileName);
        }
        #endregion

        #region 升级信息
        /// <summary>
        /// 从服务器获取主程序从当前版本到最新版本的升级信息（按版本从低到高）。
        /// 获取失败返回null，没有升级返回空列表。
        /// </summary>
        /// <param name="curVer">当前版本，为空时取本地数据库中的主程序版本</param>
        public static List<AppServerInfoModel> GetAppRelationUpdateInfoNew(ref string curVer)
        {
            if (string.IsNullOrEmpty(curVer))
            {
                // An empty version is replaced by the local database value and handed back through
                // ref, so the caller learns which version was queried.
                curVer = AppBLL.GetMainAppVersionNew();
            }
            return GetUpdateInfoFromWeb(UpdateDefine.MainAppID, curVer);
        }

        /// <summary>
        /// 从服务器获取升级程序的升级信息（按版本从低到高）
        /// </summary>
        public static List<AppServerInfoModel> GetUpdateAppUpdateInfoNew()
        {
            string ver = "";
            try
            {
                // The upgrade program's version comes from its T_OrgApp row. If the row is missing
                // or the query fails, the version stays empty and the request is still sent.
                System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query("select AppVer from T_OrgApp where AppID='DALMEVIA_Update'");
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    ver = ds.Tables[0].Rows[0]["AppVer"].ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("读取升级程序版本失败", ex);
            }
            return GetUpdateInfoFromWeb(UpdateDefine.UpdateAppID, ver);
        }

        private static List<AppServerInfoModel> GetUpdateInfoFromWeb(string id, string ver)
        {
            try
            {
                string taxid, orgid;
                // Only orgid from the last login is sent; taxid is read but not used.
                AppBLL.GetLastLoginTaxID(out taxid, out orgid);
                var requestParam = new
                {
                    orgid = orgid,
                    clientVersions = new List<AppVerInfoS>() { new AppVerInfoS() { clientId = id, clientVersion = ver } }
                };
                ReturnDataModel rdm = RequestDataHelper.RequestData("getUpdates", requestParam, 10000);
                // Null means the request failed, which is distinct from the empty list returned
                // when the server has nothing to offer.
                if (rdm == null || rdm.returnCode != "0000")
                {
                    return null;
                }
                if (string.IsNullOrEmpty(rdm.content))
                {
                    return new List<AppServerInfoModel>();
                }
                List<AppServerInfoModel> list = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content) ?? new List<AppServerInfoModel>();
                // Entries without a productId are kept as applying to any target; entries for
                // other ids are dropped.
                return list.FindAll(m => string.IsNullOrEmpty(m.productId) || m.productId == id);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("获取升级信息失败：" + id, ex);
                return null;
            }
        }

        /// <summary>
        /// 保存升级进度记录（UpdateRecord.xml），中断后可从记录处继续
        /// </summary>
        public static void SaveAppUpdateConfigInfo(AppUpdateConfigModel model, string id)
        {
            try
            {
                Directory.CreateDirectory(GetUpdateFolder(id));
                // FileMode.Create replaces the previous record. Errors are only logged, so the
                // caller is not told when the record could not be saved.
                using (FileStream fs = new FileStream(Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateRecordFileName), FileMode.Create))
                {
                    new XmlSerializer(typeof(AppUpdateConfigModel)).Serialize(fs, model);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("保存升级记录失败", ex);
            }
        }

        /// <summary>
        /// 读取升级进度记录，没有记录时返回null
        /// </summary>
        public static AppUpdateConfigModel GetAppUpdateConfigInfo(string id)
        {
            string file = Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateRecordFileName);
            // A missing record and an unreadable record both return null.
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    return (AppUpdateConfigModel)new XmlSerializer(typeof(AppUpdateConfigModel)).Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("读取升级记录失败", ex);
                return null;
            }
        }
        #endregion

        #region 检查
        /// <summary>
        /// 检查主程序所在磁盘剩余空间
        /// </summary>
        /// <param name="msg">空间不足时的提示，充足时为空</param>
        public static bool CheckHardDiskFreeSpace(out string msg)
        {
            msg = string.Empty;
            try
            {
                // Checks the drive that holds the main folder. The limit is 200L*1024*1024 =
                // 209715200 bytes, shown as 200M in the message.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(AppRootPath)));
                if (drive.AvailableFreeSpace < NeedFreeSpace)
                {
                    msg = string.Format("磁盘{0}剩余空间不足{1}M，请清理磁盘后重试。", drive.Name, NeedFreeSpace / 1024 / 1024);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // If the drive cannot be queried, the check passes.
                LogHelper.ErrorLog("检查磁盘剩余空间失败", ex);
            }
            return true;
        }

        /// <summary>
        /// 主程序是否为1.4.0版本（关联第三方应用前的首个版本）
        /// </summary>
        public static bool IsDB140()
        {
            Version ver;
            if (!Version.TryParse(AppBLL.GetMainAppVersionNew(), out ver))
            {
                return false;
            }
            // Version.Build is -1 when the string has only two parts, so both "1.4" and "1.4.0"
            // match, while "1.4.1" and "1.5" do not. An unparsable version returns false.
            return ver.Major == 1 && ver.Minor == 4 && ver.Build <= 0;
        }
        #endregion

        #region 下载、解压
        /// <summary>
        /// 下载升级包
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">保存路径</param>
        /// <param name="progress">进度（百分比）</param>
        /// <param name="downloadProgress">进度（字节）</param>
        public static UpdateResult DownLoadApp(string url, string filePath, AppUnInstallBLL.UpdateProgressHandler progress, AppDownloadBLL.DownLoadProgressDelegate downloadProgress)
        {
            // par1 is null, so the percentage callback receives no extra value.
            return DownLoad(url, filePath, progress, downloadProgress, null);
        }

        private static UpdateResult DownLoad(string url, string filePath, AppUnInstallBLL.UpdateProgressHandler progress, AppDownloadBLL.DownLoadProgressDelegate downloadProgress, object par1)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                // The old file is removed before the request, so a failed request leaves no
                // package at this path.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                // The 30-second timeout covers getting the response; reading the body is governed
                // by ReadWriteTimeout instead.
                request.Timeout = 30000;
                // A configured proxy overrides the default one; without one, the request keeps its
                // default proxy.
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream ns = response.GetResponseStream())
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    // ContentLength is -1 when the server sends no length. The byte callback then
                    // still fires with -1 as the total, and the percentage callback is skipped.
                    long allBytes = response.ContentLength;
                    long curBytes = 0;
                    byte[] buffer = new byte[10240];
                    int size;
                    while ((size = ns.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, size);
                        curBytes += size;
                        if (downloadProgress != null)
                        {
                            downloadProgress(curBytes, allBytes);
                        }
                        if (progress != null && allBytes > 0)
                        {
                            // Integer percentage: 5120 of 20480 bytes gives 5120*100/20480 = 25.
                            // Multiplying before dividing keeps small fractions from becoming 0.
                            progress("正在下载", 100, (int)(curBytes * 100 / allBytes), par1);
                        }
                    }
                }
                return Success();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("下载升级包失败：" + url, ex);
                return Fail("下载升级包失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 解压升级包到 UnZipTmp
        /// </summary>
        public static UpdateResult UnZipApp(string id)
        {
            try
            {
                string zipFile = Path.Combine(GetUpdateFolder(id), UpdateDefine.AppUpdateZipFileName);
                string target = GetUnZipTmpPath(id);
                // The temp folder is emptied first so that files from an earlier package do not
                // mix with this one.
                if (Directory.Exists(target))
                {
                    Directory.Delete(target, true);
                }
                Directory.CreateDirectory(target);
                // The trailing separator makes the prefix check match whole folder names:
                // C:\U\Tmp\ is not a prefix of C:\U\TmpX\a.txt.
                string baseFullPath = Path.GetFullPath(target) + Path.DirectorySeparatorChar;
                using (ZipInputStream zis = new ZipInputStream(File.OpenRead(zipFile)))
                {
                    ZipEntry entry;
                    while ((entry = zis.GetNextEntry()) != null)
                    {
                        // Both slash styles in entry names are mapped to the platform separator
                        // before the path is combined.
                        string name = entry.Name.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
                        string fullPath = Path.GetFullPath(Path.Combine(target, name));
                        // An entry whose resolved path leaves the temp folder, such as ..\x.dll,
                        // aborts the whole unzip with an IOException, which the catch turns into a
                        // failed result.
                        if (!fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("压缩包中的条目路径超出解压目录：" + entry.Name);
                        }
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(fullPath);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                        using (FileStream fs = File.Create(fullPath))
                        {
                            // ZipInputStream yields only the current entry's data, so CopyTo stops
                            // at the end of that entry.
                            zis.CopyTo(fs);
                        }
                    }
                }
                return Success();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("解压升级包失败：" + id, ex);
                return Fail("解压升级包失败：" + ex.Message);
            }
        }
        #endregion

        #region 主程序升级
        /// <summary>
        /// 备份主程序（不含数据库、日志、升级程序和升级工作目录）
        /// </summary>
        public static UpdateResult BakMainApp(AppUnInstallBLL.UpdateProgressHandler progress)
        {
            // The top-level folders in MainAppBakSkipFolders are skipped, so the database and logs
            // are neither backed up nor restored by RollBackMainApp.
            return Bak(AppRootPath, GetBakPath(UpdateDefine.MainAppID), MainAppBakSkipFolders, progress);
        }

        /// <summary>
        /// 将解压后的文件覆盖到主程序目录
        /// </summary>
        /// <param name="lstDelFiles">本次新增的文件，回滚时删除</param>
        public static UpdateResult SetupMainAppUpdate(List<string> lstDelFiles)
        {
            // lstDelFiles collects every destination that did not exist before the copy, so a
            // rollback can delete the files the new version added.
            return Setup(UpdateDefine.MainAppID, AppRootPath, lstDelFiles);
        }

        /// <summary>
        /// 执行升级包中的数据库升级脚本（update.sql，一个事务）及 Upgrade.dll
        /// </summary>
        public static UpdateResult UpdateDB(string id)
        {
            // The SQL script runs first; if it fails, the native upgrade library is not run.
            UpdateResult result = RunSqlFile(Path.Combine(GetUnZipTmpPath(id), UpdateDefine.UpdateSqlFileName));
            if (result.ResultCode != ResultCode.Success)
            {
                return result;
            }
            string dll = Path.Combine(GetUnZipTmpPath(id), UpdateDefine.UpdateDLLFileName);
            if (!File.Exists(dll))
            {
                // Without the library, the SQL step's success is the final result.
                return result;
            }
            try
            {
                AppUpdateConfigModel model = GetAppUpdateConfigInfo(id);
                string dbPath = Path.Combine(AppRootPath, "DataBase") + "\\";
                string backPath = Path.Combine(GetBakPath(id), "DataBase") + "\\";
                UpgradeBizDatabase upgrade = (UpgradeBizDatabase)new DllInvoke(dll).Invoke(UpdateDefine.AfterAppUpdate_APIFuncName, typeof(UpgradeBizDatabase));
                // Arguments in order: no handle; an empty region; the locally stored main version
                // as the old version; the version from the upgrade record as the new version
                // (empty if there is no record); the database folder; its backup inside this
                // target's Bak folder; and upgradeMode set to true.
                bool ok = upgrade(IntPtr.Zero, Marshal.StringToHGlobalAnsi(""), Marshal.StringToHGlobalAnsi(AppBLL.GetMainAppVersionNew()),
                    Marshal.StringToHGlobalAnsi(model == null ? "" : model.Ver), Marshal.StringToHGlobalAnsi(dbPath), Marshal.StringToHGlobalAnsi(backPath), true);
                return ok ? Success() : Fail(UpdateDefine.AfterAppUpdate_APIFuncName + "执行失败");
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("执行数据库升级程序失败", ex);
                return Fail(ex.Message);
            }
        }

        /// <summary>
        /// 执行升级包中的数据库回滚脚本（rollback.sql）
        /// </summary>
        public static UpdateResult RollbackDB(string id)
        {
            return RunSqlFile(Path.Combine(GetUnZipTmpPath(id), UpdateDefine.RollbackSqlFileName));
        }

        private static UpdateResult RunSqlFile(string file)
        {
            if (!File.Exists(file))
            {
                // A missing script counts as success, so packages without database changes go
                // through.
                return Success();
            }
            try
            {
                string sql = File.ReadAllText(file);
                if (!string.IsNullOrEmpty(sql.Trim()))
                {
                    // The whole file is a single element of the batch and runs in one transaction;
                    // whitespace-only files are skipped.
                    GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(new ArrayList() { sql });
                }
                return Success();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("执行数据库脚本失败：" + file, ex);
                return Fail(ex.Message);
            }
        }

        /// <summary>
        /// 回滚主程序：用备份覆盖主程序目录
        /// </summary>
        public static void RollBackMainApp(AppUpdateConfigModel model)
        {
            // With no list, no added files are deleted; only the backup is copied back.
            RollBackMainApp(model, null);
        }

        /// <summary>
        /// 回滚主程序：用备份覆盖主程序目录，并删除本次新增的文件
        /// </summary>
        public static void RollBackMainApp(AppUpdateConfigModel model, List<string> lstDelFiles)
        {
            RollBack(model, GetBakPath(UpdateDefine.MainAppID), AppRootPath, lstDelFiles);
        }

        /// <summary>
        /// 删除登录凭证，新版本需重新登录
        /// </summary>
        public static void DelJWTFile()
        {
            try
            {
                string file = Path.Combine(Path.Combine(AppRootPath, "DataBase"), "libj.dll");
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("删除JWT文件失败", ex);
            }
        }

        /// <summary>
        /// 记录主程序新版本（本地数据库及 LastInfo 的 currentVersion）
        /// </summary>
        public static void SetMainAppVerToRegedit(string ver)
        {
            try
            {
                AppBLL.UpdateMainAppVerToLocalDB(ver);
                // Also stores the version as currentVersion in the last-user settings. Errors in
                // either step are only logged.
                GlobalManager.instance.SetLastUserInfoConfig("currentVersion", ver);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("记录主程序版本失败", ex);
            }
        }

        /// <summary>
        /// 设置启动器以管理员身份运行
        /// </summary>
        public static void SetStartAppRUNASADMINToRegedit()
        {
            try
            {
                // The per-user AppCompatFlags\Layers value RUNASADMIN, keyed by the executable's
                // full path, makes Windows request elevation whenever that file starts.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers"))
                {
                    key.SetValue(GetStartAppFilePath(), "RUNASADMIN");
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("设置启动器管理员权限失败", ex);
            }
        }

        /// <summary>
        /// 停止证书服务，以便覆盖其文件
        /// </summary>
        public static void StopFaxService()
        {
            try
            {
                using (System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(UpdateDefine.FaxServiceName))
                {
                    // Stopping a service that is already stopped would throw, so Stop is called
                    // only otherwise. WaitForStatus gives up after 30 seconds with an exception
                    // that the catch logs, as it does when the service does not exist.
                    if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("停止证书服务失败", ex);
            }
        }

        /// <summary>
        /// 关闭主程序进程
        /// </summary>
        public static void CloseMainAppProcess()
        {
            KillProcess(UpdateDefine.MainAppName);
        }

        /// <summary>
        /// 启动主程序
        /// </summary>
        /// <param name="param">启动参数（启动方）</param>
        public static void RunMainApp(string param)
        {
            StartProcess(Path.Combine(AppRootPath, UpdateDefine.MainAppName), param);
        }
        #endregion

        #region 升级程序升级
        /// <summary>
        /// 关闭升级程序进程
        /// </summary>
        public static void CloseUpdateAppProcess()
        {
            KillProcess(UpdateDefine.UpdateAppName);
        }

        /// <summary>
        /// 备份升级程序
        /// </summary>
        public static UpdateResult BakUpdateApp(AppUnInstallBLL.UpdateProgressHandler progress)
        {
            // No folders are skipped when backing up the upgrade program.
            return Bak(GetUpdateAppRootPath(), GetBakPath(UpdateDefine.UpdateAppID), new string[0], progress);
        }

        /// <summary>
        /// 将解压后的文件覆盖到升级程序目录
        /// </summary>
        public static UpdateResult SetupUpdateAppUpdate()
        {
            // The empty list passed here is discarded, so RollBackUpdateApp deletes no added files
            // and only copies the backup back.
            return Setup(UpdateDefine.UpdateAppID, GetUpdateAppRootPath(), new List<string>());
        }

        /// <summary>
        /// 回滚升级程序
        /// </summary>
        public static void RollBackUpdateApp(AppUpdateConfigModel model)
        {
            RollBack(model, GetBakPath(UpdateDefine.UpdateAppID), GetUpdateAppRootPath(), null);
        }

        /// <summary>
        /// 启动启动器
        /// </summary>
        public static void RunStartApp()
        {
            StartProcess(GetStartAppFilePath(), "");
        }
        #endregion

        #region 应用升级
        /// <summary>
        /// 升级应用：下载、校验、解压、备份、覆盖；覆盖失败时自动回滚。
        /// 成功后保留工作目录（备份），以便调用方在新版本无法启动时回滚。
        /// </summary>
        public static UpdateResult UpdateApp(string appid, string ver, string installPath, string url, string md5, AppUnInstallBLL.UpdateProgressHandler progress)
        {
            // par1 is null, so progress callbacks get no extra value.
            return UpdateAppV02(appid, ver, installPath, url, md5, progress, null);
        }

        /// <summary>
        /// 升级应用，进度回调带上 par1
        /// </summary>
        public static UpdateResult UpdateAppV02(string appid, string ver, string installPath, string url, string md5, AppUnInstallBLL.UpdateProgressHandler progress, object par1)
        {
            LogHelper.WriteLog(string.Format("开始升级应用{0}到{1}", appid, ver));
            // Uses the same Update\{appid} work folder layout as the main program.
            string zipFile = GetAppUpdateZipFilePath(appid);
            UpdateResult result = DownLoad(url, zipFile, progress, null, par1);
            if (result.ResultCode != ResultCode.Success)
            {
                return result;
            }
            // The MD5 is compared case-insensitively, and an empty md5 skips the check.
            if (!string.IsNullOrEmpty(md5) && !string.Equals(Md5ToString.MD5File(zipFile), md5, StringComparison.OrdinalIgnoreCase))
            {
                return Fail("文件校验失败");
            }
            // Stages 1 to 4 of 4 cover unzip, close, backup and install; the download before them
            // reports its own percentages.
            Report(progress, "正在解压", 4, 1, par1);
            result = UnZipApp(appid);
            if (result.ResultCode != ResultCode.Success)
            {
                return result;
            }
            Report(progress, "正在关闭应用", 4, 2, par1);
            try
            {
                // An InvalidOperationException while listing processes is logged and the upgrade
                // continues.
                AppOpenClose.CloseApp(appid, installPath ?? "");
            }
            catch (InvalidOperationException ex)
            {
                //遍历进程时有进程退出
                LogHelper.ErrorLog("关闭应用失败：" + appid, ex);
            }

            // Apps live in the parent of the main program folder. Only the app's first-level
            // folder, taken from installPath, is backed up, into Bak\{folder}.
            string appsRoot = GetAppsRootPath();
            string folder = GetAppFolderName(installPath);
            Report(progress, "正在备份", 4, 3, par1);
            result = Bak(Path.Combine(appsRoot, folder), Path.Combine(GetBakPath(appid), folder), new string[0], null);
            if (result.ResultCode != ResultCode.Success)
            {
                return result;
            }
            Report(progress, "正在安装", 4, 4, par1);
            try
            {
                // Each top-level entry of the unpacked package is copied into the apps root, so
                // the package is expected to hold the app's folder at its top level.
                foreach (string entry in Directory.GetFileSystemEntries(GetUnZipTmpPath(appid)))
                {
                    string dest = Path.Combine(appsRoot, Path.GetFileName(entry));
                    if (Directory.Exists(entry))
                    {
                        CopyFolder(entry, dest, null, null);
                    }
                    else
                    {
                        File.Copy(entry, dest, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("覆盖应用文件失败：" + appid, ex);
                // Only a copy failure triggers the automatic restore; every earlier failure
                // returns before any file in the app folder has changed.
                UpdateAppRollback(appid, installPath);
                return Fail("覆盖应用文件失败：" + ex.Message);
            }
            // The work folder and its backup are kept after success and are removed only by
            // DelUpdateFolder.
            return Success();
        }

        /// <summary>
        /// 用备份恢复应用目录
        /// </summary>
        public static void UpdateAppRollback(string appid, string installPath)
        {
            string folder = GetAppFolderName(installPath);
            string bak = Path.Combine(GetBakPath(appid), folder);
            // Does nothing when there is no folder name or no backup.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(bak))
            {
                return;
            }
            string appFolder = Path.Combine(GetAppsRootPath(), folder);
            if (Directory.Exists(appFolder))
            {
                // The current folder is deleted first so that files added by the new version do
                // not survive the restore.
                Directory.Delete(appFolder, true);
            }
            CopyFolder(bak, appFolder, null, null);
        }

        /// <summary>
        /// 应用安装在主程序目录的上级目录中
        /// </summary>
        private static string GetAppsRootPath()
        {
            return new DirectoryInfo(PathModel.MainPath()).Parent.FullName;
        }

        /// <summary>
        /// 应用安装路径的第一级目录，如 AppX\bin\a.exe 为 AppX
        /// </summary>
        private static string GetAppFolderName(string installPath)
        {
            if (string.IsNullOrEmpty(installPath))
            {
                return "";
            }
            int index = installPath.IndexOf("\\");
            // Example: AppX\bin\a.exe gives AppX. A path without a backslash is resolved by
            // DirectoryInfo, and the name of its parent folder is used instead.
            return index > -1 ? installPath.Substring(0, index) : new DirectoryInfo(installPath).Parent.Name;
        }
        #endregion

        /// <summary>
        /// 删除升级工作目录
        /// </summary>
        public static void DelUpdateFolder(string id)
        {
            try
            {
                string folder = GetUpdateFolder(id);
                if (Directory.Exists(folder))
                {
                    // This removes the backup as well, so no rollback is possible afterwards.
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("删除升级目录失败：" + id, ex);
            }
        }

        #region 文件操作
        private static UpdateResult Bak(string source, string bak, string[] skipFolders, AppUnInstallBLL.UpdateProgressHandler progress)
        {
            try
            {
                if (Directory.Exists(bak))
                {
                    // The old backup is removed so the new one holds only current files. A missing
                    // source gives an empty backup and still succeeds.
                    Directory.Delete(bak, true);
                }
                Directory.CreateDirectory(bak);
                if (Directory.Exists(source))
                {
                    CopyFolder(source, bak, skipFolders, progress);
                }
                return Success();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("备份失败：" + source, ex);
                return Fail("备份失败：" + ex.Message);
            }
        }

        private static UpdateResult Setup(string id, string target, List<string> lstDelFiles)
        {
            string source = GetUnZipTmpPath(id);
            try
            {
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    // Relative path inside the temp folder: Tmp\bin\a.dll gives bin\a.dll.
                    string rel = file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, '\\', '/');
                    // The scripts and the upgrade library are matched only at the top level, so
                    // UpdateDB can use them but they are never copied into the target.
                    if (rel == UpdateDefine.UpdateSqlFileName || rel == UpdateDefine.RollbackSqlFileName || rel == UpdateDefine.UpdateDLLFileName)
                    {
                        continue;
                    }
                    string dest = Path.Combine(target, rel);
                    // Checked before the copy, since afterwards every file would look
                    // pre-existing.
                    if (!File.Exists(dest) && lstDelFiles != null)
                    {
                        lstDelFiles.Add(dest);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.Copy(file, dest, true);
                    // Resetting the attributes clears read-only, so later updates or rollbacks can
                    // overwrite the file.
                    File.SetAttributes(dest, FileAttributes.Normal);
                }
                return Success();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("安装升级文件失败：" + id, ex);
                return Fail("安装升级文件失败：" + ex.Message);
            }
        }

        private static void RollBack(AppUpdateConfigModel model, string bak, string target, List<string> lstDelFiles)
        {
            try
            {
                // A rollback needs a record saying a backup was made (IsBak) and the backup folder
                // itself; otherwise it returns without a word. Errors are logged, not thrown.
                if (model == null || !model.IsBak || !Directory.Exists(bak))
                {
                    return;
                }
                if (lstDelFiles != null)
                {
                    foreach (string file in lstDelFiles)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
                // The backup is copied over the target without deleting it first, unlike
                // UpdateAppRollback, so only the listed added files disappear.
                CopyFolder(bak, target, null, null);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("回滚失败：" + target, ex);
            }
        }

        /// <summary>
        /// 复制目录（覆盖同名文件），跳过源目录下第一级的 skipFolders
        /// </summary>
        private static void CopyFolder(string source, string dest, string[] skipFolders, AppUnInstallBLL.UpdateProgressHandler progress)
        {
            // Files are listed recursively up front so that the progress total is known.
            string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            int i = 0;
            foreach (string file in files)
            {
                i++;
                // Trimming the source's trailing separator keeps the relative path correct whether
                // or not the caller passed one.
                string rel = file.Substring(source.TrimEnd('\\', '/').Length).TrimStart(Path.DirectorySeparatorChar, '\\', '/');
                string first = rel.Split(Path.DirectorySeparatorChar, '\\', '/')[0];
                // Only first-level folders are skipped: Log\a.txt is skipped, a top-level file
                // named Log is copied because rel equals first, and Data\Log\b.txt is copied.
                if (skipFolders != null && rel != first && Array.Exists(skipFolders, s => string.Equals(s, first, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                string target = Path.Combine(dest, rel);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
                File.SetAttributes(target, FileAttributes.Normal);
                // Reports after each file, for example 3 of 120, labelled as backup even during a
                // restore.
                Report(progress, "正在备份", files.Length, i, null);
            }
        }

        private static void Report(AppUnInstallBLL.UpdateProgressHandler progress, string msg, int max, int cur, object par1)
        {
            if (progress != null)
            {
                progress(msg, max, cur, par1);
            }
        }

        private static void KillProcess(string exeName)
        {
            // The current process is excluded so that a process with the same name never kills
            // itself.
            int myId = Process.GetCurrentProcess().Id;
            foreach (Process p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
            {
                try
                {
                    if (p.Id != myId)
                    {
                        p.Kill();
                        // Waits up to 5 seconds per process. A failure on one process is logged
                        // and the others are still tried.
                        p.WaitForExit(5000);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("关闭进程失败：" + exeName, ex);
                }
            }
        }

        private static void StartProcess(string file, string args)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(file, args);
                // The working directory is the program's own folder, so its relative paths resolve
                // there. Start errors are only logged.
                info.WorkingDirectory = Path.GetDirectoryName(file);
                Process.Start(info);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("启动程序失败：" + file, ex);
            }
        }

        private static UpdateResult Success()
        {
            // Success carries an empty message, so callers test ResultCode rather than the text.
            return new UpdateResult() { ResultCode = ResultCode.Success, ExceptMsg = "" };
        }

        private static UpdateResult Fail(string msg)
        {
            return new UpdateResult() { ResultCode = ResultCode.Error, ExceptMsg = msg };
        }
        #endregion
    }
}
