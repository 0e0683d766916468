/*
 * Implements a Windows Phone map page that shows geocaches as pushpins. When the query string has
 * "vsechny", it shows a type-filtered list of caches. Otherwise it shows the current cache with
 * its waypoints. After the page loads, vykresliMapu rebuilds every map child and starts a 500 ms
 * timer, and OnNavigatedFrom stops it. The timer reacts to the shared App.ZmenaNastala flag: it
 * moves the position pushpin, recomputes distances and azimuths, extends the walked track and
 * redraws the accuracy circle. Pushpin taps pick the active target by its coordinates, open detail
 * panels and feed the flag back to the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;

using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls.Maps;
using System.Device.Location;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Kompas
{
    public partial class Mapa : PhoneApplicationPage
    {
        /// <summary>
        /// Created in the constructor, started at the end of every vykresliMapu and stopped when
        /// the page is navigated away from.
        /// </summary>
        System.Windows.Threading.DispatcherTimer casovacUI;
        ProgressIndicator progressIndicator = new ProgressIndicator();

        /// <summary>
        /// Mirrors the pushpins placed on the map, so taps can reset their highlight and centring
        /// can fit the view to them. It is cleared together with mapa.Children.
        /// </summary>
        ObservableCollection<Pushpin> pushPiny = new ObservableCollection<Pushpin>();
        /// <summary>
        /// Caches drawn in list mode. In the default filter case this is the App.aktSeznam.kesky
        /// collection itself, so the timer writes distances straight into the shared list's
        /// objects.
        /// </summary>
        ObservableCollection<Keska_Class> kesky = new ObservableCollection<Keska_Class>();
        /// <summary>
        /// Set to true only by the list branch of vykresliMapu. It then switches centring, the
        /// tick's distance update and the panel closing over to list behaviour.
        /// </summary>
        bool bSeznamKesek = false;
        /// <summary>
        /// One instance is reused for the whole page life and only its Location changes. The
        /// Contains checks use it to detect whether the map has been drawn with a known position.
        /// </summary>
        Pushpin aktPozicePushpin = new Pushpin();
        /// <summary>
        /// Gathers each sufficiently accurate fix in order. Its Locations collection is set only in
        /// the constructor, so the track keeps growing for as long as the page instance lives.
        /// </summary>
        MapPolyline mapaUjitaTrasa = new MapPolyline();
        /// <summary>
        /// Its Locations are replaced on every mapa_MapZoom call with a freshly computed ring.
        /// </summary>
        MapPolygon kruhPresnosti = new MapPolygon();

        /// <summary>
        /// Sets up the turnstile transitions, the initial view, the progress indicator, the timer
        /// and the shape styles. The drawing itself waits for Loaded.
        /// </summary>
        public Mapa()
        {
            InitializeComponent();

            Microsoft.Phone.Controls.NavigationInTransition navigationInTransition = new Microsoft.Phone.Controls.NavigationInTransition();
            navigationInTransition.Backward = new Microsoft.Phone.Controls.TurnstileTransition
            {
                Mode = Microsoft.Phone.Controls.TurnstileTransitionMode.BackwardIn
            };
            navigationInTransition.Forward = new Microsoft.Phone.Controls.TurnstileTransition
            {
                Mode = Microsoft.Phone.Controls.TurnstileTransitionMode.ForwardIn
            };

            Microsoft.Phone.Controls.NavigationOutTransition navigationOutTransition = new Microsoft.Phone.Controls.NavigationOutTransition();
            navigationOutTransition.Backward = new Microsoft.Phone.Controls.TurnstileTransition
            {
                Mode = Microsoft.Phone.Controls.TurnstileTransitionMode.BackwardOut
            };
            navigationOutTransition.Forward = new Microsoft.Phone.Controls.TurnstileTransition
            {
                Mode = Microsoft.Phone.Controls.TurnstileTransitionMode.ForwardOut
            };

            Microsoft.Phone.Controls.TransitionService.SetNavigationInTransition(this, navigationInTransition);
            Microsoft.Phone.Controls.TransitionService.SetNavigationOutTransition(this, navigationOutTransition);

            // Starting view, replaced in onLoaded by vycentrujMapu_Click whenever there is
            // something to fit.
            mapa.SetView(new GeoCoordinate(49.743700, 15.338600), 7);

            progressIndicator.IsIndeterminate = true;
            progressIndicator.Text = "načítám kešky...";
            SystemTray.SetProgressIndicator(this, progressIndicator);

            if (casovacUI == null)
            {
                casovacUI = new System.Windows.Threading.DispatcherTimer();
                // 500 ms is the polling period for the shared change flag, so a new fix reaches
                // the map at most about half a second late.
                casovacUI.Interval = TimeSpan.FromMilliseconds(500);
                casovacUI.Tick += new EventHandler(casovacUI_Tick);
            }

            //definice vykreslovaci tlustky pro trasu
            mapaUjitaTrasa.Stroke = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];
            // Needs a collection up front, because the tick only calls Add on it.
            mapaUjitaTrasa.Locations = new LocationCollection();

            //pomalovani kACKY
            kruhPresnosti.Opacity = 0.6;
            kruhPresnosti.StrokeThickness = 2;
            kruhPresnosti.Stroke = new SolidColorBrush(Colors.Red);

            this.Loaded += onLoaded;
        }

        /// <summary>
        /// The order matters. vykresliMapu fills pushPiny before vycentrujMapu_Click fits the view
        /// to it, and mapa_MapZoom then adds the circle if a position is already known. Both
        /// handlers get null event args, which they don't read.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            vykresliMapu();
            vycentrujMapu_Click(this, null);
            mapa_MapZoom(this, null);

        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The page on screen takes the fixes, so the timer runs only while the map is shown.
            casovacUI.Stop();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Each arrival starts with the cache details and the close bar hidden.
            detailyStackPanel.Visibility = System.Windows.Visibility.Collapsed;
            detailyZavritStackPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds all map content from App state: the list mode when the "vsechny" query value
        /// exists, the single-cache mode otherwise. It ends by starting the timer.
        /// </summary>
        private void vykresliMapu()
        {
            
            progressIndicator.IsVisible = true;

            // Binds the status text to the shared position object.
            statusTextBlock.DataContext = App.aktPozice;

            // Clearing also removes the track, the accuracy circle and the position pushpin. The
            // Contains checks here, in the tick and in mapa_MapZoom add them back.
            mapa.Children.Clear();
            pushPiny.Clear();
            string jirkaHodnota = "";
            if (NavigationContext.QueryString.TryGetValue("vsechny", out jirkaHodnota))
            {
                // Known pivot names filter by the cache-type string, and any other value shows the
                // whole list.
                switch (jirkaHodnota)
                {
                    case "tradicniPivotItem":
                        kesky = App.aktSeznam.kesky.Where(x => x.typkesky == "Traditional Cache").ToObservable();
                        break;
                    case "multiPivotItem":
                        kesky = App.aktSeznam.kesky.Where(x => x.typkesky == "Multi-cache").ToObservable();
                        break;
                    case "unknownPivotItem":
                        kesky = App.aktSeznam.kesky.Where(x => x.typkesky == "Unknown Cache").ToObservable();
                        break;
                    case "earthPivotItem":
                        kesky = App.aktSeznam.kesky.Where(x => x.typkesky == "Earthcache").ToObservable();
                        break;
                    default:
                        kesky = App.aktSeznam.kesky;
                        break;
                }

                foreach (Keska_Class keska in kesky)
                {                  

                    Pushpin tmpPushpin = new Pushpin
                    {
                        Location = keska.souradnice,
                        DataContext = keska,
                        Style = (Style)this.Resources["PushpinStyle"],
                        Background = new SolidColorBrush(Colors.White)
                    };

                    // List pushpins open the cache summary instead of changing the active
                    // waypoint.
                    tmpPushpin.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(keskaPushpin_Tap);
                    mapa.Children.Add(tmpPushpin);
                    pushPiny.Add(tmpPushpin);


                }
                bSeznamKesek = true;
                mapaUdajeTextBlock.Width = 420;
                // The counts come from the list totals on App.aktSeznam, not from the filtered
                // kesky, so they are the same for every filter.
                mapaUdajeTextBlock.Text = "Tradiční: " + (App.aktSeznam.tradicnicache.ToString()) + ", " +
                    "Multi: " + (App.aktSeznam.multicache.ToString()) + ", " +
                    "Unknown: " + (App.aktSeznam.unknowncache.ToString()) + ", " +
                    "Earth: " + (App.aktSeznam.earthcache.ToString());
            }

            else
            {
                // Single-cache mode: the cache itself is one tappable target, and each waypoint is
                // another.
                Pushpin tmpPushpin = new Pushpin
                {
                    Location = App.aktkeska.souradnice,
                    DataContext = App.aktkeska,
                    Style = (Style)this.Resources["PushpinStyle"],
                    Background = new SolidColorBrush(Colors.White)
                };

                tmpPushpin.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(Pushpin_Tap);
                mapa.Children.Add(tmpPushpin);
                pushPiny.Add(tmpPushpin);


                foreach (Waypoint_Class wpt in App.aktkeska.waypointy)
                {
                    Pushpin wptPushpin = new Pushpin
                    {
                        Location = wpt.souradnicewaypointu,
                        DataContext = wpt,
                        Style = (Style)this.Resources["PushpinStyle"],
                        Background = new SolidColorBrush(Colors.White)
                    };

                    wptPushpin.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(Pushpin_Tap);
                    // A waypoint located at exactly (0,0) is not placed on the map or in pushPiny,
                    // although its distance is still updated each tick.
                    if (wptPushpin.Location != new GeoCoordinate(0, 0))
                    {
                        mapa.Children.Add(wptPushpin);
                        pushPiny.Add(wptPushpin);
                    }

                }
                vypisDetailyAktivnihoWaypointu();

            }

            // The position pushpin is added only once a fixed position exists. Without one, the
            // timer redraws the map at the first fix.
            if (!App.aktPozice.pozice.IsUnknown)
            {


                aktPozicePushpin.Location = App.aktPozice.pozice;
                aktPozicePushpin.PositionOrigin = PositionOrigin.Center;
                aktPozicePushpin.Template = (ControlTemplate)this.Resources["Pozice"];

                // Right after the Clear at the top, this is always true, so the pushpin goes back
                // both on the map and in pushPiny.
                if (!mapa.Children.Contains(aktPozicePushpin))
                {
                    mapa.Children.Add(aktPozicePushpin);
                    pushPiny.Add(aktPozicePushpin);
                }
            }
            casovacUI.Start();

            progressIndicator.IsVisible = false;

        }

        /// <summary>
        /// The active target is stored only as a coordinate. If it equals the cache's own
        /// coordinates, the cache is shown. Otherwise the first waypoint at that coordinate is
        /// shown, and First throws if none matches, so aktivniwaypoint must always equal one of
        /// these locations.
        /// </summary>
        private void vypisDetailyAktivnihoWaypointu()
        {
            if (App.aktkeska.souradnice == App.aktkeska.aktivniwaypoint)
            {
                KeskaWaypointImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(App.aktkeska.typ_image, UriKind.Relative));
                // Names of 20 or more characters are cut. A 25-character name shows its first 20
                // characters plus "... ", and a name of exactly 20 characters also gets the
                // ellipsis.
                mapaUdajeTextBlock.Text = (App.aktkeska.nazev.Count() >= 20 ? App.aktkeska.nazev.Substring(0, 20) + "... " : App.aktkeska.nazev) + " (O:" + App.aktkeska.obtiznost + "/T:" + App.aktkeska.teren + ")";
                aktivniWaypointDetaily.DataContext = App.aktkeska;
            }
            else
            {
                Waypoint_Class aktivniwayp = App.aktkeska.waypointy.Where(x => x.souradnicewaypointu == App.aktkeska.aktivniwaypoint).First();
                KeskaWaypointImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(aktivniwayp.typ_image, UriKind.Relative));
                mapaUdajeTextBlock.Text = aktivniwayp.nazevwaypointu + " (" + aktivniwayp.typwaypointu + ")";
                aktivniWaypointDetaily.DataContext = aktivniwayp;
            }




        }

        /// <summary>
        /// Fits the visible area to what the current mode shows. It runs on load and also from the
        /// page's centring command.
        /// </summary>
        private void vycentrujMapu_Click(object sender, EventArgs e)
        {


            progressIndicator.IsVisible = true;

            if (bSeznamKesek)
            {

                // Fits the view to every pushpin, which can include the current-position pushpin.
                // With none, the view stays as it is.
                if (pushPiny.Any()) mapa.SetView(LocationRect.CreateLocationRect(pushPiny.Select(y => y.Location)));
            }
            else
            {

                // In single-cache mode, the view is fitted to the current position and the active
                // target. An unknown position is left out, so the view centres on the target.
                mapa.SetView(LocationRect.CreateLocationRect(new GeoCoordinate[] {
                                 App.aktPozice.pozice, 
                                 App.aktkeska.aktivniwaypoint
                             }.Where(x => !x.IsUnknown)));
            }

            progressIndicator.IsVisible = false;
        }

        /// <summary>
        /// Runs every 500 ms while the map is shown.
        /// </summary>
        private void casovacUI_Tick(object sender, EventArgs e)
        {

            // Work happens only when the position source has set the shared flag and the position
            // is known. The flag is cleared last, so a change raised while this tick runs may be
            // lost, but it is never handled twice.
            if (App.ZmenaNastala && !App.aktPozice.pozice.IsUnknown)
            {
                // The first fix after the map was drawn without one puts the position pushpin on it.
                if (!mapa.Children.Contains(aktPozicePushpin)) vykresliMapu();
                // Keeps the position pushpin on the latest fix even when the map was not rebuilt.
                aktPozicePushpin.Location = App.aktPozice.pozice;
                if (bSeznamKesek)
                {

                    // Each cache's distance (in metres, from GetDistanceTo) and its bearing are
                    // measured to its own active waypoint, not to its listed coordinates.
                    foreach (Keska_Class keska in kesky)
                    {

                        keska.vzdalenost = keska.aktivniwaypoint.GetDistanceTo(App.aktPozice.pozice);
                        keska.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, keska.aktivniwaypoint);


                    }
                }
                else
                {
                    // The cache and all its waypoints are updated, so the detail panels show live
                    // values for any target that gets tapped.
                    App.aktkeska.vzdalenost = App.aktkeska.aktivniwaypoint.GetDistanceTo(App.aktPozice.pozice);
                    App.aktkeska.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, App.aktkeska.aktivniwaypoint);

                    foreach (Waypoint_Class wpt in App.aktkeska.waypointy)
                    {

                        wpt.vzdalenost = wpt.souradnicewaypointu.GetDistanceTo(App.aktPozice.pozice);
                        wpt.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, wpt.souradnicewaypointu);


                    }
                }

                //nakreslení okolí
                if (App.aktPozice.pozice.HorizontalAccuracy < 100)
                    mapaUjitaTrasa.Locations.Add(App.aktPozice.pozice);

                //ověření, jestli je na mapě
                if (!mapa.Children.Contains(mapaUjitaTrasa))
                    mapa.Children.Add(mapaUjitaTrasa);

                // Rebuilds the accuracy circle around the new fix and with its new radius.
                mapa_MapZoom(this, null);
                App.ZmenaNastala = false;
            }
        }

        /// <summary>
        /// Approximates the accuracy circle with 361 points for bearings 0 to 360 degrees
        /// inclusive. The last point repeats the first, which closes the ring. Each point is the
        /// spherical destination from the fix at angular distance radiuspresnosci on bearing i. For
        /// 50 m accuracy the angular distance is 50 / 6378137 ≈ 7.84e-6 rad, so the point at
        /// bearing 0 lies about 0.00045° north of the fix. It is called from onLoaded and from the
        /// tick with null event args.
        /// </summary>
        private void mapa_MapZoom(object sender, MapZoomEventArgs e)
        {
            // Without a position and its accuracy there is no circle to draw.
            if (App.aktPozice.pozice.IsUnknown || Double.IsNaN(App.aktPozice.pozice.HorizontalAccuracy)) return;
            if (!mapa.Children.Contains(kruhPresnosti))
                mapa.Children.Add(kruhPresnosti);

            LocationCollection pozKruhu = new LocationCollection();

            // Angles pass through float because MathHelper takes float. Near longitude 15 the
            // float step is about 9.5e-7°, roughly 0.1 m, which is small next to any accuracy
            // radius.
            float sirkaRad = MathHelper.ToRadians((float)App.aktPozice.pozice.Latitude);
            float delkaRad = MathHelper.ToRadians((float)App.aktPozice.pozice.Longitude);

            double radiusEarth = 6378137; // Radius of earth in Meters
            // Angular radius in radians, that is metres divided by the Earth radius.
            double radiuspresnosci = App.aktPozice.pozice.HorizontalAccuracy / radiusEarth;
            for (int i = 0; i <= 360; i++)
            {
                // Latitude of the destination point: asin(sin φ1·cos δ + cos φ1·sin δ·cos θ).
                Double aktuLat = Math.Asin(Math.Sin(sirkaRad) * Math.Cos(radiuspresnosci) + Math.Cos(sirkaRad) * Math.Sin(radiuspresnosci) * Math.Cos(MathHelper.ToRadians(i)));
                // Longitude offset through atan2. It uses the destination latitude just computed,
                // so this must follow the previous line.
                Double aktuLong = delkaRad + Math.Atan2(Math.Sin(MathHelper.ToRadians(i)) * Math.Sin(radiuspresnosci) * Math.Cos(sirkaRad), Math.Cos(radiuspresnosci) - Math.Sin(sirkaRad) * Math.Sin(aktuLat));

                pozKruhu.Add(new GeoCoordinate(MathHelper.ToDegrees((float)aktuLat), MathHelper.ToDegrees((float)aktuLong)));

            }



            kruhPresnosti.Locations = pozKruhu;
        }

        /// <summary>
        /// Handles taps on the cache and waypoint pushpins in single-cache mode. It highlights only
        /// the tapped pushpin and makes its location the active target. Setting ZmenaNastala lets
        /// the next tick recompute with the new target. Two waypoints with identical coordinates
        /// can't be told apart here.
        /// </summary>
        private void Pushpin_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            foreach (Pushpin pushPin in pushPiny)
            {
                pushPin.Background = new SolidColorBrush(Colors.White);
            }
            (sender as Pushpin).Background = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];

            // A tap on the cache's own pushpin changes the target without opening the waypoint
            // panel.
            if ((sender as Pushpin).Location != App.aktkeska.souradnice)
            {
                detailyWaypointStackPanel.Visibility = System.Windows.Visibility.Visible;
                detailyZavritStackPanel.Visibility = System.Windows.Visibility.Visible;
                detailyZavritStackPanel.Height = 630;
            }

            ScrollViewer.SetVerticalScrollBarVisibility(detailyListBox, ScrollBarVisibility.Disabled);

            App.aktkeska.aktivniwaypoint = (sender as Pushpin).Location;
            App.ZmenaNastala = true;
            vypisDetailyAktivnihoWaypointu();
        }

        /// <summary>
        /// Handles list-mode taps. It highlights the pushpin, pans to it at the current zoom and
        /// shows that one cache in detailyListBox. The cache is found in App.aktSeznam.kesky by
        /// coordinates, and the pushpin's location was taken from such a cache.
        /// </summary>
        private void keskaPushpin_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            foreach (Pushpin pushPin in pushPiny)
            {
                pushPin.Background = new SolidColorBrush(Colors.White);
            }
            (sender as Pushpin).Background = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];

            detailyStackPanel.Visibility = System.Windows.Visibility.Visible;
            detailyZavritStackPanel.Visibility = System.Windows.Visibility.Visible;
            mapa.SetView((sender as Pushpin).Location, mapa.ZoomLevel);

            detailyListBox.ItemTemplate = (DataTemplate)Application.Current.Resources["seznamKesekListBoxTemplate"];
            // This local list shadows the kesky field and holds only the tapped cache.
            ObservableCollection<Keska_Class> kesky = new ObservableCollection<Keska_Class>();
            kesky.Add(App.aktSeznam.kesky.First(x => x.souradnice == (sender as Pushpin).Location));
            detailyListBox.ItemsSource = kesky;
            ScrollViewer.SetVerticalScrollBarVisibility(detailyListBox, ScrollBarVisibility.Disabled);

            // Removing before adding keeps exactly one subscription, however many taps happen.
            // Delegates with the same target and method compare equal, so the new delegate removes
            // the earlier one.
            detailyListBox.Tap -= new EventHandler<System.Windows.Input.GestureEventArgs>(prejdiNaKesku_Tap);
            detailyListBox.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(prejdiNaKesku_Tap);
        }

        /// <summary>
        /// The list holds one item, so First is the tapped cache. It becomes App.aktkeska before
        /// the navigation, so the cache page opens on it.
        /// </summary>
        private void prejdiNaKesku_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            App.aktkeska = (sender as ListBox).Items.First() as Keska_Class;
            NavigationService.Navigate(new Uri("/AktKeska.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// While a details panel is open, Back closes it and stays on the map. Otherwise normal
        /// back navigation goes ahead.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (detailyStackPanel.Visibility == System.Windows.Visibility.Visible || detailyWaypointStackPanel.Visibility == System.Windows.Visibility.Visible)
            {
                zavriDetaily_Tap(this, null);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Closes one panel per call, the cache panel first. The close bar is hidden either way.
        /// The pushpin highlights are reset only in list mode, so in single mode the highlight
        /// keeps marking the active target.
        /// </summary>
        private void zavriDetaily_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (detailyStackPanel.Visibility == System.Windows.Visibility.Visible)
                detailyStackPanel.Visibility = System.Windows.Visibility.Collapsed;
            else if (detailyWaypointStackPanel.Visibility == System.Windows.Visibility.Visible)
                detailyWaypointStackPanel.Visibility = System.Windows.Visibility.Collapsed;
            detailyZavritStackPanel.Visibility = System.Windows.Visibility.Collapsed;

            if (bSeznamKesek)
            {
                foreach (Pushpin pushPin in pushPiny)
                {
                    pushPin.Background = new SolidColorBrush(Colors.White);
                }
            }
        }

        private void upravitWaypoint_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The waypoint acted on is the current active target, matched by coordinates.
            Waypoint_Class wpt = App.aktkeska.waypointy.Where(x => x.souradnicewaypointu == App.aktkeska.aktivniwaypoint).First();

            // The button caption selects the action, and captions other than these two only close
            // the details.
            switch (((sender as Button).Content).ToString())
            {
                case "Upravit":
                    // The edit page gets the waypoint code in its query string.
                    NavigationService.Navigate(new Uri("/PridejWaypoint.xaml?upravit=" + wpt.kodwaypointu, UriKind.RelativeOrAbsolute));
                    break;
                case "Smazat":

                    if (MessageBox.Show("chcete opravdu smazat waypoint?", "Smazat waypoint?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // The target moves back to the cache before the waypoint is removed.
                        // Otherwise vykresliMapu's call to vypisDetailyAktivnihoWaypointu would
                        // look for the removed waypoint, and First would throw.
                        if (wpt.souradnicewaypointu == App.aktkeska.aktivniwaypoint)
                            App.aktkeska.aktivniwaypoint = App.aktkeska.souradnice;
                        App.ZmenaNastala = true;

                        App.aktkeska.waypointy.Remove(wpt);
                        // Saves the changed list before the redraw, so the deletion is stored even
                        // if the page is left right away.
                        App.serializujAktSeznam();
                        this.vykresliMapu();

                    }
                    break;
                default:
                    break;
            }

            zavriDetaily_Tap(this, null);

        }

        private void pridejWaypoint_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/PridejWaypoint.xaml?pridej", UriKind.RelativeOrAbsolute));
        }

        private void nastaveniMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Nastaveni.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The button's own caption serves as the mode state. "Foto-mapa" switches to aerial and
        /// relabels the button for the way back, and any other caption switches to road.
        /// </summary>
        private void zmenModMapy_Click(object sender, EventArgs e)
        {
            if ((sender as ApplicationBarIconButton).Text == "Foto-mapa")
            {
                mapa.Mode = new AerialMode();
                (sender as ApplicationBarIconButton).Text = "Mapa ulic";
                (sender as ApplicationBarIconButton).IconUri = new Uri(@"/Images/mapa_ulice.png", UriKind.RelativeOrAbsolute);
            }
            else
            {
                mapa.Mode = new RoadMode();
                (sender as ApplicationBarIconButton).Text = "Foto-mapa";
                (sender as ApplicationBarIconButton).IconUri = new Uri(@"/Images/mapa_foto.png", UriKind.RelativeOrAbsolute);
            }
        }
    }
}
