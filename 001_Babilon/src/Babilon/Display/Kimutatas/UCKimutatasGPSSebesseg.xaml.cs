using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Eszköz GPS sebesség: the rows of EszkozKimutatasRepository.EszkozKimutatasGPSSebesseg for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasGPSSebesseg : UserControl, IDisposable
    {
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(ObservableCollection<DBKimutatasUtvonal>), typeof(UCKimutatasGPSSebesseg),
            new PropertyMetadata(new ObservableCollection<DBKimutatasUtvonal>()));

        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DBDevice _device = null;

        public ObservableCollection<DBKimutatasUtvonal> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasUtvonal>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public UCKimutatasGPSSebesseg()
        {
            InitializeComponent();
            _ucName = "Eszköz GPS sebesség";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasGPSSebesseg(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        public void Init()
        {
            OCEntities = new ObservableCollection<DBKimutatasUtvonal>();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        /// <summary>
        /// Selects the stored device if the device list holds it.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities = new ObservableCollection<DBKimutatasUtvonal>();
        }

        private void UCKimutatasGPSSebesseg_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasGPSSebesseg_Loaded;
                SelectEszkoz();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasGPSSebesseg_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMozgasSajatEszkozok();
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private delegate List<DBKimutatasUtvonal> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus, FilterDateTime filter);

        private void LekerdezesAsync(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = r.EszkozKimutatasGPSSebesseg;
            del.BeginInvoke(device.Id, device.EszkozTipus.Id, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = delegate (object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)iar.AsyncState;
                    OCEntities = new ObservableCollection<DBKimutatasUtvonal>(del.EndInvoke(iar));
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(cb, ar);
        }
    }
}
