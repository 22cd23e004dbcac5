/*
 * This is the nested shape for a start-parameter response. A type string and a message string wrap
 * a StartParameter payload. That payload holds a parameter string, two string flags and a list of
 * SN entries, each pairing NSRSBH with SERINO. Every member is a get/set wrapper over a private
 * field with no default, so the nested objects and the sn list stay null until they are assigned.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppStartParameterModel
    {

        private string _type;

        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _message;

        public string message
        {
            get { return _message; }
            set { _message = value; }
        }
        private StartParameter _data;

        public StartParameter data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    public class StartParameter
    {

        private string _parameter;

        public string parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }
        private string _isNewVersion;

        public string isNewVersion
        {
            get { return _isNewVersion; }
            set { _isNewVersion = value; }
        }
        private string _isTaxDisc;

        public string isTaxDisc
        {
            get { return _isTaxDisc; }
            set { _isTaxDisc = value; }
        }
        /// <summary>
        /// A null list and an empty list are different states here, so code that iterates sn has to
        /// handle null.
        /// </summary>
        private List<SN> _sn;

        public List<SN> sn
        {
            get { return _sn; }
            set { _sn = value; }
        }
    }
    public class SN
    {

        private string _NSRSBH;
        public string NSRSBH
        {
            get { return _NSRSBH; }
            set { _NSRSBH = value; }
        }
        private string _SERINO;

        public string SERINO
        {
            get { return _SERINO; }
            set { _SERINO = value; }
        }

    }
}
