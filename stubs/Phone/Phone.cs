// The phone: a stand-in for a Windows Phone 7.1 device, not part of the app. It starts App as the
// phone does, shows the page as text after each command and takes typed taps (see README.md).
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;
using Kompas;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;

namespace Phone
{
    public class Phone
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        readonly TextReader input;
        readonly TextWriter output;

        public Phone(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        public PhoneApplicationPage Page => PhoneHost.Frame?.Page;
        public bool Closed => PhoneHost.Closed;

        public static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            new Phone(Console.In, Console.Out).Run();
        }

        public void Run()
        {
            Start();
            for (string line; !PhoneHost.Closed && (line = input.ReadLine()) != null;) Do(line);
        }

        // Power on: App is created, Launching raised and the frame taken to the manifest's start page.
        public void Start()
        {
            // The app always runs under the invariant culture here, whatever culture a device's
            // region settings would give.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = Invariant;
            PhoneHost.Reset();
            PhoneHost.Ask = Ask;
            PhoneHost.Guard(() =>
            {
                new App();
                PhoneApplicationService.Current.RaiseLaunching();
                XElement manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"));
                PhoneHost.Frame.Navigate(new Uri("/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage"), UriKind.Relative));
            });
            PhoneHost.Settle();
            output.WriteLine(Screen());
        }

        // One command; what it can't find on the screen is said, and nothing runs.
        public void Do(string line)
        {
            Action action;
            try
            {
                action = Parse(line.Trim().Split(' '));
            }
            catch (Exception e)
            {
                output.WriteLine("?? " + line + ": " + e.Message);
                return;
            }
            PhoneHost.Guard(action);
            PhoneHost.Settle();
            output.WriteLine(Screen());
        }

        Action Parse(string[] w)
        {
            string rest(int from) => string.Join(" ", w.Skip(from));
            double number(int i) => double.Parse(w[i], Invariant);
            switch (w[0])
            {
                case "tap": return Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : -1);
                case "type":
                    var box = (TextBox)Find(w[1]);
                    return () => box.Type(rest(2));
                case "bar":
                    ApplicationBar bar = PhoneHost.Picker == null ? Page?.ApplicationBar : null;
                    ApplicationBarMenuItem item = bar?.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(i => i.Text == rest(1))
                        ?? throw new ArgumentException("not on the app bar");
                    if (!item.IsEnabled) throw new ArgumentException("disabled");
                    return item.RaiseClick;
                case "hold":
                    FrameworkElement listItem = ((ItemsControl)Find(w[1])).Containers[int.Parse(w[2])];
                    MenuItem menuItem = OnScreen(listItem).Select(e => ContextMenuService.GetContextMenu(e)).Where(m => m != null)
                        .SelectMany(m => m.Items.OfType<MenuItem>()).FirstOrDefault(m => (string)m.Header == rest(3)) ?? throw new ArgumentException("no such menu item");
                    return menuItem.RaiseClick;
                case "back": return () =>
                {
                    if (PhoneHost.Picker != null) PhoneHost.Picker.Pick(-1);
                    else PhoneHost.Frame.BackKey();
                };
                case "gps":
                    GeoCoordinate fix = w[1] == "off" ? null : new GeoCoordinate(number(1), number(2)) { HorizontalAccuracy = w.Length > 3 ? number(3) : double.NaN };
                    return () => PhoneHost.Locate(fix);
                case "compass":
                    float yaw = (float)number(1);
                    return () => PhoneHost.Compass(yaw);
                case "wait":
                    double seconds = w.Length > 1 ? number(1) : 1;
                    return () => PhoneHost.Wait(seconds);
                case "quit": return PhoneHost.Close;
            }
            throw new ArgumentException("unknown command");
        }

        Action Tap(string name, int index)
        {
            FrameworkElement element = Find(name);
            if (element is Control control && !control.IsEnabled) throw new ArgumentException("disabled");
            switch (element)
            {
                case ListPicker picker when index >= 0 && index < picker.Items.Count: return () => picker.Pick(index);
                case Selector list when index >= 0:
                    FrameworkElement item = list.Containers[index];
                    return () =>
                    {
                        list.SelectedIndex = index;
                        if (list is ListBox) item.RaiseTap();
                    };
                case Map map when index >= 0: return map.Children.OfType<Pushpin>().ElementAt(index).RaiseTap;
                case ButtonBase button: return button.Press;
            }
            if (index >= 0) throw new ArgumentException("no items to tap");
            return element.RaiseTap;
        }

        // An element on the screen by its name; an unnamed button by its caption.
        FrameworkElement Find(string name) =>
            OnScreen(Root).FirstOrDefault(e => e.Name == name || e.Name == null && e is Button b && b.Content as string == name)
            ?? throw new ArgumentException("not on the screen");

        // Full screen, an open picker is all there is.
        static FrameworkElement Root => PhoneHost.Picker != null ? PhoneHost.Picker : PhoneHost.Frame?.Page?.Content as FrameworkElement;

        // The elements on the screen in tree order: collapsed ones and unselected pivot items are off it.
        static IEnumerable<FrameworkElement> OnScreen(FrameworkElement e)
        {
            if (e == null || e.Visibility == Visibility.Collapsed && e != PhoneHost.Picker) yield break;
            yield return e;
            foreach (FrameworkElement child in e is Pivot pivot ? new[] { pivot.SelectedItem as FrameworkElement } : e.LogicalChildren())
                foreach (FrameworkElement shown in OnScreen(child)) yield return shown;
        }

        static bool InListItem(FrameworkElement e)
        {
            for (var parent = e.Parent as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
                if (parent is ListBoxItem) return true;
            return false;
        }

        static string Where(GeoCoordinate g) => g == null || g.IsUnknown ? "-" : g.Latitude.ToString("0.00000", Invariant) + ", " + g.Longitude.ToString("0.00000", Invariant);

        // What an element shows, or null.
        static string Shows(FrameworkElement e) => e switch
        {
            TextBlock t => t.Text,
            TextBox t => "[" + t.Text + "]",
            ToggleSwitch t => (t.IsChecked == true ? "[x] " : "[ ] ") + t.Header + ": " + t.Content,
            ToggleButton t => (t.IsChecked == true ? "[x] " : "[ ] ") + t.Content,
            ButtonBase b => "(" + b.Content + ")" + (b.IsEnabled ? "" : " disabled"),
            Image i => (i.Source as BitmapImage)?.UriSource?.OriginalString,
            WebBrowser w => w.Html,
            Polygon p => (p.RenderTransform as RotateTransform)?.Angle.ToString("0", Invariant) + "°",
            Pivot p => string.Join(" | ", p.Items.OfType<PivotItem>().Select(i => i == p.SelectedItem ? "[" + i.Header + "]" : i.Header)),
            ListPicker p => p.Header + ": " + p.SelectedItem,
            ItemsControl => "",
            Map m => "centre " + Where(m.Center) + ", zoom " + m.ZoomLevel.ToString(Invariant) + ", " + m.Mode.GetType().Name,
            Pushpin p => "pushpin [" + ((Map)p.Parent).Children.OfType<Pushpin>().ToList().IndexOf(p) + "] " + Where(p.Location),
            MapShapeBase s => s.GetType().Name + " of " + (s.Locations?.Count ?? 0) + " points",
            _ => null
        };

        public string Screen()
        {
            if (PhoneHost.Crash != null) return "the app crashed: " + PhoneHost.Crash;
            if (PhoneHost.Closed) return "the app closed";
            var s = new StringBuilder("== " + Page?.GetType().Name + (PhoneHost.Picker != null ? ": " + PhoneHost.Picker.FullModeHeader : "") + " ==\n");
            foreach (FrameworkElement e in OnScreen(Root).Where(e => !InListItem(e)))
            {
                string text = e is ListBoxItem item
                    ? "  [" + ((ItemsControl)item.Parent).Containers.IndexOf(item) + "] " + (item.Visual == null ? item.Content : string.Join(" | ", OnScreen(item).Select(Shows).Where(t => !string.IsNullOrEmpty(t))))
                    : Shows(e);
                if (text != null && (e.Name != null || text.Length > 0)) s.Append(e.Name != null ? e.Name + ": " : "").AppendLine(text);
            }
            ApplicationBar bar = PhoneHost.Picker == null ? Page?.ApplicationBar : null;
            if (bar?.Buttons.Count > 0) s.AppendLine("bar: " + Bar(bar.Buttons));
            if (bar?.MenuItems.Count > 0) s.AppendLine("menu: " + Bar(bar.MenuItems));
            if (Page?.ProgressIndicator?.IsVisible == true) s.AppendLine("progress: " + Page.ProgressIndicator.Text);
            foreach (string notice in PhoneHost.Notices) s.AppendLine(notice);
            PhoneHost.Notices.Clear();
            return s.ToString();
        }

        static string Bar(System.Collections.IList items) =>
            string.Join(" | ", items.Cast<ApplicationBarMenuItem>().Select(i => i.Text + (i.IsEnabled ? "" : " (disabled)")));

        // An OK/Cancel message box waits for the next line: ok or cancel.
        bool Ask(string caption, string text)
        {
            output.WriteLine("message: " + caption + " " + text + " [ok/cancel]");
            return input.ReadLine()?.Trim() == "ok";
        }
    }
}
