/*
 * Value converters that turn a media-library Song or a file path into display text, plus a plain
 * holder for a song's name, artist and album. Both converters work one way only, since ConvertBack
 * throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace PhoneApp1
{
    /// <summary>
    /// Keeps a song's name, artist and album as plain strings so it can be stored in settings;
    /// Settings finds the Song again by matching all three against the media library.
    /// </summary>
    public class EncapsSong
    {
        public string Name { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
    }
    public class SongToTextConv : IValueConverter
    {
        
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the title of the bound Song.
            Song song = value as Song;
            return  song.Name;
        }

        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
    public class FileNameConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Drops the directory and extension, e.g. "beep3.wav" becomes "beep3".
            return Path.GetFileNameWithoutExtension((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
