/*
 * Holds one issued invoice as a flat set of string properties plus two detail collections, both
 * typed as Fpkjmx. The class has no behaviour of its own: callers fill the properties and append
 * detail rows, and a writer reads them back. Because every scalar is a string, values pass through
 * exactly as assigned, with no conversion, range checking or defaulting here.
 */
using System.Collections.Generic;

namespace veltelix.Model
{
    /// <summary>
    /// 开具发票（开票软件库 fpkj 表的一行；XmlBuilder 写出的字段），明细分为普通明细与清单明细
    /// </summary>
    public class Fpkj
    {
        /// <summary>
        /// Unset properties stay null rather than empty, so any code that writes these fields out
        /// must handle null for every one of them.
        /// </summary>
        public string fpzldm { get; set; }
        public string fpdm { get; set; }
        public string fphm { get; set; }
        public string kpjh { get; set; }
        public string skpbh { get; set; }
        public string skm { get; set; }
        public string kprq { get; set; }
        public string hjje { get; set; }
        public string sl { get; set; }
        public string se { get; set; }
        public string jshj { get; set; }
        public string fpzt { get; set; }
        public string kpr { get; set; }
        public string zyspmc { get; set; }
        public string gf_nsrmc { get; set; }
        public string gf_nsrsbh { get; set; }
        public string gf_dzdh { get; set; }
        public string gf_yhzh { get; set; }
        public string xf_nsrmc { get; set; }
        public string xf_nsrsbh { get; set; }
        public string xf_dzdh { get; set; }
        public string xf_yhzh { get; set; }
        public string xsbm { get; set; }
        public string ydxs_bz { get; set; }
        public string jmbbh { get; set; }
        public string spsm { get; set; }
        public string jzpzhm { get; set; }
        public string bz { get; set; }
        public string fhr { get; set; }
        public string skr { get; set; }
        public string qdbz { get; set; }
        public string xsdjbh { get; set; }
        public string gfbh { get; set; }
        public string bmbh { get; set; }
        public string spbh { get; set; }
        public string jym { get; set; }
        public string xzbz { get; set; }
        public string pzlb { get; set; }
        public string pzhm { get; set; }
        public string pzywh { get; set; }
        public string pzzt { get; set; }
        public string pzrq { get; set; }
        public string yfpdm { get; set; }
        public string yfphm { get; set; }
        public string tzdbh { get; set; }
        public string ssyf { get; set; }
        public string zfr { get; set; }
        public string zfrq { get; set; }
        public string csbz { get; set; }
        public string csrq { get; set; }
        public string bsq { get; set; }
        public string bsbz { get; set; }
        public string dybz { get; set; }
        public string djbz { get; set; }
        public string wkbz { get; set; }
        public string xfbz { get; set; }
        public string dyqz { get; set; }
        public string ncpbz { get; set; }
        public string bbh { get; set; }
        public string slbz { get; set; }
        public string spsm_bm { get; set; }
        public string zfbz { get; set; }
        /// <summary>
        /// Starts as an empty list so callers can Add rows at once, but the public setter lets it
        /// be replaced, including with null.
        /// </summary>
        public List<Fpkjmx> FpkjmxItems { get; set; } = new List<Fpkjmx>();
        /// <summary>
        /// Uses the same Fpkjmx type as the normal details, so which list a row lands in is the
        /// only thing separating the two kinds.
        /// </summary>
        public List<Fpkjmx> FpkjqdItems { get; set; } = new List<Fpkjmx>();
    }
}
