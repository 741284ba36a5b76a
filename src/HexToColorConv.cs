/*
 * Turns a hex colour string into an opaque Color for XAML data binding; converting a Color back to
 * text is refused with NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;
using Artefact.Animation;

namespace PhoneApp1
{
    public class HexToColorConv : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Expects six hex digits with no prefix; the characters are read in pairs as red,
            // green and blue, so "FF8000" gives 255, 128, 0. Input shorter than six characters
            // throws from Substring.
            string hexString = value.ToString();
            string r1 = hexString.Substring(0, 2);
            string g1 = hexString.Substring(2, 2);
            string b1 = hexString.Substring(4, 2);
            byte r = (byte)(Int32.Parse(r1, System.Globalization.NumberStyles.HexNumber));
            byte g = (byte)(Int32.Parse(g1, System.Globalization.NumberStyles.HexNumber));
            byte b = (byte)(Int32.Parse(b1, System.Globalization.NumberStyles.HexNumber));
            // Alpha is always 255, so any alpha digits in the input are ignored.
            return Color.FromArgb(255, r, g, b);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
