/*
 * Contract the rest of the client uses to drive the app-center view. It refreshes its four lists,
 * installs apps directly or from the store, and adds or removes list entries. It also pushes
 * install state and progress back for each appid.
 */
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Framework
{
    public interface IAppCenter
    {
        void RefreshMyAppList();

        void RefreshAppStoreList();

        void RefreshAppRankingList();

        void RefreshRecentUseList();

        bool SetupApp(string appid, bool isFromOpenApp);

        void SwitchPage(int idx);

        bool SetupAppFromStore(string appid);

        void ScrollAppStoreListItemIntoView(string appid);

        void RemoveAppFromMyAppList(string appid);

        void RemoveAppFromAppStoreList(string appid);

        void UnRegReadStartParamEvent();

        void AddAppToMyAppList(AppInfoModel model);

        void UpdateMyAppState(string appid, AppState state);

        void UpdateAppStoreState(string appid, AppState state);

        bool CanRefreshMyAppList();

        bool CanRefreshAppStoreList();

        /// <summary>
        /// Progress is given as curvalue out of maxvalue, with msg as accompanying text; the
        /// uninstall and update variants take the same shape.
        /// </summary>
        void AppSetupReportProgress(string appid, string msg, long maxvalue, long curvalue);

        void AppUnSetupReportProgress(string appid, string msg, long maxvalue, long curvalue);

        void AppUpdateReportProgress(string appid, string msg, long maxvalue, long curvalue);
    }
}
