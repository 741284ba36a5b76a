// Stands in for the Windows Phone platform (Silverlight elements and controls): the element tree,
// inherited DataContext, name scopes, touch input routed up the tree, and the controls the app's
// pages use. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;
        public Transform RenderTransform { get; set; }
        internal Microsoft.Phone.Controls.GestureListener GestureListener;

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>The visual children of an element with at most one child.</summary>
        internal static IEnumerable<UIElement> Only(UIElement child)
        {
            return child == null ? Enumerable.Empty<UIElement>() : new[] { child };
        }

        /// <summary>
        /// Empty: no measure or arrange pass runs, unlike Silverlight, where this brings sizes and
        /// positions up to date.
        /// </summary>
        public void UpdateLayout() { }

        /// <summary>The control's own response to a tap (a picker opening its page).</summary>
        internal virtual void OnTapped() { }

        internal IEnumerable<UIElement> SelfAndAncestors()
        {
            for (var e = this; e != null; e = (e as FrameworkElement)?.Parent as UIElement)
                yield return e;
        }

        /// <summary>
        /// A finger on this element: the list item under it is selected, then ManipulationStarted and
        /// Tap (or Hold) bubble from it to its ancestors, an attached GestureListener with them.
        /// </summary>
        internal void Touch(bool hold)
        {
            foreach (var item in SelfAndAncestors().OfType<ListBoxItem>())
                item.Owner?.Select(item);
            var started = new ManipulationStartedEventArgs();
            foreach (var e in SelfAndAncestors().ToList())
                e.ManipulationStarted?.Invoke(e, started);
            // These args carry no Handled flag, so no handler can stop a Tap or Hold from reaching
            // every ancestor, unlike the phone, where setting Handled ends the bubbling.
            var args = new GestureEventArgs();
            foreach (var e in SelfAndAncestors().ToList())
            {
                if (hold)
                {
                    e.Hold?.Invoke(e, args);
                    continue;
                }
                e.OnTapped();
                e.Tap?.Invoke(e, args);
                e.GestureListener?.RaiseTap(e);
            }
        }

        internal void RaiseManipulationCompleted()
        {
            var args = new ManipulationCompletedEventArgs();
            foreach (var e in SelfAndAncestors().ToList())
                e.ManipulationCompleted?.Invoke(e, args);
        }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        bool hasDataContext;
        DependencyObject parent;
        /// <summary>The name scope this element roots (a page's or a template's).</summary>
        internal NameScope Scope;
        /// <summary>Raised when the DataContext this element sees may have changed.</summary>
        internal event Action DataContextChanged;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public DependencyObject Parent
        {
            get { return parent; }
            internal set
            {
                parent = value;
                NotifyDataContextChanged();
            }
        }

        public object DataContext
        {
            get { return hasDataContext ? dataContext : (Parent as FrameworkElement)?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                NotifyDataContextChanged();
            }
        }

        internal void NotifyDataContextChanged()
        {
            DataContextChanged?.Invoke();
            foreach (var child in VisualChildren.OfType<FrameworkElement>())
                child.NotifyDataContextChanged();
        }

        public object FindName(string name)
        {
            foreach (var e in SelfAndAncestors().OfType<FrameworkElement>())
                if (e.Scope != null)
                    return e.Scope.Find(name);
            return null;
        }

        internal T Adopt<T>(T child) where T : UIElement
        {
            if (child is FrameworkElement fe)
                fe.Parent = this;
            return child;
        }
    }

    /// <summary>Names registered by XAML; a template's scope falls back to the page's.</summary>
    internal class NameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly NameScope outer;

        internal NameScope(NameScope outer)
        {
            this.outer = outer;
        }

        internal void Register(string name, object value)
        {
            names[name] = value;
        }

        internal object Find(string name)
        {
            object value;
            return name != null && names.TryGetValue(name, out value) ? value : outer?.Find(name);
        }
    }

    public class DataTemplate : DependencyObject
    {
        internal Func<UIElement> Build;

        public DependencyObject LoadContent()
        {
            return Build();
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }

    public class ManipulationStartedEventArgs : RoutedEventArgs { }

    public class ManipulationCompletedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Controls
{
    public class ElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal ElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, owner.Adopt(item));
        }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), new PropertyMetadata(null));

        public Panel()
        {
            Children = new ElementCollection(this);
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public ElementCollection Children { get; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child
        {
            get { return child; }
            set { child = Adopt(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren { get { return Only(child); } }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement { }

    /// <summary>Shows its content through its template; a non-element content becomes the DataContext.</summary>
    public class ContentPresenter : FrameworkElement
    {
        UIElement child;

        internal void Show(object content, DataTemplate template)
        {
            child = content == null ? null : template != null ? (UIElement)template.LoadContent() : content as UIElement;
            if (child != null)
                Adopt(child);
            if (!(content is UIElement))
                DataContext = content;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return Only(child); } }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;
        DataTemplate contentTemplate;
        internal readonly ContentPresenter Presenter = new ContentPresenter();

        public ContentControl()
        {
            Adopt(Presenter);
        }

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                OnContentChanged();
            }
        }

        public DataTemplate ContentTemplate
        {
            get { return contentTemplate; }
            set
            {
                contentTemplate = value;
                OnContentChanged();
            }
        }

        internal virtual void OnContentChanged()
        {
            Presenter.Show(content, contentTemplate);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return new[] { Presenter }; } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get { return content; }
            set { content = Adopt(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren { get { return Only(content); } }
    }

    public class ScrollViewer : ContentControl
    {
        readonly ScrollBar bar;

        public ScrollViewer()
        {
            bar = Adopt(new ScrollBar());
        }

        public double VerticalOffset { get; private set; }

        /// <summary>
        /// The offset is stored as given, with no clamping to the scrollable range as Silverlight
        /// does, and nothing moves.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = offset;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return new UIElement[] { bar, Presenter }; } }
    }

    public class ProgressBar : Control { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList addedItems)
        {
            AddedItems = addedItems;
        }
        public IList AddedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            Items.CollectionChanged += (s, e) => OnItemsChanged();
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        internal virtual void OnItemsChanged()
        {
            foreach (var item in Items.OfType<UIElement>())
                Adopt(item);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return Items.OfType<UIElement>(); } }
    }

    /// <summary>
    /// Items from Items or ItemsSource + ItemTemplate, each in a ListBoxItem, inside a ScrollViewer
    /// with a ScrollBar. SelectedItem is the ListBoxItem when items were added as ListBoxItems,
    /// else the data item.
    /// </summary>
    public class ListBox : ItemsControl
    {
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        readonly StackPanel host = new StackPanel();
        readonly ScrollViewer viewer;

        public ListBox()
        {
            viewer = Adopt(new ScrollViewer { Content = host });
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // Only the assignment rebuilds the items: later changes inside an observable
                // source are not followed, unlike Silverlight's ListBox, which updates on
                // CollectionChanged.
                itemsSource = value;
                OnItemsChanged();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                OnItemsChanged();
            }
        }

        /// <summary>
        /// A plain property: changing it, by code or by a tap through Select, raises no
        /// SelectionChanged, and this ListBox has no such event, unlike Silverlight's.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        internal IEnumerable<object> CurrentItems
        {
            get { return itemsSource != null ? itemsSource.Cast<object>() : Items; }
        }

        public object SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < CurrentItems.Count() ? CurrentItems.ElementAt(SelectedIndex) : null; }
        }

        internal IList<ListBoxItem> Containers
        {
            get { return host.Children.Cast<ListBoxItem>().ToList(); }
        }

        internal override void OnItemsChanged()
        {
            host.Children.Clear();
            foreach (var item in CurrentItems)
            {
                var container = item as ListBoxItem ?? new ListBoxItem { ContentTemplate = itemTemplate, Content = item };
                container.Owner = this;
                host.Children.Add(container);
            }
            if (SelectedIndex >= host.Children.Count)
                SelectedIndex = -1;
        }

        internal void Select(ListBoxItem item)
        {
            SelectedIndex = Containers.IndexOf(item);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return new[] { viewer }; } }
    }

    /// <summary>Its tree is Border > ContentControl > ContentPresenter > the template's root.</summary>
    public class ListBoxItem : ContentControl
    {
        readonly Border border;
        readonly ContentControl inner = new ContentControl();
        internal ListBox Owner;

        public ListBoxItem()
        {
            border = Adopt(new Border { Child = inner });
        }

        internal override void OnContentChanged()
        {
            inner.Presenter.Show(Content, ContentTemplate);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return new[] { border }; } }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ScrollBar : Control { }

    public class RangeBase : Control
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1.0;
        /// <summary>
        /// Value is not coerced into the Minimum to Maximum range and raises no ValueChanged,
        /// unlike Silverlight's RangeBase; Phone.Slide clamps before setting it.
        /// </summary>
        public double Value { get; set; }
    }

    public class Popup : FrameworkElement { }
}

namespace System.Windows.Controls
{
    public class Slider : RangeBase { }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement { }
    public class Polygon : FrameworkElement { }
}
