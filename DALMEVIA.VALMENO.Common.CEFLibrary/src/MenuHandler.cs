/*
 * Declares the embedded browser's context-menu handler type against CefSharp's IContextMenuHandler
 * interface.
 */
using CefSharp;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class MenuHandler : IContextMenuHandler
    {
    }
}
