/*
 * Declares the embedded browser's request handler type against CefSharp's IRequestHandler
 * interface.
 */
using CefSharp;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class RequestHandler : IRequestHandler
    {
    }
}
