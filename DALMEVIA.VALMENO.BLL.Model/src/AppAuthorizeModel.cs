/*
 * Holds an app's authorization and payment display settings in public string fields, with no logic
 * or defaults.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppAuthorizeModel
    {
        public string OrgID;

        public string AppID;

        /// <summary>
        /// This is stored as a string, so any yes/no meaning depends on its text value rather than
        /// on a bool type.
        /// </summary>
        public string IsCanTry;

        public string IsShowPayButton;

        public string PayButtonText;

        public string PayUrl;

        public string IsShowPayHistoryButton;

        public string PayHistoryButtonText;

        public string PayHistoryUrl;
        public string AppAuthorizeText;

        public string IsAdventRemind;

        public string IsStartSoftware;

        public string ProductReminder;

        public string AuthorExpiredTime;
    }
}
