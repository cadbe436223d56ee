/*
 * Shows the log records of one multi RFID reader, rebuilt from stored log files. A refresh takes
 * the device from the DeviceInformation given to the constructor and queries the file rows for the
 * chosen date range through a repository on a thread pool thread. The result is passed back
 * through the SynchronizationContext captured at construction. There each undamaged file's bytes
 * are parsed into records, which are numbered, sorted and placed into OCEntities for the grid. The
 * progress bar is opened on refresh, set to 50 when the database query returns, and closed after
 * the result is handled or fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Microsoft.Win32;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Runtime.CompilerServices;
using TalsaTix.Interfaces;

#endregion

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Interaction logic for UcKimutatasMultiRFIDReaderFile.xaml
    /// </summary>
    public partial class UCKimutatasMultiRFIDReaderFile : UserControl
    {
        #region Fields

        /// <summary>
        /// Returns raw file rows, not records; _updateEntities turns them into
        /// MultiRFIDReaderDBNaploRekord rows. Refresh always passes a single device Id.
        /// </summary>
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);

        /// <summary>
        /// The default value is one collection instance shared by every instance of this control.
        /// Until OCEntities is set, Init and Dispose clear that shared list.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
            typeof(ObservableCollection<MultiRFIDReaderDBNaploRekord>), typeof(UCKimutatasMultiRFIDReaderFile),
            new PropertyMetadata(new ObservableCollection<MultiRFIDReaderDBNaploRekord>()));

        protected string _ucName = "";

        /// <summary>
        /// Captured on the constructing thread, and the query callback sends its work back through
        /// it, so the control must be created on the thread that owns the grid.
        /// </summary>
        private SynchronizationContext _context;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Use the DeviceInformation overload before refreshing, because refresh_OnClick reads
        /// _deviceInformation and this constructor leaves it null.
        /// </summary>
        public UCKimutatasMultiRFIDReaderFile()
        {
            InitializeComponent();
            _ucName = "eszköz napló file alapján";
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasPatrolNaplo_Loaded;
        }

        public UCKimutatasMultiRFIDReaderFile(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            // _device is stored, but refresh reads the Id from _deviceInformation.DBDevice
            // instead.
            _device = di.DBDevice;
        }

        #endregion konstruktor 

        #region Properties

        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        ///     Az adatbázisból lekérdezett, tábla1-nek megfelelő adatsor az
        ///     adatrácshoz kötve
        /// </summary>
        public ObservableCollection<MultiRFIDReaderDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<MultiRFIDReaderDBNaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Properties

        #region Methods

        public void Init()
        {
            OCEntities.Clear();
            // There is no log-type filter here, so Init resets only the rows and the date range.
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion methods

        #region Events

        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded",
                    String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes the picker's filter before FDT reads it, so the query gets the range
                // currently shown.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(new List<uint>() {_deviceInformation.DBDevice.Id}, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                    String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void _updateEntities(List<DBNaploFile2> list)
        {
            List<MultiRFIDReaderDBNaploRekord> entities = new List<MultiRFIDReaderDBNaploRekord>();
            // id counts across all files starting at 1, while i restarts at 1 for each file. For
            // example, undamaged files with 3 and 2 records give Ids 1 to 5 and Index values 1, 2,
            // 3, 1, 2.
            uint id = 1;
            foreach (DBNaploFile2 per in list)
            {
                // Files with a nonzero Serult are skipped entirely and consume no Id.
                if (per.Serult == 0)
                {
                    int i = 1;
                    LogFileWithFileId lf = new LogFileWithFileId();
                    // Parses the file's raw bytes. Each entry of BaseLogArray becomes one row
                    // tagged with the file's Sorszam.
                    lf.FromBytes(per.Adat);

                    foreach (var record in lf.BaseLogArray)
                    {
                        MultiRFIDReaderDBNaploRekord tg = new MultiRFIDReaderDBNaploRekord(record);
                        tg.FileSorszam = per.Sorszam;
                        tg.Id = id++;
                        tg.Index = i++;
                        entities.Add(tg);
                    }
                }
            }

            // Ids and indexes are assigned before sorting, so they keep file order while the rows
            // appear in the comparer's order.
            entities.Sort(new IDBLogComparer());
            // Replacing the whole collection raises one property change for the binding instead of
            // one per row.
            OCEntities = new ObservableCollection<MultiRFIDReaderDBNaploRekord>(entities);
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
            var tc = sender as TabControl;
            if (tc == null) return;
            // Every tab item must be a MyImageTabItem, because _changeTabItemIcon calls
            // ChangeImage on the as-cast result.
            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion Events

        #region Lekérdezések

        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate d = _lekerdezes;
            // BeginInvoke runs _lekerdezes on a thread pool thread, and the delegate is passed as
            // the async state so the callback can call EndInvoke on it.
            d.BeginInvoke(listEszkozId, fdt, LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0);
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    IAsyncResult ar2 = (IAsyncResult) o;
                    var del = (AsyncLekerdezesDelegate) ar2.AsyncState;
                    // EndInvoke returns the file rows or rethrows the query's exception, which the
                    // catch logs and shows.
                    var list = del.EndInvoke(ar2);
                    _updateEntities(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the worker until parsing and the collection update have finished on the
            // captured context, so the byte parsing also runs on that thread.
            _context.Send(method, ar);
        }

        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            // TickCount is in milliseconds; the difference logged at the end is the query's
            // elapsed time.
            var start = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Sql,
                string.Format("TÁBLA1 LEKÉRDEZÉS START"));

            // A new repository is built for each query from freshly created repository info.
            EszkozKimutatasRepository ekr = new EszkozKimutatasRepository(
                DataSources.Instance.CreateRepositoryInfo());

            var result = ekr.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            // Called on the worker thread, between the bar opening at 0 in LekerdezesAsync and
            // closing in the callback.
            Program.SetProgressBarValue(50);
            Program.Logger.AddLog(LogLevel.Sql,
                string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}",
                    Environment.TickCount - start));
            return result;
        }

        #endregion Lekérdezések
    }
}
