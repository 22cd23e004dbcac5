using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 一码关联查询数据表字段
    /// </summary>
    [XmlRoot(ElementName="MSGROOT")]
    public class EnterpriseAssociation
    {
        /// <summary>
        /// 身份证号
        /// </summary>
        public string PERSONALID { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PASSWORD { get; set; }
        /// <summary>
        /// 税务登记号
        /// </summary>
        public string NSRSBH { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string ORGNAME { get; set; }
        /// <summary>
        /// 区域码
        /// </summary>
        public string AREACODE { get; set; }
        /// <summary>
        /// 组织机构代码
        /// </summary>
        public string GROUPID { get; set; }
        /// <summary>
        /// 注册IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 组织ID
        /// </summary>
        public string ORGID { get; set; }
        /// <summary>
        /// 组织类型
        /// </summary>
        public string ORG_TYPE { get; set; }
    }
}
