using DALMEVIA.Common;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 上传应用信息对象
    /// </summary>
    public class UploadAppInfoModel
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        public string ClientID { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Ver { get; set; }
        /// <summary>
        /// 应用名称
        /// </summary>
        public string ClientName { get; set; }
    }

    /// <summary>
    /// 上传应用信息对象 
    /// </summary>
    public class UploadAppInfoModelV13
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        public string ClientID { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Ver { get; set; }
        /// <summary>
        /// 应用名称
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// 税控加密锁编号
        /// </summary>
        public string TaxID { get; set; }
        /// <summary>
        /// 税控加密锁管理员客户端版本
        /// </summary>
        public string clientVersion { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public string orgID { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string userId { get; set; }
    }

    /// <summary>
    /// Payload for the relation report; it carries only the ID and the version, unlike the fuller
    /// report entries.
    /// </summary>
    public class UploadAppRelationInfoModel
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Ver { get; set; }
    }
    /// <summary>
    /// 上传应用信息请求的基类 状态上报
    /// </summary>
    public class UploadAppInfoRequestModel
    {
        /// <summary>
        /// 上传应用信息集合
        /// </summary>
        List<UploadAppInfoModel> _lstSoftInfos;
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxID { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public string orgID { get; set; }
        /// <summary>
        /// 税控加密锁管理员客户端版本
        /// </summary>
        public string clientVersion;
        /// <summary>
        /// 上传应用信息集合
        /// </summary>
        public List<UploadAppInfoModel> SoftInfos
        {
            // The list is created lazily on first read, so SoftInfos never returns null and
            // callers can add to it at once. There is no setter, so the whole list cannot be
            // replaced, and a deserializer can only fill it through this getter.
            get
            {
                if (null == _lstSoftInfos)
                    _lstSoftInfos = new List<UploadAppInfoModel>();
                return _lstSoftInfos;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public UploadAppInfoRequestModel()
        {
            // clientVersion starts as the shared empty constant rather than null, so a request
            // sent without a version still carries the member.
            clientVersion = Global.Constant.Common_Empty;
            // Leaving the list null here defers the allocation to the first read of SoftInfos.
            _lstSoftInfos = null;
        }
    }

    /// <summary>
    /// 上传应用关系信息请求的基类
    /// </summary>
    public class UploadAppRelationInfoRequestModel
    {
        /// <summary>
        /// 上传应用信息集合
        /// </summary>
        public List<UploadAppRelationInfoModel> SoftInfos;
        /// <summary>
        /// Department Infos
        /// </summary>
        public List<OrgInfo> OrgInfos;
    }

    /// <summary>
    /// Holds a single OrgId per entry, so one relation request lists several organizations as
    /// separate OrgInfo items.
    /// </summary>
    public class OrgInfo
    {
        public string OrgId;
    }

    /// <summary>
    /// 根据税控加密锁信息查询应用列表接口API接收对象基类
    /// </summary>
    public class AppUpdateInfoListModel
    {
        /// <summary>
        /// Backing list for the list property; it stays null until list is first read.
        /// </summary>
        List<AppServerInfoModel> _lstSoftInfos;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string MESSAGE { get; set; }
        /// <summary>
        /// 1为开启
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 成功
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 产品集合
        /// </summary>
        public List<AppServerInfoModel> list
        {
            // A missing list in the reply still reads back as an empty list, so callers can loop
            // over it without a null check.
            get
            {
                if (null == _lstSoftInfos)
                    _lstSoftInfos = new List<AppServerInfoModel>();
                return _lstSoftInfos;
            }
        }
    }

    /// <summary>
    /// 根据税控加密锁信息查询应用关系列表接口API接收对象基类
    /// </summary>
    public class AppRelationUpdateInfoListModel
    {
        /// <summary>
        /// The same lazy pattern as AppUpdateInfoListModel; the only difference is the product list
        /// name, productReturnList, which has to match the reply's field name.
        /// </summary>
        List<AppServerInfoModel> _lstSoftInfos;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string MESSAGE { get; set; }
        /// <summary>
        /// 1为开启
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 成功
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 产品集合
        /// </summary>
        public List<AppServerInfoModel> productReturnList
        {
            // This getter has no setter either, so the list is always created on read and never
            // comes back null.
            get
            {
                if (null == _lstSoftInfos)
                    _lstSoftInfos = new List<AppServerInfoModel>();
                return _lstSoftInfos;
            }
        }
    }
}
