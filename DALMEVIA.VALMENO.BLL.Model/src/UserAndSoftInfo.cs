/*
 * Holds the current session in static properties: credentials, registration area, client and
 * component versions, login and company results, and JWT tokens. Because they are static, every
 * part of the application domain shares one set of values, the last write wins, and nothing here
 * synchronises access.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public partial class UserAndSoftInfo
    {
        public static string orgID { get; set; }
        public static string taxpayer_No { get; set; }

        public static bool isRemPwd { get; set; }
        public static  string userName { get; set; }
        public static  string passWord { get; set; }
        public static string serialNo { get; set; }
        //1.1客户端版本号
        public static string mainVersion { get; set; }
        //1.2客户端名称
        public static string mainName { get; set; }
        //1.3注册区域代码
        public static string areaCode { get; set; }
        //1.4注册区域名称
        public static string areaName { get; set; }

        public static string userType { get; set; }

        //2.1控件版本号
        public static List<subSoftInfo> subListInfo { get; set; }

        /// 3.1
        public static LoginSuccessInfo loginReturnInfo { get; set; }
        /// 4.1
        public static CompanyInfoModel companyInfo { get; set; }
        /// 新添加（注册）的关联企业
        public static ManageUserRegInfo tempEntReg { get; set; }

        //当前客户端版本号（主窗口启动时写入）
        public static string clientversion { get; set; }
        //JWT 访问令牌与刷新令牌
        public static string currentAccessJWT { get; set; }
        public static string currentRefreshJWT { get; set; }
    }
    /// <summary>
    /// Each item of UserAndSoftInfo.subListInfo describes one component. Unlike the session fields,
    /// these are instance properties, so each item keeps its own values.
    /// </summary>
    public class subSoftInfo
    {
        //版本
        public string subVersion { get; set; }
        //名称
        public string subName { get; set; }
        //客户端序列号
        public string clientID { get; set; }

    }
}
