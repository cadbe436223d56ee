/*
 * Base of the single-device reports. Each report's constructor calls _init with its XAML elements.
 * The refresh button reads the chosen device and period, runs the report's _lekerdezes on a pool
 * thread and, back on the UI thread, puts its rows in OCEntities for the grid. The device list is
 * filled from _eszkozok the first time it is needed and sorted by Nev. A progress bar stays open
 * while the query runs, and the export writes the grid as shown.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// A device report of one query: a device list, a period, a refresh and an export button and the
    /// grid of the rows (OCEntities). The report's XAML has this as its root (so it is not abstract:
    /// XAML roots need a default constructor); its constructor hands over its named elements (_init),
    /// and it gives the query, its empty row list and, where not the own devices, the devices.
    /// </summary>
    public class UCKimutatasEszkozLekerdezes : UserControl, IDisposable
    {
        /// <summary>
        /// Holds the shown rows; each query result, reset or Dispose replaces the whole list.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(IList), typeof(UCKimutatasEszkozLekerdezes), new PropertyMetadata(null));

        /// <summary>
        /// The UI thread's context, captured in _init. The query callback sends the result through
        /// it because OCEntities, a dependency property, may only be set on the thread that owns
        /// the control.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DBDevice _device = null;
        private MyDateTimeSelector _dts;
        private UCMaxDropDownSingleSelectComboBox _mddcbEszkoz;
        private DataGrid _dataGrid;

        public IList OCEntities
        {
            get { return (IList)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        protected FilterDateTime FDT
        {
            get { return _dts.FilterDateTime; }
        }

        /// <summary>The rows of the query for the device and period; runs on a pool thread.</summary>
        protected virtual IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            return _ures();
        }

        /// <summary>An empty row list of the report's row type.</summary>
        protected virtual IList _ures()
        {
            return new ObservableCollection<object>();
        }

        /// <summary>The devices the list offers.</summary>
        protected virtual IEnumerable _eszkozok()
        {
            return DataSources.Instance.SajatEszkozok.Values;
        }

        protected void _init(string ucName, MyDateTimeSelector dts, UCMaxDropDownSingleSelectComboBox mddcbEszkoz, DataGrid dataGrid)
        {
            _ucName = ucName;
            _dts = dts;
            _mddcbEszkoz = mddcbEszkoz;
            _dataGrid = dataGrid;
            // _init must run on the UI thread, as the report constructors do, so that this is the
            // context the callback later sends to.
            _context = SynchronizationContext.Current;
            OCEntities = _ures();
        }

        public void Init()
        {
            OCEntities = _ures();
            _mddcbEszkoz.SelectedItem = null;
            _dts.SelectToday();
        }

        /// <summary>
        /// Selects the stored device if the device list holds it.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;
            // The list may not be filled yet; this fills it so the search below has items to go
            // through.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in _mddcbEszkoz.ItemsSource)
            {
                // Matched by Id, since the list's items and the stored device need not be the same
                // object.
                if (d.Id == _device.Id)
                {
                    _mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities = _ures();
        }

        protected void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unhooked so that a later reload of the control does not select the stored device
                // again over the user's choice.
                Loaded -= UC_Loaded;
                SelectEszkoz();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, GetType().Name + "_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        protected void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Only the first call loads and sorts the devices; later calls keep the list as it is.
            if (_mddcbEszkoz.ItemsSource == null)
            {
                _mddcbEszkoz.ItemsSource = _eszkozok();
                _mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        protected void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = _mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                // The period is fixed here on the UI thread, and FDT hands it to the query, which
                // runs on another thread.
                _dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        protected void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(_dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private delegate IList AsyncLekerdezesDelegate(DBDevice device, FilterDateTime filter);

        private void LekerdezesAsync(DBDevice device, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            // BeginInvoke runs _lekerdezes on a thread-pool thread and calls
            // LekerdezesCallbackMethod there when it is done. The delegate is passed as state so
            // that the callback can call EndInvoke on it.
            del.BeginInvoke(device, filter, LekerdezesCallbackMethod, del);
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
                    // EndInvoke gives back the rows, or rethrows the query's exception, which the
                    // catch logs and shows.
                    OCEntities = del.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Closed in finally so that a failed query does not leave the progress bar
                    // open.
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the pool thread until the UI thread has run cb.
            _context.Send(cb, ar);
        }
    }
}
