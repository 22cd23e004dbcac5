/*
 * Holds one invoice detail row as plain string properties, with no logic; an Fpkj keeps these rows
 * in its two detail lists.
 */
namespace veltelix.Model
{
    /// <summary>
    /// 发票明细（开票软件库 fpkjmx 表的一行；XmlBuilder 写出的字段）
    /// </summary>
    public class Fpkjmx
    {
        /// <summary>
        /// These first three fields repeat same-named Fpkj fields, but nothing here ties a row to
        /// its parent or checks that they match.
        /// </summary>
        public string fpzldm { get; set; }
        public string fpdm { get; set; }
        public string fphm { get; set; }
        public string fpmxxh { get; set; }
        public string fphxz { get; set; }
        public string je { get; set; }
        public string sl { get; set; }
        public string se { get; set; }
        public string spmc { get; set; }
        public string spsm { get; set; }
        public string ggxh { get; set; }
        public string jldw { get; set; }
        public string spsl { get; set; }
        public string spdj { get; set; }
        public string hsbz { get; set; }
        public string spbm { get; set; }
        public string xsdjbh { get; set; }
        public string djmxxh { get; set; }
        public string hsdj { get; set; }
        public string hsje { get; set; }
        public string scbm { get; set; }
        public string mslx { get; set; }
        public string yhzcbz { get; set; }
        public string yhzc { get; set; }
        public string qdbz { get; set; }
    }
}
