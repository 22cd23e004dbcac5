/*
 * Builds the request strings for the web service as plain text. Every public method produces a
 * complete envelope by passing a business code, an inner content fragment and a digest label to
 * RequestXml, which wraps them in a fixed head/body frame. Fragments are joined by hand, not
 * through an XML writer, so element names and order come straight from the literals here. Each
 * data value goes through XmlEscape before it is placed between tags. Invoice batches are built by
 * GetFpkjXml, which nests a detail list and a listing list per invoice, the latter produced by
 * GetFpkjdqXml. The class holds no per-request state beyond its lazily created single instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using veltelix.Model;

namespace veltelix.XmlHelper
{
    /// <summary>
    /// Single shared instance; the private constructor keeps callers on Instance.
    /// </summary>
    public class XmlBuilder
    {
        /// <summary>
        /// volatile so that a thread skipping the lock on the first check still sees a fully
        /// constructed object.
        /// </summary>
        private static volatile XmlBuilder instance = null;
        private static object lockHelper = new object();
        private XmlBuilder() { }

        public static XmlBuilder Instance
        {
            get
            {
                if (instance == null)
                {
                    // Double-checked locking: the outer test avoids the lock once the instance
                    // exists, and the inner test stops two threads that both passed the outer test
                    // from creating two builders.
                    lock (lockHelper)
                        if (instance == null)
                            instance = new XmlBuilder();
                }
                return instance;
            }
        }

        /// <summary>
        /// Wraps content in the envelope every request uses. business and desc are appended without
        /// escaping, so they must be plain text free of markup; every caller here passes fixed
        /// literals. content goes inside a CDATA section prefixed by its own XML declaration, so it
        /// may hold raw markup but must not contain the sequence ]]&gt;, which would end the
        /// section early.
        /// </summary>
        private string RequestXml(string business, string content,string desc)
        {
            // Format N gives 32 hex digits with no hyphens, and each envelope gets a new session
            // id.
            string sessionId = System.Guid.NewGuid().ToString("N");
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version = \"1.0\" encoding = \"UTF-8\"?>");
            sb.Append("<root>");
            sb.Append("<head>");
            sb.Append("<sessionId>");
            sb.Append(sessionId);
            sb.Append("</sessionId>");
            sb.Append("<business>");
            sb.Append(business);
            sb.Append("</business>");
            sb.Append("<requestTime>");
            // Local time taken when the string is built, not when it is sent; HH gives hours 00 to
            // 23, so a request built at 2 pm carries 14 in the hour field.
            sb.Append(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.Append("</requestTime>");
            sb.Append("<version>");
            sb.Append("1.0");
            sb.Append("</version>");
            sb.Append("</head>");
            sb.Append("<body>");
            sb.Append("<dataDesc>");
            sb.Append("<zipCode>");
            // zipCode, encryptCode and codeType are written with the same fixed values in every
            // request; this builder applies no transformation to content before inserting it.
            sb.Append("0");
            sb.Append("</zipCode>");
            sb.Append("<encryptCode>");
            sb.Append("0");
            sb.Append("</encryptCode>");
            sb.Append("<codeType>");
            sb.Append("UTF-8");
            sb.Append("</codeType>");
            // The digest slot carries the desc label, which every caller here sets equal to its
            // business code.
            sb.Append("<digesData>");
            sb.Append(desc);
            sb.Append("</digesData>");
            sb.Append("</dataDesc>");
            // signCode is fixed, and signData and signKey are written as empty elements, so no
            // signature is produced here.
            sb.Append("<signDesc>");
            sb.Append("<signCode>");
            sb.Append("0");
            sb.Append("</signCode>");
            sb.Append("<signData>");
            sb.Append("</signData>");
            sb.Append("<signKey>");
            sb.Append("</signKey>");
            sb.Append("</signDesc>");
            sb.Append("<content>");
            // The CDATA keeps the inner document's markup from being parsed as part of the
            // envelope; a reader takes the section's text and loads it as a document of its own.
            sb.Append("<![CDATA[<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + content + "]]>");
            sb.Append("</content>");
            sb.Append("</body>");
            sb.Append("</root>");
            return sb.ToString();
        }

        /// <summary>
        /// SystemTest carries no content, so its CDATA holds only the XML declaration.
        /// </summary>
        public string SystemTestRequest()
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append(RequestXml("SystemTest", "", "SystemTest"));
            return sbXml.ToString();
        }

        /// <summary>
        /// Content is an empty SystemInfoRequest element; GetSysTimeRequest and
        /// GetSysParameterRequest follow the same pattern with their own business codes and content
        /// elements.
        /// </summary>
        public string GetSysPublickeyRequest()
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append(RequestXml("GetSysPublickey",
                "<SystemInfoRequest></SystemInfoRequest>",
                "GetSysPublickey"));
            return sbXml.ToString();
        }

        public string GetSysTimeRequest()
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append(this.RequestXml("GetSysTime",
                "<SysTimeInfoRequest></SysTimeInfoRequest>",
                "GetSysTime"));
            return sbXml.ToString();
        }

        /// <summary>
        /// The UpdateDate element inside the content is sent empty.
        /// </summary>
        public string GetSysParameterRequest()
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append(this.RequestXml("GetSysParameter",
                "<SysSettingsInfoRequest><UpdateDate></UpdateDate></SysSettingsInfoRequest>",
                "GetSysParameter"));
            return sbXml.ToString();
        }

        /// <summary>
        /// Builds the TaxpayerSave request from one taxpayer record, writing its fields in the
        /// fixed order below. A null field value becomes an empty element through either XmlEscape
        /// overload; a null info throws NullReferenceException.
        /// </summary>
        public string TaxpayerInfoSaveRequest(veltelix.Model.Taxpayerinfo info)
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<TaxpayerInfoRequest>");
            sbXml.Append("<TaxpayerSeq>");
            // Escaping keeps characters such as & or < in a value from breaking the fragment.
            sbXml.Append(XmlEscape(info.TaxpayerSeq));
            sbXml.Append("</TaxpayerSeq>");
            sbXml.Append("<TaxpayerCode>");
            sbXml.Append(XmlEscape(info.TaxpayerCode));
            sbXml.Append("</TaxpayerCode>");
            sbXml.Append("<TaxDeviceNo>");
            sbXml.Append(XmlEscape(info.TaxDeviceNo));
            sbXml.Append("</TaxDeviceNo>");
            sbXml.Append("<TaxpayerName>");
            sbXml.Append(XmlEscape(info.TaxpayerName));
            sbXml.Append("</TaxpayerName>");
            sbXml.Append("<TaxpayerName2>");
            // The alias property is written into the TaxpayerName2 element; element names here
            // need not match the model property names.
            sbXml.Append(XmlEscape(info.TaxpayerAlias));
            sbXml.Append("</TaxpayerName2>");
            sbXml.Append("<UpdateDate>");
            sbXml.Append(XmlEscape(info.UpdateDate));
            sbXml.Append("</UpdateDate>");
            sbXml.Append("</TaxpayerInfoRequest>");
            // Unlike the no-argument builders, this one assembles its fragment first and then
            // wraps it, so the whole TaxpayerInfoRequest ends up inside the CDATA.
            return RequestXml("TaxpayerSave",sbXml.ToString(),"TaxpayerSave");
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, double quote and apostrophe with
        /// entities, e.g. A&amp;B&lt;1 becomes A&amp;amp;B&amp;lt;1. Because &gt; is escaped, an
        /// escaped value can never form ]]&gt; inside the CDATA.
        /// </summary>
        private string XmlEscape(string strVal)
        {
            return System.Security.SecurityElement.Escape(strVal);
        }

        /// <summary>
        /// Used for non-string fields. Convert.ToString turns null into an empty string and formats
        /// numbers and dates with the current culture, so the text sent for a decimal or DateTime
        /// depends on the machine's regional settings.
        /// </summary>
        private string XmlEscape(object value)
        {
            return XmlEscape(Convert.ToString(value));
        }

        /// <summary>
        /// InvoiceInfoUpload here and InvoiceInfoCancel in the next method send the same invoice
        /// list body and differ only in the business code and digest label.
        /// </summary>
        public string InvoiceListRequest(veltelix.Model.Fpkj[] infos)
        {
            string fpkjXml = GetFpkjXml(infos);
            return RequestXml("InvoiceInfoUpload", fpkjXml, "InvoiceInfoUpload");
        }

        public string ZfInvoiceListRequest(Fpkj[] infos)
        {
            string fpkjXml = GetFpkjXml(infos);
            return RequestXml("InvoiceInfoCancel", fpkjXml, "InvoiceInfoCancel");
        }

        /// <summary>
        /// Serializes a batch. An empty array gives &lt;InvoiceList&gt;&lt;/InvoiceList&gt;; a null
        /// array, or a null item list on any invoice, throws NullReferenceException from the
        /// foreach. Each Invoice holds the header fields, then InvoiceItemList from FpkjmxItems,
        /// then InvoiceQDList from FpkjqdItems, in that order.
        /// </summary>
        private string GetFpkjXml(Fpkj[] infos)
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<InvoiceList>");
            // One Invoice element per array entry, in array order.
            foreach (veltelix.Model.Fpkj info in infos)
            {
                sbXml.Append(@"<Invoice>");
                sbXml.Append(@"<FPZL_DM>");
                // Header values are written in exactly this sequence; adding or moving a field
                // means editing this list, since no schema drives the order.
                sbXml.Append(XmlEscape(info.fpzldm));
                sbXml.Append(@"</FPZL_DM>");
                sbXml.Append(@"<FPDM>");
                sbXml.Append(XmlEscape(info.fpdm));
                sbXml.Append(@"</FPDM>");
                sbXml.Append(@"<FPHM>");
                sbXml.Append(XmlEscape(info.fphm));
                sbXml.Append(@"</FPHM>");
                sbXml.Append(@"<KPJH>");
                sbXml.Append(XmlEscape(info.kpjh));
                sbXml.Append(@"</KPJH>");
                sbXml.Append(@"<SKPBH>");
                sbXml.Append(XmlEscape(info.skpbh));
                sbXml.Append(@"</SKPBH>");
                sbXml.Append(@"<SKM>");
                sbXml.Append(XmlEscape(info.skm));
                sbXml.Append(@"</SKM>");
                sbXml.Append(@"<KPRQ>");
                sbXml.Append(XmlEscape(info.kprq));
                sbXml.Append(@"</KPRQ>");
                sbXml.Append(@"<HJJE>");
                sbXml.Append(XmlEscape(info.hjje));
                sbXml.Append(@"</HJJE>");
                sbXml.Append(@"<SL>");
                sbXml.Append(XmlEscape(info.sl));
                sbXml.Append(@"</SL>");
                sbXml.Append(@"<SE>");
                sbXml.Append(XmlEscape(info.se));
                sbXml.Append(@"</SE>");
                sbXml.Append(@"<JSHJ>");
                sbXml.Append(XmlEscape(info.jshj));
                sbXml.Append(@"</JSHJ>");
                sbXml.Append(@"<FPZT>");
                sbXml.Append(XmlEscape(info.fpzt));
                sbXml.Append(@"</FPZT>");
                sbXml.Append(@"<KPR>");
                sbXml.Append(XmlEscape(info.kpr));
                sbXml.Append(@"</KPR>");
                sbXml.Append(@"<ZYSPMC>");
                sbXml.Append(XmlEscape(info.zyspmc));
                sbXml.Append(@"</ZYSPMC>");
                sbXml.Append(@"<GF_NSRMC>");
                sbXml.Append(XmlEscape(info.gf_nsrmc));
                sbXml.Append(@"</GF_NSRMC>");
                sbXml.Append(@"<GF_NSRSBH>");
                sbXml.Append(XmlEscape(info.gf_nsrsbh));
                sbXml.Append(@"</GF_NSRSBH>");
                sbXml.Append(@"<GF_DZDH>");
                sbXml.Append(XmlEscape(info.gf_dzdh));
                sbXml.Append(@"</GF_DZDH>");
                sbXml.Append(@"<GF_YHZH>");
                sbXml.Append(XmlEscape(info.gf_yhzh));
                sbXml.Append(@"</GF_YHZH>");
                sbXml.Append(@"<XF_NSRMC>");
                sbXml.Append(XmlEscape(info.xf_nsrmc));
                sbXml.Append(@"</XF_NSRMC>");
                sbXml.Append(@"<XF_NSRSBH>");
                sbXml.Append(XmlEscape(info.xf_nsrsbh));
                sbXml.Append(@"</XF_NSRSBH>");
                sbXml.Append(@"<XF_DZDH>");
                sbXml.Append(XmlEscape(info.xf_dzdh));
                sbXml.Append(@"</XF_DZDH>");
                sbXml.Append(@"<XF_YHZH>");
                sbXml.Append(XmlEscape(info.xf_yhzh));
                sbXml.Append(@"</XF_YHZH>");
                sbXml.Append(@"<XSBM>");
                sbXml.Append(XmlEscape(info.xsbm));
                sbXml.Append(@"</XSBM>");
                sbXml.Append(@"<YDXS_BZ>");
                sbXml.Append(XmlEscape(info.ydxs_bz));
                sbXml.Append(@"</YDXS_BZ>");
                sbXml.Append(@"<JMBBH>");
                sbXml.Append(XmlEscape(info.jmbbh));
                sbXml.Append(@"</JMBBH>");
                sbXml.Append(@"<SPSM>");
                sbXml.Append(XmlEscape(info.spsm));
                sbXml.Append(@"</SPSM>");
                sbXml.Append(@"<JZPZHM>");
                sbXml.Append(XmlEscape(info.jzpzhm));
                sbXml.Append(@"</JZPZHM>");
                sbXml.Append(@"<BZ>");
                sbXml.Append(XmlEscape(info.bz));
                sbXml.Append(@"</BZ>");
                sbXml.Append(@"<FHR>");
                sbXml.Append(XmlEscape(info.fhr));
                sbXml.Append(@"</FHR>");
                sbXml.Append(@"<SKR>");
                sbXml.Append(XmlEscape(info.skr));
                sbXml.Append(@"</SKR>");
                sbXml.Append(@"<QDBZ>");
                sbXml.Append(XmlEscape(info.qdbz));
                sbXml.Append(@"</QDBZ>");
                sbXml.Append(@"<XSDJBH>");
                sbXml.Append(XmlEscape(info.xsdjbh));
                sbXml.Append(@"</XSDJBH>");
                sbXml.Append(@"<GFBH>");
                sbXml.Append(XmlEscape(info.gfbh));
                sbXml.Append(@"</GFBH>");
                sbXml.Append(@"<BMBH>");
                sbXml.Append(XmlEscape(info.bmbh));
                sbXml.Append(@"</BMBH>");
                sbXml.Append(@"<SPBH>");
                sbXml.Append(XmlEscape(info.spbh));
                sbXml.Append(@"</SPBH>");
                sbXml.Append(@"<JYM>");
                sbXml.Append(XmlEscape(info.jym));
                sbXml.Append(@"</JYM>");
                sbXml.Append(@"<XZBZ>");
                sbXml.Append(XmlEscape(info.xzbz));
                sbXml.Append(@"</XZBZ>");
                sbXml.Append(@"<PZLB>");
                sbXml.Append(XmlEscape(info.pzlb));
                sbXml.Append(@"</PZLB>");
                sbXml.Append(@"<PZHM>");
                sbXml.Append(XmlEscape(info.pzhm));
                sbXml.Append(@"</PZHM>");
                sbXml.Append(@"<PZYWH>");
                sbXml.Append(XmlEscape(info.pzywh));
                sbXml.Append(@"</PZYWH>");
                sbXml.Append(@"<PZZT>");
                sbXml.Append(XmlEscape(info.pzzt));
                sbXml.Append(@"</PZZT>");
                sbXml.Append(@"<PZRQ>");
                sbXml.Append(XmlEscape(info.pzrq));
                sbXml.Append(@"</PZRQ>");
                sbXml.Append(@"<YFPDM>");
                sbXml.Append(XmlEscape(info.yfpdm));
                sbXml.Append(@"</YFPDM>");
                sbXml.Append(@"<YFPHM>");
                sbXml.Append(XmlEscape(info.yfphm));
                sbXml.Append(@"</YFPHM>");
                sbXml.Append(@"<TZDBH>");
                sbXml.Append(XmlEscape(info.tzdbh));
                sbXml.Append(@"</TZDBH>");
                sbXml.Append(@"<SSYF>");
                sbXml.Append(XmlEscape(info.ssyf));
                sbXml.Append(@"</SSYF>");
                sbXml.Append(@"<ZFR>");
                sbXml.Append(XmlEscape(info.zfr));
                sbXml.Append(@"</ZFR>");
                sbXml.Append(@"<ZFRQ>");
                sbXml.Append(XmlEscape(info.zfrq));
                sbXml.Append(@"</ZFRQ>");
                sbXml.Append(@"<CSBZ>");
                sbXml.Append(XmlEscape(info.csbz));
                sbXml.Append(@"</CSBZ>");
                sbXml.Append(@"<CSRQ>");
                sbXml.Append(XmlEscape(info.csrq));
                sbXml.Append(@"</CSRQ>");
                sbXml.Append(@"<BSQ>");
                sbXml.Append(XmlEscape(info.bsq));
                sbXml.Append(@"</BSQ>");
                sbXml.Append(@"<BSBZ>");
                sbXml.Append(XmlEscape(info.bsbz));
                sbXml.Append(@"</BSBZ>");
                sbXml.Append(@"<DYBZ>");
                sbXml.Append(XmlEscape(info.dybz));
                sbXml.Append(@"</DYBZ>");
                sbXml.Append(@"<DJBZ>");
                sbXml.Append(XmlEscape(info.djbz));
                sbXml.Append(@"</DJBZ>");
                sbXml.Append(@"<WKBZ>");
                sbXml.Append(XmlEscape(info.wkbz));
                sbXml.Append(@"</WKBZ>");
                sbXml.Append(@"<XFBZ>");
                sbXml.Append(XmlEscape(info.xfbz));
                sbXml.Append(@"</XFBZ>");
                sbXml.Append(@"<DYQZ>");
                sbXml.Append(XmlEscape(info.dyqz));
                sbXml.Append(@"</DYQZ>");
                sbXml.Append(@"<NCPBZ>");
                sbXml.Append(XmlEscape(info.ncpbz));
                sbXml.Append(@"</NCPBZ>");
                sbXml.Append(@"<BBH>");
                sbXml.Append(XmlEscape(info.bbh));
                sbXml.Append(@"</BBH>");
                sbXml.Append(@"<SLBZ>");
                sbXml.Append(XmlEscape(info.slbz));
                sbXml.Append(@"</SLBZ>");
                sbXml.Append(@"<SPSM_BM>");
                sbXml.Append(XmlEscape(info.spsm_bm));
                sbXml.Append(@"</SPSM_BM>");
                sbXml.Append(@"<SKSBLX>");
                // SKSBLX is not read from the invoice: every invoice in the batch gets the value
                // of Global.CurrentType at build time.
                sbXml.Append(XmlEscape(Global.CurrentType));
                sbXml.Append(@"</SKSBLX>");
                sbXml.Append(@"<ZFBZ>");
                sbXml.Append(XmlEscape(info.zfbz));
                sbXml.Append(@"</ZFBZ>");
                // Detail lines of this invoice; an empty FpkjmxItems list still writes an empty
                // InvoiceItemList element.
                sbXml.Append(@"<InvoiceItemList>");
                // Each detail line repeats the invoice's FPZL_DM, FPDM and FPHM values alongside
                // its own FPMXXH and amount fields.
                foreach (veltelix.Model.Fpkjmx item in info.FpkjmxItems)
                {
                    sbXml.Append(@"<InvoiceItem>");
                    sbXml.Append(@"<FPZL_DM>");
                    sbXml.Append(XmlEscape(item.fpzldm));
                    sbXml.Append(@"</FPZL_DM>");
                    sbXml.Append(@"<FPDM>");
                    sbXml.Append(XmlEscape(item.fpdm));
                    sbXml.Append(@"</FPDM>");
                    sbXml.Append(@"<FPHM>");
                    sbXml.Append(XmlEscape(item.fphm));
                    sbXml.Append(@"</FPHM>");
                    sbXml.Append(@"<FPMXXH>");
                    sbXml.Append(XmlEscape(item.fpmxxh));
                    sbXml.Append(@"</FPMXXH>");
                    sbXml.Append(@"<FPHXZ>");
                    sbXml.Append(XmlEscape(item.fphxz));
                    sbXml.Append(@"</FPHXZ>");
                    sbXml.Append(@"<JE>");
                    sbXml.Append(XmlEscape(item.je));
                    sbXml.Append(@"</JE>");
                    sbXml.Append(@"<SL>");
                    sbXml.Append(XmlEscape(item.sl));
                    sbXml.Append(@"</SL>");
                    sbXml.Append(@"<SE>");
                    sbXml.Append(XmlEscape(item.se));
                    sbXml.Append(@"</SE>");
                    sbXml.Append(@"<SPMC>");
                    sbXml.Append(XmlEscape(item.spmc));
                    sbXml.Append(@"</SPMC>");
                    sbXml.Append(@"<SPSM>");
                    sbXml.Append(XmlEscape(item.spsm));
                    sbXml.Append(@"</SPSM>");
                    sbXml.Append(@"<GGXH>");
                    sbXml.Append(XmlEscape(item.ggxh));
                    sbXml.Append(@"</GGXH>");
                    sbXml.Append(@"<JLDW>");
                    sbXml.Append(XmlEscape(item.jldw));
                    sbXml.Append(@"</JLDW>");
                    sbXml.Append(@"<SPSL>");
                    sbXml.Append(XmlEscape(item.spsl));
                    sbXml.Append(@"</SPSL>");
                    sbXml.Append(@"<SPDJ>");
                    sbXml.Append(XmlEscape(item.spdj));
                    sbXml.Append(@"</SPDJ>");
                    sbXml.Append(@"<HSBZ>");
                    sbXml.Append(XmlEscape(item.hsbz));
                    sbXml.Append(@"</HSBZ>");
                    sbXml.Append(@"<SPBM>");
                    sbXml.Append(XmlEscape(item.spbm));
                    sbXml.Append(@"</SPBM>");
                    sbXml.Append(@"<XSDJBH>");
                    sbXml.Append(XmlEscape(item.xsdjbh));
                    sbXml.Append(@"</XSDJBH>");
                    sbXml.Append(@"<DJMXXH>");
                    sbXml.Append(XmlEscape(item.djmxxh));
                    sbXml.Append(@"</DJMXXH>");
                    sbXml.Append(@"<HSDJ>");
                    sbXml.Append(XmlEscape(item.hsdj));
                    sbXml.Append(@"</HSDJ>");
                    sbXml.Append(@"<HSJE>");
                    sbXml.Append(XmlEscape(item.hsje));
                    sbXml.Append(@"</HSJE>");
                    sbXml.Append(@"<SCBM>");
                    sbXml.Append(XmlEscape(item.scbm));
                    sbXml.Append(@"</SCBM>");
                    sbXml.Append(@"<MSLX>");
                    sbXml.Append(XmlEscape(item.mslx));
                    sbXml.Append(@"</MSLX>");
                    sbXml.Append(@"<YHZCBZ>");
                    sbXml.Append(XmlEscape(item.yhzcbz));
                    sbXml.Append(@"</YHZCBZ>");
                    sbXml.Append(@"<YHZC>");
                    sbXml.Append(XmlEscape(item.yhzc));
                    sbXml.Append(@"</YHZC>");
                    // QDBZ is written for detail lines only; GetFpkjdqXml leaves it out of listing
                    // lines.
                    sbXml.Append(@"<QDBZ>");
                    sbXml.Append(XmlEscape(item.qdbz));
                    sbXml.Append(@"</QDBZ>");
                    sbXml.Append(@"</InvoiceItem>");
                }
                sbXml.Append("</InvoiceItemList>");

                // The listing lines are appended after the detail list and before the invoice is
                // closed, so both lists are children of the same Invoice element.
                string fpkjdqXml = GetFpkjdqXml(info.FpkjqdItems);
                sbXml.Append(fpkjdqXml);

                sbXml.Append(@"</Invoice>");
            }
            sbXml.Append("</InvoiceList>");
            return sbXml.ToString();
        }

        /// <summary>
        /// Writes listing lines with the same element layout as detail lines, except that HSDJ and
        /// HSJE are always empty and QDBZ is absent. items must not be null; an empty list gives an
        /// empty InvoiceQDList element.
        /// </summary>
        private string GetFpkjdqXml(List<veltelix.Model.Fpkjmx> items)
        {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<InvoiceQDList>");
            foreach (var item in items)
            {
                sbXml.Append(@"<InvoiceItem>");
                sbXml.Append(@"<FPZL_DM>");
                sbXml.Append(XmlEscape(item.fpzldm));
                sbXml.Append(@"</FPZL_DM>");
                sbXml.Append(@"<FPDM>");
                sbXml.Append(XmlEscape(item.fpdm));
                sbXml.Append(@"</FPDM>");
                sbXml.Append(@"<FPHM>");
                sbXml.Append(XmlEscape(item.fphm));
                sbXml.Append(@"</FPHM>");
                sbXml.Append(@"<FPMXXH>");
                sbXml.Append(XmlEscape(item.fpmxxh));
                sbXml.Append(@"</FPMXXH>");
                sbXml.Append(@"<FPHXZ>");
                sbXml.Append(XmlEscape(item.fphxz));
                sbXml.Append(@"</FPHXZ>");
                sbXml.Append(@"<JE>");
                sbXml.Append(XmlEscape(item.je));
                sbXml.Append(@"</JE>");
                sbXml.Append(@"<SL>");
                sbXml.Append(XmlEscape(item.sl));
                sbXml.Append(@"</SL>");
                sbXml.Append(@"<SE>");
                sbXml.Append(XmlEscape(item.se));
                sbXml.Append(@"</SE>");
                sbXml.Append(@"<SPMC>");
                sbXml.Append(XmlEscape(item.spmc));
                sbXml.Append(@"</SPMC>");
                sbXml.Append(@"<SPSM>");
                sbXml.Append(XmlEscape(item.spsm));
                sbXml.Append(@"</SPSM>");
                sbXml.Append(@"<GGXH>");
                sbXml.Append(XmlEscape(item.ggxh));
                sbXml.Append(@"</GGXH>");
                sbXml.Append(@"<JLDW>");
                sbXml.Append(XmlEscape(item.jldw));
                sbXml.Append(@"</JLDW>");
                sbXml.Append(@"<SPSL>");
                sbXml.Append(XmlEscape(item.spsl));
                sbXml.Append(@"</SPSL>");
                sbXml.Append(@"<SPDJ>");
                sbXml.Append(XmlEscape(item.spdj));
                sbXml.Append(@"</SPDJ>");
                sbXml.Append(@"<HSBZ>");
                sbXml.Append(XmlEscape(item.hsbz));
                sbXml.Append(@"</HSBZ>");
                sbXml.Append(@"<SPBM>");
                sbXml.Append(XmlEscape(item.spbm));
                sbXml.Append(@"</SPBM>");
                sbXml.Append(@"<XSDJBH>");
                sbXml.Append(XmlEscape(item.xsdjbh));
                sbXml.Append(@"</XSDJBH>");
                sbXml.Append(@"<DJMXXH>");
                sbXml.Append(XmlEscape(item.djmxxh));
                sbXml.Append(@"</DJMXXH>");
                // HSDJ and HSJE are emitted as empty elements whatever the item holds, so the
                // element layout still matches the detail lines.
                sbXml.Append(@"<HSDJ>");
                sbXml.Append(@"");
                sbXml.Append(@"</HSDJ>");
                sbXml.Append(@"<HSJE>");
                sbXml.Append(@"");
                sbXml.Append(@"</HSJE>");
                sbXml.Append(@"<SCBM>");
                sbXml.Append(XmlEscape(item.scbm));
                sbXml.Append(@"</SCBM>");
                sbXml.Append(@"<MSLX>");
                sbXml.Append(XmlEscape(item.mslx));
                sbXml.Append(@"</MSLX>");
                sbXml.Append(@"<YHZCBZ>");
                sbXml.Append(XmlEscape(item.yhzcbz));
                sbXml.Append(@"</YHZCBZ>");
                sbXml.Append(@"<YHZC>");
                sbXml.Append(XmlEscape(item.yhzc));
                sbXml.Append(@"</YHZC>");
                sbXml.Append(@"</InvoiceItem>");
            }
            sbXml.Append("</InvoiceQDList>");
            // Returned as a fragment for GetFpkjXml to splice into the enclosing Invoice.
            return sbXml.ToString();
        }


    }
}
