/*
 * Defines two request objects for XmlSerializer, each marked with XmlRoot so it serializes to a
 * document whose root is MSGROOT, with one child element per public property named exactly as the
 * upper-case property. PostCompanyInfoModel carries an organisation's identity, registration and
 * contact details plus an IP and a client version. ManageUpdataPwd carries only an organisation
 * identifier and a new password. Both share the same root name, so the type handed to the
 * serializer, not the XML, decides which class a document is read into.
 */
using System.Xml.Serialization;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 管理端-获取群组信息
    /// </summary>
    [XmlRootAttribute(ElementName = "MSGROOT")]
    public class PostCompanyInfoModel
    {
        #region 私有变量
        /// <summary>
        /// None of these fields has an initializer, so every property starts as null, and
        /// XmlSerializer writes no element for a null string; unset values are left out of the
        /// output rather than sent empty.
        /// </summary>
        private string _taxpayerId;
        private string _orgId;
        private string _nsrmc;
        private string _groupId;
        private string _areaCode;
        private string _lawPersonName;
        private string _orgType;
        private string _industryCate;
        private string _businessAddress;
        private string _postalCode;
        private string _contactName;
        private string _contactPhone;
        private string _email;
        private string _fax;
        private string _contactAddress;
        private string _ip;
        private string _clientVersion;
        #endregion

        #region 公共属性
        /// <summary>
        /// 纳税人识别号（税务登记证号）
        /// </summary>
        public string TAXPAYERID
        {
            // The taxpayer number and ORGID are separate values; nothing here derives one from the
            // other.
            get { return _taxpayerId; }
            set { _taxpayerId = value; }
        }
        /// <summary>
        /// 单位标识
        /// </summary>
        public string ORGID
        {
            get { return _orgId; }
            set { _orgId = value; }
        }
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string NSRMC
        {
            get { return _nsrmc; }
            set { _nsrmc = value; }
        }
        /// <summary>
        /// 群组标识
        /// </summary>
        public string GROUPID
        {
            get { return _groupId; }
            set { _groupId = value; }
        }
        /// <summary>
        /// 地区编码
        /// </summary>
        public string AREACODE
        {
            get { return _areaCode; }
            set { _areaCode = value; }
        }
        /// <summary>
        /// 法人
        /// </summary>
        public string LAWPERSONNAME
        {
            get { return _lawPersonName; }
            set { _lawPersonName = value; }
        }
        /// <summary>
        /// 企业类型
        /// </summary>
        public string ORGTYPE
        {
            get { return _orgType; }
            set { _orgType = value; }
        }
        /// <summary>
        ///  所属行业
        /// </summary>
        public string INDUSTRYCATE
        {
            get { return _industryCate; }
            set { _industryCate = value; }
        }
        /// <summary>
        ///  所属行业（一级、二级代码）
        /// </summary>
        public string INDUSTRYCODEFIRST { get; set; }
        /// <summary>
        /// Like INDUSTRYCODEFIRST and CONTACTMOBILE, this auto-property starts null and is dropped
        /// from serialized output until assigned.
        /// </summary>
        public string INDUSTRYCODESECOND { get; set; }
        /// <summary>
        ///  联系人手机
        /// </summary>
        public string CONTACTMOBILE { get; set; }
        /// <summary>
        /// 单位地址
        /// </summary>
        public string BUSINESSADDRESS
        {
            get { return _businessAddress; }
            set { _businessAddress = value; }
        }
        /// <summary>
        /// 邮编
        /// </summary>
        public string POSTALCODE
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string CONTACTNAME
        {
            get { return _contactName; }
            set { _contactName = value; }
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string CONTACTPHONE
        {
            // Separate from CONTACTMOBILE; the two serialize as distinct elements, and either may
            // appear without the other.
            get { return _contactPhone; }
            set { _contactPhone = value; }
        }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string EMAIL
        {
            get { return _email; }
            set { _email = value; }
        }
        /// <summary>
        /// 传真
        /// </summary>
        public string FAX
        {
            get { return _fax; }
            set { _fax = value; }
        }
        /// <summary>
        /// 联系地址
        /// </summary>
        public string CONTACTADDRESS
        {
            get { return _contactAddress; }
            set { _contactAddress = value; }
        }
        /// <summary>
        /// IP地址
        /// </summary>
        public string IP
        {
            // IP and CLIENTVERSION are plain strings with no format check, so any assigned text is
            // written out unchanged.
            get { return _ip; }
            set { _ip = value; }
        }
        /// <summary>
        /// 版本号
        /// </summary>
        public string CLIENTVERSION
        {
            get { return _clientVersion; }
            set { _clientVersion = value; }
        }
        #endregion
    }

    /// <summary>
    /// 管理端-修改密码
    /// </summary>
    [XmlRootAttribute(ElementName = "MSGROOT")]
    public class ManageUpdataPwd
    {
        #region 私有变量
        /// <summary>
        /// Both fields start null; if either is left unset, its element is missing from the
        /// serialized MSGROOT document.
        /// </summary>
        private string _orgid;
        private string _newpassword;
        #endregion

        #region 公共属性
        /// <summary>
        /// 单位标识
        /// </summary>
        public string ORGID
        {
            get { return _orgid; }
            set { _orgid = value; }
        }
        /// <summary>
        /// 新密码
        /// </summary>
        public string NEWPASSWORD
        {
            // The value is stored and serialized as element text exactly as assigned, with no
            // transformation in this class.
            get { return _newpassword; }
            set { _newpassword = value; }
        }
        #endregion
    }
}
