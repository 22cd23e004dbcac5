/*
 * Declares an empty model type with no members or behaviour.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
   public class TaxInformation
    {
    }
}
