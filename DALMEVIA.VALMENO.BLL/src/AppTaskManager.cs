/*
 * Runs install, update and uninstall jobs for applications, allowing at most one running job per
 * application id and keeping each job's state and progress in a shared, locked dictionary that a
 * rebuilt UI can read back. Each public job method first claims the id through BeginTask and then
 * does all its work synchronously on the caller's thread. Once the claim succeeds, every exit path
 * removes the entry again, either directly, inside DownLoad or in the catch block. Results reach
 * the caller through success, fail and progress callbacks, and the synchronous uninstall overload
 * turns those callbacks into a string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 应用任务管理：安装、更新、卸载。同一应用同时只能有一个任务，
    /// 任务状态和进度保存在此，界面重建时据此恢复。
    /// </summary>
    public class AppTaskManager
    {
        /// <summary>
        /// Created once, eagerly. The private constructor keeps other code from making a second
        /// manager with its own task table.
        /// </summary>
        private static readonly AppTaskManager _instance = new AppTaskManager();

        public static AppTaskManager Instance
        {
            get { return _instance; }
        }

        private AppTaskManager() { }

        /// <summary>
        /// 应用正在运行时询问是否继续（返回false则取消任务）
        /// </summary>
        public delegate bool AppIsRunHandler();

        public delegate void AppTaskSuccessHandler();

        public delegate void AppTaskFailHandler(AppTaskResult res);

        public delegate void AppTaskProgressReportHandler(string msg, long maxvalue, long curvalue);

        /// <summary>
        /// Keyed by application id. It also serves as the lock object for every read and write, so
        /// checks and updates made from different threads do not interleave.
        /// </summary>
        private readonly Dictionary<string, AppTaskStateInfo> _tasks = new Dictionary<string, AppTaskStateInfo>();

        #region 任务状态
        /// <summary>
        /// 获取应用当前任务状态，没有任务时返回null
        /// </summary>
        public AppTaskStateInfo GetAppTaskState(string appid)
        {
            lock (_tasks)
            {
                AppTaskStateInfo info;
                // Returns the stored object itself, so a caller that keeps it sees MaxValue and
                // CurValue change as SetProgress updates them.
                return _tasks.TryGetValue(appid, out info) ? info : null;
            }
        }

        public void SetAppTaskState(string appid, AppTaskStateInfo info)
        {
            lock (_tasks)
            {
                // Overwrites the entry unconditionally, unlike BeginTask, so it can also replace
                // the entry of a task that is running.
                _tasks[appid] = info;
            }
        }

        public void ClearAppTask(string appid)
        {
            lock (_tasks)
            {
                _tasks.Remove(appid);
            }
        }

        /// <summary>
        /// 开始任务，该应用已有任务时返回false
        /// </summary>
        private bool BeginTask(string appid, AppTaskState state)
        {
            lock (_tasks)
            {
                AppTaskStateInfo info;
                // An existing entry blocks the new task only when its state is not Normal; a
                // Normal entry, such as one stored through SetAppTaskState, is simply replaced.
                // Checking and inserting under one lock keeps two callers from both claiming the
                // same id.
                if (_tasks.TryGetValue(appid, out info) && info.TaskState != AppTaskState.Normal)
                {
                    return false;
                }
                _tasks[appid] = new AppTaskStateInfo() { TaskState = state };
                return true;
            }
        }

        /// <summary>
        /// Updates the entry in place. If the task has already been cleared, the report is dropped
        /// instead of creating a new entry.
        /// </summary>
        private void SetProgress(string appid, long maxvalue, long curvalue)
        {
            lock (_tasks)
            {
                AppTaskStateInfo info;
                if (_tasks.TryGetValue(appid, out info))
                {
                    info.MaxValue = maxvalue;
                    info.CurValue = curvalue;
                }
            }
        }

        /// <summary>
        /// 刷新主页面和应用中心的应用列表
        /// </summary>
        public void RefreshAppUI(bool mainPage, bool appCenter_MyApp, bool appCenter_AppStore)
        {
            AppOpenClose.RefreshAppUI(mainPage, appCenter_MyApp, appCenter_AppStore);
        }
        #endregion

        #region 安装
        /// <summary>
        /// 安装应用商店中的应用：下载安装包、解压到主程序旁、记录到本地库并上报服务器。
        /// 本地安装型应用：本机已安装则直接返回其程序路径，否则打开其安装地址。
        /// </summary>
        /// <param name="relationSetupSuccess">关联应用安装成功（参数为应用ID）</param>
        /// <param name="setupSuccess">安装成功（参数为本地应用程序路径，可为空）</param>
        public void AppSetup(string appid, Action<string> relationSetupSuccess, Action<string> setupSuccess, Action<AppTaskResult> setupFail, Action<string, long, long> progress)
        {
            // A failed claim reports AppTasking and leaves the other task's entry untouched.
            if (!BeginTask(appid, AppTaskState.Setuping))
            {
                Fail(setupFail, AppTaskResultCode.AppTasking, "该应用正在操作中，请稍后");
                return;
            }
            try
            {
                AppInfoModel model = AppBLLNew.GetAppStoreInfoFromMemory(appid);
                if (model == null)
                {
                    ClearAppTask(appid);
                    Fail(setupFail, AppTaskResultCode.ServerConfigError, "应用商店中没有该应用的信息");
                    return;
                }

                // Local-install apps are not downloaded. The code looks for an existing executable
                // by shortcut name, install path and registry name.
                if (model.isLocalInstalled == "1")
                {
                    string exePath = new FindLocalExeBLL().Find(model.shortcutName, model.installationPath, model.registryName);
                    // The entry is cleared before either callback runs, so a callback can start a
                    // new task for the same id.
                    ClearAppTask(appid);
                    if (!string.IsNullOrEmpty(exePath))
                    {
                        AddOrgApp(model, AppLocalSetupState.Installed, exePath);
                        setupSuccess?.Invoke(exePath);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(model.AppSetupUrl))
                        {
                            // Process.Start hands the setup address to the shell. The fail
                            // callback then receives the dedicated redirect code with an empty
                            // message, which lets the caller tell this case apart from an error.
                            Process.Start(model.AppSetupUrl);
                        }
                        Fail(setupFail, AppTaskResultCode.跳转到应用自安装界面, "");
                    }
                    return;
                }

                // When the download fails, DownLoad has already cleared the task, so this branch
                // only reports the failure.
                ResultTypeEnum res = DownLoad(appid, model.AppSetupUrl, model.AppSetupMD5, progress);
                if (res != ResultTypeEnum.OK)
                {
                    Fail(setupFail, AppTaskResultCode.Error, "下载安装包失败：" + res);
                    return;
                }

                // Reports 1 of 1 so that progress reads as full while the package is being
                // installed.
                progress?.Invoke("正在安装", 1, 1);
                // StartSetup signals success with the string "1"; any other value is treated as a
                // failure.
                if (new AppSetupBLL(appid, model.InstallPath).StartSetup() != "1")
                {
                    ClearAppTask(appid);
                    Fail(setupFail, AppTaskResultCode.Error, "安装失败");
                    return;
                }

                // The app is recorded before the task is cleared. AddOrgApp does nothing when no
                // user is logged in.
                AddOrgApp(model, AppLocalSetupState.Succ, "");
                ClearAppTask(appid);
                setupSuccess?.Invoke("");
            }
            catch (Exception ex)
            {
                // Any exception in the try ends the task and is reported as Error with the
                // exception's message. This includes one thrown by a success callback, which is
                // then followed by the fail callback.
                LogHelper.ErrorLog("安装应用失败：" + appid, ex);
                ClearAppTask(appid);
                Fail(setupFail, AppTaskResultCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// 下载应用包（进度记入任务状态），失败时结束任务
        /// </summary>
        private ResultTypeEnum DownLoad(string appid, string url, string md5, Action<string, long, long> progress)
        {
            AppDownloadBLL download = new AppDownloadBLL(appid, url, md5);
            // The event supplies (current, total), while SetProgress and the progress callback
            // take the total first, hence the swapped order. The shared state is updated before
            // the caller is told.
            download.DownLoadProgress += (cur, all) =>
            {
                SetProgress(appid, all, cur);
                progress?.Invoke("正在下载", all, cur);
            };
            ResultTypeEnum res = download.StartDownLoad(false);
            if (res != ResultTypeEnum.OK)
            {
                ClearAppTask(appid);
            }
            return res;
        }

        private static void AddOrgApp(AppInfoModel model, AppLocalSetupState state, string localPath)
        {
            // Without login information there is no ORGID to key the local record, so both the
            // local write and the server upload are skipped.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return;
            }
            AppBLL.AddOrUpdateLocalOrgApp(UserAndSoftInfo.loginReturnInfo.ORGID, model.AppID, model.NewVer, state, localPath);
            AppBLL.UploadOrgidAppToServer(model.AppID, model.AppName, model.ShowName, model.NewVer);
        }
        #endregion

        #region 更新
        /// <summary>
        /// 更新应用到内存中记录的最新版本（AppBLLNew.GetAppUpdateInfo_Memory）
        /// </summary>
        public void AppUpdate(string appid, AppIsRunHandler isRun, AppTaskSuccessHandler success, AppTaskFailHandler fail, AppTaskProgressReportHandler progress)
        {
            if (!BeginTask(appid, AppTaskState.Updateing))
            {
                Fail(fail, AppTaskResultCode.AppTasking, "该应用正在操作中，请稍后");
                return;
            }
            try
            {
                // Both the installed record from the local database and the update info held in
                // memory are needed; if either is missing, the task ends as a configuration error.
                AppInfoModel app = AppBLLNew.GetAppInfoFromDB(appid);
                AppUpdateInfoModel info = AppBLLNew.GetAppUpdateInfo_Memory(appid);
                if (app == null || info == null)
                {
                    ClearAppTask(appid);
                    Fail(fail, AppTaskResultCode.ServerConfigError, "没有该应用的更新信息");
                    return;
                }
                // CloseRunningApp returns false only when the app is running and the isRun
                // callback declines, so this branch means the user cancelled.
                if (!CloseRunningApp(appid, app.InstallPath, isRun))
                {
                    ClearAppTask(appid);
                    Fail(fail, AppTaskResultCode.None, "用户取消更新");
                    return;
                }

                // Adapts the delegate-typed progress handler to the Action signature that DownLoad
                // expects.
                ResultTypeEnum res = DownLoad(appid, info.url, info.md5, (msg, max, cur) => progress?.Invoke(msg, max, cur));
                if (res != ResultTypeEnum.OK)
                {
                    Fail(fail, AppTaskResultCode.Error, "下载更新包失败：" + res);
                    return;
                }
                // AppUpdateBLL 从 {appid}.zip 解压
                string zipFile = Path.Combine(PathModel.ProductDownloadPath, appid + ".zip");
                // File.Move throws when the destination already exists, so a zip left over from an
                // earlier run is deleted first.
                if (File.Exists(zipFile))
                {
                    File.Delete(zipFile);
                }
                // The downloaded package is taken from {appid}.dl in the download folder and
                // renamed to {appid}.zip before extraction.
                File.Move(Path.Combine(PathModel.ProductDownloadPath, appid + ".dl"), zipFile);

                progress?.Invoke("正在更新", 1, 1);
                if (new AppUpdateBLL(appid, app.InstallPath).StartSetup() != ResultTypeEnum.OK)
                {
                    ClearAppTask(appid);
                    Fail(fail, AppTaskResultCode.Error, "更新文件失败");
                    return;
                }

                // The new local version is recorded only after the files were replaced
                // successfully.
                AppBLL.UpdateAppVerToLocalDBNew(appid, info.clientVersion);
                ClearAppTask(appid);
                success?.Invoke();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("更新应用失败：" + appid, ex);
                ClearAppTask(appid);
                Fail(fail, AppTaskResultCode.Error, ex.Message);
            }
        }
        #endregion

        #region 卸载
        /// <summary>
        /// 卸载应用：关闭应用、删除应用目录和本地记录、通知服务器
        /// </summary>
        public void AppUnSetup(string appid, string ver, AppIsRunHandler isRun, AppTaskSuccessHandler success, AppTaskFailHandler fail, AppTaskProgressReportHandler progress)
        {
            if (!BeginTask(appid, AppTaskState.UnSetuping))
            {
                Fail(fail, AppTaskResultCode.AppTasking, "该应用正在操作中，请稍后");
                return;
            }
            try
            {
                // If there is no record for this version, the running check is skipped and the
                // uninstall goes ahead anyway.
                AppInfoModel app = AppBLLNew.GetAppInfoFromDB(appid, ver);
                if (app != null && !CloseRunningApp(appid, app.InstallPath, isRun))
                {
                    ClearAppTask(appid);
                    Fail(fail, AppTaskResultCode.None, "用户取消卸载");
                    return;
                }
                string msg = "";
                // The fourth argument of the uninstall progress callback is ignored here. Each
                // report is written into the task state first and then passed on to the caller.
                bool ok = AppUnInstallBLL.UnInstallApp(appid, ref msg, (m, max, cur, par1) =>
                {
                    SetProgress(appid, max, cur);
                    progress?.Invoke(m, max, cur);
                });
                // Cleared before the result callbacks, for both outcomes.
                ClearAppTask(appid);
                if (ok)
                {
                    success?.Invoke();
                }
                else
                {
                    Fail(fail, AppTaskResultCode.Error, msg);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("卸载应用失败：" + appid, ex);
                ClearAppTask(appid);
                Fail(fail, AppTaskResultCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// 同步卸载应用
        /// </summary>
        /// <param name="isForceClose">应用正在运行时是否强制关闭</param>
        /// <returns>成功返回"删除成功"，否则为失败原因</returns>
        public string AppUnSetup(AppInfoModel model, bool isForceClose)
        {
            string result = "";
            // This works because the overload above runs to completion and invokes its callbacks
            // before returning. isRun answers with isForceClose: a running app is closed when it
            // is true, and the call ends with the cancel message when it is false. No progress is
            // wanted, so null is passed.
            AppUnSetup(model.AppID, model.LocalVer, () => isForceClose,
                () => { result = "删除成功"; },
                (AppTaskResult res) => { result = res.ExceptMsg; },
                null);
            return result;
        }
        #endregion

        /// <summary>
        /// 应用运行中时询问并关闭，返回false表示取消
        /// </summary>
        private static bool CloseRunningApp(string appid, string installPath, AppIsRunHandler isRun)
        {
            try
            {
                // With no install path there is nothing to locate, so the app counts as not
                // running.
                if (string.IsNullOrEmpty(installPath) || !AppOpenClose.IsAppRun(appid, installPath))
                {
                    return true;
                }
            }
            catch (InvalidOperationException ex)
            {
                //遍历进程时有进程退出，视为应用未运行
                LogHelper.ErrorLog("检查应用是否运行失败：" + appid, ex);
                return true;
            }
            // A null isRun closes the app without asking.
            if (isRun != null && !isRun())
            {
                return false;
            }
            AppOpenClose.CloseApp(appid, installPath);
            return true;
        }

        /// <summary>
        /// There are two overloads because install takes Action&lt;AppTaskResult&gt; while update
        /// and uninstall take AppTaskFailHandler. Both accept a null callback.
        /// </summary>
        private static void Fail(AppTaskFailHandler fail, AppTaskResultCode code, string msg)
        {
            fail?.Invoke(new AppTaskResult() { ResultCode = code, ExceptMsg = msg });
        }

        private static void Fail(Action<AppTaskResult> fail, AppTaskResultCode code, string msg)
        {
            fail?.Invoke(new AppTaskResult() { ResultCode = code, ExceptMsg = msg });
        }
    }
}
