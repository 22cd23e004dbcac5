/*
 * A plain holder of string fields, each stored in its own private field, with no validation or
 * logic. Every property is virtual, so a subclass can override any accessor. TaxpayerId and nsrsbh
 * are two names for one stored value, and cert, certPWD, clientHello and clientAuthCode are kept
 * as plain strings.
 */
namespace CertificateDetectionService
{
    public class ReceiveData
    {
        private string _returnCode;
        public virtual string returnCode
        {
            get { return _returnCode; }
            set { _returnCode = value; }
        }

        private string _returnMessage;
        public virtual string returnMessage
        {
            get { return _returnMessage; }
            set { _returnMessage = value; }
        }

        private string _version;
        public virtual string version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _serviceId;
        public virtual string serviceId
        {
            get { return _serviceId; }
            set { _serviceId = value; }
        }

        private string _diskId;
        public virtual string diskId
        {
            get { return _diskId; }
            set { _diskId = value; }
        }

        private string _diskType;
        public virtual string diskType
        {
            get { return _diskType; }
            set { _diskType = value; }
        }

        private string _nsrsbh;
        /// <summary>
        /// Shares _nsrsbh with nsrsbh below, so setting either one changes what both return.
        /// </summary>
        public virtual string TaxpayerId
        {
            get { return _nsrsbh; }
            set { _nsrsbh = value; }
        }

        /// <summary>
        /// 纳税人识别号：消息中的名称，与 TaxpayerId 同一字段
        /// </summary>
        public virtual string nsrsbh
        {
            get { return _nsrsbh; }
            set { _nsrsbh = value; }
        }

        /// <summary>
        /// The password is held in memory as an ordinary string, like every other field.
        /// </summary>
        private string _certPWD;
        public virtual string certPWD
        {
            get { return _certPWD; }
            set { _certPWD = value; }
        }

        private string _clientHello;
        public virtual string clientHello
        {
            get { return _clientHello; }
            set { _clientHello = value; }
        }

        private string _clientAuthCode;
        public virtual string clientAuthCode
        {
            get { return _clientAuthCode; }
            set { _clientAuthCode = value; }
        }

        private string _cert;
        public virtual string cert
        {
            get { return _cert; }
            set { _cert = value; }
        }
        /// <summary>
        /// taxInfo is one string; any structure inside it must be parsed by the caller.
        /// </summary>
        private string _taxInfo;
        public virtual string taxInfo
        {
            get { return _taxInfo; }
            set { _taxInfo = value; }
        }

    }
}
