/*
 * A dialog whose type string, "Open" or "Close", sets the main button's caption. Either button
 * stores an OpType and sets DialogResult to true, which closes the dialog; callers then read
 * SelType.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// Interaction logic for OpenMyAppForm.xaml
    /// </summary>
    public partial class OpenMyAppForm : Window
    {
        private string _type;
        private OpType _selType;
        public OpType SelType { get { return _selType; } }
        public OpenMyAppForm(string type)
        {
            // Close is the default, so SelType has a value even if no button is pressed.
            _selType = OpType.Close;
            _type = type;
            InitializeComponent();
            if (type == "Open")
            {
                btnClose.Content = "打开";
            }
            else if(type=="Close")
            {
                btnClose.Content = "关闭";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Any type other than "Open" gives Close.
            if (_type == "Open")
                _selType = OpType.Open;
            else
                _selType = OpType.Close;
            this.DialogResult = true;
        }

        private void btnGotoAppStore_Click(object sender, RoutedEventArgs e)
        {
            // Update is chosen whatever the type.
            _selType = OpType.Update;
            this.DialogResult = true;
        }

    }
}
