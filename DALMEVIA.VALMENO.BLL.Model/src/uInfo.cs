/*
 * Holds one user's profile as plain string properties read and written through XML serialization
 * under an MSGROOT root. Every backing field starts as an empty string, so a property that is
 * never set reads back as empty rather than null. No value is parsed or checked, so each field
 * keeps exactly the text that was assigned or deserialized.
 */
using System.Xml.Serialization;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// The login request and login result types use the same MSGROOT root name, so the root element
    /// alone does not show which of these types a message holds.
    /// </summary>
    [XmlRoot(ElementName = "MSGROOT")]
    public class uInfo
    {
        /// <summary>
        /// The empty-string defaults cover only properties that are never assigned; a setter stores
        /// whatever it is given, including null.
        /// </summary>
        private string _REALNAME = string.Empty;
        private string _isMobileVerify = string.Empty;
        private string _SEX = string.Empty;
        private string _MOBILE = string.Empty;
        private string _loginDate = string.Empty;
        private string _isMailVerify = string.Empty;
        private string _POSITION = string.Empty;
        private string _USERNAME = string.Empty;
        private string _FAX = string.Empty;
        private string _TAXPAYERID = string.Empty;
        private string _EMAIL = string.Empty;
        private string _PHONE = string.Empty;
        private string _IP = string.Empty;
        private string _ORGID = string.Empty;
        private string _CLIENTVERSION = string.Empty;
        private string _AREACODE = string.Empty;
        private string _areaCode = string.Empty;
        private string _PAreaCode = string.Empty;

        public string REALNAME
        {
            get { return this._REALNAME; }
            set { this._REALNAME = value; }
        }

        /// <summary>
        /// Kept as text rather than bool, so any value the sender writes is stored as-is and
        /// callers must compare the string themselves.
        /// </summary>
        public string isMobileVerify
        {
            get { return this._isMobileVerify; }
            set { this._isMobileVerify = value; }
        }

        public string SEX
        {
            get { return this._SEX; }
            set { this._SEX = value; }
        }

        public string MOBILE
        {
            get { return this._MOBILE; }
            set { this._MOBILE = value; }
        }

        /// <summary>
        /// Stored as raw text with no date parsing, so its format is whatever the source supplied.
        /// </summary>
        public string loginDate
        {
            get { return this._loginDate; }
            set { this._loginDate = value; }
        }

        public string isMailVerify
        {
            get { return this._isMailVerify; }
            set { this._isMailVerify = value; }
        }

        public string POSITION
        {
            get { return this._POSITION; }
            set { this._POSITION = value; }
        }

        public string USERNAME
        {
            get { return this._USERNAME; }
            set { this._USERNAME = value; }
        }


        public string FAX
        {
            get { return this._FAX; }
            set { this._FAX = value; }
        }

        public string TAXPAYERID
        {
            get { return this._TAXPAYERID; }
            set { this._TAXPAYERID = value; }
        }

        public string EMAIL
        {
            get { return this._EMAIL; }
            set { this._EMAIL = value; }
        }

        public string PHONE
        {
            get { return this._PHONE; }
            set { this._PHONE = value; }
        }

        public string IP
        {
            get { return this._IP; }
            set { this._IP = value; }
        }

        public string ORGID
        {
            get { return this._ORGID; }
            set { this._ORGID = value; }
        }

        public string CLIENTVERSION
        {
            get { return this._CLIENTVERSION; }
            set { this._CLIENTVERSION = value; }
        }

        /// <summary>
        /// AREACODE and areaCode are separate properties with separate fields. XML element names
        /// are case-sensitive, so an AREACODE element fills this property and an areaCode element
        /// fills the other. Neither value is copied into the other.
        /// </summary>
        public string AREACODE
        {
            get { return this._AREACODE; }
            set { this._AREACODE = value; }
        }

        public string areaCode
        {
            get { return this._areaCode; }
            set { this._areaCode = value; }
        }
        
        /// <summary>
        /// Another independent area value, also stored as given without any link to the two area
        /// codes above.
        /// </summary>
        public string PAreaCode
        {
            get { return this._PAreaCode; }
            set { this._PAreaCode = value; }
        }
    }
}
