// Stands in for the Windows Phone platform (Microsoft.Phone): the frame and its pages with
// navigation and the back stack, the application service and its lifetime events, the alarm
// scheduler, the vibration motor and the app's isolated storage settings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content, NavigationMode mode)
        {
            Uri = uri;
            Content = content;
            NavigationMode = mode;
        }
        public Uri Uri { get; }
        public object Content { get; }
        public NavigationMode NavigationMode { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class JournalEntry
    {
        internal PhoneApplicationPage Page;
        public Uri Source { get; internal set; }
    }

    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack { get { return frame.CanGoBack; } }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public JournalEntry RemoveBackEntry()
        {
            return frame.RemoveBackEntry();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class ObscuredEventArgs : EventArgs { }

    /// <summary>
    /// Navigates by XAML path and query string, through the dispatcher; the page type is that
    /// XAML's x:Class. The back stack keeps page instances.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        /// <summary>The application's frame, which the host navigates and sends the back key to.</summary>
        internal static PhoneApplicationFrame Instance;
        readonly Stack<JournalEntry> back = new Stack<JournalEntry>();
        internal readonly NavigationService Service;
        Uri current;

        public PhoneApplicationFrame()
        {
            Instance = Instance ?? this;
            Service = new NavigationService(this);
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;

        public bool CanGoBack { get { return back.Count > 0; } }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page;
                try
                {
                    page = Create(source);
                }
                catch (Exception ex)
                {
                    var failed = new NavigationFailedEventArgs { Uri = source, Exception = (ex as TargetInvocationException)?.InnerException ?? ex };
                    NavigationFailed?.Invoke(this, failed);
                    if (!failed.Handled)
                        throw failed.Exception;
                    return;
                }
                Show(source, page, NavigationMode.New);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("Cannot go back: the back stack is empty.");
            Dispatcher.BeginInvoke(() =>
            {
                if (back.Count == 0)
                    return;
                var entry = back.Pop();
                Show(entry.Source, entry.Page, NavigationMode.Back);
            });
        }

        /// <summary>The most recent back stack entry, removed; null when there is none.</summary>
        public JournalEntry RemoveBackEntry()
        {
            return back.Count == 0 ? null : back.Pop();
        }

        static PhoneApplicationPage Create(Uri source)
        {
            string path = source.OriginalString.Split('?')[0];
            if (path.EndsWith("/TimePickerPage.xaml", StringComparison.Ordinal))
                return new Primitives.TimePickerPage();
            var type = XamlLoader.ClassOf(Application.Current.GetType().Assembly, path.TrimStart('/'));
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        void Show(Uri source, PhoneApplicationPage page, NavigationMode mode)
        {
            var args = new NavigationEventArgs(source, page, mode);
            if (Content is PhoneApplicationPage old)
            {
                if (mode == NavigationMode.New)
                    back.Push(new JournalEntry { Source = current, Page = old });
                old.NavigatedFrom(args);
            }
            current = source;
            page.Frame = this;
            page.NavigationContext = new NavigationContext();
            string[] parts = source.OriginalString.Split('?');
            if (parts.Length > 1)
                foreach (var pair in parts[1].Split('&').Select(p => p.Split('=')))
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty;
            Content = page;
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
        }

        /// <summary>The back key: the page may cancel; else back, or false when the app closes.</summary>
        internal bool BackKey()
        {
            var e = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.BackKeyPress(e);
            if (e.Cancel)
                return true;
            if (!CanGoBack)
                return false;
            GoBack();
            return true;
        }

        /// <summary>The app goes to the background: its page is left for outside the app.</summary>
        internal void Leave()
        {
            (Content as PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), null, NavigationMode.New));
        }

        /// <summary>The app comes back: its page is navigated back to.</summary>
        internal void Return()
        {
            var args = new NavigationEventArgs(current, Content, NavigationMode.Back);
            Navigated?.Invoke(this, args);
            (Content as PhoneApplicationPage)?.NavigatedTo(args);
        }

        internal void RaiseObscured()
        {
            Obscured?.Invoke(this, new ObscuredEventArgs());
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        internal PhoneApplicationFrame Frame;

        public NavigationService NavigationService { get { return Frame?.Service; } }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    /// <summary>Declared in App.xaml; the host raises its lifetime events.</summary>
    public class PhoneApplicationService : IApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; internal set; }
        /// <summary>
        /// The value is only stored in this stub. On the phone, Disabled lets the app keep running
        /// under the lock screen.
        /// </summary>
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
        /// <summary>
        /// The value is only stored in this stub. On the phone, Disabled keeps the screen from
        /// locking while the app runs.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        void IApplicationService.StartService(ApplicationServiceContext context) { }
        void IApplicationService.StopService() { }

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            Name = name;
        }
        public string Name { get; }
        public DateTime BeginTime { get; set; }
    }

    public abstract class ScheduledNotification : ScheduledAction
    {
        protected ScheduledNotification(string name) : base(name) { }
        public string Title { get; set; }
    }

    public sealed class Alarm : ScheduledNotification
    {
        public Alarm(string name) : base(name) { }
        public Uri Sound { get; set; }
    }

    public sealed class Reminder : ScheduledNotification
    {
        public Reminder(string name) : base(name) { }
    }

    /// <summary>The phone's scheduler, kept by the host for its run.</summary>
    public static class ScheduledActionService
    {
        internal static readonly List<ScheduledAction> Actions = new List<ScheduledAction>();

        public static void Add(ScheduledAction action)
        {
            lock (Actions)
            {
                if (action.BeginTime < DateTime.Now)
                    throw new InvalidOperationException("BNS Error: The action's BeginTime is in the past.");
                if (Actions.Any(a => a.Name == action.Name))
                    throw new InvalidOperationException("An action named " + action.Name + " is already scheduled.");
                Actions.Add(action);
            }
        }

        public static ScheduledAction Find(string name)
        {
            lock (Actions)
                return Actions.FirstOrDefault(a => a.Name == name);
        }

        public static void Remove(string name)
        {
            lock (Actions)
            {
                var action = Actions.FirstOrDefault(a => a.Name == name)
                    ?? throw new InvalidOperationException("No action named " + name + " is scheduled.");
                Actions.Remove(action);
            }
        }

        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            lock (Actions)
                return Actions.OfType<T>().ToList();
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask { }
}

