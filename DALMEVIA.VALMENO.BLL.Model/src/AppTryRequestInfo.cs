using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
  /// <summary>
  /// Serialized under the root MSGROOT; renaming any property changes its element name in the
  /// request.
  /// </summary>
  [XmlRoot(ElementName = "MSGROOT")]
  public class AppTryRequestInfo
  {
    /// <summary>
    /// 纳税人识别号
    /// </summary>
    public string TAXPAYERID { get; set; }
    /// <summary>
    /// 组织机构代码
    /// </summary>
    public string ORGID { get; set; }
    /// <summary>
    /// 产品ID
    /// </summary>
    public string PRODUCTID { get; set; }
    /// <summary>
    /// 用户ID
    /// </summary>
    public string USERID { get; set; }
    /// <summary>
    /// 用户名
    /// </summary>
    public string USERNAME { get; set; }
    /// <summary>
    /// 用户类型
    /// </summary>
    public string USERTYPE { get; set; }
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
