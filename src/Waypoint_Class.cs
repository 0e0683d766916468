/*
 * Holds one waypoint as a bindable model. Setters store the value and raise PropertyChanged, and
 * read-only properties derive an image path, coordinate text and distance text from stored fields.
 * A setter whose field feeds a derived property raises that property's name as well, so bound text
 * and images refresh together.
 */
using System;
using System.ComponentModel;
using System.Device.Location;

namespace Kompas
{
    public class Waypoint_Class : INotifyPropertyChanged
    {
        private String _nazevwaypointu;
        private String _typwaypointu;
        private String _kodwaypointu;
        private String _popiswaypointu;
        private Double _vzdalenost = 0;
        private Double _azimut = 0;
        /// <summary>
        /// Null until assigned; the coordinate text reads "-" meanwhile.
        /// </summary>
        private GeoCoordinate _souradnicewaypointu = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public String typwaypointu
        {
            get { return _typwaypointu; }
            set
            {
                _typwaypointu = value;
                NotifyPropertyChanged("typwaypointu");
                // typ_image is computed from this type, so its name is raised too.
                NotifyPropertyChanged("typ_image");
            }
        }
        public String nazevwaypointu
        {
            get { return _nazevwaypointu; }
            set
            {
                _nazevwaypointu = value;
                NotifyPropertyChanged("nazevwaypointu");
            }
        }
        public String kodwaypointu
        {
            get { return _kodwaypointu; }
            set
            {
                _kodwaypointu = value;
                NotifyPropertyChanged("kodwaypointu");
            }
        }
        public String popiswaypointu
        {
            get { return _popiswaypointu; }
            set
            {
                _popiswaypointu = value;
                NotifyPropertyChanged("popiswaypointu");
            }
        }
        public Double vzdalenost
        {
            get { return _vzdalenost; }
            set
            {
                _vzdalenost = value;
                NotifyPropertyChanged("vzdalenost");
                // Keeps vzdalenost_pekne in step with the distance it formats.
                NotifyPropertyChanged("vzdalenost_pekne");
            }
        }
        public Double azimut
        {
            get { return _azimut; }
            set
            {
                _azimut = value;
                NotifyPropertyChanged("azimut");
            }
        }
        public GeoCoordinate souradnicewaypointu
        {
            get { return _souradnicewaypointu; }
            set
            {
                _souradnicewaypointu = value;
                NotifyPropertyChanged("souradnicewaypointu");
                // Keeps the degree-minute text in step with the coordinate.
                NotifyPropertyChanged("souradnicewaypointu_stupneminuty");
            }
        }

        /// <summary>
        /// Matches the waypoint type text exactly, case included. Unmatched or null types use the
        /// reference image, the same one "Reference Point" gets; "Parking Area" gives
        /// "/Images/waypointy/park.png".
        /// </summary>
        public String typ_image
        {
            get
            {
                switch (_typwaypointu)
                {
                    case "Question to Answer":
                        return "/Images/waypointy/question.png";

                    case "Final Location":
                        return "/Images/waypointy/final.png";

                    case "Parking Area":
                        return "/Images/waypointy/park.png";

                    case "Reference Point":
                        return "/Images/waypointy/reference.png";

                    case "Trailhead":
                        return "/Images/waypointy/trailhead.png";

                    default:
                        return "/Images/waypointy/reference.png";
                }
            }
        }

        /// <summary>
        /// Like the cache's coordinate texts, this gives "-" while no coordinate is set.
        /// </summary>
        public String souradnicewaypointu_stupneminuty
        {
            get { return (souradnicewaypointu != null) ? PomFce.StupneNaStupneMinuty(souradnicewaypointu.Latitude, souradnicewaypointu.Longitude) : "-"; }
        }

        public String vzdalenost_pekne
        {
            // Uses the same rule as the cache's distance text: 2500 gives "2.50 km", 1000 gives
            // "1000 m", and 0 gives "0 m".
            get { return (vzdalenost > 1000) ? (vzdalenost / 1000).ToString("0.00") + " km" : vzdalenost.ToString("0") + " m"; }
        }

        public Waypoint_Class() { }

        public void NotifyPropertyChanged(String nazev)
        {
            // With no handler attached nothing is raised, so setters work before anything binds.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nazev));
            }
        }
    }
}
