/*
 * Password-change request that XmlSerializer maps under an MSGROOT root element, carrying
 * identifiers, a type and the new password.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    [System.Xml.Serialization.XmlRoot(ElementName = "MSGROOT")]
    public class ModifyPwd
    {
       //用户名
        public string NSRSBH { get; set; }
        public string MAIL { get; set; }
        public string MOBILE { get; set; }

        //类型
        public string TYPE { get; set; }
        public string NEWPASSWORD { get; set; }
    }
}
