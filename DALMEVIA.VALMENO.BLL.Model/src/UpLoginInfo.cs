using System.Xml.Serialization;
 
namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Request body for login, also rooted at MSGROOT. Each property maps to an element of the same
    /// name, so renaming a property changes what is sent. Unset strings stay null and are left out
    /// of the output.
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class UpLoginInfo
    {
        /// <summary>
        /// 密码
        /// </summary>
        public string USERPWD { get; set; }

        /// <summary>
        /// 注册类型
        /// 1：个人
        /// 2：企业
        /// </summary>
        public string REGTYPE { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string MOBILE { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string EMAIL { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// 正则验证	^\d{15}$|^\d{17}[0-9A-Z]{1}$
        /// </summary>
        public string TAXPAYERID { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string CLIENTVERSION { get; set; }
    }
}
