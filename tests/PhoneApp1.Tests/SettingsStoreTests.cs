/*
 * Checks that SettingsWrapper gives its defaults on a first launch and that values written through
 * it are read back after a restart, which is a new Phone for the same assembly launched again. It
 * also checks today, which turns a day offset into a weekday index counted from Monday with
 * wrap-around.
 */
using System;
using PhoneStandIn;
using Xunit;

namespace PhoneApp1.Tests
{
    public class SettingsStoreTests
    {
        [Fact]
        public void SettingsReadTheirDefaultsUntilSetAndSurviveARestart()
        {
            var phone = Start.NewPhone();
            phone.Launch();
            // Defaults: 15 minutes to fall asleep, 7 sleep phases, beep3.wav as the sound, Offline
            // mode, no stored alarm and Ask for notifications.
            Assert.Equal(15, SettingsWrapper.FallAsleepDuration);
            Assert.Equal(7, SettingsWrapper.SleepPhasesCount);
            Assert.Equal("beep3.wav", SettingsWrapper.SongPath);
            Assert.Null(SettingsWrapper.SongChosen);
            Assert.Equal(RunningType.Offline, SettingsWrapper.RunType);
            Assert.Null(SettingsWrapper.AlarmType);
            Assert.Equal(NotifyVisible.Ask, SettingsWrapper.NotifyVis);
            Assert.False(SettingsWrapper.NotFirstRun);
            Assert.Equal("PhoneApp1", SettingsWrapper.AppName);
            Assert.Equal("#4C888888", SettingsWrapper.ForegroundColor.GreyColor);
            Assert.False(SettingsWrapper.IsNotEmptyAndEvent);
            Assert.False(SettingsWrapper.IsStartPageActive);
            Assert.Equal("Charakter", SettingsWrapper.EventText);
            Assert.Equal(NotifyVisible.Yes, SettingsWrapper.NotifyVisible);
            Assert.True(SettingsWrapper.NotifyOffline);
            Assert.Equal(AppMessages.messages[0], SettingsWrapper.ChosenMessage);
            Assert.Equal(GenType.Now, SettingsWrapper.GenType);
            // The event image is read once here, so after the restart it can be checked that the
            // same path is read back.
            var firstImage = SettingsWrapper.EventImgUri;

            var wake = new DateTime(2030, 1, 2, 7, 0, 0);
            SettingsWrapper.FallAsleepDuration = 20;
            SettingsWrapper.SleepPhasesCount = 5;
            SettingsWrapper.SongPath = "beep1.wav";
            SettingsWrapper.SongChosen = new EncapsSong { Name = "Song", Artist = "Artist", Album = "Album" };
            SettingsWrapper.RunType = RunningType.Online;
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Future, Time = wake, FallAsleepTime = wake.AddHours(-6) };
            SettingsWrapper.NotifyVis = NotifyVisible.No;
            SettingsWrapper.NotFirstRun = true;
            SettingsWrapper.ForegroundColor = new ColorPair { DarkColor = "#FF000000", GreyColor = "#FF111111" };
            SettingsWrapper.IsStartPageActive = true;
            SettingsWrapper.GenType = GenType.Future;

            // Launching a new Phone for the same assembly is the restart; the values below must
            // come from saved settings, not from memory.
            new Phone(typeof(App).Assembly).Launch();
            Assert.Equal(20, SettingsWrapper.FallAsleepDuration);
            Assert.Equal(5, SettingsWrapper.SleepPhasesCount);
            Assert.Equal("beep1.wav", SettingsWrapper.SongPath);
            Assert.Equal(("Song", "Artist", "Album"), (SettingsWrapper.SongChosen.Name, SettingsWrapper.SongChosen.Artist, SettingsWrapper.SongChosen.Album));
            Assert.Equal(RunningType.Online, SettingsWrapper.RunType);
            Assert.Equal((GenType.Future, wake, wake.AddHours(-6)), (SettingsWrapper.AlarmType.Type, SettingsWrapper.AlarmType.Time, SettingsWrapper.AlarmType.FallAsleepTime));
            Assert.Equal(NotifyVisible.No, SettingsWrapper.NotifyVis);
            Assert.True(SettingsWrapper.NotFirstRun);
            Assert.Equal("#FF111111", SettingsWrapper.ForegroundColor.GreyColor);
            Assert.True(SettingsWrapper.IsStartPageActive);
            Assert.Equal(GenType.Future, SettingsWrapper.GenType);
            // The first read of the event image gave the path it saved.
            Assert.Equal(firstImage, SettingsWrapper.EventImgUri);
        }

        [Fact]
        public void TodayCountsWeekdaysFromMondayAndWraps()
        {
            // DayOfWeek counts from Sunday = 0; adding 6 mod 7 moves that to Monday = 0, so Sunday
            // gives 6.
            int monday0 = ((int)DateTime.Today.DayOfWeek + 6) % 7;
            Assert.Equal(monday0, SettingsWrapper.today(0));
            Assert.Equal((monday0 + 3) % 7, SettingsWrapper.today(3));
            Assert.Equal(monday0, SettingsWrapper.today(-7));
            // Offsets wrap both ways: on a Wednesday monday0 is 2, so today(-1) is (2 + 6) % 7 =
            // 1, Tuesday, and today(-7) is Wednesday again.
            Assert.Equal((monday0 + 6) % 7, SettingsWrapper.today(-1));
        }
    }
}
