/*
 * Tests SoundChooser, opened from Settings by tapping the sound name. It lists the built-in beeps,
 * and tBlock switches to the music library, whose rows show "title | artist | album" and sort by
 * album, artist or song. Choosing a beep saves its path in Offline mode; choosing a song saves it
 * and switches to Online, and leaving Online while the screen is kept on shows a popup. Rows reads
 * the visible list back from the screen text.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Xunit;

namespace PhoneApp1.Tests
{
    public class SoundChooserTests
    {
        static string[] Rows(PhoneStandIn.Phone phone)
        {
            // Rows are the screen lines that start with a bracket after trimming; the first four
            // characters (such as "[2] ") are dropped and the rest is trimmed, giving "beep2" or
            // "Mike | Alpha | Zulu".
            return phone.Screen().Split('\n').Where(l => l.Trim().StartsWith("[")).Select(l => l.Trim().Substring(4).Trim()).ToArray();
        }

        [Fact]
        public void PickingABuiltInSoundSavesItAndGoesBack()
        {
            var phone = Start.MainPage();
            phone.Tap("t3");
            phone.Tap("sound");
            Assert.Equal(new[] { "beep", "beep1", "beep2", "beep3" }, Rows(phone));

            // Tapping a row's name chooses it: the page goes back to Settings at once.
            phone.Tap("soundName", 2);
            Assert.IsType<Settings>(phone.Page);
            Assert.Equal(("beep2.wav", RunningType.Offline), (SettingsWrapper.SongPath, SettingsWrapper.RunType));
            Assert.Equal("beep2", phone.Find<TextBlock>("sound").Text);
        }

        [Fact]
        public void PlayButtonsPlayStopAndSwitch()
        {
            var phone = Start.MainPage();
            phone.Tap("t3");
            phone.Tap("sound");
            phone.Tap("playButton", 2);
            Assert.Equal("beep2.wav", phone.SoundPlaying);
            phone.Tap("playButton", 2);
            Assert.Null(phone.SoundPlaying);
            phone.Tap("playButton", 2);
            Assert.Equal("beep2.wav", phone.SoundPlaying);
            phone.Tap("playButton", 1);
            Assert.Equal("beep1.wav", phone.SoundPlaying);
            // Starting another row's sound stops the one playing, and the stop shows as an event.
            Assert.Contains("sound beep2.wav stopped", phone.Events);
        }

        [Fact]
        public void TheLibrarySortsAndPickingASongGoesOnline()
        {
            var phone = Start.MainPage("Alpha - Zulu - Mike.mp3", "Bravo - Xray - Zed.mp3", "Charlie - Yankee - Apple.wma");
            phone.Tap("t3");
            phone.Tap("sound");
            phone.Tap("tBlock");
            // The library is listed by title, artist and album.
            Assert.Equal("Mike | Alpha | Zulu", Rows(phone)[0]);
            phone.Tap("album");
            // Sorting by album gives Xray, Yankee, Zulu, so the titles come as Zed, Apple, Mike.
            Assert.Equal(new[] { "Zed", "Apple", "Mike" }, Rows(phone).Select(r => r.Split(' ')[0]));
            phone.Tap("artist");
            // Sorting by artist gives Alpha, Bravo, Charlie: Mike, Zed, Apple.
            Assert.Equal(new[] { "Mike", "Zed", "Apple" }, Rows(phone).Select(r => r.Split(' ')[0]));
            phone.Tap("song");
            // Sorting by song orders the titles themselves: Apple, Mike, Zed.
            Assert.Equal(new[] { "Apple", "Mike", "Zed" }, Rows(phone).Select(r => r.Split(' ')[0]));

            phone.Tap("playButton", 0);
            Assert.Equal("Apple", phone.SongPlaying);
            phone.Tap("playButton", 0);
            Assert.Null(phone.SongPlaying);
            phone.Tap("playButton", 2);
            Assert.Equal("Zed", phone.SongPlaying);

            // Row 1 under song order is Mike; choosing it stops the preview and saves the song
            // with Online mode.
            phone.Tap("songInfo", 1);
            Assert.IsType<Settings>(phone.Page);
            Assert.Null(phone.SongPlaying);
            Assert.Equal(("Mike", "Alpha", "Zulu"), (SettingsWrapper.SongChosen.Name, SettingsWrapper.SongChosen.Artist, SettingsWrapper.SongChosen.Album));
            Assert.Equal(RunningType.Online, SettingsWrapper.RunType);
            Assert.Equal("Mike", phone.Find<TextBlock>("sound").Text);
        }

        [Fact]
        public void TheHeaderTappedWhileSortingKeepsTheBuiltInSounds()
        {
            var phone = Start.MainPage("Alpha - Zulu - Mike.mp3");
            phone.Tap("t3");
            phone.Tap("sound");
            phone.Tap("tBlock");
            // The private Touch method is invoked by reflection so that both header taps run in
            // one Do call, without the UI running between them.
            var touch = typeof(UIElement).GetMethod("Touch", BindingFlags.NonPublic | BindingFlags.Instance);
            phone.Do(() =>
            {
                touch.Invoke(phone.Find<TextBlock>("album"), new object[] { false });
                touch.Invoke(phone.Find<TextBlock>("tBlock"), new object[] { false });
            });
            // When the built-in header is tapped last, the built-in beeps stay on screen, even
            // though a sort header was tapped just before it.
            Assert.Equal(new[] { "beep", "beep1", "beep2", "beep3" }, Rows(phone));
        }

        [Fact]
        public void LeavingOnlineWhileTheScreenIsKeptOnAsksFirst()
        {
            var phone = Start.MainPage("Alpha - Zulu - Mike.mp3");
            SettingsWrapper.SongChosen = new EncapsSong { Name = "Mike", Artist = "Alpha", Album = "Zulu" };
            SettingsWrapper.RunType = RunningType.Online;
            PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
            phone.Tap("t3");
            // Play starts the chosen song, and opening the chooser stops it.
            phone.Tap("playButton");
            phone.Tap("sound");
            Assert.Null(phone.SongPlaying);
            // In Online mode the chooser opens on the library rather than on the built-in beeps.
            Assert.Equal(new[] { "Mike | Alpha | Zulu" }, Rows(phone));
            phone.Tap("tBlock");
            phone.Tap("soundName", 0);
            // With the screen kept on, choosing a beep stays on the chooser and shows popUp.
            Assert.IsType<SoundChooser>(phone.Page);
            Assert.Equal(Visibility.Visible, phone.Find<Grid>("popUp").Visibility);
            // The beep and Offline mode are already saved before the popup is answered.
            Assert.Equal(("beep.wav", RunningType.Offline), (SettingsWrapper.SongPath, SettingsWrapper.RunType));

            phone.Tap("yes");
            // Answering yes returns to Settings.
            Assert.IsType<Settings>(phone.Page);
        }
    }
}
