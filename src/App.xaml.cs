using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Threading;
using System.IO.IsolatedStorage;
using System.Device.Location;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Kompas
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        
        public PhoneApplicationFrame RootFrame { get; private set; }

        public static Keska_Class aktkeska = new Keska_Class();
        public static GPSPozice_Class aktPozice = new GPSPozice_Class();
        public static SeznamKesek_Class aktSeznam = new SeznamKesek_Class();
        public static GeoCoordinateWatcher gps;
        
        public static bool ZmenaNastala = false;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // Only creates the watcher when none exists yet, so the static watcher and its two
            // handlers are attached just once.
            if (gps == null)
            {
                IsolatedStorageSettings nastaveni = IsolatedStorageSettings.ApplicationSettings;
                GeoPositionAccuracy presnost = nastaveni.Contains("presnost") ? (GeoPositionAccuracy)nastaveni["presnost"] : GeoPositionAccuracy.Default;
                gps = new GeoCoordinateWatcher(presnost);

                // Falls back to a 15 m movement threshold when no stored value exists; a stored
                // value must fit in Int16 or Convert throws here during app construction.
                gps.MovementThreshold = IsolatedStorageSettings.ApplicationSettings.Contains("presnost_metry") ? Convert.ToInt16(IsolatedStorageSettings.ApplicationSettings["presnost_metry"]) : 15;
                
                gps.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(gps_ZmenaStatusu);
                gps.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(gps_ZmenaPozice);
            }

            // TryStart can block for up to its timeout, so it runs on a separate thread to keep
            // the constructor and splash screen from waiting on the GPS.
            Thread vlaknagps = new Thread(zapniGPSNaPozadi);
            vlaknagps.Start();

        }
        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        public static void serializujAktSeznam()
        {
            // Any failure while opening, creating or serializing ends in a single message box; the
            // exception itself is discarded.
            try
            {
                XmlWriterSettings ulozit = new XmlWriterSettings { Indent = true };
                using (IsolatedStorageFile trezor = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!trezor.DirectoryExists("kesky"))
                        trezor.CreateDirectory("kesky");

                    // The list name becomes the file name, and FileMode.Create overwrites an
                    // earlier save of a list with the same name.
                    using (IsolatedStorageFileStream filestream = trezor.OpenFile("kesky/" + App.aktSeznam.nazev + ".xml", FileMode.Create))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SeznamKesek_Class));
                        using (XmlWriter writer = XmlWriter.Create(filestream, ulozit))
                        {
                            serializer.Serialize(writer, App.aktSeznam);
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("nepodařilo se uložit seznam", "Ouha!", MessageBoxButton.OK);
            }
        }

        public static void PridejNeboZmen(string klic, Object hodnota)
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains(klic))
            {
                // Uses reference equality on object, so boxed values that are equal but separate
                // instances still count as different and are overwritten.
                if (!(IsolatedStorageSettings.ApplicationSettings[klic] == hodnota))
                    IsolatedStorageSettings.ApplicationSettings[klic] = hodnota;
            }
            else
            {
                IsolatedStorageSettings.ApplicationSettings.Add(klic, hodnota);
            }
            // Saves after every call, so a value is persisted even when it was unchanged.
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        public static void zapniGPSNaPozadi()
        {
            // Waits at most 60 seconds for the watcher to start; the returned result is not
            // checked, so status updates arrive only through the StatusChanged handler.
            gps.TryStart(true, TimeSpan.FromMilliseconds(60000));
        }

        private void gps_ZmenaStatusu(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // Watcher events are raised off the UI thread; marshalling to the dispatcher keeps
            // aktPozice updates on the UI thread, where bound controls read them.
            Deployment.Current.Dispatcher.BeginInvoke(() => { ZmenaStatusu(e); });
        }

        private void ZmenaStatusu(GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    aktPozice.stav = "GPS: zakázána";
                    break;
                case GeoPositionStatus.Initializing:
                    aktPozice.stav = "GPS: inicializace";
                    break;
                case GeoPositionStatus.NoData:
                    aktPozice.stav = "GPS: nemá data";
                    break;
                case GeoPositionStatus.Ready:
                    // HorizontalAccuracy is NaN or non-positive when unknown; the test shows "-"
                    // instead of a meaningless number. Example: 4.25 prints as "4.3 m".
                    aktPozice.stav = "GPS: běží... (přesnost: " + (gps.Position.Location.HorizontalAccuracy > 0 ? gps.Position.Location.HorizontalAccuracy.ToString("0.0") + " m)" : "-)");
                    break;
            }
        }

        private void gps_ZmenaPozice(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Same dispatcher hop as the status handler, so position, status and the change flag
            // are all written on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() => { ZmenaPozice(e); });
        }

        private void ZmenaPozice(GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            aktPozice.pozice = e.Position.Location;
            aktPozice.stav = "GPS: běží... (přesnost: " + (gps.Position.Location.HorizontalAccuracy > 0 ? gps.Position.Location.HorizontalAccuracy.ToString("0.0") + " m)" : "-)");

            // Saves the last fix to settings on every position event, so each movement past the
            // threshold also writes settings to storage.
            PridejNeboZmen("posledni_pozice", e.Position.Location);
            // Flag raised after every position update for other code to poll; nothing here clears
            // it.
            ZmenaNastala = true;
        }
    }
}
