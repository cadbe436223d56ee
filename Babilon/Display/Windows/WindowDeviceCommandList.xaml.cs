/*
 * Shows the command list of one device in a window. The constructor sizes the window and takes the
 * observable collection behind the passed dictionary. It exposes that collection through
 * ParancsLista, with the window itself as DataContext, and on closing hands focus back to the
 * owner.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.WPF.Windows;
using Microsoft.Win32;
using System.ComponentModel;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Egy eszköz parancsainak listáját megjelenítő ablak
    /// </summary>
    public partial class WindowDeviceCommandList : TalsaTix.WPF.Controls.MyToolScaleWindow, INotifyPropertyChanged
    {
        private ObservableCollection<DBParancs> _parancsLista;

        public WindowDeviceCommandList(DeviceInformation di, ObservableDictionary<uint,DBParancs> listParancs)
        {
            DesiredWidth = 600;
            DesiredHeight = 600;
            // The desired size is set before InitSize is called.
            InitSize();

            InitializeComponent();
            // ParancsLista is set before DataContext, so the first PropertyChanged has no binding
            // listening yet. Bindings read the collection once the window becomes its own data
            // context.
            ParancsLista = listParancs.OC;
            DataContext = this;
            Title = string.Format("Eszköz parancsok - Eszköz név: {0}", di.DBDevice.Nev);
            Closing += WindowDeviceCommandList_Closing;
        }

        void WindowDeviceCommandList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The handler detaches itself so it runs once per window, then returns focus to the
            // owner window if there is one.
            Closing -= WindowDeviceCommandList_Closing;
            if (Owner != null) Owner.Focus();
        }

        //Change notify---------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Jelzi egy tulajdonság értékének változását.
        /// </summary>
        /// <param name="name">A megváltozott tulajdonság neve</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Változás a ParancsLista tartalmában
        /// </summary>
        public ObservableCollection<DBParancs> ParancsLista
        {
            set
            {
                // Only a different reference raises PropertyChanged; assigning the same collection
                // again is silent.
                if (_parancsLista != value)
                {
                    _parancsLista = value;
                    OnPropertyChanged("ParancsLista");
                }
            }
            get
            {
                return _parancsLista;
            }
        }
    }
}
