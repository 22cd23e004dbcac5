/*
 * Declares two classes with no members, so their instances hold no data.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class IndustryRspModel
    {

    }
    public class IndustryModel
    {

    }
}
