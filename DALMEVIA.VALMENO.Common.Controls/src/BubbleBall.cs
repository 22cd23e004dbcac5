/*
 * Toggle button that carries four extra double dependency properties, a width, a height and an X
 * and Y offset, each defaulting to 0.0, for its theme template to bind to. The static constructor
 * makes WPF look up the default style by this type instead of ToggleButton, so the whole look
 * comes from that style.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace DALMEVIA.VALMENO.Common.Controls
{
    /// <summary>
    /// 气泡球控件
    /// </summary>
    public class BubbleBall : ToggleButton
    {
        public BubbleBall()
        {

        }
        //宽度
        public static readonly DependencyProperty ShineBallWidthProperty =
            DependencyProperty.Register("ShineBallWidth", typeof(double), typeof(BubbleBall),
            new UIPropertyMetadata(0.0));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; bindings, styles and animations
        /// write the dependency property directly, so logic added here would not run for them.
        /// </summary>
        public double ShineBallWidth
        {
            get
            {
                return (double)GetValue(ShineBallWidthProperty);
            }
            set
            {
                SetValue(ShineBallWidthProperty, value);
            }
        }
        //高度
        public static readonly DependencyProperty ShineBallHeightProperty =
            DependencyProperty.Register("ShineBallHeight", typeof(double), typeof(BubbleBall),
            new UIPropertyMetadata(0.0));
        public double ShineBallHeight
        {
            get
            {
                return (double)GetValue(ShineBallHeightProperty);
            }
            set
            {
                SetValue(ShineBallHeightProperty, value);
            }
        }
        //X轴
         public static readonly DependencyProperty ShineBallOffsetXProperty =
            DependencyProperty.Register("ShineBallOffsetX", typeof(double), typeof(BubbleBall),
            new UIPropertyMetadata(0.0));
        public double ShineBallOffsetX
        {
            get
            {
                return (double)GetValue(ShineBallOffsetXProperty);
            }
            set
            {
                SetValue(ShineBallOffsetXProperty, value);
            }
        }
        //Y轴
         public static readonly DependencyProperty ShineBallOffsetYProperty =
            DependencyProperty.Register("ShineBallOffsetY", typeof(double), typeof(BubbleBall),
            new UIPropertyMetadata(0.0));
        public double ShineBallOffsetY
        {
            get
            {
                return (double)GetValue(ShineBallOffsetYProperty);
            }
            set
            {
                SetValue(ShineBallOffsetYProperty, value);
            }
        }
        /// <summary>
        /// Without this override the control would take ToggleButton's default style; with it, a
        /// style keyed by typeof(BubbleBall) must exist in the theme resources.
        /// </summary>
        static BubbleBall()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BubbleBall), new FrameworkPropertyMetadata(typeof(BubbleBall)));
        }
    }
}
