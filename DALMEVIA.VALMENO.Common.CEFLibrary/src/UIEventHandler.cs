/*
 * Methods exposed to pages as uiApp, which forward a string to SystemHelper.SendCustomMessage
 * under a small or a large notification message type; both pass 0 as the last argument.
 */
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class UIEventHandler : JSEventHandler
    {
        public void ShowNotifyWindow(string address)
        {
            SystemHelper.SendCustomMessage(MessageType.MSG_DESKTOP_SHOW_NOTIFIAL_WINDOW, address, 0);
        }

        public void ShowLargeNotifyWindow(string largeNotifyModelJson)
        {
            SystemHelper.SendCustomMessage(MessageType.MSG_DESKTOP_SHOW_LARGE_NOTIAL_WINDOW, largeNotifyModelJson, 0);
        }
    }
}
