/*
 * Lookless control with no members of its own; its static constructor makes WPF apply the theme
 * style keyed by NetFaultPanel.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Common.Controls
{
    public class NetFaultPanel : Control
    {
        static NetFaultPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NetFaultPanel), new FrameworkPropertyMetadata(typeof(NetFaultPanel)));

        }

       

    }
}
