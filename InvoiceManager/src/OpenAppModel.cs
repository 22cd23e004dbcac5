/*
 * Plain holder of public string fields with no behavior. Each field starts as null.
 */
namespace DALMEVIA.VALMENO.MainApp
{
    public class OpenAppModel
    {
        public string code;
        public string msg;
        public string data;
        public string appId;
        public string appVer;
    }
}
