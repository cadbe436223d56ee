/*
 * Holds one entry for a working-time bar: a MozgasJogcimId with its display name, a stored
 * duration, and both an integer Szin and a WPF Brush for drawing. Unlike SavItemVendegTranzakciok,
 * Idotartam here is set directly rather than derived from a start and an end time. Every setter
 * raises PropertyChanged only when the value differs. Nothing in this class keeps Szin and Brush
 * in step, so a caller that changes one must set the other itself.
 */
using System;
using TalsaTix.Classes;
using System.Windows.Media;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavItemMunkaido : EntityBase
    {
        private short _mozgasJogcimId;
        private string _mozgasJogcimNev;

        private TimeSpan _idotartam;

        private int _szin;
        private Brush _brush;
        public SavItemMunkaido()
        {
            // Starts the name as an empty string rather than null, so bindings and comparisons see
            // a value before anything is loaded.
            MozgasJogcimNev = "";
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
        public TimeSpan Idotartam
        {
            get { return _idotartam; }
            set
            {
                if (value != _idotartam)
                {
                    _idotartam = value;
                    OnPropertyChanged("Idotartam");
                }
            }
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
                // Brush does not overload the inequality operator, so this compares references.
                // Assigning a different brush object with the same colour still raises
                // PropertyChanged.
                if (value != _brush)
                {
                    _brush = value;
                    OnPropertyChanged("Brush");
                }
            }
        }
        #endregion PropertySet
    }
}
