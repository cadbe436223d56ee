/*
 * A WPF control that lists one device's log records for a date range and a chosen set of log
 * types, and can export the grid to CSV. Pressing refresh collects the selected type codes,
 * refreshes the date filter and starts a repository query on a worker thread through a delegate's
 * BeginInvoke. When the query ends, its callback marshals back to the captured UI context, swaps
 * in a new OCEntities collection and closes the progress bar opened when the query started.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDReader4FejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasRFIDReader4FejlesztoNaplo : UserControl
    {

        #region AsyncLekerdezes

        /// <summary>
        /// Matches the signature of the repository method that LekerdezesAsync binds to, so the
        /// query can be started with BeginInvoke and finished with EndInvoke.
        /// </summary>
        public delegate List<RFIDReader4DBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        #endregion

        #region DependencyProperies
        /// <summary>
        /// The metadata default is a single collection created at registration, so every control
        /// instance reads that same object until OCEntities is assigned.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReader4DBNaploRekord>),
                                                                                                    typeof(UCKimutatasRFIDReader4FejlesztoNaplo), new PropertyMetadata(new ObservableCollection<RFIDReader4DBNaploRekord>()));



        #endregion

        #region Fields
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for the
        /// callback to return there.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        #endregion


        public UCKimutatasRFIDReader4FejlesztoNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;

            // The handler removes itself on the first load, so it runs only once per instance.
            this.Loaded += new RoutedEventHandler(UCKimutatas_Loaded);

            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(34);
            mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Only this constructor sets _device; with the parameterless one, refresh_OnClick fails on
        /// _device.Id and its catch reports the error.
        /// </summary>
        public UCKimutatasRFIDReader4FejlesztoNaplo(DeviceInformation di) 
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }


        #region Propeties
        public ObservableCollection<RFIDReader4DBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReader4DBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
		{ 
			get { return dts.FilterDateTime; } 
		}
        #endregion


        /// <summary>
        /// Clears whichever collection OCEntities currently holds, which before any query is the
        /// shared default.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        /// <summary>
        /// Torli a lekerdezett elemeket
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= new RoutedEventHandler(UCKimutatas_Loaded);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty selection yields an empty list, which is passed to the query unchanged.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity item in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(item.Tipus);
                }

                // Called before FDT is read, so the query receives the filter as updated by this
                // call.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void _updateEntities(List<RFIDReader4DBNaploRekord> entities)
        {
            // Assigns a new collection instead of refilling the old one, so bindings see a
            // property change; this runs on the UI thread because the callback reaches it through
            // Send.
            OCEntities = new ObservableCollection<RFIDReader4DBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tbc = sender as TabControl;
            if (tbc == null) return;

            foreach (MyImageTabItem ti in tbc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }





        #region AsyncMethods

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            RFIDReader4NaploRepository dr = new RFIDReader4NaploRepository(DataSources.Instance.CreateRepositoryInfo());
            // The delegate is passed as the async state so the callback can recover it and call
            // EndInvoke.
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(dr.EszkozKimutatasRFIDReader4FejlesztoiNaplo);
            del.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), del);
            // The progress bar opens after the query has started; the callback closes it in its
            // finally block whether the query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread; Send blocks it until the UI thread has run the lambda, and
        /// EndInvoke inside that lambda rethrows any exception from the query so the catch can
        /// report it.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = (o) =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<RFIDReader4DBNaploRekord> entities = del.EndInvoke(result);
                    _updateEntities(entities);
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
        #endregion



    }
}
