/*
 * Hosts the custom column panel, with a view model built from its bubble grid and the
 * TaxConsultingView that opened it.
 */
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// CustomColumnView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomColumnView : UserControl
    {
        public CustomColumnView(TaxConsultingView vmTaxConsulting)
        {
            InitializeComponent();
            this.DataContext = new CustomColumnViewModel(this.grid_bubbleBall, vmTaxConsulting);
        }
    }
}
