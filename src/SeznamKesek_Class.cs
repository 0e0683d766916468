/*
 * Holds a named, dated list of caches with four per-type counts, all bindable through the same
 * set-then-notify pattern as Keska_Class. The counts are stored as assigned; this class doesn't
 * derive them from kesky, so whoever fills the list sets them.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Kompas
{
    public class SeznamKesek_Class : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private String _nazev;
        private DateTime _datum;
        /// <summary>
        /// The counters start at zero, and as UInt32 they can't hold negative values.
        /// </summary>
        private UInt32 _tradicni = 0, _multi = 0, _unknown = 0, _earth = 0;
        /// <summary>
        /// Null until assigned. Replacing the collection raises "kesky", while adding or removing
        /// caches is reported by the collection itself.
        /// </summary>
        private ObservableCollection<Keska_Class> _kesky = null;

        public String nazev
        {
            get { return _nazev; }
            set
            {
                _nazev = value;
                NotifyPropertyChanged("nazev");
            }
        }
        public DateTime datum
        {
            get { return _datum; }
            set
            {
                _datum = value;
                NotifyPropertyChanged("datum");
            }
        }
        public UInt32 tradicnicache
        {
            get { return _tradicni; }
            set
            {
                _tradicni = value;
                NotifyPropertyChanged("tradicnicache");
            }
        }
        public UInt32 multicache
        {
            get { return _multi; }
            set
            {
                _multi = value;
                NotifyPropertyChanged("multicache");
            }
        }
        public UInt32 unknowncache
        {
            get { return _unknown; }
            set
            {
                _unknown = value;
                NotifyPropertyChanged("unknowncache");
            }
        }
        public UInt32 earthcache
        {
            get { return _earth; }
            set
            {
                _earth = value;
                NotifyPropertyChanged("earthcache");
            }
        }
        public ObservableCollection<Keska_Class> kesky
        {
            get { return _kesky; }
            set
            {
                _kesky = value;
                NotifyPropertyChanged("kesky");
            }
        }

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
