/*
 * Base class for the JavaScript-bound handlers, holding a message text that starts as an empty
 * string.
 */
using System;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class JSEventHandler
    {
        //观察者消息
        public String MessageText = String.Empty;
    }
}
