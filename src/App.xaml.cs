using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;

namespace PhoneApp1
{
    public partial class App : Application , INotifyPropertyChanged
    {
        public DateTime FallAsleepTime { get; set; }
        public string AppName { get; set; }
        public int FallAsleepDuration { get; set; }

        /// <summary>
        /// Behaviour of the Program upon Starting
        /// </summary>
        RunningType runType;

        public RunningType RunType
        {
            get { return runType; }
            set {
                runType = value;
            }
        }

        /// <summary>
        /// How often the sleepcycle should be repeated before waking up
        /// </summary>
        private int sleepPhaseCount = 7;                                                                //7 *90 = 630
       /// <summary>
       /// Each phase is 90 minutes, so the default of 7 gives 630 minutes of sleep.
       /// </summary>
       public int SleepPhasesCount
        {
            get { return sleepPhaseCount; }
            set { sleepPhaseCount = value; }
        }

        /// <summary>
        /// Shows wether sleep cycles or the target wakeup time should be set
        /// </summary>
        public SetAlarmType AlarmType { get; set; }

        private string firstColor;

        public string FirstColor
        {
            get { return firstColor; }
            // Raises PropertyChanged so that anything bound to the colour strings, usually through
            // HexToColorConverter, redraws when the accent changes.
            set { firstColor = value;
            OnPropertyChanged("FirstColor");}
        }

        private string secondColor;

        public string SecondColor
        {
            get { return secondColor; }
            set { secondColor = value;
            OnPropertyChanged("SecondColor");}
        }

        private string thirdColor;

        public string ThirdColor
        {
            get { return thirdColor; }
            set { thirdColor = value;
            OnPropertyChanged("ThirdColor");}
        }
        
        /// <summary>
        /// Default Constructor for the singleton to make it globally accessible as application
        /// </summary>
        public App()
        {
            UnhandledException += Application_UnhandledException;               

            // Standard-XAML-Initialisierung
            InitializeComponent();

            // Phone-spezifische Initialisierung
            InitializePhoneApplication();

            if (Debugger.IsAttached)
            {
                // Zähler für die Framedatenrate im Debugmodus ausblenden.
                Application.Current.Host.Settings.EnableFrameRateCounter = false;
                // Verhindern Sie, dass im Debugmodus das App-Idle-Refektion-Abbild angezeigt wird.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            
        }
        /// <summary>
        /// Updates the first and second color according to the accent color, used to recolor the wallpaper
        /// and several elements
        /// </summary>
        void UpdateColors()
        {
            // Reads the current accent colour from the platform resources, so the colours always
            // track whatever accent the user picked.
            Color color = (Color)App.Current.Resources["PhoneAccentColor"];

            // Bytes are formatted as uppercase hex without padding, so values below 16 come out as
            // a single digit and need padding below.
            string firstVal = color.R.ToString("X");
            string secondVal = color.G.ToString("X");
            string thirdVal = color.B.ToString("X");

            // Each channel is padded to two digits so the joined string is always six characters;
            // for example R=0x1B, G=0xA1, B=0xE2 gives "1BA1E2", which matches the dictionary keys
            // and what HexToColorConverter expects.
            if (firstVal.Length == 1)
            {
                firstVal = "0" + firstVal;
            }
            if (secondVal.Length == 1)
            {
                secondVal = "0" + secondVal;
            }
            if (thirdVal.Length == 1)
            {
                thirdVal = "0" + thirdVal;
            }

            string s = firstVal + secondVal + thirdVal;
            // Keys are matched case-sensitively, so this only hits because both the keys and the
            // "X" format are uppercase.
            if (ColorResources.Colors.ContainsKey(s))
            {
                FirstColor = s;
                SecondColor = ColorResources.Colors[s].DarkColor;

            }
            else
            {
                // For an accent without an entry, the accent itself is kept as the first colour
                // and the grey shade of the "1BA1E2" entry, "999999", is used as the background.
                FirstColor = s;
                SecondColor = ColorResources.Colors["1BA1E2"].GreyColor;
 
            }
        }


        // Code, der beim Starten der Anwendung ausgeführt wird (z. B. über das Startmenü)
        // Dieser Code wird nicht beim erneuten Aktivieren der Anwendung ausgeführt.
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Colours are refreshed both on launch and on activation because the user may change
            // the accent colour while the app is in the background.
            UpdateColors();
        }

        // Code, der beim Aktivieren der Anwendung (in den Vordergrund geholt) ausgeführt wird.
        // Dieser Code wird nicht beim ersten Starten der Anwendung ausgeführt.
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {  
            UpdateColors();
        }

        // Code, der beim Deaktivieren der Anwendung (im Hintergrund) ausgeführt wird."
        // Dieser Code wird nicht beim Schließen der Anwendung ausgeführt.
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code, der ausgeführt wird, wenn die Anwendung beendet wird (z. B. wenn der Benutzer ZURÜCK drückt).
        // Dieser Code wird nicht ausgeführt, wenn die Anwendung im Hintergrund geschlossen wird.
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        List<Reminder> GetAllReminders()
        {
            string AppName = SettingsWrapper.AppName;
            // Reminders are matched by a substring of their name, so any reminder whose name
            // contains the app name counts as one of ours, and an app name that is empty would
            // match all of them.
            return  ScheduledActionService.GetActions<Reminder>().Where(b => b.Name.Contains(AppName)).ToList();
        }

        void RemoveAllSetReminders(ref List<Reminder> alarms)
        {
            // Each reminder is removed from the scheduler by name before the local list is
            // cleared, so the list and the scheduler end up agreeing.
            for (int i = 0; i < alarms.Count; i++)
            {
                ScheduledActionService.Remove(alarms[i].Name);
            }
            alarms.Clear();
        }
        // Code, der bei Navigationsfehlern ausgeführt wird
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Fehler bei der Navigation: Debugger starten
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code, der ausgeführt wird, wenn eine unerwartete Ausnahme eintritt
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // Unerwartete Ausnahme: Debugger starten
                Debugger.Break();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        public PhoneApplicationFrame RootFrame { get; private set; }

        // Nicht ändern: Zusätzlicher Initialisierungscode



        private bool phoneApplicationInitialized = false;

        // Dieses Code fügt die Visual Studio-Hostanwendung nicht ein. Ändern Sie
        // keinesfalls den Code in dieser Methode!
        private void InitializePhoneApplication()
        {
            // Guards against running the frame setup twice, which would attach the handlers twice.
            if (phoneApplicationInitialized)
                return;

            // Rahmen zur Navigation erstellen, jedoch noch nicht RootVisual zuordnen
            RootFrame = new TransitionFrame();
            // RootVisual is only assigned after the first navigation, which keeps the splash
            // screen visible until the first page is ready.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.Obscured += RootFrame_Obscured;


            // Behandeln von Navigationsfehlern
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;


            // With idle detection enabled, the app is suspended when the phone locks rather than
            // kept running under the lock screen.
            PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Enabled;

            // Sicherstellen, dass keine weitere Initialisierung stattfindet
            phoneApplicationInitialized = true;
        }

        void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            // Freezes the hub tiles in the "tiles" group while the frame is obscured, for example
            // by a lock screen or a call, so they stop animating in the background.
            HubTileService.FreezeGroup("tiles");
        }

        // Dieses Code fügt die Visual Studio-Hostanwendung nicht ein. Ändern Sie
        // keinesfalls den Code in dieser Methode!
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Hauptvisual festlegen, um den Rahmen zuzuordnen.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Handler aus dem Rahmen entfernen, bis er nicht mehr benötigt wird
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
