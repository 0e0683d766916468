/*
 * Holds one cache listing as a bindable model. Each property setter stores its value and then
 * raises PropertyChanged with the property's own name through NotifyPropertyChanged, so bound
 * views refresh. Read-only properties (an image path, a size rank, coordinate text and distance
 * text) are computed on demand from stored fields. Because those properties have no setters, the
 * setters of their source fields also raise their names. Logs and waypoints live in separate
 * observable collections of Log_Class and Waypoint_Class items, and PomFce supplies the
 * degree-and-minute formatting.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Device.Location;
using System.Collections.ObjectModel;

namespace Kompas
{
    public class Keska_Class : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only through NotifyPropertyChanged; null while nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private String _nazev;
        private String _gckod;
        private String _zakladatel;
        private String _typkesky;
        private String _hint;
        private String _listing;
        private String _velikost;
        private Single _teren = 0;
        private Single _obtiznost = 0;
        private Double _vzdalenost = 0;
        private Double _azimut = 0;
        private Boolean _kdispozici = false;
        private Boolean _nalezena = false;
        private String _idkesky;
        private GeoCoordinate _souradnice = null;
        private DateTime _zalozena;
        /// <summary>
        /// Both collections start null and the constructor leaves them so, so callers assign a
        /// collection before adding items. Reassigning raises "logy" or "waypointy", while changes
        /// to items are reported by the collection's own events.
        /// </summary>
        private ObservableCollection<Log_Class> _logy = null;
        private ObservableCollection<Waypoint_Class> _waypointy = null;
        /// <summary>
        /// Kept apart from souradnice; its text form, aktivniwaypoint_stupneminuty, reads "-" while
        /// this is null.
        /// </summary>
        private GeoCoordinate _aktivniwaypoint = null;

        public String nazev
        {
            get { return _nazev; }
            // Setters don't compare with the old value, so assigning the same value again still
            // raises the event.
            set
            {
                _nazev = value;
                NotifyPropertyChanged("nazev");
            }
        }
        public String gckod
        {
            get { return _gckod; }
            set 
            {
                _gckod = value;
                NotifyPropertyChanged("gckod"); 
            }
        }
        public String zakladatel
        {
            get { return _zakladatel; }
            set
            {
                _zakladatel = value;
                NotifyPropertyChanged("zakladatel");
            }
        }
        public String typkesky
        {
            get { return _typkesky; }
            set
            {
                _typkesky = value;
                NotifyPropertyChanged("typkesky");
            }
        }
        public String hint
        {
            get { return _hint; }
            set
            {
                _hint = value;
                NotifyPropertyChanged("hint");
            }
        }
        public String listing
        {
            get { return _listing; }
            set
            {
                _listing = value;
                NotifyPropertyChanged("listing");
            }
        }
        public String velikost
        {
            // Returns the stored text as set, except "Not chosen", which reads as "-".
            // velikost_cislo reads the raw field instead.
            get { return (_velikost == "Not chosen") ? "-" : _velikost; }
            set
            {
                _velikost = value;
                NotifyPropertyChanged("velikost");
            }
        }
        public Single teren
        {
            get { return _teren; }
            set
            {
                _teren = value;
                NotifyPropertyChanged("teren");
            }
        }
        public Single obtiznost
        {
            get { return _obtiznost; }
            set
            {
                _obtiznost = value;
                NotifyPropertyChanged("obtiznost");
            }
        }
        public Double vzdalenost
        {
            get { return _vzdalenost; }
            set 
            {
                _vzdalenost = value;
                NotifyPropertyChanged("vzdalenost");
                // vzdalenost_pekne is derived from this value, so its name is raised too or the
                // bound distance text would stay stale.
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
        public Boolean kdispozici
        {
            get { return _kdispozici; }
            set
            {
                _kdispozici = value; 
                NotifyPropertyChanged("kdispozici");
            }
        }
        public Boolean nalezena
        {
            get { return _nalezena; }
            set
            {
                _nalezena = value;
                NotifyPropertyChanged("nalezena");
                // typ_image gives the found image whenever this flag is true, so changing the flag
                // changes the image.
                NotifyPropertyChanged("typ_image");
            }
        }
        public String idkesky
        {
            get { return _idkesky; }
            set
            {
                _idkesky = value; 
                NotifyPropertyChanged("idkesky");
            }
        }
        public GeoCoordinate souradnice
        {
            get { return _souradnice; }
            set 
            {
                _souradnice = value;
                NotifyPropertyChanged("souradnice");
                // souradnice_stupneminuty is built from this coordinate, and raising it here keeps
                // the text in step.
                NotifyPropertyChanged("souradnice_stupneminuty");
            }
        }
        public DateTime zalozena
        {
            get { return _zalozena; }
            set
            {
                _zalozena = value;
                NotifyPropertyChanged("zalozena");
            }
        }
        public ObservableCollection<Log_Class> logy
        {
            get { return _logy; }
            set
            {
                _logy = value;
                NotifyPropertyChanged("logy");
            }
        }
        public ObservableCollection<Waypoint_Class> waypointy
        {
            get { return _waypointy; }
            set
            {
                _waypointy = value;
                NotifyPropertyChanged("waypointy");
            }
        }
        public GeoCoordinate aktivniwaypoint
        {
            get { return _aktivniwaypoint; }
            set 
            {
                _aktivniwaypoint = value;
                NotifyPropertyChanged("aktivniwaypoint");
                // As with souradnice, the degree-minute text depends on this value.
                NotifyPropertyChanged("aktivniwaypoint_stupneminuty");
            }
        }

        /// <summary>
        /// The found flag wins over the type. Otherwise typkesky is matched exactly, case included,
        /// and an unmatched or null type falls back to the traditional image. Example: nalezena
        /// false and typkesky "Earthcache" gives "/Images/kesky/earth.png".
        /// </summary>
        public String typ_image
        {
            get
            {
                if (_nalezena) return "/Images/logy/found_it.png"; 
                else
                {
                    switch (_typkesky)
                    {
                        case "Traditional Cache":
                            return "/Images/kesky/traditional.png";

                        case "Unknown Cache":
                            return "/Images/kesky/unknown.png";

                        case "Multi-cache":
                            return "/Images/kesky/multi.png";

                        case "Earthcache":
                            return "/Images/kesky/earth.png";

                        case "Event Cache":
                            return "/Images/kesky/event.png";

                        case "Wherigo Cache":
                            return "/Images/kesky/wherigo.png";

                        case "Letterbox Hybrid":
                            return "/Images/kesky/letterbox.png";

                        default:
                            return "/Images/kesky/traditional.png";
                    }
                }
            }
        }
        /// <summary>
        /// Ranks the raw size text from 1 ("Micro") to 4 ("Large"). Anything else, including "Not
        /// chosen" and null, gives 5; "Regular" yields 3.
        /// </summary>
        public UInt32 velikost_cislo
        {
            get
            {
                switch (_velikost)
                {
                    case "Micro":
                        return 1;

                    case "Small":
                        return 2;

                    case "Regular":
                        return 3;

                    case "Large":
                        return 4;

                    default:
                        return 5;
                }
            }
        }
        public String souradnice_stupneminuty
        {
            // A null coordinate yields "-"; otherwise latitude and longitude go through
            // PomFce.StupneNaStupneMinuty.
            get { return (_souradnice != null) ? PomFce.StupneNaStupneMinuty(_souradnice.Latitude, _souradnice.Longitude) : "-"; }
        }
        public String aktivniwaypoint_stupneminuty
        {
            get { return (_aktivniwaypoint != null) ? PomFce.StupneNaStupneMinuty(_aktivniwaypoint.Latitude, _aktivniwaypoint.Longitude) : "-"; }
        }

        public String vzdalenost_pekne
        {
            // Above 1000 it shows kilometres with two decimals, otherwise whole metres, using the
            // current culture's decimal separator. So 1234.5 gives "1.23 km", exactly 1000 gives
            // "1000 m", and 999.6 rounds to "1000 m".
            get { return (vzdalenost > 1000) ? (vzdalenost / 1000).ToString("0.00") + " km" : vzdalenost.ToString("0") + " m"; }
        }

        public Keska_Class() { }

        /// <summary>
        /// Public, so code outside the class can raise a property name as well.
        /// </summary>
        public void NotifyPropertyChanged(String nazev)
        {
            // Skips raising when no handler is attached, since invoking a null event would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nazev));
            }
        }
    }
}   
