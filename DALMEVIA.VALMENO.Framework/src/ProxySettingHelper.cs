/*
 * Keeps proxy settings for outgoing web requests in one lazily created instance, loaded from
 * Config\Proxy.xml under the main program directory when that instance is first built. Callers
 * change the five properties in memory, persist them with SaveSetting, and get a ready WebProxy
 * from GetProxy. TestConnection tries a request through proxy values passed in, leaving the stored
 * ones untouched. GetMainAppRootPath follows the same directory rule GlobalManager uses for its
 * database, so the updater in UpdateApp reads the main program's file.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 代理助手类
    /// </summary>
    public class ProxySettingHelper
    {
        private bool _isEnable = false; //是否启用代理
        private string _serverAddr = ""; //代理服务器地址
        private string _serverPort = ""; //代理服务器端口
        private string _userName = ""; //代理服务器认证用户名
        private string _psw = ""; //代理服务器认证密码

        /// <summary>
        /// 单例模式 构造函数
        /// </summary>
        private ProxySettingHelper()
        {
            LoadSetting();
        }

        private static object _lockHelp = new object();
        private static ProxySettingHelper _resource = null;

        /// <summary>
        /// 实例访问
        /// </summary>
        /// <returns></returns>
        public static ProxySettingHelper Instance()
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two threads that both saw null from each building one.
            if (_resource == null)
            {
                lock (_lockHelp)
                {
                    if (_resource == null)
                    {
                        _resource = new ProxySettingHelper();
                    }
                }
            }

            return _resource;
        }
        /// <summary>
        /// 是否启用代理
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; }
        }
        /// <summary>
        /// 代理服务器地址
        /// </summary>
        public string ServerAddr
        {
            get { return _serverAddr; }
            set { _serverAddr = value; }
        }
        /// <summary>
        /// 代理服务器端口
        /// </summary>
        public string ServerPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }
        /// <summary>
        /// 代理服务器认证用户名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// 代理服务器认证密码
        /// </summary>
        public string Password
        {
            get { return _psw; }
            set { _psw = value; }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        private void LoadSetting()
        {
            string path = Path.Combine(GetMainAppRootPath(), "Config\\Proxy.xml");
            // Without the file every field keeps its default, leaving the proxy disabled with
            // empty values.
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(path);

                XmlNode xn = xd.SelectSingleNode("Config/IsEnable");
                if (xn != null)
                {
                    // bool.TryParse writes false on failure, so any text other than true or false,
                    // in any letter case, disables the proxy.
                    bool.TryParse(xn.InnerText, out _isEnable);
                }
                xn = xd.SelectSingleNode("Config/ServerAddr");
                if (xn != null)
                {
                    _serverAddr = xn.InnerText;
                }
                xn = xd.SelectSingleNode("Config/ServerPort");
                if (xn != null)
                {
                    _serverPort = xn.InnerText;
                }
                xn = xd.SelectSingleNode("Config/UserName");
                if (xn != null)
                {
                    _userName = xn.InnerText;
                }
                xn = xd.SelectSingleNode("Config/Password");
                if (xn != null)
                {
                    _psw = xn.InnerText;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("ProxySettingBLL.Load", ex);
            }
        }

        /// <summary>
        /// 保存配置到xml
        /// </summary>
        public void SaveSetting()
        {
            string path = Path.Combine(GetMainAppRootPath(), "Config\\Proxy.xml");
            try
            {
                XmlDocument xd = new XmlDocument();
                // The whole file is rebuilt from the current fields on every save, so any element
                // not written here is dropped.
                XmlNode root = xd.CreateElement("Config");
                xd.AppendChild(root);

                XmlNode node = xd.CreateElement("IsEnable");
                // bool.ToString gives "True" or "False", which TryParse in LoadSetting reads back
                // correctly.
                node.InnerText = _isEnable.ToString();
                root.AppendChild(node);
                node = xd.CreateElement("ServerAddr");
                node.InnerText = _serverAddr;
                root.AppendChild(node);
                node = xd.CreateElement("ServerPort");
                node.InnerText = _serverPort;
                root.AppendChild(node);
                node = xd.CreateElement("UserName");
                node.InnerText = _userName;
                root.AppendChild(node);
                node = xd.CreateElement("Password");
                node.InnerText = _psw;
                root.AppendChild(node);

                // A missing Config folder or a write failure is only logged; the in-memory values
                // stay as they were set.
                xd.Save(path);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("ProxySettingBLL.Save", ex);
            }
        }

        /// <summary>
        /// 获取网络连接代理
        /// </summary>
        /// <returns></returns>
        public WebProxy GetProxy()
        {
            if (!_isEnable)
            {
                return null;
            }

            // Both address and port are required; either one empty yields no proxy, just like a
            // disabled setting.
            if (string.IsNullOrEmpty(_serverAddr) || string.IsNullOrEmpty(_serverPort))
            {
                return null;
            }
            else
            {
                // int.Parse runs outside any try, so a non-numeric port such as "80a" throws
                // FormatException to the caller; "8080" gives a proxy on port 8080.
                WebProxy proxy = new WebProxy(_serverAddr, int.Parse(_serverPort));
                // Credentials are attached only when a user name is given; the password may be
                // empty.
                if (!string.IsNullOrEmpty(_userName))
                {
                    proxy.Credentials = new NetworkCredential(_userName, _psw);
                }
                return proxy;
            }
        }
        /// <summary>
        /// 测试网络连接
        /// </summary>
        public bool TestConnection(string host, int port, string username, string psw)
        {
            try
            {
                WebProxy proxy = new WebProxy(host, port);
                if (!string.IsNullOrEmpty(username))
                {
                    proxy.Credentials = new NetworkCredential(username, psw);
                }

                // Requests a fixed external page through the trial proxy; any failure in
                // connecting, authenticating or reading the body lands in the catch and returns
                // false.
                HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create("http://www.baidu.com");
                myRequest.Proxy = proxy;
                myRequest.Method = "GET";
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                using (StreamReader sr = new StreamReader(myResponse.GetResponseStream(), encoding))
                {
                    // Reading to the end makes the check cover the full response body arriving
                    // through the proxy; the text itself is discarded.
                    string content = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 取程序文件目录名
        /// </summary>
        /// <returns></returns>
        private string GetMainAppRootPath()
        {
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (di.Name == "InvoiceManager") //在开发阶段的临时DLL
            {
                return di.FullName; //工程根目录
            }
            else if (di.Name == "UpdateApp")
            {
                // The updater runs from an UpdateApp subfolder, so the parent folder is used to
                // reach the main program's Config directory.
                return di.Parent.FullName;
            }
            else
            {
                // BaseDirectory is returned as is, normally with a trailing separator, which
                // Path.Combine handles.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }
    }
}
