/*
 * Plain data records: a tax group with area code, names and parent group ID; a tax disc entry
 * whose display name and width are computed from TaxName; and a result holding SUCCESS and ERROR
 * strings plus a list of NSRSBH and SERINO pairs.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{ 
    public class TaxInfo
    {
        public string groupId
        {
            get;
            set;
        }
        public string areaCode
        {
            get;
            set;
        }
        public string groupName
        {
            get;
            set;
        }
        public string groupShort
        {
            get;
            set;
        }
        //父ID
        public string groupParent
        {
            get;
            set;
        }

    }
    public class TaxDiscInfo
    {
        public string TaxID { get; set; }
        public string TaxName { get; set; }
        /// <summary>
        /// Names shorter than 13 characters come back unchanged, and longer ones are cut to 13
        /// characters plus "...", so a 20-character name shows as 16 characters. A null TaxName
        /// throws NullReferenceException.
        /// </summary>
        public string showTaxName
        {
            get
            {
                if (TaxName.Length < 13)
                {
                    return TaxName;
                }
                else
                {
                    return TaxName.Substring(0, 13) + "...";
                }
            }
        }
        /// <summary>
        /// Returns 200.0 for every name length, but it still reads TaxName.Length, so a null name
        /// throws here too.
        /// </summary>
        public double width
        {
            get
            {
                if (TaxName.Length < 13)
                {
                    return 200.0;
                }
                else
                {
                    return 200.0;
                }
            }
        }
        public string Orgid { get; set; }
    }
    public class TaxPayerNoInfoModel
    {
        public string SUCCESS { get; set; }
        public string ERROR { get; set; }
        public List<NsrsbhAndSerino> accreditInfo { get; set; }
    }

    public class NsrsbhAndSerino
    {
        public string NSRSBH { get; set; }
        public string SERINO { get; set; }
    }
}
