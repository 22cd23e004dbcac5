/*
 * Result wrapper that pairs success and error strings with a list of company info models.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ReturnCompanyInfoModel
    {
        public string SUCCESS { get; set; }
        public string ERROR { get; set; }
        public List<CompanyInfoModel> list { get; set; }
    }
}
