/*
 * Finds, starts, switches to and kills external client apps, and loads their logos. The static
 * _dicApp map (app ID to process name) is filled when an app is started through RunApp or the
 * model overload of OpenAppFullNew, and the close methods read it. Closing kills processes matched
 * by that map or by the exe name taken from an install path, then kills the processes listed in
 * the app's closeProcess setting. Opening by ID runs OpenAppFullNew, then OpenAppV1_3_Min,
 * OpenApp_Step10 and BeginRunApp; the start parameters are fetched on a thread-pool thread, and
 * GetStartParamCallback builds the command line, writes the taxpayer change file and calls RunApp.
 * Work done off the UI thread reaches the UI through Application.Current.Dispatcher.Invoke, which
 * blocks until the UI thread finishes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using System.Diagnostics;
using System.Linq;
using DALMEVIA.VALMENO.Common.Library;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 应用启动业务
    /// </summary>
    public class AppOpenClose
    {
        //for Import NAMES
        private const int SW_HIDE = 0;
        /// <summary>
        /// These values are the Win32 ShowWindow command codes.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_RESTORE = 9;
        private const int SW_SHOWDEFAULT = 10;

        #region 属性
        /// <summary>
        /// 进程集
        /// KEY为应用ID;VALUE为进程名称
        /// </summary>
        private static Dictionary<string, string> _dicApp = new Dictionary<string, string>();

        /// <summary>
        /// Callbacks that receive the app ID. OpenAppFullNew calls the update callback when the
        /// user accepts an upgrade, and OpenAppV1_3_Min calls the power-change callback when the
        /// open dialog reports a permission change.
        /// </summary>
        public delegate void NeedSetupHandler(string appid);
        public delegate void NeesUpdateHandler(string appid);
        public delegate void PowerChangeHandler(string appid);
        #endregion

        #region 事件
        /// <summary>
        /// 开始读取服务端启动参数时引发该事件
        /// </summary>
        public static event System.Action ReadStartParamBegined;
        /// <summary>
        /// 完成读取服务端启动参数时引发该事件
        /// </summary>
        public static event System.Action ReadStartParamComplated;
        #endregion

        #region 业务方法
        /// <summary>
        /// 关闭所有相关的应用
        /// </summary>
        public static void CloseAllApp()
        {
            //根据进程名称关闭进程
            Process[] ps = Process.GetProcesses();

            // Every running process is checked against the values in _dicApp. A process named
            // CEFMainPage is skipped even if the map holds that name.
            foreach (Process p in ps)
            {
                if (p.ProcessName != "CEFMainPage")
                {
                    try
                    {
                        // ContainsValue scans the whole map for each process. The name must match
                        // exactly, including case.
                        if (_dicApp.ContainsValue(p.ProcessName))
                        {
                            p.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A kill that fails, for example on access denied or on a process that has
                        // already exited, is logged, and the loop goes on to the next process.
                        LogHelper.ErrorLog(null, ex);
                    }
                }
            }

            //关闭应用配置的所有其它关联应用
            foreach (KeyValuePair<string, string> kv in _dicApp)
            {
                // The second pass kills, for each tracked app ID, the extra processes named in
                // that app's stored closeProcess setting. Entries are not removed from _dicApp
                // here, so the map still lists the closed apps afterwards.
                if (!kv.Equals(default(KeyValuePair<string, string>)) && !string.IsNullOrEmpty(kv.Key))
                {
                    // This overload looks the app up in the local DB by ID. Its errors are logged
                    // inside it, so one app's failure does not stop the others.
                    KillNeedCloseProcess(kv.Key);
                }
            }
        }

        /// <summary>
        /// 关闭指定应用
        /// 根据应用ID
        /// </summary>
        /// <param name="clientid">应用ID</param>
        public static void CloseApp(string clientid)
        {
            // Only IDs recorded at launch are known. For any other ID the method returns at once
            // and does not touch the closeProcess setting either.
            if (!_dicApp.ContainsKey(clientid))
            {
                return;
            }

            // The stored name is the one read from the started Process, and the comparison below
            // is exact and case-sensitive, unlike IsProcessOf.
            string procName = _dicApp[clientid];
            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                if (process.ProcessName == procName)
                {
                    // Kill is not wrapped in a try here. One failure ends the method before the
                    // related processes are killed and before the pause.
                    process.Kill();
                }
            }

            //关闭应用配置的所有其它关联应用
            KillNeedCloseProcess(clientid);

            // Kill does not wait for the process to exit. The one-second pause on the caller's
            // thread gives the processes time to end before the caller goes on.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// 关闭指定应用
        /// 根据应用ID和应用安装路径
        /// </summary>
        /// <param name="clientid">应用ID</param>
        /// <param name="installPath">应用运行的程序的路径</param>
        public static void CloseApp(string clientid, string installPath)
        {
            // Takes the part after the last backslash as the exe name, e.g. "0\\abc\\run.exe"
            // gives "run.exe". A null installPath throws NullReferenceException.
            string procName = installPath.Split('\\')[installPath.Split('\\').Length - 1];
            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                if (IsProcessOf(procName, process))
                {
                    // Matching is by exe name only, so every process with that name is killed,
                    // wherever its file is.
                    process.Kill();
                }
            }

            //关闭应用配置的所有其它关联应用
            KillNeedCloseProcess(clientid);

            // Same one-second pause as the ID-only overload.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// 关闭指定应用
        /// 根据应用ID和应用安装路径
        /// </summary>
        /// <param name="model"></param>
        /// <param name="installPath">应用运行的程序的路径</param>
        public static void CloseApp(AppInfoModel model, string installPath)
        {
            // Same matching as the overload above. The related-process list, however, comes from
            // the model passed in, not from a DB lookup.
            string procName = installPath.Split('\\')[installPath.Split('\\').Length - 1];
            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                if (IsProcessOf(procName, process))
                {
                    process.Kill();
                }
            }

            //关闭应用配置的所有其它关联应用
            KillNeedCloseProcess(model);

            // This overload pauses for two seconds before returning.
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Whether the process runs the given exe: its name is the exe's file name without the
        /// extension, in any case.
        /// </summary>
        private static bool IsProcessOf(string exeName, Process process)
        {
            // Example: exeName "Run.EXE" gives "Run", which matches a process named "run" because
            // case is ignored.
            return string.Equals(Path.GetFileNameWithoutExtension(exeName), process.ProcessName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 应用是否正在运行
        /// </summary>
        /// <param name="clientid"></param>
        /// <returns></returns>
        public static bool IsAppRun(string clientid, string installPath)
        {
            // Finds processes by exe name first, then confirms that the process's main module path
            // contains installPath. A same-named exe found elsewhere does not count, and the scan
            // goes on.
            string procName = installPath.Split('\\')[installPath.Split('\\').Length - 1];
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (IsProcessOf(procName, process))
                {
                    //根据客户端填写的安装程序安装路径定位
                    if (string.IsNullOrEmpty(installPath))
                        return true;
                    // Reading MainModule can throw, for example for an elevated process or one of
                    // a different bitness.
                    try
                    {
                        // A substring test. With installPath "0\\abc\\run.exe", a process at
                        // "D:\\Client\\0\\abc\\run.exe" counts as this app.
                        if (process.MainModule.FileName.Contains(installPath))
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // A matching process whose path cannot be read is treated as running. The
                        // open flow then reports "already running" instead of starting a second
                        // copy.
                        return true;
                    }
                }
            }
            // No process matched both the name and the path.
            return false;
        }

        /// <summary>
        /// 应用安装路径对应的文件夹是否存在
        /// </summary>
        /// <param name="installPath">如果安装路径开头有不是盘符的起始字符(如/或\\等)，则会默认写到主程序目录下</param>
        /// <returns></returns>
        public static bool AppInstallDirExist(string installPath)
        {
            try
            {
                // Checks only the first folder of installPath, resolved under the parent of the
                // main program folder. Example: MainPath "D:\\Client\\Main" and installPath
                // "0\\abc\\run.exe" check whether "D:\\Client\\0" exists.
                int splitIndex = installPath.IndexOf("\\");
                if (splitIndex > -1)//如果路径中包含\，则取盘符文件夹
                {
                    string appInstallDisk = installPath.Substring(0, splitIndex);
                    DirectoryInfo root = new DirectoryInfo(PathModel.MainPath());
                    if (!Directory.Exists(Path.Combine(root.Parent.FullName, appInstallDisk)))
                        return false;
                }
                else//取\0\guid
                {
                    // With no backslash, DirectoryInfo resolves installPath against the current
                    // directory, and the name of its parent folder is looked up under the main
                    // folder's parent.
                    DirectoryInfo info = new DirectoryInfo(installPath);
                    DirectoryInfo root = new DirectoryInfo(PathModel.MainPath());
                    if (!Directory.Exists(Path.Combine(root.Parent.FullName, info.Parent.Name)))
                        return false;
                }
            }
            catch
            {
                // Any exception, such as one from a null path or a missing parent, reaches the
                // caller unchanged.
                throw;
            }

            return true;
        }

        /// <summary>
        /// 安装包路径(需要包括根目录)
        /// 自兼容两种情况
        /// </summary>
        /// <param name="installpath"></param>
        /// <returns></returns>
        public static string GetDirectoryByInstallpath(string installpath)
        {
            try
            {
                // Relative install paths are resolved against the parent of the main program
                // folder, the same base that AppInstallDirExist uses.
                DirectoryInfo MainPageInfo = new DirectoryInfo(PathModel.MainPath());

                // If installpath is already rooted, Path.Combine returns it unchanged. Both
                // relative and absolute install paths therefore work here.
                FileInfo fileInfo = new FileInfo(Path.Combine(MainPageInfo.Parent.FullName, installpath));

                // Returns the folder that holds the exe. Example: parent "D:\\Client" and
                // "0\\abc\\run.exe" give "D:\\Client\\0\\abc".
                return fileInfo.DirectoryName;
            }

            catch (Exception ex)
            {
                // Logs and then throws again, so callers such as GetFullFilePath see the failure.
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetDirectoryByInstallpath", ex);
                throw ex;
            }
        }
        #endregion

        #region 独立业务方法
        /// <summary>
        /// 获取应用logo
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="productIconUrl"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetAppLogo(string appid, string productIconUrl)
        {
            // A case-sensitive substring test for a known image extension anywhere in the URL.
            // Without one, the default logo is used and no request is made.
            if (!productIconUrl.Contains(".png")
                && !productIconUrl.Contains(".bmp")
                && !productIconUrl.Contains(".jpg")
                && !productIconUrl.Contains(".jpeg")
                && !productIconUrl.Contains(".ico"))
            {
                LogHelper.WriteLog(appid + "应用未设置图标,这里使用默认图标来显示");
                return GetDefalutAppLogo();
            }
            try
            {
                // The Uri constructor throws for relative or malformed strings. The catch below
                // then returns the default logo.
                Uri uri = new Uri(productIconUrl);
                string[] Segments = uri.Segments;
                if (Segments.Length > 0)
                {
                    // The last path segment becomes the cache file name, e.g. ".../icons/a1.png"
                    // gives "a1.png". A query string is not part of Segments.
                    string logoFileName = Segments[Segments.Length - 1];
                    // The first step is the local cache under Resource\applogo.
                    System.Windows.Media.ImageSource imageSource = GetAppLogo(logoFileName);
                    if (imageSource == null)
                    {
                        // On a cache miss the file is downloaded under that name and read again.
                        // If it is still unreadable, the default logo is returned.
                        DownLoadAppLogo(productIconUrl, logoFileName);
                        imageSource = GetAppLogo(logoFileName);
                        if (imageSource == null)
                        {
                            return GetDefalutAppLogo();
                        }
                    }
                    else
                    {
                        return imageSource;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetAppLogo" + "   加载本地缓存图标", ex);
                return GetDefalutAppLogo();
            }
            // Reached after a successful download has filled the cache. The image is then created
            // directly from the web URL.
            try
            {
                // BitmapFrame.Create with an absolute URI loads the image from its web location.
                BitmapFrame frame = BitmapFrame.Create(new Uri(productIconUrl, UriKind.Absolute));
                // A frame without metadata is treated as unusable, and the default logo is
                // returned instead.
                if (frame.Metadata != null)
                {
                    return frame;
                }
                else
                {
                    return GetDefalutAppLogo();
                }
            }
            catch (UriFormatException)
            {
                // Logged as a bad web path for this app ID, without a stack trace.
                LogHelper.WriteLog(appid + "应用图标的WEB路径不正确");

                return GetDefalutAppLogo();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetAppLogo", ex);

                return GetDefalutAppLogo();
            }
        }

        /// <summary>
        /// 获取axd logo
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetDefalutAppLogo()
        {

            try
            {
                // A fixed file under the program's base folder. When it is missing or fails to
                // load the result is null, so GetAppLogo can also return null.
                string path = AppDomain.CurrentDomain.BaseDirectory + @"Resource\applogo\default.png";

                if (File.Exists(path))
                {
                    return System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(path, System.UriKind.Absolute));
                }

                LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetDefalutAppLogo，默认图标不存在");

                return null;
            }

            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetDefalutAppLogo", ex);

                return null;
            }
        }

        /// <summary>
        /// 获取应用logo
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetAppLogo(string logoFileName)
        {

            try
            {
                // The cache file is addressed only by its file name. Null means either not cached
                // or not decodable; only exceptions are logged.
                string path = AppDomain.CurrentDomain.BaseDirectory + @"Resource\applogo\" + logoFileName;
                if (File.Exists(path))
                {
                    return System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(path, System.UriKind.Absolute));
                }
                return null;
            }

            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetAppLogo", ex);
                return null;
            }
        }


        /// <summary>
        /// 下载应用logo
        /// </summary>
        /// <param name="url"></param>
        /// <param name="logoFileName"></param>
        private static void DownLoadAppLogo(string url, string logoFileName)
        {

            try
            {
                // Copies the response in 10 KB chunks.
                int BufferSize = 1024 * 10;
                // Writes to a file with a "tmp" suffix first and renames it only after the stream
                // ends, so the cache name never points at a partial file.
                string FilePhysicalPathTmp = AppDomain.CurrentDomain.BaseDirectory + @"Resource\applogo\" + logoFileName + "tmp";
                string FilePhysicalPath = AppDomain.CurrentDomain.BaseDirectory + @"Resource\applogo\" + logoFileName;
                using (FileStream outputStream = new FileStream(FilePhysicalPathTmp, FileMode.Create))
                {
                    HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
                    // The configured proxy is used when the helper returns one; otherwise the
                    // request's default proxy stays.
                    WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                    if (proxy != null)
                    {
                        myReq.Proxy = proxy;
                    }
                    HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                    // The body is read from the response returned by this call.
                    using (Stream inputStream = myReq.GetResponse().GetResponseStream())
                    {
                        int bytesRead = 0;
                        byte[] buffer = new byte[BufferSize];
                        bytesRead = inputStream.Read(buffer, 0, BufferSize);
                        // Read returns 0 at end of stream, which ends the copy.
                        while (bytesRead > 0)
                        {
                            outputStream.Write(buffer, 0, bytesRead);
                            bytesRead = inputStream.Read(buffer, 0, BufferSize);
                        }
                    }
                }
                if (File.Exists(FilePhysicalPathTmp))
                {
                    // File.Move fails if the target exists. That target exists only when the cache
                    // already had the logo, and then no download is made.
                    File.Move(FilePhysicalPathTmp, FilePhysicalPath);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. GetAppLogo then finds no cache file and falls back to
                // the default logo.
                LogHelper.ErrorLog("AppOpenClose.DownLoadAppLogo", ex);
            }
        }

        /// <summary>
        /// 获取首页添加应用图标
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetHomeAddAppLogo()
        {

            try
            {
                // A fixed system image. Null is returned when it is missing or fails to load.
                string path = AppDomain.CurrentDomain.BaseDirectory + "Resource\\system\\home_addapp.png";

                if (File.Exists(path))
                {
                    return System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(path, System.UriKind.Absolute));
                }

                LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetHomeAddAppLogo，默认图标不存在");

                return null;
            }

            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetHomeAddAppLogo", ex);

                return null;
            }
        }

        /// <summary>
        /// 获取启动参数
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appVer"></param>
        private static void BeginRunApp(string appid, string appVer, string startType, string updaterWinHandle, string installPath)
        {
            // BeginInvoke on a delegate runs GetStartParam on a thread-pool thread and returns at
            // once. GetStartParamCallback then handles the result on that pool thread.
            Func<string, string, StartParameter> d = GetStartParam;
            // The callback reads this state by position and requires exactly four entries in this
            // order: app ID, start type, window handle, install path.
            string[] arr = { appid, startType, updaterWinHandle, installPath };
            d.BeginInvoke(appid, appVer, GetStartParamCallback, arr);
        }

        /// <summary>
        /// 获取启动参数
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appVer"></param>
        /// <returns></returns>
        private static StartParameter GetStartParam(string appid, string appVer)
        {
            // Raised on the pool thread, so handlers that touch the UI must marshal to it
            // themselves.
            if (ReadStartParamBegined != null)
            {
                ReadStartParamBegined();
            }
            // The request to the server starts one second after the begin event.
            Thread.Sleep(1000);
            try
            {
                string errorInfo;
                // GetStartParameter sets errorInfo on every path that returns, including the null
                // ones.
                var model = GetStartParameter(appid, appVer, out errorInfo);
                if (model == null)
                {
                    // The error box is shown on the UI thread. The pool thread waits until the
                    // user closes it, and then returns null.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show(errorInfo, "提示", MessageBoxButton.OK, 347, 187);
                    }));

                    return null;
                }

                return model;
            }
            catch
            {
                // Rethrows. The exception comes back out of EndInvoke in the callback, where the
                // WebException or general handler catches it.
                throw;
            }
        }

        /// <summary>
        /// 获取启动参数后的回调方法
        /// </summary>
        /// <param name="r"></param>
        private static void GetStartParamCallback(IAsyncResult r)
        {
            // Raised before any check, so it also fires when the launch fails later.
            if (ReadStartParamComplated != null)
            {
                ReadStartParamComplated();
            }
            try
            {
                // The callback is normally invoked only after the delegate has finished.
                if (r.IsCompleted == false)
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetStartParamCallback方法中，异步委托方法GetStartParam未执行完成");

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("打开应用失败，请重试！", "提示", MessageBoxButton.OK, 347, 187);
                    }));

                    return;
                }
                if (r == null)
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetStartParamCallback方法中，得到的异步结果对象为空");

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("打开应用出错！", "提示", MessageBoxButton.OK, 347, 187);
                    }));

                    return;
                }

                // Casting to AsyncResult gives back the original delegate. Its EndInvoke returns
                // the start parameters or rethrows the worker's exception.
                System.Runtime.Remoting.Messaging.AsyncResult result = r as System.Runtime.Remoting.Messaging.AsyncResult;
                Func<string, string, StartParameter> newDelegate = ((Func<string, string, StartParameter>)(result.AsyncDelegate));
                StartParameter startParam = newDelegate.EndInvoke(result);


                // Null means GetStartParam has already told the user why.
                if (startParam == null)
                {
                    return;
                }

                // The state must be the four-string array built in BeginRunApp.
                string[] state = result.AsyncState as string[];
                if (state == null || (state != null && state.Length != 4))
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetStartParamCallback方法中，参数数组有误，该数组值：" + state == null ? "空值" : state.ToString());

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("打开应用出错！", "提示", MessageBoxButton.OK, 347, 187);
                    }));

                    return;
                }

                string appid = state[0];
                string startType = state[1];
                string updaterWinHandle = state[2];
                string installPath = state[3];

                bool isStarApp = true;
                // "1" asks the main window to read tax information first. Its public TaxReadInfo
                // method is called by reflection on the UI thread. A false result cancels the
                // launch; a missing method throws and ends in the general handler.
                if (startParam.isTaxDisc == "1")
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Window window = Application.Current.MainWindow;
                        if (!(bool)window.GetType().GetMethod("TaxReadInfo").Invoke(window, null))
                        {
                            isStarApp = false;
                        }

                    }));
                }
                // Dispatcher.Invoke is synchronous, so isStarApp has been set by the time this
                // line runs.
                if (isStarApp == false)
                {
                    return;
                }

                // Uses the new or the old argument format, depending on startParam.isNewVersion.
                string startParameter = MosaicStartParam(appid, startType, updaterWinHandle, startParam);


                var taxNoChangeInfo = startParam.sn;
                //综合查询服务(DALMEVIA_TickAuth)启动时，需要传纳税人识别号；纳税人识别号本身会在客户机环境的纳税人识别号发生变更时重新获取，但客户机环境的纳税人识别号发生变更到启动应用的中间会有一个时间间隔。
                // 如果此时正好启动了综合查询服务，那么用户会看到两个警告框（综合查询启动时一个，客户机环境识别号变更时一个），用户体验不佳
                //因此这里综合查询启动时直接取客户端内存中的，避免启动时再弹框
                if (appid.Contains("DALMEVIA_TickAuth") && taxNoChangeInfo != null && taxNoChangeInfo.Count > 0)
                {
                    // For the app matched by this ID check, only the change entries for the
                    // logged-in taxpayer ID are kept.
                    taxNoChangeInfo = taxNoChangeInfo.Where(item => item.NSRSBH == UserAndSoftInfo.loginReturnInfo.TAXPAYERID).ToList();
                }

                // An empty JSON string tells HandleTaxNoAndSerino to delete any existing change
                // file.
                string taxNoAndSerinoJson = string.Empty;
                if (taxNoChangeInfo != null && taxNoChangeInfo.Count > 0)
                {
                    taxNoAndSerinoJson = JsonConvert.SerializeObject(taxNoChangeInfo);
                }
                // The change file sits next to the app's exe and must be written or removed before
                // the app starts. If that fails, the launch is cancelled.
                bool writeFileRes = HandleTaxNoAndSerino(appid, taxNoAndSerinoJson, installPath);
                if (!writeFileRes)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("打开应用失败，请重试！", "提示", MessageBoxButton.OK, 347, 187);
                    }));
                    return;
                }


                // Switches to a tracked running instance, or starts a new process.
                RunApp(appid, installPath, startParameter);
            }
            //给出客户端专用的提示信息
            catch (WebException webex)
            {
                // Network or server faults, including ones rethrown through EndInvoke, get their
                // own message.
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetStartParamCallback方法中，发生网络或服务端故障", webex);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("运行程序出错！", "提示", MessageBoxButton.OK, 347, 187);
                }));
            }
            //给出客户端专用的提示信息
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetStartParamCallback方法中", ex);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("打开应用出错！", "提示", MessageBoxButton.OK, 347, 187);
                }));
            }
        }

        /// <summary>
        /// 运行选择的应用
        /// clientID为kend.exevar拼接后的对应的TypeName
        /// installPath为安装路径
        /// </summary>
        private static void RunApp(string clientID, string installPath, string startParam)
        {
            // If a tracked process with the stored name runs from installPath, its window is
            // brought to the front and no new process starts. Only the first process found is
            // checked. MainModule is read outside the try, so its exceptions go to the caller's
            // handler.
            if (_dicApp.ContainsKey(clientID))
            {
                Process[] ps = Process.GetProcessesByName(_dicApp[clientID]);
                if (ps.Length > 0 && ps[0].MainModule.FileName.Contains(installPath))
                {
                    DllImportManager.SwitchToThisWindow(ps[0].MainWindowHandle, true);
                    return;
                }
            }
            try
            {
                //处理先安装了一台协同端(或者给出了非标准路径)，然后再安装启天企业版本版本时，出现的应用路径不正确的问题
                //简单的做法是通过启天企业版的安装目录拼接，直接指定路径
                DirectoryInfo root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // The exe path is built from the parent of the program's base folder. Example:
                // base "D:\\Client\\Main\\" and "0\\abc\\run.exe" give
                // "D:\\Client\\0\\abc\\run.exe".
                string path = Path.Combine(root.Parent.FullName, installPath);
                Process newPs = new Process();
                if (!string.IsNullOrEmpty(startParam))
                {
                    newPs.StartInfo = new ProcessStartInfo(path, startParam);
                    // DirectoryInfo on the exe path has the exe's folder as its Parent, and that
                    // folder becomes the working directory. The two branches differ only in
                    // whether arguments are passed.
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    newPs.StartInfo.WorkingDirectory = directoryInfo.Parent.FullName;
                }
                else
                {
                    newPs.StartInfo = new ProcessStartInfo(path);
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    newPs.StartInfo.WorkingDirectory = directoryInfo.Parent.FullName;
                }
                // The process is started with UseShellExecute left at its default.
                newPs.Start();
                if (!_dicApp.ContainsKey(clientID))
                {
                    // Only the first launch of an ID is recorded. The name is read from the
                    // started process and is later used for switching and closing.
                    _dicApp.Add(clientID, newPs.ProcessName);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported on the UI thread, since this runs on the pool
                // thread.
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".RunApp", ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("启动应用失败，请重试！", "提示", MessageBoxButton.OK, 347, 187);
                }));
            }
        }

        //当显示的应用启动时，关闭配置中关联的应用
        private static void KillNeedCloseProcess(string appid)
        {
            try
            {
                // Looks the app up in the local DB with an empty second argument. When no record
                // is found, nothing is killed.
                AppInfoModel model = AppBLLNew.GetAppInfoFromDB(appid, "");
                if (model == null)
                {
                    return;
                }

                // closeProcess is a comma-separated list of process or exe names.
                if (!string.IsNullOrEmpty(model.closeProcess))
                {
                    List<string> proNameList = GetCloseProcessNameList(model.closeProcess);
                    if (proNameList != null)
                    {
                        CloseAppNeedCloseProcesses(proNameList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the close methods that call this still
                // finish.
                LogHelper.ErrorLog("关闭关联应用出错", ex);
            }
        }

        /// <summary>
        /// 应用启动时关闭配置中关联的应用
        /// 老的启动方法支持它
        /// </summary>
        /// <param name="model"></param>
        public static void KillNeedCloseProcess(AppInfoModel model)
        {
            try
            {
                // The same steps as the ID overload, but using the given model without a DB
                // lookup.
                if (model == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(model.closeProcess))
                {
                    List<string> proNameList = GetCloseProcessNameList(model.closeProcess);
                    if (proNameList != null)
                    {
                        CloseAppNeedCloseProcesses(proNameList);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("关闭关联应用出错", ex);
            }
        }

        /// <summary>
        /// 拼接启动参数
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="startType"></param>
        /// <param name="updaterWinHandle"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private static string MosaicStartParam(string appid, string startType, string updaterWinHandle, StartParameter param)
        {
            string startParameter = string.Empty;
            string parma = param.parameter;

            //如果isNewVersion=1
            //通过m：xxx,h:xxx来拼接启动参数
            if (param.isNewVersion == "1")
            {
                // New format example: startType "1", handle "0", parameter "u:abc" give
                // "m:1,h:0,u:abc", which NewParamFormat turns into m:"1" h:"0" u:"abc".
                startParameter = string.Format("m:{0},h:{1},{2}", startType, updaterWinHandle, parma);
                startParameter = NewParamFormat(startParameter);
            }
            //采用老的启动参数方式，参数进行base64编码
            else
            {
                //这里肯定有双空格
                string paramConvertToBase64 = ConvertParamToBase64(parma);
                // Old format: the start type, the handle and each space-separated parameter token
                // are sent as separate Base64 arguments. Example: parameter "a b" gives "YQ==
                // Yg==" for its part.
                startParameter = string.Format("{0} {1} {2}", EncodeBase64(startType), EncodeBase64(updaterWinHandle), paramConvertToBase64);
                // Apps matched by this ID check get a fourth Base64 argument, which holds the sn
                // list as JSON.
                if (appid.Contains("DALMEVIA_InvoiceCheck"))
                {
                    if (param.sn != null && param.sn.Count > 0)//监控发票统计的老版本，传4个参数
                    {
                        string sn = JsonConvert.SerializeObject(param.sn);
                        if (!string.IsNullOrEmpty(sn))
                        {
                            startParameter = string.Format("{0} {1}", startParameter, EncodeBase64(sn));
                        }
                    }
                }
            }

            return startParameter;
        }

        /// <summary>
        /// 将新的启动参数格式化
        /// </summary>
        /// <param name="newParam">如m:aa,h:bb,u:cc</param>
        /// <returns></returns>
        private static string NewParamFormat(string newParam)
        {
            StringBuilder sb = new StringBuilder();
            string result = string.Empty;
            try
            {
                List<string> list = newParam.Split(',').ToList();

                char space = ' ';
                list.ForEach(item =>
                {
                    List<string> pairs = item.Split(':').ToList();
                    if (pairs.Count >= 2)
                    {
                        sb.Append(pairs[0] + ":\"" + pairs[1] + "\"" + space.ToString());
                    }
                });

                // Each pair is followed by one space, and the trailing one is trimmed here. If an
                // exception occurs, the result stays an empty string.
                result = sb.ToString().TrimEnd(space);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".NewParamFormat", ex);
            }

            return result;
        }

        /// <summary>
        /// base64编码后的参数以双空格分隔拼接字符串
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>

        private static string ConvertParamToBase64(string param)
        {
            string base64Param = string.Empty;
            //采用空格split，防止启动参数中包含&字符，从而导致应用不能正确运行
            if (!string.IsNullOrEmpty(param))
            {
                // Splits on single spaces. Two spaces in a row give an empty token, which encodes
                // to an empty string and so leaves two separators next to each other.
                List<string> list = param.Split(' ').ToList();
                if (list != null)
                {
                    list.ForEach(item =>
                    {
                        // The last token gets no trailing space. Position is found with IndexOf on
                        // the token's text.
                        if (list.IndexOf(item) + 1 == list.Count)
                        {
                            base64Param += EncodeBase64(item);
                        }
                        else
                        {
                            base64Param = base64Param + EncodeBase64(item) + " ";
                        }
                    });
                    return base64Param;
                }
            }
            // A null or empty parameter gives an empty string.
            return string.Empty;
        }


        /// <summary>
        /// 从服务端获取应用启动参数信息
        /// </summary>
        private static StartParameter GetStartParameter(string appid, string appVer, out string errorInfo)
        {
            try
            {
                string message1;
                // message1 carries the service's error text, which is shown to the user when no
                // result comes back.
                AppStartParameterModel result = AppBLL.GetAppStartParameter(appid, appVer, out message1);
                if (result == null)
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetAppStartParameter方法中，用户登录信息为空 或 服务端返回的数据源格式有误");
                    if (!string.IsNullOrEmpty(message1))
                        errorInfo = message1;
                    else
                        errorInfo = "运行程序出错！";
                    return null;
                }
                // Only the exact type string "SUCCESS" counts as success; any other value shows
                // result.message.
                if (result.type == "SUCCESS")
                {
                    if (result.data == null)
                    {
                        LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetAppStartParameter方法中，服务端返回的启动参数实体为空");
                        errorInfo = "运行程序出错！";
                        return null;
                    }
                    string isTaxDisc = result.data.isTaxDisc;
                    // Both flags must be exactly "0" or "1", because the callback and
                    // MosaicStartParam compare them with "1".
                    if (isTaxDisc != "1" && isTaxDisc != "0")
                    {
                        LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetStartParameter方法中，是否调用税盘参数有误，该参数值为：" + isTaxDisc);
                        errorInfo = "运行程序出错！";
                        return null;
                    }

                    string isNewVer = result.data.isNewVersion;
                    if (isNewVer != "1" && isNewVer != "0")
                    {
                        LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetStartParameter方法中，是否新版本参数有误，该参数值为：" + isNewVer);
                        errorInfo = "运行程序出错！";
                        return null;
                    }

                    errorInfo = string.Empty;
                    return result.data;
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetAppStartParameter方法中，获取软件启动参数出错，原因：" + result.message);
                    // The server's message becomes the text shown to the user.
                    errorInfo = result.message;
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 关闭应用需要关闭相应进程
        /// </summary>
        /// <param name="proNameList"></param>
        private static void CloseAppNeedCloseProcesses(List<string> proNameList)
        {
            // Every process is tested against every configured name.
            Process[] ps = Process.GetProcesses();
            //根据进程名称关闭进程
            foreach (Process p in ps)
            {
                try
                {
                    // The try covers one process. If Kill throws, the remaining names are not
                    // tried for that process, but the next process is still checked.
                    proNameList.ForEach(proName =>
                    {
                        // A substring test: the name "note" also kills "notepad". Empty names are
                        // skipped.
                        if (!string.IsNullOrEmpty(proName) && p.ProcessName.Contains(proName))
                        {
                            p.Kill();
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("关闭关联应用出错", ex);
                }
            }
        }

        /// <summary>
        /// 从关闭应用进程配置中解析出进程名列表
        /// </summary>
        /// <param name="closeProcess"></param>
        /// <returns></returns>
        private static List<string> GetCloseProcessNameList(string closeProcess)
        {
            List<string> proNameList = new List<string>();
            try
            {
                // Example: "a.exe,my.tool.exe,b" gives ["a","my.tool","b"]. Items are not trimmed,
                // so a space after a comma stays part of the name.
                string[] closeProcessSpilit = closeProcess.Split(',');
                if (closeProcessSpilit != null && closeProcessSpilit.Length > 0)
                {
                    closeProcessSpilit.ToList().ForEach(item =>
                    {
                        // Only the last extension is removed, because process names do not include
                        // ".exe".
                        int dotIndex = item.LastIndexOf('.');
                        if (dotIndex != -1)
                        {
                            item = item.Substring(0, dotIndex);
                            proNameList.Add(item);
                        }
                        else
                        {
                            proNameList.Add(item);
                        }

                    });
                }
            }
            catch (Exception ex)
            {
                // On error the names parsed so far are returned, not null.
                LogHelper.ErrorLog("关闭关联应用出错", ex);
            }

            return proNameList;
        }

        /// <summary>
        /// Base64加密
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static string EncodeBase64(string source)
        {
            string encode;

            // The bytes are taken in the GBK code page, so the receiving app must decode them as
            // GBK. GetBytes throws on a null source, before the try.
            byte[] bytes = Encoding.GetEncoding("GBK").GetBytes(source);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                // If encoding fails, the raw text is used instead.
                encode = source;
            }
            return encode;
        }

        /// <summary>
        /// 处理纳税人识别号变两信息并写入到文件
        /// </summary>
        /// <param name="taxNoAndSerinoJson"></param>
        private static bool HandleTaxNoAndSerino(string appid, string taxNoAndSerinoJson, string installPath, string fileName = "Serino.txt")
        {
            try
            {
                // The file lives in the app exe's folder, resolved the same way as in
                // GetDirectoryByInstallpath.
                string FullFilePath = GetFullFilePath(installPath, fileName);
                if (!string.IsNullOrEmpty(FullFilePath))
                {
                    //有变更信息
                    if (!string.IsNullOrEmpty(taxNoAndSerinoJson))
                    {
                        // The JSON is Base64-encoded (GBK bytes) and replaces any earlier content
                        // of the file.
                        string encodedStr = EncodeBase64(taxNoAndSerinoJson);
                        WriteFile(FullFilePath, encodedStr);
                        LogHelper.WriteLog(string.Format(typeof(AppOpenClose).ToString() + ".HandleTaxNoAndSerino方法中：ID为{0}的应用在Serino.txt文件中解码后的纳税人识别号变更信息为：{1}", appid, taxNoAndSerinoJson));
                        return true;
                    }
                    //没有变更信息
                    else
                    {
                        // With no change information, an old file is removed, so the app does not
                        // read stale change data.
                        if (File.Exists(FullFilePath))
                        {
                            File.Delete(FullFilePath);
                        }
                        return true;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".HandleTaxNoAndSerino方法中：" + installPath + "的可执行文件所在目录下的" + fileName + "的完成路径为空");

                    // False makes both callers give up on the launch: the callback shows a
                    // message, and the model overload returns 6.
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".HandleTaxNoAndSerino", ex);

                // Any exception from path resolution, writing or deleting ends here as false.
                return false;
            }
        }

        /// <summary>
        /// 获取指定文件名的完整路径 D:\...\...\fileName
        /// fileName为应用可执行文件所在目录下的文件名
        /// </summary>
        /// <param name="installPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string GetFullFilePath(string installPath, string fileName)
        {
            try
            {
                // GetDirectoryByInstallpath throws on a bad path. The catch below logs the error
                // and throws it again, to HandleTaxNoAndSerino.
                string exeDir = GetDirectoryByInstallpath(installPath);
                if (!string.IsNullOrEmpty(exeDir))
                {
                    // Example: "D:\\Client\\0\\abc" and "Serino.txt" give
                    // "D:\\Client\\0\\abc\\Serino.txt".
                    string fullPath = Path.Combine(exeDir, fileName);
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        return fullPath;
                    }
                    else
                    {
                        LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetFullFilePath方法的fileName参数值为空");
                        throw new ArgumentNullException(typeof(AppOpenClose).ToString() + ".GetFullFilePath方法的fileName参数值为空");
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppOpenClose).ToString() + ".GetFullFilePath方法中：" + installPath + "的可执行文件所在的目录为空");
                    throw new DirectoryNotFoundException(installPath + "的可执行文件所在的目录为空");
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose).ToString() + ".GetFullFilePath", ex);
                throw ex;
            }
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="fullFilePath"></param>
        /// <param name="strContent"></param>
        /// <returns></returns>
        private static void WriteFile(string fullFilePath, string strContent)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the file holds only the latest
                // content.
                using (FileStream fs = new FileStream(fullFilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GBK")))
                    {
                        sw.Write(strContent);
                        sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        #region 打开应用
        /// <summary>
        /// 打开应用
        /// </summary>
        /// <param name="appid"></param>
        public static void OpenAppFullNew(string appid, NeedSetupHandler needSetupFunc = null, NeesUpdateHandler needUpdateFunc = null, PowerChangeHandler powerChangeFunc = null)
        {
            if (string.IsNullOrEmpty(appid))
            {
                LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：appid为空");
                return;
            }

            // Reads the user's app record from the local DB. Every later branch depends on it.
            AppInfoModel appLocalModel = AppBLLNew.GetMyAppInfoFromDB(appid);
            if (appLocalModel == null)
            {
                LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：从本地db获取应用信息为空");
                MessageBoxHelper.Show("未获取到应用信息，请重新登录后重试", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }

            //添加开户应用相关逻辑
            if (appLocalModel.productType == "url")
            {
                // For url apps, InstallPath holds the web address itself.
                if (string.IsNullOrEmpty(appLocalModel.InstallPath))
                {
                    LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：应用类型为url， 但InstallPath为空");
                    MessageBoxHelper.Show("应用地址配置有误，请联系运营商！", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }

                // Opens the address through the shell and counts one use in the local DB.
                System.Diagnostics.Process.Start(appLocalModel.InstallPath);
                AppBLL.UpdateUserActionToLocalDB(appLocalModel.AppID, 1);
            }
            else if (appLocalModel.productType == "dll")
            {
                LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：应用类型为dll的，暂不支持");
                MessageBoxHelper.Show("应用类型配置有误，请联系运营商！", "提示", MessageBoxButton.OK, 347, 187);
            }
            else
            {
                // The local setup state is keyed by the organization ID from the login information
                // and the app ID.
                AppLocalSetupState localSetupState = AppBLL.GetAppLocalSetupState(UserAndSoftInfo.loginReturnInfo.ORGID, appid);

                //看下这个应用是不是本地安装
                if (localSetupState == AppLocalSetupState.Installed)
                {
                    try
                    {
                        // A locally installed app starts from LocalPath without start parameters,
                        // and it is not recorded in _dicApp.
                        string localPath = appLocalModel.LocalPath;
                        if (!File.Exists(localPath))
                        {
                            MessageBoxHelper.Show(string.Format("原有应用无法打开({0})，请卸载后，到应用中心重新安装。", localPath), "提示", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                        var local = new System.Diagnostics.Process();
                        var newInfo = new ProcessStartInfo(localPath);
                        var directoryInfo = new DirectoryInfo(localPath);
                        newInfo.WorkingDirectory = directoryInfo.Parent.FullName;
                        local.StartInfo = newInfo;
                        local.Start();
                        AppBLL.UpdateUserActionToLocalDB(appLocalModel.AppID, 1);
                    }
                    //给出客户端专用的提示信息
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：启动本地应用失败");
                        LogHelper.ErrorLog("启动本地应用失败", ex);
                        MessageBoxHelper.Show("启动应用失败，请卸载后重新安装！", "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }

                //本地安装没有检查到，但是应用属性中提供了相关信息，则本地添加再直接打开
                if (localSetupState == AppLocalSetupState.ToSetup
                    && appLocalModel.isLocalInstalled == "1"
                    && !string.IsNullOrEmpty(appLocalModel.shortcutName))
                {
                    // Searches for the exe by shortcut name, install path and registry name.
                    string localPath = new DALMEVIA.VALMENO.Framework.FindLocalExeBLL().Find(appLocalModel.shortcutName, appLocalModel.installationPath, appLocalModel.registryName);
                    if (!string.IsNullOrEmpty(localPath))
                    {
                        // Stores the found path as Installed, so the next open takes the direct
                        // branch above. The app then starts at once.
                        AppBLL.AddOrUpdateLocalOrgApp(UserAndSoftInfo.loginReturnInfo.ORGID, appLocalModel.AppID, appLocalModel.LocalVer, AppLocalSetupState.Installed, localPath);
                        var newInfo = new ProcessStartInfo(localPath);
                        var directoryInfo = new DirectoryInfo(localPath);
                        newInfo.WorkingDirectory = directoryInfo.Parent.FullName;
                        var ps = new Process() { StartInfo = newInfo };
                        ps.Start();
                        return;
                    }
                }

                string errorInfo;
                // The server's open-permission record. Its error text is shown when present, and a
                // generic message otherwise.
                var roleModel = AppBLL.GetOpenAppRole(appid, out errorInfo);
                if (roleModel == null)
                {
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        MessageBoxHelper.Show(errorInfo, "提示", MessageBoxButton.OK, 347, 187);
                        LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：未获取到应用{0}授权信息", appid));
                        return;
                    }
                    else
                    {
                        MessageBoxHelper.Show("获取应用权限失败，请联系服务商！", "提示", MessageBoxButton.OK, 347, 187);
                        LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：未获取到应用{0}授权信息", appid));
                        return;
                    }
                }
                #region 判断是否只是一个链接，有的时候应用的网址配置到了可执行文件中
                // An install path that starts with "http" or "www" is treated as a misconfigured
                // web address and is refused.
                if (!string.IsNullOrEmpty(roleModel.productInstallPath) && (roleModel.productInstallPath.StartsWith("http") || roleModel.productInstallPath.StartsWith("www")))
                {
                    MessageBoxHelper.Show("应用信息配置有误，请联系服务商！", "提示", MessageBoxButton.OK, 347, 187);
                    LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：{0}应用类型疑似为exe，但安装路径是网址。productType={1}, productInstallPath={2}", appid, appLocalModel.productType, roleModel.productInstallPath));
                    return;
                }
                #endregion
                //1.首先判断一下当前应用是否在本地存在，如果存在，则先判断版本信息，确认文件是否存在，再提示用户
                if (string.IsNullOrEmpty(roleModel.productInstallPath))
                {
                    LogHelper.WriteLog("AppOpenClose.OpenAppFullNew方法中，安装路径为空，安装路径的源来自于登陆后插入的同步数据或服务端提供的应用商店信息");
                    MessageBoxHelper.Show("应用的安装路径为空，请与系统管理员联系重新设置！", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }

                //应用安装目录不存在，询问开始下载
                if (!AppInstallDirExist(roleModel.productInstallPath))
                {
                    // When the install folder is missing, the user chooses whether to install.
                    // Either way this call does not start the app.
                    if (MessageBoxHelper.Show("该应用的安装目录不存在，是否进行安装？", "提示", MessageBoxButton.YesNo, 347, 187))
                    {
                        //开始下载
                        if (!AppSetupBLL.SetupApp(roleModel.productId, true))//有些应用(如移动办公系统V3.0.0)下载安装完毕后要提权(就是放到"program files"目录中)，所以在这一步我们要判断一下提权操作是否成功
                        {
                            MessageBoxHelper.Show("安装失败，请到应用中心卸载后重新安装", "提示", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                        else
                        {
                            // After a successful setup, clears the cached update and permission
                            // data and marks the app list for refetch. It then refreshes the main
                            // page and the My Apps list, but not the store lists.
                            AppBLLNew.RemoveUpdateInfoFromMemory(appid);
                            AppBLLNew.RemoveAppOpenRoleFromCache(appid);
                            AppBLLNew.NeedReGetMyAppList = true;
                            RefreshAppUI(true, true, false);
                        }
                    }
                    return;
                }
                //2.提示应用商店是否设置了本应用依赖的最低平台版本，如果存在则先提示
                string content;
                // Stops if the app needs a newer platform version than this client, and shows the
                // reason returned in content.
                if (!(AppBLL.CheckAppNeedPlatVer(roleModel, out content)))
                {
                    MessageBoxHelper.Show(content, "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                #region 判断应用是否运行
                //1.防止每次启动导致的重复启动
                //2.防止卸载是的漏边进程，在删除应用的安装目录时提示正在使用的问题
                if (IsAppRun(appid, roleModel.productInstallPath))
                {
                    // IsAppRun checks both the exe name and the install path. A running copy
                    // blocks a second launch.
                    MessageBoxHelper.Show(roleModel.productShowName + "已运行！", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                #endregion
                //统计使用次数
                AppBLL.UpdateUserActionToLocalDB(roleModel.productId, 1);
                //有不是已安装应用，提示是否升级
                if (roleModel.productUpgrade == "1")
                {
                    //强制升级
                    if (roleModel.isForce == "Y")
                    {
                        // The use is counted before the upgrade prompt. For a forced upgrade, OK
                        // runs the update callback, and either answer stops the launch.
                        if (MessageBoxHelper.Show("当前应用有新版本，请先升级！", "应用检测到新版本", MessageBoxButton.OKCancel, 347, 187))
                        {
                            if (needUpdateFunc != null)
                            {
                                needUpdateFunc(appid);
                            }
                            return;
                        }
                        else
                        {
                            return;
                        }
                    }
                    //非强制升级
                    else
                    {
                        // For an optional upgrade, Yes runs the update callback and stops; No goes
                        // on to open the current version.
                        if (MessageBoxHelper.Show("当前应用有新版本，是否升级！", "应用检测到新版本", MessageBoxButton.YesNo, 347, 187))
                        {
                            if (needUpdateFunc != null)
                            {
                                needUpdateFunc(appid);
                            }
                            return;
                        }
                    }
                }

                // Passes the permission record on, so it is not fetched again.
                OpenAppV1_3_Min(roleModel, appid, powerChangeFunc);
            }
        }


        /// <summary>
        /// 打开应用（应用可能是ZXT的应用，也可能是第三方应用）
        /// 1.静默安装
        /// 2.检查与加载更新
        /// 3.启动应用
        /// 4.采用新的启动参数
        /// </summary>
        /// <returns>如果应用正常启动，则返回0; 如果是url类型，则返回2; 如果是DLL类型，返回3;如果是本地应用，并且bool解析有问题，则返回5；写入纳税人识别号变更文件失败返回6；失败 返回1，4</returns>
        public static int OpenAppFullNew(AppInfoModel appLocalModel, NeedSetupHandler needSetupFunc = null, NeesUpdateHandler needUpdateFunc = null, PowerChangeHandler powerChangeFunc = null)
        {
            LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：打开应用开始");
            // Return codes: 0 started, 1 no model, 2 url type (the caller opens it), 3 dll type, 4
            // missing exe, 5 start failed, 6 change file not written.
            if (appLocalModel == null)
            {
                LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：从本地db获取应用信息为空");
                MessageBoxHelper.Show("未获取到应用信息，请重新登录后重试", "提示", MessageBoxButton.OK, 347, 187);
                return 1;
            }

            //综合查询服务(DALMEVIA_TickAuth)启动时，需要传纳税人识别号；纳税人识别号本身会在客户机环境的纳税人识别号发生变更时重新获取，但客户机环境的纳税人识别号发生变更到启动应用的中间会有一个时间间隔。
            // 如果此时正好启动了综合查询服务，那么用户会看到两个警告框（综合查询启动时一个，客户机环境识别号变更时一个），用户体验不佳
            //因此这里综合查询启动时直接取客户端内存中的，避免启动时再弹框
            if (appLocalModel.sn != null)
            {
                // The change file is handled before the type check, so it is written for every
                // product type. installationPath is the path used here.
                var taxNoChangeInfo = appLocalModel.sn;
                if (appLocalModel.AppID.Contains("DALMEVIA_TickAuth") && taxNoChangeInfo != null && taxNoChangeInfo.Count > 0)
                {
                    taxNoChangeInfo = taxNoChangeInfo.Where(item => item.NSRSBH == UserAndSoftInfo.loginReturnInfo.TAXPAYERID).ToList();
                }

                string taxNoAndSerinoJson = string.Empty;
                if (taxNoChangeInfo != null && taxNoChangeInfo.Count > 0)
                {
                    taxNoAndSerinoJson = JsonConvert.SerializeObject(taxNoChangeInfo);
                }
                bool writeFileRes = HandleTaxNoAndSerino(appLocalModel.AppID, taxNoAndSerinoJson, appLocalModel.installationPath);
                if (!writeFileRes)
                {
                    return 6;
                }
            }

            //添加开户应用相关逻辑
            if (appLocalModel.productType == "url")
            {
                // Nothing is opened here for url apps; the caller acts on code 2.
                return 2;
            }
            else if (appLocalModel.productType == "dll")
            {
                LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：应用类型为dll的，暂不支持");
                MessageBoxHelper.Show("应用类型配置有误，请联系运营商！", "提示", MessageBoxButton.OK, 347, 187);
                return 3;
            }
            else
            {
                #region 保留三种情况下二与三合并：启动本地应用；启动远程应用；启动远程应用时如果本地有缓存则使用缓存。
                try
                {
                    // LocalPath is started directly with the model's parameter as raw arguments,
                    // without the Base64 or m:/h: formats.
                    string localPath = appLocalModel.LocalPath;
                    if (!File.Exists(localPath))
                    {
                        MessageBoxHelper.Show(string.Format("原有应用无法打开({0})，请卸载后，到应用中心重新安装。", localPath), "提示", MessageBoxButton.OK, 347, 187);
                        return 4;
                    }
                    LogHelper.WriteLog("AppOpenClose.OpenAppFullNew 准备打开应用：" + localPath);
                    var local = new System.Diagnostics.Process();
                    var newInfo = new ProcessStartInfo(localPath);
                    //处理一个版本错误：如果本地应用的启动参数直接积累，将会出现红包助手V1.6后的两个版本无法打开的问题。
                    newInfo.Arguments = appLocalModel.parameter;
                    LogHelper.WriteLog("AppOpenClose.OpenAppFullNew 准备打开应用参数：" + appLocalModel.parameter);
                    var directoryInfo = new DirectoryInfo(localPath);
                    newInfo.WorkingDirectory = directoryInfo.Parent.FullName;
                    local.StartInfo = newInfo;
                    var bb = local.Start();
                    LogHelper.WriteLog("启动进程，结果：" + bb.ToString());
                    // Records the process name for the first launch only, so the close methods can
                    // find it.
                    if (!_dicApp.ContainsKey(appLocalModel.AppID))
                    {
                        _dicApp.Add(appLocalModel.AppID, local.ProcessName);
                    }
                    return 0;
                }
                //给出客户端专用的提示信息
                catch (Exception ex)
                {
                    LogHelper.WriteLog("AppOpenClose.OpenAppFullNew：启动本地应用失败");
                    LogHelper.ErrorLog("启动本地应用失败", ex);
                    // The error is logged without a message box; the caller gets 5.
                    return 5;
                }
                #endregion
            }
        }

        /// <summary>
        /// 对应用开户权限的拆分方法
        /// </summary>
        /// <param name="roleModel"></param>
        /// <param name="appid"></param>
        /// <param name="powerChangeFunc"></param>
        public static void OpenAppV1_3_Min(AppServerInfoModel roleModel, string appid = "", PowerChangeHandler powerChangeFunc = null)
        {
            // When no permission record is passed in, it is fetched by appid. A missing record
            // shows either the server text or a no-permission message.
            if (roleModel == null)
            {
                string errorInfo;
                roleModel = AppBLL.GetOpenAppRole(appid, out errorInfo);
                if (roleModel == null)
                {
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        MessageBoxHelper.Show(errorInfo, "提示", MessageBoxButton.OK, 347, 187);
                        LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：未获取到应用{0}授权信息", appid));
                        return;
                    }
                    else
                    {
                        MessageBoxHelper.Show("应用在该地区无使用权限！", "提示", MessageBoxButton.OK, 347, 187);
                        LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：未获取到应用{0}授权信息", appid));
                        return;
                    }
                }
            }

            //1.先判断是否提示，如果不提示的情况与提示的权限处理是截然不同的。
            if (roleModel.isAdventRemind == "1")
            {
                // When the reminder flag is "1", a modal AppOpenForm handles the rest of the open.
                // Only its PowerChange result is acted on here.
                AppOpenForm mm = new AppOpenForm(roleModel);
                mm.ShowDialog();
                if (mm.AppOpenResult == AppOpenFormResult.PowerChange)
                {
                    //处理内存
                    AppBLLNew.RemoveAppOpenRoleFromCache(appid);
                }
                if (mm.AppOpenResult == AppOpenFormResult.PowerChange && powerChangeFunc != null)
                {
                    powerChangeFunc(appid);
                }
            }
            else
            {
                // Without the reminder, "0" blocks the launch. Any other value goes on to the
                // launch step.
                if (roleModel.isStartSoftware == "0")
                {
                    MessageBoxHelper.Show("该应用不允许启动，请联系服务商！", "提示", MessageBoxButton.OK, 347, 187);
                    LogHelper.WriteLog(string.Format("AppOpenClose.OpenAppFullNew：{0}：不提示+不允许启动", appid));
                    return;
                }
                // Continues with the product ID from the permission record.
                OpenApp_Step10(roleModel.productId);
            }
        }


        /// <summary>
        /// 1.5V之后安装与开启二合一之后的第十步。
        /// </summary>
        public static void OpenApp_Step10(string appid)
        {
            // Needs the local record for the version and install path that are sent to the
            // start-parameter request.
            AppInfoModel localModel = AppBLLNew.GetMyAppInfoFromDB(appid);
            if (localModel == null)
            {
                LogHelper.WriteLog(appid + "在我的应用基本信息缓存中找不到");
                MessageBoxHelper.Show("运行程序出错！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            // Start type "1" and a zero window handle, which reaches the app as "0".
            BeginRunApp(appid, localModel.LocalVer, "1", IntPtr.Zero.ToString(), localModel.InstallPath);
        }

        /// <summary>
        /// 取得启动参数并启动应用，启动参数中带上窗口句柄，应用启动后据此回发消息（如应用更新后的校验）
        /// </summary>
        public static void SetParamsAndOpenApp(string appid, string startType, IntPtr winHandle)
        {
            AppInfoModel localModel = AppBLLNew.GetMyAppInfoFromDB(appid);
            if (localModel == null)
            {
                LogHelper.WriteLog(appid + "在我的应用基本信息缓存中找不到");
                return;
            }
            // The handle is sent as a decimal string in the h: field or as the second Base64
            // argument, so the started app can post messages back.
            BeginRunApp(appid, localModel.LocalVer, startType, winHandle.ToString(), localModel.InstallPath);
        }
        #endregion


        /// <summary>
        /// 刷新主页面和应用中心的"我的应用"列表
        /// </summary>
        public static void RefreshAppUI(bool mainPage = true, bool appCenter_MyApp = true, bool appCenter_AppStore = true)
        {
            // Each UI service is looked up in ServiceManager, and any that is not registered is
            // skipped.
            object appCenter = ServiceManager.Instance.GetService(typeof(IAppCenter));
            if (appCenter != null)
            {
                IAppCenter center = appCenter as IAppCenter;
                if (appCenter_MyApp)
                {
                    center.RefreshMyAppList();
                }
                if (appCenter_AppStore)
                {
                    // The store flag refreshes both the store list and the ranking list.
                    center.RefreshAppStoreList();
                    center.RefreshAppRankingList();
                }
            }
            if (mainPage)
            {
                object mainPageobj = ServiceManager.Instance.GetService(typeof(IMainPage));
                if (mainPageobj != null)
                {
                    (mainPageobj as IMainPage).UpdateMyAppList();
                }
            }
        }
    }
}
