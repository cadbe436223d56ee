/*
 * Shows device log records rebuilt from stored binary log files instead of from ready-made rows.
 * Refresh rebuilds the date filter and runs _lekerdezes on a thread-pool thread for a one-element
 * list holding the device Id; that method fetches the file rows and logs how long the fetch took.
 * The callback returns to the SynchronizationContext captured in the constructor. There
 * _updateEntities decodes every file row whose Serult is zero into records, numbers them, sorts
 * them and swaps in a new collection for the grid. The progress bar shown when the query starts is
 * closed in the callback's finally block.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;

#endregion

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public partial class UCKimutatasRFIDReader4PinFile : UserControl
    {
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for
        /// decoding and grid updates to run there.
        /// </summary>
        private SynchronizationContext _context;

        private RFIDReader4PinDBNaploRekord _lastRekord;
        private string _script;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        public UCKimutatasRFIDReader4PinFile()
        {
            InitializeComponent();
            _ucName = "eszköz napló file alapján";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasRFIDReader4PinFile(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        /// <summary>
        /// The metadata default is one collection object shared by every instance of this control
        /// until OCEntities is assigned; _updateEntities always assigns a new one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof (ObservableCollection<RFIDReader4PinDBNaploRekord>), typeof (UCKimutatasRFIDReader4PinFile),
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
        /// There is no type filter here, so only the collection and the date range are reset.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            dts.SelectToday();
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion

        #region Control Events

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dts.RefreshDateTimeFilter();

                // Reads _deviceInformation directly, so the control must have been built with the
                // DeviceInformation constructor; the single Id is wrapped in a list because the
                // repository takes several.
                LekerdezesAsync(new List<uint>{_deviceInformation.DBDevice.Id}, FDT);
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Runs on the UI thread. Rows whose Serult is not zero are skipped entirely. Id counts
        /// across all files while Index restarts at 1 for each file: two files with 3 and 2 packets
        /// give Ids 1 to 5 and Indexes 1, 2, 3 then 1, 2.
        /// </summary>
        private void _updateEntities(List<DBNaploFile2> list)
        {
            var rekordok = new List<RFIDReader4PinDBNaploRekord>();
            uint id = 1;

            foreach (DBNaploFile2 rekord in list)
            {
                if (rekord.Serult == 0)
                {
                    int index = 1;
                    var logFile = new LogFileWithFileId();
                    // The packets read below come from logFile only after both FromBytes and the
                    // static FileAdatKibontasWithFileId call have run on it, in this order.
                    logFile.FromBytes(rekord.Adat);
                    LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

                    foreach (BaseLogPacket basePacket in logFile.BaseLogArray)
                    {
                        var entity = new RFIDReader4PinDBNaploRekord(basePacket);
                        // FileSorszam links each record back to the file row it was decoded from.
                        entity.FileSorszam = rekord.Sorszam;
                        entity.Id = id++;
                        entity.Index = index++;
                        rekordok.Add(entity);
                    }
                }
            }

            // Ids are assigned before sorting, so after the sort they show decode order rather
            // than grid position.
            rekordok.Sort(new IDBLogComparer());

            // A new collection replaces the old one with a single property change.
            OCEntities = new ObservableCollection<RFIDReader4PinDBNaploRekord>(rekordok);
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

        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<UInt32> listEszkozId, FilterDateTime fdt);

        private void LekerdezesAsync(List<UInt32> listEszkozId, FilterDateTime fdt)
        {
            // The delegate wraps _lekerdezes and is passed as its own async state so the callback
            // can end it.
            var asyncResult = new AsyncLekerdezesDelegate(_lekerdezes);
            asyncResult.BeginInvoke(listEszkozId, fdt, LekerdezesCallbackMethod, asyncResult);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback sendorpostcallback = delegate(object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult) o;
                    var caller = (AsyncLekerdezesDelegate) asyncResult.AsyncState;

                    // EndInvoke returns the file rows or rethrows any exception from _lekerdezes,
                    // which the catch below logs and shows.
                    List<DBNaploFile2> entities = caller.EndInvoke(asyncResult);
                    _updateEntities(entities);
                }
                catch (Exception err)
                {
                    Program.LogExceptionAndMessageBox(err, @"LekerdezesCallbackMethod", String.Format(@"Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // In finally so the progress bar closes whether fetching or decoding failed or
                    // not.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(sendorpostcallback, ar);
        }

        /// <summary>
        /// Runs on the worker thread. The difference of two Environment.TickCount readings gives
        /// the elapsed milliseconds written to the end log line.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<UInt32> listEszkozId, FilterDateTime fdt)
        {
            int time = Environment.TickCount;
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format(@"TÁBLA1 LEKÉRDEZÉS START"));

            var erp = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            var result = erp.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");
            // Moves the progress bar to half once the rows are fetched; decoding happens later in
            // the UI-thread callback.
            Program.SetProgressBarValue(50);

            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format(@"TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - time)));
            return result;
        }

        #endregion
    }
}
