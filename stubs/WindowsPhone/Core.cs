// Stands in for the Windows Phone platform (Silverlight core): dependency objects, the
// application, resources and the phone theme, the UI thread's dispatcher, message boxes.
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new value is carried here; Silverlight's event args also give OldValue and
        /// Property.
        /// </summary>
        public object NewValue { get; internal set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            Callback = propertyChangedCallback;
        }
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
    }

    public class DependencyProperty
    {
        internal string Name;
        internal Type PropertyType;
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, PropertyType = propertyType, Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        /// <summary>The UI thread's dispatcher when this object was made: an object of an ended run posts nowhere.</summary>
        readonly Dispatcher dispatcher = Dispatcher.Ui;
        /// <summary>Bindings by target property name; a local value set on a dependency property replaces its binding.</summary>
        internal readonly Dictionary<string, Data.BindingExpression> Bindings = new Dictionary<string, Data.BindingExpression>();

        public Dispatcher Dispatcher { get { return dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (!Data.BindingExpression.Updating)
                Bindings.Remove(dp.Name);
            object old = GetValue(dp);
            values[dp] = value;
            if (dp.Metadata.Callback != null && !Equals(old, value))
                dp.Metadata.Callback(this, new DependencyPropertyChangedEventArgs { NewValue = value });
        }
    }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public class ResourceDictionary : Dictionary<object, object>
    {
        internal bool FallsBackToTheme;

        /// <summary>Null for a missing key; the application's dictionary also answers the phone theme's keys.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                if (TryGetValue(key, out value))
                    return value;
                return FallsBackToTheme && key is string s && Theme.Resources.TryGetValue(s, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    /// <summary>The phone theme's resources; the accent follows what the host sets.</summary>
    internal static class Theme
    {
        internal static readonly Dictionary<string, object> Resources = new Dictionary<string, object>();

        internal static void Reset(Media.Color accent)
        {
            Resources.Clear();
            Resources["PhoneAccentColor"] = accent;
            Resources["PhoneAccentBrush"] = new Media.SolidColorBrush(accent);
            Resources["PhoneForegroundBrush"] = new Media.SolidColorBrush(Media.Colors.White);
            Resources["PhoneChromeBrush"] = new Media.SolidColorBrush(Media.Color.FromArgb(255, 0x1F, 0x1F, 0x1F));
            Resources["PhoneFontFamilyNormal"] = "Segoe WP";
            Resources["PhoneFontSizeNormal"] = 20.0;
            Resources["PhoneFontSizeLarge"] = 32.0;
            Resources["PhoneFontSizeExtraLarge"] = 42.667;
            foreach (var style in new[] { "PhoneTextNormalStyle", "PhoneTextTitle2Style", "PhoneTextLargeStyle", "PhoneTextSubtleStyle" })
                Resources[style] = style;
        }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            // The handled argument is dropped and there is no Handled property, unlike
            // Silverlight, where a handler that sets Handled keeps the app running; Dispatcher.Run
            // throws after raising the event either way.
            ExceptionObject = ex;
        }
        public Exception ExceptionObject { get; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary { FallsBackToTheme = true };
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Markup.XamlLoader.LoadComponent(component, resourceLocator);
        }

        internal void RaiseUnhandledException(Exception ex)
        {
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs(ex, false));
        }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>The host shows the text and answers OK.</summary>
    public static class MessageBox
    {
        /// <summary>
        /// Nothing is shown and the answer is always OK, whatever the buttons, unlike the phone,
        /// which waits for the user and can return Cancel.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Device.Report("message box: " + messageBoxText + " | " + caption.Replace("\r\n", " "));
            return MessageBoxResult.OK;
        }
    }

    /// <summary>Where the stand-in's devices (vibration, speaker, dialogs) report to the host.</summary>
    internal static class Device
    {
        internal static Action<string> Reported;

        internal static void Report(string line)
        {
            Reported?.Invoke(line);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Only stored: no frame rate counter is ever drawn, unlike the phone, which overlays one
        /// when this is true.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one UI thread: work queued with BeginInvoke and DispatcherTimer ticks run only while the
    /// host pumps it, on the host's thread. An exception there goes to
    /// Application.UnhandledException and then fails the run.
    /// </summary>
    public class Dispatcher
    {
        internal static Dispatcher Ui;
        readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal DateTime LastWork = DateTime.Now;

        /// <summary>
        /// Returns nothing, where Silverlight's BeginInvoke gives a DispatcherOperation; LastWork
        /// is what the host's Idle watches to tell when the queue has gone quiet.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
                LastWork = DateTime.Now;
            }
        }

        internal static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex)
            {
                Application.Current?.RaiseUnhandledException(ex);
                throw new UnhandledOnUiThreadException(ex);
            }
        }

        /// <summary>Runs queued work and due timers until <paramref name="done"/> says to stop.</summary>
        internal void Pump(Func<bool> done)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            try
            {
                while (true)
                {
                    Action next = null;
                    lock (queue)
                    {
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                            LastWork = DateTime.Now;
                        }
                    }
                    if (next != null)
                    {
                        Run(next);
                        continue;
                    }
                    foreach (var timer in Timers.ToArray())
                        timer.TickIfDue();
                    if (done())
                        return;
                    Thread.Sleep(5);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }

    /// <summary>Thrown out of the host's pump after an exception on the UI thread.</summary>
    public class UnhandledOnUiThreadException : Exception
    {
        public UnhandledOnUiThreadException(Exception inner) : base("Unhandled exception on the UI thread: " + inner.Message, inner) { }
    }

    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;

        internal DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            dispatcher.BeginInvoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public class DispatcherTimer
    {
        readonly Dispatcher dispatcher = Dispatcher.Ui;
        DateTime due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            due = DateTime.Now + Interval;
            if (!dispatcher.Timers.Contains(this))
                dispatcher.Timers.Add(this);
        }

        public void Stop()
        {
            dispatcher.Timers.Remove(this);
        }

        internal void TickIfDue()
        {
            if (DateTime.Now < due)
                return;
            due = DateTime.Now + Interval;
            Dispatcher.Run(() => Tick?.Invoke(this, EventArgs.Empty));
        }
    }
}
