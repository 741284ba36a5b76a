// Stands in for the Windows Phone platform (Silverlight media): colours, brushes, transforms, the
// visual tree helper and storyboards. Nothing is drawn; a storyboard sets each animation's end
// value on its target and then completes through the dispatcher.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 0xA9, 0xA9, 0xA9); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public abstract class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color)
        {
            Color = color;
        }
        public Color Color { get; set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    public abstract class Transform : DependencyObject { }

    public class TranslateTransform : Transform
    {
        public double Y { get; set; }
    }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty =
            DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

        public double TranslateX
        {
            get { return (double)GetValue(TranslateXProperty); }
            set { SetValue(TranslateXProperty, value); }
        }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return (reference as UIElement)?.VisualChildren.Count() ?? 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal string TargetName;
        internal string TargetProperty;
        public bool AutoReverse { get; set; }
        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The value the animation leaves on its target, or null when it leaves it as it was.</summary>
        internal virtual object EndValue { get { return null; } }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        internal NameScope Scope;
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.TargetName = name;
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.TargetProperty = path;
        }

        /// <summary>
        /// Each value jumps straight to its end, where Silverlight moves it over the animation's
        /// duration. Completed follows on the next dispatcher turn, not when that time has run out.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in Children)
            {
                object end = animation.EndValue;
                if (end == null)
                    continue;
                // Only the child's own TargetName is looked up, in the storyboard's Scope.
                // Silverlight also lets a child take a TargetName set on the storyboard itself,
                // which this stub ignores.
                object target = Scope?.Find(animation.TargetName)
                    ?? throw new InvalidOperationException("Cannot resolve TargetName " + animation.TargetName + ".");
                // "(UIElement.RenderTransform).(TranslateTransform.Y)" walks RenderTransform, then Y.
                var path = Regex.Matches(animation.TargetProperty, @"\(\w+\.(\w+)\)|(\w+)")
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
                for (int i = 0; i < path.Count - 1; i++)
                    target = target.GetType().GetProperty(path[i]).GetValue(target);
                XamlLoader.SetProperty(target, path[path.Count - 1], end);
            }
            Dispatcher.BeginInvoke(RaiseCompleted);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        internal override object EndValue { get { return AutoReverse ? From : To; } }
    }

    public class ColorAnimation : Timeline
    {
        public Color? To { get; set; }
        internal override object EndValue { get { return AutoReverse ? null : To; } }
    }

    public class DiscreteObjectKeyFrame : DependencyObject
    {
        public TimeSpan KeyTime { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("KeyFrames")]
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
        internal override object EndValue { get { return KeyFrames.OrderBy(k => k.KeyTime).LastOrDefault()?.Value; } }
    }
}
