/*
 * Carries a client's id, name and version as three strings, each null until set.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ClientItemModel
    {
        public string CLIENT_ID { get; set; }

        public string CLIENT_NAME { get; set; }

        public string CLIENT_VERSION { get; set; }
    }
}
