/*
 * Shows the working-time terminal's log records for one device, filtered by a date range and by
 * the log types picked in a multi-select combo. The refresh button collects the selected type
 * codes and reads the date filter from the dts control. It then runs the data manager's query on a
 * worker thread through a delegate's BeginInvoke while a progress bar is shown. The completion
 * callback marshals back to the UI thread through the captured SynchronizationContext, replaces
 * OCEntities with the result, and always closes the progress bar. The grid can be exported to CSV,
 * and the tab icons are refreshed whenever the tab selection changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Interaction logic for UCKimutatasMunkaidoTerminalFejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasMunkaidoTerminalFejlesztoNaplo : UserControl
    {
        /// <summary>
        /// Aszinkron műveletekhez elkérjük az aktuális context-ot
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Name of the view, inserted into the progress bar text and into every error message.
        /// </summary>
        protected string _ucName = "";
        protected TalsaTix.DatabaseManager.Entities.DeviceInformation _deviceInformation;
        protected TalsaTix.DatabaseManager.Entities.DBDevice _device;
        
        /// <summary>
        /// OCEntities
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<MunkaidoTerminalDBNaploRekord>), typeof(UCKimutatasMunkaidoTerminalFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<MunkaidoTerminalDBNaploRekord>())); 

        /// <summary>
        /// OCEntities
        /// </summary>
        public ObservableCollection<MunkaidoTerminalDBNaploRekord> OCEntities
        {
            // Until a query result is assigned, this returns the metadata default, which is a
            // single collection instance shared by every instance of this control type, so Clear
            // in Init or Dispose empties that shared instance.
            get { return (ObservableCollection<MunkaidoTerminalDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reads the filter from dts at the moment of access, so refresh_OnClick calls
        /// RefreshDateTimeFilter before passing FDT to the query.
        /// </summary>
        private FilterDateTime FDT  { get { return dts.FilterDateTime; } }


        public UCKimutatasMunkaidoTerminalFejlesztoNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            // The constructor must run on the UI thread, because the callback later calls Send on
            // this context to reach the UI, and Current can be null on other threads.
            _context = SynchronizationContext.Current;  // Aszinkron műveletekhez elkérjük az aktuális context-ot

            this.Loaded += new RoutedEventHandler(UCKimutatas_Loaded);

            // The combo offers every log type known for the given device type, sorted by name;
            // each item is an EnumEntity whose Tipus is the code sent to the query.
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(63/*TYPE_MUNKAIDO_TERMINAL*/);
            mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        public UCKimutatasMunkaidoTerminalFejlesztoNaplo(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : this()
        {
            this._deviceInformation = di;
            // The device is taken from the DeviceInformation here; the parameterless constructor
            // leaves it null, and refresh then fails.
            this._device = di.DBDevice;
        }

        public void Init()
        {
            OCEntities.Clear();

            // Clearing the type selection together with the results and resetting the range to
            // today returns the view to its initial state.
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler detaches itself, so it runs only on the first Loaded event. A newly
                // created delegate can still remove it, because delegate equality compares target
                // and method.
                this.Loaded -= new RoutedEventHandler(UCKimutatas_Loaded);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", string.Format("Hiba az {0} betöltésekor!", this._ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<int> listTipus = new List<int>();
                foreach (EnumEntity tipus in mddcbLogTipus.SelectedItems)
                {
                    // Only the numeric type codes of the selected items are passed on, in the
                    // combo's selection order; with nothing selected the list is empty.
                    listTipus.Add(tipus.Tipus);
                }

                this.dts.RefreshDateTimeFilter();
                // Needs _device to be set by the DeviceInformation constructor; otherwise this
                // throws, and the catch below reports it in a message box.
                LekerdezesAsync(_device.Id, FDT, listTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }                                               
        }

        private void _updateEntities(List<MunkaidoTerminalDBNaploRekord> entities)
        {
            // A new collection is assigned instead of refilling the old one, so the
            // DependencyProperty change notifies the bound grid once.
            this.OCEntities = new ObservableCollection<MunkaidoTerminalDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            foreach (TabItem ti in tc.Items)
            {
                this._changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem mti = ti as MyImageTabItem;
            // Every tab in the XAML must be a MyImageTabItem; any other TabItem makes the as-cast
            // yield null and this call throw.
            mti.ChangeImage();
        }

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate asyncOject =
                new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasMunkaidoTerminalFejlesztoiNaplo);

            // BeginInvoke runs the query on a thread-pool thread. The delegate itself is passed as
            // the state object so the callback can call EndInvoke on that same instance.
            asyncOject.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), asyncOject);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        public delegate List<MunkaidoTerminalDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object x)
            {
                try
                {
                    IAsyncResult dar = (IAsyncResult)x;
                    AsyncLekerdezesDelegate ad = (AsyncLekerdezesDelegate)dar.AsyncState;
                    // EndInvoke returns the query's list, or rethrows any exception the query
                    // threw on the worker thread, which the catch then reports.
                    List<MunkaidoTerminalDBNaploRekord> entities = ad.EndInvoke(dar);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    // Runs on success and on failure, so the progress bar opened in
                    // LekerdezesAsync is always closed.
                    Program.CloseProgressBar();
                }
            };

            // Send runs the callback synchronously on the UI thread, blocking the worker thread
            // until the grid has been updated.
            _context.Send(callback, ar);
        }
    }
}
