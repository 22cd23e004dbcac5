/*
 * Defines three operation kinds; Open is 0, so Close and Update take 1 and 2.
 */
namespace DALMEVIA.VALMENO.Plugin
{
    public enum OpType
    {
        Open = 0,
        Close,
        Update
    }

}
