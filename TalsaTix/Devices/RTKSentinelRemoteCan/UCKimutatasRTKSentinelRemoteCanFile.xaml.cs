/*
 * WPF user control that lists a device's log records, decoded from stored log files, for a chosen
 * date range. Refresh runs _lekerdezes on a worker thread, which loads the matching file rows from
 * the repository. The callback switches back through the captured SynchronizationContext and
 * passes the rows to _updateEntities. That method decodes each undamaged file into records on the
 * UI thread, sorts them and replaces OCEntities. Export writes the grid to CSV, and the tab
 * handler refreshes the icon of every tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;


namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Interaction logic for UCKimutatasRTKSentinelRemoteCanFile.xaml
    /// </summary>
    public partial class UCKimutatasRTKSentinelRemoteCanFile : UserControl
    {
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasRTKSentinelRemoteCanFile), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));
        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }

        }

        protected string _ucName = "";
        SynchronizationContext _context;

        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }
        public UCKimutatasRTKSentinelRemoteCanFile()
        {
            InitializeComponent();

            _ucName = "eszköz napló file alapján";

            // Captured so the query callback can run on the UI thread; the control must be created
            // there.
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasRTKSentinelRemoteCanFile(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;

            this._device = di.DBDevice;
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

        void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dts.RefreshDateTimeFilter();
                // Needs _deviceInformation from the DeviceInformation constructor. The filter is
                // refreshed before FDT is read, and the device list always holds this one id.
                LekerdezesAsync(new List<uint>() { this._deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }
        /// <summary>
        /// Decodes the loaded files into display records. Rows with a nonzero Serult are skipped
        /// whole and advance no counter. Id runs across all decoded files starting at 1, while
        /// Index restarts at 1 for each file, and FileSorszam records the file's Sorszam. Example:
        /// two undamaged files with 3 and 2 packets give Id 1 to 5, and Index 1, 2, 3 then 1, 2.
        /// </summary>
        public void _updateEntities(List<DBNaploFile2> list)
        {
            List<ANaploRekord> entities = new List<ANaploRekord>();
            uint id = 1;
            foreach (DBNaploFile2 dbn in list)
            {
                if (dbn.Serult == 0)
                {
                    int i = 1;
                    LogFileWithFileId lf = new LogFileWithFileId();
                    // The packet array is read only after both FromBytes and
                    // FileAdatKibontasWithFileId have run on lf.
                    lf.FromBytes(dbn.Adat);
                    LogFileWithFileId.FileAdatKibontasWithFileId(lf, false);

                    foreach (BaseLogPacket f in lf.BaseLogArray)
                    {
                        ANaploRekord anr = null;
                        // Full status packets get the full record type; every other packet goes to
                        // the Spec record.
                        if (f.ILog is RTKSentinelRemoteCanFullStatusPacket)
                        {
                            anr = new RTKSentinelRemoteCanDBNaploRekord(f);
                        }
                        else
                        {

                            anr = new RTKSentinelRemoteCanDBNaploRekordSpec(f);
                        }
                        anr.FileSorszam = dbn.Sorszam;
                        anr.Id = id++;
                        anr.Index = i++;

                        entities.Add(anr);
                    }
                }
            }
            // Sorting happens after numbering, so Id and Index keep the decode order even when the
            // displayed order differs.
            entities.Sort(new Interfaces.IDBLogComparer());
            this.OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }

        void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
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

        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);


        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            // The delegate is passed as the async state, so the callback can end the same call.
            del.BeginInvoke(listEszkozId, fdt, new AsyncCallback(LekerdezesCallbackMethod), del);

            // Shown after BeginInvoke. The callback's Send waits for the UI thread, so the close
            // cannot run before this show.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName));
        }


        /// <summary>
        /// Runs on a worker thread; the lambda runs synchronously on the captured context. There
        /// EndInvoke rethrows any query exception for logging, and the finally closes the progress
        /// bar. The decoding in _updateEntities therefore also runs on the UI thread.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback visszatolt = new SendOrPostCallback(
(o) =>
{
    try
    {
        IAsyncResult o_ar = (IAsyncResult)o;
        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)o_ar.AsyncState;

        List<DBNaploFile2> entities = del.EndInvoke(o_ar);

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

        /// <summary>
        /// Runs on the worker thread. It opens a repository, loads the file rows for the given
        /// devices and filter with DATUM_IDO as the last argument, sets the progress bar to 50, and
        /// logs the start and end at Sql level.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            int time = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));

            DatabaseManager.EszkozKimutatasRepository db = new DatabaseManager.EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBNaploFile2> list = db.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            Program.SetProgressBarValue(50);
            // The elapsed time is the TickCount difference in milliseconds since the start of the
            // method.
            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - time));
            return list;
        }
        #endregion
    }
}
