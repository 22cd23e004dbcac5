/*
 * Binding converter that picks a colour from a sequence number: the strings "1", "2" and "3" get
 * three different colours, and anything else, including null or values that aren't strings, gets
 * the fallback colour. An exception is logged and answered with the same fallback brush, and
 * converting back returns the value unchanged.
 */
using System;
using System.Windows.Data;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using System.Windows.Media;
using System.Globalization;

namespace DALMEVIA.VALMENO.MainApp
{
    public class SeqNoToSolidColorBrush : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                SolidColorBrush brush;

                // value as string gives null for values that aren't strings, so an int 1 goes to
                // the default branch.
                switch (value as string)
                {
                    case "1":
                        brush = new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FFFE8647") };
                        break;
                    case "2":
                        brush = new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FFFDA446") };
                        break;
                    case "3":
                        brush = new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FFFED15E") };
                        break;
                    default:
                        brush = new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FF88C7FD") };
                        break;
                }

                return brush;
            }
            catch (Exception ex)
            {
                // The log entry names this converter's type and method.
                LogHelper.ErrorLog(this.GetType() + ".Convert", ex);

                return new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FF88C7FD") };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
