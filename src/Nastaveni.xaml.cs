/*
 * A settings page that loads two stored location preferences into its controls and writes changes
 * back through App.PridejNeboZmen. The constructor reads the "presnost" accuracy mode into a
 * toggle switch and the "presnost_metry" distance into a picker, then sets bNacteno so that later
 * picker changes are saved. The toggle's click handler flips the mode by comparing its own label
 * text, and the picker handler stores the chosen metres and applies them to
 * App.gps.MovementThreshold. GPSPozice_Class is a bindable holder for a status text and a
 * coordinate. Whenever the coordinate is set, it raises PropertyChanged for the coordinate and for
 * its three derived display strings.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace Kompas
{
    public partial class Nastaveni : PhoneApplicationPage
    {
        /// <summary>
        /// Stays false until the constructor has restored the saved picker index, so selection
        /// changes raised during loading are not written back to settings.
        /// </summary>
        private bool bNacteno = false;
        /// <summary>
        /// Lets the restart warning appear only on the first toggle click for each page instance.
        /// </summary>
        private bool jenJednou = true;

        public Nastaveni()
        {
            InitializeComponent();

            //nastavim animace navigace stranek
                    NavigationInTransition navIn = new NavigationInTransition() 
                    { 
                    Backward = new TurnstileTransition() { Mode = TurnstileTransitionMode.BackwardIn }, 
                    Forward = new TurnstileTransition() { Mode = TurnstileTransitionMode.ForwardIn } 
                    }; 
                    NavigationOutTransition navOut = new NavigationOutTransition() 
                    { 
                    Backward = new TurnstileTransition() { Mode = TurnstileTransitionMode.BackwardOut }, 
                    Forward = new TurnstileTransition() { Mode = TurnstileTransitionMode.ForwardOut } 
                    }; 
                    TransitionService.SetNavigationInTransition(this, navIn); 
                    TransitionService.SetNavigationOutTransition(this, navOut);
//konec animaci

            pozadovanaPresnost.ItemsSource = new string[] { "5 metrů", "15 metrů", "30 metrů", "50 metrů" };

            //nastaveni
            if (IsolatedStorageSettings.ApplicationSettings.Contains("presnost"))
            {
                // The stored value is cast back to GeoPositionAccuracy. Any value other than High,
                // and also a missing key, shows the unchecked default-accuracy state.
                if ((GeoPositionAccuracy)IsolatedStorageSettings.ApplicationSettings["presnost"] == GeoPositionAccuracy.High)
                {
                    vysokaCiVychoziPresnost.IsChecked = true;
                    vysokaCiVychoziPresnost.Content = "vysoká přesnost";
                }
                else
                {
                    vysokaCiVychoziPresnost.IsChecked = false;
                    vysokaCiVychoziPresnost.Content = "výchozí přesnost";
                }
            }
            else
            {
                vysokaCiVychoziPresnost.IsChecked = false;
                vysokaCiVychoziPresnost.Content = "výchozí přesnost";
            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains("presnost_metry"))
            {
                // Stored metres are the list label without its " metrů" suffix, so for example
                // "30" maps to index 2. An unrecognised value leaves the picker's selection as it
                // was.
                switch ((string)IsolatedStorageSettings.ApplicationSettings["presnost_metry"])
                {
                    case "5":
                        pozadovanaPresnost.SelectedIndex = 0;
                        break;
                    case "15":
                        pozadovanaPresnost.SelectedIndex = 1;
                        break;
                    case "30":
                        pozadovanaPresnost.SelectedIndex = 2;
                        break;
                    case "50":
                        pozadovanaPresnost.SelectedIndex = 3;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                //defaul 15metru
                pozadovanaPresnost.SelectedIndex= 1;
            }


            bNacteno = true;
        }

        private void Presnost_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current mode is read from the label text rather than from IsChecked, so these
            // label strings must match those set in the constructor exactly.
            if (((sender as ToggleSwitch).Content as string) == "vysoká přesnost")
            {
                vysokaCiVychoziPresnost.IsChecked = false;
                vysokaCiVychoziPresnost.Content = "výchozí přesnost";
                App.PridejNeboZmen("presnost", GeoPositionAccuracy.Default);
            }
            else
            {
                vysokaCiVychoziPresnost.IsChecked = true;
                vysokaCiVychoziPresnost.Content = "vysoká přesnost";
                App.PridejNeboZmen("presnost", GeoPositionAccuracy.High);
            }

            if (jenJednou)
            {
                MessageBox.Show("změna se projeví až po restartu programu", "Varování!", MessageBoxButton.OK);
                jenJednou = false;
            }
        }

        private void pozadovanaPresnost_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bNacteno)
            {
                // For example, "15 metrů" becomes "15", which is saved as a string and converted
                // with Convert.ToInt16 into a movement threshold of 15.
                App.PridejNeboZmen("presnost_metry", (sender as ListPicker).SelectedItem.ToString().Replace(" metrů", ""));
                App.gps.MovementThreshold = Convert.ToInt16((sender as ListPicker).SelectedItem.ToString().Replace(" metrů", ""));
            }
        }
    }

    #region class_gpspozice
    //poskytuje tridu pro dynamickou vazbu
    //rozsiruje komponent o nezbytne vlasnosti pro dynamicku zmenu udaju
    //http://msdn.microsoft.com/en-us/library/ms750604.aspx#INotifyPropertyChangedX
    public class GPSPozice_Class : System.ComponentModel.INotifyPropertyChanged
    {

        // The event that Windows Phone will listen for.
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        public void NotifyPropertyChanged(string nazev)
        {
            // With no subscribers the event is null and nothing is raised.
            if (null != PropertyChanged)
            {

                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nazev));

            }
        }

        private string _stav;
        /// <summary>
        /// Starts as GeoCoordinate.Unknown, so the degree-minute text reads "neznámá" before the
        /// first coordinate is assigned.
        /// </summary>
        private System.Device.Location.GeoCoordinate _pozice = System.Device.Location.GeoCoordinate.Unknown;


        // Declare the items of the public property.
        // The public property provides a way to read and write values contained in the items.
        public string stav
        {
            get
            {
                return _stav;
            }
            set
            {
                _stav = value;

                // Call NotifyPropertyChanged when the source property is updated.
                NotifyPropertyChanged("stav");
            }
        }


        public System.Device.Location.GeoCoordinate pozice
        {
            get
            {
                return _pozice;
            }
            set
            {
                _pozice = value;
                // The three display properties are computed from the coordinate, so bindings to
                // them are notified here as well.
                NotifyPropertyChanged("pozice");
                //potreba dat i ostatni vlastnosti, chyt od toho je-li neplatna sou (pred, platna je operace true)
                NotifyPropertyChanged("nadmorska_vyska");
                NotifyPropertyChanged("rychlost");
                NotifyPropertyChanged("pozice_stupneminuty");
            }
        }

        public string pozice_stupneminuty
        {
            get
            {
                if (!pozice.IsUnknown) return PomFce.StupneNaStupneMinuty(pozice.Latitude, pozice.Longitude);
                else return "neznámá";
            }
        }

        public string nadmorska_vyska
        {
            get
            {
                // Shows the altitude with one decimal place, for example 245.37 becomes "245.4
                // mnm". A zero, negative or NaN altitude fails the test and shows "-".
                return _pozice != null && _pozice.Altitude > 0 ? _pozice.Altitude.ToString("0.0") + " mnm" : "-";
            }
        }

        public string rychlost
        {
            get
            {
                // Speed in metres per second times 3.6 gives km/h, for example 2.5 becomes "9.0
                // km/h". A zero, negative or NaN speed shows "-".
                return _pozice != null && _pozice.Speed > 0 ? (_pozice.Speed * 3.6).ToString("0.0") + " km/h" : "-";
            }
        }

    }
    #endregion

}
