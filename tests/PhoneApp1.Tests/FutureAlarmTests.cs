/*
 * Drives the wake-up-at-a-chosen-time flow through the PhoneStandIn Phone: tap the picker, pick an
 * hour and minute, wait for the HourChooser list, tap a bedtime and answer the reminder question.
 * The tests check the scheduled Alarm and Reminder, the saved SettingsWrapper.AlarmType and the t2
 * tile, as well as the cancel by holding the picker. Listed bedtimes are the wake-up time minus
 * the 15-minute fall-asleep default minus whole 90-minute phases, earliest first. Shared state
 * (SettingsWrapper and ScheduledActionService) is visible across calls in a test, so rounds that
 * reuse one phone hold the picker to clear the previous alarm before the next pick.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;
using Xunit;

namespace PhoneApp1.Tests
{
    /// <summary>Waking up at a chosen time: the picker, the bedtime list, the reminder and cancelling.</summary>
    public class FutureAlarmTests
    {
        /// <summary>A wake-up time <paramref name="minutes"/> from now, to the minute.</summary>
        static DateTime WakeIn(double minutes)
        {
            // Seconds and below are dropped, because the picker only chooses an hour and minute
            // and the asserted times must match it exactly.
            var wake = DateTime.Now.AddMinutes(minutes);
            return wake.Date.AddHours(wake.Hour).AddMinutes(wake.Minute);
        }

        /// <summary>Picks <paramref name="wake"/> on the picker and waits for the list; its bedtimes, top first.</summary>
        static DateTime[] PickWakeUp(Phone phone, DateTime wake, int rows)
        {
            phone.Tap("picker");
            Assert.IsType<TimePickerPage>(phone.Page);
            phone.Pick(wake.Hour, wake.Minute);
            Assert.IsType<HourChooser>(phone.Page);
            var list = phone.Find<ListBox>("lb");
            // The list fills over time: 0.2 × 7 + 0.3 gives a 1.7 s wait before the row count is
            // checked, even when zero rows are expected.
            phone.Wait(0.2 * 7 + 0.3);
            Assert.Equal(rows, list.Items.Count);
            // Each row's Content is the DateTime it stands for, which the tests compare with the
            // alarm and reminder times.
            return list.Items.Cast<ListBoxItem>().Select(i => (DateTime)i.Content).ToArray();
        }

        [Fact]
        public void ABedtimeWithAReminderSetsTheAlarmAtTheWakeUpTime()
        {
            var phone = Start.MainPage();
            var wake = WakeIn(12 * 60);
            var bedtimes = PickWakeUp(phone, wake, 7);
            // The time still ahead today stays on today, unlike the past time in
            // AWakeUpTimeAlreadyPastMovesToTomorrow.
            Assert.Equal(wake, SelectionResult.DTime);
            // With the notification choice at its default Ask, tapping a bedtime shows a yes/no
            // question instead of returning at once.
            phone.Tap("itemGrid", 1);
            Assert.Contains("TextBlock yes", phone.Screen());

            phone.Tap("yes");
            Assert.IsType<MainPage>(phone.Page);
            Assert.Equal(wake, Assert.Single(phone.Alarms.OfType<Alarm>()).BeginTime);
            var reminder = Assert.Single(phone.Alarms.OfType<Reminder>());
            // The reminder goes off at the chosen bedtime, the alarm at the wake-up time, and both
            // are scheduled from one tap.
            Assert.Equal((bedtimes[1], AppResources.notyfikacja), (reminder.BeginTime, reminder.Title));
            var set = SettingsWrapper.AlarmType;
            // The saved AlarmType keeps both times, so the bedtime survives restarts alongside the
            // wake-up time.
            Assert.Equal((GenType.Future, wake, (DateTime?)bedtimes[1]), (set.Type, set.Time, set.FallAsleepTime));
            var t2 = phone.Find<HubTile>("t2");
            Assert.Equal((wake.ToString("HH:mm"), true), (t2.Title, t2.IsFrozen));

            // The locked picker ignores a tap.
            phone.Tap("picker");
            Assert.IsType<MainPage>(phone.Page);
        }

        [Fact]
        public void HoldingThePickerCancelsTheAlarmAndReminder()
        {
            var phone = Start.MainPage();
            PickWakeUp(phone, WakeIn(12 * 60), 7);
            phone.Tap("itemGrid", 0);
            phone.Tap("yes");
            // Answering yes schedules two actions: the wake-up alarm and the bedtime reminder.
            Assert.Equal(2, phone.Alarms.Count);

            phone.Hold("picker");
            Assert.Empty(phone.Alarms);
            Assert.Null(SettingsWrapper.AlarmType);
            var t2 = phone.Find<HubTile>("t2");
            Assert.Equal((string.Empty, false), (t2.Title, t2.IsFrozen));
            Assert.True(phone.Find<TimePicker>("picker").ChangePossible);
            // Cancelling ends with a 200 ms vibration as the last event.
            Assert.Equal("vibrate 200 ms", phone.Events.Last());
        }

        [Fact]
        public void BedtimesCountBackOnlyWhileStillAheadEarliestFirst()
        {
            var phone = Start.MainPage();
            // Wake-up in 225 minutes: bedtimes are wake − 15 − 90k, so k = 2 gives 30 minutes from
            // now and k = 1 gives 120 minutes, while k = 3 would be 60 minutes ago and is left
            // out.
            var wake = WakeIn(15 + 180 + 30);
            Assert.Equal(new[] { wake.AddMinutes(-195), wake.AddMinutes(-105) }, PickWakeUp(phone, wake, 2));

            // Back from the background, the list still goes back to MainPage.
            phone.Deactivate();
            phone.Activate();
            phone.Back();
            Assert.IsType<MainPage>(phone.Page);
            // A wake-up 60 minutes away leaves no bedtime ahead (wake − 105 is 45 minutes ago), so
            // the list is empty and an ok button is shown instead.
            PickWakeUp(phone, WakeIn(60), 0);
            Assert.Contains("TextBlock ok", phone.Screen());
            phone.Tap("ok");
            Assert.IsType<MainPage>(phone.Page);
        }

        [Fact]
        public void AWakeUpTimeAlreadyPastMovesToTomorrow()
        {
            var phone = Start.MainPage();
            var wake = WakeIn(-60);
            // A wake-up an hour ago is moved a day forward, so all seven bedtimes fit.
            var bedtimes = PickWakeUp(phone, wake, 7);
            Assert.Equal(wake.AddDays(1), SelectionResult.DTime);
            // The last row is one phase back: tomorrow's wake-up minus 15 minus 90 minutes.
            Assert.Equal(wake.AddDays(1).AddMinutes(-15 - 90), bedtimes[6]);
        }

        [Fact]
        public void AnyRefusalOfTheAlarmShowsTheErrorOnceAndSetsNoReminder()
        {
            var phone = Start.MainPage();
            // A thousand alarms two days ahead are already in the scheduler before the app adds
            // its own, and the assertions below expect that add to fail.
            for (int i = 0; i < 1000; i++)
                ScheduledActionService.Add(new Alarm("PhoneApp1" + i) { BeginTime = DateTime.Now.AddDays(2) });
            // NotifyVis Yes means no question is asked, so the tap goes straight to scheduling.
            SettingsWrapper.NotifyVis = NotifyVisible.Yes;
            PickWakeUp(phone, WakeIn(12 * 60), 7);

            phone.Tap("itemGrid", 0);
            Assert.IsType<MainPage>(phone.Page);
            // Exactly one message box appears, with the alarm error as its text; the failure does
            // not show it twice.
            Assert.StartsWith("message box: " + AppResources.alarmError, Assert.Single(phone.Events, e => e.StartsWith("message box")));
            Assert.Empty(phone.Alarms.OfType<Reminder>());
            // After the failure nothing is saved: no reminder and no AlarmType.
            Assert.Null(SettingsWrapper.AlarmType);
        }

        [Fact]
        public void TheNotificationChoiceDecidesTheReminder()
        {
            var phone = Start.MainPage();
            // Each round pairs a notification choice with the answer to tap (null where no
            // question is shown) and the number of reminders expected: Ask answered no gives 0,
            // Yes gives 1, No gives 0.
            foreach (var (choice, answer, reminders) in new[] { (NotifyVisible.Ask, "no", 0), (NotifyVisible.Yes, null, 1), (NotifyVisible.No, null, 0) })
            {
                SettingsWrapper.NotifyVis = choice;
                PickWakeUp(phone, WakeIn(12 * 60), 7);
                phone.Tap("itemGrid", 3);
                if (answer != null)
                    phone.Tap(answer);
                Assert.IsType<MainPage>(phone.Page);
                Assert.Single(phone.Alarms.OfType<Alarm>());
                Assert.Equal(reminders, phone.Alarms.OfType<Reminder>().Count());
                // Holding the picker cancels this round's alarm, so Assert.Single in the next
                // round sees only the new one.
                phone.Hold("picker");
            }
        }
    }
}
