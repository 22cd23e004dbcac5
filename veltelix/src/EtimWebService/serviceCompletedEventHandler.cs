using System.CodeDom.Compiler;

namespace veltelix.EtimWebService
{
    [GeneratedCode("System.Web.Services", "4.7.2046.0")]
    public delegate void serviceCompletedEventHandler(object sender, serviceCompletedEventArgs e);
}
