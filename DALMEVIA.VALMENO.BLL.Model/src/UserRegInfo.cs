using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 注册信息，用于社保平台以及税务总局
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class UserRegInfo
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string USERNAME { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string SEX { get; set; }
        /// <summary>
        /// 登录密码
        /// </summary>
        public string USERPWD { get; set; }
        /// <summary>
        /// 管理员密码
        /// </summary>
        public string ADMINPWD { get; set; }
        /// <summary>
        /// 企业身份注册方式
        /// </summary>
        public string REGTYPE { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string EMAIL { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string MOBILE { get; set; }
        /// <summary>
        /// 填入的验证码
        /// </summary>
        public string CAPTCHA { get; set; }
        /// <summary>
        /// 邀请码
        /// </summary>
        public string INVITCODE { get; set; }


        /// <summary>
        /// 真实姓名
        /// </summary>
        public string REALNAME { get; set; }
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }
        /// <summary>
        /// 职务
        /// </summary>
        public string POSITION { get; set; }
        /// <summary>
        /// 区域代码
        /// </summary>
        public string AREACODE { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string ORGNAME { get; set; }
        /// <summary>
        /// 组织机构代码
        /// </summary>
        public string GROUPID { get; set; }
        /// <summary>
        /// 组织类型
        /// </summary>
        public string ORG_TYPE { get; set; }
        /// <summary>
        /// 注册IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 法人标识
        /// </summary>
        public string ISPERSONAL { get; set; }
        /// <summary>
        /// 纳税人ID
        /// </summary>
        public string ORGID { get; set; }
        /// <summary>
        /// 账户登陆版本号
        /// </summary>
        public string CLIENTVERSION { get; set; }
    }
}
