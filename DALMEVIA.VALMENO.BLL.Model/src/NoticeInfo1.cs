/*
 * Holds one notice record entirely as strings: dates, display-window settings, summaries, area and
 * user fields, and creator and updater fields. Whoever reads a date or a flag from it must parse
 * that value first.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class NoticeInfo1
    {
        public string gid			{ get; set; }
        /// <summary>
        /// endDate, publishDate, effectiveDate and startDate are plain strings with no format
        /// enforced here, so comparing them needs parsing first.
        /// </summary>
        public string endDate		{ get; set; }
        public string updateDateStr { get; set; }
        /// <summary>
        /// isMqtt, isForce, updateState and autoManual are text rather than bool values, so any
        /// test on them compares strings.
        /// </summary>
        public string isMqtt		{ get; set; }
        public string publishDate	{ get; set; }
        public string windowTitle	{ get; set; }
        public string windowUrl		{ get; set; }
        public string windowWay		{ get; set; }
        public string summaryHtml	{ get; set; }
        public string clientType	{ get; set; }
        public string infoType		{ get; set; }
        public string areaName		{ get; set; }
        public string infoWay		{ get; set; }
        public string id			{ get; set; }
        public string isForce		{ get; set; }
        public string summary		{ get; set; }
        public string updateState   { get; set; }
        public string aname			{ get; set; }
        public string createDateStr { get; set; }
        public string createPerson  { get; set; }
        public string gname			{ get; set; }
        public string userId		{ get; set; }
        public string areaCode		{ get; set; }
        public string autoManual	{ get; set; }
        public string popup_type	{ get; set; }
        public string ids			{ get; set; }
        public string aid			{ get; set; }
        public string updatePerson  { get; set; }
        public string effectiveDate { get; set; }
        public string startDate     { get; set; }

    }
}
