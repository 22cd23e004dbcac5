using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 主程序（007）用到的用户及软件信息
    /// </summary>
    public partial class UserAndSoftInfo
    {
        /// <summary>
        /// 用户类型（UserAndSoftInfo.userType 存其数值）
        /// </summary>
        public enum UserType
        {
            /// <summary>
            /// 游客（取上次登录的区域）
            /// </summary>
            Auther = 2
        }

        /// <summary>
        /// 居中弹窗高度、宽度
        /// </summary>
        public static int CWindowH { get; set; }
        public static int CWindowWidth { get; set; }
        /// <summary>
        /// 右下角弹窗高度、宽度
        /// </summary>
        public static int RDWindowH { get; set; }
        public static int RDWindowWidth { get; set; }
        /// <summary>
        /// 消息弹窗中间页地址
        /// </summary>
        public static string MiddlePageUrl { get; set; }
        /// <summary>
        /// 游客身份的JWT
        /// </summary>
        public static JWTDataModel guestJWTInfo { get; set; }
        /// <summary>
        /// H5下发给客户端的参数（如 etaxInjectJs）
        /// </summary>
        public static Dictionary<string, string> dictForH5 { get; set; }
    }
}
