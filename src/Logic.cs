/*
 * Turns six-digit hex colour strings into brushes for data binding, and holds a fixed table that
 * maps accent hex values to a darker and a grey companion value. The static constructor fills the
 * table once, App.UpdateColors looks up the current accent there, and the converter paints the
 * resulting strings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PhoneApp1
{
    public class HexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be non-null and start with six hex digits and no '#'; further
            // characters are ignored. For example, "1BA1E2" gives red 27, green 161 and blue 226,
            // with alpha fixed at 255.
            string s = value.ToString();
            string temp1 = s.Substring(0, 2);
            string temp2 = s.Substring(2, 2);
            string temp3 = s.Substring(4, 2);
            byte red = (byte)int.Parse(temp1, System.Globalization.NumberStyles.HexNumber);
            byte green = (byte)int.Parse(temp2, System.Globalization.NumberStyles.HexNumber);
            byte blue = (byte)int.Parse(temp3, System.Globalization.NumberStyles.HexNumber);        
            return new SolidColorBrush(Color.FromArgb(
            255,red,green,blue));
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way, so a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }

    public static class ColorResources
    {
        /// <summary>
        /// Keys are uppercase because UpdateColors builds them with the "X" format, and the default
        /// string lookup is case-sensitive. The "1BA1E2" entry must stay because UpdateColors falls
        /// back to its GreyColor.
        /// </summary>
        public static Dictionary<string, ColorPair> Colors;

        static ColorResources()
        {
            Dictionary<string, ColorPair> dict = new Dictionary<string, ColorPair>();
            dict.Add("1BA1E2", new ColorPair { DarkColor = "126A96", GreyColor = "999999" });
            dict.Add("A05000", new ColorPair { DarkColor = "7a3d00", GreyColor = "505050" });
            dict.Add("339933", new ColorPair { DarkColor = "2b812b", GreyColor = "666666" });
            dict.Add("A2C139", new ColorPair { DarkColor = "627523", GreyColor = "7D7D7D" });
            dict.Add("D80073", new ColorPair { DarkColor = "8C004B", GreyColor = "6C6C6C" });
            dict.Add("F09609", new ColorPair { DarkColor = "A36707", GreyColor = "7C7C7C" });
            dict.Add("E671B8", new ColorPair { DarkColor = "994B7A", GreyColor = "ABABAB" });
            dict.Add("A200FF", new ColorPair { DarkColor = "7100B3", GreyColor = "7F7F7F" });
            dict.Add("E51400", new ColorPair { DarkColor = "990D00", GreyColor = "727272" });
            dict.Add("00ABA9", new ColorPair { DarkColor = "008180", GreyColor = "555555" });
            dict.Add("004C9A", new ColorPair { DarkColor = "003c79", GreyColor = "999999" });

            Colors = dict;
        }
    }
}
