/*
 * An XML message whose root element is MSGROOT, carrying a taxpayer ID and a ClientInfo record.
 * XmlSerializer maps TAXPAYERID and CLIENT to child elements with those exact names.
 */
using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "MSGROOT")]
    public class UpClientInfoModel
    {

        private string tAXPAYERIDField;

        private ClientInfo cLIENTField;

        public string TAXPAYERID
        {
            get
            {
                return this.tAXPAYERIDField;
            }
            set
            {
                this.tAXPAYERIDField = value;
            }
        }

        public ClientInfo CLIENT
        {
            get
            {
                return this.cLIENTField;
            }
            set
            {
                this.cLIENTField = value;
            }
        }
    }
}
