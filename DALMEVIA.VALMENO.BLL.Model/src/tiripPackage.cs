/*
 * An XML envelope whose root element is tiripPackage, with no namespace. It holds an identity
 * block, a jm string, a businessContent string and a returnState block. XmlSerializer maps each
 * public property to a child element of the same name, and identity and returnState nest their own
 * child elements.
 */
using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// The root element name comes from the class name, so renaming the class or changing its
    /// casing changes the XML it reads and writes. AnonymousType defines the type inline in a
    /// generated schema.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class tiripPackage {
        
        private identity identityField;
        
        private string jmField;
        
        private string businessContentField;
        
        private returnState returnStateField;
        
        public identity identity {
            get {
                return this.identityField;
            }
            set {
                this.identityField = value;
            }
        }
        
        public string jm {
            get {
                return this.jmField;
            }
            set {
                this.jmField = value;
            }
        }
        
        /// <summary>
        /// Because this is a string, any markup placed in businessContent is written as escaped
        /// text rather than as nested elements.
        /// </summary>
        public string businessContent {
            get {
                return this.businessContentField;
            }
            set {
                this.businessContentField = value;
            }
        }
        
        public returnState returnState {
            get {
                return this.returnStateField;
            }
            set {
                this.returnStateField = value;
            }
        }
    }

    /// <summary>
    /// Serialized as the identity element. Its children must keep the casings serviceId, USERNAME
    /// and TOKEN, because XML names are case-sensitive.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class identity {
        
        private string serviceIdField;
        
        private string uSERNAMEField;
        
        private string tOKENField;
        
        public string serviceId {
            get {
                return this.serviceIdField;
            }
            set {
                this.serviceIdField = value;
            }
        }
        
        public string USERNAME {
            get {
                return this.uSERNAMEField;
            }
            set {
                this.uSERNAMEField = value;
            }
        }
        
        public string TOKEN {
            get {
                return this.tOKENField;
            }
            set {
                this.tOKENField = value;
            }
        }
    }

    /// <summary>
    /// Serialized as the returnState element holding returnCode and returnMessage. Without an
    /// XmlType attribute it is a named type in a generated schema, and its element names are
    /// unaffected.
    /// </summary>
    public class returnState {
        
        private string returnCodeField;
        
        private string returnMessageField;
        
        public string returnCode {
            get {
                return this.returnCodeField;
            }
            set {
                this.returnCodeField = value;
            }
        }
        
        public string returnMessage {
            get {
                return this.returnMessageField;
            }
            set {
                this.returnMessageField = value;
            }
        }
    }
}
