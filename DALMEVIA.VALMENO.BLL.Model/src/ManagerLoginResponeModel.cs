using System.Xml.Serialization;
 

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 税总登录返回模型
    /// </summary>
    public class ManagerLoginResponeModel
    {
        /// <summary>
        /// 用户状态标志 1正常 0失败 2超出使用期限
        /// </summary>
        public string USERYZ_BZ { get; set; }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string USERYZ_XX { get; set; }
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string USER_NAME { get; set; }
        /// <summary>
        /// 使用期限
        /// </summary>
        public string EXPERIENCE { get; set; }
        /// <summary>
        /// 系统时间
        /// </summary>
        public string SYSTEMTIME { get; set; }
        /// <summary>
        /// 纳税人代码
        /// </summary>
        public string ORGID { get; set; }
    }

    /// <summary>
    /// 用户登录参数模型
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class ManagerUserLoginModel
    { 
        /// <summary>
        /// 用户账号
        /// </summary>
        public string USERNAME { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string USERPWD { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }

        /// <summary>
        /// 终端IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 组织代码 
        /// </summary>
        public string ORGID { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string CLIENTVERSION { get; set; }

    }



    /// <summary>
    /// 用管理登录返回模型
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class RetrunModelManagerLogin
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string USERID { get; set; }

        /// <summary>
        /// 登录状态 
        /// </summary>
        public string USERYZ_BZ { get; set; }
        /// <summary>
        /// 登录失败原因
        /// </summary>
        public string USERYZ_XX { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }
        /// <summary>
        /// 组织代码
        /// </summary>
        public string ORGID { get; set; }

        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string USER_NAME { get; set; }

        /// <summary>
        /// 系统时间
        /// </summary>
        public string SYSTEMTIME { get; set; }
        /// <summary>
        /// 使用期限
        /// </summary>
        public string EXPERIENCE { get; set; }
    }

}
