/*
 * Holds a window size as doubles, an HTML switch and a URL.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class LargeNotifyModel
    {
        public double Width;
        public double Height;
        public bool isHTML;
        public string url;
    }
}
