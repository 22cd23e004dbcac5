using System.Collections.Generic;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    /// <summary>
    /// Plain data holder with no logic. Every member is a string, including flags and codes, so no
    /// parsing, range check or default value applies here; a member the source never sets stays
    /// null. Property names are used as they stand by member-name serializers, so renaming one
    /// changes the key it reads or writes and that value silently becomes null.
    /// </summary>
    public class NsrQysqVosItem
    {
         /// <summary>
        ///  纳税人企业授权IDyhnsrsfid
        /// </summary>
        public string yhnsrsfid { set; get; }
        /// <summary>
        ///  银行ID
        /// </summary>
        public string yhid { set; get; }
        /// <summary>
        ///  纳税人IDnsrztid
        /// </summary>
        public string nsrztid { set; get; }
        /// <summary>
        ///  纳税人主体远程IDzzNsrztid
        /// </summary>
        public string zzNsrztid { set; get; }
        /// <summary>
        ///  银行身份代码yhsfdm
        /// </summary>
        public string yhsfdm { set; get; }
        /// <summary>
        ///  银行身份名称yhsfmc
        /// </summary>
        public string yhsfmc { set; get; }
        /// <summary>
        ///  管理权限标志glqxbz
        /// </summary>
        public string glqxbz { set; get; }
        /// <summary>
        ///  企业标识ID
        /// </summary>
        public string qybdid { set; get; }
        /// <summary>
        ///  银行企业名称yhqymc
        /// </summary>
        public string yhqymc { set; get; }
        /// <summary>
        ///  主系统纳税人名称zzNsrmc
        /// </summary>
        public string zzNsrmc { set; get; }
        /// <summary>
        ///  税收管理码ssdabh
        /// </summary>
        public string ssdabh { set; get; }
        /// <summary>
        ///  社会信用代码shxydm
        /// </summary>
        public string shxydm { set; get; }
        /// <summary>
        ///  国税地税统一登记序号gszdjxh
        /// </summary>
        public string gszdjxh { set; get; }
        /// <summary>
        ///  地税产生的地税纳税人识别号dszdjxh
        /// </summary>
        public string dszdjxh { set; get; }
        /// <summary>
        ///  国税纳税人识别号gsnsrsbh
        /// </summary>
        public string gsnsrsbh { set; get; }
        /// <summary>
        ///  地税纳税人识别号dsnsrsbh
        /// </summary>
        public string dsnsrsbh { set; get; }
        /// <summary>
        ///  国税纳税人名称nsrmc
        /// </summary>
        public string nsrmc { set; get; }
        /// <summary>
        ///  地税纳税人名称dsNsrmc
        /// </summary>
        public string dsNsrmc { set; get; }
        /// <summary>
        ///  管地税业务选项gdsywsx
        /// </summary>
        public string gdsywsx { set; get; }
        /// <summary>
        ///  总机机构标志zjjgbz
        /// </summary>
        public string zjjgbz { set; get; }
        /// <summary>
        ///  扣款企业标志sxqybz
        /// </summary>
        public string sxqybz { set; get; }
        /// <summary>
        ///  汇缴银行标志hyyhbz
        /// </summary>
        public string hyyhbz { set; get; }
        /// <summary>
        ///  有效标志tybz
        /// </summary>
        public string tybz { set; get; }
        /// <summary>
        ///  国税总机构代码gsZgSwjgDm
        /// </summary>
        public string gsZgSwjgDm { set; get; }
        /// <summary>
        ///  地税总机构代码dsZgSwjgDm
        /// </summary>
        public string dsZgSwjgDm { set; get; }
        /// <summary>
        ///  国税主管税务分局代码gsZgSwkfjDm
        /// </summary>
        public string gsZgSwkfjDm { set; get; }
        /// <summary>
        ///  地税主管税务分局代码dsZgSwkfjDm
        /// </summary>
        public string dsZgSwkfjDm { set; get; }
        /// <summary>
        ///  个独合伙类型代码gdghlxdm
        /// </summary>
        public string gdghlxdm { set; get; }
        /// <summary>
        ///  国税税收管理码gsSsdabh
        /// </summary>
        public string gsSsdabh { set; get; }
        /// <summary>
        ///  地税税收管理码dsSsdabh
        /// </summary>
        public string dsSsdabh { set; get; }
        /// <summary>
        ///  国税登记注册类型代码gsDjzclxDm
        /// </summary>
        public string gsDjzclxDm { set; get; }
        /// <summary>
        ///  地税登记注册类型代码dsDjzclxDm
        /// </summary>
        public string dsDjzclxDm { set; get; }
        /// <summary>
        ///  国税控制状态登记类型代码gsKzztdjlxDm
        /// </summary>
        public string gsKzztdjlxDm { set; get; }
        /// <summary>
        ///  地税控制状态登记类型代码dsKzztdjlxDm
        /// </summary>
        public string dsKzztdjlxDm { set; get; }
        /// <summary>
        ///  国税跨境征收征收方式代码gsKjzdzzDm
        /// </summary>
        public string gsKjzdzzDm { set; get; }
        /// <summary>
        ///  地税跨境征收征收方式代码dsKjzdzzDm
        /// </summary>
        public string dsKjzdzzDm { set; get; }
    }

    /// <summary>
    /// Lengths and types in the member comments, such as CHAR(18) or TINT(9), are not enforced:
    /// each member is a plain string of any length. Numeric and date values like djxh, lrrq and
    /// xgrq are kept as text, so leading zeros survive and nothing is parsed or overflow-checked
    /// here; callers that need numbers or dates must convert and handle bad input themselves.
    /// </summary>
    public class ZrrsItem
    {
        /// <summary>
        ///  登记序号，TINT（9）djxh
        /// </summary>
        public string djxh { set; get; }
        /// <summary>
        ///  身份证件类型代码，CHAR（2）sfzjlxDm
        /// </summary>
        public string sfzjlxDm { set; get; }
        /// <summary>
        ///  身份证件号码，CHAR（18）sfzjhm
        /// </summary>
        public string sfzjhm { set; get; }
        /// <summary>
        ///  姓名，VARCHAR（100）xm
        /// </summary>
        public string xm { set; get; }
        /// <summary>
        ///  纳税人识别号，CHAR（15）nsrsbh
        /// </summary>
        public string nsrsbh { set; get; }
        /// <summary>
        ///  征楼设备器号，VARCHAR（40）zlsfqq
        /// </summary>
        public string zlsfqq { set; get; }
        /// <summary>
        ///  个人来源代码，CHAR（2）lyDm
        /// </summary>
        public string lyDm { set; get; }
        /// <summary>
        ///  有效标志，CHAR（1)yxbz
        /// </summary>
        public string yxbz { set; get; }
        /// <summary>
        ///  备用字段
        /// </summary>
        public string bdbz { set; get; }
        /// <summary>
        ///  发行标志，CHAR（1）
        /// </summary>
        public string fxbz { set; get; }
        /// <summary>
        ///  自然人类型代码，
        /// </summary>
        public string zrrlxDm { set; get; }
        /// <summary>
        ///  系统标志，CHAR（1）
        /// </summary>
        public string xybz { set; get; }
        /// <summary>
        ///  录入日期，CHAR（8）
        /// </summary>
        public string lrrq { set; get; }
        /// <summary>
        ///  录入人代码，CHAR（14）
        /// </summary>
        public string lrrDm { set; get; }
        /// <summary>
        ///  修改日期，CHAR（8）
        /// </summary>
        public string xgrq { set; get; }
        /// <summary>
        ///  修改人代码，CHAR（14）
        /// </summary>
        public string xgrDm { set; get; }
        /// <summary>
        ///  省级归属地区，CHAR（2）
        /// </summary>
        public string sjgsdq { set; get; }
        /// <summary>
        ///  操作员姓名，CHAR（100）
        /// </summary>
        public string cjxm { set; get; }
        /// <summary>
        ///  来源渠道代码，CHAR（3）
        /// </summary>
        public string lyqdDm { set; get; }
        /// <summary>
        ///  注销时间，CHAR（8）
        /// </summary>
        public string swsxDM { set; get; }
        /// <summary>
        ///  税务所代码，CHAR（11）
        /// </summary>
        public string slswjgDm { set; get; }
        /// <summary>
        ///  税源有效状态，CHAR（1）
        /// </summary>
        public string sjyxzt { set; get; }
        /// <summary>
        ///  税源同步日期，CHAR（8）
        /// </summary>
        public string sjtbSj { set; get; }
 
    }

    /// <summary>
    /// Both lists stay null unless assigned, so callers must check before iterating; an empty list
    /// and a missing list are different states. Members such as xm also exist in ZrrsItem but are
    /// set independently, and nothing keeps them in step.
    /// </summary>
    public class AuthManModel
    {
        /// <summary>
        /// Has no documented meaning here; any string is accepted and nothing in this class reads
        /// it.
        /// </summary>
        public string flag { get; set; }
        /// <summary>
        /// 纳税人
        /// </summary>
        public string nsr { set; get; }
        /// <summary>
        /// 自然人
        /// </summary>
        public string zrr { set; get; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string xm { set; get; }
        /// <summary>
        /// 银行卡号
        /// </summary>
        public string yhm { set; get; }
        /// <summary>
        /// 证件号码
        /// </summary>
        public string zjhm { set; get; }
        /// <summary>
        /// 证件类型
        /// </summary>
        public string zjlx { set; get;}  
        /// <summary>
        /// 纳税人企业授权VO的集合
        /// </summary>
        public List<NsrQysqVosItem> nsrQysqVos { get; set; }
        /// <summary>
        /// 数据来源，纳税人查询时展现
        /// </summary>
        public string sjly { set; get; }
        /// <summary>
        /// 自然人信息集合
        /// </summary>
        public List<ZrrsItem> zrrs { get; set; }
    }
}
