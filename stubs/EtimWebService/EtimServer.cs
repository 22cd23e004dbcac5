// Stand-in for the e-invoice web service (EtimWebService, SOAP operation `string service(string data)`),
// which can't be had here. It is no copy of the real service: over HttpListener it reads the SOAP request,
// takes the request envelope root/head/business and the inner document of body/content, and answers
// from what it was sent: TaxpayerSave gives the taxpayer a sequence number (kept per taxpayer code),
// InvoiceInfoUpload / InvoiceInfoCancel give each invoice a return code ("0000" when it has FPDM, FPHM
// and KPRQ, else "9999"), SystemTest answers "0000"; anything else gets head returnCode "9999".
// Run: mono EtimWebService.exe <port>   (URL: http://127.0.0.1:<port>/etim/webservice/EtimWebService)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace EtimWebService
{
    public class EtimServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> taxpayerSeqs = new Dictionary<string, string>();
        /// <summary>Invoices received, key FPDM~FPHM, value the business that sent them.</summary>
        public readonly Dictionary<string, string> Invoices = new Dictionary<string, string>();
        public string Url { get; private set; }

        public EtimServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/etim/webservice/EtimWebService";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public static EtimServer StartOnFreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return new EtimServer(port);
        }

        public static void Main(string[] args)
        {
            using (EtimServer server = new EtimServer(args.Length > 0 ? int.Parse(args[0]) : 8093))
            {
                Console.WriteLine("EtimWebService stand-in at " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    XmlDocument soap = new XmlDocument();
                    soap.LoadXml(body);
                    XmlNode data = soap.SelectSingleNode("//*[local-name()='service']/*[local-name()='data']");
                    string reply = Service(data == null ? "" : data.InnerText);
                    Write(ctx, 200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        "<ns2:serviceResponse xmlns:ns2=\"http://webservice.etim.com/\"><return>" + SecurityElement.Escape(reply) + "</return></ns2:serviceResponse></soap:Body></soap:Envelope>");
                }
                catch (Exception ex)
                {
                    Write(ctx, 500, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
                        "<faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>");
                }
            }
        }

        private static void Write(HttpListenerContext ctx, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>Answers one request envelope with a reply envelope.</summary>
        public string Service(string request)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(request);
            string business = Text(envelope, "/root/head/business");
            string inner = Text(envelope, "/root/body/content");
            if (inner.IndexOf("?>") >= 0)
                inner = inner.Substring(inner.IndexOf("?>") + 2);
            XmlDocument content = new XmlDocument();
            if (inner.Trim() != "")
                content.LoadXml(inner);
            switch (business)
            {
                case "SystemTest":
                    return Reply("0000", "", "");
                case "TaxpayerSave":
                    return Reply("0000", "", TaxpayerSave(content));
                case "InvoiceInfoUpload":
                case "InvoiceInfoCancel":
                    return Reply("0000", "", InvoiceList(content, business));
                default:
                    return Reply("9999", "不支持的业务:" + business, "");
            }
        }

        private string TaxpayerSave(XmlDocument content)
        {
            string code = Text(content, "/TaxpayerInfoRequest/TaxpayerCode");
            if (string.IsNullOrEmpty(code))
                throw new InvalidDataException("TaxpayerCode is empty");
            string seq;
            lock (taxpayerSeqs)
            {
                if (!taxpayerSeqs.TryGetValue(code, out seq))
                {
                    seq = (taxpayerSeqs.Count + 1).ToString("D8");
                    taxpayerSeqs[code] = seq;
                }
            }
            return "<TaxpayerInfo><TaxpayerSeq>" + seq + "</TaxpayerSeq><UpdateDate>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</UpdateDate></TaxpayerInfo>";
        }

        private string InvoiceList(XmlDocument content, string business)
        {
            StringBuilder sb = new StringBuilder("<InvoiceList>");
            foreach (XmlNode invoice in content.SelectNodes("/InvoiceList/Invoice"))
            {
                string fpzldm = Text(invoice, "FPZL_DM"), fpdm = Text(invoice, "FPDM"), fphm = Text(invoice, "FPHM"), kprq = Text(invoice, "KPRQ");
                bool ok = fpdm != "" && fphm != "" && kprq != "";
                if (ok)
                    lock (Invoices) Invoices[fpdm + "~" + fphm] = business;
                sb.Append("<Invoice><FPZLDM>" + SecurityElement.Escape(fpzldm) + "</FPZLDM><FPDM>" + SecurityElement.Escape(fpdm) + "</FPDM><FPHM>" + SecurityElement.Escape(fphm) +
                    "</FPHM><KPRQ>" + SecurityElement.Escape(kprq) + "</KPRQ><RETURNMSG>" + (ok ? "成功" : "发票代码、号码或开票日期为空") + "</RETURNMSG><RETURNCODE>" + (ok ? "0000" : "9999") + "</RETURNCODE></Invoice>");
            }
            return sb.Append("</InvoiceList>").ToString();
        }

        private static string Reply(string code, string msg, string content)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><root><head><returnCode>" + code + "</returnCode><returnMsg>" + SecurityElement.Escape(msg) +
                "</returnMsg></head><body><content><![CDATA[<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + content + "]]></content></body></root>";
        }

        private static string Text(XmlNode node, string path)
        {
            XmlNode n = node.SelectSingleNode(path);
            return n == null ? "" : n.InnerText;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
