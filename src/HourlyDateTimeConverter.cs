/*
 * Formats a bound DateTime as a display string. Every branch of Convert appends the same
 * DateTimeFormatHelper.GetShortTime text, so the age checks do not change the result. Under a
 * French UI culture, commas are then stripped. ConvertBack is not supported and throws.
 */
using System;
using System.Globalization;
using System.Text;

namespace PhoneApp1
{
public class HourlyDateTimeConverter : System.Windows.Data.IValueConverter
   {
       public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
       {
            StringBuilder sb = new StringBuilder(string.Empty);
            // This is an unboxing cast, so a null or non-DateTime value throws here rather than
            // returning a fallback string.
            DateTime itemTimeStamp = (DateTime)value;
 	        var currentTime = DateTime.Now;
            if (DateTimeFormatHelper.IsAnOlderYear(currentTime, itemTimeStamp))
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, "{0}", DateTimeFormatHelper.GetShortTime(itemTimeStamp));
            }
            else if (DateTimeFormatHelper.IsAnOlderWeek(currentTime, itemTimeStamp))
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, "{0}", DateTimeFormatHelper.GetShortTime(itemTimeStamp));
            }
            else if (DateTimeFormatHelper.IsPastDayOfWeekWithWindow(currentTime, itemTimeStamp))
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, "{0}", DateTimeFormatHelper.GetShortTime(itemTimeStamp));
            }
            else
            {
                sb.Append(DateTimeFormatHelper.GetShortTime(itemTimeStamp));
            }

            // This checks the UI culture, while the formatting above used
            // CultureInfo.CurrentCulture; a time such as "10,30" would come out as "1030".
            if (DateTimeFormatHelper.IsCurrentUICultureFrench())
           {
               sb.Replace(",", string.Empty);
               
           }

           return sb.ToString();
       }

       public object ConvertBack(object value, Type targetType, object parameter,
                                                  System.Globalization.CultureInfo culture)
       {
           throw new System.NotImplementedException();
       }
   }
}
