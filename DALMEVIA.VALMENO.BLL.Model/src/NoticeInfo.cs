/*
 * Plain data holders with no behaviour of their own, used for notices, popup company lookups,
 * upgrade downloads, last-login settings and locally saved user actions. Nothing here validates,
 * converts or links values, so every rule about what a field may hold belongs to the code that
 * fills and reads it. The only structure is nesting: Root holds a list of NsrlstItem, and each of
 * those holds a list of YYXXItem. Unset strings and lists start as null and ints start at 0.
 */
using System.Collections.Generic;
using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Every member is an auto string property, so flags such as isForce, updateState and
    /// autoManual carry text codes rather than bools or enums. A member that is never set stays
    /// null, and nothing in the class parses or checks these codes.
    /// </summary>
    public class NoticeInfo
    {
        /// <summary>
        /// 编号id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string summary { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 通知类型
        /// </summary>
        public string infoType { get; set; }

        /// <summary>
        /// 通知方式
        /// </summary>
        public string infoWay { get; set; }

        /// <summary>
        /// 发布方式
        /// </summary>
        public string autoManual { get; set; }

        /// <summary>
        /// 是否强制更新通知
        /// </summary>
        public string isForce { get; set; }

        /// <summary>
        /// 发布人
        /// </summary>
        public string createPerson { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        public string createDateStr { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateDateStr { get; set; }

        /// <summary>
        /// 更新状态 
        /// </summary>
        public string updateState { get; set; }

        /// <summary>
        /// updatePerson and the time fields above are plain strings, so no date format is enforced
        /// here.
        /// </summary>
        public string updatePerson { get; set; }

        public string yxbz { get; set; }

        /// <summary>
        /// effectiveDate and effectiveDateStr are separate strings that the class does not keep in
        /// step. Code that writes one must also write the other wherever both are read.
        /// </summary>
        public string effectiveDate { get; set; }

        public string effectiveDateStr { get; set; }

        public string areaCode { get; set; }

        public string areaName { get; set; }

        //以下是公告范围
        public string ids { get; set; }
        /// <summary>
        /// gid, gname and clientType belong with ids to the scope block marked above. They are free
        /// text, and null means the value was not set.
        /// </summary>
        public string gid { get; set; }
        public string gname { get; set; }
        public string clientType { get; set; }

        //弹窗类型。1:系统级弹窗。2：一般弹窗。
        public string popupType { get; set; }

        /// <summary>
        /// popup_type sits beside popupType with no link between them, so setting one leaves the
        /// other unchanged. For example, popupType "1" can coexist with a null popup_type.
        /// </summary>
        public string popup_type { get; set; }

        /// <summary>
        /// readNotice is a string with no fixed set of values in this class.
        /// </summary>
        public string readNotice { get; set; }


    }

    /// <summary>
    /// 弹窗通知公告对应公司获取
    /// </summary>
    public class YYXXItem
    {
        public string YYID { get; set; }
        public string YYBB { get; set; }
    }
    /// <summary>
    /// Middle level of the Root tree. Each entry carries its own YYXX list of YYXXItem.
    /// </summary>
    public class NsrlstItem
    {
        public string NSRSBH { get; set; }
        public string SFMR { get; set; }
        public string FRegionID { get; set; }
        /// <summary>
        /// There is no initializer, so YYXX is null until assigned. Callers that loop over it must
        /// check for null first.
        /// </summary>
        public List<YYXXItem> YYXX { get; set; }
    }

    /// <summary>
    /// Top of the nesting: Root.nsrlst leads to each NsrlstItem, and each item's YYXX leads to its
    /// YYXXItem entries.
    /// </summary>
    public class Root
    {
        /// <summary>
        /// nsrlst is also null on a new Root, not an empty list.
        /// </summary>
        public List<NsrlstItem> nsrlst { get; set; }
    }

    #region Ver2.0 升级
    /// <summary>
    /// 升级方案下载结果模型
    /// </summary>
    public class DownLoadModel
    {
        /// <summary>
        /// 主客户端ID，e票通。
        /// </summary>
        public string clientID { get; set; }

        /// <summary>
        /// 分客户端的ID，e票通。ETC。旺财税。
        /// </summary>
        public string clientName { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string subSoftVersion { get; set; }

        /// <summary>
        /// 升级方式。0:强制升级。1：非强制升级。
        /// </summary>
        public int upgradeMode { get; set; }

        /// <summary>
        /// 文件下载路径
        /// </summary>
        public string urlString { get; set; }

        /// <summary>
        /// 升级文件的名称，确保IIS或Apache能读取到该类型的文件或文件后缀可以匹配IIS或Apache能读取的文件后缀。
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// 文件的MD5值
        /// </summary>
        public string md5String { get; set; }

        /// <summary>
        /// 文件的描述
        /// </summary>
        public string subClietntDes { get; set; }

    }

    /// <summary>
    /// 最近一次登录信息
    /// </summary>
    public class LastLoginInfo
    {
        /// <summary>
        /// Each property below passes straight through to its private backing field. There is no
        /// validation or trimming, so any value, including null, is stored as given.
        /// </summary>
        private string _ftaxpayerid;
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string FTaxpayerID
        {
            get { return _ftaxpayerid; }
            set { _ftaxpayerid = value; }
        }

        private string _taxName;
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string TaxName
        {
            get { return _taxName; }
            set { _taxName = value; }
        }

        private string _fusercode;
        /// <summary>
        /// 用户名
        /// </summary>
        public string FUserCode
        {
            get { return _fusercode; }
            set { _fusercode = value; }
        }

        /// <summary>
        /// FIsAutoLogin and FIsRememberPwd are strings rather than bools, so readers must agree on
        /// the text used for true and false.
        /// </summary>
        private string _fisautologin;
        /// <summary>
        /// 是否自动登录
        /// </summary>
        public string FIsAutoLogin
        {
            get { return _fisautologin; }
            set { _fisautologin = value; }
        }

        private string _fisrememberpwd;
        /// <summary>
        /// 是否记住密码
        /// </summary>
        public string FIsRememberPwd
        {
            get { return _fisrememberpwd; }
            set { _fisrememberpwd = value; }
        }

        private string _fpassword;
        /// <summary>
        /// 密码
        /// </summary>
        public string FPassword
        {
            get { return _fpassword; }
            set { _fpassword = value; }
        }

        /// <summary>
        /// The setter accepts any int, not just 1 or 0. A fresh instance reads 0, which means not
        /// the last login.
        /// </summary>
        private int _fislastlogin;
        /// <summary>
        /// 是否是上次登录(1是，0否)
        /// </summary>
        public int FIsLastLogin
        {
            get { return _fislastlogin; }
            set { _fislastlogin = value; }
        }

        /// <summary>
        /// A new instance holds 0, which is not one of the documented codes, until UserType is
        /// assigned.
        /// </summary>
        private int _usertype;
        /// <summary>
        /// 用户类型(1个人版2单机版3企业版local本地账户4其它)
        /// </summary>
        public int UserType
        {
            get { return _usertype; }
            set { _usertype = value; }
        }

        private string _orgId;
        /// <summary>
        /// 组织ID
        /// </summary>
        public string OrgId
        {
            get { return _orgId; }
            set { _orgId = value; }
        }

        /// <summary>
        /// The documented codes are numeric, but the type is string, so comparisons must use the
        /// text "1" or "2".
        /// </summary>
        private string _FLastLoginType;
        /// <summary>
        /// 记录最后一次登录的类型(1直接登录，2授权登录)
        /// </summary>
        public string FLastLoginType
        {
            get { return _FLastLoginType; }
            set { _FLastLoginType = value; }
        }
    }

    /// <summary>
    /// 保存到本地的用户好友操作信息
    /// </summary>
    public class LocalUserActionModel
    {
        /// <summary>
        /// 好友ID(邮箱)
        /// </summary>
        public string OrgID { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string ClientID { get; set; }

        /// <summary>
        /// 操作Num(截至2014-09-09只存下面两个类型的操作Num)
        /// ANLI									000010
        /// ZCZGGSXX								000187
        /// WXYQSZ									000275
        /// ZXYQSZ									000283
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 操作类型(频率排名，-1升(高)，0不变，1降(低))
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// 操作名称
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// 频率排名
        /// </summary>
        public int Ranking { get; set; }

        /// <summary>
        /// 图标URL
        /// </summary>
        public string IconURL { get; set; }

        /// <summary>
        /// The empty constructor leaves every member at its default. Strings are null, and Num,
        /// Flag and Ranking are 0, so a fresh Flag reads as unchanged.
        /// </summary>
        public LocalUserActionModel()
        {

        }
    }

    #endregion
}
