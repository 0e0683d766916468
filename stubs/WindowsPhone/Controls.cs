// Stand-in for the phone platform (Silverlight for Windows Phone 7.1): the controls, shapes, media,
// input, navigation and threading types that the app and its XAML use. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public ControlTemplate Template { get; set; }
    }

    public class ControlTemplate : FrameworkTemplate { }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get => content;
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren() => Only(content);
    }

    // Children of a panel or a map: each added element gets the owner as its parent.
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        internal override IEnumerable<FrameworkElement> LogicalChildren() => Children.OfType<FrameworkElement>();
    }

    public class StackPanel : Panel { }

    public class Grid : Panel { }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;

        public UIElement Child
        {
            get => child;
            set { child = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren() => Only(child);
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text starts as null in this stub, while Silverlight's TextBlock starts with an empty
        /// string.
        /// </summary>
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        /// <summary>
        /// Text is null here until typed or set, while Silverlight's TextBox starts with an empty
        /// string.
        /// </summary>
        public string Text { get; set; }

        // The phone's keyboard: the text is typed anew key by key, a key that KeyDown handles is not
        // inserted, and a TwoWay binding takes what was typed.
        internal void Type(string text)
        {
            Text = "";
            foreach (char c in text)
            {
                var e = new Input.KeyEventArgs(c >= '0' && c <= '9' ? 96 + c - '0' : c == '-' ? 189 : c == '.' ? 190 : char.ToUpperInvariant(c) < 128 ? char.ToUpperInvariant(c) : 0);
                RaiseKeyDown(e);
                if (!e.Handled) Text += c;
            }
            foreach (Binding b in Bindings.Where(b => b.Target.Name == "Text")) b.Write(Text);
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        // A tap raises Tap, then Click.
        internal void Press()
        {
            Toggle();
            RaiseTap();
            Click?.Invoke(this, new RoutedEventArgs());
        }

        internal virtual void Toggle() { }
    }

    public class Button : ButtonBase { }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;
        internal override void Toggle() => IsChecked = IsChecked != true;
    }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        internal override void Toggle()
        {
            if (Parent is Panel panel) foreach (RadioButton other in panel.Children.OfType<RadioButton>()) other.IsChecked = false;
            IsChecked = true;
        }
    }

    /// <summary>
    /// This stub has only Disabled, while Silverlight's enum also has Auto, Hidden and Visible.
    /// </summary>
    public enum ScrollBarVisibility { Disabled }

    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// This does nothing in this stub, while in Silverlight it sets the attached property that
        /// a ScrollViewer reads for its vertical scroll bar.
        /// </summary>
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility scrollBarVisibility) { }
    }

    /// <summary>
    /// These arguments carry no AddedItems or RemovedItems here, while Silverlight's arguments
    /// carry both.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        bool filling;
        internal List<FrameworkElement> Containers = new List<FrameworkElement>();

        public ItemsControl()
        {
            Items.CollectionChanged += (sender, e) => Generate();
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        public ItemContainerGenerator ItemContainerGenerator { get; }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set { itemTemplate = value; Generate(); }
        }

        // The items follow the source, and its changes where it is an observable collection.
        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += SourceChanged;
                SourceChanged(this, null);
                ItemsSourceSet();
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            filling = true;
            // Items gets a copy of the source and stays writable here, whereas Silverlight makes
            // Items read-only while ItemsSource is set and throws on changes to it.
            Items.Clear();
            if (itemsSource != null) foreach (object item in itemsSource) Items.Add(item);
            filling = false;
            Generate();
        }

        internal virtual void ItemsSourceSet() { }

        // An element is its own container; any other item gets a ListBoxItem (Content and DataContext
        // the item) holding an instance of ItemTemplate.
        internal virtual void Generate()
        {
            if (filling) return;
            // Every item that is not an element gets a ListBoxItem, even in a plain ItemsControl,
            // whereas Silverlight wraps such items in a ContentPresenter and only a ListBox uses
            // ListBoxItem.
            Containers = Items.Select(item => item as FrameworkElement
                ?? new ListBoxItem { Content = item, DataContext = item, Visual = (FrameworkElement)itemTemplate?.LoadContent() }).ToList();
            foreach (FrameworkElement container in Containers) Adopt(container);
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren() => Containers;
    }

    public class ItemContainerGenerator
    {
        readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromItem(object item)
        {
            int i = owner.Items.IndexOf(item);
            return i < 0 ? null : owner.Containers[i];
        }
    }

    public class Selector : ItemsControl
    {
        internal object Selected;

        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get => Items.Contains(Selected) ? Selected : null;
            set
            {
                if (Equals(value, SelectedItem)) return;
                Selected = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public int SelectedIndex
        {
            get => Items.IndexOf(SelectedItem);
            set => SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null;
        }
    }

    public class ListBox : Selector { }

    public class ListBoxItem : ContentControl
    {
        FrameworkElement visual;

        internal FrameworkElement Visual
        {
            get => visual;
            set { visual = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren() => visual != null ? Only(visual) : base.LogicalChildren();
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement { }

    public class Polygon : Shape { }
}

namespace System.Windows.Media
{
    public struct Color { }

    public static class Colors
    {
        /// <summary>
        /// Every colour here is the same empty value, unlike Silverlight, where Red and White carry
        /// their own ARGB values.
        /// </summary>
        public static Color Red => new Color();
        public static Color White => new Color();
    }

    public class Brush : DependencyObject { }

    // Nothing is drawn: the colour is not kept.
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { }
    }

    public class Transform : DependencyObject { }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        /// <summary>
        /// This gives the logical parent, whereas in Silverlight the visual parent can be a
        /// template part, such as a ContentPresenter, between an element and its logical parent.
        /// </summary>
        public static DependencyObject GetParent(DependencyObject reference) => (reference as FrameworkElement)?.Parent;
    }
}

namespace System.Windows.Media.Imaging
{
    // Keeps the image's address; nothing is loaded or drawn.
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(int platformKeyCode) { PlatformKeyCode = platformKeyCode; }
        public int PlatformKeyCode { get; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs { }

    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }

        public bool CanGoBack => frame.CanGoBack;
        public bool Navigate(Uri source) => frame.Navigate(source);
        public void GoBack() => frame.GoBack();
    }

    public sealed class NavigationContext
    {
        // "a=1&b" gives a = "1" and b = "".
        internal NavigationContext(string query)
        {
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                QueryString[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
}

namespace System.Windows.Threading
{
    // The UI thread's queue: what BeginInvoke queues, and the timers, run when the phone runs it.
    public class Dispatcher
    {
        readonly Collections.Concurrent.ConcurrentQueue<Action> queue = new Collections.Concurrent.ConcurrentQueue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        /// <summary>
        /// BeginInvoke returns nothing in this stub, while Silverlight's BeginInvoke returns a
        /// DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a) => queue.Enqueue(a);

        // Runs what is queued, and what that queues in turn; false when there was nothing.
        internal bool RunQueued()
        {
            bool ran = false;
            while (!PhoneHost.Closed && queue.TryDequeue(out Action a))
            {
                ran = true;
                PhoneHost.Guard(a);
            }
            return ran;
        }

        // Timers that are due tick in the order of their due times, the earliest started first.
        internal void RunTimers()
        {
            DispatcherTimer next;
            while (!PhoneHost.Closed && (next = Timers.Where(t => t.Due <= PhoneHost.Clock).OrderBy(t => t.Due).FirstOrDefault()) != null)
            {
                PhoneHost.Guard(next.RaiseTick);
                RunQueued();
            }
        }

        internal void Clear()
        {
            queue.Clear();
            Timers.Clear();
        }
    }

    public class DispatcherTimer
    {
        internal long Due;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = PhoneHost.Clock + (long)Interval.TotalMilliseconds;
            List<DispatcherTimer> timers = Deployment.Current.Dispatcher.Timers;
            if (!timers.Contains(this)) timers.Add(this);
        }

        public void Stop() => Deployment.Current.Dispatcher.Timers.Remove(this);

        internal void RaiseTick()
        {
            Due += (long)Interval.TotalMilliseconds;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
