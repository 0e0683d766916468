// Stand-in for the phone platform (Silverlight for Windows Phone 7.1): the System.Windows core that
// the app and its XAML use. Nothing is drawn and nothing is laid out.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone;

namespace System.Windows
{
    public class DependencyObject { }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Transform RenderTransform { get; set; }
        public event EventHandler<GestureEventArgs> Tap;
        public event KeyEventHandler KeyDown;

        // A tap bubbles from the element up through its parents, as a routed event does.
        internal void RaiseTap()
        {
            var e = new GestureEventArgs();
            for (DependencyObject d = this; d != null; d = (d as FrameworkElement)?.Parent)
                (d as UIElement)?.Tap?.Invoke(d, e);
        }

        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        bool ownDataContext;
        ResourceDictionary resources;
        internal Dictionary<string, object> NameScope;
        internal readonly List<Binding> Bindings = new List<Binding>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Style Style { get; set; }
        public DependencyObject Parent { get; private set; }
        public ResourceDictionary Resources => resources ??= new ResourceDictionary();
        public event RoutedEventHandler Loaded;

        // An element without a DataContext of its own takes its parent's.
        public object DataContext
        {
            get => ownDataContext ? dataContext : (Parent as FrameworkElement)?.DataContext;
            set { dataContext = value; ownDataContext = true; Refresh(); }
        }

        // Names are looked up in the nearest name scope: the page's, or a template instance's.
        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out object found) ? found : null;
            return null;
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren() { yield break; }

        internal static IEnumerable<FrameworkElement> Only(object child)
        {
            if (child is FrameworkElement element) yield return element;
        }

        internal void Adopt(object child)
        {
            if (!(child is FrameworkElement element)) return;
            element.Parent = this;
            element.Refresh();
        }

        // Reads every binding below this element again, as its DataContext may have changed.
        internal void Refresh()
        {
            foreach (Binding b in Bindings) b.Apply();
            foreach (FrameworkElement child in LogicalChildren()) child.Refresh();
        }

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
    }

    public class Style { }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class FrameworkTemplate
    {
        internal XElement Xaml;
        // The page or App whose XAML holds the template: its handlers and resources serve the content.
        internal object Root;
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => XamlReader.LoadTemplate(this);
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            // In this stub the accent brush has a default Color, while on the phone it has the
            // accent colour that the user chose.
            Resources.Add("PhoneAccentBrush", new SolidColorBrush(new Color()));
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) => XamlReader.Load(component, resourceLocator);

        internal bool Handles()
        {
            // In this stub the args carry no ExceptionObject, unlike Silverlight's, so a handler
            // can mark the exception handled but can't see which exception it was.
            var e = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            PhoneHost.MessageBox(caption, messageBoxText, button == MessageBoxButton.OKCancel) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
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
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Ink
{
    // Only imported by the app's files.
    internal static class Placeholder { }
}

namespace System.Windows.Media.Animation
{
    // Only imported by the app's files.
    internal static class Placeholder { }
}
