/*
 * Carries three string values, NSRSBH, YYID and YYBB, each null until set.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class DKLUpdateAppInfo
    {
		public string NSRSBH { get; set; }
		public string YYID { get; set; }
		public string YYBB { get; set; }
    }
}
