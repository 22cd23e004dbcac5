/*
 * Shows MessgeBoxX dialogs. Each shorter Show overload fills in a default and forwards to a longer
 * one, and all of them end in the private ShowBox. The defaults are the title "提示", an OK button,
 * a width and height of 0 (which keep the dialog's own size), no owner, not topmost, and centred
 * text. ShowNoCenter skips this chain and calls ShowBox directly with left alignment.
 */
using System.Windows;

namespace DALMEVIA.VALMENO.Common.Controls
{
    public enum MessageBoxType
    {
        Info,
        Success
    }

    /// <summary>
    /// Shows the MessgeBoxX dialog; true when the user confirmed (OK / Yes).
    /// </summary>
    public static class MessageBoxHelper
    {
        public static bool Show(string msg)
        {
            return Show(msg, "提示");
        }

        public static bool Show(string msg, string title)
        {
            return Show(msg, title, MessageBoxButton.OK);
        }

        public static bool Show(string msg, string title, MessageBoxButton button)
        {
            return Show(msg, title, button, 0, 0);
        }

        public static bool Show(string msg, string title, MessageBoxButton button, double width, double height)
        {
            return Show(msg, title, button, width, height, null);
        }

        public static bool Show(string msg, string title, MessageBoxButton button, double width, double height, Window owner)
        {
            return Show(msg, title, false, button, width, height, owner);
        }

        /// <summary>
        /// Takes the same values as the overload below, but with topmost second; it only puts them
        /// back in order.
        /// </summary>
        public static bool Show(string msg, bool topmost, string title, MessageBoxButton button, double width, double height, Window owner)
        {
            return Show(msg, title, topmost, button, width, height, owner);
        }

        public static bool Show(string msg, MessageBoxType type, MessageBoxButton button, double width, double height)
        {
            // Success picks the title "成功", and every other type gets "提示".
            return Show(msg, type == MessageBoxType.Success ? "成功" : "提示", button, width, height);
        }

        public static bool Show(string msg, string title, bool topmost, MessageBoxButton button, double width, double height, Window owner = null)
        {
            return ShowBox(msg, title, topmost, button, width, height, owner, TextAlignment.Center);
        }

        /// <summary>
        /// As Show, with the message left-aligned (for multi-line explanations).
        /// </summary>
        public static bool ShowNoCenter(string msg, string title, bool topmost, MessageBoxButton button, double width, double height)
        {
            return ShowBox(msg, title, topmost, button, width, height, null, TextAlignment.Left);
        }

        private static bool ShowBox(string msg, string title, bool topmost, MessageBoxButton button, double width, double height, Window owner, TextAlignment align)
        {
            MessgeBoxX box = new MessgeBoxX(msg, title, button);
            box.lblmsg.TextAlignment = align;
            box.Topmost = topmost;
            // A width or height of 0 or less leaves the size the dialog sets for itself.
            if (width > 0) box.Width = width;
            if (height > 0) box.Height = height;
            // The owner is used only when it is already loaded. Otherwise no owner is set and the
            // dialog opens at its own start position.
            if (owner != null && owner.IsLoaded)
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // ShowDialog blocks until the dialog closes and returns a bool?, so a result of null
            // or false gives false.
            return box.ShowDialog() == true;
        }
    }
}
