using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 管理员用户注册信息
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public  class ManageUserRegInfo
    {
        /// <summary>
        /// 判断是否为管理员进行注册 为1 的时候进行下级多数据源用户注册
        /// </summary>
        public string USERYZ_BZ { get; set; }
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }
        /// <summary>
        /// 组织ID
        /// </summary>
        public string ORGID { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string USER_ID { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string USER_NAME { get; set; }
    }
}
