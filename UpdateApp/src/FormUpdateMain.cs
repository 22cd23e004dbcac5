/*
 * Runs the updater window. On construction it fetches the server's update list on a background
 * thread, then either launches the main app after a silent-upgrade attempt or shows the version
 * details and the upgrade buttons. Clicking upgrade runs StartUpdate once for each server entry,
 * in order, on another background thread. Each run backs up, downloads and MD5-checks the package,
 * then unzips, installs, upgrades the database and records the new version, and on a failed stage
 * UpdateFail rolls back and picks the buttons. _appServerModelList is filled by MyLoad and read by
 * Init, IsExistForceUpdate and StartAllUpdate, and background code touches controls only through
 * Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using System.Threading;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.UpdateApp
{
    public partial class FormUpdateMain : Form
    {
        /// <summary>
        /// Set only by Init when any server entry is marked forced; UpdateFail reads it to offer
        /// only exit (forced) or skip (not forced) after a failed upgrade.
        /// </summary>
        bool _isForceUpdate = false;
        /// <summary>
        /// Read once at construction, then passed by ref to GetAppRelationUpdateInfoNew, so the
        /// "current version" label shows whatever value that call leaves here.
        /// </summary>
        string _curVer = AppBLL.GetMainAppVersionNew();
        PipeMessageManager _pipeManager;
        /// <summary>
        /// Null until MyLoad assigns it; the display uses the last entry, Init uses the first, and
        /// StartAllUpdate walks all entries in list order.
        /// </summary>
        List<AppServerInfoModel> _appServerModelList;//所有升级信息

        /// <summary>
        /// 重写调整窗体尺寸事件，控制界面尺寸，达到最小化时隐藏区域。
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // The rounded region is applied only in the Normal state; minimizing or maximizing
            // clears it so the full window rectangle is used.
            base.OnResize(e);
            if (this.WindowState == FormWindowState.Normal)
            {
                this.SetWindowRegion();
            }
            else
            {
                this.Region = null;
            }
        }

        /// <summary>
        /// 设置圆角
        /// </summary>
        public void SetWindowRegion()
        {
            System.Drawing.Drawing2D.GraphicsPath FormPath;
            // The region covers the whole form from its current Width and Height, so it is rebuilt
            // on every resize through OnResize.
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            FormPath = GetRoundedRectPath(rect, 10);
            this.Region = new Region(FormPath);
        }

        /// <summary>  
        /// 设置GraphicsPath   
        /// </summary>  
        /// <param name="rect">Rectangle</param>          
        /// <param name="radius">圆角弧度</param>  
        /// <returns></returns>  
        private System.Drawing.Drawing2D.GraphicsPath GetRoundedRectPath(Rectangle rect, int radius)
        {
            // The arc box is radius by radius, so a radius argument of 10 gives corners whose
            // curve has a 5-pixel radius.
            int diameter = radius;
            Rectangle arcRect = new Rectangle(rect.Location, new Size(diameter, diameter));
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            //   左上角   
            path.AddArc(arcRect, 180, 90);
            //   右上角   
            arcRect.X = rect.Right - diameter;
            // Each corner arc sweeps 90 degrees, starting at 180, 270, 0 and 90 in turn, so the
            // four arcs go clockwise from top-left and CloseFigure joins them with straight edges.
            path.AddArc(arcRect, 270, 90);
            //   右下角   
            arcRect.Y = rect.Bottom - diameter;
            path.AddArc(arcRect, 0, 90);
            //   左下角   
            arcRect.X = rect.Left;
            path.AddArc(arcRect, 90, 90);
            //   闭合曲线   
            path.CloseFigure();
            return path;
        }

        IntPtr _formHandle = System.IntPtr.Zero;
        public FormUpdateMain()
        {
            InitializeComponent();
            panelButton.LayoutChild();
            // Reading Handle forces the window handle to be created now, which Control.Invoke
            // needs when the background MyLoad calls it before the form is shown.
            this._formHandle = this.Handle;
            // Initial scale for the progress bar; UpdateProgress replaces Maximum with each
            // caller's value.
            this.progressBarUpdate.Maximum = 10;
            Log.WriteLog("启动主界面");
            // Delegate BeginInvoke runs MyLoad on a thread-pool thread so the network request
            // doesn't block the UI thread; MyLoad reaches controls only through Invoke.
            new Action(() =>
            {
                this.MyLoad();
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so MyLoad is already started before
        /// _pipeManager is assigned here.
        /// </summary>
        public FormUpdateMain(PipeMessageManager pipeManager) : this()
        {
            _pipeManager = pipeManager;
        }

        private void MyLoad()
        {
            this.Invoke(new Action(() =>
            {
                this.labelPrgTip.Text = "连接服务器，获取升级信息...";
            }));

            // An empty or null list means there is nothing to show, and the app exits in both
            // branches below without calling Init.
            _appServerModelList = GetUpdateInfo();

            if (_appServerModelList == null || _appServerModelList.Count == 0)
            {
                //启动参数为修复时，没网络连接，没获取到升级，此时需要提示重装
                if (UpdateGlobalManager.instance.StartParam.Contains("rpm"))
                {
                    Log.WriteLog("参数为修复主程序，但未获取到升级信息，提示重装。");
                    MessageBox.Show("程序损坏，请卸载重装！");
                    Application.Exit();
                    return;
                }
                else
                {
                    //启动参数为正常时，没网络连接，没获取到升级，此时不提示，直接运行主程序。
                    //没升级，获取静默升级配置。
                    this.SilentUpgrade();

                    Log.WriteLog("参数为启动器，但未获取到升级信息，执行静默升级，运行主程序。");
                    UpdateBLL.RunMainApp("updateapp");
                    Application.Exit();
                    return;
                }
            }
            else
            {
                string strNewVer = "";
                string strNewVerDesc = "";
                // The last entry in the list supplies the version, date and description shown to
                // the user.
                AppServerInfoModel tempModel = _appServerModelList[_appServerModelList.Count - 1];
                string strUpdateDate = tempModel.updateDate; ;

                // An empty date or the text "NULL" in any letter case drops the date from the
                // label.
                if (!string.IsNullOrEmpty(tempModel.updateDate) && tempModel.updateDate.ToUpper() != "NULL")
                {
                    if (strUpdateDate.Length > 10)
                    {
                        // Only the first 10 characters are kept, so a 19-character timestamp keeps
                        // its date part and loses the time.
                        strUpdateDate = strUpdateDate.Substring(0, 10);
                    }
                    strNewVer = string.Format("最新版本：  v{0}   更新日期：{1}", tempModel.clientVersion, strUpdateDate);
                }
                else
                {
                    strNewVer = string.Format("最新版本：  v{0}", tempModel.clientVersion);
                }

                strNewVerDesc = tempModel.description == null ? "" : tempModel.description;

                Log.WriteLog("获取升级信息成功，显示升级信息界面");
                if (_appServerModelList.Count == 0)
                {
                    Log.WriteLog("参数为启动器，但未获取到主程序升级信息，运行主程序。");
                    UpdateBLL.RunMainApp("updateapp");
                    Application.Exit();
                }

                // Switches from the "fetching" panel to the info panel on the UI thread, because
                // this method runs on a worker thread.
                this.Invoke(new Action(() =>
                {
                    panelGetUpdate.Visible = false;
                    panelShowUpdateinfoAll.Visible = true;

                    labelCurVer.Text = string.Format("当前版本：v{0}", _curVer);
                    labelNewVerInfo.Text = strNewVer;
                    labelUpdateDesc.Text = strNewVerDesc;
                }));
            }

            // Init reads _appServerModelList[0], which is reached only when the list is non-empty
            // because the empty branch returns above.
            this.Init();
        }

        /// <summary>
        /// 静默升级
        /// </summary>
        private void SilentUpgrade()
        {
            //请求lastuserinfo表currentVersion，当前客户端版本信息
            string enterMainVersion = GlobalManager.instance.GetLastUserInfoConfig("currentVersion");
            // The request body is a JSON object with mainProductVersion set to the version stored
            // in the local config, and it is signed before sending.
            string url = GlobalManager.instance.get143APIUrl("silentUpgradeConfig");
            string sign = SystemHelper.getSign("{\"mainProductVersion\":\"" + enterMainVersion + "\"}");
            string reqMsg = NetRequestHelper.SendAutoJsonRequest(url, sign, 10000);
            // "402" and the network-error text are sentinel replies from SendAutoJsonRequest;
            // either one ends the silent upgrade with no change.
            if (reqMsg == "402")
            {
                LogHelper.ErrorLog("读取静默升级接口失败", null);
                return;
            }
            if (reqMsg == "网络连接异常")
            {
                return;
            }
            silentUpgradeConfigModel msgRspModelie = JsonConvert.DeserializeObject<silentUpgradeConfigModel>(reqMsg);

            // Only a status of "200" goes on; version parsing and the upgrade itself are inside
            // the try, so a bad version string is logged and not rethrown.
            if (msgRspModelie.status == "200")
            {
                try
                {
                    //获取静默升级配置，小版本号，如果版本号大于当前本地记录的
                    //silentUpgradePath静默升级地址，silentVerlogPath静默升级日志，md5，slientUpgradeVersion
                    string sltUpgradeVer = GlobalManager.instance.GetLastUserInfoConfig("slientUpgradeVersion");
                    string[] slientVers = sltUpgradeVer.Split('.');
                    double currentver = 0;
                    if (string.IsNullOrEmpty(sltUpgradeVer))
                    {
                        currentver = 0;
                    }
                    else
                    {
                        currentver = Convert.ToInt32(slientVers.Last());
                    }

                    //静默升级接口请求后存储
                    string[] slientVers2 = msgRspModelie.data[0].slientUpgradeVersion.Split('.');
                    double servver = Convert.ToDouble(slientVers2.Last());
                    if (slientVers.Count() < slientVers2.Count())
                    {//防止4位与5位的问题，取4位版本号。
                        currentver = 0;
                    }
                    if (servver > currentver)
                    {
                        //开始静默升级
                        startsilent(msgRspModelie);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteLog(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 开始静默升级
        /// </summary>
        /// <param name="rspModel"></param>
        private void startsilent(silentUpgradeConfigModel rspModel)
        {
            //是否静默升级完成
            bool updateResult = false;

            //可更新小版本
            string silentUpVer = "";

            // Applies each silent package in server order and stops at the first failure, so later
            // packages never run after a failed one.
            foreach (UpgradeConfigModel config in rspModel.data)
            {
                AppUpdateConfigModel upModel = new AppUpdateConfigModel();
                upModel.Ver = config.mainProductVersion;
                upModel.MD5 = config.md5;
                upModel.Url = config.slientUpgradePath;
                upModel.silentver = config.slientUpgradeVersion;
                // Holds the version of the entry just attempted, so after a full success it is the
                // last entry's version.
                silentUpVer = config.slientUpgradeVersion;

                updateResult = StartUpdate(upModel);
                if (!updateResult)
                {
                    break;
                }
            }
            //升级成功后处理.将最新
            if (updateResult)
            {
                //主程序版本显示修改--小版本号
                string mainver = GlobalManager.instance.GetLastUserInfoConfig("currentVersion");

                //保存到本地文件中
                GlobalManager.instance.SetLastUserInfoConfig("slientUpgradeVersion", silentUpVer);
            }
        }

        /// <summary>
        /// 获取升级信息
        /// </summary>
        /// <returns></returns>
        private List<AppServerInfoModel> GetUpdateInfo()
        {
            Log.WriteLog("连接服务器，获取升级信息");
            // _curVer is passed by ref, so the service call can change the version string that the
            // UI later shows.
            List<AppServerInfoModel> result = UpdateBLL.GetAppRelationUpdateInfoNew(ref _curVer);
            if (result == null)
            {
                Log.WriteLog("获取升级信息失败");
                return null;
            }
            else
            {
                Log.WriteLog("获取升级信息成功");
                return result;
            }
        }

        private void Init()
        {
            // The first entry's package data is saved as the pending update config before the user
            // chooses anything.
            AppServerInfoModel tempModel = _appServerModelList[0];

            //修改为，忽略升级时或修复中发生异常，会调用SetLocal保存当前信息，再次修改代码，if条件增加修复判断
            if (!UpdateGlobalManager.instance.StartParam.Contains("rpm"))
            {
                Log.WriteLog("启动参数不是修复主程序");
                Log.WriteLog("没有升级记录文件");
                Log.WriteLog("服务端返回信息，有升级");

                AppUpdateConfigModel model = new AppUpdateConfigModel();
                model.Ver = tempModel.productVersion;
                model.MD5 = tempModel.md5;
                model.Url = tempModel.productUpgradeUrl;
                // Persists version, MD5 and upgrade URL under the fixed app key; StartUpdate later
                // saves its progress under the same key.
                UpdateBLL.SaveAppUpdateConfigInfo(model, "DALMEVIA_iManager");
                this.UpdatePrompt("检测到最新版本，请升级");

                //存在强制升级
                if (this.IsExistForceUpdate())
                {
                    Log.WriteLog("服务端返回信息，有升级，且是存在强制升级");
                    _isForceUpdate = true;

                    Log.WriteLog("强制升级");
                    // Forced mode labels the second button "退出", so declining exits instead of
                    // launching the main app.
                    this.SetButtonState(UpdateButtonState.ForceUpdate);
                }
                else
                {
                    Log.WriteLog("服务端返回信息，有升级，且非强制升级");
                    this.SetButtonState(UpdateButtonState.UnForceUpdate);
                }
            }
        }

        /// <summary>
        /// 是否存在强制升级
        /// </summary>
        /// <returns></returns>
        private bool IsExistForceUpdate()
        {
            // Matches only the exact uppercase "Y"; FindIndex returns -1 when no entry matches,
            // giving false.
            int i = _appServerModelList.FindIndex(m => { return m.isForce == "Y"; });
            if (i >= 0)
            {
                return true;
            }
            return false;
        }

        private bool StartUpdate(AppUpdateConfigModel upModel)
        {
            // Called from worker threads in both flows; shows the progress widgets and the target
            // version before any step runs.
            this.Invoke(new Action(() =>
            {
                progressBarUpdate.Visible = true;
                labelPrgTip.Visible = true;
                pictureBoxPrgLogo.Visible = true;
                lblTip.Visible = true;
                labelUpdateTopTip.Text = string.Format("正在为您升级平台到 V{0}，请稍后", upModel.Ver);
            }));


            // Hides both buttons so the user can't exit or restart while files are being replaced.
            this.SetButtonState(UpdateButtonState.AllHide);

            // The main app is closed before the disk check and file replacement so its files
            // aren't held open.
            UpdateBLL.CloseMainAppProcess();

            UpdateResult result = null;

            string noHardDiskSpace = string.Empty;  //软件硬盘是否到极限标志,空 -- 剩余空间充足
            // The out string carries the message shown and logged when free space is too low; an
            // empty string means there is enough room.
            if (!UpdateBLL.CheckHardDiskFreeSpace(out noHardDiskSpace))
            {
                this.UpdateFail(upModel, noHardDiskSpace);
                Log.WriteLog(noHardDiskSpace);
                return false;
            }

            //停止证书服务，文件夹可以覆盖
            Log.WriteLog("停止证书服务");
            this.UpdatePrompt("停止证书服务");
            UpdateBLL.StopFaxService();

            // Each stage runs only while its flag on upModel is unset, and after it succeeds the
            // flag is set and the model saved under the app key, so the stored record shows how
            // far the update got.
            if (!upModel.IsBak)
            {
                this.UpdatePrompt("备份主程序");
                Log.WriteLog("备份主程序");
                // UpdateProgress is passed so the backup can drive the label and progress bar from
                // its own thread.
                result = UpdateBLL.BakMainApp(UpdateProgress);
                if (result.ResultCode == ResultCode.Error)
                {
                    this.UpdateFail(upModel, "升级失败，请重试。");
                    Log.WriteLog("备份主程序失败" + result.ExceptMsg);
                    return false;
                }
                upModel.IsBak = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_iManager");
                Log.WriteLog("备份主程序成功");
            }

            List<string> lstDelFiles;

            if (!upModel.IsDownload)
            {
                this.UpdatePrompt("下载安装包");
                Log.WriteLog(string.Format("下载安装包：{0}", upModel.Url));
                string tempFilePath = UpdateBLL.GetAppUpdateZipFilePath("DALMEVIA_iManager");
                result = UpdateBLL.DownLoadApp(upModel.Url, tempFilePath, this.UpdateProgress, null);
                if (result.ResultCode == ResultCode.Error)
                {
                    this.UpdateFail(upModel, "服务器连接异常,请您先检查网络状态！");
                    Log.WriteLog("下载失败" + result.ExceptMsg);
                    return false;
                }
                Log.WriteLog("下载安装包成功");

                // The downloaded file's hash must equal the server's MD5 string exactly, letter
                // case included; any mismatch fails before unzipping.
                string localMd5 = Md5ToString.MD5File(tempFilePath);
                if (localMd5 != upModel.MD5)
                {
                    this.UpdateFail(upModel, "文件校验不一致，升级失败，请联系服务商或稍后再试。");
                    Log.WriteLog(string.Format("下载安装包文件MD5校验失败，服务端MD5：{0}，下载包MD5：{1}", upModel.MD5, localMd5));
                    return false;
                }
                upModel.IsDownload = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_iManager");
                Log.WriteLog("文件校验成功");
            }

            if (!upModel.IsUnZip)
            {
                Log.WriteLog("解压安装包");
                this.UpdatePrompt("解压安装包");
                result = UpdateBLL.UnZipApp("DALMEVIA_iManager");
                if (result.ResultCode == ResultCode.Error)
                {
                    this.UpdateFail(upModel, "文件解压失败，请重试。");
                    Log.WriteLog("文件解压失败" + result.ExceptMsg);
                    return false;
                }
                upModel.IsUnZip = true;
                UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_iManager");
                Log.WriteLog("解压安装包成功");
            }

            Log.WriteLog("安装中");
            this.UpdatePrompt("安装中");
            // Filled by SetupMainAppUpdate and handed to the rollback overload of UpdateFail, so a
            // failed install or database step can take those files into account.
            lstDelFiles = new List<string>();
            result = UpdateBLL.SetupMainAppUpdate(lstDelFiles);
            if (result.ResultCode == ResultCode.Error)
            {
                // The flag is set before rollback but not saved, unlike the success path just
                // below.
                upModel.IsSetupUpdateFiles = true;
                this.UpdateFail(upModel, lstDelFiles, "安装失败，请联系服务商。");
                Log.WriteLog("安装失败" + result.ExceptMsg);
                return false;
            }
            upModel.IsSetupUpdateFiles = true;
            UpdateBLL.SaveAppUpdateConfigInfo(upModel, "DALMEVIA_iManager");
            Log.WriteLog("安装成功");

            Log.WriteLog("执行数据库升级脚本");
            this.UpdatePrompt("数据库升级中");
            result = UpdateBLL.UpdateDB("DALMEVIA_iManager");
            if (result.ResultCode == ResultCode.Error)
            {
                // The database is rolled back first, then UpdateFail restores the program files,
                // so both return to the old version.
                UpdateBLL.RollbackDB("DALMEVIA_iManager");
                this.UpdateFail(upModel, lstDelFiles, "安装失败，请联系服务商。");
                Log.WriteLog("数据库升级失败，已回滚。" + result.ExceptMsg);
                return false;
            }

            this.UpdatePrompt("数据库升级成功");

            this.UpdatePrompt("正在校验新版程序");
            // These clean-up steps run only after install and database upgrade both succeed, and
            // each one is followed by the registry version write.
            AppBLL.DelUserAction();
            AppBLL.SetNewVerFirstRunToLocalDB();
            UpdateBLL.DelUpdateFolder("DALMEVIA_iManager");
            UpdateBLL.DelJWTFile();

            // Writes the new main version to the registry; a later read of the installed version
            // depends on this step.
            UpdateBLL.SetMainAppVerToRegedit(upModel.Ver);

            UpdateBLL.SetStartAppRUNASADMINToRegedit();
            // Stores this package's silent version; for full upgrades upModel.silentver was never
            // set by StartAllUpdate.
            GlobalManager.instance.SetLastUserInfoConfig("slientUpgradeVersion", upModel.silentver);

            this.UpdatePrompt("安装完成");
            Log.WriteLog("安装完成");
            // Blocks the worker thread for 2 seconds so "安装完成" stays visible before the caller
            // goes on or the app exits.
            Thread.Sleep(2000);
            return true;
        }

        /// <summary>
        /// 单线程中使用
        /// </summary>
        /// <param name="msg"></param>
        private void UpdatePrompt(string msg)
        {
            // Invoke marshals to the UI thread and waits; when called from the UI thread, as in
            // the ignore-button path, it runs the action directly.
            this.Invoke(new Action(() =>
            {
                this.lblTip.Text = msg;
            }));
        }

        private void UpdateFail(AppUpdateConfigModel upModel, string msg = "升级失败，请重试。")
        {
            // In repair mode the rollback comes before the prompt and only exit is offered; in
            // normal mode the buttons and message come first and the rollback last.
            if (UpdateGlobalManager.instance.StartParam.Contains("rpm"))
            {
                UpdateBLL.RollBackMainApp(upModel);
                Log.WriteLog("启动参数为修复主程序，修复失败，提示重装。");
                this.UpdatePrompt("程序损坏，请重新卸载安装。");
                this.SetButtonState(UpdateButtonState.OnlyExit);
            }
            else
            {
                //升级失败，强制升级退出，非强制升级跳过
                if (_isForceUpdate)
                {
                    this.SetButtonState(UpdateButtonState.OnlyExit);
                }
                else
                {
                    this.SetButtonState(UpdateButtonState.ErrorSkip);
                }
                this.UpdatePrompt(msg);

                UpdateBLL.RollBackMainApp(upModel);
            }
        }

        /// <summary>
        /// Same flow as the other overload, but passes the install file list to RollBackMainApp;
        /// used once the install step has run.
        /// </summary>
        private void UpdateFail(AppUpdateConfigModel upModel, List<string> lstDelFiles, string msg = "升级失败，请重试。")
        {
            if (UpdateGlobalManager.instance.StartParam.Contains("rpm"))
            {
                UpdateBLL.RollBackMainApp(upModel);
                Log.WriteLog("启动参数为修复主程序，修复失败，提示重装。");
                this.UpdatePrompt("程序损坏，请重新卸载安装。");
                this.SetButtonState(UpdateButtonState.OnlyExit);
            }
            else
            {
                //升级失败，强制升级退出，非强制升级跳过
                if (_isForceUpdate)
                {
                    this.SetButtonState(UpdateButtonState.OnlyExit);
                }
                else
                {
                    this.SetButtonState(UpdateButtonState.ErrorSkip);
                }
                this.UpdatePrompt(msg);

                UpdateBLL.RollBackMainApp(upModel, lstDelFiles);
            }
        }

        /// <summary>
        /// 下载进度回调函数--不是主调线程
        /// </summary>
        /// <param name="curbytes"></param>
        /// <param name="allbytes"></param>
        private void bll_DownLoadProgress(long curbytes, long allbytes)
        {
            // Shows raw byte counts, e.g. 512 of 2048 bytes reads "下载文件：512 / 2048".
            this.UpdatePrompt(string.Format("下载文件：{0} / {1}", curbytes, allbytes));
        }

        private void UpdateProgress(string msg, int maxvalue, int curvalue, object par1)
        {
            this.Invoke(new Action(() =>
            {
                this.lblTip.Text = msg;
                // Maximum is set before Value because ProgressBar throws when Value falls outside
                // its current range, e.g. Value 50 with the earlier Maximum of 10.
                progressBarUpdate.Maximum = maxvalue;
                progressBarUpdate.Value = curvalue;
            }));
        }

        private void SetButtonState(UpdateButtonState st)
        {
            this.Invoke(new Action(() =>
            {
                // Both buttons are re-enabled every time, so each state below controls only
                // visibility and text.
                buttonUpdate.Enabled = true;
                buttonExit.Enabled = true;
                switch (st)
                {
                    case UpdateButtonState.OnlyExit:
                        buttonUpdate.Visible = false;
                        buttonExit.Text = "退出";
                        buttonExit.Visible = true;
                        break;
                    case UpdateButtonState.ForceUpdate:
                        buttonUpdate.Text = "确认升级";
                        buttonUpdate.Visible = true;
                        buttonExit.Text = "退出";
                        buttonExit.Visible = true;
                        break;
                    case UpdateButtonState.UnForceUpdate:
                        buttonUpdate.Text = "确认升级";
                        buttonUpdate.Visible = true;
                        buttonExit.Text = "忽略";
                        buttonExit.Visible = true;
                        break;
                    case UpdateButtonState.AllHide:
                        buttonUpdate.Visible = false;
                        buttonExit.Visible = false;
                        break;
                    case UpdateButtonState.ErrorSkip:
                        buttonUpdate.Visible = false;
                        buttonExit.Text = "跳过";
                        buttonExit.Visible = true;
                        break;
                }

                panelButton.LayoutChild();
            }));
        }

        /// <summary>
        /// Branches on the button text set by SetButtonState, so these strings must match the ones
        /// assigned there exactly.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            //强制更新，忽略更新，退出程序
            if (this.buttonExit.Text == "退出")
            {
                // Exit removes the update folder and quits without launching the main app.
                UpdateBLL.DelUpdateFolder("DALMEVIA_iManager");
                Log.WriteLog("点击退出");
                Application.Exit();//退出应用
            }
            else if (this.buttonExit.Text == "忽略")
            {
                UpdateBLL.DelUpdateFolder("DALMEVIA_iManager");
                Log.WriteLog("点击忽略，启动主程序，启动参数为空");
                // Runs on the UI thread here, so its network call and any StartUpdate work block
                // the window until done.
                this.SilentUpgrade();
                //runmainapp
                UpdateBLL.RunMainApp("updateapp");
                Application.Exit();//退出应用
            }
            else if (this.buttonExit.Text == "跳过")
            {
                Log.WriteLog("点击跳过，启动主程序，启动参数为空");
                ErrorSkip();
            }
        }

        /// <summary>
        /// Used after a failed non-forced upgrade: it clears the update folder, then launches the
        /// main app with "updateapp" and quits.
        /// </summary>
        private static void ErrorSkip()
        {
            //删除update文件夹
            UpdateBLL.DelUpdateFolder("DALMEVIA_iManager");
            Log.WriteLog("升级过程异常，自动跳过，启动主程序，启动参数为空");
            //runmainapp
            UpdateBLL.RunMainApp("updateapp");
            Application.Exit();//退出应用
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            Log.WriteLog("点击升级");
            // Shows only the work panel; progress then comes from the background update through
            // Invoke.
            panelGetUpdate.Visible = false;
            panelShowUpdateinfoAll.Visible = false;
            panelUpdateWork.Visible = true;
            StartAllUpdate();
        }

        /// <summary>
        /// 开始小版本升级和全量升级
        /// </summary>
        private void StartAllUpdate()
        {
            Func<bool> func = new Func<bool>(() =>
            {
                bool startUpdateSuccess = true;
                // Each entry is upgraded in list order with its url, md5 and productVersion, and
                // the loop stops at the first failure, so later packages stay unapplied.
                foreach (AppServerInfoModel tempAppServerModel in _appServerModelList)
                {
                    AppUpdateConfigModel upModel = new AppUpdateConfigModel();
                    upModel.Ver = tempAppServerModel.productVersion;
                    upModel.MD5 = tempAppServerModel.md5;
                    upModel.Url = tempAppServerModel.url;
                    startUpdateSuccess = StartUpdate(upModel);
                    //含关联应用，升级失败，直接退出循环
                    if (!startUpdateSuccess)
                    {
                        break;
                    }
                }

                // With an empty list the loop never runs, so the result stays true.
                return startUpdateSuccess;
            });

            //开始升级
            func.BeginInvoke(new AsyncCallback(this.SetupCallback), null);
        }

        public void SetupCallback(IAsyncResult r)
        {

            // Gets the original Func from the remoting AsyncResult to call EndInvoke, which
            // returns the chain result or rethrows an exception from the delegate; on false
            // nothing happens here and the window keeps the buttons set by UpdateFail.
            if (((r as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate as Func<bool>).EndInvoke(r) == true)
            {
                //检测主程序1.4.0是否是关联第三方应用前的首个包时启用
                if (UpdateBLL.IsDB140())
                {
                    SearchThirdApp();
                }

                try
                {
                    //清空登录jwt，可能由于升级原因需要再次登录
                    if (File.Exists("..\\DataBase\\libj.dll"))
                    {
                        File.Delete("..\\DataBase\\libj.dll");
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteLog("升级成功，清空jwt异常: " + ex.Message);
                }
                finally
                {
                    // Runs in finally, so the main app starts and the updater quits even when
                    // deleting the login file throws.
                    UpdateBLL.RunMainApp("updateapp");
                    Application.Exit();//退出应用
                }
            }
        }

        /// <summary>
        /// 检索第三方应用，暂时只支持财务应用
        /// </summary>
        private void SearchThirdApp()
        {
            try
            {
                //如果是1.4之前，直接跳过检索
                Version ver = new Version(AppBLL.GetMainAppVersionNew());
                // Installed versions below 1.4, e.g. "1.3.9", skip the search; a version string
                // that Version can't parse throws into the catch below.
                Version vertemp = new Version("1.4");
                if (ver < vertemp)
                {
                    return;
                }

                string strLoginTaxid = string.Empty;    //登录企业税号
                string enterId;    //登录企业编码
                AppBLL.GetLastLoginTaxID(out strLoginTaxid, out enterId);

                //未登录状态下，无税号数据时直接跳过检索
                if (string.IsNullOrEmpty(enterId))
                {
                    // Without a stored enterprise id there is no account to query the store for,
                    // so the search ends.
                    return;
                }

                List<AppInfoModel> storeModel = AppBLLNew.GetAppStoreInfoFromWeb(enterId);

                //第三方应用检索匹配
                foreach (AppInfoModel item in storeModel)
                {
                    // Only store entries marked "1" are searched for locally; a found executable
                    // is recorded locally with a success state and then reported to the server.
                    if (item.isLocalInstalled == "1")
                    {
                        string exePath = new FindLocalExeBLL().Find(item.shortcutName, item.installationPath, item.registryName);
                        if (!string.IsNullOrEmpty(exePath))
                        {
                            Log.WriteLog("本地检测到该应用：" + exePath);
                            AppBLL.AddOrUpdateLocalOrgApp(enterId, item.AppID, item.NewVer, AppLocalSetupState.Succ, exePath);

                            AppBLL.UploadOrgidAppToServer(item.AppID, item.AppName, item.ShowName, item.NewVer);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure here is only logged, since SetupCallback still has to launch the
                // main app after this method returns.
                Log.WriteLog("升级成功后，检索第三方应用异常：" + exp.Message);
            }
        }

        protected override void DefWndProc(ref Message m)
        {
            // A private window message id that the main app sends; receiving it tells the pipe
            // manager to wait for a pipe message.
            const Int32 WM_SET_UPDATE_WAIT_MSG = 0x9096;

            switch (m.Msg)
            {
                case WM_SET_UPDATE_WAIT_MSG:
                    {
                        _pipeManager.SetWaitGetMsg();
                        Log.WriteLog("收到主程序发来Windows消息");
                    }
                    break;
            }

            // Every message, including the custom one, still goes to the base handler.
            base.DefWndProc(ref m);
        }
    }
}
