/*
 * Tests Online mode, where nothing goes into the scheduler: MainPage keeps the screen on, shows
 * overlays and plays the chosen library song itself when its private timer callback finds the
 * stored time within five minutes. Library songs are files named "Artist - Album - Title" in the
 * music folder that Start.MainPage(songs) sets up. CheckTime invokes MainPage's private CheckTime
 * method by reflection and then lets the UI thread run, so tests can fire a tick on demand after
 * setting SettingsWrapper.AlarmType. Other tests cover the fallback to the first song, a single
 * timer across navigations, Back dropping the pending time and the holds that clear a kept time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using PhoneStandIn;
using Xunit;

namespace PhoneApp1.Tests
{
    /// <summary>Online (keep-awake) mode: the screen-on popup, the overlays and the song at the time.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// The file names give the songs Mike (artist Alpha, album Zulu) and Zed (artist Bravo,
        /// album Xray).
        /// </summary>
        static readonly string[] songs = { "Alpha - Zulu - Mike.mp3", "Bravo - Xray - Zed.mp3" };

        /// <summary>MainPage in Online mode with the song Zed chosen.</summary>
        static Phone OnlineMainPage()
        {
            var phone = Start.MainPage(songs);
            // The chosen song is matched by name, artist and album against the library.
            SettingsWrapper.SongChosen = new EncapsSong { Name = "Zed", Artist = "Bravo", Album = "Xray" };
            SettingsWrapper.RunType = RunningType.Online;
            return phone;
        }

        /// <summary>The page's timer callback, run as the timer would run it, then the UI thread.</summary>
        static void CheckTime(Phone phone)
        {
            // The callback gets a null state argument, like a timer created without a state
            // object.
            typeof(MainPage).GetMethod("CheckTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(phone.Page, new object[] { null });
            // Idle runs the UI work that the callback queued, so its effects can be asserted right
            // after.
            phone.Idle();
        }

        [Fact]
        public void KeepingAwakeShowsTheOverlaysAndPlaysTheSongAtTheTime()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var phone = Start.MainPage(songs);
            phone.Tap("t3");
            phone.Tap("sound");
            // tBlock switches the chooser to the song library, and row 1 of it is then chosen,
            // which puts the app in Online mode.
            phone.Tap("tBlock");
            phone.Tap("songInfo", 1);
            phone.Back();
            phone.Tap("t1");
            // In Online mode tapping t1 first asks, through lockPopup, whether to keep the screen
            // on.
            Assert.Equal(Visibility.Visible, phone.Find<Grid>("lockPopup").Visibility);
            phone.Tap("yeslock");
            Assert.Equal(Visibility.Collapsed, phone.Find<Grid>("lockPopup").Visibility);
            Start.Until(phone, () => phone.Find<ListBox>("lb").Items.Count == 7, 5);
            phone.Tap("itemGrid", 6);
            Assert.IsType<MainPage>(phone.Page);
            // In Online mode the alarm is not scheduled; the app keeps its time and the screen
            // stays on instead.
            Assert.Empty(phone.Alarms);
            Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
            var time = SettingsWrapper.AlarmType.Time;
            Assert.Equal(time.ToString("HH:mm"), phone.Find<HubTile>("t1").Title);
            // The workLock overlay appears after a delay, so the test waits for it.
            Start.Until(phone, () => phone.Find<Grid>("workLock").Visibility == Visibility.Visible, 5);
            Assert.Equal(Visibility.Visible, phone.Find<Grid>("dontTurnoff").Visibility);
            // Tapping dontTurnoff brings back the screen-on question, and nolock just closes it.
            phone.Tap("dontTurnoff");
            Assert.Equal(Visibility.Visible, phone.Find<Grid>("lockPopup").Visibility);
            phone.Tap("nolock");
            Assert.Equal(Visibility.Collapsed, phone.Find<Grid>("lockPopup").Visibility);

            // A stored time equal to now makes the next tick play the alarm.
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Now, Time = DateTime.Now };
            phone.Events.Clear();
            CheckTime(phone);
            // At the time, the chosen song plays at full volume together with a 500 ms vibration,
            // and the app then clears the time, the tile and the lock.
            Assert.Equal(("Zed", 1.0f), (phone.SongPlaying, MediaPlayer.Volume));
            Assert.Contains("vibrate 500 ms", phone.Events);
            Assert.Equal(string.Empty, phone.Find<HubTile>("t1").Title);
            Assert.True(phone.Find<TimePicker>("picker").ChangePossible);
            Assert.Null(SettingsWrapper.AlarmType);
            Assert.Equal(Visibility.Collapsed, phone.Find<Grid>("workLock").Visibility);
        }

        [Fact]
        public void TheSongPlaysOnlyWithinFiveMinutesOfTheTime()
        {
            var phone = OnlineMainPage();
            // Each pair is the stored time's offset in minutes from now and whether a tick plays:
            // ±4 plays, ±6 does not, so the window is five minutes on both sides.
            foreach (var (minutes, plays) in new[] { (-6, false), (-4, true), (4, true), (6, false) })
            {
                // Stopping first makes a null SongPlaying mean that this tick played nothing.
                MediaPlayer.Stop();
                SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Future, Time = DateTime.Now.AddMinutes(minutes) };
                CheckTime(phone);
                Assert.Equal(plays ? "Zed" : null, phone.SongPlaying);
                // The stored time is cleared only by a tick that plays; one outside the window
                // keeps it.
                Assert.Equal(plays, SettingsWrapper.AlarmType == null);
            }
        }

        [Fact]
        public void TheFirstSongPlaysWhenTheChosenOneIsGone()
        {
            var phone = OnlineMainPage();
            // A chosen song missing from the library falls back to the first song, Mike from the
            // first file.
            SettingsWrapper.SongChosen = new EncapsSong { Name = "Gone", Artist = "Nobody", Album = "None" };
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Now, Time = DateTime.Now };
            CheckTime(phone);
            Assert.Equal("Mike", phone.SongPlaying);

            // With an empty library the phone only vibrates.
            foreach (var file in System.IO.Directory.GetFiles(Environment.GetEnvironmentVariable("PHONEAPP1_MUSIC")))
                System.IO.File.Delete(file);
            MediaPlayer.Stop();
            phone.Events.Clear();
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Now, Time = DateTime.Now };
            CheckTime(phone);
            // With no song at all, the vibration is the only event and the stored time is still
            // cleared.
            Assert.Equal((null, "vibrate 500 ms"), (phone.SongPlaying, phone.Events.Single()));
            Assert.Null(SettingsWrapper.AlarmType);
        }

        [Fact]
        public void ReturningToMainPageKeepsOneTimerAndATickAfterTheTimeIsClearedDoesNothing()
        {
            var phone = OnlineMainPage();
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Now, Time = DateTime.Now.AddHours(2) };
            // The time is two hours ahead, far outside the five-minute window, so the timer runs
            // without playing.
            PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
            // MainPage's private timer field is read by reflection to compare instances.
            var timer = typeof(MainPage).GetField("tim", BindingFlags.NonPublic | BindingFlags.Instance);
            phone.Tap("t3");
            phone.Back();
            var first = Assert.IsType<System.Threading.Timer>(timer.GetValue(phone.Page));
            phone.Tap("t3");
            phone.Back();
            // A second return to MainPage reuses the same Timer instead of starting another.
            Assert.Same(first, timer.GetValue(phone.Page));

            SettingsWrapper.AlarmType = null;
            // A tick with no stored time plays nothing.
            CheckTime(phone);
            Assert.Null(phone.SongPlaying);
        }

        [Fact]
        public void BackOnMainPageDropsThePendingTimeAndItsReminders()
        {
            var phone = Start.NewPhone(songs);
            phone.Launch();
            SettingsWrapper.RunType = RunningType.Online;
            // The pending time and the reminder are set before MainPage first shows.
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Future, Time = DateTime.Now.AddHours(8) };
            ScheduledActionService.Add(new Reminder("PhoneApp1 1") { BeginTime = DateTime.Now.AddHours(1) });
            Start.Until(phone, () => phone.Page is MainPage, 6);

            // Back on MainPage closes the app, and with it the stored time and every scheduled
            // action are gone.
            phone.Back();
            Assert.True(phone.Closed);
            Assert.Null(SettingsWrapper.AlarmType);
            Assert.Empty(phone.Alarms);
        }

        [Fact]
        public void HoldingT1AfterARestartClearsTheKeptTime()
        {
            var phone = OnlineMainPage();
            SettingsWrapper.AlarmType = new SetAlarmType { Type = GenType.Now, Time = DateTime.Now.AddHours(2) };
            // A new Phone for the same assembly restarts the app, which finds the kept time in
            // settings.
            phone = Start.MainPage(new Phone(typeof(App).Assembly));

            phone.Hold("t1");
            Assert.Null(SettingsWrapper.AlarmType);
            // The only event on the restarted phone is the 200 ms vibration of the hold.
            Assert.Equal("vibrate 200 ms", phone.Events.Single());
        }

        [Fact]
        public void AKeptWakeUpTimeShowsOnT2AndHoldingThePickerClearsIt()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var phone = OnlineMainPage();
            var wake = DateTime.Now.AddHours(12);
            // Seconds are dropped so that the stored time equals what the picker can choose.
            wake = wake.Date.AddHours(wake.Hour).AddMinutes(wake.Minute);
            phone.Tap("picker");
            phone.Pick(wake.Hour, wake.Minute);
            // In Online mode the picker flow also asks about keeping the screen on before the
            // list.
            phone.Tap("yeslock");
            Start.Until(phone, () => phone.Find<ListBox>("lb").Items.Count == 7, 5);
            var bedtime = (DateTime)((ListBoxItem)phone.Find<ListBox>("lb").Items[2]).Content;
            phone.Tap("itemGrid", 2);
            // Answering no to the reminder question still saves the bedtime as FallAsleepTime.
            phone.Tap("no");

            Assert.Equal((wake, (DateTime?)bedtime), (SettingsWrapper.AlarmType.Time, SettingsWrapper.AlarmType.FallAsleepTime));
            Assert.Equal(wake.ToString("HH:mm"), phone.Find<HubTile>("t2").Title);
            phone.Hold("picker");
            Assert.Null(SettingsWrapper.AlarmType);
            Assert.Equal(string.Empty, phone.Find<HubTile>("t2").Title);
        }
    }
}
