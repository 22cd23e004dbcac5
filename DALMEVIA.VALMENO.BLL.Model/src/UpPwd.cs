using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
  /// <summary>
  /// The root element is renamed to MSGROOT, so the serialized request carries that name rather
  /// than the class name; each property becomes a child element under its own name.
  /// </summary>
  [XmlRoot(ElementName = "MSGROOT")]
  public class UpPwd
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
    /// 用户类型
    /// </summary>
    public string USERTYPE { get; set; }
    /// <summary>
    /// 用户名
    /// </summary>
    public string USERNAME { get; set; }
    /// <summary>
    /// 密码
    /// </summary>
    public string USERPWD { get; set; }
    /// <summary>
    /// 新密码
    /// </summary>
    public string NEWPWD { get; set; }
    /// <summary>
    /// 系统IP
    /// </summary>
    public string IP { get; set; }
  }
}
