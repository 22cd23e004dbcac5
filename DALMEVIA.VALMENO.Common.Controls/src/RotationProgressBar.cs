/*
 * Lookless waiting control whose only state is the string ProgressValue dependency property, null
 * by default, for its theme template to show. The static constructor sends default-style lookup to
 * this type.
 */
using System.Windows;
using System.Windows.Controls;



namespace DALMEVIA.VALMENO.Common.Controls
{
    /// <summary>
    /// 旋转等待控件
    /// </summary>
    public class RotationProgressBar : Control
    {
        static RotationProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RotationProgressBar), new FrameworkPropertyMetadata(typeof(RotationProgressBar)));
        }

        /// <summary>
        /// 当前值
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(string), typeof(RotationProgressBar), new UIPropertyMetadata(null));
        /// <summary>
        /// The value is a string, not a number, so no range is checked and any text passes through
        /// unchanged.
        /// </summary>
        public string ProgressValue
        {
            set
            {
                SetValue(ProgressValueProperty, value);
            }
            get
            {
                return (string)GetValue(ProgressValueProperty);
            }
        }


    }






}
