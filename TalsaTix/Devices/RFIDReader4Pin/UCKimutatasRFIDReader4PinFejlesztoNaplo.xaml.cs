/*
 * Shows one device's log records in a grid, filtered by a date range and by the log types picked
 * in a multi-select box. The refresh button collects the selected type codes and asks the date
 * selector to rebuild its filter. It then starts a repository query on a thread-pool thread
 * through the delegate's BeginInvoke. When the query ends, the callback returns to the
 * SynchronizationContext captured at construction, ends the call, swaps in a new collection for
 * the grid and closes the progress bar whether the query worked or not.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public partial class UCKimutatasRFIDReader4PinFejlesztoNaplo : UserControl
    {
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for query
        /// results to come back there.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Used only to build error and progress texts.
        /// </summary>
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        /// <summary>
        /// Set only by the DeviceInformation constructor, and refresh reads its Id, so it must be
        /// non-null before a query.
        /// </summary>
        protected DBDevice _device;

        public UCKimutatasRFIDReader4PinFejlesztoNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;

            Loaded += UCKimutatas_Loaded;

            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(88);
            mddcbLogTipus.Sort(@"Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the visual tree and the log-type list
        /// exist before the device is stored.
        /// </summary>
        public UCKimutatasRFIDReader4PinFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        /// <summary>
        /// The default value in the metadata is one collection object shared by every instance of
        /// this control until OCEntities is assigned; _updateEntities always assigns a fresh one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof (ObservableCollection<RFIDReader4PinDBNaploRekord>), typeof (UCKimutatasRFIDReader4PinFejlesztoNaplo),
                                        new PropertyMetadata(new ObservableCollection<RFIDReader4PinDBNaploRekord>()));

        public ObservableCollection<RFIDReader4PinDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReader4PinDBNaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }


        /// <summary>
        /// Resets the view: empties the current collection, clears the type selection and sets the
        /// date range to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion

        #region Control Events

        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself, so its body runs at most once even if the control is
                // loaded again.
                Loaded -= UCKimutatas_Loaded;
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, @"UCKimutatas_Loaded", String.Format(@"Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<int> logTipusok = new List<int>();

                // An empty selection gives an empty list, which is passed to the repository
                // unchanged.
                foreach (Classes.EnumEntity et in mddcbLogTipus.SelectedItems)
                {
                    logTipusok.Add(et.Tipus);
                }

                // Rebuilt before FDT is read, so the query sees the current picker values.
                dts.RefreshDateTimeFilter();

                LekerdezesAsync(_device.Id, FDT, logTipusok);
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Assigning a new collection raises a single property change instead of one change
        /// notification per added record.
        /// </summary>
        private void _updateEntities(List<RFIDReader4PinDBNaploRekord> entities)
        {
            OCEntities = new ObservableCollection<RFIDReader4PinDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;

            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            var mpti = ti as MyImageTabItem;
            mpti.ChangeImage();
        }

        #endregion

        #region Lekérdezés

        public delegate List<RFIDReader4PinDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// A new repository is created for each query.
        /// </summary>
        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            var _erp = new RFIDReader4PinNaploRepository(DataSources.Instance.CreateRepositoryInfo());

            var asyncResult = new AsyncLekerdezesDelegate(_erp.EszkozKimutatasRFIDReader4PinFejlesztoiNaplo);
            // The delegate is passed as its own async state so the callback can cast it back and
            // call EndInvoke.
            asyncResult.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, asyncResult);
            // Shown right after the query starts; LekerdezesCallbackMethod closes it.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when the query ends; Send blocks that thread until the
        /// delegate has run on the captured context.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback sendorpostcallback = delegate(object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult) o;
                    var caller = (AsyncLekerdezesDelegate) asyncResult.AsyncState;

                    // EndInvoke returns the list or rethrows any exception from the query, which
                    // the catch below logs and shows.
                    List<RFIDReader4PinDBNaploRekord> entities = caller.EndInvoke(asyncResult);
                    _updateEntities(entities);
                }
                catch (Exception err)
                {
                    Program.LogExceptionAndMessageBox(err, @"LekerdezesCallbackMethod", String.Format(@"Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // In finally so the progress bar closes on success and on failure alike.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(sendorpostcallback, ar);
        }

        #endregion
    }
}
