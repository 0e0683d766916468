// Stand-in for the phone platform: reads the app's XAML at run time, as Application.LoadComponent
// does on the phone: elements, names, resources, event handlers, property elements, StaticResource
// and Binding. Properties that the stand-in doesn't hold (fonts, margins, colours, grid rows) are
// left out, as nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal class XamlReader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Imaging" };
        static readonly Dictionary<XName, Type> Types = new Dictionary<XName, Type>();
        internal static readonly object NoValue = new object();

        readonly object root;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly List<object> open = new List<object>();

        XamlReader(object root)
        {
            this.root = root;
            open.Add(root);
        }

        internal static XElement Read(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name) ?? throw new InvalidOperationException("XAML: no " + name + " in " + assembly.GetName().Name))
                return XElement.Load(stream);
        }

        // "/Kompas;component/MainPage.xaml": the assembly, then the XAML embedded in it.
        internal static void Load(object component, Uri uri)
        {
            string s = uri.OriginalString;
            int i = s.IndexOf(";component/", StringComparison.Ordinal);
            XElement xaml = Read(Assembly.Load(s.Substring(1, i - 1)), s.Substring(i + 11));
            var reader = new XamlReader(component);
            if (component is FrameworkElement element) element.NameScope = reader.names;
            reader.Fill(component, xaml);
        }

        internal static DependencyObject LoadTemplate(FrameworkTemplate template)
        {
            var reader = new XamlReader(template.Root);
            var content = (FrameworkElement)reader.Build(template.Xaml);
            content.NameScope = reader.names;
            return content;
        }

        object Build(XElement element)
        {
            object o = Activator.CreateInstance(Resolve(element.Name));
            if (o is FrameworkTemplate template)
            {
                // A template keeps its XAML; each use makes the content anew.
                template.Xaml = element.Elements().FirstOrDefault();
                template.Root = root;
                string name = (string)element.Attribute(X + "Name");
                if (name != null) names[name] = template;
            }
            else Fill(o, element);
            return o;
        }

        static Type Resolve(XName name)
        {
            if (Types.TryGetValue(name, out Type type)) return type;
            IEnumerable<string> candidates = name.Namespace == Presentation
                ? PresentationNamespaces.Select(n => n + "." + name.LocalName)
                : new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName };
            type = (from c in candidates from a in AppDomain.CurrentDomain.GetAssemblies() select a.GetType(c)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("XAML: unknown element " + name);
            return Types[name] = type;
        }

        void Fill(object o, XElement element)
        {
            open.Add(o);
            Type type = o.GetType();
            foreach (XAttribute a in element.Attributes())
            {
                string n = a.Name.LocalName;
                // Attached properties such as Grid.Row are layout.
                if (a.IsNamespaceDeclaration || n.Contains('.')) continue;
                if (a.Name.Namespace == X)
                {
                    if (n != "Name") continue;
                    names[a.Value] = o;
                    if (o is FrameworkElement fe) fe.Name = a.Value;
                    continue;
                }
                EventInfo e = type.GetEvent(n);
                if (e != null) e.AddEventHandler(o, Handler(e.EventHandlerType, a.Value));
                else if (type.GetProperty(n) is PropertyInfo p && p.CanWrite) Set(o, p, a.Value);
            }
            foreach (XElement child in element.Elements())
            {
                string n = child.Name.LocalName;
                int dot = n.IndexOf('.');
                if (dot < 0)
                {
                    Add(o, type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>(true).Name), Build(child));
                    continue;
                }
                string property = n.Substring(dot + 1);
                if (property == "Resources")
                {
                    ResourceDictionary resources = Resources(o);
                    foreach (XElement r in child.Elements()) resources[(string)r.Attribute(X + "Key") ?? (string)r.Attribute(X + "Name")] = Build(r);
                    continue;
                }
                MethodInfo attached = Resolve(child.Name.Namespace + n.Substring(0, dot)).GetMethod("Set" + property, BindingFlags.Public | BindingFlags.Static);
                PropertyInfo target = type.GetProperty(property);
                foreach (XElement value in child.Elements())
                {
                    if (attached != null) attached.Invoke(null, new[] { o, Build(value) });
                    else if (target != null) Add(o, target, Build(value));
                }
            }
            open.RemoveAt(open.Count - 1);
        }

        // A collection property takes each child; any other property is set to it.
        static void Add(object o, PropertyInfo p, object value)
        {
            if (typeof(IList).IsAssignableFrom(p.PropertyType)) ((IList)p.GetValue(o)).Add(value);
            else p.SetValue(o, value);
        }

        Delegate Handler(Type type, string method)
        {
            MethodInfo m = root.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new InvalidOperationException("XAML: no handler " + method + " on " + root.GetType().Name);
            return Delegate.CreateDelegate(type, root, m);
        }

        void Set(object o, PropertyInfo p, string value)
        {
            if (!value.StartsWith("{", StringComparison.Ordinal))
            {
                object converted = Convert(value, p.PropertyType);
                if (converted != NoValue) p.SetValue(o, converted);
                return;
            }
            string[] parts = value.Trim('{', '}').Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            // In this stub any markup extension other than StaticResource and Binding, such as
            // {x:Null}, leaves the property unset, while the phone's parser applies it.
            if (parts[0] == "StaticResource")
            {
                object resource = FindResource(argument);
                // A theme resource (fonts, brushes, text styles) that the stand-in doesn't hold is left out.
                if (resource != null) p.SetValue(o, resource);
                else if (!argument.StartsWith("Phone", StringComparison.Ordinal)) throw new InvalidOperationException("XAML: no resource " + argument);
            }
            else if (parts[0] == "Binding")
            {
                var binding = new Binding { Element = (FrameworkElement)o, Target = p };
                foreach (string part in argument.Split(','))
                {
                    string s = part.Trim();
                    // Only TwoWay is told apart in this stub, so a Mode=OneTime binding still
                    // follows PropertyChanged, while Silverlight reads a OneTime binding just
                    // once.
                    if (s.StartsWith("Mode=", StringComparison.Ordinal)) binding.TwoWay = s == "Mode=TwoWay";
                    else if (s.Length > 0) binding.Path = s.StartsWith("Path=", StringComparison.Ordinal) ? s.Substring(5) : s;
                }
                binding.Element.Bindings.Add(binding);
                binding.Apply();
            }
        }

        // The element and those around it, then the page, then App.
        object FindResource(string key)
        {
            for (int i = open.Count - 1; i >= 0; i--)
                if (Resources(open[i]) is ResourceDictionary d && d.TryGetValue(key, out object found)) return found;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out object global) ? global : null;
        }

        static ResourceDictionary Resources(object o) => o is FrameworkElement element ? element.Resources : (o as Application)?.Resources;

        // A XAML text or a bound value, as the type of the property that takes it; NoValue where it can't be.
        internal static object Convert(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return t.IsValueType ? NoValue : null;
            if (t.IsInstanceOfType(value)) return value;
            if (t == typeof(string)) return value.ToString();
            if (t.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(value.ToString(), UriKind.RelativeOrAbsolute));
            if (!(value is string s)) return NoValue;
            try
            {
                if (t.IsEnum) return Enum.Parse(t, s);
                if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return NoValue;
            }
        }
    }
}

