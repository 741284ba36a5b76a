/*
 * Turns each bound value into 0 or 1 by alternation alone: the input is ignored and a per-instance
 * flag flips on every call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PhoneApp1
{
    public class AlternateAlignConv : IValueConverter
    {
        bool even = false;
        public object Convert(object value , Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first call flips false to true and returns 0, the next returns 1, and so on.
            this.even = !this.even;
            if (this.even) return 0; else return 1;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
