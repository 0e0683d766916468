/*
 * Edits an existing waypoint of the current cache, or creates a new one, on the current GPS
 * position. OnNavigatedTo fills both coordinate forms, decimal degrees and degrees with minutes,
 * from the waypoint or from App.aktPozice. The Save handler reads whichever form is selected,
 * checks the range and the name, and updates or appends the waypoint in App.aktkeska.waypointy. It
 * then sets App.ZmenaNastala, writes the whole list to storage and goes back. In edit mode the
 * name and description fields are bound to the waypoint itself, so the Back handler puts back the
 * values saved at navigation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Device.Location;
using System.ComponentModel;

namespace Kompas
{
    public partial class PridejWaypoint : PhoneApplicationPage
    {
        /// <summary>
        /// In edit mode this is the list item being edited; in new mode it stays null until Save
        /// creates it, which is what lets OnBackKeyPress tell the two modes apart.
        /// </summary>
        Waypoint_Class waypoint;
        /// <summary>
        /// Set when the edited waypoint's coordinates equal the cache's active waypoint, so Save
        /// can move the active target along with it.
        /// </summary>
        bool bBylAktivnim = false;
        String kod, staryNazev, staryPopis;

        public PridejWaypoint()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (NavigationContext.QueryString.TryGetValue("upravit", out kod))
            {
                // First throws if no waypoint carries the code passed in the query string.
                waypoint = App.aktkeska.waypointy.First(x => x.kodwaypointu == kod);

                PageTitle.Text = "upravit waypoint";
                // The binding writes into the waypoint itself, so Back needs what it held.
                staryNazev = waypoint.nazevwaypointu;
                staryPopis = waypoint.popiswaypointu;
                LayoutRoot.DataContext = waypoint;

                // Compared only once, before any edit, because Save replaces the coordinates with
                // a new object.
                if (waypoint.souradnicewaypointu == App.aktkeska.aktivniwaypoint)
                    bBylAktivnim = true;

                waypointSirkaTextBox.Text = waypoint.souradnicewaypointu.Latitude.ToString("0.0000");
                waypointDelkaTextBox.Text = waypoint.souradnicewaypointu.Longitude.ToString("0.0000");
                waypointSirkaStupneTextBox.Text = Math.Floor(Math.Abs(waypoint.souradnicewaypointu.Latitude)).ToString();
                waypointDelkaStupneTextBox.Text = Math.Floor(Math.Abs(waypoint.souradnicewaypointu.Longitude)).ToString();
                // Minutes are the fractional part of the absolute degrees times 60, e.g. latitude
                // 50.0875 gives 50 degrees and 0.0875 × 60 = 5.25000 minutes. The sign moves to
                // the check box.
                waypointSirkaMinutyTextBox.Text = ((Math.Abs(waypoint.souradnicewaypointu.Latitude) - Math.Floor(Math.Abs(waypoint.souradnicewaypointu.Latitude))) * 60).ToString("0.00000");
                waypointDelkaMinutyTextBox.Text = ((Math.Abs(waypoint.souradnicewaypointu.Longitude) - Math.Floor(Math.Abs(waypoint.souradnicewaypointu.Longitude))) * 60).ToString("0.00000");
                // A value of exactly 0 counts as S or W; it makes no difference to the number once
                // multiplied back.
                sirkaCheckBox.IsChecked = (waypoint.souradnicewaypointu.Latitude > 0);
                delkaCheckBox.IsChecked = (waypoint.souradnicewaypointu.Longitude > 0);                
            }
            else
            {
                PageTitle.Text = "nový waypoint";

                // Without an edit code the form starts at the last known GPS position.
                waypointSirkaTextBox.Text = App.aktPozice.pozice.Latitude.ToString("0.0000");
                waypointDelkaTextBox.Text = App.aktPozice.pozice.Longitude.ToString("0.0000");
                waypointSirkaStupneTextBox.Text = Math.Floor(Math.Abs(App.aktPozice.pozice.Latitude)).ToString();
                waypointDelkaStupneTextBox.Text = Math.Floor(Math.Abs(App.aktPozice.pozice.Longitude)).ToString();
                waypointSirkaMinutyTextBox.Text = ((Math.Abs(App.aktPozice.pozice.Latitude) - Math.Floor(Math.Abs(App.aktPozice.pozice.Latitude))) * 60).ToString("0.00000");
                waypointDelkaMinutyTextBox.Text = ((Math.Abs(App.aktPozice.pozice.Longitude) - Math.Floor(Math.Abs(App.aktPozice.pozice.Longitude))) * 60).ToString("0.00000");
                sirkaCheckBox.IsChecked = (App.aktPozice.pozice.Latitude > 0);
                delkaCheckBox.IsChecked = (App.aktPozice.pozice.Longitude > 0);
            }
        }

        private void veStupnichTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows only the Windows virtual key codes for numpad digits (96–105), a minus (189)
            // if the text has none yet, and a period (190) if the text has none yet. Every other
            // key is swallowed.
            if (!((e.PlatformKeyCode >= 96 && e.PlatformKeyCode <= 105) || (e.PlatformKeyCode == 189 && (sender as TextBox).Text.IndexOf('-') <= -1) || (e.PlatformKeyCode == 190 && !((sender as TextBox).Text.IndexOf('.') > -1))))
                e.Handled = true;
        }

        private void veStupnichAMinutachTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Same as above but without minus, since in this form the hemisphere comes from the
            // check boxes.
            if (!((e.PlatformKeyCode >= 96 && e.PlatformKeyCode <= 105) || (e.PlatformKeyCode == 190 && (sender as TextBox).Text.IndexOf('.') <= -1)))
                e.Handled = true;
        }

        private void ulozitTlacitko_Click(object sender, EventArgs e)
        {
            // Only the fields of the selected input form must be filled; the hidden form is
            // ignored.
            if ((veStupnichRadioButton.IsChecked == true && (string.IsNullOrEmpty(waypointSirkaTextBox.Text) || string.IsNullOrEmpty(waypointDelkaTextBox.Text))) || (veStupnichAMinutachRadioButton.IsChecked == true && (string.IsNullOrEmpty(waypointSirkaStupneTextBox.Text) || string.IsNullOrEmpty(waypointDelkaStupneTextBox.Text) || string.IsNullOrEmpty(waypointSirkaMinutyTextBox.Text) || string.IsNullOrEmpty(waypointDelkaMinutyTextBox.Text))))
            {
                MessageBox.Show("některé pole zůstalo nevyplněno", "Prázdný vstup!", MessageBoxButton.OK);
                return;
            }

            double souradniceSirky, souradniceDelky;
            if (veStupnichRadioButton.IsChecked == true)
            {
                souradniceSirky = PomFce.PrevedNaDouble(waypointSirkaTextBox.Text);
                souradniceDelky = PomFce.PrevedNaDouble(waypointDelkaTextBox.Text);
            }
            else
            {
                // Degrees plus minutes / 60, signed by the check box, e.g. 50 and 5.25 with N
                // checked gives +50.0875.
                souradniceSirky = (PomFce.PrevedNaDouble(waypointSirkaStupneTextBox.Text) + PomFce.PrevedNaDouble(waypointSirkaMinutyTextBox.Text) / 60) * (sirkaCheckBox.IsChecked == true ? 1 : -1);
                souradniceDelky = (PomFce.PrevedNaDouble(waypointDelkaStupneTextBox.Text) + PomFce.PrevedNaDouble(waypointDelkaMinutyTextBox.Text) / 60) * (delkaCheckBox.IsChecked == true ? 1 : -1);
            }

            // Checked after conversion, so it applies to both forms.
            if (!(souradniceSirky <= 90 && souradniceSirky >= -90 && souradniceDelky <= 180 && souradniceDelky >= -180))
            {
                MessageBox.Show("šířka -90° až 90°, délka -180° až 180°", "Špatný formát souřadnic!", MessageBoxButton.OK);
                return;
            }

            // In new mode the name is read from the text box; in edit mode the binding has already
            // written it into the waypoint.
            if (string.IsNullOrEmpty(waypointJmenoTextBox.Text))
            {
                MessageBox.Show("Waypoint musí mít název!");
                return;
            }

            if (!NavigationContext.QueryString.TryGetValue("upravit", out kod))
            {
                waypoint = new Waypoint_Class();
                waypoint.nazevwaypointu = waypointJmenoTextBox.Text;
                waypoint.popiswaypointu = waypointPopisTextBox.Text;
                waypoint.souradnicewaypointu = new GeoCoordinate(souradniceSirky, souradniceDelky);
                // The code is unique among the cache's waypoints, so edit and delete find it; like
                // the GPX codes it ends in the cache code's suffix, e.g. "011BBBB" for "GC1BBBB".
                waypoint.kodwaypointu = Enumerable.Range(1, App.aktkeska.waypointy.Count + 1).Select(i => i.ToString("00") + App.aktkeska.gckod.Substring(2)).First(k => !App.aktkeska.waypointy.Any(x => x.kodwaypointu == k));
                // Appended to the cache's list; the list is persisted below by
                // serializujAktSeznam.
                App.aktkeska.waypointy.Add(waypoint);
            }
            else
            {
                (App.aktkeska.waypointy.First(x => x.kodwaypointu == kod)).souradnicewaypointu = new GeoCoordinate(souradniceSirky, souradniceDelky);
                // Keeps the active navigation target on the moved waypoint; otherwise it would
                // still point at the old spot.
                if (bBylAktivnim)
                    App.aktkeska.aktivniwaypoint = new GeoCoordinate(souradniceSirky, souradniceDelky);
            }

            // The page shown next updates the distances at its timer's next tick.
            App.ZmenaNastala = true;
            // The whole current list is written again, not just this waypoint.
            App.serializujAktSeznam();
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Keeps exactly one of the two input forms visible and its radio button checked. Clearing
        /// the degrees button always selects the minutes form.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (veStupnichRadioButton.IsChecked == true)
            {
                veStupnichStackPanel.Visibility = Visibility.Visible;
                veStupnichAMinutachRadioButton.IsChecked = false;
                veStupnichAMinutachStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                veStupnichStackPanel.Visibility = Visibility.Collapsed;
                veStupnichAMinutachRadioButton.IsChecked = true;
                veStupnichAMinutachStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only the labels change here; the sign is applied at Save from IsChecked.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sirkaCheckBox.IsChecked == true) sirkaCheckBox.Content = "N";
            else sirkaCheckBox.Content = "S";
            if (delkaCheckBox.IsChecked == true) delkaCheckBox.Content = "E";
            else delkaCheckBox.Content = "W";
        }

        /// <summary>
        /// Cancel keeps the user on the page. Confirming in edit mode undoes what the binding wrote
        /// into the name and description; coordinate edits are not touched because they only reach
        /// the waypoint on Save.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (MessageBox.Show("vrátit se bez uložení?", "Zpět", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else if (waypoint != null)
            {
                waypoint.nazevwaypointu = staryNazev;
                waypoint.popiswaypointu = staryPopis;
            }
        }
    }
}
