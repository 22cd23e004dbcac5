/*
 * Detects a single tax disc device through a native library, checks its driver, then opens the
 * device through a COM control to read the taxpayer id and organization name, or asks a local
 * service on port 1113 over a socket. CheckDrive, GetTaxInfo and GetTaxInfojx check in the same
 * order: the device count string, then the device type, and for the last two also a driver bit
 * test and the serial number. TaxDiscInformation sends a serialized msg and busy-waits on the
 * volatile msgInfo field, which the socket callbacks set from elsewhere. The remaining methods
 * start installers, kill or restart processes and Windows services, and read a service's start
 * type through sc.exe. Results go back to callers in msg objects whose code meaning differs per
 * method.
 */
using Cryp_Ctl;
using Microsoft.Win32;
using Newtonsoft.Json;
using SocketLibrary;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using DALMEVIA.VALMENO.Common.Controls;


namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// Every member is static, so the socket, the COM control and the reply fields are shared by
    /// the whole process. Two concurrent calls to TaxDiscInformation or GetTaxInfo would overwrite
    /// each other's state.
    /// </summary>
    public class DriveCheckHelper
    {
        /// <summary>
        /// Callers treat the result as 0 for no device, 1 and 2 for the two supported device kinds,
        /// and 3 for several devices present.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern int GetSKSBType();
        /// <summary>
        /// Callers AND the result with the type code, so a driver counts as present only when it
        /// shares a set bit with sType.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern int GetSKSBDriver();
        /// <summary>
        /// Returns a pointer to an ANSI string that callers copy into msg.discId. The argument is
        /// the value returned by GetSKSBType.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern System.IntPtr GetSKSBSN(int type);
        /// <summary>
        /// Returns a pointer to an ANSI string. Callers read its first two characters as single
        /// decimal digits, one count per device kind, and add them.
        /// </summary>
        [DllImport("GetSKSB.dll")]
        public static extern System.IntPtr GetSKSBCount();

        /// <summary>
        /// COM control shared by GetTaxInfo and GetTaxInfojx. Each call creates a new one, and the
        /// field is reset to null only after the device closes without an exception.
        /// </summary>
        private static CryptCtl cryTool;
        /// <summary>
        /// Socket for the current TaxDiscInformation exchange. It is replaced on every call and
        /// read by the event handlers.
        /// </summary>
        private static ClientSocket c;
        /// <summary>
        /// Reply slot. TaxDiscInformation clears it and polls it while the socket callbacks set it,
        /// and volatile makes each poll read the latest write.
        /// </summary>
        private static volatile msg msgInfo;
        /// <summary>
        /// The outgoing request, kept so the failure paths can hand it back with code -1 and an
        /// error text in place of a reply.
        /// </summary>
        private static msg infodata;
        #region 检查是否插入税盘
        /// <summary>
        /// Checks the network, the device count and the type, then hands the msg to
        /// TaxDiscInformation for type 1 or 2 so the local service fills it in. It returns -1 with
        /// no network, 0 for no device or a bad count, and 3 for several devices. A type outside
        /// 0–3 returns the msg with default values.
        /// </summary>
        public static msg CheckDrive()
        {
            msg m = new msg();
            // 1.检查网络是否联网
            if (!NetWorkHelper.IsConnectedInternet())
            {
                m.code = -1;
                m.msgData = "请检查网络是否正常";
                return m;
            }

            IntPtr discIntPtr = DriveCheckHelper.GetSKSBCount();
            string dicoString = Marshal.PtrToStringAnsi(discIntPtr);
            int sType;
            //检查是否插入税盘
            if (dicoString != "")
            {
                // Example: "10" gives 1 + 0 = 1 and passes, "11" gives 2 and is reported as
                // several devices, and "00" gives 0 and is reported as no device. The string needs
                // at least two characters, and int.Parse throws if either one is not a digit.
                string discNum = dicoString.Substring(0, 1);//税控盘个数
                string fdiscNum = dicoString.Substring(1, 1);//金税盘个数
                int count = int.Parse(discNum) + int.Parse(fdiscNum);
                if (count > 1)
                {
                    m.code = 0;
                    m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
                    return m;
                }
                else if (count != 1)
                {
                    m.code = 0;
                    m.msgData = "未检测到税盘";
                    return m;
                }
            }
            else
            {
                m.code = 0;
                m.msgData = "未检测到税盘";
                return m;
            }

            //判断设备类型
            sType = DriveCheckHelper.GetSKSBType();
            // Here code is the type value itself, so callers see 0 for this case and 3 for
            // multiple devices.
            if (sType == 0)
            {
                m.code = sType;
                m.msgData = "请插入税控盘或者金税盘";
            }
            else if (sType == 1)
            {
                m.code = sType;
                m.msgData = "";
                m.type = "金税盘";
                // The returned object replaces m entirely. Code, text and type become the
                // service's reply, or the request with code -1 on failure. stype is set
                // afterwards, so it survives in either case.
                m = DriveCheckHelper.TaxDiscInformation(m);
                m.stype = 1;
                //得到税盘信息   并且检查税盘密码
            }
            else if (sType == 3)
            {
                m.code = sType;
                m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
            }
            else if (sType == 2)
            {
                m.code = sType;
                m.msgData = "";
                m.type = "税控盘";
                m = DriveCheckHelper.TaxDiscInformation(m);
                m.stype = 2;
            }
            return m;
        }
        #endregion
        #region 获取税盘信息
        /// <summary>
        /// Runs the same count and type checks as CheckDrive but skips the network test. It then
        /// tests the driver, reads the serial number and reads the certificate fields through the
        /// COM control, showing errors in message boxes. code ends as the COM error from opening
        /// the device, or -1 for error 185, a missing driver or any exception.
        /// </summary>
        public static msg GetTaxInfo()
        {
            msg m = new msg();
            IntPtr discIntPtr = DriveCheckHelper.GetSKSBCount();
            string dicoString = Marshal.PtrToStringAnsi(discIntPtr);
            int sType;
            //检查是否插入税盘
            if (dicoString != "")
            {
                string discNum = dicoString.Substring(0, 1);//税控盘个数
                string fdiscNum = dicoString.Substring(1, 1);//金税盘个数
                int count = int.Parse(discNum) + int.Parse(fdiscNum);
                if (count > 1)
                {
                    m.code = 0;
                    m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
                    return m;
                }
                else if (count != 1)
                {
                    m.code = 0;
                    m.msgData = "未检测到税盘";
                    return m;
                }
            }
            else
            {
                m.code = 0;
                m.msgData = "未检测到税盘";
                return m;
            }

            //判断设备类型
            sType = DriveCheckHelper.GetSKSBType();
            //金税盘  税控盘 没有设备
            if (sType == 0)
            {
                // For these two type values the method returns the type as code and never reaches
                // the driver test.
                m.code = sType;
                m.msgData = "请插入税控盘或者金税盘";
                return m;
            }
            else if (sType == 3)
            {
                m.code = sType;
                m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
                return m;
            }
            //驱动检查
            int sDriver = DriveCheckHelper.GetSKSBDriver();
            LogHelper.WriteLogInfo("1驱动安装sType:" + sType + "    sDriver:" + sDriver);
            // Worked example: sType 2 with sDriver 1 gives 2 & 1 = 0, so the driver is reported
            // missing. sDriver 3 gives 2 & 3 = 2, and the check passes.
            if ((sType & sDriver) == 0)
            {
                LogHelper.WriteLogInfo("2驱动安装sType:" + sType + "    sDriver:" + sDriver);
                m.isInstallationDrive = false;
                m.code = -1;
                m.msgData = "安全驱动未安装";
                return m;
            }
            // The serial number is read before any COM work, so discId is filled in even when
            // opening the device fails or throws.
            IntPtr ptr = DriveCheckHelper.GetSKSBSN(sType);
            m.discId = Marshal.PtrToStringAnsi(ptr);
            try
            {
                // Created with new here, whereas GetTaxInfojx activates the control from its class
                // id.
                cryTool = new CryptCtl();
                string cySingle = "";
                // Only 1 or 2 can reach this point, since 0 and 3 returned earlier. Any other
                // value would leave the provider name empty.
                if (sType == 1)
                {
                    m.type = "金税盘";
                    cySingle = "Aisino Cryptographic Service Provider V1.0";
                }
                else if (sType == 2)
                {
                    m.type = "税控盘";
                    cySingle = "NISEC CSP V1.0";
                }
                cryTool.ErrCode = 0;
                ((_CryptCtl)cryTool).OpenDevice(cySingle, "", 0, "");
                //检查密码
                var s = cryTool.strResult;
                LogHelper.WriteLogInfo("OCX调用" + cryTool.ErrMsg);
                // code keeps the raw COM error unless it is 185, which becomes -1. msgData ends as
                // the COM message either way.
                m.code = cryTool.ErrCode;
                if (cryTool.ErrCode == 185)
                {
                    m.code = -1;
                    MessageBoxHelper.Show(cryTool.ErrMsg, "提示");
                }
                if (cryTool.ErrCode != 0)
                {
                    MessageBoxHelper.Show(cryTool.ErrMsg, "提示");
                }
                LogHelper.WriteLogInfo("OCX调用" + cryTool.ErrMsg);
                m.msgData = cryTool.ErrMsg;
                //得到税盘信息
                string strDN = "";
                // The result and message are cleared before each GetCertInfo, so the strResult
                // read afterwards holds only this call's output. The 0x47 read goes to TaxpayerId
                // and the 0x1B read to OrgName.
                cryTool.strResult = "";
                cryTool.ErrMsg = "";
                cryTool.GetCertInfo(strDN, 0x47);
                m.TaxpayerId = cryTool.strResult;
                if (cryTool.ErrCode != 0)
                {
                    MessageBoxHelper.Show(cryTool.ErrMsg, "提示");
                }
                // The second certificate read is not followed by an error check, so OrgName takes
                // whatever strResult holds afterwards.
                strDN = "";
                cryTool.strResult = "";
                cryTool.ErrMsg = "";
                cryTool.GetCertInfo(strDN, 0x1B);
                m.OrgName = cryTool.strResult;
                cryTool.CloseDevice();
                cryTool = null;
            }
            catch (Exception ex)
            {
                // Any exception in the COM block, such as the control failing to be created,
                // restarts the detection service process and reports the driver as missing with
                // code -1.
                starservice();
                LogHelper.WriteLogInfo("驱动安装异常" + ex.ToString());
                m.code = -1;
                m.msgData = "安全驱动未安装";
                return m;
            }
            return m;
        }
        #endregion
/// <summary>
/// Does the same work as GetTaxInfo but shows no message boxes and logs each precheck failure. The
/// COM object is activated from its class id, and errors are reported only through code and
/// msgData.
/// </summary>
public static msg GetTaxInfojx()
{
    msg m = new msg();

    // ---------- 1 检查设备是否插入 ----------
    IntPtr discIntPtr = DriveCheckHelper.GetSKSBCount();
    string dicoString = Marshal.PtrToStringAnsi(discIntPtr);

    if (dicoString != "")
    {
        string discNum = dicoString.Substring(0, 1);
        string fdiscNum = dicoString.Substring(1, 1);
        int count = int.Parse(discNum) + int.Parse(fdiscNum);

        if (count > 1)
        {
            // Every precheck failure in this method uses code -1, unlike GetTaxInfo, which returns
            // 0 or the type value.
            m.code = -1;
            m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
            LogHelper.WriteLogInfo("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。");
            return m;
        }
        if (count == 0)
        {
            m.code = -1;
            m.msgData = "请插入税控盘或者金税盘";
            LogHelper.WriteLogInfo("1请插入税控盘或者金税盘");
            return m;
        }
    }
    else
    {
        m.code = -1;
        m.msgData = "请插入税控盘或者金税盘";
        LogHelper.WriteLogInfo("2请插入税控盘或者金税盘");
        return m;
    }

    // ---------- 2 识别设备类型 ----------
    int sType = DriveCheckHelper.GetSKSBType();
    if (sType == 0)
    {
        m.code = -1;
        m.msgData = "请插入税控盘或者金税盘";
        LogHelper.WriteLogInfo("3请插入税控盘或者金税盘");
        return m;
    }
    if (sType == 3)
    {
        m.code = -1;
        m.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
        return m;
    }

    // ---------- 3 检查驱动 ----------
    int sDriver = DriveCheckHelper.GetSKSBDriver();
    LogHelper.WriteLogInfo("1驱动安装sType:" + sType + "    sDriver:" + sDriver);

    // Same bit test as GetTaxInfo: with sType 1, any odd sDriver passes and any even one fails.
    if ((sType & sDriver) == 0)
    {
        LogHelper.WriteLogInfo("2驱动安装sType:" + sType + "    sDriver:" + sDriver);
        m.isInstallationDrive = false;
        m.code = -1;
        m.msgData = "安全驱动未安装";
        return m;
    }

    // ---------- 4 获取设备 SN ----------
    IntPtr ptr = DriveCheckHelper.GetSKSBSN(sType);
    m.discId = Marshal.PtrToStringAnsi(ptr);

    // ---------- 5 调用 OCX 读取税盘信息 ----------
    try
    {
        // 创建 COM 组件
        cryTool = (CryptCtl)Activator.CreateInstance(
            Type.GetTypeFromCLSID(new Guid("3C474273-7F8B-4690-8C34-855C4528658D")));

        string cySingle = "";

        if (sType == 1)
        {
            m.type = "金税盘";
            cySingle = "Aisino Cryptographic Service Provider V1.0";
        }
        else if (sType == 2)
        {
            m.type = "税控盘";
            cySingle = "NISEC CSP V1.0";
        }

        // 先打开设备
        cryTool.ErrCode = 0;
        ((_CryptCtl)cryTool).OpenDevice(cySingle, "", 0, "");
        var s = cryTool.strResult;
        LogHelper.WriteLogInfo("OCX调用" + cryTool.ErrMsg);

        // Any nonzero ErrCode is turned into -1 below. Together with the -1 prechecks and the
        // catch, code leaves this method as either 0 or -1.
        m.code = cryTool.ErrCode;
        if (cryTool.ErrCode == 185)
        {
            m.code = -1;
            m.msgData = cryTool.ErrMsg;
             
        }

        if (cryTool.ErrCode != 0)
        {
            m.code = -1;
            m.msgData = cryTool.ErrMsg;
        }

        LogHelper.WriteLogInfo("OCX调用" + cryTool.ErrMsg);
        // This assignment overwrites the texts set in the two branches above, so msgData always
        // holds the open call's message at this point.
        m.msgData = cryTool.ErrMsg;

        // 读取纳税识别号
        string strDN = "";
        cryTool.strResult = "";
        cryTool.ErrMsg = "";
        cryTool.GetCertInfo(strDN, 0x47);
        m.TaxpayerId = cryTool.strResult;

        // When ErrCode is nonzero after the taxpayer id read, msgData is replaced by that call's
        // message.
        if (cryTool.ErrCode != 0)
        {
            m.code = -1;
            m.msgData = cryTool.ErrMsg;
        }

        // 读取单位名称
        strDN = "";
        cryTool.strResult = "";
        cryTool.ErrMsg = "";
        cryTool.GetCertInfo(strDN, 0x1B);
        m.OrgName = cryTool.strResult;

        cryTool.CloseDevice();
        cryTool = null;
    }
    catch (Exception ex)
    {
        // Same recovery as GetTaxInfo: restart the detection service and report a missing driver.
        starservice();
        LogHelper.WriteLogInfo("驱动安装异常" + ex.ToString());
        m.code = -1;
        m.msgData = "安全驱动未安装";
        return m;
    }

    return m;
}

        #region 开启税盘服务
        /// <summary>
        /// Kills every process with the detection service's name and starts its executable again
        /// from the application base folder. When the file is not there, nothing happens, not even
        /// the kill.
        /// </summary>
        private static void starservice()
        {
            string exepath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
            if (File.Exists(exepath))
            {
                Process[] ps = Process.GetProcessesByName("CertificateDetectionService");
                foreach (Process p in ps)
                {
                    if (p.ProcessName == "CertificateDetectionService")
                    {
                        p.Kill();
                    }
                }
                Process.Start(exepath);
            }
        }
        #endregion
        #region 检查税盘密码
        /// <summary>
        /// Opens the device with the given password and reads the taxpayer id. stype 1–3 select a
        /// provider name, and 4 or any other value leaves it empty. code and msgData carry the COM
        /// error state after opening, or -1 with a driver-missing text on any exception.
        /// </summary>
        public static msg CheckPwd(int stype,string certificatePwd)
        {
            msg m = new msg();
            CryptCtl cryTool = null;
            try
            {
                // 创建COM组件
                cryTool = new CryptCtl();
                string cySingle = "";
                if (stype == 1)
                {
                    cySingle = "Aisino Cryptographic Service Provider V1.0";
                }
                else if (stype == 2)
                {
                    cySingle = "NISEC CSP V1.0";
                }
                else if (stype == 3)
                {
                    cySingle = "Watchdata CSP v4.0";
                }
                else if (stype == 4)
                {
                    cySingle = "";
                }
                ((_CryptCtl)cryTool).OpenDevice(cySingle, "", 0, certificatePwd);
                //检查密码
                if (cryTool.ErrCode != 0)
                {
                    // The message box is suppressed when the text contains the phrase telling how
                    // many password tries remain. A wrong password with tries left is then
                    // reported only through msgData.
                    if (!cryTool.ErrMsg.Contains("打开加密设备时验证用户口令--你还有"))
                    {
                        MessageBoxHelper.Show(cryTool.ErrMsg, "提示");
                    }
                }
                var s = cryTool.strResult;
                m.code = cryTool.ErrCode;
                m.msgData = cryTool.ErrMsg;
                //得到税盘信息
                string strDN = "";
                // The taxpayer id is read even when opening failed. TaxpayerId then holds whatever
                // the control returns.
                cryTool.GetCertInfo(strDN, 0x47);//纳税人识别号
                m.TaxpayerId = cryTool.strResult;
                cryTool.CloseDevice();
            }
            catch (Exception)
            {
                m.code = -1;
                m.msgData = "未安装驱动";
                return m;
            }
            cryTool.CloseDevice();
            return m;
        }
        #endregion

        #region 与主程序通讯方绿税盘信息


        /// <summary>
        /// One serializer serves both directions: TaxDiscInformation serializes the request and
        /// OnReceiveMsg deserializes the reply into msg.
        /// </summary>
        public static JavaScriptSerializer serializer = new JavaScriptSerializer();
        /// <summary>
        /// 查询税盘信息
        /// </summary>
        private static msg TaxDiscInformation(msg msgData)
        {
            // Clearing the slot first makes the loop below wait for a fresh reply instead of
            // returning the previous call's result at once.
            msgInfo = null;
            infodata = msgData;
            string ipAddress = NetWorkHelper.GetAddressIP();
            // A new ClientSocket is created on every call. The handlers are attached after Start
            // and before the send.
            c = new ClientSocket(ipAddress, 1113);
            c.Start();

            //开始发送通信信息
            var sendData = serializer.Serialize(msgData);
            c.OnReceiveMsg += OnReceiveMsg;
            c.OnFaildConnect += OnFaildConnect;
            c.OnConnected += OnConnected;
            try
            {
                c.SendMsg(sendData);
            }
            catch (Exception ex)
            {
                infodata.msgData = "服务未启动";
                infodata.code = -1;
                msgInfo = infodata;
            }
            // This loop ends only when msgInfo is set: by a reply in OnReceiveMsg, by a send
            // failure above, by a failed socket close in OnFaildConnect, or by the wait timing out.
            var waitTimer = Stopwatch.StartNew();
            while (msgInfo == null)
            {
                // Worked example: with no reply, each pass sleeps 10 ms, so the loop gives up
                // after about 30 s, roughly 3000 passes.
                if (waitTimer.Elapsed.TotalSeconds > 30)
                {
                    infodata.msgData = "服务未启动";
                    infodata.code = -1;
                    msgInfo = infodata;
                    break;
                }
                Thread.Sleep(10);
            }
            // The flag is cleared on the socket whether a reply arrived or the wait timed out.
            c._isConnected = false;
            return msgInfo;
        }

        /// <summary>
        /// Reads the whole receive buffer as UTF-8 and strips NUL characters, so zero bytes left in
        /// the buffer do not reach the parser. An empty result returns without setting msgInfo, so
        /// waiting continues. A parse failure falls back to the request object.
        /// </summary>
        private static void OnReceiveMsg()
        {
            try
            {
                byte[] bytes = c.socketInfo.buffer;
                string strData = Encoding.UTF8.GetString(bytes).Replace("\0", "");
                if (string.Empty.Equals(strData))
                {
                    return;
                }
                var msgData = serializer.Deserialize<msg>(strData);
                msgInfo = msgData;
            }
            catch (Exception ex)
            {
                msgInfo = infodata;
            }
        }

        /// <summary>
        /// Only logs the connection result for the current address. It never sets msgInfo, so it
        /// cannot end the wait in TaxDiscInformation.
        /// </summary>
        public static void OnConnected()
        {
            if (c._isConnected)
            {
                LogHelper.WriteLog("  连接服务器" + NetWorkHelper.GetAddressIP() + " : 1113成功\r\n");
            }
            else
            {
                LogHelper.WriteLog("  连接服务器" + NetWorkHelper.GetAddressIP() + " : 1113失败\r\n");
            }
        }

        /// <summary>
        /// When the socket is not connected, this shuts it down and closes it. msgInfo is set only
        /// if that close throws, so a clean close leaves the caller waiting until the 30-second
        /// limit.
        /// </summary>
        public static void OnFaildConnect()
        {
            if (c._isConnected)
            {
                LogHelper.WriteLog("  连接服务器" + NetWorkHelper.GetAddressIP() + " : 1113成功\r\n");
            }
            else
            {
                try
                {
                    c._socket.Shutdown(SocketShutdown.Both);
                    c._socket.Close();
                }
                catch (Exception ex)
                {
                    infodata.msgData = "服务未启动";
                    infodata.code = -1;
                    msgInfo = infodata;
                    LogHelper.WriteLog("  连接服务器" + NetWorkHelper.GetAddressIP() + " : 1113失败\r\n");
                }
            }
        }

        #endregion

        #region 安装驱动
        /// <summary>
        /// Win32 imports used to find installer windows and their buttons by caption and to send
        /// them messages.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private extern static IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int Width, int Height, int flags);

        /// <summary>
        /// Set to 1 while runProcess(fileName) waits on its child and back to 0 afterwards;
        /// runProcesstax also sets it to 0.
        /// </summary>
        private static int state = 0;
        //driver检查
        public static void DriveInstallation(msg msgData, int isAuto)
        {
            if (MessageBoxHelper.Show("安装驱动需要退出e企简税,\r\n驱动安装完成后请重新启动e企简税。", "提示", MessageBoxButton.OKCancel))
            {
                try
                {
                    DriveCheckHelper.StopServiceNew();

                    string exepath = System.AppDomain.CurrentDomain.BaseDirectory;
                    DirectoryInfo dir = new DirectoryInfo(exepath);
                    //检测程序是否已经安装过，没有安装过，启动安装程序
                    string installerFilePath = dir.FullName + @"Drivers\InstallDrivers.exe";
                    // The window is looked up by its exact title. A zero handle means no installer
                    // window exists, so a new installer is launched.
                    IntPtr hWnd = FindWindow(null, "驱动安装");

                    if (hWnd == IntPtr.Zero)
                    {
                        runProcesstax(installerFilePath);
                    }
                    else
                    {
                        // For an existing installer window, the z-order is changed, a message is
                        // sent, and the z-order is changed again. Flag 0x003 is passed to both
                        // SetWindowPos calls.
                        SetWindowPos(hWnd, -1, 0, 0, 0, 0, 0x003);
                        SendMessage(hWnd, 0x0223, 0, 0);
                        SetWindowPos(hWnd, -2, 0, 0, 0, 0, 0x003);
                    }

                    // Only the entry whose Id equals the current process is killed, so other
                    // instances with the same name keep running.
                    Process curProcc = Process.GetCurrentProcess();
                    Process[] ps = Process.GetProcessesByName(curProcc.ProcessName);
                    foreach (Process p in ps)
                    {
                        if (p.Id == curProcc.Id)
                        {
                            p.Kill();
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("驱动问题", ex);
                }
            }
        }

        /// <summary>
        /// 启动安装程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:表示启动成功，非0表示启动失败</returns>
        public static int runProcess(string fileName, string appParam, string title)
        {
            // Starts the file with fixed switches and waits one second. It then clicks the buttons
            // captioned Next and Install in the window with the given title, waits for a Finish
            // button, clicks it, and waits for the process to exit. It returns the exit code, or
            // -1 if anything throws.
            int exitCode = -1;
            try
            {
                Process proc = new Process();
                ProcessStartInfo info = new ProcessStartInfo(fileName, "–s –v –qn");
                proc.StartInfo = info;
                proc.Start();

                Thread.Sleep(1000);

                IntPtr mainform = FindWindow(null, title);
                // InstallDriver does nothing for a zero handle, so these clicks are skipped if the
                // titled window has not appeared within the one-second sleep.
                InstallDriver(mainform, "下一步(&N) >");
                InstallDriver(mainform, "安装(&I)");

                IntPtr finshed = FindWindowEx(mainform, IntPtr.Zero, null, "完成(&F)");
                // This polls until a Finish button appears under the window found by title, or
                // until the installer process exits.
                while (finshed == IntPtr.Zero && !proc.HasExited)
                {
                    Thread.Sleep(100);
                    finshed = FindWindowEx(mainform, IntPtr.Zero, null, "完成(&F)");
                }
                InstallDriver(mainform, "完成(&F)");
                // WaitForExit with no timeout blocks until the child ends. The loop only re-checks
                // HasExited around it.
                while (!proc.HasExited)
                {
                    proc.WaitForExit();
                }
                exitCode = proc.ExitCode;
                proc.Dispose();
                proc.Close();

            }
            catch (Exception ex)
            {
            }

            return exitCode;
        }

        /// <summary>
        /// 启动安装程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:表示启动成功，非0表示启动失败</returns>
        private static int runProcess(string fileName, string appParam)
        {
            // Starts the file and waits for it to exit. It uses the runas verb when the OS is
            // Windows NT version 6 or later, and returns -1 if starting or waiting throws.
            int exitCode = -1;
            try
            {
                Process proc = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                // Example: a major version of 10 selects the runas verb, while 5 starts the file
                // without it.
                bool isWindowsVista = (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6);
                if (isWindowsVista)
                {
                    info.Verb = "runas";
                }
                proc.StartInfo = info;
                proc.Start();
                while (!proc.HasExited)
                {
                    proc.WaitForExit();
                }
                exitCode = proc.ExitCode;
                proc.Dispose();
                proc.Close();

            }
            catch (Exception ex)
            {
            }

            return exitCode;
        }

        /// <summary>
        /// 启动安装程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:表示启动成功，非0表示启动失败</returns>
        private static int runProcess(string fileName)
        {
            // Same start-and-wait as the overload above, but it also sets the shared state field
            // to 1 while waiting and to 0 once the child has exited.
            int exitCode = -1;
            try
            {
                Process proc = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                bool isWindowsVista = (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6);
                if (isWindowsVista)
                {
                    info.Verb = "runas";
                }

                proc.StartInfo = info;
                proc.Start();
                while (!proc.HasExited)
                {
                    state = 1;
                    proc.WaitForExit();
                }
                state = 0;
                exitCode = proc.ExitCode;
                proc.Dispose();
                proc.Close();

            }
            catch (Exception ex)
            {
            }

            return exitCode;
        }
        #region 启动安装程序
        /// <summary>
        /// 启动安装程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:表示启动成功，非0表示启动失败</returns>
        private static int runProcesstax(string fileName)
        {
            // Starts the file, elevated on NT 6 or later, and reads ExitCode right after Start
            // without waiting. The catch leaves -1 whenever that read or the start throws.
            int exitCode = -1;
            try
            {
                Process proc = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                bool isWindowsVista = (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6);
                if (isWindowsVista)
                {
                    info.Verb = "runas";
                }

                proc.StartInfo = info;
                proc.Start();
                state = 0;
                exitCode = proc.ExitCode;
                proc.Dispose();
                proc.Close();

            }
            catch (Exception ex)
            {
            }

            return exitCode;
        }
        #endregion
        /// <summary>
        /// 启动安装程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:表示启动成功，非0表示启动失败</returns>
        public static int runProcess(string fileName, string appParam, bool isHiden)
        {
            // Same elevated start-and-wait as the private overloads, with an added option for the
            // window style.
            int exitCode = -1;
            try
            {
                Process proc = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                bool isWindowsVista = (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6);
                if (isWindowsVista)
                {
                    info.Verb = "runas";
                }

                // The child window is hidden only when isHiden is false. Passing true keeps the
                // default window style.
                if (!isHiden)
                {
                    info.WindowStyle = ProcessWindowStyle.Hidden;

                }
                proc.StartInfo = info;
                proc.Start();
                while (!proc.HasExited)
                {
                    proc.WaitForExit();
                }
                exitCode = proc.ExitCode;
                proc.Dispose();
                proc.Close();

            }
            catch (Exception ex)
            {
            }

            return exitCode;
        }
        /// <summary>
        /// Finds a direct child of hWnd by its caption and sends it message 0xF5 twice. A zero
        /// parent or no matching child does nothing. Captions include the accelerator marker, as in
        /// "安装(&amp;I)", so they must match exactly.
        /// </summary>
        public static void InstallDriver(IntPtr hWnd, string btnName)
        {
            if (hWnd != IntPtr.Zero)
            {
                IntPtr nextopBtn = FindWindowEx(hWnd, IntPtr.Zero, null, btnName);
                if (nextopBtn != IntPtr.Zero)
                {
                    SendMessage(nextopBtn, 0xF5, 0, 0);
                    SendMessage(nextopBtn, 0xF5, 0, 0);
                }
            }
        }
        #endregion

        #region 检查服务是否运行
        /// <summary>
        /// 检查服务是否你运行
        /// </summary>
        /// <param name="servicExe">服务程序文件名</param>
        /// <returns>true运行；false未运行</returns>
        public static bool IsServiceStart(string servicExe)
        {
            // Returns true only when servicExe.exe exists in the application base folder and a
            // process with exactly that name is running. The Windows service manager is not
            // consulted.
            string exepath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + servicExe + ".exe";
            if (File.Exists(exepath))
            {
                Process[] ps = Process.GetProcessesByName(servicExe);
                foreach (Process p in ps)
                {
                    if (p.ProcessName == servicExe)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        #region 结束服务
        /// <summary>
        /// 结束服务
        /// </summary>
        /// <param name="serviceName"></param>
        public static void StopService(string serviceName)
        {
            // Stops the first service whose name matches exactly and waits up to 5 seconds for
            // Stopped. All exceptions, including the WaitForStatus timeout, are swallowed, so
            // callers get no sign of failure.
            try
            {
                ServiceController[] serviceControllers = ServiceController.GetServices();
                foreach (ServiceController serviceController in serviceControllers)
                {
                    if (serviceController.ServiceName == serviceName)
                    {
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 5));

                        LogHelper.WriteLog("服务已经停止" + DateTime.Now);
                        break;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region 启动服务
        /// <summary>
        /// 结束税盘服务进程
        /// </summary>
        public static void StopServiceNew()
        {
            // Kills every process of the detection service, like starservice but without
            // restarting it. Nothing is killed when the executable is absent from the base folder.
            string exepath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
            if (File.Exists(exepath))
            {
                Process[] ps = Process.GetProcessesByName("CertificateDetectionService");
                foreach (Process p in ps)
                {
                    if (p.ProcessName == "CertificateDetectionService")
                    {
                        p.Kill();
                    }
                }
            }
        }
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName"></param>
        public static void StartService(string serviceName)
        {
            // Starts the first exact-name match and waits up to 5 seconds for Running. It then
            // checks IsServiceStart, which looks for a process named after the service name, so
            // the log says "started" only when that process name matches.
            try
            {
                ServiceController[] serviceControllers = ServiceController.GetServices();
                foreach (ServiceController serviceController in serviceControllers)
                {
                    if (serviceController.ServiceName == serviceName)
                    {
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 5));

                        if (IsServiceStart(serviceName))
                        {
                            LogHelper.WriteLog("服务已经启动" + DateTime.Now);
                        }
                        else
                        {
                            LogHelper.WriteLog("服务启动失败" + DateTime.Now);
                        }
                        break;
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Same as the overload above with an extra 8-second pause before the process check. The
        /// caller can block for about 13 seconds when the service starts slowly.
        /// </summary>
        public static void StartService(string serviceName,bool isstart)
        {
            try
            {
                ServiceController[] serviceControllers = ServiceController.GetServices();
                foreach (ServiceController serviceController in serviceControllers)
                {
                    if (serviceController.ServiceName == serviceName)
                    {
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 5));
                        Thread.Sleep(8000);
                        if (IsServiceStart(serviceName))
                        {
                            LogHelper.WriteLog("服务已经启动" + DateTime.Now);
                        }
                        else
                        {
                            LogHelper.WriteLog("服务启动失败" + DateTime.Now);
                        }
                        break;
                    }
                }
            }
            catch
            {
            }

        }
        #endregion


        /// <summary>
        /// Matches the service name case-insensitively. When a match is found, the start type is
        /// queried for the fixed name in the call below, not for NameService, and a result of 4
        /// (DISABLED) makes the method return false.
        /// </summary>
        public static bool IsServiceIsExisted(string NameService)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController s in services)
            {
                s.Refresh();
                if (s.ServiceName.ToLower() == NameService.ToLower())
                {
                    string stateServices = "";
                    int CodeStateService = GetWindowsServiceStartType("税控证书服务",out stateServices);
                    if (CodeStateService == 4)
                    {
                        return false;
                    }
                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// 获取系统服务的状态
        /// </summary>
        /// <param name="sServiceName">主键,在控制面板服务中绑定的服务名称</param>
        /// <param name="sState">返回状态:自动,手动,禁用</param>
        /// <returns></returns>
        public static int GetWindowsServiceStartType(string sServiceName, out string sState)
        {
            // Runs "sc qc" on the name with double quotes removed and maps the captured output to
            // a start type. AUTO_START maps to 2, DEMAND_START to 3, DISABLED to 4, anything else
            // to 0, and an exception to -1 with its message in sState.
            sState = "";
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "sc.exe";
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardInput = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = "qc \"" + (sServiceName ?? "").Replace("\"", "") + "\"";
                // 这里sSerivceName参数是要查询的服务名
                Process pro = Process.Start(startInfo);
                string s = pro.StandardOutput.ReadToEnd();
                // The checks run in this order, so output containing AUTO_START wins over the
                // others. IndexOf > 0 does not count a match at index 0.
                if (s.IndexOf("AUTO_START") > 0)//开机自动启动
                {
                    sState = "AUTO_START";
                    return 2;
                }
                else if (s.IndexOf("DEMAND_START") > 0) //手动启动
                {
                    sState = "DEMAND_START";
                    return 3;
                }
                else if (s.IndexOf("DISABLED") > 0)
                {
                    sState = "DISABLED";
                    return 4;//禁用
                }
                else
                {
                    return 0;//未知错误
                }
            }
            catch (Exception e)
            {
                sState = e.Message;
                return -1; //抛出异常
            }
        }


        /// <summary>
        /// 强制杀某个进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        public static void KillProcess(string processName)
        {
            // Compares the names of all running processes exactly and kills every match.
            // Exceptions from GetProcesses or Kill are not caught here.
            LogHelper.WriteLog(processName);
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.ProcessName == processName) //要杀掉的进程名
                {
                    LogHelper.WriteLog("找到" + processName);

                    p.Kill();
                }

            }
        }
    }

    /// <summary>
    /// Data object passed between these helpers and serialized to JSON for the socket service. The
    /// meaning of code depends on the producer: a device type value, a COM error code, 0, or -1.
    /// </summary>
    public class msg
    {
        public int code { get; set; }
        public String msgData { get; set; }
        public int stype { get; set; }
        public String type { get; set; }
        public String TaxpayerId { get; set; }
        public String OrgName { get; set; }
        public String discId { get; set; }//税盘ID
        /// <summary>
        /// 税号密码
        /// </summary> 
        public string certificatePwd { get; set; }

        /// <summary>
        /// The shown methods only assign false here, when the driver bit test fails. Elsewhere it
        /// keeps the bool default, false.
        /// </summary>
        public bool isInstallationDrive { get; set; }//驱动标示  默认是flase
    }
   
}
