/*
 * Groups Windows and device utilities: network and OS queries, a cached device identifier, screen
 * metrics read through GDI device contexts, a signed JSON builder, and window messages to another
 * process. The message helpers pack a string into a COPYDATASTRUCT and send it either to the main
 * window of a process found by name or to the handle in mainHwnd, which has to be set before
 * SendCustomMessage is used. The save and read pairs share file names built from a fixed prefix
 * plus the userID, so data saved for one user is read back only with the same ID. UpdateLog at the
 * end appends per-appid log lines under a lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Win32;
using DALMEVIA.VALMENO.BLL.Model;
using DeviceId;
using DeviceId.Formatters;

namespace DALMEVIA.VALMENO.Framework
{
    public class SystemHelper
    {
        private static string _resolution = "";
        /// <summary>
        /// Target handle for SendCustomMessage; it stays IntPtr.Zero until other code assigns it.
        /// </summary>
        public static IntPtr mainHwnd;//MainWindow窗体主句柄

        /// <summary>
        /// 向另一个进程传送信息消息通知（阻塞式）
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        protected static extern int SendMessage(//通知目标进程（利用目标进程的窗体句柄找到目标进程），并传送信息
            IntPtr hWnd,  // handle to destination window 
            int Msg,  // message //Msg是传送的消息内容
            IntPtr wParam,  // first message parameter 
            ref COPYDATASTRUCT lParam // second message parameter 
        );

        /// <summary>
        /// 向另一个进程传送信息消息通知（非阻塞式）
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        protected static extern bool SendPostMessage(
            IntPtr hWnd,  // handle to destination window 
            int msg,  // message 
            IntPtr wParam,  // first message parameter 
            ref COPYDATASTRUCT lParam // second message parameter 
        );

        /// <summary>
        /// 查找并得到另一个进程的窗体句柄
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        protected static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Determines whether the local system is connected to the Internet.
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is connected internet]; otherwise, <c>false</c>.
        /// </returns>
        [DllImport("wininet")]
        private extern static bool InternetGetConnectedState
                                          (out int connectionDescription,
                                                   int reservedValue);

        /// <summary>
        /// Returns the result of InternetGetConnectedState; the connection flags it reports are
        /// discarded.
        /// </summary>
        public static bool IsConnectedInternet()
        {
            int Desc = 0;
            if (InternetGetConnectedState(out Desc, 0))
            {
                return true;
            }
            return false;
        }

        public static string getSign(string json = "")
        {
            //毫秒获取当前时间戳
            string timestamp = GetTimestamp();
            // The timestamp always leads the signed string, ahead of the sorted parameters.
            string str = "timestamp=" + timestamp + "&";
            Dictionary<string, object> dic;
            if (!string.IsNullOrEmpty(json))
            {
                // The cast needs a JSON object; a JSON array or a scalar fails the cast and
                // throws.
                JavaScriptSerializer js = new JavaScriptSerializer();
                //jw当前参数字典升序排列
                dic = (Dictionary<string, object>)js.DeserializeObject(json);
                // Example: json {"b":2,"a":1} with timestamp T builds "timestamp=T&a=1&b=2" once
                // the trailing '&' is cut, and the uppercase MD5 of that string becomes the sign.
                dic = dic.OrderBy(o => o.Key).ToDictionary(p => p.Key, p => p.Value);
                //遍历字段
                foreach (var param in dic)
                {
                    // Null values are left out of the signed string but still appear in the
                    // returned JSON.
                    if (param.Value != null)
                    {
                        string key = param.Key;
                        string value = param.Value.ToString();
                        str = str + key + "=" + value + "&";
                    }
                }
            }
            else
            {
                dic = new Dictionary<string, object>();
            }
            // Removes the final '&'; with no json the signed string is just "timestamp=T".
            str = str.Substring(0, (str.Length - 1));
            str = Md5ToString.GetMD5ForString(str);
            // Dictionary.Add throws if the input already had a timestamp or sign key.
            dic.Add("timestamp", timestamp);
            dic.Add("sign", str);
            return JsonConvert.SerializeObject(dic);
        }

        //获取设备的分辨率
        public static string getResolution()
        {
            int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            // Primary screen size as "width*height", e.g. "1920*1080".
            return width.ToString() + "*" + height.ToString();
        }

        private static string _deviceID = "";
        public static string GetDeviceID()
        {
            // Computed once from the processor ID and motherboard serial, hashed with SHA-256 and
            // Base64Url encoded, then cached in _deviceID for later calls.
            if (string.IsNullOrEmpty(_deviceID))
            {
                _deviceID = new DeviceIdBuilder()
                        .AddProcessorId()
                        .AddMotherboardSerialNumber()
                        .UseFormatter(new HashDeviceIdFormatter(() => System.Security.Cryptography.SHA256.Create(), new DeviceId.Encoders.Base64UrlByteArrayEncoder()))
                        .ToString();
            }
            return _deviceID;
        }

        public static string HKLM_GetString(string path, string key)
        {
            try
            {
                // A missing key gives ""; a missing value name makes GetValue return null, so the
                // result is null in that case, and any exception, including a non-string value
                // failing the cast, also yields "".
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                if (rk == null)
                {
                    return "";
                }
                return (string)rk.GetValue(key);
            }
            catch { return ""; }
        }

        public static string GetSystemVersion()
        {
            string productName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
            if (productName != "")
            {
                // Adds "Microsoft " unless already present and appends the service pack when one
                // exists, e.g. "Windows 7 Professional" with "Service Pack 1" gives "Microsoft
                // Windows 7 Professional Service Pack 1".
                return (productName.StartsWith("Microsoft")?"":"Microsoft ") + productName + (CSDVersion != "" ? " " + CSDVersion : "");
            }
            return "";
        }

        /// <summary>
        /// <ret>
        /// 获取当前的13位时间戳
        /// </ret>
        /// </summary>
        public static string GetTimestamp()
        {
            return GetMilTimestamp();
        }

        /// <summary>
        /// <ret>
        /// 获取13位时间戳（单位为毫秒),切记不可用于验签
        /// </ret>
        /// </summary>
        public static string GetMilTimestamp()
        {
            // Local time is converted to UTC before the Unix epoch is subtracted; splitting on '.'
            // drops any fractional milliseconds from the double's text.
            TimeSpan ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
            return ts.TotalMilliseconds.ToString().Split('.')[0];
        }

        /// <summary>
        /// 转Unicode编码
        /// </summary>
        public static string String2Unicode(string source)
        {
            var bytes = System.Text.Encoding.Unicode.GetBytes(source);
            var stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < bytes.Length; i += 2)
            {
                stringBuilder.AppendFormat("\\u{0:x2}{1:x2}", bytes[i + 1], bytes[i]);
            }
            return stringBuilder.ToString();
        }

        //发送消息给税控盘系统
        /// <summary>
        /// 发送消息给另一个利用了消息API的进程(非阻塞式)
        /// </summary>
        public static void PostCustomMessage(MessageType type, string param, int wParam = 0)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                // Only the first process with this exact name receives the message; if none is
                // running, nothing is sent.
                if (p.ProcessName.Equals("InvoiceManager"))
                {
                    IntPtr hwnd = p.MainWindowHandle;
                    // cbData is the string's byte count in Encoding.Default plus one, e.g. "abc"
                    // gives 4.
                    byte[] sarr = System.Text.Encoding.Default.GetBytes(param);
                    int len = sarr.Length;
                    COPYDATASTRUCT cds;
                    cds.dwData = (IntPtr)0;
                    cds.cbData = len + 1;
                    cds.lpData = param;
                    // PostMessage queues the message and returns at once; its result is not
                    // checked.
                    bool sendBool = SendPostMessage(hwnd, (int)type, (IntPtr)wParam, ref cds);
                    break;
                }
            }
        }

        /// <summary>
        /// 发送消息给另一个利用了消息API的进程（阻塞式）
        /// </summary>
        public static void SendCustomMessage(MessageType type, string param, int wParam = 0)
        {
            byte[] sarr = System.Text.Encoding.Default.GetBytes(param);
            int len = sarr.Length;
            COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)0;
            cds.cbData = len + 1;
            cds.lpData = param;
            // SendMessage blocks until the window in mainHwnd has processed the message; the
            // returned value is ignored.
            int result = SendMessage(mainHwnd, (int)type, (IntPtr)wParam, ref cds);
        }

        /// <summary>
        /// 保存启动菜单
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userID"></param>
        public static void saveNavList(List<PluginModel> model, string userID = "")
        {
            if (model != null)
            {
                // Paths are relative to the process's current directory, not the application base
                // directory, and the DataBase folder must already exist; FileMode.Create replaces
                // any earlier file, and a null list writes nothing.
                Stream fStream = new FileStream(".\\DataBase\\libNavList" + userID + ".dll", FileMode.Create);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fStream, model);
                fStream.Close();
            }
        }

        /// <summary>
        /// 读取启动菜单
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static List<PluginModel> readNavList(string userID = "")
        {
            try
            {
                // Any failure, from a missing file to data of another type, returns null instead
                // of throwing.
                Stream fStream = new FileStream(".\\DataBase\\libNavList" + userID + ".dll", FileMode.Open);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                List<PluginModel> model = (List<PluginModel>)binaryFormatter.Deserialize(fStream);
                fStream.Close();
                return model;
            }
            catch//异常说明文件可能不存在（不存在的原因可能性：（1）当前账号是新账号，没有进入过高开票 （2）不小心删除了文件）
            {
                return null; //异常说明文件可能不存在
            }
        }

        /// <summary>
        /// 保存快捷按钮
        /// </summary>
        public static void saveFloatingButton(List<FloatingButtonModel> model, string userID = "")
        {
            if (model != null)
            {
                // Same scheme as the navigation list: one file per userID, with an empty userID
                // giving the shared file name.
                Stream fStream = new FileStream(".\\DataBase\\libf" + userID + ".dll", FileMode.Create);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fStream, model);
                fStream.Close();
            }
        }

        /// <summary>
        /// 读取快捷按钮
        /// </summary>
        public static List<FloatingButtonModel> readFloationButton(string userID = "")
        {
            try
            {
                Stream fStream = new FileStream(".\\DataBase\\libf" + userID + ".dll", FileMode.Open);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                List<FloatingButtonModel> model = (List<FloatingButtonModel>)binaryFormatter.Deserialize(fStream);
                fStream.Close();
                return model;
            }
            catch//异常说明文件可能不存在（不存在的原因可能性：（1）当前账号是新账号，没有进入过高开票 （2）不小心删除了文件）
            {
                return null; //异常说明文件可能不存在
            }
        }

        /// <summary>
        /// 保存JWT
        /// </summary>
        public static void saveJWT(JWTDataModel model, string userID = "")
        {
            if (model != null)
            {
                // The model is stored with BinaryFormatter in a per-user file; readJWT and
                // clearJWT both open this same path.
                Stream fStream = new FileStream(".\\DataBase\\libj" + userID + ".dll", FileMode.Create);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fStream, model);
                fStream.Close();
            }
        }

        /// <summary>
        /// 读取JWT-上次登录本地情况保存的JWT
        /// </summary>
        public static JWTDataModel readJWT(string userID = "")
        {
            try
            {
                Stream fStream = new FileStream(".\\DataBase\\libj" + userID + ".dll", FileMode.Open);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                JWTDataModel model = (JWTDataModel)binaryFormatter.Deserialize(fStream);
                fStream.Close();
                return model;
            }
            catch (Exception)//异常说明文件可能不存在（不存在的原因可能性：（1）当前账号是新账号，没有进入过高开票 （2）不小心删除了文件）
            {
                return null; //异常说明文件可能不存在
            }
        }

        /// <summary>
        /// 清除JWT-上次登录本地情况保存的JWT
        /// </summary>
        public static JWTDataModel clearJWT(string userID = "")
        {
            try
            {
                // Reads and returns the stored model as readJWT does, or null on any failure; the
                // file itself stays in place.
                Stream fStream = new FileStream(".\\DataBase\\libj" + userID + ".dll", FileMode.Open);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                JWTDataModel model = (JWTDataModel)binaryFormatter.Deserialize(fStream);
                fStream.Close();
                return model;
            }
            catch//异常说明文件可能不存在（不存在的原因可能性：（1）当前账号是新账号，没有进入过高开票 （2）不小心删除了文件）
            {
                return null; //异常说明文件可能不存在
            }
        }

        /// <summary>
        /// 获取工作区大小 (WinForm)
        /// </summary>
        public static Size WorkingArea
        {
            get
            {
                // Device context for the whole screen (null window handle); it is released before
                // returning, so no handle is kept between calls.
                IntPtr FDc = GetDC(IntPtr.Zero);
                Size result = new Size();
                // HORZRES and VERTRES give the resolution as this process sees it, which for a
                // process that is not DPI aware is scaled down from the physical one.
                result.Width = GetDeviceCaps(FDc, HORZRES);
                result.Height = GetDeviceCaps(FDc, VERTRES);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }

        public static int DpiX
        {
            get
            {
                IntPtr FDc = GetDC(IntPtr.Zero);
                // Logical pixels per inch, e.g. 96 at 100% scaling and 120 at 125%.
                int result = GetDeviceCaps(FDc, LOGPIXELSX);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }

        public static int DpiY
        {
            get
            {
                IntPtr FDc = GetDC(IntPtr.Zero);
                int result = GetDeviceCaps(FDc, LOGPIXELSY);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }

        public static Size DESKTOP
        {
            get
            {
                IntPtr FDc = GetDC(IntPtr.Zero);
                Size result = new Size();
                // DESKTOPHORZRES and DESKTOPVERTRES report the physical resolution regardless of
                // scaling.
                result.Width = GetDeviceCaps(FDc, DESKTOPHORZRES);
                result.Height = GetDeviceCaps(FDc, DESKTOPVERTRES);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }

        public static float ScaleX
        {
            get
            {
                IntPtr FDc = GetDC(IntPtr.Zero);
                var a = GetDeviceCaps(FDc, DESKTOPHORZRES);
                var b = GetDeviceCaps(FDc, HORZRES);
                // Physical width divided by the width this process sees, e.g. 1920 / 1536 gives
                // 1.25 at 125% scaling; a DPI-aware process sees both values equal and gets 1.
                float result = (float)GetDeviceCaps(FDc, DESKTOPHORZRES) / GetDeviceCaps(FDc, HORZRES);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }
        public static float ScaleY
        {
            get
            {
                IntPtr FDc = GetDC(IntPtr.Zero);
                float result = (float)GetDeviceCaps(FDc, DESKTOPVERTRES) / GetDeviceCaps(FDc, VERTRES);
                ReleaseDC(IntPtr.Zero, FDc);
                return result;
            }
        }

        /// <summary>
        /// Index values passed to GetDeviceCaps to choose which capability it returns.
        /// </summary>
        private const int HORZRES = 8;
        private const int VERTRES = 10;
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr ptr);//定义GetDC函数，参数为窗口句柄
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);////定义GetDeviceCaps函数，参数设备环境句柄和索引（想取什麽参数）

        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);
    }

    /// <summary>
    /// 业务日志
    /// </summary> 
    public class UpdateLog
    {
        /// <summary>
        /// Serializes writes within the process; every appid shares this one lock.
        /// </summary>
        private static readonly object _logLock = new object();

        public static void WriteLog(string appid, string msg)
        {
            //日志格式为： 日期：（DateTime）   日志：XXOO
            string logString = string.Format("[{0}]   {1}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), msg);
            // The path matches AppLog's, so both classes append to the same file for a given
            // appid, but only writes through UpdateLog pass this lock.
            string logFilePath = GetAppLogFilePath(appid);
            lock (_logLock)
            {
                using (StreamWriter sw = new StreamWriter(logFilePath, true))
                {
                    sw.WriteLine(logString);
                }
            }
        }
        public static string GetAppLogFilePath(string appid)
        {
            // The folder is created on first use; appid "x" maps to Log\App\x.log.
            string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log\\App");
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            return System.IO.Path.Combine(logPath, appid + ".log");
        }
    }
}
