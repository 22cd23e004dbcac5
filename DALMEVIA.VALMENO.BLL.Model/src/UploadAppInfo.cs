/*
 * Pairs one product id and version with a list of organisation entries, each of which holds a
 * single orgId field.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class UploadAppInfo
    {
        /// <summary>
        /// 推广应用ID
        /// </summary>
        public ProductInfo productInfo { get; set; }
        /// <summary>
        /// 应用归属机构ID
        /// </summary>
        public List<OrgInfoNew> orgInfos { get; set; }

    }
    public class ProductInfo
    {
        public string productId { get; set; }
        public string productVersion { get; set; }
    }
    public class OrgInfoNew
    {
        public string orgId;//归属机构
    }
}
