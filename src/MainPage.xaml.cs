/*
 * Runs the main page of a phone app. It shows a map with a pushpin for the current or last saved
 * position, and a list of cache lists that are kept as XML files under "kesky" in isolated
 * storage. An import downloads a GPX file with the background transfer service, and
 * pozadavek_TransferStatusChanged parses it with vyparsujGPX into App.aktSeznam, counts the cache
 * types and calls App.serializujAktSeznam. nactiSeznamyZIS then merges the files in storage into
 * seznamy and sorts them. A context menu renames or deletes a list; MenuItem_Click must fill
 * vybranySeznam, starySeznam and staryNazev before prejmenujButton_Click or zavriDetaily_Tap use
 * them. While the page is shown, a DispatcherTimer copies the position shared through
 * App.aktPozice onto the map.
 */
using System;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.BackgroundTransfer;
using System.Windows.Threading;
using Microsoft.Phone.Controls.Maps;


namespace Kompas
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Collection the list box is bound to; onLoaded may replace it with the instance stored in
        /// settings, and nactiSeznamyZIS re-sorts it in place so the same object stays bound.
        /// </summary>
        private ObservableCollection<SeznamKesek_Class> seznamy = new ObservableCollection<SeznamKesek_Class>();
        private ObservableCollection<Keska_Class> kesky = new ObservableCollection<Keska_Class>();
        /// <summary>
        /// Indeterminate progress bar in the system tray, visible while nactiSeznamyZIS reads the
        /// lists.
        /// </summary>
        private Microsoft.Phone.Shell.ProgressIndicator progressIndicator = new Microsoft.Phone.Shell.ProgressIndicator();
        /// <summary>
        /// vybranySeznam is the list the context menu acted on; the rename panel edits this object
        /// directly. starySeznam holds the same object, taken when the rename panel opens.
        /// </summary>
        private SeznamKesek_Class vybranySeznam,starySeznam;
        /// <summary>
        /// Name the list had when the rename panel opened, which is also the name of its file
        /// "kesky/&lt;name&gt;.xml" and the name restored on cancel.
        /// </summary>
        private string staryNazev;
        /// <summary>
        /// Set when the imported file name matches an existing list and the user chose to continue;
        /// read and reset once the request is queued, to give the new list a time suffix.
        /// </summary>
        private bool bExistuje = false;
        /// <summary>
        /// Marker for the current or last known position; it gets its template from the "Pozice"
        /// resource in onLoaded.
        /// </summary>
        private Pushpin aktPozicePushpin = new Pushpin();

        /// <summary>
        /// Latest download request; each import replaces it, and zrusButton_Click cancels this one.
        /// </summary>
        private BackgroundTransferRequest pozadavek;
        /// <summary>
        /// Created once in the constructor; onLoaded starts it only when GPS is not disabled, and
        /// OnNavigatedFrom stops it.
        /// </summary>
        private DispatcherTimer casovacUI;

        // Konstruktor
        public MainPage()
        {
            InitializeComponent();

            // nastaveni navigace
            NavigationInTransition nit = new NavigationInTransition();
            // Turnstile animations for entering and leaving the page in both directions.
            nit.Backward = new TurnstileTransition() { Mode = TurnstileTransitionMode.BackwardIn };
            nit.Forward = new TurnstileTransition() { Mode = TurnstileTransitionMode.ForwardIn };
            NavigationOutTransition not = new NavigationOutTransition();
            not.Backward = new TurnstileTransition() { Mode = TurnstileTransitionMode.BackwardOut };
            not.Forward = new TurnstileTransition() { Mode = TurnstileTransitionMode.ForwardOut };
            TransitionService.SetNavigationInTransition(this, nit);
            TransitionService.SetNavigationOutTransition(this, not);
            // Bindings under LayoutRoot read their values from the position object shared through
            // App.
            LayoutRoot.DataContext = App.aktPozice;

            progressIndicator.IsIndeterminate = true;
            progressIndicator.Text = "načítám seznamy...";
            Microsoft.Phone.Shell.SystemTray.SetProgressIndicator(this, progressIndicator);
            
            // Loaded also fires when the user comes back to this page, so onLoaded guards the work
            // it must not repeat.
            Loaded += onLoaded;
            // An empty collection makes the first onLoaded read the lists.
            seznamy.Clear();
            if (casovacUI == null)
            {
                casovacUI = new DispatcherTimer();
                // Every 2000 ms casovacUI_Tick checks for a new position.
                casovacUI.Interval = TimeSpan.FromMilliseconds(2000);
                casovacUI.Tick += new EventHandler(casovacUI_Tick);
            }
        }

        /// <summary>
        /// Loads lists only while seznamy is empty, so a return to the page keeps the collection in
        /// memory. It first takes the copy from settings, then nactiSeznamyZIS adds files not yet
        /// present and sorts.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            if (seznamy.Count == 0)
            {
                progressIndicator.IsVisible = true;
                if (IsolatedStorageSettings.ApplicationSettings.Contains("seznamy")) seznamy = IsolatedStorageSettings.ApplicationSettings["seznamy"] as ObservableCollection<SeznamKesek_Class>;
                nactiSeznamyZIS();
            }

            aktPozicePushpin.Template = Resources["Pozice"] as ControlTemplate;
            // The Contains check keeps a second Loaded from adding the pushpin twice.
            if(!mapa.Children.Contains(aktPozicePushpin))mapa.Children.Add(aktPozicePushpin);

            // The state text is compared exactly. When GPS is on, the pin takes the shared
            // position and the timer keeps it current. Otherwise the last position saved under
            // "posledni_pozice", if any, is shown without a timer.
            if(App.aktPozice.stav != "GPS: zakázána")
            {
                aktPozicePushpin.Location = App.aktPozice.pozice;
                casovacUI.Start();
            }
            else
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("posledni_pozice"))
                {
                    GeoCoordinate posledni = IsolatedStorageSettings.ApplicationSettings["posledni_pozice"] as GeoCoordinate;
                    aktPozicePushpin.Location = posledni;
                    mapa.Center = posledni;
                    aktualniPoziceTextBlock.Text = "poslední známá: " + PomFce.StupneNaStupneMinuty(posledni.Latitude, posledni.Longitude);
                }
            }
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The page on screen takes the fixes, so the timer runs only while this page is shown.
            casovacUI.Stop();
        }
        /// <summary>
        /// The back key first closes the rename panel or its dark overlay and stays on the page.
        /// Otherwise it asks for confirmation, and Cancel keeps the app open.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if(prejmenujBorder.Visibility==Visibility.Visible || prejmenujTmaStackPanel.Visibility == Visibility.Visible)
            {
                zavriDetaily_Tap(this, null);
                e.Cancel = true;
                return;
            }
            MessageBoxResult OkZrusit = MessageBox.Show("chcete opravdu ukončit aplikaci?", "Ukončit aplikaci?", MessageBoxButton.OKCancel);
            if (OkZrusit == MessageBoxResult.Cancel)
                e.Cancel = true;
        }
        /// <summary>
        /// Acts only when App.ZmenaNastala is set; clearing the flag makes the map move and
        /// re-centre once per change, not on every tick.
        /// </summary>
        void casovacUI_Tick(object sender, EventArgs e)
        {
            if(App.ZmenaNastala)
            {
                aktPozicePushpin.Location = App.aktPozice.pozice;
                mapa.Center = App.aktPozice.pozice;
                App.ZmenaNastala = false;
            }

        }
        // čte z gpx pomocí Linq
        private ObservableCollection<Keska_Class> vyparsujGPX(string cesta)
        {
            // Loads the GPX file at the given isolated storage path and builds one Keska_Class per
            // wpt element whose type does not contain "Waypoint"; the other wpt elements become
            // that cache's waypoints. Any exception caught in the try shows a message and returns
            // null, which the import treats as a failed parse.
            XDocument loadedData;
            XNamespace gpxNS, groundspeakNS;
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = storage.OpenFile(cesta, System.IO.FileMode.Open))
                using (XmlReader reader = XmlReader.Create(stream)) loadedData = XDocument.Load(reader);

                // Only elements in these exact namespaces match, so a file that uses other
                // namespace URIs yields no caches.
                gpxNS = XNamespace.Get("http://www.topografix.com/GPX/1/0");
                groundspeakNS = XNamespace.Get("http://www.groundspeak.com/cache/1/0/1");

                // groundspeak holds every cache element under the wpt; each field below takes the
                // first match, and First throws when that element or attribute is missing.
                var keskyList = from query in loadedData.Descendants(gpxNS + "wpt")
                                let groundspeak = query.Descendants(groundspeakNS + "cache")
                                where !query.Element(gpxNS + "type").Value.Contains("Waypoint")
                                select new Keska_Class
                                {
                                    // Both coordinate fields are built from the same lat and lon
                                    // attributes; nalezena is true when sym contains "Found";
                                    // terrain and difficulty use XElement's float conversion;
                                    // listing joins the short and long description.
                                    gckod = query.Element(gpxNS + "name").Value,
                                    souradnice = new GeoCoordinate(PomFce.PrevedNaDouble(query.Attribute("lat").Value), PomFce.PrevedNaDouble(query.Attribute("lon").Value)),
                                    aktivniwaypoint = new GeoCoordinate(PomFce.PrevedNaDouble(query.Attribute("lat").Value), PomFce.PrevedNaDouble(query.Attribute("lon").Value)),
                                    zalozena = (DateTime)query.Element(gpxNS + "time"),
                                    kdispozici = (bool)groundspeak.Attributes("available").First(),
                                    idkesky = groundspeak.Attributes("id").First().Value,
                                    nalezena = query.Element(gpxNS + "sym").Value.Contains("Found") ? true : false,
                                    nazev = groundspeak.Elements(groundspeakNS + "name").First().Value,
                                    zakladatel = groundspeak.Elements(groundspeakNS + "placed_by").First().Value,
                                    typkesky = groundspeak.Elements(groundspeakNS + "type").First().Value,
                                    hint = groundspeak.Elements(groundspeakNS + "encoded_hints").First().Value,
                                    velikost = groundspeak.Elements(groundspeakNS + "container").First().Value,
                                    teren = (float)groundspeak.Elements(groundspeakNS + "terrain").First(),
                                    obtiznost = (float)groundspeak.Elements(groundspeakNS + "difficulty").First(),
                                    listing = groundspeak.Elements(groundspeakNS + "short_description").First().Value + groundspeak.Elements(groundspeakNS + "long_description").First().Value,
                                    logy = (from queryl in groundspeak.Elements(groundspeakNS + "logs").Descendants(groundspeakNS + "log")
                                            select new Log_Class
                                            {
                                                // One Log_Class per log element found under the
                                                // cache's logs element, holding finder, type, date
                                                // and text.
                                                uzivatel = queryl.Elements(groundspeakNS + "finder").First().Value,
                                                typlogu = queryl.Elements(groundspeakNS + "type").First().Value,
                                                caslogu = (DateTime)queryl.Elements(groundspeakNS + "date").First(),
                                                textlogu = queryl.Elements(groundspeakNS + "text").First().Value
                                            }).ToObservable(),
                                    waypointy = (from queryw in loadedData.Descendants(gpxNS + "wpt")
                                                 where queryw.Element(gpxNS + "type").Value.Contains("Waypoint") && queryw.Element(gpxNS + "name").Value.Substring(2) == query.Element(gpxNS + "name").Value.Substring(2)
                                                 select new Waypoint_Class
                                                 {
                                                     // Child waypoints are matched by name from the third
                                                     // character on, so the waypoint "XY1234" goes with
                                                     // the cache "AB1234". Names shorter than two
                                                     // characters make Substring throw, which ends in the
                                                     // catch.
                                                     nazevwaypointu = queryw.Element(gpxNS + "desc").Value,
                                                     kodwaypointu = queryw.Element(gpxNS + "name").Value,
                                                     souradnicewaypointu = new GeoCoordinate(PomFce.PrevedNaDouble(queryw.Attribute("lat").Value), PomFce.PrevedNaDouble(queryw.Attribute("lon").Value)),
                                                     typwaypointu = queryw.Element(gpxNS + "sym").Value,
                                                     popiswaypointu = queryw.Element(gpxNS + "cmt").Value
                                                 }).ToObservable()
                                };
                // The query result is passed to ToObservable, and the collection it returns
                // becomes the new list's caches.
                return keskyList.ToObservable();
            }
            catch(Exception ex)
            {
                MessageBox.Show("nějaký zádrhel při parsování dat z gpx", "Ouha!", MessageBoxButton.OK);
                return null;
            }
        }

        #region importovani
        // importuje ze zadaneho odkazu
        private void importujButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty or blank address stops the import before anything is queued.
            if (string.IsNullOrWhiteSpace(adresaTextBox.Text)) { MessageBox.Show("prázdná cesta", "Chyba!", MessageBoxButton.OK); return; }

            // File name is the text after the last '/'; with no slash LastIndexOf gives -1, so the
            // whole text is used. Example: "a/b/moje.gpx" gives "moje.gpx".
            string nazevSouboruGPX = adresaTextBox.Text.Substring(adresaTextBox.Text.LastIndexOf("/") + 1);

            // Everything after the last dot must be exactly "gpx". So "abc.gpx" and "a.b.gpx" pass,
            // while "abc.GPX" is rejected.
            if (nazevSouboruGPX.Substring(nazevSouboruGPX.LastIndexOf('.') + 1) != "gpx") { MessageBox.Show("zadejte cestu k souboru gpx", "Chyba!", MessageBoxButton.OK); return; }

            // Compares each shown list with the file name minus ".gpx". On a match, Cancel ends
            // the import and OK marks the name as taken, so a suffix is added later.
            if (seznamyListBox.Items != null)
            {
                foreach (SeznamKesek_Class seznam in seznamyListBox.Items)
                {
                    if (seznam.nazev == nazevSouboruGPX.Replace(".gpx", ""))
                    {
                        if (MessageBox.Show("chcete jej přejmenovat?\n(jinak nebude seznam importován)", "Seznam s tímto názvem již existuje!", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;
                        bExistuje = true;
                    }
                }
            }
            try
            {
                using (IsolatedStorageFile úložiště = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Background transfers download into the "shared/transfers" folder, so it is
                    // created when absent.
                    if (!úložiště.DirectoryExists("shared/transfers"))
                    {
                        úložiště.CreateDirectory("shared/transfers");
                    }

                    // The address is escaped before it becomes the download URI, so characters
                    // such as spaces do not break the Uri.
                    pozadavek = new BackgroundTransferRequest(new Uri(Uri.EscapeUriString(adresaTextBox.Text), UriKind.RelativeOrAbsolute));
                    pozadavek.Method = "GET";
                    // The downloaded file keeps the GPX file name, so its path later yields the
                    // list name.
                    pozadavek.DownloadLocation = new Uri("shared/transfers/" + nazevSouboruGPX, UriKind.RelativeOrAbsolute); // kam se má dočasně uložit
                    // Lets the download run on a cellular network and on battery power.
                    pozadavek.TransferPreferences = TransferPreferences.AllowCellularAndBattery;
                    stavNapisTextBlock.Text = "Připravuji...";
                    try
                    {
                        // Any failure of Add is reported as an already imported list and stops the
                        // import before App.aktSeznam is replaced.
                        BackgroundTransferService.Add(pozadavek);
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show("daný seznam byl už importován", "Ouha!", MessageBoxButton.OK);
                        return;
                    }
                    // Takes the file name from the download path and drops ".gpx", giving the same
                    // name used in the duplicate check.
                    string nazev = pozadavek.DownloadLocation.OriginalString.Substring(pozadavek.DownloadLocation.OriginalString.LastIndexOf("/") + 1).Replace(".gpx", "");
                    // The import fills a new list, not the one last opened.
                    App.aktSeznam = new SeznamKesek_Class();
                    if (bExistuje)
                    {
                        // Example: "moje" imported at 14:05:09 becomes "moje_(14-5-9)"; the parts
                        // are not zero-padded.
                        App.aktSeznam.nazev = nazev + "_(" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + ")" ;
                        bExistuje = false;
                    }
                    else
                        App.aktSeznam.nazev = nazev;

                    App.aktSeznam.datum = DateTime.Now;
                    importujButton.IsEnabled = false; // zabrani nahodnemu provedu dalsiho importu, dokud nebude predesly dokoncen

                    // The two handlers update the status labels and finish the import when the
                    // transfer ends.
                    pozadavek.TransferProgressChanged += new EventHandler<BackgroundTransferEventArgs>(pozadevek_TransferProgressChanged);
                    pozadavek.TransferStatusChanged += new EventHandler<BackgroundTransferEventArgs>(pozadavek_TransferStatusChanged);
                }
            }
            catch (Exception ex) { MessageBox.Show("nepodařilo se importovat seznam", "Ouha!", MessageBoxButton.OK); }
        }

        void pozadevek_TransferProgressChanged(Object sender, BackgroundTransferEventArgs e)
        {
            // Shows bytes received against the total, both formatted by PomFce.HezkeJednotky.
            stavPrenesenoTextBlock.Text = PomFce.HezkeJednotky(e.Request.BytesReceived) + "/" + PomFce.HezkeJednotky(e.Request.TotalBytesToReceive);
            stavNapisTextBlock.Text = "Stahuji...";
        }
        void pozadavek_TransferStatusChanged(Object sender, BackgroundTransferEventArgs e)
        {
            // Only Waiting, Paused and Completed change the labels; other states leave them as
            // they are. Completed covers both success and failure, told apart by the HTTP status
            // code.
            switch (e.Request.TransferStatus)
            {
                case TransferStatus.Waiting:
                    stavNapisTextBlock.Text = "Čeká...";
                    break;
                case TransferStatus.Paused:
                    stavNapisTextBlock.Text = "Pozastaven";
                    break;
                case TransferStatus.Completed: // dokonceni
                    // 200 is a full response and 206 a partial one; both are taken as a good file.
                    if (e.Request.StatusCode == 200 || e.Request.StatusCode == 206) // soubor je ok
                    {
                        stavNapisTextBlock.Text = "Staženo!";
                        importujButton.IsEnabled = true;
                        // DownloadLocation holds the isolated storage path the file was written
                        // to, which vyparsujGPX opens.
                        App.aktSeznam.kesky = vyparsujGPX(e.Request.DownloadLocation.OriginalString);
                        // Parsing failed. The request leaves the transfer queue, so that the address
                        // can be imported again.
                        if (App.aktSeznam.kesky == null) { BackgroundTransferService.Remove(e.Request); return; }

                        // Each count is written only when at least one cache of that type exists.
                        // Otherwise the new list keeps its count of zero.
                        if (App.aktSeznam.kesky.Any(x => x.typkesky == "Traditional Cache"))
                            App.aktSeznam.tradicnicache = (uint)App.aktSeznam.kesky.Count(x => x.typkesky == "Traditional Cache");
                        if (App.aktSeznam.kesky.Any(x => x.typkesky == "Multi-cache"))
                            App.aktSeznam.multicache = (uint)App.aktSeznam.kesky.Count(x => x.typkesky == "Multi-cache");
                        if (App.aktSeznam.kesky.Any(x => x.typkesky == "Unknown Cache"))
                            App.aktSeznam.unknowncache = (uint)App.aktSeznam.kesky.Count(x => x.typkesky == "Unknown Cache");
                        if (App.aktSeznam.kesky.Any(x => x.typkesky == "Earthcache"))
                            App.aktSeznam.earthcache = (uint)App.aktSeznam.kesky.Count(x => x.typkesky == "Earthcache");

                        // The list is written first; it joins seznamy only when no list has its
                        // name. Then nactiSeznamyZIS adds any other new files and sorts.
                        App.serializujAktSeznam();

                        if (!seznamy.Any(x => x.nazev == App.aktSeznam.nazev)) seznamy.Add(App.aktSeznam);

                        nactiSeznamyZIS(); // nacteni
                        // Removing the finished request frees its address for a later import.
                        BackgroundTransferService.Remove(e.Request); // odebrani z fronty
                    }
                    else
                    {
                        stavNapisTextBlock.Text = "Chyba při stahování!";
                        // The error message is matched as exact text to choose the label; any
                        // other message is shown as it is.
                        switch (e.Request.TransferError.Message)
                        {
                            case "The http network provider returned an error":
                                stavPrenesenoTextBlock.Text = "Hledaný soubor nebyl nalezen";
                                break;
                            case "The request has already been canceled":
                                stavNapisTextBlock.Text = "Stahování zrušeno";
                                stavPrenesenoTextBlock.Text = "";
                                break;
                            default:
                                stavPrenesenoTextBlock.Text = e.Request.TransferError.Message;
                                break;
                        }
                        importujButton.IsEnabled = true;
                        // Any exception from Remove is swallowed, so the import button stays
                        // enabled and the page keeps working.
                        try
                        {
                            BackgroundTransferService.Remove(e.Request);
                        }
                        catch(Exception ex) { }
                    }
                    break;

            }
        }
        private void zrusButton_Click(object sender, RoutedEventArgs e)
        {
            // Enables the button again and cancels the latest request. Any exception from Remove
            // is ignored, and the labels are reset in every case.
            importujButton.IsEnabled = true;
            try
            {
                BackgroundTransferService.Remove(pozadavek);
            }
            catch(Exception ex) { }
            stavNapisTextBlock.Text = "Zrušeno!";
            stavPrenesenoTextBlock.Text = "";
        }
        #endregion

        #region generovani
        /// <summary>
        /// Reads every file in "kesky" and deserializes, as SeznamKesek_Class, each file whose name
        /// minus ".xml" matches no list in seznamy. Then it hands the collection to
        /// App.PridejNeboZmen and sorts it by name.
        /// </summary>
        private void nactiSeznamyZIS()
        {
            progressIndicator.IsVisible = true;
            try
            {
                using (IsolatedStorageFile úložiště = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (úložiště.DirectoryExists("kesky"))
                    {
                        // The "not found" text shows when the folder is empty or missing and hides
                        // once at least one file exists.
                        if (úložiště.GetFileNames("kesky/*").Length > 0) nenalezenyTextBlock.Visibility = Visibility.Collapsed;
                        else nenalezenyTextBlock.Visibility = Visibility.Visible;

                        foreach(string soubor in úložiště.GetFileNames("kesky/*"))
                        {
                            if (!seznamy.Any(x => x.nazev == soubor.Replace(".xml", "")))
                            {
                                using (var stream = úložiště.OpenFile("kesky/" + soubor, System.IO.FileMode.Open))
                                {
                                    XmlSerializer deserializer = new XmlSerializer(typeof(SeznamKesek_Class));
                                    seznamy.Add((SeznamKesek_Class)deserializer.Deserialize(stream));
                                }
                            }
                        }
                        // Stored under the key "seznamy", the same key onLoaded reads from
                        // settings.
                        App.PridejNeboZmen("seznamy", seznamy);
                    }
                    else nenalezenyTextBlock.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("nějaký zádrhel při čtení z paměti", "Ouha!", MessageBoxButton.OK);
            }
            // ToList copies the sorted order before Clear, and re-adding keeps the same collection
            // instance bound. This also runs after a storage error, so the list box is always
            // bound.
            List<SeznamKesek_Class> serazene = seznamy.OrderBy(x => x.nazev).ToList();
            seznamy.Clear();
            foreach (SeznamKesek_Class seznam in serazene) seznamy.Add(seznam);
            seznamyListBox.DataContext = seznamy;
            progressIndicator.IsVisible = false;
        }
        #endregion

        #region gesta
        /// <summary>
        /// With GPS disabled and a saved last position, the user can choose to use that position or
        /// stop; with no saved position the tap goes on. The list in seznamy with the tapped item's
        /// name becomes App.aktSeznam, and the page for that list opens.
        /// </summary>
        private void seznamy_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (App.aktPozice.stav == "GPS: zakázána")
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("posledni_pozice"))
                {
                    GeoCoordinate posledni = IsolatedStorageSettings.ApplicationSettings["posledni_pozice"] as GeoCoordinate;
                    if (MessageBox.Show("chcete použít poslední známou pozici?\n" + PomFce.StupneNaStupneMinuty(posledni.Latitude, posledni.Longitude), "GPS zakázana!", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;
                    App.aktPozice.pozice = posledni;
                }
            }
            try
            {
                // Items.Count() is the LINQ count; a null SelectedItem makes the name lookup
                // throw, and the empty catch swallows it.
                if ((sender as ListBox).Items.Count() > 0)
                {
                    
                    App.aktSeznam = seznamy.First(x => x.nazev == ((sender as ListBox).SelectedItem as SeznamKesek_Class).nazev);
                    NavigationService.Navigate(new Uri("/SeznamKesek.xaml", UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception ex) { }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Finds the list box item that holds the menu item's data and takes its content as the
            // list the action applies to. The header text then selects rename or delete.
            vybranySeznam = ((seznamyListBox.ItemContainerGenerator.ContainerFromItem((sender as Microsoft.Phone.Controls.MenuItem).DataContext)) as ListBoxItem).Content as SeznamKesek_Class;
            switch ((sender as Microsoft.Phone.Controls.MenuItem).Header.ToString())
            {
                case "Přejmenovat":
                    prejmenujBorder.Visibility = Visibility.Visible;
                    prejmenujTmaStackPanel.Visibility = Visibility.Visible;
                    starySeznam = vybranySeznam;
                    // The binding renames the same object, so the old name is kept for its file.
                    staryNazev = vybranySeznam.nazev;
                    // The rename panel binds to the list object itself, so typing changes
                    // vybranySeznam.nazev at once.
                    prejmenujBorder.DataContext = vybranySeznam;
                    break;
                case "Smazat":
                    if(MessageBox.Show("chcete opravdu smazat seznam?", "Smazat seznam?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // App.aktSeznam is replaced by an empty list before the delete. The file
                        // is deleted and the list removed from seznamy only when its file exists;
                        // otherwise nothing changes.
                        App.aktSeznam = new SeznamKesek_Class();
                        try
                        {
                            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                            {
                                string cesta = "kesky/" + vybranySeznam.nazev + ".xml";
                                if (storage.FileExists(cesta))
                                {
                                    storage.DeleteFile(cesta);
                                    seznamy.Remove(vybranySeznam);
                                    App.PridejNeboZmen("seznamy", seznamy);
                                    nactiSeznamyZIS();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        MessageBox.Show("nepodařilo se smazat seznam", "Ouha!", MessageBoxButton.OK);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Must follow the rename branch of MenuItem_Click. It writes the list under its new name
        /// through App.aktSeznam, adds the object again, then deletes the old file. Because
        /// starySeznam is the same object, Remove takes out its first occurrence and one entry
        /// stays at the end of the collection.
        /// </summary>
        private void prejmenujButton_Click(object sender, RoutedEventArgs e)
        {
            // An unchanged name has nothing to rename: its file stays.
            if (vybranySeznam.nazev == staryNazev) { zavriDetaily_Tap(this, null); return; }
            // The name of another list would overwrite that list's file.
            if (seznamy.Any(x => x != vybranySeznam && x.nazev == vybranySeznam.nazev)) { MessageBox.Show("zvolte jiný název", "Seznam s tímto názvem již existuje!", MessageBoxButton.OK); return; }
            App.aktSeznam = vybranySeznam;
            App.serializujAktSeznam();
            seznamy.Add(vybranySeznam);
            App.PridejNeboZmen("seznamy", seznamy);
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Old file path built from the name saved when the panel opened.
                    string cesta = "kesky/" + staryNazev + ".xml";
                    if (storage.FileExists(cesta))
                    {
                        storage.DeleteFile(cesta);
                        seznamy.Remove(starySeznam);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("nepodařilo se smazat seznam", "Ouha!", MessageBoxButton.OK);
            }
            // With staryNazev set to the new name, the cleanup in zavriDetaily_Tap keeps the new
            // name instead of undoing it.
            staryNazev = vybranySeznam.nazev;
            zavriDetaily_Tap(this, null);
        }

        private void zavriDetaily_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Both panels are hidden together; the overlay is closed only while the rename panel
            // is visible. A list that was not renamed gets back the name its file has.
            if (prejmenujBorder.Visibility == Visibility.Visible)
            {
                vybranySeznam.nazev = staryNazev;
                prejmenujBorder.Visibility = Visibility.Collapsed;
                prejmenujTmaStackPanel.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        private void nastaveniMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the settings page.
            NavigationService.Navigate(new Uri("/Nastaveni.xaml", UriKind.RelativeOrAbsolute));
        }

    }
}