namespace System.Windows
{
    // A {Binding} on an element's property: reads its path from the element's DataContext and follows
    // the source's PropertyChanged; a TwoWay binding takes typed text back to the source.
    internal class Binding
    {
        internal FrameworkElement Element;
        internal PropertyInfo Target;
        internal string Path;
        internal bool TwoWay;
        object source;

        internal void Apply()
        {
            object context = Element.DataContext;
            if (!ReferenceEquals(context, source))
            {
                if (source is INotifyPropertyChanged old) old.PropertyChanged -= Changed;
                source = context;
                if (context is INotifyPropertyChanged now) now.PropertyChanged += Changed;
            }
            object value = Markup.XamlReader.Convert(Read(), Target.PropertyType);
            if (value != Markup.XamlReader.NoValue) Target.SetValue(Element, value);
        }

        // A path that the source lacks, or whose getter throws, gives nothing, as on the phone.
        object Read()
        {
            if (Path == null || source == null) return source;
            try
            {
                // In this stub the path is one property name, so a dotted path such as A.B finds
                // no property and gives null, while Silverlight follows every step of the path.
                return source.GetType().GetProperty(Path)?.GetValue(source);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Path || string.IsNullOrEmpty(e.PropertyName)) Apply();
        }

        internal void Write(object value)
        {
            PropertyInfo p = TwoWay && Path != null ? source?.GetType().GetProperty(Path) : null;
            object converted = p == null ? Markup.XamlReader.NoValue : Markup.XamlReader.Convert(value, p.PropertyType);
            if (converted != Markup.XamlReader.NoValue) p.SetValue(source, converted);
        }
    }
}
