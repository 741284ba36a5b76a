// Stands in for the Windows Phone platform's XNA audio and media: files shipped with the app, PCM
// WAV sound effects read for real, and the phone's music library as a folder of audio files. No
// sound reaches a speaker; the host reports what plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Does nothing in this stub, unlike XNA, where it updates framework components such as
        /// audio and media.
        /// </summary>
        public static void Update() { }
    }

    public static class TitleContainer
    {
        /// <summary>Opens a file shipped with the app, from the app assembly's folder.</summary>
        public static Stream OpenStream(string name)
        {
            string folder = Path.GetDirectoryName((Application.Current?.GetType() ?? typeof(TitleContainer)).Assembly.Location);
            return File.OpenRead(Path.Combine(folder, name));
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D { }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public sealed class SoundEffect : IDisposable
    {
        public string Name { get; set; }
        public TimeSpan Duration { get; private set; }

        /// <summary>Reads a RIFF WAVE stream of mono or stereo PCM; anything else throws.</summary>
        public static SoundEffect FromStream(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.ASCII, true);
            Func<string> tag = () => new string(reader.ReadChars(4));
            int format = 0, channels = 0, byteRate = 0;
            long data = -1;
            if (tag() == "RIFF" && reader.ReadInt32() > 0 && tag() == "WAVE")
            {
                while (data < 0 && stream.Position + 8 <= stream.Length)
                {
                    string id = tag();
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        format = reader.ReadInt16();
                        channels = reader.ReadInt16();
                        reader.ReadInt32();
                        byteRate = reader.ReadInt32();
                        reader.ReadBytes(size - 12);
                    }
                    else if (id == "data")
                        data = size;
                    else
                        reader.ReadBytes(size + (size & 1));
                }
            }
            if (format != 1 || channels < 1 || channels > 2 || byteRate <= 0 || data < 0)
                throw new ArgumentException("Ensure that the specified stream contains valid PCM mono or stereo wave data.");
            return new SoundEffect
            {
                Duration = TimeSpan.FromSeconds((double)data / byteRate),
                Name = stream is FileStream file ? Path.GetFileName(file.Name) : string.Empty
            };
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(this);
        }

        /// <summary>The samples are never read into memory here, so there is nothing to release.</summary>
        public void Dispose() { }
    }

    /// <summary>Playing from Play until the sound's length has passed or Stop.</summary>
    public sealed class SoundEffectInstance
    {
        internal static SoundEffectInstance Last;
        readonly SoundEffect effect;
        DateTime? started;

        internal SoundEffectInstance(SoundEffect effect)
        {
            this.effect = effect;
        }

        internal string Name { get { return effect.Name; } }

        public SoundState State
        {
            get { return started != null && DateTime.Now - started < effect.Duration ? SoundState.Playing : SoundState.Stopped; }
        }

        public void Play()
        {
            started = DateTime.Now;
            Last = this;
            Device.Report("sound " + effect.Name + " playing");
        }

        public void Stop()
        {
            if (State == SoundState.Playing)
                Device.Report("sound " + effect.Name + " stopped");
            started = null;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Artist
    {
        public string Name { get; internal set; }
    }

    public sealed class Album
    {
        public string Name { get; internal set; }
    }

    public sealed class Song
    {
        public string Name { get; internal set; }
        public Artist Artist { get; internal set; }
        public Album Album { get; internal set; }
    }

    public sealed class SongCollection : IEnumerable<Song>
    {
        readonly List<Song> songs;

        internal SongCollection(List<Song> songs)
        {
            this.songs = songs;
        }

        public int Count { get { return songs.Count; } }
        public Song this[int index] { get { return songs[index]; } }

        public IEnumerator<Song> GetEnumerator()
        {
            return songs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The phone's music library: one song for each audio file in the folder PHONEAPP1_MUSIC (by
    /// default ~/Music), named "Artist - Album - Title"; any other file name is the title, with
    /// artist and album "Unknown".
    /// </summary>
    public sealed class MediaLibrary
    {
        static readonly string[] audio = { ".mp3", ".wma", ".m4a", ".aac", ".wav", ".ogg", ".flac" };

        public MediaLibrary()
        {
            string folder = Environment.GetEnvironmentVariable("PHONEAPP1_MUSIC");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Music");
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            Songs = new SongCollection(files
                .Where(f => audio.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f =>
                {
                    string[] parts = Path.GetFileNameWithoutExtension(f).Split(new[] { " - " }, 3, StringSplitOptions.None);
                    bool named = parts.Length == 3;
                    return new Song
                    {
                        Name = named ? parts[2] : Path.GetFileNameWithoutExtension(f),
                        Artist = new Artist { Name = named ? parts[0] : "Unknown" },
                        Album = new Album { Name = named ? parts[1] : "Unknown" }
                    };
                }).ToList());
        }

        public SongCollection Songs { get; }
    }

    /// <summary>Which song plays: from Play until Stop.</summary>
    public static class MediaPlayer
    {
        internal static Song Playing;

        /// <summary>
        /// Stays Playing until Stop is called, however long ago the song started, whereas XNA's
        /// MediaPlayer reports Stopped once playback finishes.
        /// </summary>
        public static MediaState State { get; private set; }
        public static float Volume { get; set; } = 1.0f;

        public static void Play(Song song)
        {
            Playing = song ?? throw new ArgumentNullException(nameof(song));
            State = MediaState.Playing;
            Device.Report("song " + song.Name + " by " + song.Artist.Name + " playing");
        }

        public static void Stop()
        {
            if (State == MediaState.Playing)
                Device.Report("song " + Playing.Name + " stopped");
            Playing = null;
            State = MediaState.Stopped;
        }
    }
}

namespace System.Windows.Ink
{
    public class Stroke { }
}

namespace System.Windows.Documents
{
    public class Run { }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo { }
}
