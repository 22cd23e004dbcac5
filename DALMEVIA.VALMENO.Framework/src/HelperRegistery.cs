using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 注册助手
    /// </summary>
    public class HelperRegistery
    {
        //　注册
        // Using a DependencyProperty as the backing store for HelperInstance.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HelperInstanceProperty =
            DependencyProperty.RegisterAttached(
                "HelperInstance",
                typeof(WebBrowserHelper),
                typeof(HelperRegistery),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Attached property, so any DependencyObject can carry one WebBrowserHelper. The default
        /// is null, so the getter returns null until the setter has been called on that same
        /// object.
        /// </summary>
        public static WebBrowserHelper GetHelperInstance(DependencyObject d)
        {
            return (WebBrowserHelper)d.GetValue(HelperInstanceProperty);
        }

        public static void SetHelperInstance(DependencyObject d, WebBrowserHelper value)
        {
            d.SetValue(HelperInstanceProperty, value);
        }
    }
}
