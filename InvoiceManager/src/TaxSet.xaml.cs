/*
 * Checks the local tax disc device and its driver, shows its type, number and registration state,
 * and lets the user register or change the disc's certificate password. When the grid loads, a
 * one-shot timer runs the refresh handler, which starts LoadTaxDiscInformation if the network is
 * up. That method branches on the code returned by DriveCheckHelper.CheckDrive: it may install the
 * driver and call itself again, show an error state, or open AddCertificatePwd and send the result
 * to the server's UpdateTaxDiscType endpoint as a GET query. btnUpdate_Click toggles between an
 * edit state and a save state, checks the password against the device, posts it to the same
 * endpoint and then stores it locally. The latest device result is kept in the data field, which
 * both paths overwrite.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;
using System.Reflection;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
namespace DALMEVIA.VALMENO.MainApp
{
    public partial class TaxSet : UserControl
    {

        private object lockObj = new object();

        /// <summary>
        /// Latest CheckDrive result; each load or save reads the device again and replaces it.
        /// </summary>
        private msg data;
        /// <summary>
        /// Outcome of the most recent AddCertificatePwd dialog; true only when the dialog closed
        /// with an OK result.
        /// </summary>
        public bool result = false;

        /// <summary>
        /// Static, so this model is shared by every TaxSet instance; it is set only in the code 4
        /// registration path.
        /// </summary>
        private static TaxdiscModel taxdiscModel = null;
        /// <summary>
        /// Static store of the password last entered in the registration dialog, shared across
        /// instances and read back into the password box.
        /// </summary>
        private static string pwdcer = null;

        /// <summary>
        /// Used as a one-shot delay: it is started on load and stopped on its first tick.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public TaxSet()
        {
            InitializeComponent();
        }

        #region 网络请求相关
        /// <summary>
        /// 金税盘检测方法
        /// </summary>
        private void LoadTaxDiscInformation()
        {
            #region 网络检测
            // With no network the check stops at once and both the Update button and the password
            // box stay disabled.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                taxServiceStatus.Text = "无网络连接";
                btnUpdate.IsEnabled = false;
                txtCertificatePwd.IsEnabled = false;
                return;
            }
            #endregion

            // The returned code selects the branch below: -1 is a driver or device error, 0 is no
            // registration record, 3 is a device fault, 1 or 2 is a device whose driver may still
            // need installing, and 4 is a device that still needs its service registered.
            data = DriveCheckHelper.CheckDrive();

            //驱动验证
            if (data.code == -1)
            {
                // The device error text is logged first; its exact wording then decides which
                // recovery path runs.
                LogHelper.WriteLog(data.msgData);
                string curentPath = AppDomain.CurrentDomain.BaseDirectory;

                DirectoryInfo directoryInfo = new DirectoryInfo(curentPath);

                string curentsuperPath = directoryInfo.Parent.FullName;

                string baiwangpath = curentsuperPath + "\\PackBaiWang\\install.bat";

                // Device not recognised: the monitoring service is stopped, the driver is
                // installed, and the device is read again.
                if (data.msgData.Equals("无法识别设备"))
                {
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                    DriveCheckHelper.StopService("FWQ_Monitoring");
                    DriveCheckHelper.DriveInstallation(data, 0);
                    data = DriveCheckHelper.CheckDrive();

                    // If the driver is now installed, the controls are enabled and the whole check
                    // runs again from the start with the new state.
                    if (data.isInstallationDrive == true)
                    {
                        btnUpdate.IsEnabled = true;
                        txtCertificatePwd.IsEnabled = true;
                        LoadTaxDiscInformation();
                    }
                    else
                    {
                        taxServiceStatus.Text = "请接入开票终端";
                        lblStype.Text = data.msgData;
                        lblDiskNo.Text = data.msgData;
                        btnUpdate.IsEnabled = false;
                        txtCertificatePwd.IsEnabled = false;
                    }
                }
                else if (data.msgData.Equals("驱动未安装"))
                {
                    // Driver missing: two batch files from the application base directory are run
                    // one after the other, then the monitoring service is checked.
                    string abspath = curentPath + "run_Stopselit_Booter_Inst.bat";

                    DriveCheckHelper.runProcess(abspath, "", false);

                    string curentlpath = curentPath + "\\PackBaiWang\\install.bat";

                    DriveCheckHelper.runProcess(curentlpath, "", false);

                    // The service must exist before it can be started; if it is missing, the user
                    // is told to restart the system instead.
                    if (DriveCheckHelper.IsServiceIsExisted("FWQ_Monitoring"))
                    {
                        if (!DriveCheckHelper.IsServiceStart("FWQ_Monitoring"))
                        {
                            DriveCheckHelper.StartService("FWQ_Monitoring");
                        }
                        // A second read that still reports a missing driver counts as an install
                        // failure; any other result reruns the full check.
                        data = DriveCheckHelper.CheckDrive();
                        if (data.code == -1 && data.msgData == "驱动未安装")
                        {
                            taxServiceStatus.Text = "驱动安装失败";
                            btnUpdate.IsEnabled = false;
                            txtCertificatePwd.IsEnabled = false;
                        }
                        else
                        {
                            LoadTaxDiscInformation();
                        }
                    }
                    else
                    {
                        taxServiceStatus.Text = "百旺金税盘服务已被禁用，默认系统启动时软件自动打开服务，请重启系统尝试";
                        btnUpdate.IsEnabled = false;
                        txtCertificatePwd.IsEnabled = false;
                    }
                }
                else if (data.msgData.IndexOf("驱动安装失败") > -1)
                {
                    taxServiceStatus.Text = "请接入开票终端";
                    lblStype.Text = data.msgData;
                    lblDiskNo.Text = data.msgData;
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                }
                else
                {
                    // Every other -1 message is shown verbatim inside a generic software-fault
                    // text.
                    taxServiceStatus.Text = "软件故障请联系管理员：" + data.msgData + "，请联系您所使用的软件供应商";
                    lblStype.Text = data.msgData;
                    lblDiskNo.Text = data.msgData;
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                }
                // Every -1 branch ends here, so none of them reaches the service status check at
                // the end of the method.
                return;
            }
            else if (data.code == 0)
            {
                taxServiceStatus.Text = "暂无金税盘注册信息";
                btnUpdate.IsEnabled = false;
                txtCertificatePwd.IsEnabled = false;
                return;
            }
            else if (data.code == 3)
            {
                btnUpdate.IsEnabled = false;
                txtCertificatePwd.IsEnabled = false;
                taxServiceStatus.Text = "金税盘发生故障";
                return;
            }
            else if (data.code == 2 || data.code == 1)
            {
                //驱动验证
                if (!data.isInstallationDrive)
                {

                    taxServiceStatus.Text = "正在安装驱动";
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                    DriveCheckHelper.StopService("FWQ_Monitoring");
                    DriveCheckHelper.DriveInstallation(data, 0);
                    data = DriveCheckHelper.CheckDrive();

                    if (data.isInstallationDrive)
                    {
                        btnUpdate.IsEnabled = true;
                        txtCertificatePwd.IsEnabled = true;
                        LoadTaxDiscInformation();
                    }
                    else
                    {
                        taxServiceStatus.Text = "驱动安装失败";
                        lblStype.Text = data.msgData;
                        lblDiskNo.Text = data.msgData;
                        btnUpdate.IsEnabled = false;
                        txtCertificatePwd.IsEnabled = false;
                    }
                    return;
                }

                #region 界面刷新
                // From here on the device has a working driver, so its type, disc number and
                // stored certificate password are shown.
                lblStype.Text = data.type;
                lblDiskNo.Text = data.discId;
                txtCertificatePwd.Password = data.certificatePwd;
                #endregion

                string taxpayer_No = UserAndSoftInfo.taxpayer_No;

                //纳税人Id不相同
                if (!data.TaxpayerId.Equals(taxpayer_No))
                {
                    string errMsg = "纳税人与纳税识别号与终端不符，终端纳税人识别号：" + data.TaxpayerId;
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                    taxServiceStatus.Text = "软件故障请联系管理员：" + errMsg + "，请联系您所使用的软件供应商";
                    return;
                }
                else
                {
                    //服务发现器未注册
                    if (data.certificatePwd == "")
                    {
                        taxServiceStatus.Text = "请先注册服务发现器";
                    }
                    //设备故障
                    else if (!string.IsNullOrEmpty(data.msgData))
                    {
                        taxServiceStatus.Text = "服务设备发生故障：";
                    }
                    else
                    {
                        //注册
                        if (DriveCheckHelper.IsServiceStart("FWQ_Monitoring"))
                        {
                            taxServiceStatus.Text = "服务设备注册信息正常";
                        }
                        else
                        {
                            taxServiceStatus.Text = "请确认本机/域服务发现器是否启动，否则打印票据会报错";
                        }
                        return;
                    }
                    // The dialog receives a model with empty ip, port and password; it fills in
                    // the password.
                    TaxdiscModel model = new TaxdiscModel()
                            {
                                discNo = data.discId,
                                taxpayerId = taxpayer_No,
                                discType = data.stype.ToString(),
                                ip = "",
                                port = "",
                                certificatePwd = ""
                            };

                    //打开密码窗口
                    AddCertificatePwd addcer = new AddCertificatePwd(model);
                    result = addcer.ShowDialog() == true;

                    if (result)
                    {
                        pwdcer = addcer._taxdiscModel.certificatePwd;
                        // After OK, the stored record for this disc and taxpayer is loaded and
                        // overwritten with the new password, the local IP and port 26668 before it
                        // is sent.
                        model = TaxDiscBLL.Instance().GetTaxDiscByDiscId(data.discId, taxpayer_No);
                        model.certificatePwd = pwdcer;
                        model.ip = NetWorkHelper.GetAddressIP();
                        model.port = "26668";
                        //更新注册服务UpdateTaxDiscType
                        string json;

                        // If the connection drops before the request, the method returns without
                        // sending and without the final status update.
                        if (!NetWorkHelper.IsConnectedInternet())
                        {
                            return;
                        }

                        // The six values go into a fixed-order query string without escaping, e.g.
                        // taxpayerId=A&discType=2&ip=B&password=C&discNo=D&port=26668.
                        string paras = "taxpayerId={0}&discType={1}&ip={2}&password={3}&discNo={4}&port={5}";
                        paras = string.Format(paras, model.taxpayerId, model.discType, model.ip, model.certificatePwd, model.discNo, model.port);
                        json = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UpdateTaxDiscType"), paras);
                    }
                }
            }
            else if (data.code == 4)
            {
                // Code 4: the device is readable but not registered, so after the same taxpayer
                // check the user is asked for a password straight away.
                string taxpayer_No = UserAndSoftInfo.taxpayer_No;
                lblStype.Text = data.type;
                lblDiskNo.Text = data.discId;
                //设置模型
                if (!data.TaxpayerId.Equals(taxpayer_No))
                {
                    string errMsg = "纳税人与纳税识别号与终端不符，终端纳税人识别号：" + data.TaxpayerId;
                    btnUpdate.IsEnabled = false;
                    txtCertificatePwd.IsEnabled = false;
                    taxServiceStatus.Text = "软件故障请联系管理员：" + errMsg + "，请联系您所使用的软件供应商";
                    return;
                }
                taxServiceStatus.Text = "请先注册服务发现器";
                // The new model is kept in the static field so that the dialog's result and the
                // later request share the same object.
                taxdiscModel = new TaxdiscModel()
                    {
                        discNo = data.discId,
                        taxpayerId = taxpayer_No,
                        discType = data.stype.ToString(),
                        ip = "",
                        port = "",
                        certificatePwd = ""
                    };
                lblStype.Text = data.type;
                lblDiskNo.Text = taxdiscModel.discNo;
                AddCertificatePwd addcer = new AddCertificatePwd(taxdiscModel);
                // Cancelling the dialog returns right away, so the service status below is not
                // checked.
                result = addcer.ShowDialog().Value;

                if (result)
                {
                    pwdcer = addcer._taxdiscModel.certificatePwd;
                    txtCertificatePwd.Password = pwdcer;
                    taxdiscModel.certificatePwd = pwdcer;
                    taxdiscModel.ip = NetWorkHelper.GetAddressIP();
                    taxdiscModel.port = "26668";
                    // The taxpayer number is set again from the logged-in user before the request
                    // is built.
                    taxdiscModel.taxpayerId = UserAndSoftInfo.taxpayer_No;
                    //更新注册服务UpdateTaxDiscType
                    string json;

                    if (!NetWorkHelper.IsConnectedInternet())
                    {
                        return;
                    }

                    string paras = "taxpayerId={0}&discType={1}&ip={2}&password={3}&discNo={4}&port={5}";
                    paras = string.Format(paras, taxdiscModel.taxpayerId, taxdiscModel.discType, taxdiscModel.ip,
                        taxdiscModel.certificatePwd, taxdiscModel.discNo, taxdiscModel.port);
                    json = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UpdateTaxDiscType"), paras);
                    // Only a response that contains the word for success enables the Update button
                    // and shows the new password.
                    if (json.IndexOf("成功") > -1)
                    {
                        btnUpdate.IsEnabled = true;
                        txtCertificatePwd.Password = pwdcer;
                    }
                }
                else
                {
                    return;
                }
            }

            // Reached by codes 1 and 2 after the registration dialog, by code 4 after an accepted
            // dialog, and by any code not handled above; a stopped monitoring service disables
            // editing.
            if (DriveCheckHelper.IsServiceStart("FWQ_Monitoring"))
            {
                taxServiceStatus.Text = "服务设备注册信息正常";
            }
            else
            {
                taxServiceStatus.Text = "请确认本机/域服务发现器是否启动，否则打印票据会报错";
                btnUpdate.IsEnabled = false;
                txtCertificatePwd.IsEnabled = false;
            }

        }
        #endregion

        /// <summary>
        /// 加载窗口时开启定时器和加载金税 信息
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            //定时器执行事件
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            //设置时间 用来控制什么时间检查一次倒计时
            dispatcherTimer.Interval = new TimeSpan(00, 00, 01);
            // The one-second interval delays the first device check until after the grid has
            // loaded, and the tick runs on the UI thread.
            dispatcherTimer.Start();

        }

        /// <summary>
        /// 先停止定时器，再检查金税信息
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping before the refresh makes the timer fire only once, so later checks happen
            // only through the Refresh button.
            dispatcherTimer.Stop();
            // Null arguments are passed because the refresh handler does not read its sender or
            // event data.
            btnRefresh_Click(null, null);
        }
        /// <summary>
        /// 刷新按钮事件-检查金税信息
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                // The main window's type must have a public method named ShowNetMessage that takes
                // no arguments, because it is found and called by reflection.
                Window mainWindow = Application.Current.MainWindow;
                MethodInfo method = mainWindow.GetType().GetMethod("ShowNetMessage");
                method.Invoke(mainWindow, null);

                return;
            }
            else
                LoadTaxDiscInformation();
        }

        private void tabtopPanl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// 修改保存密码
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The button's own caption holds the edit state: one caption means the box is locked,
            // the other means it is open for editing.
            Button btn = (Button)sender;
            #region 网络检测
            if (!NetWorkHelper.IsConnectedInternet())
            {
                MessageBoxHelper.Show("无网络连接,无法更新金税盘密码", "提示信息", MessageBoxButton.OK, 347, 187);
                return;
            }
            #endregion
            // The first click only unlocks the password box and shows its border; nothing is
            // checked or saved.
            if (btn.Content.Equals("修改"))
            {
                btn.Content = "保存";
                txtCertificatePwd.IsEnabled = true;
                txtCertificatePwd.BorderThickness = new Thickness(1);
                return;
            }
            if (btn.Content.Equals("保存"))
            {

                // An empty password is refused before the device is read.
                if (string.IsNullOrEmpty(txtCertificatePwd.Password))
                {
                    MessageBoxHelper.Show("备案密码不能为空", "提示信息", MessageBoxButton.OK, 347, 187);
                    return;
                }
                // The device is read again at save time, and this result also replaces the shared
                // data field.
                data = DriveCheckHelper.CheckDrive();

                // Codes 0 and 3 only show a message and save nothing.
                if (data.code == 0)
                {
                    MessageBoxHelper.Show(data.msgData, "提示信息", MessageBoxButton.OK, 347, 187);
                }
                else if (data.code == 3)
                {
                    MessageBoxHelper.Show("金税盘发生故障", "提示信息", MessageBoxButton.OK, 347, 187);
                }
                else
                {
                    //驱动验证
                    if (data.code == 2 || data.code == 1)
                    {
                        if (!data.isInstallationDrive)
                        {
                            MessageBoxHelper.Show("驱动未安装！请稍等驱动安装完成再次操作", "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }
                    else if (data.code == -1)
                    {
                        if (data.msgData.Equals("无法识别设备"))
                        {
                            MessageBoxHelper.Show("无法识别设备", "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }
                    //金税卡
                    if (data.stype == 1)
                    {
                        if (txtCertificatePwd.Password.Length < 8)
                        {
                            MessageBoxHelper.Show("密码位数不足，请检查", "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }
                    //税控盘
                    if (data.stype == 2)
                    {
                        if (txtCertificatePwd.Password.Length < 6)
                        {
                            MessageBoxHelper.Show("密码位数不足，请检查", "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }

                    //验证金税盘密码
                    msg msgdata = DriveCheckHelper.CheckPwd(data.stype, txtCertificatePwd.Password);
                    if (msgdata.code != 0)
                    {
                        string dataerrtime = "";

                        // The remaining-try count is the single character nine positions after the
                        // start of that word; if the word is at index 10, the character at index
                        // 19 is parsed.
                        if (msgdata.msgData.IndexOf("剩余") > -1)
                        {
                            dataerrtime = msgdata.msgData.Substring(msgdata.msgData.IndexOf("剩余") + 9, 1);
                        }

                        // A count of 0 ends the save here; counts of 1 or 2 get a lockout warning,
                        // higher counts show how many tries remain, and a message with no count is
                        // shown as it is.
                        if (!string.IsNullOrEmpty(dataerrtime) && int.Parse(dataerrtime) == 0)
                        {
                            string sErr = "您已连续15次输入错误密码，税控盘已经被锁定，请关闭软件，16小时后方可重试。";
                            return;
                        }
                        if (!string.IsNullOrEmpty(dataerrtime) && int.Parse(dataerrtime) <= 2)
                        {
                            string sErr;
                            sErr = "您已经连续输错" + dataerrtime + "次，输错15次密码，税控盘将被锁死并且无法重置，"
                            + "须重置相应税控盘与IC卡后重新开发票;";

                            MessageBoxHelper.Show(sErr, "提示信息", MessageBoxButton.OK, 347, 187);

                            return;
                        }
                        else if (!string.IsNullOrEmpty(dataerrtime))
                        {
                            string errmsg = "系统检测到您的金税盘备案密码错误，剩余重试"
                                        + dataerrtime + "次机会，尝试次数用完后金税盘将被封锁并需要重置，请输入正确密码。如有问题，请联系客服人员：13000000000";
                            MessageBoxHelper.Show(errmsg, "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                        else
                        {
                            MessageBoxHelper.Show(msgdata.msgData, "提示信息", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }

                    //修改金税盘密码
                    //填充模型
                    TaxdiscModel model = new TaxdiscModel()
                    {
                        discNo = data.discId,
                        taxpayerId = data.TaxpayerId,
                        discType = data.stype.ToString(),
                        ip = NetWorkHelper.GetAddressIP(),
                        port = "26668",
                        certificatePwd = txtCertificatePwd.Password
                    };


                    //更新注册服务UpdateTaxDiscType

                    string paras = "taxpayerId={0}&discType={1}&ip={2}&password={3}&discNo={4}&port={5}";
                    paras = string.Format(paras, model.taxpayerId, model.discType, model.ip, model.certificatePwd, model.discNo, model.port);
                    string json = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UpdateTaxDiscType"), paras);
                    // The local record is updated only after the server reply contains the success
                    // word, and it is keyed by the logged-in taxpayer number.
                    if (json.IndexOf("成功") > -1)
                    {
                        //保存修改金税盘密码
                        if (TaxDiscBLL.Instance().UpdateTaxdiscPwd(txtCertificatePwd.Password, UserAndSoftInfo.taxpayer_No))
                        {
                            // Only after both saves succeed does the button go back to its edit
                            // caption and the box lock again; if the local save fails, the box
                            // stays open.
                            btn.Content = "修改";
                            txtCertificatePwd.IsEnabled = false;
                            txtCertificatePwd.BorderThickness = new Thickness(0);
                            MessageBoxHelper.Show("修改成功", "提示信息", MessageBoxButton.OK, 347, 187);
                        }
                    }
                    else
                    {
                        // This failure message appears only when the server reply lacks the
                        // success word, not when the local save fails.
                        MessageBoxHelper.Show("修改失败", "提示信息", MessageBoxButton.OK, 347, 187);
                    }
                }
            }
        }
    }
}
