using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
  /// <summary>
  /// Serializes with MSGROOT as the root element, same as the other request models, so property
  /// names map one to one onto element names.
  /// </summary>
  [XmlRoot(ElementName = "MSGROOT")]
  public class CancelAssociation
  {
    /// <summary>
    /// 身份证号
    /// </summary>
    public string PERSONALID { get; set; }
    /// <summary>
    /// 组织机构代码
    /// </summary>
    public string ORGID { get; set; }
    /// <summary>
    /// 纳税人识别号
    /// </summary>
    public string NSRSBH { get; set; }
    /// <summary>
    /// 系统IP
    /// </summary>
    public string IP { get; set; }
    /// <summary>
    /// 客户端版本号
    /// </summary>
    public string CLIENTVERSION { get; set; }
  }
}
