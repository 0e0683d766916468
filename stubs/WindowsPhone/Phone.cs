// Stand-in for the phone platform (Windows Phone 7.1 and its toolkit): the frame and pages, pivot,
// picker, context menu, maps, application bar, tray, browser task and background transfers that the
// app uses. Nothing is drawn; the phone program (stubs/Phone) shows the page as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

#pragma warning disable CS0067 // events that the phone raises in states it doesn't play (zoom gestures, tombstoning, failed navigation)

namespace Microsoft.Phone.Controls
{
    // The frame that App creates is the phone's: pages are made from their XAML's x:Class.
    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame() { PhoneHost.Frame = this; }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack => backStack.Count > 0;
        internal PhoneApplicationPage Page => Content as PhoneApplicationPage;

        // Navigation runs once the handler that asked for it has returned, as on the phone.
        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Open(source));
            return true;
        }

        public void GoBack() => Deployment.Current.Dispatcher.BeginInvoke(Back);

        void Open(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            System.Reflection.Assembly app = Application.Current.GetType().Assembly;
            // A page whose XAML is not found throws here and NavigationFailed is never raised in
            // this stub, while the phone's frame raises NavigationFailed for a navigation that
            // fails.
            XElement xaml = XamlReader.Read(app, parts[0].TrimStart('/'));
            var page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType((string)xaml.Attribute(XamlReader.X + "Class"), true));
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : "");
            page.NavigationService = new NavigationService(this);
            if (Page != null) { Page.NavigatedFrom(new NavigationEventArgs()); backStack.Push(Page); }
            Show(page);
        }

        void Show(PhoneApplicationPage page)
        {
            var e = new NavigationEventArgs();
            Content = page;
            page.NavigatedTo(e);
            page.RaiseLoaded();
            Navigated?.Invoke(this, e);
        }

        // Back returns to the same page instance; from the first page it leaves the app.
        internal void Back()
        {
            Page.NavigatedFrom(new NavigationEventArgs());
            if (backStack.Count == 0) PhoneHost.Close();
            else Show(backStack.Pop());
        }

        internal void BackKey()
        {
            var e = new CancelEventArgs();
            Page.BackKeyPress(e);
            if (!e.Cancel) Back();
        }

        internal void Reenter() => Show(Page);
    }

    public class TransitionFrame : PhoneApplicationFrame { }

    public class PhoneApplicationPage : ContentControl
    {
        internal ProgressIndicator ProgressIndicator;

        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
        internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
        internal void BackKeyPress(CancelEventArgs e) => OnBackKeyPress(e);
    }

    // The first item is selected without SelectionChanged.
    public class Pivot : Selector
    {
        internal override void Generate()
        {
            base.Generate();
            if (SelectedItem == null && Items.Count > 0) Selected = Items[0];
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class WebBrowser : Control
    {
        internal string Html;
        public void NavigateToString(string html) => Html = html;
    }

    public class ToggleSwitch : ToggleButton
    {
        public object Header { get; set; }
    }

    public enum ExpansionMode { ExpansionAllowed, FullScreenOnly }

    public class ListPicker : Selector
    {
        public object Header { get; set; }
        public object FullModeHeader { get; set; }
        public ExpansionMode ExpansionMode { get; set; }

        internal override void ItemsSourceSet() => SelectedIndex = 0;

        // Full screen, as the toolkit's picker page: the phone shows the items until one is picked.
        public void Open() => PhoneHost.Picker = this;

        // A pick selects the item (none on Back); leaving the full screen returns to the page.
        internal void Pick(int index)
        {
            if (index >= 0) SelectedIndex = index;
            if (PhoneHost.Picker != this) return;
            PhoneHost.Picker = null;
            PhoneHost.Frame.Reenter();
        }
    }

    public class ContextMenu : ItemsControl { }

    public static class ContextMenuService
    {
        static readonly ConditionalWeakTable<DependencyObject, ContextMenu> menus = new ConditionalWeakTable<DependencyObject, ContextMenu>();

        public static ContextMenu GetContextMenu(DependencyObject element) => menus.TryGetValue(element, out ContextMenu menu) ? menu : null;

        // The menu takes the element's DataContext.
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            menus.AddOrUpdate(element, value);
            ((FrameworkElement)element).Adopt(value);
        }
    }

    public class MenuItem : Control
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class TransitionElement { }

    public enum TurnstileTransitionMode { ForwardIn, ForwardOut, BackwardIn, BackwardOut }

    public class TurnstileTransition : TransitionElement
    {
        public TurnstileTransitionMode Mode { get; set; }
    }

    public class NavigationTransition
    {
        public TransitionElement Backward { get; set; }
        public TransitionElement Forward { get; set; }
    }

    public class NavigationInTransition : NavigationTransition { }

    public class NavigationOutTransition : NavigationTransition { }

    // Transitions are animations: nothing is played.
    public static class TransitionService
    {
        public static void SetNavigationInTransition(UIElement element, NavigationInTransition transition) { }
        public static void SetNavigationOutTransition(UIElement element, NavigationOutTransition transition) { }
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    [ContentProperty("Children")]
    public class Map : Control
    {
        public Map() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }
        public GeoCoordinate Center { get; set; }
        public double ZoomLevel { get; set; }
        public MapMode Mode { get; set; } = new RoadMode();
        public event EventHandler<MapZoomEventArgs> MapZoom;

        public void SetView(GeoCoordinate center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Only the centre moves in this stub and ZoomLevel keeps its old value, while the phone's
        /// map also zooms so that the whole rectangle is in view.
        /// </summary>
        public void SetView(LocationRect boundingRectangle) => Center = boundingRectangle.Center;

        internal override IEnumerable<FrameworkElement> LogicalChildren() => Children.OfType<FrameworkElement>();
    }

    public class MapZoomEventArgs : EventArgs { }

    public abstract class MapMode { }

    public class RoadMode : MapMode { }

    public class AerialMode : MapMode { }

    public struct PositionOrigin
    {
        public static readonly PositionOrigin Center = new PositionOrigin();
    }

    public class Pushpin : ContentControl
    {
        public GeoCoordinate Location { get; set; }
        public PositionOrigin PositionOrigin { get; set; }
    }

    public class LocationCollection : System.Collections.ObjectModel.Collection<GeoCoordinate> { }

    public class MapShapeBase : FrameworkElement
    {
        public LocationCollection Locations { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class MapPolyline : MapShapeBase { }

    public class MapPolygon : MapShapeBase { }

    public class LocationRect
    {
        internal GeoCoordinate Center;

        // The bounds of the points, kept as their centre.
        public static LocationRect CreateLocationRect(IEnumerable<GeoCoordinate> locations) => new LocationRect
        {
            Center = new GeoCoordinate((locations.Max(l => l.Latitude) + locations.Min(l => l.Latitude)) / 2, (locations.Max(l => l.Longitude) + locations.Min(l => l.Longitude)) / 2)
        };
    }
}

namespace Microsoft.Phone.Controls.Maps.Platform
{
    // Only imported by the app's files.
    internal static class Placeholder { }
}

namespace Microsoft.Phone.Info
{
    // Only imported by the app's files.
    internal static class Placeholder { }
}

namespace Microsoft.Phone.Shell
{
    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator
    {
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        /// <summary>
        /// In this stub an element other than a page throws InvalidCastException, while the phone's
        /// SystemTray takes the indicator on any DependencyObject.
        /// </summary>
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) =>
            ((Controls.PhoneApplicationPage)element).ProgressIndicator = progressIndicator;
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}

namespace Microsoft.Phone.Tasks
{
    // The phone shows the address that the browser would open.
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() => PhoneHost.Notices.Add("browser: " + Uri);
    }
}

namespace Microsoft.Phone.BackgroundTransfer
{
    public enum TransferStatus { None, Transferring, Waiting, Paused, Completed }

    public enum TransferPreferences { None, AllowCellularAndBattery }

    public class BackgroundTransferEventArgs : EventArgs
    {
        internal BackgroundTransferEventArgs(BackgroundTransferRequest request) { Request = request; }
        public BackgroundTransferRequest Request { get; }
    }

    public sealed class BackgroundTransferRequest
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public BackgroundTransferRequest(Uri requestUri) { RequestUri = requestUri; }

        public Uri RequestUri { get; }
        public string Method { get; set; }
        public Uri DownloadLocation { get; set; }
        public TransferPreferences TransferPreferences { get; set; }
        public TransferStatus TransferStatus { get; private set; }
        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; } = -1;
        public long StatusCode { get; private set; }
        public Exception TransferError { get; private set; }
        public event EventHandler<BackgroundTransferEventArgs> TransferProgressChanged;
        public event EventHandler<BackgroundTransferEventArgs> TransferStatusChanged;

        /// <summary>
        /// The download starts at once in this stub, whatever TransferPreferences holds, while the
        /// phone's service can keep a request waiting for Wi-Fi and external power unless cellular
        /// and battery are allowed.
        /// </summary>
        internal void Start() => Task.Run(Download);

        internal void Cancel() => cancel.Cancel();

        // Downloads into the isolated-storage file of DownloadLocation in the background; the events
        // reach the app on the UI thread.
        async Task Download()
        {
            Report(TransferStatus.Transferring);
            try
            {
                // Method is never read in this stub, so every request is sent as a GET, while the
                // phone's service sends the request with the Method it is given.
                using (var http = new HttpClient())
                using (HttpResponseMessage response = await http.GetAsync(RequestUri, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    StatusCode = (long)response.StatusCode;
                    if (!response.IsSuccessStatusCode) TransferError = new Exception("The http network provider returned an error");
                    else
                    {
                        TotalBytesToReceive = response.Content.Headers.ContentLength ?? -1;
                        using (Stream input = await response.Content.ReadAsStreamAsync(cancel.Token))
                        using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                        using (Stream output = store.OpenFile(DownloadLocation.OriginalString, FileMode.Create))
                        {
                            var buffer = new byte[8192];
                            for (int n; (n = await input.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0;)
                            {
                                output.Write(buffer, 0, n);
                                BytesReceived += n;
                                Deployment.Current.Dispatcher.BeginInvoke(() => TransferProgressChanged?.Invoke(this, new BackgroundTransferEventArgs(this)));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TransferError = cancel.IsCancellationRequested ? new Exception("The request has already been canceled") : e;
                // A cancelled transfer has no completed response, so it keeps no good status.
                if (cancel.IsCancellationRequested) StatusCode = 0;
            }
            Report(TransferStatus.Completed);
        }

        void Report(TransferStatus status) => Deployment.Current.Dispatcher.BeginInvoke(() =>
        {
            TransferStatus = status;
            TransferStatusChanged?.Invoke(this, new BackgroundTransferEventArgs(this));
        });
    }

    public static class BackgroundTransferService
    {
        static readonly List<BackgroundTransferRequest> queue = new List<BackgroundTransferRequest>();

        public static void Add(BackgroundTransferRequest request)
        {
            if (queue.Any(r => r.RequestUri == request.RequestUri)) throw new InvalidOperationException("A request for this address is already queued");
            queue.Add(request);
            request.Start();
        }

        // A request that is still running is cancelled.
        public static void Remove(BackgroundTransferRequest request)
        {
            if (!queue.Remove(request)) throw new InvalidOperationException("The request is not queued");
            request.Cancel();
        }

        internal static void Clear()
        {
            foreach (BackgroundTransferRequest r in queue) r.Cancel();
            queue.Clear();
        }
    }
}
