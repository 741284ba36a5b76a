/*
 * Drives the go-to-sleep-now flow: tapping tile t1 opens HourChooser with wake-up times, and
 * tapping one schedules an Alarm, saves AlarmType as GenType.Now and locks t1 and the picker.
 * Wake-up times are now plus FallAsleepDuration plus whole 90-minute phases, latest first, with as
 * many rows as SleepPhasesCount. Other tests cover cancelling by holding t1, an alarm whose time
 * has passed being dropped when MainPage shows again, holds ignoring an alarm whose stored time is
 * gone, and the error shown when the scheduler refuses a time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;
using Xunit;

namespace PhoneApp1.Tests
{
    /// <summary>Going to sleep now (t1): the wake-up list, the alarm, cancelling and expiry.</summary>
    public class NowAlarmTests
    {
        /// <summary>Taps t1 and waits for the list's <paramref name="rows"/> rows; their times, top first.</summary>
        static DateTime[] OpenList(Phone phone, int rows)
        {
            phone.Tap("t1");
            Assert.IsType<HourChooser>(phone.Page);
            var list = phone.Find<ListBox>("lb");
            // Start.Until keeps the phone running until the list has the expected row count, with
            // 5 as its limit.
            Start.Until(phone, () => list.Items.Count == rows, 5);
            return list.Items.Cast<ListBoxItem>().Select(i => (DateTime)i.Content).ToArray();
        }

        [Fact]
        public void TappingAWakeUpTimeSetsTheAlarmAndLocksTheTile()
        {
            // The invariant culture makes the tile and row texts use HH:mm, matching the ToString
            // calls below.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var phone = Start.MainPage();
            var times = OpenList(phone, 7);
            // Rows show on screen as their index in brackets followed by the time.
            Assert.Contains("[2] " + times[2].ToString("HH:mm"), phone.Screen());

            phone.Tap("itemGrid", 2);
            Assert.IsType<MainPage>(phone.Page);
            var alarm = Assert.IsType<Alarm>(Assert.Single(phone.Alarms));
            Assert.StartsWith("PhoneApp1", alarm.Name);
            // The alarm plays the sound path saved in settings, whose default is beep3.wav.
            Assert.Equal((times[2], "beep3.wav"), (alarm.BeginTime, alarm.Sound.OriginalString));
            Assert.Equal((GenType.Now, times[2]), (SettingsWrapper.AlarmType.Type, SettingsWrapper.AlarmType.Time));
            var t1 = phone.Find<HubTile>("t1");
            Assert.Equal((times[2].ToString("HH:mm"), "#FF126A96", true), (t1.Title, t1.Background.ToString(), t1.IsFrozen));
            // A set alarm locks the picker, so only one kind of alarm can be set at a time.
            Assert.False(phone.Find<TimePicker>("picker").ChangePossible);

            // t1 is frozen while the alarm is set, so a tap does not open the list again.
            phone.Tap("t1");
            Assert.IsType<MainPage>(phone.Page);
        }

        [Fact]
        public void WakeUpTimesAreFallAsleepPlusPhasesLatestFirst()
        {
            var phone = Start.NewPhone();
            phone.Launch();
            // The settings are changed after Launch but before MainPage shows, so the list uses 20
            // minutes and 3 phases.
            SettingsWrapper.FallAsleepDuration = 20;
            SettingsWrapper.SleepPhasesCount = 3;
            Start.Until(phone, () => phone.Page is MainPage, 6);
            var before = DateTime.Now;
            var times = OpenList(phone, 3);
            // Rows are 90 minutes apart, latest first, so relative to the last row they are 180,
            // 90 and 0 minutes.
            Assert.Equal(new[] { 180.0, 90.0, 0.0 }, times.Select(t => (t - times[2]).TotalMinutes));
            // The earliest row is 20 minutes of falling asleep plus one 90-minute phase, 110
            // minutes after the test's clock reading, with 0.1 minute allowed for the time taken.
            Assert.InRange(times[2] - before, TimeSpan.FromMinutes(110), TimeSpan.FromMinutes(110.1));
        }

        [Fact]
        public void HoldingT1CancelsTheAlarm()
        {
            var phone = Start.MainPage();
            OpenList(phone, 7);
            phone.Tap("itemGrid", 0);
            // The events are cleared so that the hold's events can be compared as the full list.
            phone.Events.Clear();

            phone.Hold("t1");
            Assert.Empty(phone.Alarms);
            Assert.Null(SettingsWrapper.AlarmType);
            var t1 = phone.Find<HubTile>("t1");
            Assert.Equal((string.Empty, false), (t1.Title, t1.IsFrozen));
            Assert.True(phone.Find<TimePicker>("picker").ChangePossible);
            Assert.Equal(new[] { "vibrate 200 ms" }, phone.Events);
        }

        [Fact]
        public void HoldsIgnoreAnAlarmLeftWithoutAStoredTime()
        {
            var phone = Start.MainPage();
            OpenList(phone, 7);
            phone.Tap("itemGrid", 0);
            // Switching to Online before Back makes Back on MainPage clear the stored AlarmType
            // while the scheduled alarm stays in the scheduler.
            SettingsWrapper.RunType = RunningType.Online;
            phone.Back();
            Assert.Null(SettingsWrapper.AlarmType);

            Start.MainPage(phone);
            phone.Hold("t1");
            phone.Hold("picker");
            // With no stored time, neither hold removes the alarm that was left behind.
            Assert.Single(phone.Alarms);
        }

        [Fact]
        public void AnAlarmWhoseTimeHasPassedIsDroppedWhenMainPageShows()
        {
            var phone = Start.MainPage();
            OpenList(phone, 7);
            phone.Tap("itemGrid", 6);
            // The scheduled alarm's time is moved a minute into the past without going through the
            // app.
            phone.Alarms[0].BeginTime = DateTime.Now.AddMinutes(-1);

            // Going to settings and back makes MainPage show again, which is when the expired
            // alarm is dropped.
            phone.Tap("t3");
            phone.Back();
            Assert.IsType<MainPage>(phone.Page);
            Assert.Empty(phone.Alarms);
            Assert.Null(SettingsWrapper.AlarmType);
            Assert.True(phone.Find<TimePicker>("picker").ChangePossible);
        }

        [Fact]
        public void ATimeTheSchedulerRefusesShowsTheErrorAndGoesBack()
        {
            var phone = Start.NewPhone();
            phone.Launch();
            // A fall-asleep time of −100 minutes with one phase gives one row at now − 100 + 90,
            // ten minutes in the past.
            SettingsWrapper.FallAsleepDuration = -100;
            SettingsWrapper.SleepPhasesCount = 1;
            Start.Until(phone, () => phone.Page is MainPage, 6);
            OpenList(phone, 1);

            phone.Tap("itemGrid", 0);
            Assert.IsType<MainPage>(phone.Page);
            // The message box carries the alarm error text and the błąd caption, and its text also
            // contains BNS.
            Assert.Contains(phone.Events, e => e.StartsWith("message box: " + AppResources.alarmError + " | " + AppResources.błąd) && e.Contains("BNS"));
            Assert.Empty(phone.Alarms);
            Assert.Null(SettingsWrapper.AlarmType);
        }
    }
}