namespace Microsoft.Devices
{
    /// <summary>The vibration motor: the host records each start.</summary>
    public sealed class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        /// <summary>
        /// The duration is reported with no range check and nothing vibrates. The phone throws
        /// ArgumentOutOfRangeException for a negative duration or one over five seconds.
        /// </summary>
        public void Start(TimeSpan duration)
        {
            Device.Report("vibrate " + duration.TotalMilliseconds + " ms");
        }

    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings dictionary. Save writes it to settings.json in the app's isolated storage
    /// folder (PHONEAPP1_ISOLATED_STORAGE, by default ~/.phoneapp1/IsolatedStorage); the host
    /// reads it back at each start.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings()
        {
            Reload();
        }

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        internal static string File
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PHONEAPP1_ISOLATED_STORAGE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phoneapp1", "IsolatedStorage");
                return Path.Combine(folder, "settings.json");
            }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            lock (values)
                values.Add(key, value);
        }

        /// <summary>Each value is written with its type, so the app's own types read back as themselves.</summary>
        public void Save()
        {
            // Values go through System.Text.Json with public fields included, where the phone uses
            // DataContractSerializer. A type whose state sits in private members marked DataMember
            // is therefore saved here without that state.
            var entries = new Dictionary<string, string[]>();
            lock (values)
                foreach (var pair in values)
                    entries[pair.Key] = pair.Value == null ? new string[0] : new[]
                    {
                        pair.Value.GetType().FullName + ", " + pair.Value.GetType().Assembly.GetName().Name,
                        JsonSerializer.Serialize(pair.Value, pair.Value.GetType(), json)
                    };
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(entries));
        }

        internal void Reload()
        {
            lock (values)
            {
                values.Clear();
                if (!System.IO.File.Exists(File))
                    return;
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)))
                    values[pair.Key] = pair.Value.Length == 0 ? null : JsonSerializer.Deserialize(pair.Value[1], Type.GetType(pair.Value[0], true), json);
            }
        }
    }
}
