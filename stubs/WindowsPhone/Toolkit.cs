// Stands in for the Windows Phone Toolkit (Microsoft.Phone.Controls.Toolkit) with the app's own
// changes to its copy of it, and for Artefact.Animation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class TransitionFrame : PhoneApplicationFrame { }

    public class GestureEventArgs : EventArgs { }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(UIElement sender)
        {
            Tap?.Invoke(sender, new GestureEventArgs());
        }
    }

    public static class GestureService
    {
        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            ((UIElement)obj).GestureListener = value;
        }
    }

    public class HubTile : Control
    {
        public HubTile()
        {
            lock (HubTileService.Tiles)
                HubTileService.Tiles.Add(new WeakReference<HubTile>(this));
        }

        public string Title { get; set; }
        public bool IsFrozen { get; set; }
        public string GroupTag { get; set; }

        /// <summary>Turns the tile to its title face; nothing is drawn here.</summary>
        public void ShowTitle() { }
    }

    public static class HubTileService
    {
        internal static readonly List<WeakReference<HubTile>> Tiles = new List<WeakReference<HubTile>>();

        public static void FreezeGroup(string group)
        {
            HubTile tile;
            lock (Tiles)
                foreach (var reference in Tiles)
                    if (reference.TryGetTarget(out tile) && tile.GroupTag == group)
                        tile.IsFrozen = true;
        }
    }

    public class ListPickerItem : ContentControl { }

    public class ListPicker : ItemsControl
    {
        int selectedIndex;

        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                    return;
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedItem == null ? new object[0] : new[] { SelectedItem }));
            }
        }
    }

    public class TimePicker : Control
    {
        /// <summary>The app's own change to the toolkit: while false a tap on the picker does nothing.</summary>
        public bool ChangePossible { get; set; } = true;

        /// <summary>A tap opens the time picker page, unless the app has locked the picker.</summary>
        internal override void OnTapped()
        {
            if (ChangePossible)
                (Application.Current.RootVisual as PhoneApplicationFrame)?.Navigate(
                    new Uri("/Microsoft.Phone.Controls.Toolkit;component/DateTimePickers/TimePickerPage.xaml", UriKind.Relative));
        }
    }
}

namespace Microsoft.Phone.Controls.Primitives
{
    /// <summary>The app's own change to the toolkit: the time chosen on the picker page.</summary>
    public static class SelectionResult
    {
        public static DateTime DTime { get; set; }
    }

    /// <summary>
    /// The picker's page. The app's own change to the toolkit: choosing a time sets DTime to
    /// today's date at that time and goes on to the bedtime list.
    /// </summary>
    public class TimePickerPage : PhoneApplicationPage
    {
        internal void Choose(TimeSpan time)
        {
            SelectionResult.DTime = DateTime.Today + time;
            NavigationService.Navigate(new Uri("/HourChooser.xaml?type=future", UriKind.Relative));
        }
    }
}

namespace Artefact.Animation
{
    public delegate double PercentHandler(double percent);

    public static class AnimationTransitions
    {
        public static readonly PercentHandler CubicEaseOut = p => 1 - Math.Pow(1 - p, 3);
    }

    /// <summary>An ease lands at once on its end value; nothing is drawn in between.</summary>
    public static class ArtefactAnimator
    {
        public static void AddEase(object target, DependencyProperty property, object to, double time, PercentHandler ease, double delay)
        {
            ((DependencyObject)target).SetValue(property, System.Windows.Markup.XamlLoader.Convert(to, property.PropertyType));
        }
    }
}
