/*
 * Shows an app entry as an icon, a label and a progress bar, and keeps an app id for callers.
 * Callers get the icon and label elements directly, label text is shortened when long, and
 * progress updates run on the control's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using DALMEVIA.VALMENO.Framework.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework.Controls;

namespace DALMEVIA.VALMENO.Common.Controls
{
    /// <summary>
    /// MyAppButtonImage.xaml 的交互逻辑
    /// </summary>
    public partial class MyAppButtonImage : UserControl
    {
        public MyAppButtonImage()
        {
            InitializeComponent();
        }
        public System.Windows.Controls.Image GetIco()
        {
            return btnImg;
        }

        public System.Windows.Controls.TextBlock GetLabel()
        {
            return lblText;
        }
        public void SetLabel(string title)
        {
            // Titles of eight characters or fewer are shown whole; a twelve-character title shows
            // its first eight plus "..." and gets the full title as its tooltip.
            if (title.Length <= 8)
                lblText.Text = title;
            else
            {
                lblText.Text = title.Substring(0, 8) + "...";
                lblText.ToolTip = title;
            }
        }
        private string _appId;
        public string AppID { get { return _appId; } set { _appId = value; } }


        public void SetProgressVisible(Visibility visual)
        {
            prgMyapp.Visibility = visual;
        }

        public void SetProgressValue(long maxvalue, long curvalue)
        {
            // Invoke waits until the UI thread has applied both values; Maximum is set first so
            // the new Value is not clamped to the old maximum.
            this.Dispatcher.Invoke(new Action(
                () => {
                    prgMyapp.Maximum = maxvalue;
                    prgMyapp.Value = curvalue;
                }));
        }
    }
}
