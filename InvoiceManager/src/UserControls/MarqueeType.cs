/*
 * Defines four direction values, Up, Down, Left and Right, for marquee scrolling.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.MainApp.UserControls
{
    public enum MarqueeType
    {
        Up,
        Down,

        Left,

        Right,
    }
}
