// Stands in for the phone itself: the host that launches the app on the stand-in platform, passes
// the user's touches and keys to it, pumps its UI thread and shows the screen and the device's
// events. stubs/PhoneHost and the tests drive it.
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace PhoneStandIn
{
    public sealed class Phone
    {
        static readonly TimeSpan quiet = TimeSpan.FromMilliseconds(300);
        readonly Assembly app;
        readonly Dispatcher dispatcher = new Dispatcher();

        /// <summary>A phone with an empty scheduler and the default accent, for the app in <paramref name="app"/>.</summary>
        public Phone(Assembly app)
        {
            this.app = app;
            Dispatcher.Ui = dispatcher;
            Device.Reported = line =>
            {
                lock (Events)
                    Events.Add(line);
                Reported?.Invoke(line);
            };
            lock (ScheduledActionService.Actions)
                ScheduledActionService.Actions.Clear();
            lock (HubTileService.Tiles)
                HubTileService.Tiles.Clear();
            Theme.Reset(Color.FromArgb(255, 0x1B, 0xA1, 0xE2));
            SoundEffectInstance.Last = null;
            MediaPlayer.Stop();
            Events.Clear();
        }

        /// <summary>The device's events: vibrations, sounds, songs, message boxes, the app closing.</summary>
        public List<string> Events { get; } = new List<string>();
        public event Action<string> Reported;
        public bool Closed { get; private set; } = true;

        public PhoneApplicationPage Page { get { return PhoneApplicationFrame.Instance?.Content as PhoneApplicationPage; } }
        public IList<ScheduledAction> Alarms { get { return ScheduledActionService.GetActions<ScheduledAction>().ToList(); } }
        public string SoundPlaying { get { return SoundEffectInstance.Last?.State == SoundState.Playing ? SoundEffectInstance.Last.Name : null; } }
        public string SongPlaying { get { return MediaPlayer.State == MediaState.Playing ? MediaPlayer.Playing.Name : null; } }

        /// <summary>
        /// Starts the app: its settings are read back, App is constructed, its lifetime services
        /// start, Launching is raised, and the frame goes to the manifest's NavigationPage.
        /// </summary>
        public void Launch()
        {
            Application.Current = null;
            PhoneApplicationService.Current = null;
            PhoneApplicationFrame.Instance = null;
            IsolatedStorageSettings.ApplicationSettings.Reload();
            Closed = false;
            Do(() =>
            {
                try
                {
                    Activator.CreateInstance(app.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t)));
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                foreach (var service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>())
                    service.StartService(new ApplicationServiceContext());
                PhoneApplicationService.Current.RaiseLaunching();
                var task = XamlLoader.Read(app, "Properties/WMAppManifest.xml").Descendants().Single(e => e.Name.LocalName == "DefaultTask");
                PhoneApplicationFrame.Instance.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            });
        }

        /// <summary>Runs the UI thread for <paramref name="seconds"/>.</summary>
        public void Wait(double seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            dispatcher.Pump(() => DateTime.Now >= end);
        }

        /// <summary>Runs the UI thread until nothing has been queued on it for a moment.</summary>
        public void Idle()
        {
            dispatcher.Pump(() => DateTime.Now - dispatcher.LastWork > quiet);
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread, then until it is idle.</summary>
        public void Do(Action action)
        {
            if (Closed)
                throw new InvalidOperationException("The app is not running.");
            dispatcher.BeginInvoke(action);
            Idle();
        }

        /// <summary>The element named <paramref name="name"/> on the page, or inside item <paramref name="item"/> of its list.</summary>
        public T Find<T>(string name, int? item = null) where T : class
        {
            object found = null;
            if (item == null)
                found = Page?.FindName(name);
            else
                foreach (var list in Tree(Page).OfType<ListBox>().Where(l => l.Containers.Count > item))
                {
                    var root = Tree(list.Containers[item.Value]).OfType<FrameworkElement>().FirstOrDefault(e => e.Scope != null);
                    found = found ?? root?.FindName(name);
                }
            return found as T ?? throw new ArgumentException("No " + typeof(T).Name + " named " + name + (item == null ? "" : " in list item " + item) + " on " + Page?.GetType().Name + ".");
        }

        /// <summary>
        /// A tap at the centre of the named element: inside a Grid, whose children overlap, it lands
        /// on the topmost visible child.
        /// </summary>
        public void Tap(string name, int? item = null)
        {
            var element = Find<UIElement>(name, item);
            while (element is Grid grid && grid.Children.LastOrDefault(c => c.Visibility == Visibility.Visible) is UIElement top)
                element = top;
            Do(() => element.Touch(false));
        }

        public void Hold(string name, int? item = null)
        {
            var element = Find<UIElement>(name, item);
            Do(() => element.Touch(true));
        }

        /// <summary>Drags a slider to <paramref name="value"/>: Value, then ManipulationCompleted.</summary>
        public void Slide(string name, double value)
        {
            var slider = Find<RangeBase>(name);
            Do(() =>
            {
                slider.Value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));
                slider.RaiseManipulationCompleted();
            });
        }

        public void Choose(string name, int index)
        {
            var picker = Find<ListPicker>(name);
            Do(() => picker.SelectedIndex = index);
        }

        /// <summary>Picks a time on the time picker's page.</summary>
        public void Pick(int hour, int minute)
        {
            var page = Page as TimePickerPage ?? throw new InvalidOperationException("The time picker's page is not shown.");
            Do(() => page.Choose(new TimeSpan(hour, minute, 0)));
        }

        /// <summary>The back key: back a page, or the app closes when the back stack is empty.</summary>
        public void Back()
        {
            Do(() =>
            {
                if (PhoneApplicationFrame.Instance.BackKey())
                    return;
                PhoneApplicationService.Current.RaiseClosing();
                foreach (var service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>())
                    service.StopService();
                Closed = true;
                Device.Report("app closed");
            });
        }

        /// <summary>To the background: the page is left, then Deactivated.</summary>
        public void Deactivate()
        {
            Do(() =>
            {
                PhoneApplicationFrame.Instance.Leave();
                PhoneApplicationService.Current.RaiseDeactivated();
            });
        }

        /// <summary>Back from the background: Activated, then the page is navigated back to.</summary>
        public void Activate()
        {
            Do(() =>
            {
                PhoneApplicationService.Current.RaiseActivated();
                PhoneApplicationFrame.Instance.Return();
            });
        }

        /// <summary>The lock screen obscures the app.</summary>
        public void Lock()
        {
            Do(() => PhoneApplicationFrame.Instance.RaiseObscured());
        }

        /// <summary>The user's accent colour, as six hex digits; the app reads it when it is next activated.</summary>
        public void Accent(string rrggbb)
        {
            uint v = Convert.ToUInt32(rrggbb, 16);
            Theme.Reset(Color.FromArgb(255, (byte)(v >> 16), (byte)(v >> 8), (byte)v));
        }

        /// <summary>The page's visible elements with their names, texts, tile titles, list items, slider values and selections.</summary>
        public string Screen()
        {
            var text = new StringBuilder((Page?.GetType().Name ?? "(no page)") + Environment.NewLine);
            Describe(Page?.Content, text, 1);
            return text.ToString();
        }

        static IEnumerable<UIElement> Tree(UIElement e)
        {
            return e == null ? Enumerable.Empty<UIElement>() : new[] { e }.Concat(e.VisualChildren.SelectMany(Tree));
        }

        static void Describe(UIElement e, StringBuilder text, int depth)
        {
            if (e == null || e.Visibility == Visibility.Collapsed)
                return;
            string line = Line(e);
            if (line != null)
                text.Append(' ', 2 * depth++).AppendLine(line);
            if (e is ListBox list)
            {
                for (int i = 0; i < list.Containers.Count; i++)
                {
                    var texts = Tree(list.Containers[i]).Where(t => t.Visibility == Visibility.Visible).OfType<TextBlock>().Select(t => t.Text).ToList();
                    text.Append(' ', 2 * depth).Append("[" + i + "] ").Append(texts.Count > 0 ? string.Join(" | ", texts) : list.Containers[i].Content?.ToString())
                        .AppendLine(list.SelectedIndex == i ? " (selected)" : "");
                }
                return;
            }
            if (!(e is ListPicker))
                foreach (var child in e.VisualChildren)
                    Describe(child, text, depth);
        }

        static string Line(UIElement e)
        {
            string name = (e as FrameworkElement)?.Name;
            string named = e.GetType().Name + (name == null ? "" : " " + name);
            switch (e)
            {
                case HubTile tile:
                    return named + " \"" + tile.Title + "\" background " + tile.Background + (tile.IsFrozen ? " frozen" : "");
                case TextBlock block:
                    return block.Text == null && name == null ? null : named + " \"" + block.Text + "\"";
                case RangeBase range:
                    return named + " value " + range.Value;
                case TimePicker picker:
                    return named + (picker.ChangePossible ? "" : " locked");
                case ListPicker picker:
                    return named + " [" + string.Join(" | ", picker.Items.OfType<ContentControl>().Select(i => i.Content)) + "] selected " + picker.SelectedIndex;
                default:
                    return name == null && !(e is ListBox) ? null : named;
            }
        }
    }
}
