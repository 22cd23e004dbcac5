// MyAppButtonImage (DALMEVIA.VALMENO.Plugin.MainPage.cs) imports these two namespaces; it calls
// nothing in them, so they are declared here and stay empty.
namespace DALMEVIA.VALMENO.Framework.Common { }
namespace DALMEVIA.VALMENO.Framework.Controls { }
