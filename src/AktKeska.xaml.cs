using System;
using System.Linq;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using Microsoft.Devices.Sensors;
using System.Windows.Threading;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Kompas {
    /// <summary>
    /// stránka zobrazující aktuální výbranou keš
    /// </summary>
    public partial class AktKeska : PhoneApplicationPage {
        Motion kompas;

        DispatcherTimer casovacUI;

        /// <summary>
        /// konstruktor třídy
        /// </summary>
        public AktKeska() {
            InitializeComponent();

            //nastavení animace přechodu mei stránkami
            NavigationInTransition navigationInTransition =
                new NavigationInTransition() {
                    Backward =
                        new TurnstileTransition() {
                            Mode = TurnstileTransitionMode.BackwardIn
                        },
                    Forward =
                        new TurnstileTransition() {
                            Mode = TurnstileTransitionMode.ForwardIn
                        }
                };
            NavigationOutTransition navigationOutTransition =
                new NavigationOutTransition() {
                    Backward =
                        new TurnstileTransition() {
                            Mode = TurnstileTransitionMode.BackwardOut
                        },
                    Forward =
                        new TurnstileTransition() {
                            Mode = TurnstileTransitionMode.ForwardOut
                        }
                };

            TransitionService.SetNavigationInTransition(this, navigationInTransition);
            TransitionService.SetNavigationOutTransition(this, navigationOutTransition);
            
            //časovač aktualizace UI
            if (casovacUI == null) {
                casovacUI = new DispatcherTimer();
                casovacUI.Interval = TimeSpan.FromMilliseconds(500);
                casovacUI.Tick += casovacUI_Tick;            
            }

            Loaded += onLoaded;
            //Aktualizace vzdálenosti
            App.ZmenaNastala = true;
        }

        /// <summary>
        /// navigace na tuto stránu
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e) {
            // The pivot handler is called first so the GPS view state is set before the bindings
            // below are attached.
            GPSPivot_SelectionChanged(this, null);
            LayoutRoot.DataContext = App.aktkeska;
            vzdalenostTextBlock.DataContext = App.aktkeska;
            // The listing is passed as an HTML string. Characters above 127 are turned into
            // numeric entities so the browser shows Czech letters correctly.
            listingWebBrowser.NavigateToString(ConvertExtendedASCII(App.aktkeska.listing));
            logListBox.DataContext = App.aktkeska.logy;
            waypointyListBox.ItemsSource = App.aktkeska.waypointy;
            aktPoziceTextBlock.DataContext = statusTextBlock.DataContext = rychlostTextBlock.DataContext = nadmorskaVyskaTextBlock.DataContext = App.aktPozice;             
            // The menu item offers the opposite of the cache's flag, as nalezenaMenuItem_Click sets it.
            (this.ApplicationBar.MenuItems[2] as ApplicationBarMenuItem).Text = App.aktkeska.nalezena ? "označit za nenalezenou" : "označit za nalezenou";
            //Spuštění časovače: a fix that comes later, also after GPS is turned on here, is shown
            casovacUI.Start();           
        }

        /// <summary>
        /// odchod z této stránky: fixy bere stránka, která je zobrazena
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e) {
            casovacUI.Stop();
        }

        /// <summary>
        /// údaje z GPS se zobrazují jen u kompasu, na první položce pivotu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GPSPivot_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            aktPoziceTextBlock.Visibility = statusTextBlock.Visibility = rychlostTextBlock.Visibility = nadmorskaVyskaTextBlock.Visibility =
                GPSPivot.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// po nahrání stránky
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void onLoaded(object sender, RoutedEventArgs e) {
            //spuštění kompasu (akcelerometru)
            if (Motion.IsSupported) {
                // The sensor is created and subscribed only once. Loaded can fire again on each
                // return to the page, and a second subscription would run the handler twice per
                // reading.
                if (kompas == null) {
                    kompas = new Motion();
                    // A reading every 50 ms, about 20 per second, is each sent to the dispatcher.
                    kompas.TimeBetweenUpdates = TimeSpan.FromMilliseconds(50);
                    kompas.CurrentValueChanged += kompas_ZmenaHodnoty;
                }
                // Start can throw while the sensor is unavailable. The user is told instead of the
                // page crashing.
                try {
                    kompas.Start();
                }
                catch (System.Exception) {
                    MessageBox.Show("nepodařilo se zapnout kompas", "Chyba!", MessageBoxButton.OK);
                }
            }
            //Má naplánovaný výlet přiřazen výchozí souřadnici jako aktivní waypoint?
            //Pokud ano, nastaví se jako aktivní výchozí souřadnice
            if(App.aktkeska.aktivniwaypoint==App.aktkeska.souradnice)
                aktivniWaypointGrid.DataContext = new Waypoint_Class() {
                    souradnicewaypointu = App.aktkeska.souradnice,
                    nazevwaypointu = "Výchozí souřadnice",
                    typwaypointu = "Final Location",
                    kodwaypointu = App.aktkeska.gckod,
                    vzdalenost = App.aktPozice.pozice.IsUnknown ? 0 : App.aktkeska.souradnice.GetDistanceTo(App.aktPozice.pozice)
                };
            //jinak se první waypoint s odpovídající souřadnicí nastaví jako aktivní
            else {
                // First throws InvalidOperationException when no waypoint has the active
                // coordinate; deleting the active waypoint makes the cache's coordinates active
                // first, so the branch above covers it.
                aktivniWaypointGrid.DataContext = App.aktkeska.waypointy.First(x => x.souradnicewaypointu == App.aktkeska.aktivniwaypoint);
            }
        }

        /// <summary>
        /// časovač zajišťující pravidelnou aktualizaci rozhraní
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void casovacUI_Tick(object sender, EventArgs e) {
            // The constructor sets the flag so that the first tick after the page opens fills in
            // distances at once. Until the position is known the flag waits for the first fix.
            if (App.ZmenaNastala && !App.aktPozice.pozice.IsUnknown) {
                // The page-level distance and bearing are computed only when App.ZmenaNastala is
                // set. The flag is cleared afterwards, so a tick with no change does no work.
                App.aktkeska.vzdalenost = App.aktkeska.aktivniwaypoint.GetDistanceTo(App.aktPozice.pozice);
                App.aktkeska.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, App.aktkeska.aktivniwaypoint);
                // The active-target panel may hold the cache's own coordinates, which are in no list.
                (aktivniWaypointGrid.DataContext as Waypoint_Class).vzdalenost = App.aktkeska.vzdalenost;
                foreach (Waypoint_Class wp in App.aktkeska.waypointy) {
                    wp.vzdalenost = wp.souradnicewaypointu.GetDistanceTo(App.aktPozice.pozice);
                    wp.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, wp.souradnicewaypointu);
                }
                // Clear the flag only after every waypoint is updated, so that the next tick does
                // not skip a half-done pass.
                App.ZmenaNastala = false;
            }
        }

        /// <summary>
        /// Zpracování události změny stavu senzoru pohybu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void kompas_ZmenaHodnoty(object sender, SensorReadingEventArgs<MotionReading> e) {
            // Spuštění vlákna pro aktualizaci UI
            Deployment.Current.Dispatcher.BeginInvoke(
               () => ZmenaHodnoty(e.SensorReading));
        }

        /// <summary>
        /// Zobrazuje vypočítaný azimut na kompasu
        /// </summary>
        /// <param name="e"></param>
        void ZmenaHodnoty(MotionReading e) {
            // This method runs on the UI thread through the dispatcher, so it may set the text
            // blocks and transforms directly. Readings are shown only while the sensor reports
            // valid data.
            if (kompas.IsDataValid) {
                // The position comes first and the waypoint second, as in casovacUI_Tick: the
                // bearing from the user to the target.
                double azimutKeske = PomFce.VypoctiAzimut(App.aktPozice.pozice, App.aktkeska.aktivniwaypoint);
                float azimutSeverNaMape;
                //Získání azimutu severu na mapě
                if (Motion.IsSupported)
                    azimutSeverNaMape = MathHelper.ToDegrees(e.Attitude.Yaw);
                //Pokud není kompas dostupný, použije se kurz z GPS
                else if (App.aktPozice.pozice.Course > 0)
                    azimutSeverNaMape = (float)App.aktPozice.pozice.Course;
                else
                    azimutSeverNaMape = 0;

                //azimuty na textové aktualizace UI
                smerTextBlock.Text = "sever: " + azimutSeverNaMape.ToString("0") + "°";
                // The sum is wrapped into 0 to under 360: -30 shows as 330, and 400 as 40.
                azimutTextBlock.Text = "waypoint: " + (((azimutKeske + azimutSeverNaMape) % 360 + 360) % 360).ToString("0") + "°";

                //aktualizace úhlu, o který je šipka otočena
                (severPolygon.RenderTransform as RotateTransform).Angle = azimutSeverNaMape;
                (smerPolygon.RenderTransform as RotateTransform).Angle = azimutKeske + azimutSeverNaMape;
            }
        }

        /// <summary>
        /// zobrazení stránky přidat waypoint k aktuální keše
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pridejWaypoint_Click(object sender, EventArgs e) {
            NavigationService.Navigate(new Uri("/PridejWaypoint.xaml?pridej", UriKind.Relative));
        }

        /// <summary>
        /// zobrazení stránky se statickou mapou s následujícím waypointem keše
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zobrazMapu_Click(object sender, EventArgs e) {
                NavigationService.Navigate(new Uri("/Mapa.xaml?keska", UriKind.Relative));
        }

        /// <summary>
        /// otevře stránku na geocachingu pro vložení logu pro tuto keš
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Zaloguj_Click(object sender, EventArgs e) {
            if (!String.IsNullOrWhiteSpace(App.aktkeska.idkesky)) {
                WebBrowserTask task = new WebBrowserTask();
                task.Uri = new Uri("http://www.geocaching.com/seek/log.aspx?ID=" + App.aktkeska.idkesky);
                task.Show();
            }
            else {
                (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
            }
        }

        /// <summary>
        /// otevře stránku s hintem pro aktuální keš
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zobrazHint_Click(object sender, EventArgs e) {
            if (!String.IsNullOrWhiteSpace(App.aktkeska.hint))
                MessageBox.Show(App.aktkeska.hint);
            else
                (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;


        }

        /// <summary>
        /// funkce pro konvertování listingu ze stringu do variantního kódu, 
        /// abyste zobrazil i češtinu
        /// </summary>
        /// <param name="HTML">text s českými znaky</param>
        /// <returns>vrací string s českými znaky ve formě varianního kodu</returns>
        public static string ConvertExtendedASCII(string HTML) {
            // Each char becomes "&#code;" when its code is above 127: 'č' (269) becomes "&#269;".
            // Strings are joined with +=, so the cost grows with the square of the listing length.
            // A null listing throws here.
            string result = "";
            char[] characters = HTML.ToCharArray();
            foreach (char character in characters)
                if (Convert.ToInt32(character) > 127)
                    result += "&#" + Convert.ToInt32(character) + ";";
                else
                    result += character;
            return result;
        }

        /// <summary>
        /// Nastaví souřadnice geocache jako aktuální waypoint
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vychoziSouradnice_Click(object sender, EventArgs e) {
            // Unlike the start-point object in onLoaded, this one has no kodwaypointu.
            aktivniWaypointGrid.DataContext = new Waypoint_Class() {
                    souradnicewaypointu = App.aktkeska.souradnice,
                    nazevwaypointu = "Výchozí souřadnice",
                    typwaypointu = "Final Location",
                    vzdalenost = App.aktPozice.pozice.IsUnknown ? 0 : App.aktkeska.souradnice.GetDistanceTo(App.aktPozice.pozice)
                };
            // The active waypoint is compared by coordinate, which is how onLoaded later tells the
            // start point from the listed waypoints.
            App.aktkeska.aktivniwaypoint = App.aktkeska.souradnice;
            //Aktualizace vzdálenosti
            App.ZmenaNastala = true;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
        }

        /// <summary>
        /// Spustí nebo vypne GPS
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GPS_Click(object sender, EventArgs e) {
            // The button text is the on/off state, so the label here must match the label set
            // below exactly.
            if ((sender as ApplicationBarIconButton).Text == "Zapni GPS") {
                // The GPS is started on a separate thread so the UI is not blocked while it
                // starts.
                new Thread(App.zapniGPSNaPozadi).Start();
                (sender as ApplicationBarIconButton).Text = "Vypni GPS";
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/stop.png", UriKind.Relative);
            }
            else {
                App.gps.Stop();
                App.aktPozice.stav = "GPS: vypnuta";
                (sender as ApplicationBarIconButton).Text = "Zapni GPS";
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/start.png", UriKind.Relative);
            }
        }

        /// <summary>
        /// Otevře stránku s nastavením
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nastaveniMenuItem_Click(object sender, EventArgs e) {
            NavigationService.Navigate(new Uri("/Nastaveni.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Označí geocache jako nalezenou/nenalezenou
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nalezenaMenuItem_Click(object sender, EventArgs e) {
            if (!App.aktkeska.nalezena) {
                App.aktkeska.nalezena = true;
                (sender as ApplicationBarMenuItem).Text = "označit za nenalezenou";
            }
            else {
                App.aktkeska.nalezena = false;
                (sender as ApplicationBarMenuItem).Text = "označit za nalezenou";
            }
            // The list is saved after each toggle so the found state survives closing the app.
            App.serializujAktSeznam();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            // The context menu's DataContext is the waypoint item. The ListBoxItem is looked up
            // from it to read its Content.
            ListBoxItem listItem = waypointyListBox.ItemContainerGenerator.ContainerFromItem((sender as Microsoft.Phone.Controls.MenuItem).DataContext) as ListBoxItem;
            // Actions are chosen by the menu header text, so any change to the XAML headers must
            // be made in these case labels too.
            String option = (sender as Microsoft.Phone.Controls.MenuItem).Header.ToString();
            switch (option) {
                case "Nastavit jako aktivní":
                    aktivniWaypointGrid.DataContext = (listItem.Content as Waypoint_Class);
                    App.aktkeska.aktivniwaypoint = (listItem.Content as Waypoint_Class).souradnicewaypointu;
                    App.ZmenaNastala = true;
                    (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
                    break;
                case "Upravit":
                    // kodwaypointu is sent in the query string for the edit page to use when
                    // finding the waypoint.
                    NavigationService.Navigate(new Uri("/PridejWaypoint.xaml?upravit=" + (listItem.Content as Waypoint_Class).kodwaypointu, UriKind.Relative));
                    break;
                case "Smazat":
                    // The list is saved even when the user cancels. On OK, the deleted item
                    // disappears from the bound list, and when it was the active target the
                    // cache's coordinates become active, as on the map.
                    if (MessageBox.Show("chcete opravdu smazat waypoint?", "Smazat waypoint?", MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                        if ((listItem.Content as Waypoint_Class).souradnicewaypointu == App.aktkeska.aktivniwaypoint)
                            vychoziSouradnice_Click(this, null);
                        App.aktkeska.waypointy.Remove(listItem.Content as Waypoint_Class);
                    }
                    App.serializujAktSeznam();
                    break;
                default:
                    break;
            }            
        }           
    }
}
