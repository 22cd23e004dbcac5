/*
 * Request body for uploading an organization's software list: operatingSystem and orgId plus a
 * clientSofts list of UploadOrgAppInfo entries carrying id, name, display name and version.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class UploadOrgAppInfoRequest
    {
        private List<UploadOrgAppInfo> _lstSoftInfos;

        /// <summary>
        /// 系统用到的软件信息
        /// </summary>
        public List<UploadOrgAppInfo> clientSofts
        {
            // The list is created on first read, so clientSofts never returns null. It has no
            // setter, so entries are added through the returned list and the list itself cannot be
            // replaced.
            get
            {
                if (_lstSoftInfos == null)
                    _lstSoftInfos = new List<UploadOrgAppInfo>();
                return _lstSoftInfos;
            }
        }

        public string operatingSystem { get; set; }

        public string orgId { get; set; }

    }

    public class UploadOrgAppInfo
    {
        /// <summary>
        /// 软件标识（这里如果是和服务器约定好的不同平台对应同一软件名）
        /// </summary>
        public string clientId { get; set; }
        /// <summary>
        /// 软件名称
        /// </summary>
        public string clientName { get; set; }
        /// <summary>
        /// 软件显示名称
        /// </summary>
        public string clientShowName { get; set; }
        /// <summary>
        /// 软件版本号
        /// </summary>
        public string clientVersion { get; set; }
    }
}
