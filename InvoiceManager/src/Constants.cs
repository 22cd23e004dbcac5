/*
 * Collects the main application's string and number constants and enums, plus small helpers. These
 * cover enum descriptions, the current-user autostart registry entry, a web-address check and a
 * shell icon refresh.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 登录用到的常量（配置键与主窗体 ApplyLogin 写入的键一致）
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 登录地址（配置键）
        /// </summary>
        public const string LoginUrl = "LoginUrl";
        public const string LOGIN_COMPANY_AREACODE = "AreaCode";
        public const string LOGIN_USERID = "userId";
        public const string LOGIN_COMPANY_CODE = "nsrsbh";
        public const string LOGIN_COMPANY_NAME = "userName";
        public const string LOGIN_COMPANY_ORGID = "orgId";
        public const string LOGIN_COMPANY_ORGType = "userType";
        /// <summary>
        /// 登录返回的数据节点
        /// </summary>
        public const string LoginReturnDataType_1 = "LoginSuccessInfo";
        /// <summary>
        /// 登录消息主题（{用户ID}/AppLogin）
        /// </summary>
        public const string AppLoginTopic = "AppLogin";
        /// <summary>
        /// 发票开具客户端服务
        /// </summary>
        public const string SOFTCODE = "ysfpkhdfw";
    }

    /// <summary>
    /// 注册用到的常量
    /// </summary>
    public static class ConstUtil
    {
        public const string GLOBAL_SUCCEED = "1";
        public const string CHECK_SUCCESS = "true";
        public const string SYS_PROMPT = "提示";
        public const string USER_REGISTER = "USER_REGISTER";
        public const string SERVICE_CODE_SUCCESS = "00000000";
        public const string SERVICE_MESSAGE_ERROR = "服务器连接异常，请稍后重试！";
        /// <summary>
        /// Resolves to the same application ID as SoftName.ELEMENTSOFTWARE.
        /// </summary>
        public const string ASSISTANT_SOFT = DALMEVIA.VALMENO.Common.Library.AppIDConst.DALMEVIA_I_MANAGER;
    }

    /// <summary>
    /// 企业登记状态：yxbz 为 "0" 表示企业已登记
    /// </summary>
    public static class ReturnStatus
    {
        public const string RETRUN_EXIST = "0";
    }

    /// <summary>
    /// tirip 返回码
    /// </summary>
    public static class ReturnState
    {
        /// <summary>
        /// Same value as ConstUtil.SERVICE_CODE_SUCCESS, so both names compare equal to "00000000".
        /// </summary>
        public const string SUCCESS = ConstUtil.SERVICE_CODE_SUCCESS;
    }

    /// <summary>
    /// tirip 业务
    /// </summary>
    public static class TiripTypeOperation
    {
        public const string REGISTER = "REGISTER";
    }

    /// <summary>
    /// 子软件名称
    /// </summary>
    public static class SoftName
    {
        public const string ELEMENTSOFTWARE = DALMEVIA.VALMENO.Common.Library.AppIDConst.DALMEVIA_I_MANAGER;
    }

    public static class EnumType
    {
        /// <summary>
        /// 用户类别（数值即 UserAndSoftInfo.userType）
        /// </summary>
        public enum VatUserClass
        {
            /// <summary>
            /// ToDescription returns these texts, so Manager reads as "admin" rather than its
            /// member name.
            /// </summary>
            [Description("个人用户")]
            Individual = 0,
            [Description("admin")]
            Manager = 1
        }

        /// <summary>
        /// 登录校验结果（returnCode）
        /// </summary>
        public enum LoginValidateState
        {
            CheckPass = 7000
        }

        public enum YesNoState
        {
            /// <summary>
            /// Starts at 1, so the enum's default value 0 is neither Yes nor No.
            /// </summary>
            Yes = 1,
            No = 2
        }

        /// <summary>
        /// 枚举的描述（Description），没有时为名称
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            // GetField only finds a single named member; an undefined value such as
            // (VatUserClass)5 yields null, and the method falls back to ToString, here "5".
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? value.ToString() : attr.Description;
        }
    }

    /// <summary>
    /// 上次登录的用户类型（S_LastLogin.UserType）：0 个人，1 管理用户（客户端）
    /// </summary>
    public enum ClientLoginType
    {
        Individual = 0,
        PCClient = 1
    }

    public static class ResStrInfo
    {
        public const string Tips = "提示";
    }

    /// <summary>
    /// 税盘检测结果码（TaxDiskOperationHelper）
    /// </summary>
    public enum TaxDiskException
    {
        /// <summary>
        /// 插有多个税控设备
        /// </summary>
        NO_FIND_DRIVE = -2,
        /// <summary>
        /// 控件创建失败，需安装驱动
        /// </summary>
        ERROR_USBKEY = 187,
        /// <summary>
        /// 需重装驱动
        /// </summary>
        RESTORE_TAXDAKKeY = 185
    }

    /// <summary>
    /// 服务器系统参数键
    /// </summary>
    public enum EnumConfigInfo
    {
        MobilePartten
    }

    /// <summary>
    /// 界面文字
    /// </summary>
    public class LanguageManager
    {
        /// <summary>
        /// One shared instance, created when the type is first initialized; GetLang always returns
        /// it.
        /// </summary>
        private static readonly LanguageManager _lang = new LanguageManager();

        public static LanguageManager GetLang()
        {
            return _lang;
        }

        public string LogDlgSetting { get { return "登录设置"; } }
        public string LogDlgMainSet { get { return "主界面设置"; } }
        public string LogDlgMsgSet { get { return "消息设置"; } }
    }

    /// <summary>
    /// 开机自动启动（当前用户 Run 注册表项）
    /// </summary>
    public static class AutoRunHelper
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string AppName = "InvoiceManager";

        public static void AutoStart(bool isAuto)
        {
            // CreateSubKey opens the Run key if it exists and creates it otherwise, so both
            // branches have a key to work on.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (isAuto)
                {
                    // The exe path is quoted so paths with spaces stay one argument, and
                    // "startapp" tells the program how it was started.
                    key.SetValue(AppName, "\"" + Assembly.GetEntryAssembly().Location + "\" startapp");
                }
                else if (key.GetValue(AppName) != null)
                {
                    key.DeleteValue(AppName);
                }
            }
        }
    }

    public static class ValidationRegex
    {
        /// <summary>
        /// 是否为 http/https 网址
        /// </summary>
        public static bool IsWebUrl(string url)
        {
            return !string.IsNullOrEmpty(url) && Regex.IsMatch(url, @"^https?://\S+$", RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// 刷新桌面图标
    /// </summary>
    public static class DesktopRefurbish
    {
        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Notifies the shell that file associations changed, which makes it refresh icons.
        /// </summary>
        public static void DeskRef()
        {
            // SHCNE_ASSOCCHANGED, SHCNF_IDLIST
            SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
