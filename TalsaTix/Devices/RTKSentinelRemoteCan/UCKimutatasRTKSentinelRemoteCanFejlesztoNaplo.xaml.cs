/*
 * WPF user control that queries and lists the developer log records of one device for a chosen
 * date range and set of log types. Refresh reads the selected types and the date filter, starts
 * the data manager query on a worker thread through a delegate's BeginInvoke, and shows a progress
 * bar. The callback switches back through the SynchronizationContext captured in the constructor,
 * ends the call, replaces OCEntities and closes the progress bar. Export writes the grid to CSV,
 * and the tab handler refreshes the icon of every tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Interaction logic for UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo : UserControl
    {
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        protected string _ucName = "";
        SynchronizationContext _context;

        /// <summary>
        /// The metadata default is a single collection created once for the type; _updateEntities
        /// sets a new collection on this instance after each query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));
        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }

        }

        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }
        public UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";

            // Captured so the query callback can run its work on the thread that created the
            // control; the control must be built on the UI thread for this to be the dispatcher's
            // context.
            _context = SynchronizationContext.Current;

            this.Loaded += new RoutedEventHandler(UCKimutatasRTKSentinelRemoteCanNaplo_Loaded);

            // Fills the log type multi-select and sorts the entries by their Nev property.
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(26);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Only this constructor sets _device, which refresh_OnClick needs; with the parameterless
        /// one the query throws, and the error is logged and shown.
        /// </summary>
        public UCKimutatasRTKSentinelRemoteCanFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;

            this._device = di.DBDevice;
        }

        /// <summary>
        /// Resets the view: empties the list, clears the type selection and sets the date selector
        /// to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        void UCKimutatasRTKSentinelRemoteCanNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes on the first load, so the handler runs only once; it does nothing
                // else.
                this.Loaded -= new RoutedEventHandler(UCKimutatasRTKSentinelRemoteCanNaplo_Loaded);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "UCKimutatasRTKSentinelRemoteCanNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", this._ucName));
            }
        }

        void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty selection passes an empty list to the query.
                List<int> lt = new List<int>();
                foreach (EnumEntity ee in mddcbLogTipus.SelectedItems)
                {
                    lt.Add(ee.Tipus);
                }

                // The filter is refreshed before FDT is read, so the query uses the dates
                // currently shown in the selector.
                dts.RefreshDateTimeFilter();
                // Exceptions thrown by the query itself surface in LekerdezesCallbackMethod, not
                // in this catch.
                LekerdezesAsync(_device.Id, FDT, lt);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }
        /// <summary>
        /// Replaces the collection rather than refilling it, so the grid binds to the new set.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
            this.OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }

        void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;

            if (tc == null)
                return;

            // The foreach cast requires every tab to be a MyImageTabItem; any other item throws
            // InvalidCastException.
            foreach (MyImageTabItem mi in tc.Items)
            {
                _changeTabItemIcon(mi);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }


        #region Lekérdezés

        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasRTKSentinelRemoteCanFejlesztoiNaplo);

            // The delegate itself is passed as the async state, so the callback can call EndInvoke
            // on the same instance.
            del.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), del);

            // Shown after BeginInvoke. The callback's Send waits until the UI thread is free, so
            // the close in the callback cannot run before this show returns.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName));
        }

        /// <summary>
        /// Runs on a worker thread; Send executes the lambda synchronously on the captured context.
        /// There EndInvoke rethrows any exception from the query, which is logged and shown, and
        /// the finally closes the progress bar on both success and failure.
        /// </summary>
        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback visszatolt = new SendOrPostCallback(
(o) =>
{
    try
    {
        IAsyncResult o_ar = (IAsyncResult)o;
        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)o_ar.AsyncState;

        List<ANaploRekord> entities = del.EndInvoke(o_ar);

        _updateEntities(entities);
    }
    catch (Exception exc)
    {
        Program.LogExceptionAndMessageBox(exc, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", this._ucName));
    }

    finally
    {
        Program.CloseProgressBar();
    }
});

            _context.Send(visszatolt, ar);
        }

        #endregion
    }
}
