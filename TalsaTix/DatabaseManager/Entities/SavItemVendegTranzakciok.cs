/*
 * Represents one guest transaction as a span between KezdoDatumIdo and VegDatumIdo, labelled with
 * a MozgasJogcimId and a name and drawn with a colour code and a Brush. IsValid rejects spans
 * whose endpoints are unset, sit at the DateTime limits, or are out of order. Idotartam reads
 * through IsValid, so an invalid span counts as zero length. Tranzakcio and OriginalTranzakcio
 * hold two DBTranzakcio references side by side, and nothing here copies one into the other.
 * Setters raise PropertyChanged only on an actual change, and the date setters also notify the
 * matching string property.
 */
using System;
using System.Windows.Media;
using TalsaTix.Classes;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavItemVendegTranzakciok : EntityBase
    {
        private short _mozgasJogcimId;
        private string _mozgasJogcimNev;

        private DateTime _kezdoDatumIdo;
        private DateTime _vegDatumIdo;

        private int _szin;
        private Brush _brush;

        private DBTranzakcio _tranzakcio;
        private DBTranzakcio _originalTranzakcio;

        public SavItemVendegTranzakciok()
        {
            MozgasJogcimNev = "";
            // New items draw white until a caller assigns another brush.
            Brush = Brushes.White;
        }
        #region PropertySet
        public short MozgasJogcimId
        {
            get { return _mozgasJogcimId; }
            set
            {
                if (_mozgasJogcimId != value)
                {
                    _mozgasJogcimId = value;
                    OnPropertyChanged("MozgasJogcimId");
                }
            }
        }
        public string MozgasJogcimNev
        {
            get { return _mozgasJogcimNev; }
            set
            {
                if (_mozgasJogcimNev != value)
                {
                    _mozgasJogcimNev = value;
                    OnPropertyChanged("MozgasJogcimNev");
                }
            }
        }
        public Boolean IsValid
        {
            get {
                // DateTime.MinValue is also the default of an unset field, so a newly built item
                // is invalid. A start equal to the end is rejected too, so a valid span is always
                // at least one tick long.
                if (KezdoDatumIdo == DateTime.MinValue || VegDatumIdo == DateTime.MinValue || KezdoDatumIdo == DateTime.MaxValue || VegDatumIdo == DateTime.MaxValue || KezdoDatumIdo >= VegDatumIdo)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        public TimeSpan Idotartam
        {
            get 
            {
                if (IsValid)
                {
                    // For example, start 10:00 and end 12:30 on the same day give 02:30. Swapping
                    // them makes IsValid false, so the result is zero instead of -02:30.
                    return VegDatumIdo - KezdoDatumIdo;
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }

        }

        public DateTime KezdoDatumIdo
        {
            get { return _kezdoDatumIdo; }
            set
            {
                if (_kezdoDatumIdo != value)
                {
                    _kezdoDatumIdo = value;
                    OnPropertyChanged("KezdoDatumIdo");
                    // The string property has no setter, so it is notified here to make bound text
                    // refresh together with the date.
                    OnPropertyChanged("KezdoDatumIdoString");
                }
            }
        }

        public string KezdoDatumIdoString
        {
            // Four-digit year and a dot-separated date ending in a dot, then a 24-hour time. The
            // dots are literal, but each colon is replaced by the current culture's time
            // separator.
            get { return KezdoDatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); }
        }

        public DateTime VegDatumIdo
        {
            get { return _vegDatumIdo; }
            set
            {
                if (_vegDatumIdo != value)
                {
                    _vegDatumIdo = value;
                    OnPropertyChanged("VegDatumIdo");
                    OnPropertyChanged("VegDatumIdoString");
                }
            }
        }

        public string VegDatumIdoString
        {
            get { return VegDatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); }
        }
        public int Szin
        {
            get { return _szin; }
            set
            {
                if (value != _szin)
                {
                    _szin = value;
                    OnPropertyChanged("Szin");
                }
            }
        }
        public Brush Brush
        {
            get { return _brush; }
            set
            {
                if (value != _brush)
                {
                    _brush = value;
                    OnPropertyChanged("Brush");
                }
            }
        }
        public DBTranzakcio Tranzakcio
        {
            get { return _tranzakcio; }
            set
            {
                if (value != _tranzakcio)
                {
                    _tranzakcio = value;
                    OnPropertyChanged("Tranzakcio");
                }
            }
        }
        public DBTranzakcio OriginalTranzakcio
        {
            get { return _originalTranzakcio; }
            set
            {
                if (value != _originalTranzakcio)
                {
                    _originalTranzakcio = value;
                    OnPropertyChanged("OriginalTranzakcio");
                }
            }
        }
        #endregion PropertySet
    }
}
