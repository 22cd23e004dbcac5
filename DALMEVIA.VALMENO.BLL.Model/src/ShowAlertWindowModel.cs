/*
 * Carries a single integer that chooses the alert type.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ShowAlertWindowModel
    {
        public int alertType;//0是短提示，1是长提示
    }
}
