/*
 * Maps an XML document whose root element is MSGROOT to one string.
 */
using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    [XmlRoot("MSGROOT")]
    public class ChangeKey
    {
        public string SS { get; set; }
    }
}
