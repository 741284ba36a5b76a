/*
 * Tests the value converters and date helpers that the pages bind to, each one called directly
 * through Convert with the invariant culture. They cover hex strings to opaque colours, times to
 * text, sound and song names to text, an alternating alignment index, the age checks of
 * DateTimeFormatHelper and DarkenColor's channel arithmetic. Some tests set
 * CultureInfo.CurrentCulture or CurrentUICulture themselves, because the time converter also reads
 * the current culture and not only the culture argument. The song test writes an empty file into a
 * fresh folder and points PHONEAPP1_MUSIC at it, so MediaLibrary lists that file as its only song.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace PhoneApp1.Tests
{
    public class ConverterTests
    {
        static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        [Fact]
        public void HexConvertersReadRrggbbAsAnOpaqueColour()
        {
            // Six hex digits read as RRGGBB, and alpha is always set to FF, so "1BA1E2" gives
            // #FF1BA1E2.
            var brush = (SolidColorBrush)new HexToColorConverter().Convert("1BA1E2", typeof(Brush), null, invariant);
            Assert.Equal("#FF1BA1E2", brush.Color.ToString());
            // Digits after the sixth are ignored: "FF8C00AA" gives #FFFF8C00, not a colour with AA
            // as its alpha.
            Assert.Equal("#FFFF8C00", new HexToColorConv().Convert("FF8C00AA", typeof(Color), null, invariant).ToString());
            // Four digits are too few for three channels, and both converters throw
            // ArgumentOutOfRangeException instead of returning a default colour.
            Assert.Throws<ArgumentOutOfRangeException>(() => new HexToColorConverter().Convert("FF8C", typeof(Brush), null, invariant));
            Assert.Throws<ArgumentOutOfRangeException>(() => new HexToColorConv().Convert("FF8C", typeof(Color), null, invariant));
            // The converters only work one way: ConvertBack throws instead of producing a hex
            // string.
            Assert.Throws<NotSupportedException>(() => new HexToColorConverter().ConvertBack(brush, typeof(string), null, invariant));
        }

        [Fact]
        public void TextConvertersShowTheTimeTheFileNameAndTheSongName()
        {
            // With the invariant short time pattern HH:mm, hours and minutes are zero-padded, so
            // 7:05 shows as "07:05".
            CultureInfo.CurrentCulture = invariant;
            Assert.Equal("07:05", new HourlyDateTimeConverter().Convert(DateTime.Today.AddHours(7).AddMinutes(5), typeof(string), null, invariant));
            Assert.Equal("23:45", new HourlyDateTimeConverter().Convert(new DateTime(2001, 3, 4, 23, 45, 0), typeof(string), null, invariant));
            // Only the file name without folder or extension is kept, so "sounds/beep3.wav" gives
            // "beep3".
            Assert.Equal("beep3", new FileNameConverter().Convert("sounds/beep3.wav", typeof(string), null, invariant));

            string music = Start.NewFolder();
            File.WriteAllText(Path.Combine(music, "Artist - Album - Title.mp3"), "");
            Environment.SetEnvironmentVariable("PHONEAPP1_MUSIC", music);
            // The song's file name "Artist - Album - Title.mp3" is read as artist, album and
            // title, and the converter shows only the title.
            Assert.Equal("Title", new SongToTextConv().Convert(new MediaLibrary().Songs[0], typeof(string), null, invariant));
        }

        [Fact]
        public void FrenchTimesLoseTheirCommas()
        {
            var culture = (CultureInfo)CultureInfo.GetCultureInfo("fr-FR").Clone();
            // A pattern with a comma shows that the converter strips commas from French times:
            // "07,05" is expected as "0705".
            culture.DateTimeFormat.ShortTimePattern = "HH,mm";
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            // IsCurrentUICultureFrench follows CurrentUICulture, so switching only that to en-US
            // below makes it false.
            Assert.True(DateTimeFormatHelper.IsCurrentUICultureFrench());
            Assert.Equal("0705", new HourlyDateTimeConverter().Convert(DateTime.Today.AddHours(7).AddMinutes(5), typeof(string), null, culture));
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            Assert.False(DateTimeFormatHelper.IsCurrentUICultureFrench());
        }

        [Fact]
        public void AlternateAlignAlternatesWhateverTheValue()
        {
            var conv = new AlternateAlignConv();
            // The converter keeps state between calls and answers 0, 1, 0 on three calls on one
            // instance, whatever the value is, null included.
            Assert.Equal(new object[] { 0, 1, 0 }, new[] { conv.Convert("a", typeof(int), null, invariant), conv.Convert("a", typeof(int), null, invariant), conv.Convert(null, typeof(int), null, invariant) });
        }

        [Fact]
        public void DateHelperTellsTheAgeOfATimeStamp()
        {
            // With now fixed at noon, a stamp from the last evening of the previous year is an
            // older year, while the first midnight of the current year is not.
            var now = new DateTime(2026, 1, 8, 12, 0, 0);
            Assert.True(DateTimeFormatHelper.IsAnOlderYear(now, new DateTime(2025, 12, 31, 23, 0, 0)));
            Assert.False(DateTimeFormatHelper.IsAnOlderYear(now, new DateTime(2026, 1, 1)));
            // The week check has its boundary between the evening seven days back (older) and the
            // midnight six and a half days back (not older).
            Assert.True(DateTimeFormatHelper.IsAnOlderWeek(now, new DateTime(2026, 1, 1, 23, 0, 0)));
            Assert.False(DateTimeFormatHelper.IsAnOlderWeek(now, new DateTime(2026, 1, 2)));
            // A past day of the week means yesterday through six days back, while the same weekday
            // a week earlier and an hour earlier today do not count.
            Assert.True(DateTimeFormatHelper.IsPastDayOfWeekWithWindow(now, new DateTime(2026, 1, 7, 23, 0, 0)));
            Assert.True(DateTimeFormatHelper.IsPastDayOfWeekWithWindow(now, new DateTime(2026, 1, 2)));
            Assert.False(DateTimeFormatHelper.IsPastDayOfWeekWithWindow(now, new DateTime(2026, 1, 1)));
            Assert.False(DateTimeFormatHelper.IsPastDayOfWeekWithWindow(now, now.AddHours(-1)));
        }

        [Fact]
        public void DarkenTakes45FromEachChannelAndSpreadsAnyShortfall()
        {
            // Each channel loses 45 and the alpha becomes 255 whatever it was: 100 becomes 255,
            // and 255 becomes 210.
            Assert.Equal(Color.FromArgb(255, 210, 210, 210), DarkenColor.Darken(Color.FromArgb(100, 255, 255, 255)));
            // 30 falls 15 short: half of it, 7, comes off the other channels.
            Assert.Equal(Color.FromArgb(255, 148, 48, 0), DarkenColor.Darken(Color.FromArgb(255, 200, 100, 30)));
            // The smallest channel left (5) is under half the shortfall: it goes to 0 and the rest, 40, comes off the others.
            Assert.Equal(Color.FromArgb(255, 170, 0, 0), DarkenColor.Darken(Color.FromArgb(255, 255, 50, 0)));
            // A shortfall as large as what is left: black.
            Assert.Equal(Colors.Black, DarkenColor.Darken(Color.FromArgb(255, 50, 0, 0)));
        }
    }
}
