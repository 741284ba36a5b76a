/*
 * Drives an alarm page with three tiles: t1 holds a "now" alarm, t2 a "future" one tied to picker,
 * and t3 opens settings. On each visit, OnNavigatedTo reloads this app's scheduled alarms and
 * reminders and redraws the tile matching SettingsWrapper.AlarmType, the shared record of the
 * pending alarm. With no scheduled alarm but a stored type and idle detection disabled, the page
 * rings the alarm itself: a Timer polls CheckTime, which plays a song and clears the state. Hold
 * gestures cancel either alarm. Background workers only stagger the reveal of the lock hints. The
 * alarms list is filled in OnNavigatedTo, and the handlers read its Count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using System.Threading;
using Microsoft.Devices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Shell;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace PhoneApp1
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            // The cast gives null if Application.Current is not an App; the three tiles bind to
            // this object through their DataContext.
            app = (Application.Current as App);

            // Reused in OnNavigatedTo to turn the stored alarm time into tile titles.
            hourConverter = new HourlyDateTimeConverter();
            t1.DataContext = app;
            t2.DataContext = app;
            t3.DataContext = app;
        }

        public bool IsFirstSet { get; private set; }
        public bool IsSecondSet { get; private set; }

        private HourlyDateTimeConverter hourConverter;
        /// <summary>
        /// These lists are filled in OnNavigatedTo and emptied in place by the RemoveAll methods;
        /// they stay null until the first navigation.
        /// </summary>
        private List<Alarm> alarms;
        private List<Reminder> reminders;


        private App app;
        /// <summary>
        /// The workers are created in OnNavigatedTo. OnNavigatedFrom only drops these references,
        /// so a worker already running still posts its UI updates.
        /// </summary>
        private BackgroundWorker backroungWorker1;
        private BackgroundWorker backroungWorker2;
        private Popup myPopup;
        /// <summary>
        /// This is the single timer that drives CheckTime. Wherever the alarm rings or is
        /// cancelled, it is disposed and set to null, so that a later visit may create a new one.
        /// </summary>
        private Timer tim;
        /// <summary>
        /// Five minutes, used by CheckTime as the tolerance on either side of the stored alarm
        /// time.
        /// </summary>
        TimeSpan tSpan = new TimeSpan(0, 0, 5, 0);

        /// <summary>
        /// Cancels a "now" alarm in one of two modes. If scheduler alarms exist, they are removed.
        /// If none exist, the page-driven alarm is stopped: the timer is disposed, the lock hints
        /// are animated away, and the reminders are removed. Both paths unfreeze t1 and clear
        /// AlarmType.
        /// </summary>
        private void t1_Hold_1(object sender, GestureEventArgs e)
        {

            // alarms must already be loaded by OnNavigatedTo, or Count throws.
            if(this.alarms.Count > 0 && SettingsWrapper.AlarmType != null && SettingsWrapper.AlarmType.Type == GenType.Now)
            {
                VibrateController vibrate = VibrateController.Default;
                vibrate.Start(TimeSpan.FromMilliseconds(200));
                galareta.Begin();

                RemoveAllSetAlarms(ref alarms);
                t1.Title = String.Empty;
                t1.IsFrozen = false;

                SettingsWrapper.AlarmType = null;
                picker.ChangePossible = true;
            }
            else  
                if (SettingsWrapper.AlarmType != null && SettingsWrapper.AlarmType.Type == GenType.Now && this.alarms.Count == 0)
            {
                // Disposing stops further ticks. CheckTime also does nothing once AlarmType is
                // cleared below.
                if (this.tim != null)
                {
                    tim.Dispose();
                    tim = null;
                }
                this.hideworkLock.Begin();
                this.imagerurnOut.Begin();
                this.imagebatteryIn.Begin();

                VibrateController vibrate = VibrateController.Default;
                vibrate.Start(TimeSpan.FromMilliseconds(200));
                galareta.Begin();

                t1.Title = String.Empty;
                t1.IsFrozen = false;
                picker.ChangePossible = true;

                RemoveAllSetReminders(ref reminders);
                SettingsWrapper.AlarmType = null;
            }
        }

        

        private void t3_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Opens the hour chooser in "now" mode only while no alarm type is stored. In Online mode
        /// it also requires that no scheduler alarm exists.
        /// </summary>
        private void t1_Tap(object sender, GestureEventArgs e)
        {
            if (SettingsWrapper.RunType == RunningType.Online && this.alarms.Count == 0 && SettingsWrapper.AlarmType == null)
            {
                NavigationService.Navigate(new Uri("/HourChooser.xaml?type=now", UriKind.RelativeOrAbsolute));
            }
            else
                if (SettingsWrapper.RunType != RunningType.Online && SettingsWrapper.AlarmType == null)
                {
                    NavigationService.Navigate(new Uri("/HourChooser.xaml?type=now", UriKind.RelativeOrAbsolute));
                }
        }



        private void t1_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c1.Begin();
        }

        /// <summary>
        /// Matching is a substring test on the action name, so any scheduled alarm whose name
        /// contains AppName counts as this app's.
        /// </summary>
        private List<Alarm> GetAllSetAlarms()
        {
            string appName = SettingsWrapper.AppName;
            List<Alarm> alarms = ScheduledActionService.GetActions<Alarm>().Where(b => b.Name.Contains(appName)).ToList();
            return alarms;
        }

        private List<Reminder> GetAllReminders()
        {
            string appName = SettingsWrapper.AppName;
            List<Reminder> rAlarms = ScheduledActionService.GetActions<Reminder>().Where(b => b.Name.Contains(appName)).ToList();
            return rAlarms;
        }

        /// <summary>
        /// Removes all the given alarms from the scheduler
        /// </summary>
        /// <param name="alarms">The alarms to remove</param>
        private void RemoveAllSetAlarms(ref List<Alarm> alarms)
        {
            // Each action is removed from the scheduler by name. The list is then cleared in
            // place, so the page field passed by ref ends up empty.
            for (int i = 0; i < alarms.Count; i++)
            {
                ScheduledActionService.Remove(alarms[i].Name);
            }
            alarms.Clear();
        }

        /// <summary>
        /// Removes all the given reminders from the scheduler
        /// </summary>
        /// <param name="alarms">The reminders to remove</param>
        private void RemoveAllSetReminders(ref List<Reminder> alarms)
        {
            for (int i = 0; i < alarms.Count; i++)
            {
                ScheduledActionService.Remove(alarms[i].Name);
            }
            alarms.Clear();
        }

        /// <summary>
        /// Puts the lock-hint controls back to their starting state, so the next OnNavigatedTo can
        /// animate them in again. The timer is left running, which lets CheckTime still fire after
        /// the user leaves the page.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.backroungWorker1 = null;
            this.backroungWorker2 = null;

            // przywrócenie stanow controli widocznosci
            this.workLock.Visibility = Visibility.Collapsed;
            this.workLock.Opacity = 0.0;

            this.turn.Opacity = 1.0;
            this.turn.Visibility = Visibility.Visible;

            this.dontTurnoff.Visibility = Visibility.Collapsed;
            this.dontTurnoff.Opacity = 0.0;

            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String value = string.Empty;

            // When the page is opened with a "start" query key, the previous back-stack entry is
            // removed, so Back does not return to that page.
            if (NavigationContext.QueryString.TryGetValue("start", out value))
            {
                NavigationService.RemoveBackEntry();
            }

            // Both lists are reread from the scheduler on every visit, because actions may have
            // fired or been removed elsewhere in the meantime.
            this.reminders = GetAllReminders();
            this.alarms = GetAllSetAlarms();

            SetAlarmType addedAlarmType;

            addedAlarmType = SettingsWrapper.AlarmType;

            // This branch covers an alarm held by the scheduler. The else branch covers an alarm
            // that only the page and its timer track.
            if (alarms.Count > 0 && addedAlarmType != null)
            {
                // Only the first alarm's BeginTime is checked. If it is already past, all alarms
                // and reminders are treated as stale and cleared, and the picker is unlocked.
                if (this.alarms[0].BeginTime < DateTime.Now)
                {
                    // invalid time
                    RemoveAllSetAlarms(ref this.alarms);
                    RemoveAllSetReminders(ref reminders);
                    picker.ChangePossible = true;
                    SettingsWrapper.AlarmType = null;
                }
                else
                {
                    // Turns app.SecondColor into the brush that marks the active tile; the result
                    // is cast straight to SolidColorBrush.
                    var converter = new HexToColorConverter();

                    // Future maps to t2 and Now maps to t1. Any other type leaves both tiles as
                    // they are.
                    switch (SettingsWrapper.AlarmType.Type)
                    {
                        case GenType.Future:

                            t2.Title = (string)this.hourConverter.Convert(addedAlarmType.Time, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
                            t2.Background = (SolidColorBrush)converter.Convert(app.SecondColor, typeof(Color), null, System.Globalization.CultureInfo.CurrentCulture);
                            t2.ShowTitle();
                            // Freezing the tile and setting ChangePossible to false lock in the
                            // choice until a hold gesture cancels it or CheckTime rings it.
                            t2.IsFrozen = true;
                            picker.ChangePossible = false;
                            break;

                        case GenType.Now:

                            t1.Title = (string)this.hourConverter.Convert(addedAlarmType.Time, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
                            t1.Background = (SolidColorBrush)converter.Convert(app.SecondColor, typeof(Color), null, System.Globalization.CultureInfo.CurrentCulture);
                            t1.ShowTitle();
                            t1.IsFrozen = true;
                            picker.ChangePossible = false;
                            break;
                    }
                }
            }
            else
            {
                // With no scheduler alarm, a stored type is honoured only if idle detection is
                // disabled, because the page's own timer has to keep running to ring the alarm.
                if (SettingsWrapper.AlarmType != null && PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled)
                {
                    var converter = new HexToColorConverter();

                    switch (SettingsWrapper.AlarmType.Type)
                    {
                        case GenType.Future:

                            t2.Title = (string)this.hourConverter.Convert(addedAlarmType.Time, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
                            t2.Background = (SolidColorBrush)converter.Convert(app.SecondColor, typeof(Color), null, System.Globalization.CultureInfo.CurrentCulture);
                            t2.ShowTitle();
                            t2.IsFrozen = true;
                            picker.ChangePossible = false;

                            break;

                        case GenType.Now:
                            t1.Title = (string)this.hourConverter.Convert(addedAlarmType.Time, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
                            t1.Background = (SolidColorBrush)converter.Convert(app.SecondColor, typeof(Color), null, System.Globalization.CultureInfo.CurrentCulture);
                            t1.ShowTitle();
                            t1.IsFrozen = true;
                            picker.ChangePossible = false;

                            break;
                    }

                    // The first check comes 3,600,000 ms (one hour) after the timer is created,
                    // then every 240,000 ms (four minutes). Four minutes is less than CheckTime's
                    // ten-minute window, so a run of ticks that starts before the window cannot
                    // skip over it.
                    TimerCallback tcb = CheckTime;
                    // Create Timer
                    // dueTime -  to start firt time, period to check time to fire.
                    // A timer still running from an earlier visit keeps checking: no second one.
                    if (tim == null)
                        tim = new Timer(tcb, null, 60 * 60 * 1000, 240 * 1000);

                    // Staggers the reveal of the lock hints off the UI thread.
                    this.backroungWorker1 = new BackgroundWorker();
                    this.backroungWorker1.DoWork += backroungWorker1_DoWork;
                    this.backroungWorker1.RunWorkerAsync();
                }
                else
                {
                    picker.ChangePossible = true;
                }
            }

            // This runs whenever idle detection is disabled, whether or not an alarm is stored.
            if (PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled)
            {
                this.backroungWorker2 = new BackgroundWorker();
                this.backroungWorker2.DoWork += backroungWorker2_DoWork;
                this.backroungWorker2.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a worker thread. Each Sleep lasts 500 to 1999 ms, since Next excludes its upper
        /// bound. The control changes go through Dispatcher.BeginInvoke because controls may only
        /// be touched on the UI thread. The first step shows dontTurnoff and turn; the second
        /// reveals workLock.
        /// </summary>
        void backroungWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            Random r = new Random();

            System.Threading.Thread.Sleep(r.Next(500, 2000));

            this.Dispatcher.BeginInvoke(delegate()
            {
                this.dontTurnoff.Visibility = System.Windows.Visibility.Visible;
                turn0.Opacity = 0;
                this.turn.Visibility = System.Windows.Visibility.Visible;
                this.turn.Opacity = 1.0;
                this.showdontTurnoff.Begin();
            }
                            );

            System.Threading.Thread.Sleep(r.Next(500, 2000));

            this.Dispatcher.BeginInvoke(delegate()
            {
                this.workLock.Visibility = System.Windows.Visibility.Visible;
                this.showworkLock.Begin();
            }
                            );
        }

        /// <summary>
        /// Swaps turn for turn0 at once, then starts the dontTurnoff animation after a random delay
        /// of 500 to 1999 ms.
        /// </summary>
        void backroungWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(delegate()
            {
                this.turn.Visibility = System.Windows.Visibility.Collapsed;
                this.turn0.Visibility = System.Windows.Visibility.Visible;
                this.turn0.Opacity = 1.0;
                this.dontTurnoff.Visibility = System.Windows.Visibility.Visible;
            }
                         );

            Random r = new Random();
            System.Threading.Thread.Sleep(r.Next(500, 2000));

            this.Dispatcher.BeginInvoke(delegate()
            {
                this.showdontTurnoff.Begin();
            }
                         );
        }

        void CheckTime(object state)
        {
            // True when the current time is less than 5 minutes before or after the stored time;
            // CheckTime runs on a timer thread, not the UI thread.
            // Without a stored type (already rung or cancelled) it does nothing.
            if (SettingsWrapper.AlarmType != null && DateTime.Now - SettingsWrapper.AlarmType.Time > -tSpan && DateTime.Now - SettingsWrapper.AlarmType.Time < tSpan)
            {
                // The song is looked up on the timer thread before anything is posted to the UI
                // thread.
                var medLib = new MediaLibrary();

                // SongChosen's Album, Name and Artist are read inside the query, so a null value
                // there throws when the library has songs to compare.
                var so = SettingsWrapper.SongChosen;

                // Looks for the saved song by album, title and artist; if nothing matches, the
                // first song in the library is played instead.
                // With an empty library only the vibration is left.
                var songs = medLib.Songs.Where(c => c.Album.Name == so.Album && c.Name == so.Name && so.Artist == c.Artist.Name).ToList();

                if (songs.Count() == 0 && medLib.Songs.Count > 0)
                {
                    songs = new List<Song>() { medLib.Songs[0] };
                }

                // All changes to the page and shared state after the match happen on the UI
                // thread. AlarmType is read again inside this delegate.
                this.Dispatcher.BeginInvoke(delegate()
                {
                    // The volume is forced to full before playback, so the alarm is audible
                    // whatever the earlier level was.
                    MediaPlayer.Volume = 1.0f;
                    if (songs.Count > 0)
                        MediaPlayer.Play(songs.First());

                    // Disposing the timer here makes the alarm ring once rather than again on the
                    // next tick inside the window.
                    if (this.tim != null)
                    {
                        tim.Dispose();
                        tim = null;
                    }

                    this.hideworkLock.Begin();
                    this.imagerurnOut.Begin();
                    this.imagebatteryIn.Begin();
                    VibrateController vibrate = VibrateController.Default;
                    vibrate.Start(TimeSpan.FromMilliseconds(500));
                    picker.ChangePossible = true;
                    // Only reminders are removed here; this path is reached when there are no
                    // scheduler alarms to clear.
                    RemoveAllSetReminders(ref reminders);

                    // The tile is reset according to the stored type, so AlarmType is cleared only
                    // after this choice is made.
                    if (SettingsWrapper.AlarmType.Type == GenType.Future)
                    {
                        galareta2.Begin();
                        t2.Title = String.Empty;
                        t2.IsFrozen = false;
                    }
                    else
                    {
                        galareta.Begin();
                        t1.Title = String.Empty;
                        t1.IsFrozen = false;
                    }

                    SettingsWrapper.AlarmType = null;
                });

            }
        }


        /// <summary>
        /// In Online mode, leaving with Back drops the stored alarm type and its reminders. The
        /// tiles, the timer and any scheduler alarms are not touched.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (SettingsWrapper.RunType == RunningType.Online)
            {
                if (SettingsWrapper.AlarmType != null)
                {
                    SettingsWrapper.AlarmType = null;
                    RemoveAllSetReminders(ref reminders);
                }
            }

            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// This mirrors t1_Hold_1 for the "future" alarm on t2. The scheduler branch removes both
        /// alarms and reminders. The timer branch stops the page-driven alarm and removes the
        /// reminders.
        /// </summary>
        private void picker_Hold(object sender, GestureEventArgs e)
        {

            if (this.alarms.Count > 0 && SettingsWrapper.AlarmType != null && SettingsWrapper.AlarmType.Type == GenType.Future)
            {
                VibrateController vibrate = VibrateController.Default;
                vibrate.Start(TimeSpan.FromMilliseconds(200));
                galareta2.Begin();

                t2.Title = String.Empty;
                t2.IsFrozen = false;
                picker.ChangePossible = true;
                RemoveAllSetAlarms(ref alarms);
                RemoveAllSetReminders(ref reminders);

                SettingsWrapper.AlarmType = null;
            }
            else
                if (SettingsWrapper.AlarmType != null && SettingsWrapper.AlarmType.Type == GenType.Future && this.alarms.Count == 0)
                {
                    this.hideworkLock.Begin();
                    this.imagerurnOut.Begin();
                    this.imagebatteryIn.Begin();

                    if (this.tim != null)
                    {
                        tim.Dispose();
                        tim = null;
                    }

                    VibrateController vibrate = VibrateController.Default;
                    vibrate.Start(TimeSpan.FromMilliseconds(200));
                    galareta2.Begin();
                    t2.Title = String.Empty;
                    t2.IsFrozen = false;
                    picker.ChangePossible = true;

                    RemoveAllSetReminders(ref reminders);
                    SettingsWrapper.AlarmType = null;
                }
        }

        // PART TWO O SECOND PICKING \\



        private void t2_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // do some animation
            c2.Begin();
        }

        private void t3_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c3.Begin();
        }

        private void Grid_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c4.Begin();
        }

        /// <summary>
        /// Shows the lock popup and then slides it in.
        /// </summary>
        private void dontTurnoff_Tap(object sender, GestureEventArgs e)
        {
            lockPopup.Visibility = System.Windows.Visibility.Visible;
            wjazdlock.Begin();
        }

        private void workLock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // touch to make it die
            c5.Begin();
        }

        /// <summary>
        /// Collapses workLock only after its fade-out animation finishes, so the animation stays
        /// visible.
        /// </summary>
        private void hideworkLock_Completed(object sender, EventArgs e)
        {
            this.workLock.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void nolock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            this.c02.Begin();
        }

        private void nolock_Tap(object sender, GestureEventArgs e)
        {
            // The popup is collapsed in wyjazdlock_Completed, after the slide-out has played.
            wyjazdlock.Begin();
        }

        private void wyjazdlock_Completed(object sender, EventArgs e)
        {
            lockPopup.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // nolock_Tap does not read its arguments, so passing nulls is enough to reuse it.
            nolock_Tap(null, null);
        }

    }
}
