using System.Collections.Generic;
using System.Xml.Serialization;


namespace DALMEVIA.VALMENO.BLL.Model
{
    #region 税总纳税人信息

    /// <summary>
    /// 返回数据集合
    /// </summary>
    public class EnterpriseInfoResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// Error text returned with SUCCESS; like every field here it is a raw string with no
        /// parsing or validation.
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// Left null unless set or deserialized, so callers must check for null before enumerating.
        /// </summary>
        public List<EnterpriseInfo> list { get; set; }

    }


    /// <summary>
    /// 税总纳税人信息模型
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class EnterpriseInfo
    {
        /// <summary>
        /// 企业名称 
        /// </summary>
        public string REALNAME { get; set; }

        /// <summary>
        /// 是否手机认证
        /// </summary>
        public string isMobileVerify { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string SEX { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string MOBILE { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public string loginDate { get; set; }

        /// <summary>
        /// 是否邮箱认证
        /// </summary>
        public string isMailVerify { get; set; }

        /// <summary>
        /// 登录人职位
        /// </summary>
        public string POSITION { get; set; }

        /// <summary>
        /// 登录账户
        /// </summary>
        public string USERNAME { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        public string FAX { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TAXPAYERID { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string EMAIL { get; set; }
        /// <summary>
        ///固定电话
        /// </summary>
        public string PHONE { get; set; }

        /// <summary>
        /// 组织行政代码
        /// </summary>
        public string ORGID { get; set; }
    }


    #endregion

    #region 返回企业列表信息

    /// <summary>
    /// 返回数据集合
    /// </summary>
    public class EnterpriseListInfoResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// Error text returned with SUCCESS, kept as a raw string.
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// Left null unless set or deserialized, so callers must check for null before enumerating.
        /// </summary>
        public List<EnterpriseListInfo> list { get; set; }

    }

    /// <summary>
    /// 税总企业列表信息
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class EnterpriseListInfo
    {

        /// <summary>
        /// 企业名称
        /// </summary>
        public string orgName { get; set; }
        /// <summary>
        /// 显示企业名称(前15个字符)
        /// </summary>
        public string showOrgName
        {
            get {
                string _showOrgName = orgName;
                // Names of 15 or more characters get cut to their first 15 and "..." appended, so
                // a 15-character name becomes 18 characters and one of 14 passes through
                // unchanged. A null orgName throws here rather than returning null.
                if(orgName.Length >= 15)
                {
                    // Substring counts UTF-16 code units, so a character outside the basic plane
                    // that straddles position 15 is split in half.
                    _showOrgName = orgName.Substring(0, 15) + "...";
                }
                return _showOrgName;
            }
        }
        

        /// <summary>
        /// 税号
        /// </summary>
        public string nsrsbh { get; set; }

        /// <summary>
        /// 企业类型 内资（国有集体企业）
        /// </summary>
        public string orgType { get; set; }

        /// <summary>
        /// 企业法人
        /// </summary>
        public string lawPersonName { get; set; }

        /// <summary>
        /// 经营地址
        /// </summary>
        public string businessAddress { get; set; }

        /// <summary>
        /// 经营范围
        /// </summary>
        public string experience { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public string postalCode { get; set; }

        /// <summary>
        /// 地区代码 
        /// </summary>
        public string areaCode { get; set; }

        /// <summary>
        /// 地区名称
        /// </summary>
        public string areaName { get; set; }

        /// <summary>
        /// 组织行政代码
        /// </summary>
        public string orgId { get; set; }

        /// <summary>
        /// 当前登录企业//Y当前企业  N非当前企业
        /// </summary>
        public string currentEnterprise { get; set; }

        /// <summary>
        /// Defaults to "N" so a company is treated as not current until something sets it; a null
        /// assigned through the setter is kept as null.
        /// </summary>
        private string _currlogin = "N";
        /// <summary>
        /// 是否当前企业
        /// </summary>
        public string currlogin {
            // This value is kept apart from currentEnterprise; nothing here keeps the two flags in
            // step.
            get {
                return _currlogin;
            }
            set {
                _currlogin = value;
            }
        }
    }

    #endregion
}
