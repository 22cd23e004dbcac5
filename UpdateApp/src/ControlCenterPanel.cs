/*
 * Spreads the panel's visible child controls evenly across its width, with equal gaps before the
 * first control, between each pair and after the last. Only each control's Left is set, so
 * vertical placement is untouched. Hidden controls take no space and get no gap.
 */
using System.Windows.Forms;

namespace DALMEVIA.VALMENO.UpdateApp
{
    class ControlCenterPanel : Panel
    {
        public void LayoutChild()
        {
            int panelWidth = this.Width;
            int visibleControlNumber = 0;//可见的控件个数
            int visibleControlTotalWidth = 0;//可见的控件总宽度
            foreach (Control control in this.Controls)
            {
                if (control.Visible)
                {
                    visibleControlNumber++;
                    visibleControlTotalWidth += control.Width;
                }
            }
            // With no visible controls the divisor is 1, so nothing divides by zero. Example: a
            // panel 300 wide with two visible controls 50 wide gives (300-100)/3 = 66. The
            // controls land at 66 and 182, and the 2 pixels lost to integer division go to the
            // right-hand gap.
            int spanWidth = (panelWidth - visibleControlTotalWidth) / (visibleControlNumber + 1);
            int totalWidth = 0;
            //宽度是总宽度减去所有控件总宽度后，平均分到每个控件间
            foreach (Control control in this.Controls)
            {
                if (control.Visible)
                {
                    totalWidth += spanWidth;
                    control.Left = totalWidth;
                    totalWidth += control.Width;
                }
            }
        }
    }
}
