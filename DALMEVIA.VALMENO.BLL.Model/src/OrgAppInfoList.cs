/*
 * This is the shape of an organization's installed-software list: a STATUS string plus a list of
 * OrgAppInfo. Each OrgAppInfo describes one client with taxpayer, version and date details, along
 * with a nested OrgProductInfo for size, install path, icon and other product settings. STATUS is
 * a public field, while list is a property over a backing field that starts null.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class OrgAppInfoList
    {
        public string STATUS;
        private List<OrgAppInfo> _list;

        /// <summary>
        /// 下载软件信息返回集合
        /// </summary>
        public List<OrgAppInfo> list
        {
            get { return _list; }
            set { _list = value; }
        }
    }

    public class OrgAppInfo
    {
        public string orgId;
        public string taxpayerID;
        public string taxpayerName;
        public string clientId;
        public string clientName;
        public string clientShowName;
        public string clientVersion;
        public string operatingSystem;
        public string createDate;
        public string updateDate;
        public OrgProductInfo product;
    }

    public class OrgProductInfo
    {
        public string productSize;
        public string productInstallPath;
        public string productIcon;
        public string isEnable;
        public string parameter;
        public string closeProcess;
    }
}
