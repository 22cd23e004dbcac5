/*
 * Models the result of an area query: status, message and error strings, plus a list of AreaInfo
 * entries, each holding an area's codes, name and business flag as strings.
 */
using System.Collections.Generic;

using System.Xml.Serialization;


namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AreaInfoResult
    {
		public string SUCCESS { get; set; }
		public string message { get; set; }
		public string ERROR { get; set; }
		/// <summary>
		/// Stays null unless assigned, so check it before iterating.
		/// </summary>
		public List<AreaInfo> List { get; set; }
    }

    public class AreaInfo
    {
		public string isOpenBusiness { get; set; }
		public string areaCode { get; set; }
		public string areaName { get; set; }
		public string jC { get; set; }
		public string pAreaCode { get; set; }
    }
}
