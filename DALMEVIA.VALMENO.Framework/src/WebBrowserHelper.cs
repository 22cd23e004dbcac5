namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 浏览器助手：作为附加属性 HelperRegistery.HelperInstance 的值挂在控件上
    /// </summary>
    public class WebBrowserHelper
    {
    }
}
