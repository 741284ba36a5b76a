// Stands in for the Windows Phone platform (Silverlight's XAML reader and data binding): builds a
// page's or the application's element tree from the XAML embedded in the app's assembly.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    internal static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Shapes"
        };
        static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        class Context
        {
            /// <summary>The page or application whose methods handle the events.</summary>
            public object Root;
            public NameScope Scope;
            /// <summary>The objects being built, outermost first, for resource lookups.</summary>
            public List<object> Ancestors = new List<object>();
            public List<BindingExpression> Bindings = new List<BindingExpression>();
        }

        internal static XElement Read(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new XamlParseException("No resource " + resource + " in " + assembly.GetName().Name + ".");
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>The type of a XAML file's x:Class, for navigation by path.</summary>
        internal static Type ClassOf(Assembly assembly, string resource)
        {
            return assembly.GetType((string)Read(assembly, resource).Attribute(X + "Class"), true);
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            string path = uri.OriginalString;
            int at = path.IndexOf(";component/", StringComparison.Ordinal);
            var root = Read(component.GetType().Assembly, at >= 0 ? path.Substring(at + 11) : path.TrimStart('/'));
            var ctx = new Context { Root = component, Scope = new NameScope(null) };
            if (component is FrameworkElement fe)
                fe.Scope = ctx.Scope;
            Populate(ctx, root, component);
            ctx.Bindings.ForEach(b => b.Activate());
        }

        static Type ResolveType(XName name, bool required)
        {
            Type type;
            lock (types)
            {
                if (!types.TryGetValue(name, out type))
                {
                    string ns = name.NamespaceName;
                    var namespaces = ns == Presentation ? PresentationNamespaces
                        : ns.StartsWith("clr-namespace:", StringComparison.Ordinal) ? new[] { ns.Substring(14).Split(';')[0] } : new string[0];
                    type = (from n in namespaces
                            from a in AppDomain.CurrentDomain.GetAssemblies()
                            let t = a.GetType(n + "." + name.LocalName)
                            where t != null
                            select t).FirstOrDefault();
                    types[name] = type;
                }
            }
            if (type == null && required)
                throw new XamlParseException("Unknown XAML type " + name + ".");
            return type;
        }

        static object Create(Context ctx, XElement el)
        {
            var type = ResolveType(el.Name, true);
            if (type != typeof(DataTemplate))
            {
                var obj = Activator.CreateInstance(type);
                Populate(ctx, el, obj);
                return obj;
            }
            // A template's content is built once per item, with its own name scope inside the
            // page's, and its handlers bound to the page.
            var content = el.Elements().Single();
            var ancestors = ctx.Ancestors.ToList();
            var template = new DataTemplate();
            template.Build = () =>
            {
                var inner = new Context { Root = ctx.Root, Scope = new NameScope(ctx.Scope), Ancestors = ancestors.ToList() };
                var root = (FrameworkElement)Create(inner, content);
                root.Scope = inner.Scope;
                inner.Bindings.ForEach(b => b.Activate());
                return root;
            };
            Register(ctx, el, template);
            return template;
        }

        static void Register(Context ctx, XElement el, object obj)
        {
            var name = (string)el.Attribute(X + "Name");
            if (name != null)
            {
                ctx.Scope.Register(name, obj);
                if (obj is FrameworkElement fe)
                    fe.Name = name;
            }
        }

        static void Populate(Context ctx, XElement el, object obj)
        {
            Register(ctx, el, obj);
            if (obj is Storyboard storyboard)
                storyboard.Scope = ctx.Scope;
            ctx.Ancestors.Add(obj);
            var type = obj.GetType();
            foreach (var attr in el.Attributes())
            {
                if (attr.IsNamespaceDeclaration || attr.Name.Namespace == X)
                    continue;
                string local = attr.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                {
                    // An attached property: set through the owner's static Set method, else dropped.
                    var owner = ResolveType(XName.Get(local.Substring(0, dot), attr.Name.Namespace == XNamespace.None ? Presentation : attr.Name.NamespaceName), false);
                    // An attached property whose owner type or static Set method cannot be found
                    // is dropped silently here, whereas Silverlight's XAML reader throws a
                    // XamlParseException.
                    var setter = owner?.GetMethod("Set" + local.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                    var attached = Evaluate(ctx, attr.Value);
                    setter?.Invoke(null, new[] { obj, Convert(attached, setter.GetParameters()[1].ParameterType) });
                    continue;
                }
                var ev = type.GetEvent(local);
                if (ev != null)
                {
                    var handler = ctx.Root.GetType().GetMethod(attr.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new XamlParseException(ctx.Root.GetType().Name + " has no method " + attr.Value + " for " + local + ".");
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, ctx.Root, handler));
                    continue;
                }
                var value = Evaluate(ctx, attr.Value);
                // An attribute that names no property of the type is skipped silently here,
                // whereas Silverlight's XAML reader throws a XamlParseException for an unknown
                // attribute.
                if (type.GetProperty(local) == null)
                    continue;
                if (value is Binding binding)
                    ctx.Bindings.Add(new BindingExpression(obj, local, binding, ctx.Ancestors.OfType<FrameworkElement>().LastOrDefault(), ctx.Scope));
                else
                    SetProperty(obj, local, value);
            }
            foreach (var child in el.Elements())
            {
                var parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                {
                    var content = type.GetCustomAttribute<ContentPropertyAttribute>(true)
                        ?? throw new XamlParseException(type.Name + " takes no content.");
                    AddTo(obj, content.Name, Create(ctx, child), child);
                    continue;
                }
                var owner = ResolveType(child.Name.Namespace + parts[0], false);
                var setter = owner?.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
                foreach (var item in child.Elements())
                {
                    if (owner != null && owner.IsInstanceOfType(obj) && type.GetProperty(parts[1]) != null)
                        AddTo(obj, parts[1], Create(ctx, item), item);
                    else if (setter != null)
                        setter.Invoke(null, new[] { obj, Create(ctx, item) });
                }
            }
            ctx.Ancestors.RemoveAt(ctx.Ancestors.Count - 1);
        }

        static void AddTo(object obj, string property, object child, XElement childElement)
        {
            var p = obj.GetType().GetProperty(property);
            var current = p.GetValue(obj);
            if (current is ResourceDictionary resources)
                resources[(string)childElement.Attribute(X + "Key") ?? (string)childElement.Attribute(X + "Name")] = child;
            else if (current is IList list && !p.PropertyType.IsInstanceOfType(child))
                list.Add(child);
            else
                SetProperty(obj, property, child);
        }

        /// <summary>Sets a property by name, converted to its type, through its dependency property when it has one.</summary>
        internal static void SetProperty(object target, string name, object value)
        {
            var type = target.GetType();
            var p = type.GetProperty(name);
            var converted = Convert(value, p.PropertyType);
            if (type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is DependencyProperty dp)
                ((DependencyObject)target).SetValue(dp, converted);
            else
                p.SetValue(target, converted);
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s)
            {
                if (under.IsEnum)
                    return Enum.Parse(under, s, true);
                if (under == typeof(Color))
                    return ParseColor(s);
                if (under.IsAssignableFrom(typeof(SolidColorBrush)))
                    return new SolidColorBrush(ParseColor(s));
                if (under == typeof(Uri))
                    return new Uri(s, UriKind.RelativeOrAbsolute);
                if (under == typeof(TimeSpan))
                    return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                if (under == typeof(double) && s == "Auto")
                    return double.NaN;
            }
            if (under == typeof(string))
                return value.ToString();
            return System.Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
        }

        static Color ParseColor(string s)
        {
            if (!s.StartsWith("#", StringComparison.Ordinal))
                return (Color)(typeof(Colors).GetProperty(s) ?? throw new XamlParseException("Unknown colour " + s + ".")).GetValue(null);
            string hex = s.Length == 7 ? "FF" + s.Substring(1) : s.Substring(1);
            uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        /// <summary>A plain value, or the result of {StaticResource} or {Binding}.</summary>
        static object Evaluate(Context ctx, string text)
        {
            if (!text.StartsWith("{", StringComparison.Ordinal))
                return text;
            if (text.StartsWith("{}", StringComparison.Ordinal))
                return text.Substring(2);
            string inner = text.Substring(1, text.Length - 2).Trim();
            int space = inner.IndexOf(' ');
            string kind = space < 0 ? inner : inner.Substring(0, space);
            var args = Split(space < 0 ? string.Empty : inner.Substring(space + 1));
            if (kind == "StaticResource")
                return FindResource(ctx, args[0]);
            // Only StaticResource and Binding are understood here, so other extensions Silverlight
            // accepts, such as TemplateBinding, throw.
            if (kind != "Binding")
                throw new XamlParseException("Unknown markup extension " + kind + ".");
            var binding = new Binding();
            foreach (var arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq < 0 || arg.IndexOf('{') >= 0 && arg.IndexOf('{') < eq)
                {
                    binding.Path = arg;
                    continue;
                }
                string key = arg.Substring(0, eq).Trim(), value = arg.Substring(eq + 1).Trim();
                if (value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
                    value = value.Substring(1, value.Length - 2);
                switch (key)
                {
                    case "Path": binding.Path = value; break;
                    case "ElementName": binding.ElementName = value; break;
                    case "Source": binding.Source = Evaluate(ctx, value); break;
                    case "Converter": binding.Converter = (IValueConverter)Evaluate(ctx, value); break;
                    case "StringFormat": binding.StringFormat = value; break;
                    // Binding properties Silverlight supports beyond these five, such as Mode,
                    // ConverterParameter or FallbackValue, throw here instead of being applied.
                    default: throw new XamlParseException("Unknown binding property " + key + ".");
                }
            }
            return binding;
        }

        /// <summary>Splits markup extension arguments on commas outside braces and quotes.</summary>
        static List<string> Split(string text)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '\'')
                    quoted = !quoted;
                else if (!quoted && c == '{')
                    depth++;
                else if (!quoted && c == '}')
                    depth--;
                if (c == ',' && depth == 0 && !quoted)
                {
                    parts.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            parts.Add(current.ToString().Trim());
            return parts.Where(p => p.Length > 0).ToList();
        }

        /// <summary>The element's resources, its ancestors', the page's, the application's, then the phone theme's.</summary>
        static object FindResource(Context ctx, string key)
        {
            object value;
            for (int i = ctx.Ancestors.Count - 1; i >= 0; i--)
            {
                var resources = (ctx.Ancestors[i] as FrameworkElement)?.Resources ?? (ctx.Ancestors[i] as Application)?.Resources;
                if (resources != null && resources.TryGetValue(key, out value))
                    return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            if (Theme.Resources.TryGetValue(key, out value))
                return value;
            throw new XamlParseException("Cannot find a resource with the key " + key + ".");
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public string ElementName { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// A one-way binding: follows INotifyPropertyChanged along its dotted path and, without Source
    /// or ElementName, the DataContext its element sees. Failures are silent, as on the phone.
    /// </summary>
    internal class BindingExpression
    {
        [ThreadStatic]
        internal static bool Updating;
        readonly object target;
        readonly string property;
        readonly Binding binding;
        readonly FrameworkElement anchor;
        readonly NameScope scope;
        readonly List<Action> unsubscribe = new List<Action>();

        internal BindingExpression(object target, string property, Binding binding, FrameworkElement anchor, NameScope scope)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
            this.anchor = anchor;
            this.scope = scope;
        }

        internal void Activate()
        {
            if (target is DependencyObject d)
                d.Bindings[property] = this;
            if (binding.Source == null && binding.ElementName == null && anchor != null)
                anchor.DataContextChanged += Refresh;
            Refresh();
        }

        void Refresh()
        {
            unsubscribe.ForEach(u => u());
            unsubscribe.Clear();
            BindingExpression current;
            if (target is DependencyObject d && (!d.Bindings.TryGetValue(property, out current) || current != this))
            {
                // A local value replaced this binding.
                if (anchor != null)
                    anchor.DataContextChanged -= Refresh;
                return;
            }
            try
            {
                object value = binding.Source ?? (binding.ElementName != null ? scope.Find(binding.ElementName) : anchor?.DataContext);
                foreach (var part in (binding.Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (value == null)
                        return;
                    if (value is INotifyPropertyChanged source)
                    {
                        string name = part;
                        PropertyChangedEventHandler handler = (s, e) =>
                        {
                            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                                Refresh();
                        };
                        source.PropertyChanged += handler;
                        unsubscribe.Add(() => source.PropertyChanged -= handler);
                    }
                    value = value.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(value);
                }
                // A null at the end of the path, or partway along it, leaves the target's current
                // value in place here, whereas a Silverlight binding writes null (or
                // TargetNullValue) to the target.
                if (value == null)
                    return;
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, target.GetType().GetProperty(property).PropertyType, null, CultureInfo.CurrentCulture);
                if (binding.StringFormat != null)
                    value = string.Format(CultureInfo.CurrentCulture, binding.StringFormat.Contains("{") ? binding.StringFormat : "{0:" + binding.StringFormat + "}", value);
                Updating = true;
                Markup.XamlLoader.SetProperty(target, property, value);
            }
            catch (Exception)
            {
                // Binding failures are silent, as on the phone.
            }
            finally
            {
                Updating = false;
            }
        }
    }
}
