/*
 * Reads the command-line arguments to learn which program launched this one, then signals, repairs
 * or upgrades a separate updater program. Update is the entry point. The first argument picks
 * Starter and later ones go into StartParam on the shared singleton. Those options decide whether
 * to signal the updater by window message and named pipe, exit, or schedule a background job.
 * After a 20-second delay the job either reinstalls the newest updater package or applies each
 * release in a fetched list, each through StartUpdate's backup, download, MD5 check, unzip and
 * replace stages, rolling back on failure. Other public helpers check file manifests against MD5
 * hashes, repair the desktop shortcut, fill missing orgid values in a local table and launch the
 * starter.
 */
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 负责升级程序的更新
    /// </summary>
    public class MainAppUpdateBLL
    {
        /// <summary>
        /// Created when the class is first touched; Log.WriteLog reads it too, so logging alone
        /// initialises the singleton.
        /// </summary>
        public static readonly MainAppUpdateBLL instance = new MainAppUpdateBLL();
        /// <summary>
        /// A GUID's 36-character text is 8-4-4-4-12 hex groups, so Substring(25) keeps the last 11
        /// hex digits: a GUID ending in -0123456789ab gives 123456789ab, which tells the log lines
        /// of concurrent processes apart.
        /// </summary>
        private string _myProcessID = System.Guid.NewGuid().ToString().Substring(25);
        private MainAppUpdateBLL() { }

        public string MyProcessID
        {
            get { return _myProcessID; }
        }

        #region Win32
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "UpdateWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetDesktopWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        #endregion

        #region Properties

        /// <summary>
        /// 启动器类型
        /// 值为空表示为管理端启动
        /// </summary>
        public StarterType Starter { get; set; }

        /// <summary>
        /// Created lazily on first read and never cleared, so repeated Update calls append to the
        /// same list.
        /// </summary>
        private List<string> _startParam;
        /// <summary>
        /// 启动参数
        /// ck：自检
        /// cls：关闭自身
        /// 值为空表示为管理端启动
        /// </summary>
        public List<string> StartParam
        {
            get
            {
                if (this._startParam == null)
                {
                    this._startParam = new List<string>();
                }
                return this._startParam;
            }
        }

        #region 文件清单文件的位置
        // <summary>
        /// 文件清单文件的位置
        /// </summary>
        public static string AppFileListFilePath
        {
            get
            {
                // Resolves against the executable's base directory, not the working directory that
                // Update logs.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppFileList.xml");
            }
        }
        #endregion

        #endregion

        #region 更新升级程序
        /// <summary>
        /// 更新升级程序及所有组件
        /// </summary>
        /// <param name="args"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Update(string[] args, ref string msg)
        {
            Log.WriteLog("***********************主程序启动****************************");

            Log.WriteLog("工作目录：" + Directory.GetCurrentDirectory());           
  
            if (args.Length > 0)
            {
                Log.WriteLog(string.Format("主程序启动，参数为：{0}", string.Join(",", args)));
            }
            else
            {
                Log.WriteLog("主程序启动，参数为空");
            }

            // An empty argument array is rejected here, before args[0] is read.
            if (args.Length == 0)
            {
                msg = "启动参数错误";
                Log.WriteLog(msg);
                return false;
            }
            // The first argument next picks the starter through ToLower, so 'UpdateApp' and
            // 'UPDATEAPP' both select UpdateApp; any other value sets msg and returns false.
            Log.WriteLog("开始升级程序升级/修复任务");

            //启动方
            if (args[0].ToLower() == "startapp")
            {
                MainAppUpdateBLL.instance.Starter = StarterType.StartApp;
            }
            else if (args[0].ToLower() == "updateapp")
            {
                MainAppUpdateBLL.instance.Starter = StarterType.UpdateApp;
            }
            else if (args[0].ToLower() == "dkl")
            {
                MainAppUpdateBLL.instance.Starter = StarterType.DKL;
            }
            else
            {
                msg = "启动参数错误";
                Log.WriteLog("启动参数第一位错误：" + args[0]);
                return false;
            }

            //功能模块
            for (int i = 1; i < args.Length; i++)
            {
                // Every argument after the first is kept in order, so 'startapp ck handle1234'
                // gives StartParam [ck, handle1234].
                MainAppUpdateBLL.instance.StartParam.Add(args[i]);
            }

            //验证完整性
            bool isRight = true;

            if (isRight)
            {
                Log.WriteLog("自检通过");
                // A DKL start never reaches the ck, cls or update steps below: it either exits or
                // returns true at once.
                if (MainAppUpdateBLL.instance.Starter == StarterType.DKL)
                {
                    Log.WriteLog("启动方为抵扣联，准备向抵扣联发送消息");
                    if (args.Length == 3)
                    {
                        // With exactly three arguments the third is parsed as a decimal window
                        // handle, and Int64.Parse throws on non-numeric text; SendMessage waits
                        // until the target window has handled the message, and then the process
                        // exits with code 1.
                        IntPtr formHandle = new IntPtr(Int64.Parse(args[2]));
                        int res = SendMessage(formHandle, 0X8082, 0, 0);
                        Log.WriteLog(string.Format("向抵扣联发送消息结果：{0}，错误代码：{1}", res, Marshal.GetLastWin32Error()));
                        Environment.Exit(1);
                    }
                    return true;
                }
                // ck is handled before cls, so with both options the updater is signalled first
                // and the process exits afterwards.
                if (MainAppUpdateBLL.instance.StartParam.Contains("ck"))
                {
                    Log.WriteLog("启动参数为校验");

                    // The handle comes from a StartParam entry containing 'handle', e.g.
                    // 'handle65852' yields '65852'; with no such entry only the pipe message below
                    // is sent.
                    string value = GetUpdateAppHandle();
                    if (!string.IsNullOrEmpty(value))
                    {
                        IntPtr formHandle = new IntPtr(Int64.Parse(value));
                        // SendMessage blocks until the updater's window has processed the message;
                        // its return value is only logged.
                        int res = SendMessage(formHandle, 0X9096, 0, 0);
                        Log.WriteLog(string.Format("向升级程序发送Windows消息结果：{0}，代码：{1}", res, Marshal.GetLastWin32Error()));
                    }
                    SendMessageToUpdateApp();
                }

                // Environment.Exit ends the process here, so StartUpdateTask below is skipped.
                if (MainAppUpdateBLL.instance.StartParam.Contains("cls"))
                {
                    Log.WriteLog("启动参数为关闭自身，准备关闭系统");
                    Environment.Exit(1);
                }

                // Schedules the background job and returns at once, so Update reports true while
                // that job is still waiting or running.
                StartUpdateTask();
            }
            else
            {
                // Each path below ends the process with exit code 1: a DKL start exits without a
                // message, and other starts first show a reinstall prompt.
                Log.WriteLog("自检不通过");

                if (MainAppUpdateBLL.instance.Starter == StarterType.DKL)
                {
                    Log.WriteLog("启动方为抵扣联，自检不通过，直接退出");
                    Environment.Exit(1);
                    return false;
                }

                if (MainAppUpdateBLL.instance.Starter == StarterType.StartApp)
                {
                    Log.WriteLog("自检不通过，启动器发起的。程序损坏，请卸载重新安装");
                    MessageBoxHelper.Show("程序损坏，请卸载重新安装。", "提示");
                    Environment.Exit(1);
                }

                if (MainAppUpdateBLL.instance.StartParam.Contains("rpu"))
                {
                    Log.WriteLog("自检不通过，启动参数是修复升级程序，程序损坏，请卸载重新安装");
                    MessageBoxHelper.Show("程序损坏，请卸载重新安装。", "提示");
                    Environment.Exit(1);
                }
                else
                {                                     
                        Log.WriteLog("自检不通过，程序损坏，请卸载重新安装");
                        MessageBoxHelper.Show("程序损坏，请卸载重新安装。", "提示");
                        Environment.Exit(1);                    
                    
                }

            }
            return true;
        }

        /// <summary>
        /// 启动任务来修复升级程序
        /// </summary>
        private static void StartUpdateTask()
        {
            // The updater process is closed synchronously, before the background job is even
            // queued.
            UpdateBLL.CloseUpdateAppProcess();

            Action action = delegate()//修改为异步
            {
                // Waits 20000 ms, i.e. 20 seconds, on the pool thread before choosing a path.
                Thread.Sleep(20000);
                // The choice follows: a StartApp starter or an 'rpu' option reinstalls the newest
                // package through RepairUpdateApp; otherwise the fetched releases are applied in
                // turn.
                Log.WriteLog("开启后台进程：升级程序升级流程");

                //启动方为启动器，则修复升级程序（升级程序无响应，才会走此步）
                if (MainAppUpdateBLL.instance.Starter == StarterType.StartApp)
                {
                    Log.WriteLog("启动方为启动器，则修复升级程序（升级程序无响应，才会走此步）");
                    RepairUpdateApp();
                    return;
                }

                //启动参数为修复升级程序（升级程序有响应，但自检未通过，才会走此步）
                if (MainAppUpdateBLL.instance.StartParam.Contains("rpu"))
                {
                    Log.WriteLog("启动参数为修复升级程序（升级程序有响应，但自检未通过，才会走此步）");
                    RepairUpdateApp();
                    return;
                }

                //升级程序升级流程
                UpdateUpdateAppAll();
            };
            // BeginInvoke queues the delegate on the thread pool; nothing waits for it to finish
            // or reads its outcome.
            action.BeginInvoke(null, null);
        }

        /// <summary>
        /// 修复升级程序
        /// </summary>
        private static void RepairUpdateApp()
        {
            Log.WriteLog("进入修复升级程序流程");
            // Asks the server for the newest full updater package; a null answer logs and stops
            // the repair.
            AppServerInfoModel appServerInfo = AppBLLNew.GetNewestAppInfoFromWeb("DALMEVIA_Update");
            if (appServerInfo == null)//没有最新版本可升级
            {
                Log.WriteLog("获取升级程序完整信息失败！");
                return;
            }

            // Only version, hash and URL are filled in; the stage flags keep whatever a new
            // AppUpdateConfigModel starts with, and StartUpdate uses them to decide which stages
            // to run.
            AppUpdateConfigModel upModel = new AppUpdateConfigModel();
            upModel.Ver = appServerInfo.productVersion;
            upModel.MD5 = appServerInfo.productMd5;
            upModel.Url = appServerInfo.productInstallUrl;

            StartUpdate(upModel);
        }

        /// <summary>
        /// 升级升级程序
        /// 只有现有的升级程序损坏无法使用，才会走此步
        /// </summary>
        private static void UpdateUpdateAppAll()
        {
            Log.WriteLog("进入升级升级程序完整流程");

            //取得升级程序升级信息。无则不用升级。
            List<AppServerInfoModel> lstUpdaApp = UpdateBLL.GetUpdateAppUpdateInfoNew();
            // A null or empty list means there is no updater release to apply.
            if (lstUpdaApp == null || lstUpdaApp.Count == 0)//没有最新版本可升级
            {
                Log.WriteLog("未获取到升级程序升级信息！");
                return;
            }

            bool resultSuccess = true;
            // Releases are applied in list order. The first failed StartUpdate stops the loop and
            // leaves later entries untouched, and its rollback has already run inside StartUpdate.
            foreach (var item in lstUpdaApp)
            {
                AppUpdateConfigModel upModel = new AppUpdateConfigModel();
                upModel.Ver = item.clientVersion;
                upModel.MD5 = item.md5;
                upModel.Url = item.url;
                resultSuccess = StartUpdate(upModel);

                if (resultSuccess == false)//当前更新程序升级失败时，直接退出 
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 发送消息到更新程序
        /// 消息由主程序启动前发起
        /// </summary>
        private static void SendMessageToUpdateApp()
        {
            // Write-only client end of the local pipe 'updateappPipe'; a process serving that pipe
            // must be listening for the message to arrive.
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".",
               "updateappPipe", PipeDirection.Out))
            {
                try
                {
                    Log.WriteLog("准备向升级程序发送消息");
                    // Waits up to 3000 ms for the server; a timeout or any other connect exception
                    // is logged and the method returns without sending.
                    pipeClient.Connect(1000 * 3);
                    Log.WriteLog("连接升级程序管道成功");
                }
                catch (Exception ex)
                {
                    Log.WriteLog("连接升级程序管道超时");
                    return;
                }

                using (StreamWriter writer = new StreamWriter(pipeClient))
                {
                    // Write(int) sends the text '1'; disposing the writer flushes it and closes
                    // the pipe, which ends the stream for the reading side.
                    writer.Write(1);
                    Log.WriteLog("向升级程序发送消息：1");
                }
            }
        }

        /// <summary>
        /// 发送消息到启动程序
        /// </summary>
        private static void SendMessageToStartApp()
        {
            // Same exchange as SendMessageToUpdateApp but on 'startappPipe' with a 2000 ms connect
            // timeout, run on a pool thread so the caller never waits.
            Action action = delegate()
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".",
                   "startappPipe", PipeDirection.Out))
                {
                    try
                    {
                        Log.WriteLog("准备向启动器发送消息");
                        pipeClient.Connect(1000 * 2);
                        Log.WriteLog("连接启动器管道成功");
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLog("连接启动器管道超时");
                        return;
                    }

                    using (StreamWriter writer = new StreamWriter(pipeClient))
                    {
                        writer.Write(1);
                        Log.WriteLog("向启动器发送消息：1");
                    }
                }
            };
            action.BeginInvoke(null, null);
        }

        #region 启动器自检
        private static bool CheckMyself()
        {
            // Every file listed in the base-directory manifest must exist and hash to its MD5
            // value; the first missing file or mismatch returns false.
            string sFileListFilePathName = AppFileListFilePath;
            if (!File.Exists(sFileListFilePathName))
            {
                Log.WriteLog(sFileListFilePathName + "清单文件不存在");
                return false;
            }

            XmlDocument doc = new XmlDocument();
            // Load throws on malformed XML, and that exception is not caught here.
            doc.Load(sFileListFilePathName);
            if (doc.DocumentElement == null) { return false; }

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Each child node must carry Name and MD5 attributes; a node without them, or a
                // non-element node such as an XML comment, makes this lookup throw.
                string fileName = node.Attributes["Name"].Value;
                string md5 = node.Attributes["MD5"].Value;

                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

                if (!File.Exists(path))
                {
                    Log.WriteLog(path + "程序文件不存在");
                    return false;
                }
                string md5temp = Md5ToString.MD5File(path);
                // The comparison is ordinal and case-sensitive, so the manifest must use the same
                // hex letter case that Md5ToString.MD5File produces.
                if (md5temp != md5)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #endregion

        #region StartUpdate
        /// <summary>
        /// 进行升级
        /// </summary>
        private static bool StartUpdate(AppUpdateConfigModel upModel)
        {
            // Each stage below is skipped when its flag is already set, and each success sets the
            // flag and saves the model under the updater's key, so a later run with the saved
            // model resumes after the last finished stage.
            Log.WriteLog(string.Format("开始执行升级任务->V{0}", upModel.Ver));
            UpdateResult updateResult;

            //备份
            if (!upModel.IsBak)
            {
                Log.WriteLog("备份升级程序");
                // BakUpdateApp is called with null; only ResultCode Error counts as failure, and
                // any other code continues.
                updateResult = UpdateBLL.BakUpdateApp(null);
                if (updateResult.ResultCode == ResultCode.Error)
                {
                    Log.WriteLog("备份升级程序失败");
                    UpdateFail(upModel, "升级失败，请重试。");
                    return false;
                }
                upModel.IsBak = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_Update");
                Log.WriteLog("备份升级程序成功");
            }

            //下载
            if (!upModel.IsDownload)
            {
                Log.WriteLog("下载升级包");
                string upFilePath = UpdateBLL.GetAppUpdateZipFilePath("DALMEVIA_Update");
                // The zip path comes from the same key that is later passed to UnZipApp; both
                // callback arguments are null.
                updateResult = UpdateBLL.DownLoadApp(upModel.Url, upFilePath, null, null);
                if (updateResult.ResultCode == ResultCode.Error)
                {
                    Log.WriteLog("下载升级包失败");
                    UpdateFail(upModel, "下载失败，请重试。");
                    return false;
                }
                Log.WriteLog("下载升级包成功");

                //验证Md5
                Log.WriteLog("校验MD5");
                string strMd5 = Md5ToString.MD5File(upFilePath);
                // A mismatch rolls back and leaves IsDownload false, so the next attempt downloads
                // again instead of reusing the file.
                if (strMd5 != upModel.MD5)
                {
                    Log.WriteLog("校验MD5失败");
                    UpdateFail(upModel, "文件校验失败，请重试。");
                    return false;
                }
                upModel.IsDownload = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_Update");
                Log.WriteLog("校验MD5成功");
            }

            //解压
            if (!upModel.IsUnZip)
            {
                Log.WriteLog("解压升级包");
                updateResult = UpdateBLL.UnZipApp("DALMEVIA_Update");
                if (updateResult.ResultCode == ResultCode.Error)
                {
                    Log.WriteLog("解压升级包失败");
                    UpdateFail(upModel, "文件解压失败，请重试。");
                    return false;
                }
                upModel.IsUnZip = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_Update");
                Log.WriteLog("解压升级包成功");
            }

            //替换
            Log.WriteLog("替换文件");
            // Replacement has no skip flag, so it runs on every call that gets this far.
            updateResult = UpdateBLL.SetupUpdateAppUpdate();
            if (updateResult.ResultCode == ResultCode.Error)
            {
                Log.WriteLog(string.Format("替换失败：{0}", updateResult.ExceptMsg));

                UpdateFail(upModel, "安装失败，请重试。");
                return false;
            }
            else
            {
                upModel.IsSetupUpdateFiles = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_Update");
                Log.WriteLog("替换成功");
                Log.WriteLog("主程序收到升级程序回发消息，升级成功");
                // After a successful replace the download folder is removed, the new version is
                // recorded locally and the starter's registry setting is written; none of these
                // results are checked.
                UpdateBLL.DelUpdateFolder("DALMEVIA_Update");
                AppBLL.UpdateAppVerToLocalDBNew("DALMEVIA_Update", upModel.Ver);
                UpdateBLL.SetStartAppRUNASADMINToRegedit();
                return true;
            }
        }
        #endregion
        #region UpdateFail
        /// <summary>
        /// 升级失败
        /// </summary>
        /// <param name="upModel"></param>
        /// <param name="msg"></param>
        private static void UpdateFail(AppUpdateConfigModel upModel, string msg = "升级失败，请重试。")
        {
            // Rollback receives the model with its stage flags as set so far.
            UpdateBLL.RollBackUpdateApp(upModel);
        }
        #endregion

        private static void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Loads the saved config under a different client key and runs StartUpdate on a pool
            // thread; SetupCallback runs when it finishes.
            Func<bool> func = new Func<bool>(delegate()
            {
                AppUpdateConfigModel upModel = UpdateBLL.GetAppUpdateConfigInfo("DALMEVIA_iManager");
                return StartUpdate(upModel);
            });
            func.BeginInvoke(new AsyncCallback(SetupCallback), null);
        }

        private static void SetupCallback(IAsyncResult r)
        {
            // The IAsyncResult from a delegate's BeginInvoke is a Remoting AsyncResult, whose
            // AsyncDelegate gives back the Func<bool> needed for EndInvoke.
            System.Runtime.Remoting.Messaging.AsyncResult ar = r as System.Runtime.Remoting.Messaging.AsyncResult;
            Func<bool> updateSoft = (Func<bool>)ar.AsyncDelegate;
            // EndInvoke completes the call and rethrows on this callback thread any exception
            // StartUpdate threw.
            bool res = updateSoft.EndInvoke(r);
        }

        /// <summary>
        /// 桌面图标菜单改造：检测快捷方式是否带启动器启动，如果不是，则将其修改为启动器启动外挂wpf系统
        /// </summary>
        public static void CheckShortcut()
        {
            // The starter executable's path, used as the target for a new or repointed shortcut.
            string targetPath = UpdateBLL.GetStartAppFilePath();
            //清除之前旧名称的快捷方式
            string oldPath = ShortcutHelper.GetDesktopShortcutTargetPath("E税366");
            // A shortcut under the older name is deleted whenever its target path is non-empty.
            if (!string.IsNullOrEmpty(oldPath))
            {
                ShortcutHelper.DelShortcut("E税366");
            }

            string path = ShortcutHelper.GetDesktopShortcutTargetPath("e企简税");
            // A target that already contains 'StartApp.exe' counts as correct, and nothing
            // changes.
            if (path.Contains("StartApp.exe"))
            {
                return;
            }

            //桌面图标菜单改造
            if (string.IsNullOrEmpty(path))
            {
                // With an empty target a fresh shortcut is created; otherwise the existing one is
                // repointed, and in both cases the desktop is then refreshed.
                ShortcutHelper.CreateShortcutOnDesktop("e企简税", targetPath, null, null);
            }
            else
            {
                ShortcutHelper.SetDesktopShortcutTargetPath("e企简税", targetPath);
            }
            DesktopRefurbish.DeskRef();
        }

        /// <summary>
        /// 更新本地的订阅信息表中租户编号信息
        /// </summary>
        public static void UpdateLocalDBAppOrgid()
        {
            DALMEVIA.DAL.IDAL dalLocal = DALMEVIA.VALMENO.Framework.GlobalManager.instance.GetLocalDAL();

            // Selects each distinct taxid that still has a null orgid in rows whose clientID is
            // neither of the two excluded IDs.
            var objVer = dalLocal.Query("select distinct(taxid) from SubSoftInfo where clientID<>'DALMEVIA_iManager' and clientid<>'DALMEVIA_Update' and orgid is null");
            // A null result or a result with no table ends the method; an empty table just skips
            // the loop.
            if (objVer == null || objVer.Tables.Count == 0) return;

            EnterpriseBLL ybll = new EnterpriseBLL();//增加获取租户信息

            var dt = objVer.Tables[0];
            foreach (System.Data.DataRow item in dt.Rows)
            {
                string taxid = item["taxid"].ToString();
                // One lookup per taxid; when the lookup gives null or an empty orgId the rows stay
                // unchanged and are selected again on the next run.
                CompanyInfoModel  taxinfo = ybll.GetUserOrg(taxid);

                if (taxinfo != null && !string.IsNullOrEmpty(taxinfo.orgId))
                {
                    string strSql;
                    // Single quotes are doubled so values stay inside the SQL literals, e.g. a'b
                    // becomes a''b. The update matches on taxid alone, so it also sets orgid on
                    // rows of the excluded client IDs that share that taxid.
                    strSql = string.Format("update SubSoftInfo set orgid='{0}' where taxid='{1}'", taxinfo.orgId.Replace("'", "''"), taxid.Replace("'", "''"));
                    dalLocal.ExecuteNonQuery(strSql);
                }
            }


        }

        /// <summary>
        /// 通知启动器启动应用程序
        /// </summary>
        public static void RunStartApp()
        {
            UpdateBLL.RunStartApp();
        }

        /// <summary>
        /// 获取升级程序句柄
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateAppHandle()
        {
            // Returns the first StartParam entry containing 'handle' with its first six characters
            // removed, e.g. 'handle394' gives '394', or '' when no entry matches.
            foreach (var item in MainAppUpdateBLL.instance.StartParam)
            {
                if (item.Contains("handle"))
                {
                    return item.Remove(0, 6);
                }
            }
            return "";
        }

        /// <summary>
        /// 升级程序自检
        /// </summary>
        /// <returns></returns>
        public static bool CheckUpdateApp()
        {
            // Same manifest check as CheckMyself but rooted at the updater's folder, and a hash
            // mismatch is logged with both values.
            string sFileListFilePathName = Path.Combine(UpdateBLL.GetUpdateAppRootPath(), "AppFileList.xml");
            if (!File.Exists(sFileListFilePathName))
            {
                Log.WriteLog(sFileListFilePathName + "升级程序清单文件不存在");
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(sFileListFilePathName);
            if (doc.DocumentElement == null) { return false; }

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                string fileName = node.Attributes["Name"].Value;
                string md5 = node.Attributes["MD5"].Value;

                string path = Path.Combine(UpdateBLL.GetUpdateAppRootPath(), fileName);

                if (!File.Exists(path))
                {
                    Log.WriteLog(path + "程序文件不存在");
                    return false;
                }
                string md5temp = Md5ToString.MD5File(path);
                if (md5temp != md5)
                {
                    Log.WriteLog(string.Format("升级程序自检失败，文件{0}的MD5不匹配：[{1}]---[{2}]", fileName, md5, md5temp));
                    return false;
                }
            }

            Log.WriteLog("升级程序通过自检");
            return true;
        }

    }
}
