/*
 * Carries the result of a certificate lookup: a success flag string, an error text and one
 * TaxdiscModel record under data. The record keeps a certificate's owner, type, lock number,
 * network address, password and status, each in a private backing field. Every property stores and
 * returns its value exactly as assigned, with no checks or conversion.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class TaxdiscModelInfoResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 证书信息
        /// </summary>
        public TaxdiscModel data { get; set; }
}
    public class TaxdiscModel
    {
        private string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 纳税人ID
        /// </summary>
        private string _taxpayerid;
        public string taxpayerId
        {
            get { return _taxpayerid; }
            set { _taxpayerid = value; }
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        private string _disctype;
        public string discType
        {
            get { return _disctype; }
            set { _disctype = value; }
        }
        /// <summary>
        /// 证书锁编码
        /// </summary>
        private string _discNo;
        public string discNo
        {
            get { return _discNo; }
            set { _discNo = value; }
        }
        /// <summary>
        /// IP
        /// </summary>
        private string _ip;
        /// <summary>
        /// Address and port are held as two separate strings; nothing here combines, parses or
        /// validates them.
        /// </summary>
        public string ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        /// <summary>
        /// 端口
        /// </summary>
        private string _port;
        /// <summary>
        /// Kept as a string, so a value is never checked to be numeric or within the valid port
        /// range.
        /// </summary>
        public string port
        {
            get { return _port; }
            set { _port = value; }
        }
        /// <summary>
        /// 证书密码
        /// </summary>
        private string _certificatepwd;
        /// <summary>
        /// The getter returns the stored text unchanged, just like the other properties.
        /// </summary>
        public string certificatePwd
        {
            get { return _certificatepwd; }
            set { _certificatepwd = value; }
        }
        /// <summary>
        /// 状态
        /// </summary>
        private string _Status;
        /// <summary>
        /// Free text: no set of allowed status values is enforced here.
        /// </summary>
        public string status
        {
            get { return _Status; }
            set { _Status = value; }
            }



    }
}
