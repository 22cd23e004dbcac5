/*
 * Sends request strings through the generated SOAP client and turns the replies into results for
 * callers. Each call method invokes the one service operation, loads the reply into the shared xml
 * field and asks GetReturnMsgForEachResponse for an error message from the reply head. Only when
 * that message is empty does it unwrap the CDATA text under /root/body/content into a document and
 * read values from it. Failures are logged and reported through the return value rather than
 * thrown. The client's URL is fixed once, when the singleton is first created.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using veltelix.Log;
using System.Windows;
using veltelix.Properties;

namespace veltelix.XmlHelper
{
    public class XmlService : IDisposable
    {
        private static volatile XmlService instance = null;
        private static object lockHelper = new object();
        private veltelix.EtimWebService.EtimWebService ews= null;
        /// <summary>
        /// xml, node and nodelist hold the parse state of the call in progress; each call method
        /// reassigns them, and GetReturnMsgForEachResponse reads xml as its caller left it.
        /// </summary>
        private XmlDocument xml = null;
        private XmlNode node = null;
        private XmlNodeList nodelist = null;

        public static XmlService Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockHelper)
                        if (instance == null)
                            instance = new XmlService();
                }
                return instance;
            }
        }

        /// <summary>
        /// The settings URL must be written before the client is created, because the client's
        /// constructor reads that setting. A configured URL is stored and saved; otherwise Reset
        /// restores the settings' default values.
        /// </summary>
        private XmlService()
        {
            if (!string.IsNullOrEmpty(Global.SettingModel.WebServiceUrl))
            {
                Settings.Default.veltelix_EtimWebService_EtimWebService = Global.SettingModel.WebServiceUrl;
                Settings.Default.Save();
            }
            else
            {
                Settings.Default.Reset();
            }
            ews = new veltelix.EtimWebService.EtimWebService();
        }

        /// <summary>
        /// Reads returnCode from the document already loaded into the xml field, so callers must
        /// load the reply there first. Code 0000 gives an empty string, any other code gives
        /// returnMsg. Any exception is logged and yields an empty string, which callers treat like
        /// success.
        /// </summary>
        private string GetReturnMsgForEachResponse(string response)
        {
            string message = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);
                this.node = xml.SelectSingleNode("/root/head/returnCode");
                message = node.InnerText == "0000" ? "" : xml.SelectSingleNode("root/head/returnMsg").InnerText;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.GetReturnMsgForEachResponse error", ex);
                LogHelper.WriteLog("IDC.GetReturnMsgForEachResponse error-response:" + response);
            }
            return message;
        }
        public bool GetResponseSeqForTaxpayerInfoSaveRequest(string request,out string seq,out string datetime)
        {
            bool returnBool = false;
            seq = "";
            string response = "";
            // Defaults to the current local time so the out value is set even when the call fails.
            datetime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            try
            {
               
                response = ews.service(request);
                LogHelper.WriteLog("IDC.GetResponseSeqForTaxpayerInfoSaveRequest temp:" + response);
                this.xml = new XmlDocument();
                xml.LoadXml(response);
                string message = GetReturnMsgForEachResponse(request);
                // A non-empty message means the request was refused; it is handed back through seq
                // and false is returned.
                if (!string.IsNullOrEmpty(message))
                {
                    seq = message;
                    Console.WriteLine(seq);
                    LogHelper.WriteLog("IDC.GetResponseSeqForTaxpayerInfoSaveRequest returnmsg:" + message);
                    return returnBool;
                }
                this.node = xml.SelectSingleNode("/root/body/content");
                // The content element's first child is the CDATA node, whose Value is the inner
                // document text with its own declaration; loading it into xml replaces the
                // envelope.
                node = node.FirstChild;
                xml.LoadXml(node.Value);
                seq = xml.SelectSingleNode("/TaxpayerInfo/TaxpayerSeq").InnerText;
                datetime = xml.SelectSingleNode("/TaxpayerInfo/UpdateDate").InnerText;
                returnBool = true;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.GetResponseSeqForTaxpayerInfoSaveRequest error", ex);
                LogHelper.WriteLog("IDC.GetResponseSeqForTaxpayerInfoSaveRequest error-request:" + request);
                LogHelper.WriteLog("IDC.GetResponseSeqForTaxpayerInfoSaveRequest error-response:" + response);
            }
            return returnBool;
        }

        /// <summary>
        /// On success dict maps FPDM~FPHM to the parsed KPRQ; FPDM 1100 and FPHM 42 give the key
        /// 1100~42. Invoices whose RETURNCODE is not 0000 are only logged and left out, and the
        /// method still returns true.
        /// </summary>
        public bool GetResponseForInvoiceListRequest(string request, out Dictionary<string, DateTime> dict, out string msg)
        {
            bool returnBool = false;
            dict = new Dictionary<string, DateTime>();
            msg = "";
            string response = "";
            try
            {
                response = ews.service(request);
                this.xml = new XmlDocument();
                xml.LoadXml(response);
                string message = GetReturnMsgForEachResponse(request);
                if (!string.IsNullOrEmpty(message))
                {
                    msg = message;
                    return returnBool;
                }
                this.node = xml.SelectSingleNode("/root/body/content");
                node = node.FirstChild;
                xml.LoadXml(node.Value);
                nodelist = xml.SelectNodes("/InvoiceList/Invoice");
                foreach (XmlNode xmlnode in nodelist)
                {
                    veltelix.Model.InvoiceListReturn invoicereturn = new Model.InvoiceListReturn();
                    invoicereturn.FPZLDM = xmlnode.SelectSingleNode("FPZLDM").InnerText;
                    invoicereturn.FPDM = xmlnode.SelectSingleNode("FPDM").InnerText;
                    invoicereturn.FPHM = xmlnode.SelectSingleNode("FPHM").InnerText;
                    invoicereturn.KPRQ = xmlnode.SelectSingleNode("KPRQ").InnerText;
                    invoicereturn.RETURNMSG = xmlnode.SelectSingleNode("RETURNMSG").InnerText;
                    invoicereturn.RETURNCODE = xmlnode.SelectSingleNode("RETURNCODE").InnerText;
                    if (invoicereturn.RETURNCODE != "0000")
                    {
                        LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest ReturnFailture-FPZLDM:" + invoicereturn.FPZLDM);
                        LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest ReturnFailture-FPDM:" + invoicereturn.FPDM);
                        LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest ReturnFailture-FPHM:" + invoicereturn.FPHM);
                        LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest ReturnFailture-Msg:" + invoicereturn.RETURNMSG);
                        LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest ReturnFailture-XML:" + request);
                    }
                    else
                    {
                        // Add throws on a repeated code and number pair, and Convert.ToDateTime
                        // throws on an unparsable date; either lands in the catch, which returns
                        // false with the entries added so far left in dict.
                        dict.Add(invoicereturn.FPDM + "~" + invoicereturn.FPHM, Convert.ToDateTime(invoicereturn.KPRQ));
                    }
                }
                returnBool = true;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.GetResponseForInvoiceListRequest error", ex);
                LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest error-request:" + request);
                LogHelper.WriteLog("IDC.GetResponseForInvoiceListRequest error-response:" + response);
            }
            return returnBool;
        }

        /// <summary>
        /// Returns an empty string whenever the call completes, whatever the reply holds, and a
        /// fixed failure message only when the call throws.
        /// </summary>
        public string GetResponseForSystemTestRequest(string request)
        {
            string msg = "";
            try
            {
                msg = ews.service(request);
                if (!string.IsNullOrEmpty(msg))
                    msg = "";
            }
            catch (Exception ex)
            {
                msg = "连接服务器失败,请稍后重试!";
                LogHelper.ErrorLog("IDC.GetResponseForSystemTestRequest error", ex);
            }
            return msg;
        }

        #region IDisposable 成员
        private bool m_disposed;
        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the explicit Dispose path releases the client; the finalizer passes false and
        /// touches no managed object, and m_disposed makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            { if (disposing) { this.ews.Dispose(); } m_disposed = true; }
        }
        ~XmlService()
        { Dispose(false); }
        #endregion
    }
}
