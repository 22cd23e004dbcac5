/*
 * Holds one organisation's management-side profile as a plain mutable object: string details, a
 * list of TaxGroupInfo group records and a list of AreaInfo entries. Every member is a get/set
 * pair over a backing field or an auto-property, with no validation, conversion or cross-field
 * logic, so whatever one caller assigns is exactly what the next reads. Most backing fields start
 * as empty strings and both lists start empty, so a new instance yields "" or an empty list rather
 * than null for those members.
 */
using System.Collections.Generic;
using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 管理端-群组信息
    /// </summary>
    public class CompanyInfoModel
    {
        #region 私有变量
        /// <summary>
        /// Each string field from here down to _yxbz starts as "", so reading an unset property
        /// returns an empty string; assigning null through a setter removes that guarantee for that
        /// field.
        /// </summary>
        private string _orgId = "";
        private string _orgName = "";
        private string _mail = "";
        private string _postalCode = "";
        private string _mobile = "";
        private string _lawPersonName = "";
        private string _userName = "";
        private string _orgType = "";
        private string _areaCode = "";
        private string _areaName = "";
        private string _nsrsbh = "";
        /// <summary>
        /// Both collection fields start as new empty lists, so callers can Add or iterate without a
        /// null check; the setter stores the given list reference itself, so the model and the
        /// caller then share one list.
        /// </summary>
        private List<TaxGroupInfo> _grouplist = new List<TaxGroupInfo>();
        private List<AreaInfo> _areaList = new List<AreaInfo>();
        private string _businessAddress = "";
        private string _contactName = "";
        private string _contactPhone = "";
        private string _contactAddress = "";
        private string _fax = "";
        private string _industryCate = "";
        private string _yxbz = "";
        /// <summary>
        /// Unlike the fields above, _message has no initializer and so is null until set.
        /// </summary>
        private string _message;
        #endregion

        #region 公共属性
        /// <summary>
        /// 单位标识
        /// </summary>
        public string orgId
        {
            get { return _orgId; }
            set { _orgId = value; }
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string orgName
        {
            get { return _orgName; }
            set { _orgName = value; }
        }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string mail
        {
            get { return _mail; }
            set { _mail = value; }
        }
        /// <summary>
        /// 邮政编码
        /// </summary>
        public string postalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string mobile
        {
            // This property and contactPhone share the same description but read and write
            // separate fields, so setting one leaves the other unchanged.
            get { return _mobile; }
            set { _mobile = value; }
        }
        /// <summary>
        /// 法人姓名
        /// </summary>
        public string lawPersonName
        {
            get { return _lawPersonName; }
            set { _lawPersonName = value; }
        }
        /// <summary>
        /// 操作用户名
        /// </summary>
        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// 企业类型
        /// </summary>
        public string orgType
        {
            get { return _orgType; }
            set { _orgType = value; }
        }
        /// <summary>
        /// 地区码
        /// </summary>
        public string areaCode
        {
            get { return _areaCode; }
            set { _areaCode = value; }
        }
        /// <summary>
        /// 地区名称
        /// </summary>
        public string areaName
        {
            get { return _areaName; }
            set { _areaName = value; }
        }
        /// <summary>
        /// 纳税人识别号（税务登记证号）
        /// </summary>
        public string nsrsbh
        {
            // Nothing here ties this value to the groupNum of the TaxGroupInfo entries in
            // grouplist, whose summary describes the same kind of identifier.
            get { return _nsrsbh; }
            set { _nsrsbh = value; }
        }
        /// <summary>
        /// 税号信息
        /// </summary>
        public List<TaxGroupInfo> grouplist
        {
            // The getter returns the live list, so items added through the returned reference are
            // seen by every holder of this model.
            get { return _grouplist; }
            set { _grouplist = value; }
        }
        /// <summary>
        /// 可用地区信息
        /// </summary>
        public List<AreaInfo> areaList
        {
            get { return _areaList; }
            set { _areaList = value; }
        }
        /// <summary>
        /// 单位地址
        /// </summary>
        public string businessAddress
        {
            get { return _businessAddress; }
            set { _businessAddress = value; }
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string contactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string contactPhone
        {
            get { return _contactPhone; }
            set { _contactPhone = value; }
        }
        /// <summary>
        /// 联系地址
        /// </summary>
        public string contactAddress
        {
            get { return _contactAddress; }
            set { _contactAddress = value; }
        }
        /// <summary>
        /// 传真
        /// </summary>
        public string fax
        {
            get { return _fax; }
            set { _fax = value; }
        }
        /// <summary>
        /// 所属行业
        /// </summary>
        public string industryCate
        {
            get { return _industryCate; }
            set { _industryCate = value; }
        }
        /// <summary>
        /// 所属行业（一级、二级代码）
        /// </summary>
        public string industryCodeFirst { get; set; }
        /// <summary>
        /// This property and industryCodeFirst are auto-properties with no initializer, so both are
        /// null, not "", on a new instance.
        /// </summary>
        public string industryCodeSecond { get; set; }
        /// <summary>
        /// 有效标志
        /// </summary>
        public string yxbz
        {
            get { return _yxbz; }
            set { _yxbz = value; }
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string message
        {
            // Error text rides on the same object as the data; nothing in this class clears it
            // when other properties change.
            get { return _message; }
            set { _message = value; }
        }
        #endregion
    }
}
