/*
 * Wraps one ClientItemModel under CLIENT_ITEM, which is null until set.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ClientInfo
    {
        public ClientItemModel CLIENT_ITEM { get; set; }
    }
}
