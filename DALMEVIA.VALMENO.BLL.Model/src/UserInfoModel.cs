/*
 * Plain data holders: UserInfoModel carries one user's tax ID, name, area and organization, while
 * UserInfoResult pairs SUCCESS and ERROR strings with a list of uInfo records.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
 
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class UserInfoModel
    {
        public string TaxID { get; set; }
        public string UserName { get; set; }
        public string AreaName { get; set; }
        public string AreaCode { get; set; }
        public string OrgID { get; set; }
    }

    public class UserInfoResult
    {
        public string SUCCESS { get; set; }
        public string ERROR { get; set; }  
        public List<uInfo> list { get; set; }
    }
}
