/*
 * Lists candidate times spaced by 90-minute sleep phases and, once one is tapped, stores the
 * choice, scheduling a system alarm in offline mode. OnNavigatedTo reads the "type" query value
 * into typ and then calls HourChooser_Loaded, which runs GenerateHours on a new thread. That
 * thread computes the times with Add or Remove and hands each list item to the Dispatcher, so rows
 * slide in one by one. Grid_Tap stores the tapped time in dTime and plays feedback, and
 * kolorek_Completed uses typ, dTime and SelectionResult.DTime to set the alarm, store AlarmType
 * and navigate away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;
using Artefact.Animation;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Devices;
namespace PhoneApp1
{
    public partial class HourChooser : PhoneApplicationPage, INotifyPropertyChanged
    {
        
        #region Notify
        /// <summary>
        /// Time of the tapped row: the alarm time in Now mode, and the FallAsleepTime and reminder
        /// time in Future mode.
        /// </summary>
        DateTime dTime;
        /// <summary>
        /// Prefix for the names of the alarm and reminder added to ScheduledActionService.
        /// </summary>
        string appName;
        private Color secondColor;
        /// <summary>
        /// Every set raises PropertyChanged, so XAML bound to it picks up the colour. The
        /// constructor assigns it before InitializeComponent.
        /// </summary>
        public Color SecondColor
        {
            get
            {
                return secondColor;
            }
            set
            {
                secondColor = value;
                OnPropertyChanged("SecondColor");

            }
        }
        #endregion

        #region Scrolliness
        
        #region Property dependent
            /// <summary>
            /// Setting this property scrolls the list, because the change callback passes the new
            /// value to _scrollViewer; its default is 0.0.
            /// </summary>
            public static readonly DependencyProperty ListBoxScrollOffsetProperty =
                    DependencyProperty.Register("ListBoxScrollOffset", typeof(double),
                                                    typeof(HourChooser), new PropertyMetadata(0.0,
                                                        new PropertyChangedCallback(OnListBoxScrollOffsetChanged)));
            public double ListBoxScrollOffset
            {
                get { return (double)GetValue(ListBoxScrollOffsetProperty); }
                set { SetValue(ListBoxScrollOffsetProperty, value); }
            }
        #endregion

        #region Variables
        /// <summary>
        /// Static, so it is shared by every instance of the page and can be read from the static
        /// callback. It is set in HourChooser_Loaded and must be set before ListBoxScrollOffset
        /// changes.
        /// </summary>
        static ScrollViewer _scrollViewer;
        /// <summary>
        /// Set from the query string in OnNavigatedTo; it selects Remove or Add for the times and
        /// how kolorek_Completed picks the alarm time.
        /// </summary>
        GenType typ;
        #endregion

        #region Functions
        /// <summary>
        /// Depth-first search in pre-order: each child is tested and then searched before its next
        /// sibling, so the first match in that order is returned. Returns null if no descendant
        /// matches.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
               where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private static void OnListBoxScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// The app's SecondColor hex string goes through HexToColorConv, which throws if the string
        /// does not start with six hex digits.
        /// </summary>
        public HourChooser()
        {
            this.appName = SettingsWrapper.AppName;
            string hColor = ((App)Application.Current).SecondColor;
            HexToColorConv hexCol = new HexToColorConv();
            SecondColor = (Color)hexCol.Convert(hColor, typeof(Color), null, System.Globalization.CultureInfo.CurrentCulture);
            InitializeComponent();
        }
        #endregion

        #region Loaded
        
        private void HourChooser_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing stops items from a previous visit from piling up. UpdateLayout builds the
            // list's template, so the ScrollViewer can be found below.
            lb.Items.Clear();
            lb.UpdateLayout();

             _scrollViewer = FindVisualChild<ScrollViewer>(lb);

             var scrollBar = FindVisualChild<ScrollBar>(_scrollViewer);

             Action doInThread = new Action(GenerateHours);


             // Generation runs off the UI thread because AddAndAnimHours sleeps 200 ms between
             // items; all list changes go through the Dispatcher.
             Thread thread = new Thread(doInThread.Invoke);
             thread.Start();  

               
        }

     



        /// <summary>
        /// Counts forward: start moves by the fall-asleep duration, then each phase adds 90
        /// minutes. Example: 22:00 with 15 minutes and 3 phases gives 23:45, 01:15 and 02:45, and
        /// start is left at 02:45.
        /// </summary>
        private void Add(ref DateTime start, int sleepphaseCount, ref List<DateTime> tempList)
        {
            start = start.AddMinutes(SettingsWrapper.FallAsleepDuration);

            for (int i = 0; i < sleepphaseCount; i++)
            {

                tempList.Add(start = start.AddHours(1).AddMinutes(30));
            }

        }

        /// <summary>
        /// Counts backward from start, less the fall-asleep duration, and adds a time only while
        /// the next 90-minute step back is still later than now. Example: wake-up 07:00, 15
        /// minutes, now 02:00 on the same day: 05:15, 03:45 and 02:15 are added, and 00:45 stops
        /// the loop, so fewer than sleepphaseCount times can come back.
        /// </summary>
        private void Remove(ref DateTime start, int sleepphaseCount, ref List<DateTime> tempList)
        {
           start = start.AddMinutes(-SettingsWrapper.FallAsleepDuration);
                  int i = 0;
                    DateTime it; 
                    it  = start;
              
                    while (i < sleepphaseCount && DateTime.Now <
                        it.AddHours(-1).AddMinutes(-30))
                    {
                        tempList.Add(start = start.AddHours(-1).AddMinutes(-30));
                        it = start;
                
                     
                        i++;
                    }
        }

        /// <summary>
        /// A custom delegate is needed because the Action types cannot take ref parameters like
        /// those of Add and Remove.
        /// </summary>
        delegate void MyAction(ref DateTime dT, int s, ref List<DateTime> tL);
        
        /// <summary>
        /// Runs on the background thread. The list is reversed, so Remove's times appear earliest
        /// first and Add's appear latest first. The loop always runs sleepphaseCount times with a
        /// 200 ms pause each, and the j &lt; tempList.Count check skips slots Remove did not fill.
        /// </summary>
        private void AddAndAnimHours(DateTime start, MyAction akcja)
        {
            List<DateTime> tempList = new List<DateTime>();
            int sleepphaseCount = SettingsWrapper.SleepPhasesCount;
            akcja(ref start, sleepphaseCount, ref tempList);
            tempList.Reverse();
            for(int i= 0; i < sleepphaseCount;i++)
            {
                // Copies the loop index so each queued lambda keeps its own value instead of
                // sharing i, which would have moved on by the time the Dispatcher runs it.
                int j = i;
                Action a = (() =>
               {
                   if (j < tempList.Count)
                   {
                       var template = lb.ItemTemplate;

                       // The item starts one list-width to the left and is eased to TranslateX 0,
                       // so it slides in from the left.
                       var item = new ListBoxItem
                       {
                           ContentTemplate = template,
                           Content = tempList[j],
                           RenderTransform = new CompositeTransform() { TranslateX = -lb.Width },
                       };
                       lb.Items.Add(item);
                       lb.UpdateLayout();
                       ArtefactAnimator.AddEase(item.RenderTransform, CompositeTransform.TranslateXProperty, 0, 1, AnimationTransitions.CubicEaseOut, 0);
                   }
               });
                Dispatcher.BeginInvoke(a);
                Thread.Sleep(200);
            }
           // An empty list, for example when even the first step back is already past, shows
           // popLista instead; ok_Tap closes it.
           if (tempList.Count == 0)
           {
               Dispatcher.BeginInvoke(() => { popLista.Visibility = Visibility.Visible; wjazd2.Begin(); });
           }

          
        }
  
        private void GenerateHours()
        {
            
            List<DateTime> sList = new List<DateTime>();
            switch(typ)
            {
                case GenType.Future:
                    // A chosen time earlier than now is moved to the next day, so 07:00 picked at
                    // 23:00 becomes 07:00 tomorrow. This is written back to the shared
                    // SelectionResult.DTime, which kolorek_Completed later uses as the alarm time.
                    Microsoft.Phone.Controls.Primitives.SelectionResult.DTime = DateTime.Now > Microsoft.Phone.Controls.Primitives.SelectionResult.DTime ? Microsoft.Phone.Controls.Primitives.SelectionResult.DTime.AddDays(1) : Microsoft.Phone.Controls.Primitives.SelectionResult.DTime;
                   AddAndAnimHours(Microsoft.Phone.Controls.Primitives.SelectionResult.DTime, Remove);
                    break;
                case GenType.Now:
                    // Now mode counts forward from the current moment.
                    AddAndAnimHours( DateTime.Now, Add);
       
                    break;
            } 
        }
        #endregion

        #region Loader events

        /// <summary>
        /// "now" selects Now mode and any other value selects Future mode; a missing "type" key
        /// leaves typ as it was.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string inputGenType = string.Empty;

            if (this.NavigationContext.QueryString.TryGetValue("type", out inputGenType))
            {
                if (inputGenType == "now")
                {
                    typ = GenType.Now;
                   
                }
                else
                {
                    // In bedtime mode, the previous page is dropped from the back stack, so going
                    // back skips over it; only on arrival, not on a return to this page.
                    if (e.NavigationMode == NavigationMode.New)
                        NavigationService.RemoveBackEntry();
                    typ = GenType.Future;
                }
            }

            // Called on every arrival, including returns, so the list is cleared and rebuilt each
            // time.
            HourChooser_Loaded(this, null);

            // In online mode, a lock prompt slides in: yeslock_Tap only dismisses it, and
            // nolock_Tap dismisses it and leaves the page.
            if (SettingsWrapper.RunType == RunningType.Online)
            {
                lockPopup.Visibility = Visibility.Visible;
                wjazdlock.Begin();
            }

          
        }

        #endregion

        #region Taps
        /// <summary>
        /// The sender's DataContext is the DateTime set as the item's Content. The walk from
        /// lb.SelectedItem through Border, ContentControl, ContentPresenter and Grid expects
        /// exactly that template shape and a selected item; otherwise a cast or GetChild fails.
        /// Nothing is scheduled here.
        /// </summary>
        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
           
           dTime = (DateTime)((Grid)sender).DataContext;
            ListBoxItem listBoxItem = (ListBoxItem)lb.SelectedItem;

            Border b1 = (Border)VisualTreeHelper.GetChild(listBoxItem, 0);

            ContentControl t1 = (ContentControl)VisualTreeHelper.GetChild(b1, 0);
            ContentPresenter cp = (ContentPresenter)VisualTreeHelper.GetChild(t1, 0);
            Grid i1 = (Grid)VisualTreeHelper.GetChild(cp, 0);
            VibrateController.Default.Start(TimeSpan.FromMilliseconds(200));

            Storyboard kolorek = i1.Resources["kolorek"] as Storyboard;
            kolorek.Begin();
        
        }
        #endregion
        
        #region INotify implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler evnt = PropertyChanged;
            if (evnt != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region kolorek
        /// <summary>
        /// In Future mode, the alarm fires at the chosen wake-up time and the tapped time is kept
        /// as FallAsleepTime; in Now mode, the tapped time itself is the alarm time. After the
        /// mode-specific work, Future mode checks NotifyVis, and both modes end by going back, or
        /// to MainPage with start=true when there is no back entry.
        /// </summary>
        private void kolorek_Completed(object sender, EventArgs e)
        {
            RunningType runningType = SettingsWrapper.RunType;
            Alarm alarm;
            switch (runningType)
            {
                case RunningType.Offline:
                   // The name is appName plus the current millisecond, a value from 0 to 999.
                   alarm = new Alarm(appName + DateTime.Now.Millisecond);

                    if (typ == GenType.Now)
                    {
                        alarm.BeginTime = dTime;
                    }
                    else
                    {
                        alarm.BeginTime = Microsoft.Phone.Controls.Primitives.SelectionResult.DTime;
                    }

                    alarm.Sound = new Uri(SettingsWrapper.SongPath, UriKind.Relative);
                    try
                    {
                        ScheduledActionService.Add(alarm);

                        // AlarmType is stored only after ScheduledActionService.Add succeeds.
                        SettingsWrapper.AlarmType = (typ == GenType.Future) ? new SetAlarmType() { Time = Microsoft.Phone.Controls.Primitives.SelectionResult.DTime, Type = typ, FallAsleepTime = dTime } : (new SetAlarmType() { Time = dTime, Type = typ });
                        
                      
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Any refusal, a time already past ("BNS") or another, gets a dialog and
                        // navigates away; nothing else is set.
                        var result = MessageBox.Show(PhoneApp1.AppResources.alarmError, PhoneApp1.AppResources.błąd + "\r\n \r\n" + ex.Message, MessageBoxButton.OK);

                        if (result == MessageBoxResult.OK)
                        {
                            if (NavigationService.CanGoBack)
                                NavigationService.GoBack();
                            else
                                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
                        }
                        // Returning here skips the notification step below, since the dialog has
                        // already navigated.
                        return;
                    }
                   
                  break;
                case RunningType.Online:

                    // In online mode, no system alarm is scheduled, and the screen is kept on.
                    SettingsWrapper.AlarmType = (typ == GenType.Future) ? new SetAlarmType() { Time = Microsoft.Phone.Controls.Primitives.SelectionResult.DTime, Type = typ, FallAsleepTime = dTime } : (new SetAlarmType() { Time = dTime, Type = typ });
                    // Idle detection is switched off for the whole app, not only this page.
                    PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
                  
                    break;
            }
                if (typ == GenType.Future)
                {
                    NotifyVisible nVis = SettingsWrapper.NotifyVis;
                    switch (nVis)
                    {
                        // The page stays until popUp is answered: TextBlock_Tap sets the reminder
                        // and leaves, and TextBlock_Tap_1 only leaves.
                        case NotifyVisible.Ask:
                            popUp.Visibility = Visibility.Visible;
                            wjazd.Begin();
                            break;
                        case NotifyVisible.Yes:
                            SetNotification();
                            if (NavigationService.CanGoBack)
                                NavigationService.GoBack();
                            else
                                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
                            break;
                        default:
                            if (NavigationService.CanGoBack)
                                NavigationService.GoBack();
                            else
                                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
                            break;
                    }
                }
                else
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    else
                        NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
                }
          
        }
        #endregion
        
        #region NOTIFY

        /// <summary>
        /// Adds a reminder at dTime, which in Future mode is the tapped time, not the alarm time. A
        /// refusal shows the same error dialog as the alarm and leaves the page.
        /// </summary>
        private void SetNotification()
        {
            try
            {
                    // Named apart from the alarm, which may be set in the same millisecond.
                    Reminder reminder = new Reminder(appName + "Reminder" + DateTime.Now.Millisecond);
                    reminder.Title = PhoneApp1.AppResources.notyfikacja;
                    reminder.BeginTime = dTime;
                    ScheduledActionService.Add(reminder);

           
            }
            catch (InvalidOperationException ex)
            {
                var result = MessageBox.Show(PhoneApp1.AppResources.alarmError, PhoneApp1.AppResources.błąd + "\r\n \r\n" + ex.Message, MessageBoxButton.OK);

                if (result == MessageBoxResult.OK)
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    else
                        NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
                }
            }
        }


        /// <summary>
        /// Yes in popUp: slides it out, adds the reminder, then leaves.
        /// </summary>
        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazd.Begin();
            SetNotification();
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
        }

        /// <summary>
        /// No in popUp: slides it out and leaves without a reminder.
        /// </summary>
        private void TextBlock_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazd.Begin();
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
        }
        /// <summary>
        /// Hides popUp once its slide-out ends.
        /// </summary>
        private void wyjazd_Completed(object sender, EventArgs e)
        {
            popUp.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps the page open, so a time can still be chosen in online mode.
        /// </summary>
        private void yeslock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazdlock.Begin();
        }

        private void nolock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazdlock.Begin();
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
        }

        /// <summary>
        /// Hides the lock prompt once its slide-out ends.
        /// </summary>
        private void wyjazdlock_Completed(object sender, EventArgs e)
        {
            lockPopup.Visibility = Visibility.Collapsed;
        }

        private void wjazdlock_Completed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each button starts its own press-feedback storyboard as soon as it is touched.
        /// </summary>
        private void yeslock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c01.Begin();
        }

        private void nolock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c02.Begin();
        }

        private void yes_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c1.Begin();
        }

        private void no_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c2.Begin();
        }

        private void ok_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c11.Begin();
        }

        /// <summary>
        /// Closes the empty-list notice and leaves the page.
        /// </summary>
        private void ok_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazd2.Begin();
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
        }
        #endregion
    }
}
