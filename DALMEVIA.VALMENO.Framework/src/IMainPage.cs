/*
 * Contract for the main page: refresh the app list and news, and show per-app progress.
 */
namespace DALMEVIA.VALMENO.Framework
{
    public interface IMainPage
    {
        void UpdateMyAppList();

        void RefreshNewsInfo();

        void AppReportProgress(string appid, long maxvalue, long curvalue);
    }
}
