using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using PhoneStandIn;
using Xunit;

namespace PhoneApp1.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SlidersAndThePickerSaveAndShowAfterARestart()
        {
            var phone = Start.MainPage();
            phone.Tap("t3");
            Assert.Contains("Slider slajder value 15", phone.Screen());
            // Index 2 of lPiker is the default Ask; Choose below shows that 0 is Yes and 1 is No.
            Assert.Equal(2, phone.Find<ListPicker>("lPiker").SelectedIndex);

            phone.Slide("slajder", 22.7);
            phone.Slide("slajder2", 4.9);
            // Slider values are cut to whole numbers, not rounded: 22.7 saves 22 and 4.9 saves 4.
            Assert.Equal((22, 4), (SettingsWrapper.FallAsleepDuration, SettingsWrapper.SleepPhasesCount));
            phone.Choose("lPiker", 0);
            Assert.Equal(NotifyVisible.Yes, SettingsWrapper.NotifyVis);
            phone.Choose("lPiker", 1);
            Assert.Equal(NotifyVisible.No, SettingsWrapper.NotifyVis);

            // Restarting on a new Phone shows that the page reads the saved values back.
            phone = Start.MainPage(new Phone(typeof(App).Assembly));
            phone.Tap("t3");
            string screen = phone.Screen();
            // Besides the slider, a text block shows the saved fall-asleep value, 22.
            Assert.Contains("TextBlock \"22\"", screen);
            Assert.Contains("Slider slajder value 22", screen);
            Assert.Contains("Slider slajder2 value 4", screen);
            Assert.Equal(1, phone.Find<ListPicker>("lPiker").SelectedIndex);
            // The sound is shown by file name without extension.
            Assert.Contains("TextBlock sound \"beep3\"", screen);
        }

        [Fact]
        public void PlayPreviewsTheSoundUntilASecondTapOrLeaving()
        {
            var phone = Start.MainPage();
            phone.Tap("t3");
            // The play button toggles: the first tap plays the saved sound, the second stops it.
            phone.Tap("playButton");
            Assert.Equal("beep3.wav", phone.SoundPlaying);
            phone.Tap("playButton");
            Assert.Null(phone.SoundPlaying);
            phone.Tap("playButton");
            // Leaving the page stops a preview that is still playing.
            phone.Back();
            Assert.Null(phone.SoundPlaying);
        }

        [Fact]
        public void OnlineShowsTheSongOrWarnsWhenItIsGone()
        {
            var phone = Start.NewPhone("Artist - Album - Title.mp3");
            Start.MainPage(phone);
            SettingsWrapper.SongChosen = new EncapsSong { Name = "Title", Artist = "Artist", Album = "Album" };
            SettingsWrapper.RunType = RunningType.Online;
            phone.Tap("t3");
            // In Online mode the sound field shows the chosen song's title instead of a file name.
            Assert.Equal("Title", phone.Find<TextBlock>("sound").Text);
            phone.Tap("playButton");
            Assert.Equal("Title", phone.SongPlaying);
            phone.Tap("playButton");
            Assert.Null(phone.SongPlaying);
            phone.Back();

            // The song file is deleted while the page is closed, so reopening the page finds the
            // chosen song gone.
            File.Delete(Path.Combine(Environment.GetEnvironmentVariable("PHONEAPP1_MUSIC"), "Artist - Album - Title.mp3"));
            phone.Tap("t3");
            var popUp = phone.Find<Grid>("popUp");
            Assert.Equal(Visibility.Visible, popUp.Visibility);
            phone.Tap("yes");
            Assert.Equal(Visibility.Collapsed, popUp.Visibility);
            phone.Tap("playButton");
            // After the warning, play finds no song to play.
            Assert.Null(phone.SongPlaying);
        }
    }
}
