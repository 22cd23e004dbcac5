using System.Xml.Serialization;
 
namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Serialized under the root element MSGROOT, the same root UpLoginInfo and uInfo use, so the
    /// XML root alone does not tell these messages apart. Property names are kept in upper case
    /// because XmlSerializer uses them as the element names, and renaming one changes the expected
    /// XML.
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class LoginSuccessInfo
    {
        /// <summary>
        /// 当前用户在本区域是否显示"挂失并绑定"按钮
        /// Y：显示
        /// N：不显示
        /// 此字段为空，默认为显示
        /// </summary>
        public string USERYZ_BZ { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string USER_ID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string USER_NAME { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string MOBILE { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string EMAIL { get; set; }

        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string REALNAME { get; set; }

        /// <summary>
        /// 税务机构
        /// </summary>
        public string ORGID { get; set; }

        /// <summary>
        /// 用户来源
        /// true：个性用户
        /// false：注册用户
        /// </summary>
        public bool isIndividualUser { get; set; }

        /// <summary>
        /// 体验用户到期时间
        /// </summary>
        public string EXPERIENCE { get; set; }

        /// <summary>
        /// 个性用户体验到期时间
        /// </summary>
        public string PERSONALEXPERIENCE { get; set; }

        /// <summary>
        /// 当前关联企业的信息
        /// </summary>
        public CompanyInfoModel orgInfo { get; set; }

        /// <summary>
        /// 职位
        /// </summary>
        public string POSITION { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string CLIENTVERSION { get; set; }

        /// <summary>
        /// 地区编码
        /// </summary>
        public string AREACODE { get; set; }

        /// <summary>
        /// 用户类型（0 个人，1 管理用户）、设备、操作系统、单位用户ID、性别（H5登录时填写）
        /// </summary>
        public int userType { get; set; }
        public string deviceId { get; set; }
        public string operateSystem { get; set; }
        public string orgUserId { get; set; }
        public string sex { get; set; }
    }
}
