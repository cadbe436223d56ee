/*
 * A WPF user control that holds the device installation records (EszkozTelepites) of one channel
 * installation, keyed by device id in an observable dictionary, and binds to itself. Callers feed
 * records through RefresEszkozTelepites, which keeps only those whose device is on this control's
 * channel.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;

namespace Elvelor.Display
{
    /// <summary>
    /// Interaction logic for UCEszkozTelepitesBase.xaml
    /// </summary>
    public partial class UCEszkozTelepitesBase : UserControl, INotifyPropertyChanged
    {
        ObservableDictionary<uint, EszkozTelepites> _odEszkozTelepites = null;
        /// <summary>
        /// Setting DataContext to the control itself lets the XAML bind directly to these
        /// properties. The public constructor chains here, so the dictionary exists before
        /// CsatornaTelepites is set.
        /// </summary>
        private UCEszkozTelepitesBase()
        {
            InitializeComponent();

            ODEszkozTelepites = new ObservableDictionary<uint, EszkozTelepites>();
            this.DataContext = this;
        }
        public UCEszkozTelepitesBase(CsatornaTelepites cst)
            : this()
        {
            CsatornaTelepites = cst;
        }
        #region Properties
        public ObservableDictionary<uint, EszkozTelepites> ODEszkozTelepites
        {
            get
            {
                return _odEszkozTelepites;
            }
            set
            {
                // Only a new dictionary reference raises PropertyChanged, so bindings rebind once
                // per replacement.
                if (_odEszkozTelepites != value)
                {
                    _odEszkozTelepites = value;
                    OnPropertyChanged("ODEszkozTelepites");
                }
            }
        }
        public Dictionary<uint, EszkozTelepites> DictDeviceInformation
        {
            get
            {
                return ODEszkozTelepites.Dict;
            }
        }
        public CsatornaTelepites CsatornaTelepites { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber leaving between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// An id that is not held is ignored.
        /// </summary>
        public void RemoveEszkozTelepites(uint id)
        {
            if (ODEszkozTelepites.ContainsKey(id))
            {
                ODEszkozTelepites.Remove(id);
            }
        }
        /// <summary>
        /// For example, on channel 2, device 5 reporting channel 2 is added if absent; later
        /// reporting channel 3, it is removed. A held record whose channel still matches is left
        /// unchanged.
        /// </summary>
        public void RefresEszkozTelepites(EszkozTelepites di)
        {
            if (!ODEszkozTelepites.ContainsKey(di.Eszkoz.Id))
            {
                if (di.Eszkoz.Csatorna.Id == CsatornaTelepites.CsatornaId)
                {
                    ODEszkozTelepites.Add(di.Eszkoz.Id, di);
                }
            }
            else
            {
                if (CsatornaTelepites.CsatornaId != di.Eszkoz.Csatorna.Id)
                {
                    ODEszkozTelepites.Remove(di.Eszkoz.Id);
                }
            }
        }
        public void ClearAllDeviceInfoItem()
        {
            ODEszkozTelepites.Clear();
        }

    }
}
