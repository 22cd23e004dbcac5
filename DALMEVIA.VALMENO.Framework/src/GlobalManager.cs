/*
 * Holds process-wide client settings. It builds SQLite connection strings from the program
 * directory and reads web service addresses from the exe's appSettings, decrypting the URL roots
 * on read. It also parses user-guide layout from Config\Guide.xml and reads and writes last-login
 * values in Config\LastInfo.xml. There are two static instances: instance builds the invoice
 * database path next to the program and loads test mode and the guide config, while instanceClient
 * only builds the sample database path one directory up. Jump parameters and flags are plain
 * in-memory fields with no locking, so one caller's set is what the next reader sees. Every
 * LastInfo.xml call reloads the file, so no XML state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Configuration;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using System.Xml;
using System.ServiceProcess;


namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// GlobalManager 的摘要说明。
    /// GlobalManager
    /// </summary>
    public class GlobalManager
    {
        /// <summary>
        /// Static fields initialize in textual order when the type is first used, so this
        /// constructor's file and config reads run at that moment. This is the only instance whose
        /// _connectionString, test-mode flag and eager guide load are set, so GetLocalDAL() belongs
        /// with it.
        /// </summary>
        public static readonly GlobalManager instance = new GlobalManager();
        /// <summary>
        /// Built by the int constructor, which sets only _connectionClientString, so pair it with
        /// GetLocalDAL(int). Its test-mode flag stays false and its guide config is loaded lazily
        /// through GuideConfig.
        /// </summary>
        public static readonly GlobalManager instanceClient = new GlobalManager(1);

        /// <summary>
        /// Config\LastInfo.xml 中的键名
        /// </summary>
        public static class ConfigKey
        {
            /// <summary>
            /// Same text as Config_LastLoginUserIDKey, so both name the same element in
            /// LastInfo.xml.
            /// </summary>
            public const string UserID_STRING = "userId";
        }

        /// <summary>
        /// 管理用户登录地址的配置键（GetServerUrl）
        /// </summary>
        public const string Config_ManagerServiceKey = "ManagerServiceUrl";
        /// <summary>
        /// 最后登录用户的键名（与网页登录写入的键相同）
        /// </summary>
        public const string Config_LastLoginUserAreaKey = "AreaCode";
        /// <summary>
        /// These are element names passed as key to GetLastUserInfoConfig and
        /// SetLastUserInfoConfig.
        /// </summary>
        public const string Config_LastLoginUserIDKey = "userId";
        public const string Config_LastLoginUserTaxIDKey = "nsrsbh";
        public const string Config_LastLoginUserNameKey = "userName";
        public const string Config_LastLoginOrgIDKey = "orgId";
        public const string Config_LastLoginTypeKey = "userType";
        private readonly string _connectionString; //发票验证数据库连接
        private readonly string _connectionClientString; //票样数据库连接
        /// <summary>
        /// Set by a field initializer, so both instances get it; this file sits under the program
        /// directory itself, never its parent.
        /// </summary>
        private readonly string _connectionLog4H5 = string.Format("data source={0};password=YOUR_DB_PASSWORD", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase\\log4h5.db"));
        /// <summary>
        /// Neither constructor changes this, so the URL getters below take their decrypting branch.
        /// </summary>
        private readonly bool _isUrlRootEncrypt = true;
        private GlobalManager()
        {
            // 获取发票验证数据库
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // A folder named InvoiceManager and any folder other than UpdateApp both resolve to
            // the program directory; only UpdateApp looks one level up.
            if (di.Name == "InvoiceManager") //在开发阶段的临时DLL
            {
                _connectionString = string.Format("data source={0};password=YOUR_DB_PASSWORD", Path.Combine(di.FullName, "DataBase\\invoice.db"));
            }
            else if (di.Name == "UpdateApp")
            {
                // Running from the UpdateApp subfolder, the database path is taken from the parent
                // folder, so the updater works on the same invoice.db as the main program.
                _connectionString = string.Format("data source={0};password=YOUR_DB_PASSWORD", Path.Combine(di.Parent.FullName, "DataBase\\invoice.db"));
            }
            else
            {
                _connectionString = string.Format("data source={0};password=YOUR_DB_PASSWORD", Path.Combine(di.FullName, "DataBase\\invoice.db"));
            }

            // 测试服务器
            string isWebServiceTestMode = GetAppConfigValue("IsWebServiceTestMode");
            // Only the exact string "1" turns test mode on; a missing key returns null and leaves
            // it false.
            if (isWebServiceTestMode == "1") //测试模式
            {
                // Field initializers run before this body wherever they appear in the class, so
                // the later false initializer of _isWebServiceTestMode does not undo this
                // assignment.
                _isWebServiceTestMode = true;
            }

            // By the same ordering rule, the null initializer of _userGuideConfig has already run,
            // so a successful load here stays in place.
            LoadUserGuideConfig();
        }

        /// <summary>
        /// 票样数据库位于程序目录的上级目录
        /// </summary>
        /// <param name="enmuType"></param>
        private GlobalManager(int enmuType)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory normally ends with a separator; dropping it lets LastIndexOf find the
            // separator before the last folder. Example: C:\App\Bin\ becomes C:\App\Bin, then
            // C:\App, giving C:\App\DataBase\invoice.db.
            string dir = baseDir.Substring(0, baseDir.Length - 1);
            _connectionClientString = string.Format("data source={0};password=YOUR_DB_PASSWORD", Path.Combine(dir.Substring(0, dir.LastIndexOf(Path.DirectorySeparatorChar)), "DataBase\\invoice.db"));
        }

        /// <summary>
        /// These jump parameters let one part of the UI store a target that another part reads
        /// later; they start empty and nothing in this class clears them.
        /// </summary>
        private string _switchAppPluginParam = "";
        private string _switchMsgPluginParam = "";
        private string _switchtabPluginParam = "";
        private string _switchMsgPluginSubParam = "";
        private string _switchtabFromPluginParam = "";

        /// <summary>
        /// APP中心跳转参数
        /// </summary>
        public string SwitchAppPluginParam
        {
            get { return _switchAppPluginParam; }
            set { _switchAppPluginParam = value; }
        }
        /// <summary>
        /// tab跳转参数（用户中心要打开的页签）
        /// </summary>
        public string SwitchtabPluginParam
        {
            get { return _switchtabPluginParam; }
            set { _switchtabPluginParam = value; }
        }
        /// <summary>
        /// tab跳转来源参数
        /// </summary>
        public string SwitchtabFromPluginParam
        {
            get { return _switchtabFromPluginParam; }
            set { _switchtabFromPluginParam = value; }
        }
        /// <summary>
        /// 咨询通知插件跳转参数
        /// </summary>
        public string SwitchMsgPluginParam
        {
            get { return _switchMsgPluginParam; }
            set { _switchMsgPluginParam = value; }
        }
        /// <summary>
        /// 咨询通知插件跳转参数子
        /// </summary>
        public string SwitchMsgPluginSubParam
        {
            get { return _switchMsgPluginSubParam; }
            set { _switchMsgPluginSubParam = value; }
        }
        /// <summary>
        /// 本地数据库链接，返回DAL
        /// </summary>
        /// <returns></returns>
        public IDAL GetLocalDAL()
        {
            // Each call creates a new DAL through the factory from _connectionString, which only
            // the parameterless constructor sets.
            IDAL cdal = DAL.DALFactory.CreateDAL(DBTypeEnum.SQLite, _connectionString);
            return cdal;
        }
        /// <summary>
        /// 票样本地数据库链接，返回DAL
        /// </summary>
        /// <returns></returns>
        public IDAL GetLocalDAL(int enumType)
        {
            // The enumType value is not read; choosing this overload alone selects
            // _connectionClientString, which only instanceClient has.
            IDAL cdal = DAL.DALFactory.CreateDAL(DBTypeEnum.SQLite, _connectionClientString);
            return cdal;
        }

        /// <summary>
        /// log4H5本地存储
        /// </summary>
        /// <returns></returns>
        public IDAL GetLog4H5DAL()
        {
            IDAL cdal = DAL.DALFactory.CreateDAL(DBTypeEnum.SQLite, _connectionLog4H5);
            return cdal;
        }

        /// <summary>
        /// 获取APP配置内容
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetAppConfigValue(string key)
        {
            // Returns null when the key is absent from appSettings.
            return ConfigurationManager.AppSettings.Get(key);
        }

        /// <summary>
        /// 设置APP配置内容
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public void SetAppConfigValue(string key, string value)
        {
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // The key must already exist in the exe's config file; otherwise Settings[key] is null
            // and this assignment throws.
            cfa.AppSettings.Settings[key].Value = value;
            cfa.Save();
        }

        public string GetAppConfigValueEncrypt(string key)
        {
            string Encryptstr = ConfigurationManager.AppSettings.Get(key);
            // The stored text is decrypted by EncryptHelper.AESDecrypt with null as its second
            // argument; a missing key passes null through to it.
            string Decryptstr = EncryptHelper.AESDecrypt(Encryptstr, null);
            return Decryptstr;
        }

        /// <summary>
        /// 获取Webservice请求地址
        /// </summary>
        /// <returns></returns>
        public string GetServerUrl(string subUrlKey = "")
        {
            if (_isUrlRootEncrypt)
            {
                if (string.IsNullOrEmpty(subUrlKey))
                {
                    return GetAppConfigValueEncrypt("ServerRootUrl");
                }
                else
                {
                    // Only the root is decrypted; the sub-path read through subUrlKey is plain
                    // text appended directly, so root R and suffix S give R+S with no separator
                    // added.
                    return GetAppConfigValueEncrypt("ServerRootUrl") + GetAppConfigValue(subUrlKey);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(subUrlKey))
                {
                    return GetAppConfigValue("ServerRootUrl");
                }
                else
                {
                    return GetAppConfigValue("ServerRootUrl") + GetAppConfigValue(subUrlKey);
                }
            }
        }

        /// <summary>
        /// 获取143接口webservice请求地址
        /// </summary>
        /// <returns></returns>
        public string get143APIUrl(string subUrlKey = "")
        {
            if (_isUrlRootEncrypt)
            {
                if (string.IsNullOrEmpty(subUrlKey))
                {
                    return GetAppConfigValueEncrypt("143URL");
                }
                else
                {
                    // Unlike GetServerUrl, the sub-path value here is decrypted too before being
                    // appended.
                    return GetAppConfigValueEncrypt("143URL") + GetAppConfigValueEncrypt(subUrlKey);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(subUrlKey))
                {
                    return GetAppConfigValue("ServerRootUrl");
                }
                else
                {
                    return GetAppConfigValue("ServerRootUrl") + GetAppConfigValue(subUrlKey);
                }
            }
        }

        /// <summary>
        /// 获取提供定时时间同步的webservice请求地址
        /// </summary>
        /// <returns></returns>
        public string GetServiceUrl()
        {
            if (_isUrlRootEncrypt)
            {
                return GetAppConfigValueEncrypt("ServiceUrl00.");
            }
            else
            {
                return GetAppConfigValue("ServiceUrl");
            }
        }
        /// <summary>
        /// 获取门户请求地址
        /// </summary>
        /// <returns></returns>
        public string GetPortalUrl()
        {
            if (_isUrlRootEncrypt)
            {
                return GetAppConfigValueEncrypt("PortalUrl");
            }
            else
            {
                return GetAppConfigValue("PortalUrl");
            }
        }
        /// <summary>
        /// 获取应用中心请求地址
        /// </summary>
        /// <returns></returns>
        public string GetAppCenterUrl()
        {
            if (_isUrlRootEncrypt)
            {
                return GetAppConfigValueEncrypt("AppCenterUrl");
            }
            else
            {
                return GetAppConfigValue("AppCenterUrl");
            }
        }

        #region 用户引导
        /// <summary>
        /// 是否已经显示过引导框
        /// </summary>
        private bool _isAlreadyShowGuide = false;
        /// <summary>
        /// 是否是从DKL自动升级
        /// </summary>
        private bool _isUpdateFromDKL = false;
        /// <summary>
        /// 是否是webservice测试模式
        /// </summary>
        private bool _isWebServiceTestMode = false;

        /// <summary>
        /// 是否已经显示过引导框
        /// </summary>
        public bool AlreadyShowGuide
        {
            get
            {
                return _isAlreadyShowGuide;
            }
            set
            {
                _isAlreadyShowGuide = value;
            }
        }

        /// <summary>
        /// 是否是从DKL自动升级
        /// </summary>
        public bool IsUpdateFromDKL
        {
            get
            {
                return _isUpdateFromDKL;
            }
            set
            {
                _isUpdateFromDKL = value;
            }
        }

        /// <summary>
        /// 是否是webservice测试模式
        /// </summary>
        public bool IsWebServiceTestMode
        {
            get
            {
                return _isWebServiceTestMode;
            }
            set
            {
                _isWebServiceTestMode = value;
            }
        }

        /// <summary>
        /// 用户引导配置
        /// </summary>
        private UserGuideConfig _userGuideConfig = null;
        /// <summary>
        /// 用户上次使用的DAQW的区域
        /// </summary>
        private string _lastArea = "";

        public UserGuideConfig GuideConfig
        {
            get
            {
                // A missing Guide.xml or a failed parse leaves the field null, so every later read
                // retries the load and can still return null.
                if (_userGuideConfig == null)
                {
                    LoadUserGuideConfig();
                }
                return _userGuideConfig;
            }
        }
        /// <summary>
        /// Held in memory only; nothing in this class writes it to LastInfo.xml.
        /// </summary>
        public string lastArea{
            get { return _lastArea; }
            set { _lastArea = value; }
        }

        /// <summary>
        /// 加载用户引导配置文件
        /// </summary>
        private void LoadUserGuideConfig()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\Guide.xml");
            // Without the file the field keeps its current value, which is null on a first load.
            if (!File.Exists(configPath))
            {
                return;
            }

            try
            {
                // Created before parsing so that, if any step throws, the catch resets it to null
                // and callers never see a half-filled config.
                _userGuideConfig = new UserGuideConfig();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(configPath);

                // A missing node or attribute raises NullReferenceException and a non-numeric
                // value a FormatException; both end in the catch.
                XmlNode node = doc.SelectSingleNode("Config/NextButton");
                this._userGuideConfig.NextButtonWidth = int.Parse(node.Attributes["Width"].Value);
                this._userGuideConfig.NextButtonHeight = int.Parse(node.Attributes["Height"].Value);
                node = doc.SelectSingleNode("Config/SkipButton");
                this._userGuideConfig.SkipButtonWidth = int.Parse(node.Attributes["Width"].Value);
                this._userGuideConfig.SkipButtonHeight = int.Parse(node.Attributes["Height"].Value);

                XmlNodeList nodes = doc.SelectNodes("Config/GuideImages/GuideImage");
                foreach (XmlNode n in nodes)
                {
                    // Each position is an "x,y" pair; for example "120,40" gives Left 120 and Top
                    // 40. A value without a comma makes index [1] throw, which aborts the whole
                    // load.
                    string nextButtonPos = n.Attributes["NextButtonPos"].Value;
                    string skipButtonPos = n.Attributes["SkipButtonPos"].Value;
                    string CheckBoxPos = n.Attributes["CheckBoxPos"].Value;

                    GuideImageConfig gic = new GuideImageConfig();
                    gic.NextButtonLeft = int.Parse(nextButtonPos.Split(',')[0]);
                    gic.NextButtonTop = int.Parse(nextButtonPos.Split(',')[1]);
                    gic.SkipButtonLeft = int.Parse(skipButtonPos.Split(',')[0]);
                    gic.SkipButtonTop = int.Parse(skipButtonPos.Split(',')[1]);
                    gic.CheckBoxLeft = int.Parse(CheckBoxPos.Split(',')[0]);
                    gic.CheckBoxTop = int.Parse(CheckBoxPos.Split(',')[1]);

                    // Entries are added in document order, one per GuideImage element.
                    _userGuideConfig.GuidImageConfigs.Add(gic);
                }
            }
            catch (Exception ex)
            {
                _userGuideConfig = null;
                LogHelper.ErrorLog("LoadUserGuideConfig", ex);
            }
        }
        #endregion

        #region 最近登录的用户的配置
        /// <summary>
        /// Plain holder for the notice list; it stays null until some caller assigns it.
        /// </summary>
        public List<NoticeModel> NoticeModelList
        {
            get
            {
                return _NoticeModelList;
            }
            set
            {
                _NoticeModelList = value;
            }
        }

        /// <summary>
        /// 消息通知列表
        /// </summary>
        private List<NoticeModel> _NoticeModelList = null;
        /// <summary>
        /// 获取系统记录的最近登录的用户的配置信息
        /// </summary>
        /// <param name="key">获取信息的键值</param>
        /// <returns>对应键值的配置信息</returns>
        public string GetLastUserInfoConfig(string key)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\LastInfo.xml");
            // A missing file, an empty key or any failure below returns "" rather than null.
            if (!File.Exists(configPath))
            {
                return "";
            }
            string value = "";
            try
            {
                if (File.Exists(configPath) && key != "")
                {
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(configPath);

                    // Takes the first element with this tag anywhere in the file; when none exists
                    // the indexer returns null, reading InnerText throws, and the catch turns that
                    // into "".
                    XmlNode xmlnd = xd.GetElementsByTagName(key)[0];
                    value = xmlnd.InnerText;
                }
                else
                {
                    value = "";
                }
            }
            catch
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// 获取系统记录的最近登录的用户的配置信息
        /// </summary>
        /// <param name="root">父级</param>
        /// <param name="key">获取信息的键值</param>
        /// <returns>对应键值的配置信息</returns>
        public string GetLastUserInfoConfig(string root, string key)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\LastInfo.xml");
            if (!File.Exists(configPath))
            {
                return "";
            }
            string value = "";
            try
            {
                if (File.Exists(configPath) && key != "")
                {
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(configPath);

                    // The XPath //root//key matches key at any depth under any element named root,
                    // not only direct children; no match or an invalid name gives "".
                    XmlNode xmlnd = xd.SelectSingleNode("//" + root + "//" + key);
                    if (xmlnd != null)
                    {
                        value = xmlnd.InnerText;
                    }
                }
                else
                {
                    value = "";
                }
            }
            catch
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// 设置系统记录的最近登录的用户的配置信息
        /// </summary>
        /// <param name="key">设置信息的键值</param>
        /// <param name="value">键值对应的值</param>
        public void SetLastUserInfoConfig(string key, string value)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\LastInfo.xml");
            // Without LastInfo.xml nothing is written and no file is created; unlike the getters,
            // load and save errors here are not caught.
            if (!File.Exists(configPath))
            {
                return;
            }
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.Load(configPath);

            // Looks for the first element named key anywhere in the document; a new element is
            // added only when none exists.
            XmlNode xmlndfather = xd.SelectSingleNode("//" + key ?? "");
            if (xmlndfather == null)
            {
                // New keys go under the top-level lastUinfo element; if the document element has
                // another name this is null and AppendChild throws.
                XmlNode xmlnd = xd.SelectSingleNode("lastUinfo");
                XmlElement xmlelem = xd.CreateElement(key);
                xmlelem.InnerText = value;
                xmlnd.AppendChild(xmlelem);

                xd.Save(configPath);
            }
            else
            {
                // Setting InnerText replaces all content of the existing element, child elements
                // included.
                xmlndfather.InnerText = value;
                xd.Save(configPath);
            }
        }

        /// <summary>
        /// 设置系统记录的最近登录的用户的配置信息
        /// </summary>
        /// <param name="key">设置信息的键值</param>
        /// <param name="value">键值对应的值</param>
        public void SetLastUserInfoConfig(string root, string key, string value)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\LastInfo.xml");
            if (!File.Exists(configPath))
            {
                return;
            }
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.Load(configPath);

            XmlNode xmfather = xd.SelectSingleNode("//" + root ?? "");
            if (xmfather == null)
            {
                // When no element named root exists, one is appended to the document element, and
                // a missing key is then created inside it.
                xmfather = xd.DocumentElement.AppendChild(xd.CreateElement(root));
            }
            // Lookup is by descendant at any depth, so an existing key nested deeper under root is
            // updated in place rather than duplicated. Example: root "user" and key "userId"
            // update the userId element inside user.
            XmlNode xmlnd = xd.SelectSingleNode("//" + root + "//" + key);
            if (xmlnd == null)
            {
                XmlElement xmlelem = xd.CreateElement(key);
                xmlelem.InnerText = value;
                xmfather.AppendChild(xmlelem);
                xd.Save(configPath);
            }
            else
            {
                xmlnd.InnerText = value;
                xd.Save(configPath);
            }
        }

        #endregion
    }
}
