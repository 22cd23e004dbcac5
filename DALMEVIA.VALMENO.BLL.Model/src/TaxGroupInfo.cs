/*
 * Holds one tax group record as a set of strings: group, parent and combination identifiers,
 * taxpayer number and name, area, remarks, operating user, and creation and update dates.
 * CompanyInfoModel.grouplist holds these records as its items. Each property is a direct get/set
 * over a backing field with no checks, and no field has an initializer, so every property reads
 * null until assigned.
 */
using System.Xml.Serialization;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// This class has no XmlRoot attribute, so when XmlSerializer uses it as the root type, the
    /// root element takes the class name.
    /// </summary>
    public class TaxGroupInfo
    {
        #region 私有变量
        private string _groupType;
        private string _updateDate;
        private string _groupId;
        private string _groupParentName;
        private string _comboId;
        private string _groupNum;
        private string _groupBz;
        private string _userName;
        private string _areaCode;
        private string _groupName;
        private string _personnel;
        private string _groupParent;
        private string _groupUrl;
        private string _createDate;
        private string _groupShort;
        #endregion

        #region 公共属性
        public string groupType
        {
            get { return _groupType; }
            set { _groupType = value; }
        }
        /// <summary>
        /// updateDate and createDate are kept as raw strings, so no date parsing or format check
        /// happens here.
        /// </summary>
        public string updateDate
        {
            get { return _updateDate; }
            set { _updateDate = value; }
        }
        /// <summary>
        /// 群组标识
        /// </summary>
        public string groupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }
        /// <summary>
        /// 父群组名称
        /// </summary>
        public string groupParentName
        {
            get { return _groupParentName; }
            set { _groupParentName = value; }
        }
        /// <summary>
        /// 组合标识
        /// </summary>
        public string comboId
        {
            get { return _comboId; }
            set { _comboId = value; }
        }
        /// <summary>
        /// 纳税人识别号（税务登记证号）
        /// </summary>
        public string groupNum
        {
            // groupNum and groupName carry the summaries for taxpayer number and taxpayer name,
            // the kinds of values CompanyInfoModel keeps in nsrsbh and orgName; nothing links them
            // automatically.
            get { return _groupNum; }
            set { _groupNum = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string groupBz
        {
            get { return _groupBz; }
            set { _groupBz = value; }
        }
        /// <summary>
        /// 操作用户账号
        /// </summary>
        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// 地区编码
        /// </summary>
        public string areaCode
        {
            get { return _areaCode; }
            set { _areaCode = value; }
        }
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string groupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
        public string personnel
        {
            get { return _personnel; }
            set { _personnel = value; }
        }
        /// <summary>
        /// 父群组标识
        /// </summary>
        public string groupParent
        {
            // groupParent and groupParentName are independent fields, so changing the parent
            // identifier does not update the stored parent name; callers have to keep the pair
            // consistent.
            get { return _groupParent; }
            set { _groupParent = value; }
        }
        public string groupUrl
        {
            get { return _groupUrl; }
            set { _groupUrl = value; }
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        public string createDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }
        /// <summary>
        /// 简称
        /// </summary>
        public string groupShort
        {
            get { return _groupShort; }
            set { _groupShort = value; }
        }
        #endregion
    }
}
