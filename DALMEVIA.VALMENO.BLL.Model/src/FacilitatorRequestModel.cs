/*
 * Response wrapper pairing a list of FacilitatorModel records with message, error and success
 * text.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class FacilitatorRequestModel
    {
       /// <summary>
       /// A public field, not a property, so it stays null until assigned.
       /// </summary>
       public List<FacilitatorModel> list;
        public string MESSAGE { set; get; }
        public string ERROR { set; get; }
        public string SUCCESS { set; get; }
    }
}
