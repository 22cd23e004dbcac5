/*
 * Waiting dialog whose tip text is set once from the constructor argument.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppWaitingForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppWaitingForm : Window
    {
        public AppWaitingForm(string tipText)
        {
            InitializeComponent();
            tbl_Tip.Text = tipText;
        }
    }
}
