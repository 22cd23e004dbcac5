/*
 * Empty user control for the right-hand panel area; everything it shows comes from its XAML.
 */
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 装载到主面板右边区域的UI (IPlugin.PluginRightForm)
    /// </summary>
    public partial class PluginRightUI : UserControl
    {
        public PluginRightUI()
        {
            InitializeComponent();
        }
    }
}
