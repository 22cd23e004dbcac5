/*
 * Runs a hidden WPF window that watches a plugged-in certificate device through the native GetSKSB
 * functions and a COM crypto control. It reports device arrival and removal to a remote HTTP
 * handler, and answers JSON requests from local clients over a TCP ServerSocket. When the internet
 * is reachable, the constructor calls OnStart, which starts the socket server and two timers. t1
 * polls every 10 seconds through PollTimer_Elapsed, and t re-uploads device data through
 * UploadTaxInformation. The upload methods stop t1 while they work with the device and start it
 * again on each path that returns normally. OnReceiveMsg dispatches on serviceId, handles one
 * message at a time through connLocker, and keeps cryTool and cerpwd between requests.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;
using SocketLibrary;
using System.Runtime.InteropServices;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using CertificateDetectionService.Common;
using Cryp_Ctl;
using DALMEVIA.VALMENO.Framework;
using CertificateDetectionService.TaxDiskServiceBLL;
using CertificateDetectionService.Model;
using System.Web.Script.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

namespace CertificateDetectionService
{
    public partial class MainWindow : Window
    {
        #region DllImport
        /// <summary>
        /// In PollTimer_Elapsed a result of 0 is read as no device and 3 as a soft certificate.
        /// Further on, 1 selects the USBKEY user type and 2 selects UDISK.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern int GetSKSBType();
        /// <summary>
        /// OnReceiveMsg ANDs this result with the client's code and treats a zero result as a
        /// missing driver. A plain 0 from this call is reported as "未安装驱动".
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern int GetSKSBDriver();
        /// <summary>
        /// Returns a pointer to an ANSI string, read with Marshal.PtrToStringAnsi, that holds the
        /// device serial for the given type. The serial is compared with request diskId values and
        /// stored in discId.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern IntPtr GetSKSBSN(int type);
        /// <summary>
        /// Returns a pointer to an ANSI string whose first two characters are each parsed as a
        /// digit and summed into a device count. For example, "10" gives 1 and "11" gives 2.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern IntPtr GetSKSBCount();
        #endregion

        #region 字段
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Replaced by each call to StartServerSocket. OnReceiveMsg reads client buffers from its
        /// _listSocketInfo, keyed by the client address string.
        /// </summary>
        private ServerSocket _sm = null;
        /// <summary>
        /// The loopback default is overwritten in OnStart by NetWorkHelper.GetAddressIP before the
        /// server socket binds to it. The value is also sent as the ip parameter of the willConnect
        /// and willDisconnect notifications.
        /// </summary>
        private string ip = "127.0.0.1";
        /// <summary>
        /// The listening port, also sent as the port query parameter, e.g. "port=1113", so the
        /// remote side can reach this service.
        /// </summary>
        private int port = 1113;
        /// <summary>
        /// One serializer shared by every request path, both for parsing client JSON into msg,
        /// ReceiveData and CertInfo and for building replies.
        /// </summary>
        private JavaScriptSerializer serializer = new JavaScriptSerializer();
        private TaxDiscBLL taxDiscBLL = new TaxDiscBLL();
        /// <summary>
        /// The periodic upload timer. It is created only when the "timer" system parameter exists,
        /// so it may stay null; every use in PollTimer_Elapsed checks for null first.
        /// </summary>
        private System.Timers.Timer t;
        /// <summary>
        /// The 10-second poll timer. Both UploadTaxInformation overloads stop it while they read
        /// and open the device, so a poll does not run over an upload in progress.
        /// </summary>
        private System.Timers.Timer t1;
        /// <summary>
        /// The taxpayer id from the last device read, reused by the removal branch of
        /// PollTimer_Elapsed to look up the stored record.
        /// </summary>
        private string nsrsbh;
        private string certificatePwd;
        /// <summary>
        /// The device serial from the last GetSKSBSN read in the int overload, or a fixed value in
        /// test mode. The t timer lambda passes it on each tick.
        /// </summary>
        private string discId;
        /// <summary>
        /// The device type from the last poll: 0 means no device, 2 is forced in test mode, and -1
        /// is set when the native call throws.
        /// </summary>
        private int sType;
        /// <summary>
        /// The last summed device count. Uploads from the poll happen only when the new sum differs
        /// from this value, and it is reset to 0 when no device is seen.
        /// </summary>
        private int count;
        private int sptype;
        /// <summary>
        /// test.ini next to the executable. When its [test] key test reads "true", the poll skips
        /// the native device calls and the uploads skip opening the device.
        /// </summary>
        public string testIniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.ini");
        /// <summary>
        /// Holds the string read from test.ini on each poll. The upload methods compare it with
        /// "true" to skip device access and notification.
        /// </summary>
        public string type;
        /// <summary>
        /// Set once a removal has been handled, so willDisconnect is sent at most once per removal.
        /// It is cleared when a device is seen again.
        /// </summary>
        private bool isdeltax = false;
        private static object objlock = new object();
        /// <summary>
        /// The COM crypto control, created lazily in OnReceiveMsg and kept for later requests.
        /// Because it persists, a device opened by one request is seen by IsDeviceOpened in the
        /// next.
        /// </summary>
        private CryptCtl cryTool = null;
        /// <summary>
        /// Set to true at the end of the request paths in OnReceiveMsg, on client disconnect, and
        /// by TimeoutTimer_Elapsed.
        /// </summary>
        public bool Status = true;
        public bool isStopTimer = false;
        /// <summary>
        /// Stopped by TimeoutTimer_Elapsed, which also sets Status to true.
        /// </summary>
        public System.Timers.Timer chaoshi = new System.Timers.Timer();
        /// <summary>
        /// The certificate password held between requests. The device-open step of OnReceiveMsg
        /// takes it from the request's certPWD, and most replies clear it.
        /// </summary>
        private string cerpwd = "";
        /// <summary>
        /// Starts signaled so the first message gets through. WaitOne consumes the signal and the
        /// finally block's Set releases it, so messages from all socket threads are handled one at
        /// a time.
        /// </summary>
        private static AutoResetEvent connLocker = new AutoResetEvent(true);
        #endregion

        /// <summary>
        /// Hides the window and moves it to the bottom-right of the work area. It starts the
        /// service only when the internet is reachable; otherwise it shows a disconnect message,
        /// and no timer or socket server is started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainWindow()
        {
            InitializeComponent();
            LoadNotify();
            // Subtracting the window size places it flush with the work area's right and bottom
            // edges. For example, a 1920-wide work area and a 300-wide window give Left 1620.
            this.Left = SystemParameters.WorkArea.Width - this.Width;
            this.Top = SystemParameters.WorkArea.Height - this.Height;
            if (!NetWorkHelper.IsConnectedInternet())
            {
                richstate.Dispatcher.Invoke(new Action(delegate
                {
                    richstate.Text = "设备连接路由已断开，无法连接互联网！";
                }));
            }
            else
            {
                OnStart();
            }
        }
        #region 加载系统托盘程序
        /// <summary>
        /// Hides the window instead of closing it, so the timers and the socket server keep
        /// running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // In Win32, ShowWindow command 0 hides the window and 1 shows it in its normal state.
            // All the show and hide handlers here use these two values.
            ShowWindowAsync(new WindowInteropHelper(this).Handle, 0);
        }
        /// <summary>
        /// Called from the constructor right after InitializeComponent. Window_Loaded repeats the
        /// hide once the window is loaded, unless "firstOpen" is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadNotify()
        {
            ///隐藏作业窗口
            ShowWindowAsync(new WindowInteropHelper(this).Handle, 0);
        }
        /// <summary>
        /// Performs the same hide as LoadNotify, but with an event-handler signature so it can be
        /// bound to an event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Hide(object sender, EventArgs e)
        {
            ///隐藏作业窗口
            ShowWindowAsync(new WindowInteropHelper(this).Handle, 0);
        }

        //显示窗口
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Show(object sender, EventArgs e)
        {

            // Command 1 shows the window and restores it if it was minimized or hidden.
            ShowWindowAsync(new WindowInteropHelper(this).Handle, 1);
        }

        //菜单退出
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void exit_Click(object sender, EventArgs e)
        {
            // Closes the window, unlike Close_Click, which only hides it.
            this.Close();
        }

        //左键单击图标打开主窗口
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Reacts only to the left button. It makes the window visible, activates it, and sets
            // the state back to Normal so a minimized window comes up restored.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                this.Activate();
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.WindowState = WindowState.Normal;
                }));
            }
        }
        #endregion

        #region 服务启动，停止，定时器时间触发事件
        /// <summary>
        /// <b>方法内容：</b>服务启动
        /// <b>修改日期：</b>2014-2-28
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnStart()
        {
            #region 初始化请求类
            // Creates the COM control once to test that it is registered, then discards the
            // instance. On failure it shows and logs the error, and startup continues.
            try
            {
                // The same CLSID is used in each place that creates the crypto control in this
                // class.
                Type cryptType = Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8"));
                CryptCtl obj = (CryptCtl)Activator.CreateInstance(cryptType);
            }
            catch (Exception ex)
            {
                richstate.Text = "请在banbenxinxi中安装驱动程序" + ex.ToString();
                LogHelper.WriteLogInfo(ex.ToString());
            }
            #endregion
            //获取IP地址
            ip = NetWorkHelper.GetAddressIP();
            // Must run after the address lookup above, because ServerSocket binds to the ip
            // field's value.
            StartServerSocket();
            //服务已启动：删除主程序等待的标记文件
            System.IO.File.Delete(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestTxt.txt"));
            richstate.Dispatcher.Invoke(new Action(delegate
            {
                richstate.Text = "已开启证书检测服务";
            }));
            // 10 * 1000 gives a 10000 ms poll interval. Each Elapsed call runs on a thread-pool
            // thread, which is why UI text goes through the Dispatcher.
            t1 = new System.Timers.Timer();
            t1.Interval = 10 * 1000;
            t1.Elapsed += new ElapsedEventHandler(PollTimer_Elapsed);
            t1.Start();
            // Start already enables the timer, so setting Enabled afterwards has no further
            // effect.
            t1.Enabled = true;
            SystemParameterBLL bll = new SystemParameterBLL();
            // P_VALUE is a number of seconds. For example, "30" becomes a 30000 ms interval. A
            // non-numeric value makes int.Parse throw out of OnStart and into the constructor.
            SystemParameterModel model = bll.GetSystemParameterByKey("timer");
            if (model != null)
            {
                LogHelper.WriteLogInfo("初始化定时检测时间为:" + (int.Parse(model.P_VALUE) * 1000));
                t = new System.Timers.Timer();
                t.Interval = int.Parse(model.P_VALUE) * 1000;
                // The lambda reads the sType and discId fields at each tick, not when it is
                // created, so it always passes the values left by the latest poll.
                t.Elapsed += new ElapsedEventHandler(delegate(object s, ElapsedEventArgs ee)
                    {
                        UploadTaxInformation(s, ee, sType, discId);
                    });
                t.Enabled = true;
                t.Start();
            }
        }

        /// <summary>
        /// <b>方法内容：</b>检测方法
        /// <b>修改日期：</b>2014-2-28
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PollTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            // Runs every 10 seconds. Without internet it only updates the status text. Otherwise
            // it works out the device type; when a device is present it restarts t and uploads if
            // the device count changed, and when none is present it stops t and sends one
            // willDisconnect notice.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                richstate.Dispatcher.Invoke(new Action(delegate
                {
                    richstate.Text = "设备连接路由已断开，无法连接互联网！";
                }));
            }
            else
            {
                ///判断是否要使用测试方式，如果加载ini文件取出true就直接使用测试设备
                type = INIHelper.Read("test", "test", testIniPath);
                //判断是否是测试方式
                if (type == "true")
                {
                    // Test mode forces type 2, which the upload methods map to UDISK, without
                    // calling the native library.
                    sType = 2;///测试方式直接赋2
                }
                else
                {
                    //获取证书类型 0 表示没有读到设备
                    try
                    {
                        sType = GetSKSBType();
                        if (sType == 0)
                        {
                            richstate.Dispatcher.Invoke(new Action(delegate
                            {
                                richstate.Text = "请插入设备!";
                            }));
                        }
                        else if (sType == 3)
                        {
                            richstate.Dispatcher.Invoke(new Action(delegate
                            {
                                richstate.Text = "软证书没有证书服务端检测信息！";
                            }));
                        }
                        richstate.Dispatcher.Invoke(new Action(delegate
                        {
                            richstate.Text = "设备已连接";
                        }));
                        GetSKSBDriver();
                    }
                    catch (Exception ex)
                    {
                        // If the native call throws (for example when the DLL cannot be loaded),
                        // sType becomes -1. That value is nonzero, so it takes the device-present
                        // branch below.
                        sType = -1;
                    }
                }
                if (sType != 0)///有证书
                {
                    // t is restarted here if a previous pass with no device stopped it.
                    if (t != null)
                    {
                        if (!t.Enabled)
                        {
                            t.Enabled = true;//重新开启定时器
                            t.Start();//开始定时器
                        }
                    }

                    // Cleared so the next removal sends a disconnect notice again.
                    isdeltax = false;
                    if (type == "true")
                    {
                        // Test mode uses a fixed serial and skips the count check and upload from
                        // this timer.
                        discId = "SBH0000345677";
                    }
                    else
                    {
                        //读取是否有插入U盾
                        IntPtr intUDiskCount = GetSKSBCount();
                        string utDiskCount = Marshal.PtrToStringAnsi(intUDiskCount);
                        if (utDiskCount != "")
                        {
                            // Each of the first two characters is parsed as one digit and summed.
                            // For example, "01" gives 0+1=1. A string shorter than two characters
                            // makes Substring throw.
                            string disk1 = utDiskCount.Substring(0, 1);
                            string disk2 = utDiskCount.Substring(1, 1);
                            int resultNum = int.Parse(disk1) + int.Parse(disk2);
                            //如果与上一次读取结果不同就重新读取设备证书号否则不进行处理
                            if (resultNum != count)
                            {
                                count = resultNum;
                                UploadTaxInformation(sType);
                            }
                        }
                    }
                }
                else//没有证书
                {
                    // Resetting to 0 ensures that reinserting the same single device produces a
                    // change (0 to 1) and so a fresh upload.
                    count = 0;
                    if (t != null)
                    {
                        // Stops the periodic upload while no device is present; the present branch
                        // restarts it.
                        t.Stop();//关闭定时器
                    }
                    try
                    {
                        if (isdeltax == false)
                        {
                            // Uses the discId and nsrsbh left by the last upload or test-mode
                            // poll. The notice goes out only when a stored record is found.
                            TaxdiscModel model = taxDiscBLL.GetTaxDiscByDiscId(discId,nsrsbh);
                            if (model != null)
                            {
                                nsrsbh = model.TaxpayerId;
                                sptype = int.Parse(model.DiscType);
                                // The query is built from the stored record. For example, it
                                // produces
                                // willDisconnect?nsrsbh=...&type=2&ip=...&pwd=...&sbh=...&port=1113.
                                string webUrl = "willDisconnect?nsrsbh={0}&type={1}&ip={2}&pwd={3}&sbh={4}&port={5}";
                                webUrl = string.Format(webUrl, nsrsbh, sptype, ip, model.CertificatePwd, discId, port.ToString());
                                string result = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("Business/CertificateInformationSBUP.ashx"), webUrl);
                            }
                            // Set even when no record was found, so no retry happens until a
                            // device is seen again. If an exception occurs first, it stays false
                            // and the next poll tries again.
                            isdeltax = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        richstate.Dispatcher.Invoke(new Action(delegate
                        {
                            richstate.Text = "检测异常：" + ex.ToString();
                        }));
                        LogHelper.ErrorLog("检测异常：", ex);
                    }
                }
            }
        }

        /// <summary>
        /// <b>方法内容：</b>读取设备信息并上传
        /// <b>修改日期：</b>2014-2-28
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UploadTaxInformation(int sType)
        {
            // Called from the poll when the device count changes. It reads the serial and device
            // tax info, finds the stored record, opens the device with the stored password as a
            // check, and sends willConnect unless the device is already open or the password is
            // rejected.
            try
            {
                //暂定定时器
                t1.Stop();
                // Writes the field discId, which the t timer lambda passes on its next tick.
                IntPtr certificateSnPtr = GetSKSBSN(sType);
                discId = Marshal.PtrToStringAnsi(certificateSnPtr);
                //读取设备信息
                DALMEVIA.VALMENO.Framework.msg data = DriveCheckHelper.GetTaxInfo();
                // Both the taxpayer id and the disc id from the device must be non-empty before
                // the stored record is looked up.
                if (!string.IsNullOrEmpty(data.TaxpayerId) && !string.IsNullOrEmpty(data.discId))
                {
                    nsrsbh = data.TaxpayerId;
                    TaxdiscModel discModel = taxDiscBLL.GetTaxDiscByDiscId(data.discId, data.TaxpayerId);
                    if (discModel != null)
                    {
                        // Overwrites the record's disc number with the one just read from the
                        // device before it is sent to the server.
                        discModel.discNo = data.discId;
                        certificatePwd = discModel.CertificatePwd;
                        sptype = int.Parse(discModel.DiscType);
                        discModel.IP = ip;
                        discModel.Port = port.ToString();
                        // A record without a stored password is neither opened nor reported.
                        if (!string.IsNullOrEmpty(discModel.CertificatePwd))
                        {
                            try
                            {
                                Type cryptType = Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8"));
                                CryptCtl yq = (CryptCtl)Activator.CreateInstance(cryptType);//初始化插件

                                string userType = "";
                                // Type 1 maps to USBKEY and 2 to UDISK. Any other value, such as 3
                                // or -1, leaves the user type empty.
                                if (sType == 1)
                                {
                                    userType = "USBKEY";
                                }
                                else if (sType == 2)
                                {
                                    userType = "UDISK";
                                }
                                // In test mode the device is not opened and no willConnect is
                                // sent.
                                if (type != "true")
                                {
                                    yq.OpenDevice(userType, "", 0, discModel.CertificatePwd);
                                    string result = yq.strResult;
                                    int error = yq.ErrCode;
                                    string errMsg = yq.ErrMsg;
                                    // The device is closed only when the open succeeded (ErrCode
                                    // 0), so this temporary control does not keep it open.
                                    if (error == 0)
                                    {
                                        yq.CloseDevice();
                                    }
                                    // If the device is already open elsewhere, the message is
                                    // shown and the method returns with t1 running again and no
                                    // notification sent.
                                    if (errMsg.Equals("设备已经打开!") || errMsg.Equals("设备已经被打开!"))
                                    {
                                        richstate.Dispatcher.Invoke(new Action(delegate
                                        {
                                            richstate.Text = errMsg;
                                        }));
                                        t1.Start();
                                        return;
                                    }
                                    else if (errMsg.IndexOf("验证密码错误,次数还有") > -1)
                                    {
                                        if (taxDiscBLL.DelTaxDiscByDiscNo(discModel.discNo, discModel.TaxpayerId))
                                        {
                                            t1.Start();
                                        }
                                        else
                                        {
                                            t1.Start();
                                            LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        // Any other outcome, including a successful open, sends
                                        // willConnect with the record's values plus this machine's
                                        // ip and port.
                                        string webUrl = "willConnect?nsrsbh={0}&type={1}&ip={2}&pwd={3}&sbh={4}&port={5}";
                                        webUrl = string.Format(webUrl, discModel.TaxpayerId, discModel.DiscType, discModel.IP, discModel.CertificatePwd, discModel.discNo, discModel.Port);
                                        string result2 = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("Business/CertificateInformationSBUP.ashx"), webUrl);
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.ErrorLog("", ex);
                            }
                        }
                    }
                }
                // Also reached after the inner catch logs an error, so t1 resumes after a failed
                // device open.
                t1.Start();
            }
            catch (Exception ex)
            {
                // The outer catch only logs the error.
                LogHelper.WriteLogInfo(ex.ToString());
            }
        }
        /// <summary>
        /// Tick handler of the t timer, with sType and discId passed in from the lambda. It follows
        /// the int overload, with these differences: it does nothing when sType is 0, it also
        /// returns early on "机构代码校验未通过", it updates no status text, and it leaves discNo and sptype
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UploadTaxInformation(object source, ElapsedEventArgs e, int sType, string discId)
        {
            try
            {
                if (sType != 0)
                {
                    //暂定定时器
                    t1.Stop();
                    IntPtr certificateSnPtr = GetSKSBSN(sType);
                    // This assigns the parameter, which hides the field, so the discId field keeps
                    // its earlier value.
                    discId = Marshal.PtrToStringAnsi(certificateSnPtr);
                    LogHelper.WriteLogInfo("检测插入信息时间:" + DateTime.Now.ToString("yyyy-MM-dd:ss.ffff"));
                    //读取设备信息
                    DALMEVIA.VALMENO.Framework.msg data = DriveCheckHelper.GetTaxInfo();
                    if (!string.IsNullOrEmpty(data.TaxpayerId) || string.IsNullOrEmpty(data.discId))
                    {
                        nsrsbh = data.TaxpayerId;
                        TaxdiscModel discModel = taxDiscBLL.GetTaxDiscByDiscId(data.discId, data.TaxpayerId);
                        if (discModel != null)
                        {
                            certificatePwd = discModel.CertificatePwd;
                            discModel.IP = ip;
                            discModel.Port = port.ToString();
                            if (!string.IsNullOrEmpty(discModel.CertificatePwd))
                            {
                                try
                                {
                                    Type cryptType = Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8"));
                                    CryptCtl yq = (CryptCtl)Activator.CreateInstance(cryptType);//初始化插件

                                    string userType = "";
                                    if (sType == 1)
                                    {
                                        userType = "USBKEY";
                                    }
                                    else if (sType == 2)
                                    {
                                        userType = "UDISK";
                                    }
                                    // In test mode the device is not opened and no willConnect is
                                    // sent.
                                    if (type != "true")
                                    {
                                        yq.OpenDevice(userType, "", 0, discModel.CertificatePwd);
                                        string result = yq.strResult;
                                        int error = yq.ErrCode;
                                        string errMsg = yq.ErrMsg;
                                        LogHelper.WriteLogInfo(errMsg);
                                        if (error == 0)
                                        {
                                            yq.CloseDevice();
                                        }
                                        // These three messages return early with t1 restarted and
                                        // no notification sent.
                                        if (errMsg.Equals("设备已经打开!") || errMsg.Equals("设备已经被打开!") || errMsg.Equals("机构代码校验未通过"))
                                        {
                                            t1.Start();
                                            return;
                                        }
                                        else if (errMsg.IndexOf("验证密码错误,次数还有") > -1)
                                        {
                                            // A wrong-password message deletes the stored record,
                                            // as in the int overload.
                                            if (taxDiscBLL.DelTaxDiscByDiscNo(discModel.discNo, discModel.TaxpayerId))
                                            {
                                                t1.Start();
                                            }
                                            else
                                            {
                                                t1.Start();
                                                LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                            }

                                            return;
                                        }
                                        //调用服务器接口上传信息
                                        string webUrl = "willConnect?nsrsbh={0}&type={1}&ip={2}&pwd={3}&sbh={4}&port={5}";
                                        webUrl = string.Format(webUrl, discModel.TaxpayerId, discModel.DiscType, discModel.IP, discModel.CertificatePwd, discModel.discNo, discModel.Port);
                                        string result2 = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("Business/CertificateInformationSBUP.ashx"), webUrl);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // After this restart, execution falls through to the final
                                    // Start below. Starting a running timer again has no extra
                                    // effect.
                                    t1.Start();
                                }

                            }
                        }
                    }
                    t1.Start();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLogInfo(ex.ToString());
            }
        }
        /// <summary>
        /// <b>方法内容：</b>服务停止
        /// <b>修改日期：</b>2014-2-28
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStop()
        {
            //关闭定时器
            #region 资源释放
            if (t != null)
            {
                // Stops t, then t1, then the socket server. _sm.Stop has no null check, so the
                // server must have been started first.
                t.Enabled = false;
                t.Stop();
            }
            if (t1 != null)
            {
                t1.Stop();
                t1.Enabled = false;
            }
            _sm.Stop();
            #endregion
        }
        #endregion
        /// <summary>
        /// JSON model for device-registration queries and their replies. JavaScriptSerializer maps
        /// its properties to JSON keys, so these lower-case property names are the keys clients
        /// send and receive.
        /// </summary>
        public class msg
        {
            //'code':code,'msgData':msg,'stype':24,'TaxpayerId':nsrsbh,'discId':discId
            #region Model
            private int _code;
            private string _msgData;
            private int _stype;
            private string _type;//类型
            private string _TaxpayerId;//纳税人识别码
            private string _discId;//设备ID
            private string _certificatePwd;//设备密码
            private bool _isInstallationDrive;//表示是否安装驱动

            /// <summary>
            /// In a request, OnReceiveMsg reads this as the device type, 1 or 2, and ANDs it with
            /// the driver mask. Replies reuse it for results: 3 means more than one device, 4 means
            /// no device or no server record, and -1 means a driver or open error.
            /// </summary>
            public int code
            {
                get { return _code; }
                set { _code = value; }
            }
            public string msgData
            {
                get { return _msgData; }
                set { _msgData = value; }
            }
            /// <summary>
            /// Set from the original code when the server has no record, because code is then
            /// replaced by 4.
            /// </summary>
            public int stype
            {
                get { return _stype; }
                set { _stype = value; }
            }
            public string type
            {
                get { return _type; }
                set { _type = value; }
            }
            public string TaxpayerId
            {
                get { return _TaxpayerId; }
                set { _TaxpayerId = value; }
            }
            public string discId
            {
                get { return _discId; }
                set { _discId = value; }
            }
            /// <summary>
            /// 设备密码
            /// </summary>
            public string certificatePwd
            {
                get
                {
                    return _certificatePwd;
                }
                set
                {
                    _certificatePwd = value;
                }

            }
            /// <summary>
            /// 表示是否安装驱动
            /// </summary>
            public bool isInstallationDrive
            {
                get
                {
                    return _isInstallationDrive;
                }
                set
                {
                    _isInstallationDrive = value;
                }
            }
            #endregion Model
        }
        //超时处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stops chaoshi and sets Status to true.
            chaoshi.Stop();
            Status = true;
        }
        //执行bat
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int runProcess(string fileName, string appParam, bool isHiden)
        {
            // Starts fileName with appParam after a leading space and waits for it to exit. It
            // returns the exit code, or -1 when any step throws, for example when the file does
            // not exist.
            int exitCode = -1;
            try
            {
                Process process = new Process();
                ProcessStartInfo startinfo = new ProcessStartInfo(fileName, " " + appParam);
                if (!isHiden)//是否隐藏窗口
                {
                    startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                process.StartInfo = startinfo;
                process.Start();
                // WaitForExit with no argument blocks until the process exits, so this loop body
                // runs once.
                while (!process.HasExited)
                {
                    process.WaitForExit();
                }
                exitCode = process.ExitCode;//结果：0表示无误
                process.Dispose();
                process.Close();
            }
            catch (Exception e)
            {

            }
            return exitCode;
        }
        #region 服务端TCP事件
        //回调，客户端连接服务端成功之后触发事件
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnConnected(string clientIP)
        {
            string clientIP2 = clientIP;
            string IP = clientIP2.Split(':')[0];
            string port = clientIP.Split(':')[1];
            string message = clientIP + "已成功连接至服务端";
        }
        //回调，客户端与服务端断开连接时候触发
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDisConnected(string clientIp)
        {
            // A client disconnect sets Status to true and logs the address.
            string message = clientIp + "已失去连接";
            Status = true;
            LogHelper.WriteLogInfo(message);
        }
        #endregion

        #region 接收到客户端信息事件处理及响应方法
        //回调，接受到客户端发过来的消息之后触发

        /// <summary>
        /// <b>方法内容：</b>TCP通讯方法
        /// <b>修改日期：</b>2014-2-29
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public void OnReceiveMsg(string ip)
        {
            //密码验证第一次报错CCBKey_917 请输入印章密码
            //密码验证第一次报错CCBKey_919 连续校验密码失败5次，USBKEY将被锁死！
            connLocker.WaitOne();//阻塞当前线程
            // Together with WaitOne above and Set in the finally block, this makes each message
            // wait until the previous handler has finished.
            connLocker.Reset();//设置为nonsignaled
            // Dispatches one client message. JSON without "serviceId" is a device-registration
            // query answered as a msg. Service "9" returns tax info and "11" checks a password.
            // Any other service opens the device; "6" then runs ClientHello and "7" runs
            // ClientAuth. Replies on that last path end with "****".
            try
            {
                LogHelper.WriteLogInfo("接收客户端信息为：" + ip);
                // This ip is the client key passed in by the socket server; it hides the field
                // that holds this machine's address.
                byte[] data = this._sm._listSocketInfo[ip].msgBuffer;
                // All backslashes are removed before parsing. For example, {\"code\":1} becomes
                // {"code":1}, but a value that contained an escaped quote loses its escaping.
                string jsonString1 = Encoding.UTF8.GetString(data).Replace("\\", "");//获取客户端发来消息，并把数组转为jso>数据形式对象如:{'code':code,'msgData':"数据插入成功",'discId':discId，'stype':stype}串进行处理
                // Passwords are masked by HidePassword before logging, here and on the reply logs
                // below.
                LogHelper.WriteLogInfo("接收客户端消息为：" + HidePassword(jsonString1));
                if (!this._sm._listSocketInfo.Keys.Contains(ip)) return;
                // The path is chosen by whether the text "serviceId" appears anywhere in the
                // message.
                if (jsonString1.IndexOf("serviceId") == -1)
                {
                    this.cerpwd = "";
                    //数据插入之前先需要看客户端是否能识别该设备是否已经注册
                    msg qr = serializer.Deserialize<msg>(jsonString1);
                    IntPtr intUDiskCount = GetSKSBCount();
                    string utDiskCount = Marshal.PtrToStringAnsi(intUDiskCount);
                    if (utDiskCount != "")
                    {
                        string disk1 = utDiskCount.Substring(0, 1);
                        string disk2 = utDiskCount.Substring(1, 1);
                        // Same digit sum as in the poll. For example, "11" gives 2 and a code 3
                        // reply, "00" gives 0 and a code 4 reply, and "10" gives 1, which
                        // continues.
                        int reslutNum = int.Parse(disk1) + int.Parse(disk2);
                        if (reslutNum > 1)
                        {
                            qr.code = 3;//设备插入证书号超过1个
                            qr.msgData = "设备插入证书号超过1个";
                            string sendQuery1 = serializer.Serialize(qr);
                            this._sm.SendMsg(sendQuery1, ip);
                            LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery1));
                            return;
                        }
                        else if (reslutNum != 1)
                        {
                            qr.code = 4;//数据插入异常，请重新插拔
                            qr.msgData = "没有检测到设备";
                            string sendQuery2 = serializer.Serialize(qr);
                            this._sm.SendMsg(sendQuery2, ip);
                            LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery2));
                            return;
                        }
                    }
                    else
                    {
                        // An empty count string is treated the same as no device.
                        qr.code = 4;//数据插入异常，请重新插拔
                        qr.msgData = "没有检测到设备";
                        string sendQuery2 = serializer.Serialize(qr);
                        this._sm.SendMsg(sendQuery2, ip);
                        LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery2));
                        return;
                    }
                    // An int's ToString is never empty, so this block always runs.
                    if (!string.IsNullOrEmpty(qr.code.ToString()))
                    {
                        qr.isInstallationDrive = true;
                        // This local hides the field type. For example, code 2 with driver mask 3
                        // gives 2&3=2 and continues, while code 1 with mask 2 gives 0 and a
                        // driver-missing reply.
                        int type = GetSKSBDriver();
                        if ((qr.code & type) == 0)
                        {
                            qr.isInstallationDrive = false;
                            qr.code = -1;
                            qr.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                            string sendQuery2 = serializer.Serialize(qr);
                            this._sm.SendMsg(sendQuery2, ip);
                            LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery2));
                            return;
                        }
                        else
                        {
                            if (type != 0)
                            {
                                // Reads the device's tax info and looks up its stored record. If
                                // the record's Status is "true", it sends willConnect with the
                                // current address and then reads the record again.
                                DALMEVIA.VALMENO.Framework.msg taxdiscsb = DriveCheckHelper.GetTaxInfo();
                                LogHelper.WriteLogInfo("发送回执消息DiscId:" + taxdiscsb.discId);
                                TaxdiscModel discModel = new TaxdiscModel();
                                if (!string.IsNullOrEmpty(taxdiscsb.TaxpayerId)|| string.IsNullOrEmpty(taxdiscsb.discId))
                                {
                                    discModel = taxDiscBLL.GetTaxDiscByDiscId(taxdiscsb.discId, taxdiscsb.TaxpayerId);
                                    if (discModel != null)
                                    {
                                        if (discModel.Status.Equals("true"))
                                        {
                                            string ip1 = NetWorkHelper.GetAddressIP();
                                            string webUrl = "willConnect?nsrsbh={0}&type={1}&ip={2}&pwd={3}&sbh={4}&port={5}";
                                            webUrl = string.Format(webUrl, taxdiscsb.TaxpayerId, discModel.DiscType, ip1, discModel.CertificatePwd, taxdiscsb.discId, discModel.Port);
                                            string result2 = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("Business/CertificateInformationSBUP.ashx"), webUrl);
                                            discModel = taxDiscBLL.GetTaxDiscByDiscId(taxdiscsb.discId, taxdiscsb.TaxpayerId);
                                        }
                                    }   
                                }
                                else
                                {
                                    qr.isInstallationDrive = false;
                                    qr.code = -1;
                                    qr.msgData = "数据有误：nsrsbh：" + taxdiscsb.TaxpayerId + "discId:" + taxdiscsb.discId+"未识别证书服务信息！";
                                    string sendQuery2 = serializer.Serialize(qr);
                                    this._sm.SendMsg(sendQuery2, ip);
                                    return;
                                }
                                try
                                {
                                    // The control is created once and reused. If creation fails, a
                                    // reply is sent and cryTool stays null, so the next request
                                    // tries again.
                                    if (cryTool == null)
                                    {
                                        try
                                        {
                                            Type t = Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8"));//对COM对象和类类型 返回具有指定程序ID或CLSID的类型
                                            cryTool = (CryptCtl)Activator.CreateInstance(t);//初始化插件
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHelper.WriteLogInfo("初始化驱动插件失败：" + ex.ToString());
                                            qr.isInstallationDrive = false;
                                            qr.code = -1;
                                            qr.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                                            string sendQuery2 = serializer.Serialize(qr);
                                            this._sm.SendMsg(sendQuery2, ip);
                                            return;
                                        }
                                    }
                                    string userType = "";
                                    int diskType = -1;
                                    // The client's code chooses the device type: 1 is USBKEY and 2
                                    // is UDISK. Any other code leaves the user type empty and
                                    // diskType -1.
                                    if (qr.code == 1)
                                    {
                                        diskType = 1;
                                        userType = "USBKEY";
                                    }
                                    else if (qr.code == 2)
                                    {
                                        diskType = 2;
                                        userType = "UDISK";
                                    }
                                    string pwd="";
                                    // With no stored record the device is opened with an empty
                                    // password.
                                    if (discModel != null)
                                    {
                                        pwd = discModel.CertificatePwd;
                                    }
                                    try
                                    {
                                        cryTool.OpenDevice(userType, "", 0, pwd);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriteLogInfo("打开设备钥匙驱动失败：" + ex.ToString());
                                        qr.isInstallationDrive = false;
                                        qr.code = -1;
                                        qr.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                                        string sendQuery2 = serializer.Serialize(qr);
                                        this._sm.SendMsg(sendQuery2, ip);
                                        return;
                                    }
                                    string ctlResult = cryTool.strResult;
                                    // On a failed open the reply carries ErrMsg. For the
                                    // "CCBKey_917 请输入印章密码" prompt, code is set back to the device
                                    // type instead of -1.
                                    if (cryTool.ErrCode != 0)
                                    {
                                        qr.isInstallationDrive = false;
                                        qr.code = -1;
                                        qr.msgData = cryTool.ErrMsg;
                                        if (qr.msgData.Equals("CCBKey_917 请输入印章密码"))
                                        {
                                            qr.code = diskType;
                                        }
                                        // A wrong-password message deletes the stored record, and
                                        // the error reply is still sent.
                                        if (qr.msgData.IndexOf("验证密码错误,次数还有") > -1)
                                        {
                                            if (!taxDiscBLL.DelTaxDiscByDiscNo(discModel.discNo, discModel.TaxpayerId))
                                            {
                                                LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                            }
                                        }
                                        string sendQuery2 = serializer.Serialize(qr);
                                        this._sm.SendMsg(sendQuery2, ip);
                                        LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery2));
                                        return;
                                    }
                                    string certSn = "";
                                    // GetCertInfo is called with an empty string and 71; the value
                                    // read back through strResult is sent as TaxpayerId.
                                    cryTool.GetCertInfo(certSn, 71);
                                    string taxpayerId = cryTool.strResult;
                                    // With a stored record, the reply carries its password and
                                    // disc number and code stays the device type. Without one,
                                    // stype keeps the device type and code becomes 4.
                                    if (discModel != null)
                                    {
                                        qr.certificatePwd = discModel.CertificatePwd;
                                        qr.discId = discModel.discNo;
                                        qr.TaxpayerId = taxpayerId;
                                    }
                                    else
                                    {
                                        qr.discId = taxdiscsb.discId;
                                        qr.stype = qr.code;
                                        qr.TaxpayerId = taxpayerId;
                                        qr.code = 4;
                                        qr.msgData = "服务端暂无设备信息请联系管理员。";
                                    }
                                }
                                catch (Exception ee)
                                {
                                    LogHelper.WriteLogInfo("打开设备钥匙错误：" + ee.ToString());
                                    // The exception text is compared as one exact string; only
                                    // that exact text gives the driver-missing reply.
                                    if (ee.ToString().Equals("系统找不到指定的文件。 (异常来自 HRESULT:0x80070002 (HTTPRegeditX_918))"))
                                    {
                                        qr.isInstallationDrive = false;
                                        qr.code = -1;
                                        qr.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                                        string sendQuery2 = serializer.Serialize(qr);
                                        this._sm.SendMsg(sendQuery2, ip);
                                        return;
                                    }
                                    try
                                    {
                                        // A fresh control is created to tell a missing COM
                                        // registration, which gets the driver reply, from other
                                        // errors, whose full exception text is returned with code
                                        // -1.
                                        CryptCtl yq = (CryptCtl)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8")));//初始化座机插件
                                    }
                                    catch (Exception t)
                                    {
                                        qr.isInstallationDrive = false;
                                        qr.code = -1;
                                        qr.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                                        string sendQuery2 = serializer.Serialize(qr);
                                        this._sm.SendMsg(sendQuery2, ip);
                                        return;
                                    }
                                    qr.isInstallationDrive = false;
                                    qr.code = -1;
                                    qr.msgData = ee.ToString();
                                    string sendQuery1 = serializer.Serialize(qr);
                                    this._sm.SendMsg(sendQuery1, ip);
                                    LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery1));
                                    return;
                                }
                            }
                            else
                            {
                                qr.isInstallationDrive = false;
                            }
                            // The final registration reply, with fields set by whichever branch
                            // ran above.
                            string sendQuery = serializer.Serialize(qr);
                            this._sm.SendMsg(sendQuery, ip);
                            LogHelper.WriteLogInfo("发送回执消息:" + HidePassword(sendQuery));
                            return;
                        }
                    }
                }
                // If the message mentions serviceId but carries no value for it, serviceId is null
                // and Equals throws. The outer catch then restarts the socket server.
                ReceiveData rData1 = serializer.Deserialize<ReceiveData>(jsonString1);
                string serivceId = rData1.serviceId;
                if (serivceId.Equals("9"))
                {
                    this.cerpwd = "";
                    // Service 9 returns the device tax info as a JSON string nested in the taxInfo
                    // field, without the "****" suffix.
                    DALMEVIA.VALMENO.Framework.msg taxdiscsb = DriveCheckHelper.GetTaxInfojx();
                    string taxInfo = serializer.Serialize(taxdiscsb);
                    rData1 = new ReceiveData
                    {
                        taxInfo = taxInfo
                    };
                    string resultJsonStr = serializer.Serialize(rData1);
                    this._sm.SendMsg(resultJsonStr, ip);
                    return;
                }
                // The same text is parsed again as CertInfo to get diskType, certPWD, diskId and
                // nsrsbh.
                CertInfo cf = serializer.Deserialize<CertInfo>(jsonString1);
                serivceId = cf.serviceId;
                if (serivceId.Equals("11"))
                {
                    this.cerpwd = "";
                    // diskType must parse as an integer inside CheckPwd. The reply code is "00000"
                    // only when the message is exactly "校验成功", and "999" otherwise.
                    string returnMessage = CheckPwd(cf.diskType, cf.certPWD);
                    string returnCode = "00000";
                    if (!returnMessage.Equals("校验成功"))
                    {
                        this.cerpwd = cf.certPWD;
                        returnCode = "999";
                    }
                    // The reply echoes the request's certPWD, diskId, diskType and nsrsbh along
                    // with the check result.
                    rData1 = new ReceiveData
                    {
                        serviceId = cf.serviceId,
                        returnMessage = returnMessage,
                        returnCode = returnCode,
                        certPWD = cf.certPWD,
                        diskId = cf.diskId,
                        diskType = cf.diskType,
                        nsrsbh = cf.nsrsbh
                    };
                    string resultJsonStr1 = serializer.Serialize(rData1);
                    this._sm.SendMsg(resultJsonStr1, ip);
                    return;
                }
                // The same text is parsed a third and fourth time: as ReceiveData for the request
                // fields, and as msg for the driver-failure reply.
                ReceiveData rData = serializer.Deserialize<ReceiveData>(jsonString1);
                serivceId = rData.serviceId;
                msg m = serializer.Deserialize<msg>(jsonString1);
                if (m != null)
                {
                    // A type of 0 means the device is gone. The reply is sent and the stored
                    // password is cleared.
                    int type = GetSKSBType();
                    if (type == 0)
                    {
                        rData1 = new ReceiveData
                        {
                            serviceId = serivceId,
                            returnCode = "999",
                            returnMessage = "设备拔出，服务不可用！"
                        };
                        string resultJsonStr2 = serializer.Serialize(rData1);
                        this._sm.SendMsg(resultJsonStr2 + "****", ip);
                        this.cerpwd = "";
                        this.Status = true;
                        LogHelper.WriteLogInfo(resultJsonStr2);
                        return;
                    }
                    int type1 = GetSKSBDriver();
                    if (type1 == 0)
                    {
                        rData1 = new ReceiveData
                        {
                            serviceId = serivceId,
                            returnCode = "999",
                            returnMessage = "未安装驱动，服务不可用！"
                        };
                        string resultJsonStr2 = serializer.Serialize(rData1);
                        this._sm.SendMsg(resultJsonStr2 + "****", ip);
                        this.cerpwd = "";
                        this.Status = true;
                        LogHelper.WriteLogInfo(resultJsonStr2);
                        return;
                    }
                    else
                    {
                        // The inserted device's serial must equal the requested diskId; otherwise
                        // a mismatch reply is sent and nothing is opened.
                        IntPtr certificateSnPtr = GetSKSBSN(type);
                        string certificateSn = Marshal.PtrToStringAnsi(certificateSnPtr);
                        if (!certificateSn.Equals(rData.diskId))
                        {
                            LogHelper.WriteLogInfo("插入设备的设备为：" + certificateSn);
                            LogHelper.WriteLogInfo("请求设备的设备为：" + rData.diskId);
                            rData1 = new ReceiveData
                            {
                                serviceId = serivceId,
                                returnCode = "999",
                                returnMessage = "发送证书信息和当前证书信息不一致！"
                            };
                            string resultJsonStr2 = serializer.Serialize(rData1);
                            this._sm.SendMsg(resultJsonStr2 + "****", ip);
                            this.cerpwd = "";
                            this.Status = true;
                            LogHelper.WriteLogInfo(resultJsonStr2);
                            return;
                        }
                        if (this.cryTool == null)
                        {
                            try
                            {
                                Type t = Type.GetTypeFromCLSID(new Guid("2A8F2E59-DA82-4AA1-B158-5C9EA682A0B8"));//对COM对象和类类型 返回具有指定程序ID或CLSID的类型
                                this.cryTool = (CryptCtl)Activator.CreateInstance(t);
                            }
                            catch (Exception c)
                            {
                                m.isInstallationDrive = false;
                                m.code = -1;
                                m.msgData = "初始化C3类型设备失败，请安装驱动程序！";
                                string sendQuery2 = serializer.Serialize(m);
                                this._sm.SendMsg(sendQuery2, ip);
                                this.cerpwd = "";
                                this.Status = true;
                                return;
                            }
                        }
                        // A result of 0 means the device is not open yet, so the request must
                        // carry certPWD to open it. When the device is already open, the existing
                        // session is used without a password.
                        if (this.cryTool.IsDeviceOpened() == 0)
                        {
                            if (!string.IsNullOrEmpty(rData.certPWD))
                            {
                                this.cerpwd = rData.certPWD;
                            }
                            else
                            {
                                rData1 = new ReceiveData
                                {
                                    serviceId = serivceId,
                                    returnCode = "999",
                                    returnMessage = "请先进行证书验证获取证书口令！"
                                };
                                string resultJsonStr2 = serializer.Serialize(rData1);
                                this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                LogHelper.WriteLogInfo(resultJsonStr2);
                                this.Status = true;
                                return;
                            }
                            // The diskType chooses how to open: "SKSB" opens as USBKEY, "UDISK"
                            // opens as UDISK, and any other value calls OpenDeviceEx with only the
                            // password.
                            if (!string.IsNullOrEmpty(this.cerpwd))
                            {
                                string userType = "";
                                if (rData.diskType == "SKSB")
                                {
                                    userType = "USBKEY";
                                    this.cryTool.OpenDevice(userType, "", 0, cerpwd);
                                    string ctlResult = this.cryTool.strResult;
                                    int error = this.cryTool.ErrCode;
                                    string errMsg = this.cryTool.ErrMsg;
                                    // Only the wrong-password message stops the request here;
                                    // other open errors fall through to the service handling,
                                    // where service 6 checks ErrCode.
                                    if (errMsg.IndexOf("验证密码错误,次数还有") > -1)
                                    {
                                        if (!taxDiscBLL.DelTaxDiscByDiscNo(rData.diskId, rData.nsrsbh))
                                        {
                                            LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                        }
                                        rData1 = new ReceiveData
                                        {
                                            serviceId = serivceId,
                                            returnCode = "999",
                                            returnMessage = errMsg
                                        };
                                        string resultJsonStr2 = serializer.Serialize(rData1);
                                        this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                        LogHelper.WriteLogInfo(resultJsonStr2);
                                        this.cerpwd = "";
                                        this.Status = true;
                                        return;
                                    }

                                }
                                else if (rData.diskType == "UDISK")
                                {
                                    userType = "UDISK";
                                    this.cryTool.OpenDevice(userType, "", 0, cerpwd);
                                    string ctlResult = this.cryTool.strResult;
                                    int error = this.cryTool.ErrCode;
                                    string errMsg = this.cryTool.ErrMsg;
                                    if (errMsg.IndexOf("验证密码错误,次数还有") > -1)
                                    {
                                        if (!taxDiscBLL.DelTaxDiscByDiscNo(rData.diskId, rData.nsrsbh))
                                        {
                                            LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                        }
                                        rData1 = new ReceiveData
                                        {
                                            serviceId = serivceId,
                                            returnCode = "999",
                                            returnMessage = errMsg
                                        };
                                        string resultJsonStr2 = serializer.Serialize(rData1);
                                        this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                        this.cerpwd = "";
                                        LogHelper.WriteLogInfo(resultJsonStr2);
                                        this.Status = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    this.cryTool.OpenDeviceEx(cerpwd);
                                    string ctlResult = this.cryTool.strResult;
                                    int error = this.cryTool.ErrCode;
                                    string errMsg = this.cryTool.ErrMsg;
                                    if (errMsg.IndexOf("验证密码错误,次数还有") > -1)
                                    {
                                        if (!taxDiscBLL.DelTaxDiscByDiscNo(rData.diskId, rData.nsrsbh))
                                        {
                                            LogHelper.WriteLogInfo("删除表中的纳税人信息失败。");
                                        }
                                        rData1 = new ReceiveData
                                        {
                                            serviceId = serivceId,
                                            returnCode = "999",
                                            returnMessage = errMsg
                                        };
                                        string resultJsonStr2 = serializer.Serialize(rData1);
                                        this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                        this.cerpwd = "";
                                        LogHelper.WriteLogInfo(resultJsonStr2);
                                        this.Status = true;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                rData1 = new ReceiveData
                                {
                                    serviceId = serivceId,
                                    returnCode = "999",
                                    returnMessage = "请先进行证书验证获取证书口令！"
                                };
                                string resultJsonStr2 = serializer.Serialize(rData1);
                                this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                this.cerpwd = "";
                                this.Status = true;
                                LogHelper.WriteLogInfo(resultJsonStr2);
                                return;
                            }
                        }
                        string taxpayerID = "";
                        // Service 6 requires a clean ErrCode. It then compares certificate field
                        // 71 with the request's nsrsbh, and on a match sends the ClientHello
                        // output as clientHello.
                        if (serivceId.Equals("6"))
                        {
                            if (this.cryTool.ErrCode != 0)
                            {
                                string message1 = "插件获取ErrCode:" + this.cryTool.ErrCode + ";插件获取ErrMsg:" + this.cryTool.ErrMsg;
                                rData1 = new ReceiveData
                                {
                                    serviceId = serivceId,
                                    returnCode = "999",
                                    returnMessage = "未获取到纳税人信息请联系管理员！"
                                };
                                string resultJsonStr2 = serializer.Serialize(rData1);
                                this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                this.cerpwd = "";
                                this.Status = true;
                                LogHelper.WriteLogInfo(resultJsonStr2);
                            }
                            else
                            {
                                this.cryTool.GetCertInfo(taxpayerID, 71);
                                string taxpayerld = this.cryTool.strResult;
                                if (rData.nsrsbh.Equals(taxpayerld))
                                {
                                    this.cryTool.ClientHello(0);
                                    string ctlResult = cryTool.strResult;
                                    int error = cryTool.ErrCode;
                                    string errMsg = cryTool.ErrMsg;
                                    // The device is closed after the hello, so the next request
                                    // finds it unopened and must send certPWD again.
                                    cryTool.CloseDevice();
                                    rData1 = new ReceiveData
                                    {
                                        returnCode = "00000",
                                        returnMessage = "校验成功",
                                        nsrsbh = taxpayerld,
                                        diskId = rData.diskId,
                                        diskType = rData.diskType,
                                        serviceId = serivceId,
                                        version = rData.version,
                                        certPWD = rData.certPWD,
                                        clientHello = ctlResult,
                                    };
                                    // On this success path cerpwd is not cleared, unlike the
                                    // mismatch and error replies.
                                    string resultJsonStr2 = serializer.Serialize(rData1);
                                    this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                    this.Status = true;
                                    LogHelper.WriteLogInfo(HidePassword(resultJsonStr2));
                                }
                                else
                                {
                                    rData1 = new ReceiveData
                                    {
                                        serviceId = serivceId,
                                        returnCode = "999",
                                        returnMessage = "客户端发来纳税人信息与插入设备不一致"
                                    };
                                    string resultJsonStr2 = serializer.Serialize(rData1);
                                    this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                    this.cerpwd = "";
                                    this.Status = true;
                                    LogHelper.WriteLogInfo(resultJsonStr2);
                                }
                            }
                        }
                        else if (serivceId.Equals("7"))
                        {
                            cryTool.GetCertInfo(taxpayerID, 71);
                            string taxpayerld = this.cryTool.strResult;
                            int error = this.cryTool.ErrCode;
                            string errMsg = this.cryTool.ErrMsg;
                            if (rData.nsrsbh.Equals(taxpayerld))
                            {
                                CertInfo cert1 = serializer.Deserialize<CertInfo>(jsonString1);
                                this.cryTool.ClientAuth(cert1.serverPacket);
                                string ctlResult = cryTool.strResult;
                                cryTool.GetCertInfo(taxpayerID, 71);
                                string cert = cryTool.strResult;
                                cryTool.CloseDevice();
                                rData1 = new ReceiveData
                                {
                                    returnCode = "00000",
                                    returnMessage = "校验成功",
                                    diskType = cert1.diskType,
                                    certPWD = cert1.certPWD,
                                    diskId = cert1.diskId,
                                    nsrsbh = taxpayerld,
                                    serviceId = serivceId,
                                    version = rData.version,
                                    clientHello = "",
                                    clientAuthCode = ctlResult,
                                    cert = cert
                                };
                                string resultJsonStr2 = serializer.Serialize(rData1);
                                LogHelper.WriteLogInfo(HidePassword(resultJsonStr2));
                                this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                this.cerpwd = "";
                                this.Status = true;
                            }
                            else
                            {
                                rData1 = new ReceiveData
                                {
                                    serviceId = serivceId,
                                    returnCode = "999",
                                    returnMessage = "客户端发来纳税人信息与插入设备不一致"
                                };
                                string resultJsonStr2 = serializer.Serialize(rData1);
                                this._sm.SendMsg(resultJsonStr2 + "****", ip);
                                this.cerpwd = "";
                                this.Status = true;
                                LogHelper.WriteLogInfo(resultJsonStr2);
                            }
                        }
                        // Reached by both services and by any other serviceId that got through the
                        // device-open step.
                        this.Status = true;
                    }
                }
            }
            catch (Exception e)
            {
                // On any exception the error is logged, state is cleared, and the socket server is
                // stopped and recreated, so _sm and its event bindings are replaced.
                LogHelper.WriteLogInfo("发送发生异常:" + e.ToString());
                LogHelper.WriteLogInfo(e.ToString());
                this.cerpwd = "";
                this.Status = true;
                _sm.Stop();
                StartServerSocket();
                return;
            }
            finally
            {
                // Runs after early returns and after the catch too, so the next waiting message is
                // always released.
                connLocker.Set();//set属性标记为signaled
            }
        }
        /// <summary>
        /// Creates the server socket on ip and port, binds its events and starts listening.
        /// </summary>
        private void StartServerSocket()
        {
            // Binds to the current ip field, so the address lookup in OnStart must run before the
            // first call.
            _sm = new ServerSocket(ip, port);
            //绑定接受消息事件、接受客户端连接事件、客户端丢失连接事件
            _sm.OnReceiveMsg += new ServerSocket.OnReceiveMsgHandler(OnReceiveMsg);
            _sm.OnConnected += new ServerSocket.OnConnectedHandler(OnConnected);
            // OnDisConnected is bound through OnReceiveMsgHandler because both handlers take one
            // string.
            _sm.OnDisConnected += new ServerSocket.OnReceiveMsgHandler(OnDisConnected);
            //开始监听，并定时判断与客户端的连接是否正常
            _sm.Start();
        }

        /// <summary>
        /// <b>方法内容：</b>CheckPwd检测设备密码
        /// <b>修改日期：</b>2014-4-30
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CheckPwd(string discType, string pwd)
        {
            // Returns "校验成功" when the helper's code is 0. Otherwise it returns a remaining-tries
            // message or the helper's raw message.
            string status = "校验成功";
            DALMEVIA.VALMENO.Framework.msg result = DriveCheckHelper.CheckPwd(int.Parse(discType), pwd);
            if (result.code != 0)
            {
                string errNum = "";
                if (result.msgData.IndexOf("验证密码错误,次数还有") > -1)
                {
                    // Reads the single character after the wrong-password prefix as the number of
                    // tries left. For example, "验证密码错误,次数还有3次" gives "3". A two-digit count such
                    // as 10 reads as "1", and a non-digit makes int.Parse throw.
                    errNum = result.msgData.Substring(result.msgData.IndexOf("验证密码错误,次数还有") + "验证密码错误,次数还有".Length, 1);
                }
                if (!string.IsNullOrEmpty(errNum))
                {
                    // 0 gives the locked message. Any other digit, such as 1, 2 or 5, gives
                    // "密码错误，你还有N次机会！" through one of the two branches below.
                    if (int.Parse(errNum) == 0)
                    {
                        status = "您的印章密码已被锁死，请联系浏览器前端！";
                        return status;
                    }
                    else if (int.Parse(errNum) <= 2)
                    {
                        status = "密码错误，你还有" + errNum + "次机会！";
                        return status;
                    }
                    else if (int.Parse(errNum) > 0)
                    {
                        status = "密码错误，你还有" + errNum + "次机会！";
                        return status;
                    }
                }
                // Errors without a remaining-tries count are returned as the helper's raw message.
                status = result.msgData;
            }
            return status;
        }
        /// <summary>
        /// <b>方法内容：</b>日志中隐藏密码
        /// </summary>
        private static string HidePassword(string json)
        {
            // Masks the value of any certPWD or certificatePwd key, quoted or not and in any
            // letter case, when the value is a single- or double-quoted string. For example,
            // {"certPWD":"1234"} becomes {"certPWD":"***"}. Values that are not quoted, such as
            // null, are left unchanged.
            if (string.IsNullOrEmpty(json)) return json;
            return Regex.Replace(json, "([\"']?(certPWD|certificatePwd)[\"']?\\s*:\\s*)(\"[^\"]*\"|'[^']*')", "$1\"***\"", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// JSON model for client requests on the service paths. OnReceiveMsg reads diskType and
        /// certPWD for service 11, and serverPacket, diskType, certPWD and diskId for service 7.
        /// </summary>
        public class CertInfo
        {
            #region Model
            private string _serverRandom;
            private string _diskType;
            private string _serviceId;
            private string _certPWD;
            private string _diskId;
            private string _serverPacket;
            private string _nsrsbh;

            public string serverRandom
            {
                get { return _serverRandom; }
                set { _serverRandom = value; }
            }
            public string diskType
            {
                get { return _diskType; }
                set
                {
                    _diskType = value;
                }
            }
            public string serviceId
            {
                get { return _serviceId; }
                set
                {
                    _serviceId = value;
                }
            }
            public string certPWD
            {
                get { return _certPWD; }
                set { _certPWD = value; }
            }
            public string diskId
            {
                get { return _diskId; }
                set { _diskId = value; }
            }
            public string serverPacket
            {
                get { return _serverPacket; }
                set { _serverPacket = value; }
            }
            public string nsrsbh
            {
                get { return _nsrsbh; }
                set { _nsrsbh = value; }
            }
            #endregion Model
        }
        #endregion
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is hidden on load unless the application property "firstOpen" has been
            // set.
            if (System.Windows.Application.Current.Properties["firstOpen"] == null)
            {
                ///隐藏作业窗口
                ShowWindowAsync(new WindowInteropHelper(this).Handle, 0);
            }
        }
        #region
        /// <summary>
        /// ShowWindowAsync posts the show command to the window's thread without waiting for it to
        /// be processed.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        #endregion
    }
}
