/*
 * A WPF value converter between a digit-string flag and a bool. Convert returns false for null,
 * empty, non-string or "0", and true for any other string, so "1" and "9" both read as true.
 * ConvertBack writes "9" for true and "0" otherwise, so a "1" comes back as "9".
 */
using System;
using System.Windows.Data;
using System.Globalization;
namespace DALMEVIA.VALMENO.Common.Library {
    public class StringToBool : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string result = value as string;

            if (string.IsNullOrEmpty(result) == true) {
                return false;
            }

            if (result == NumStringConst.ZERO) {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                // A value that is neither a bool nor null makes this cast throw, and the catch
                // turns that into "0".
                bool? result = (bool?)value;

                if (result.HasValue == false) {
                    return NumStringConst.ZERO;
                }

                if (result.Value == false) {
                    return NumStringConst.ZERO;
                }

                return NumStringConst.NINE;
            } catch {
                return NumStringConst.ZERO;
            }
        }
    }
}
