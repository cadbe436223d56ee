/*
 * Rebuilds a device's log records from stored log files for a chosen date range and shows them in
 * a grid. A refresh click passes the device id and date filter to LekerdezesAsync, which runs
 * _lekerdezes through the delegate's asynchronous invocation. _lekerdezes queries the repository,
 * sets the progress bar to 50 and logs the elapsed time. LekerdezesCallbackMethod marshals the
 * result onto the captured SynchronizationContext. There, _updateEntities decodes each file whose
 * Serult is 0 into records, numbers and sorts them, and replaces OCEntities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Utils = Babilon.Display.Utils.Utils;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDTerminalFile.xaml
    /// </summary>
    public partial class UCKimutatasRFIDTerminalFile : UserControl
    {
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        /// <summary>
        /// Signature of _lekerdezes. The delegate is passed as its own async state so the callback
        /// can call EndInvoke on it.
        /// </summary>
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);
        private RFIDTerminalDBNaploRekord _lastRekord;
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDTerminalDBNaploRekord>), typeof(UCKimutatasRFIDTerminalFile),
            new PropertyMetadata(new ObservableCollection<RFIDTerminalDBNaploRekord>()));

        private string _script;

        public UCKimutatasRFIDTerminalFile() : base()
        {
            InitializeComponent();
            _ucName = "eszköz napló file alapján";

            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// The device fields are set only here. After the parameterless constructor,
        /// refresh_OnClick hits a null _deviceInformation, and its catch block logs and shows the
        /// error.
        /// </summary>
        public UCKimutatasRFIDTerminalFile(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        public ObservableCollection<RFIDTerminalDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDTerminalDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            OCEntities.Clear();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        #region Esemenykezelo

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dts.RefreshDateTimeFilter();
                // The query accepts several device ids; this view always sends a one-element list
                // with its own device.
                LekerdezesAsync(new List<uint> { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Flattens the files into one record list and skips files with a nonzero Serult. Id keeps
        /// counting from 1 across all files, while Index restarts at 1 in each file. For example,
        /// two files with 3 and 2 packets give Ids 1 to 5 and Indexes 1,2,3,1,2.
        /// </summary>
        private void _updateEntities(List<DBNaploFile2> list)
        {
            List<RFIDTerminalDBNaploRekord> entities = new List<RFIDTerminalDBNaploRekord>();
            uint id = 1;

            foreach (DBNaploFile2 dbNaploFile2 in list)
            {
                if (dbNaploFile2.Serult != 0)
                {
                    continue;
                }

                int idx = 1;

                // FromBytes loads the stored bytes, then FileAdatKibontasWithFileId is applied to
                // the same object before BaseLogArray is read.
                LogFileWithFileId logFile = new LogFileWithFileId();
                logFile.FromBytes(dbNaploFile2.Adat);
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

                foreach (BaseLogPacket packet in logFile.BaseLogArray)
                {
                    RFIDTerminalDBNaploRekord rekord = new RFIDTerminalDBNaploRekord(packet);
                    // Keeps the source file's Sorszam on each record, so records can be traced to
                    // their file after sorting mixes them.
                    rekord.FileSorszam = dbNaploFile2.Sorszam;
                    rekord.Id = id++;
                    rekord.Index = idx++;
                    entities.Add(rekord);
                }
            }
            // IDBLogComparer sets the final order; Id and Index were assigned before it, in query
            // order.
            entities.Sort(new IDBLogComparer());
            // A new collection is assigned so bindings see the change through the dependency
            // property.
            OCEntities = new ObservableCollection<RFIDTerminalDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion

        #region DesignEvents

        /// <summary>
        /// The foreach casts every tab item to MyImageTabItem, so an item of another type throws
        /// InvalidCastException.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl uxTabControl = sender as TabControl;
            if (uxTabControl == null)
                return;

            foreach (MyImageTabItem ti in uxTabControl.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        //Icon change methods
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion


        #region HelperMethod
        //Lekérdezés antitask eljárás
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            // Running _lekerdezes through BeginInvoke keeps it off the UI thread. The progress bar
            // is shown after the query starts and is closed in the callback.
            AsyncLekerdezesDelegate methodDelegate = _lekerdezes;

            methodDelegate.BeginInvoke(listEszkozId, fdt, LekerdezesCallbackMethod, methodDelegate);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName));
        }
        /// <summary>
        /// Send blocks the completing thread until the lambda has run on the captured context.
        /// EndInvoke rethrows any exception from _lekerdezes, which is logged and shown, and
        /// finally closes the progress bar either way.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb =
                (o =>
                {
                    try
                    {
                        IAsyncResult res = (IAsyncResult)o;
                        AsyncLekerdezesDelegate result = (AsyncLekerdezesDelegate)res.AsyncState;

                        List<DBNaploFile2> endResult = result.EndInvoke(res);

                        _updateEntities(endResult);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                });
            _context.Send(cb, ar);
        }
        /// <summary>
        /// Runs on the worker thread. Environment.TickCount is read before and after the repository
        /// call, so the END log line carries the elapsed milliseconds. The repository also receives
        /// "DATUM_IDO" with the ids and filter, and the progress bar is set to 50 once it returns.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            int naplo1Idotartam = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));
            EszkozKimutatasRepository eszkozKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBNaploFile2> result = eszkozKimutatasRepository.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            Program.SetProgressBarValue(50);

            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - naplo1Idotartam));
            return result;
        }
        #endregion
    }
}
