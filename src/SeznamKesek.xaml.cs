/*
 * Shows the current geocache list (App.aktSeznam.kesky) on a pivot page. The page has an
 * all-caches tab and one tab for each cache type that occurs in the list, and the list is sorted
 * by the criterion chosen in a list picker. The constructor removes tabs for absent types and puts
 * counts into the headers. Each arrival on the page recomputes distance and azimuth from
 * App.aktPozice, re-sorts by replacing the shared collection, and marks the type tabs stale; the
 * selection handler then rebuilds only the tab being shown. Hiding found caches swaps in a
 * filtered copy and keeps the full collection in starySeznam, which is put back into App.aktSeznam
 * before leaving for the cache page or going back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;


namespace Kompas
{
    public partial class SeznamKesek : PhoneApplicationPage
    {
        /// <summary>
        /// Items of the sort picker; OnNavigatedTo switches on these exact strings, so an item
        /// whose text matches no case falls to the default, which orders by name.
        /// </summary>
        string[] seraditDle = { "vzdálenosti", "názvu", "velikosti", "GC kódu", "obtížnosti", "terénu" };
        /// <summary>
        /// True only when the list holds at least one cache of that type, which is also the only
        /// case in which its tab is kept; the selection handler checks these flags before filling a
        /// tab.
        /// </summary>
        bool bTradicni = false, bMulti = false, bUnknown = false, bEarth = false;
        /// <summary>
        /// Stale flags for the type tabs: true means the tab's ItemsSource still queries a
        /// collection that has since been replaced in App.aktSeznam.
        /// </summary>
        bool bZmenaT = false, bZmenaM = false, bZmenaU = false, bZmenaE = false;
        /// <summary>
        /// Sort direction, set by the two sort buttons before they open the picker; true orders
        /// ascending.
        /// </summary>
        bool bVzestupne=true;
        ProgressIndicator progressIndicator = new ProgressIndicator();
        /// <summary>
        /// The full collection saved when found caches are hidden; OnNavigatedTo compares it by
        /// reference with App.aktSeznam.kesky to tell whether the full list was restored while
        /// away.
        /// </summary>
        ObservableCollection<Keska_Class> starySeznam = new ObservableCollection<Keska_Class>();

        public SeznamKesek()
        {
            InitializeComponent();

            //nastaveni tranzicí
            NavigationInTransition transition = new NavigationInTransition();
            transition.Backward = new TurnstileTransition { Mode = TurnstileTransitionMode.BackwardIn };
            transition.Forward = new TurnstileTransition { Mode = TurnstileTransitionMode.ForwardIn };

            TransitionService.SetNavigationInTransition(this, transition);

            NavigationOutTransition transitionout = new NavigationOutTransition();
            transitionout.Backward = new TurnstileTransition { Mode = TurnstileTransitionMode.BackwardOut };
            transitionout.Forward = new TurnstileTransition { Mode = TurnstileTransitionMode.ForwardOut };

            TransitionService.SetNavigationOutTransition(this, transitionout);

            //progress indikátor
            progressIndicator.IsIndeterminate = true;
            progressIndicator.Text = "řadím kešky...";
            SystemTray.SetProgressIndicator(this, progressIndicator);


            seraditDleListPicker.ItemsSource = seraditDle;

            // Menu item 0 is the hide/show-found toggle, read by its Text elsewhere; it is enabled
            // here only if some cache in the list is marked found.
            if (App.aktSeznam.kesky.Any(x => x.nalezena == true))
                (this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = true;

            // Runs once per page instance, so the count is appended once; a header "X" over 42
            // caches becomes "X (42)".
            vsePivotItem.Header = vsePivotItem.Header + " (" + App.aktSeznam.kesky.Count() + ")";

            if (App.aktSeznam.kesky.Any(x => x.typkesky == "Traditional Cache"))
            {
                bTradicni = true;
                // The number shown is the list's stored tradicnicache value, not a count taken
                // from the collection here.
                tradicniPivotItem.Header = tradicniPivotItem.Header + " (" + App.aktSeznam.tradicnicache.ToString() + ")";
            }
            else
            {
                // With the tab removed it can never be selected, and bTradicni stays false, so its
                // list box is never filled.
                seznamKesekPivot.Items.Remove(tradicniPivotItem);
            }

            if (App.aktSeznam.kesky.Any(x => x.typkesky == "Multi-cache"))
            {
                bMulti = true;
                multiPivotItem.Header = multiPivotItem.Header + " (" + App.aktSeznam.multicache.ToString() + ")";
            }
            else
            {
                seznamKesekPivot.Items.Remove(multiPivotItem);
            }

            if (App.aktSeznam.kesky.Any(x => x.typkesky == "Unknown Cache"))
            {
                bUnknown = true;
                unknownPivotItem.Header = unknownPivotItem.Header + " (" + App.aktSeznam.unknowncache.ToString() + ")";
            }
            else
            {
                seznamKesekPivot.Items.Remove(unknownPivotItem);
            }

            if (App.aktSeznam.kesky.Any(x => x.typkesky == "Earthcache"))
            {
                bEarth = true;
                earthPivotItem.Header = earthPivotItem.Header + " (" + App.aktSeznam.earthcache.ToString() + ")";
            }
            else
            {
                seznamKesekPivot.Items.Remove(earthPivotItem);
            }

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The indicator is shown for the whole recompute and re-sort and hidden again at the
            // end of this method.
            progressIndicator.IsVisible = true;
            statusTextBlock.DataContext = App.aktPozice;
            // Back from the cache page, which had the whole list, the found caches are hidden again.
            if ((this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text == "zobraz nalezené kešky" && App.aktSeznam.kesky == starySeznam)
                App.aktSeznam.kesky = starySeznam.Where(x => x.nalezena == false).ToObservable();

            //vypočti vzdálenost
            if (!App.aktPozice.pozice.IsUnknown && App.aktPozice.pozice.Latitude != 0 && App.aktPozice.pozice.Longitude != 0)
            {
                // Runs only with a known position and no coordinate exactly zero; otherwise each
                // cache keeps its earlier vzdalenost and azimut, and sorting by distance uses
                // those values.
                foreach (Keska_Class item in App.aktSeznam.kesky)
                {
                    item.vzdalenost = item.souradnice.GetDistanceTo(App.aktPozice.pozice);
                    item.azimut = PomFce.VypoctiAzimut(App.aktPozice.pozice, item.souradnice);
                }
            }

            // Every case builds a new ordered collection and assigns it to App.aktSeznam.kesky, so
            // the list bound before this point is no longer the shared one.
            switch (seraditDleListPicker.SelectedItem.ToString())
            {
                case "vzdálenosti": if (bVzestupne) 
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.vzdalenost).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.vzdalenost).ToObservable();
                        break;
                case "názvu": if (bVzestupne) 
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.nazev).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.nazev).ToObservable();
                        break;
                case "velikosti": if (bVzestupne) 
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.velikost_cislo).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.velikost_cislo).ToObservable();
                        break;
                case "GC kódu": if (bVzestupne) 
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.gckod).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.gckod).ToObservable();
                        break;
                case "obtížnosti": if (bVzestupne) 
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.obtiznost).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.obtiznost).ToObservable();
                        break;
                case "terénu": if (bVzestupne)
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.teren).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.teren).ToObservable();
                            break;
                // Any picker text outside the listed cases sorts by name in the chosen direction.
                default: if (bVzestupne)
                        App.aktSeznam.kesky = App.aktSeznam.kesky.OrderBy(x => x.nazev).ToObservable();
                        else App.aktSeznam.kesky = App.aktSeznam.kesky.OrderByDescending(x => x.nazev).ToObservable();
                    break;
            }

            // Only the all-caches tab is rebound here; the type tabs still query the replaced
            // collection until the flags below get them rebuilt.
            seznamVsechKesekListBox.ItemsSource = App.aktSeznam.kesky;
            // Marks every type tab as stale, because each one holds a query over the collection
            // that was just replaced; the selected tab is rebuilt now, the others when selected.
            this.bZmenaT = this.bZmenaM = this.bZmenaU = this.bZmenaE = true;
            // Called directly with null event args, which is possible because the handler reads
            // only the sender.
            seznamKesekPivot_SelectionChanged(seznamKesekPivot, null);

            progressIndicator.IsVisible = false;
        }

        /// <summary>
        /// The event is not cancelled, so back navigation still proceeds after the full list is
        /// restored.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Leaving the list gives it back the found caches that the menu hid.
            if ((this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text == "zobraz nalezené kešky")
                App.aktSeznam.kesky = starySeznam;
        }

        /// <summary>
        /// A tab is rebuilt only if it is the one selected, its type exists and it is stale. The
        /// Where query is lazy, so it is evaluated over the collection the list box enumerates, and
        /// its items share order with the all-caches tab.
        /// </summary>
        private void seznamKesekPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            progressIndicator.IsVisible = true;

            if (((sender as Pivot).SelectedItem as PivotItem).Name == "tradicniPivotItem" && bTradicni && bZmenaT)
            {
                seznamTradicnichKesekListBox.ItemsSource = App.aktSeznam.kesky.Where(x => x.typkesky == "Traditional Cache");
                bZmenaT = false;
            }
            if (((sender as Pivot).SelectedItem as PivotItem).Name == "multiPivotItem" && bMulti && bZmenaM)
            {
                seznamMultiKesekListBox.ItemsSource = App.aktSeznam.kesky.Where(x => x.typkesky == "Multi-cache");
                bZmenaM = false;
            }
            if (((sender as Pivot).SelectedItem as PivotItem).Name == "unknownPivotItem" && bUnknown && bZmenaU)
            {
                seznamUnknownKesekListBox.ItemsSource = App.aktSeznam.kesky.Where(x => x.typkesky == "Unknown Cache");
                bZmenaU = false;
            }
            if (((sender as Pivot).SelectedItem as PivotItem).Name == "earthPivotItem" && bEarth && bZmenaE)
            {
                seznamEarthKesekListBox.ItemsSource = App.aktSeznam.kesky.Where(x => x.typkesky == "Earthcache");
                bZmenaE = false;
            }

            progressIndicator.IsVisible = false;
        }

        /// <summary>
        /// Only sets the direction; the picker's choice is applied by the sorting in OnNavigatedTo,
        /// the only code here that reads the picker.
        /// </summary>
        private void seraditVzestupneKesky_Click(object sender, EventArgs e)
        {
            bVzestupne = true;
            seraditDleListPicker.Open();
        }

        /// <summary>
        /// Mirror of the ascending button with bVzestupne false.
        /// </summary>
        private void seraditSestupneKesky_Click(object sender, EventArgs e)
        {
            bVzestupne = false;
            seraditDleListPicker.Open();
        }

        /// <summary>
        /// The selected item from any tab is matched by gckod in the current collection. It is
        /// looked up before the full list is restored, so a filtered view still finds it. Without a
        /// selection the null dereference or First's exception is swallowed, and the tap does
        /// nothing.
        /// </summary>
        private void seznamKesek_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {       
            try
            {
                    //Filtrujeme kliknuti
                    App.aktkeska = App.aktSeznam.kesky.First(x => x.gckod == ((sender as ListBox).SelectedItem as Keska_Class).gckod);
                    // The cache page saves the list, so it gets the found caches that the menu hid.
                    if ((this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text == "zobraz nalezené kešky")
                        App.aktSeznam.kesky = starySeznam;

                    //zobrazí stranu o aktuální kešce
                    this.NavigationService.Navigate(new Uri("/AktKeska.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The selected tab's name becomes the vsechny query value, e.g.
        /// "/Mapa.xaml?vsechny=multiPivotItem".
        /// </summary>
        private void mapa_Click(object sender, EventArgs e)
        {
             //zobrazí mapu kešek
            this.NavigationService.Navigate(new Uri("/Mapa.xaml?vsechny=" + (seznamKesekPivot.SelectedItem as PivotItem).Name, UriKind.RelativeOrAbsolute));
        }

        private void nastaveniMenuItem_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Nastaveni.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The menu text is the only record of the toggle state. Example: 10 caches with 3 found
        /// become a 7-cache copy in the same order, and the 10 are kept in starySeznam.
        /// </summary>
        private void skryjNalezeneMenuItem_Click(object sender, EventArgs e)
        {
            progressIndicator.IsVisible = true;
            if ((sender as Microsoft.Phone.Shell.ApplicationBarMenuItem).Text == "skryj nalezené kešky")
            {
                //uschova
                starySeznam = App.aktSeznam.kesky;
                //vyfiltrování
                App.aktSeznam.kesky = App.aktSeznam.kesky.Where(x => x.nalezena == false).ToObservable();

                (sender as Microsoft.Phone.Shell.ApplicationBarMenuItem).Text = "zobraz nalezené kešky";
            }
            else
            {
                // Brings back the collection saved when hiding, in the order it had then; sorts
                // done while hidden reordered only the filtered copy.
                App.aktSeznam.kesky = starySeznam;
                (sender as Microsoft.Phone.Shell.ApplicationBarMenuItem).Text = "skryj nalezené kešky";
            }

            // The all-caches tab is rebound to whichever collection is now current.
            seznamVsechKesekListBox.ItemsSource = App.aktSeznam.kesky;
            // The collection was replaced, so the selected type tab rebuilds its query now and
            // each other one on its next selection.
            this.bZmenaT = this.bZmenaM = this.bZmenaU = this.bZmenaE = true;
            // Rebuilds the visible type tab at once; the others are rebuilt on their next
            // selection.
            seznamKesekPivot_SelectionChanged(seznamKesekPivot, null);
            // Hidden again once the filter, rebinding and tab rebuild are done.
            progressIndicator.IsVisible = false;
        }
    }
}
