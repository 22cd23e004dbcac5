/*
 * One invoice entry from an upload receipt, all strings, pairing the invoice's identifying fields
 * with RETURNCODE and RETURNMSG.
 */
namespace veltelix.Model
{
    /// <summary>
    /// 发票上传回执中的一张发票（InvoiceList/Invoice）
    /// </summary>
    public class InvoiceListReturn
    {
        public string FPZLDM { get; set; }
        public string FPDM { get; set; }
        public string FPHM { get; set; }
        public string KPRQ { get; set; }
        public string RETURNMSG { get; set; }
        public string RETURNCODE { get; set; }
    }
}
