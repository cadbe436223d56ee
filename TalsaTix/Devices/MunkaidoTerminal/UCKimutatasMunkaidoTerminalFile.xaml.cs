/*
 * Loads the working-time terminal's log from stored log files rather than from individual log
 * rows, for one device and a date range. Refresh passes the device id and the dts filter to
 * _lekerdezes, which runs on a worker thread through a delegate's BeginInvoke and fetches the file
 * records through EszkozKimutatasRepository. The callback returns to the UI thread through the
 * captured SynchronizationContext. There, _updateEntities unpacks each undamaged file into log
 * rows, numbers them, sorts them with IDBLogComparer, and replaces OCEntities. Unlike the other
 * log views, this one has no log-type filter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Interaction logic for UCKimutatasMunkaidoTerminalFile.xaml
    /// </summary>
    public partial class UCKimutatasMunkaidoTerminalFile : UserControl
    {
        /// <summary>
        /// Aszinkron műveletekhez elkérjük az aktuális context-ot
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// View name used in the progress bar text and in the error messages.
        /// </summary>
        protected string _ucName = "";
        protected TalsaTix.DatabaseManager.Entities.DeviceInformation _deviceInformation;
        protected TalsaTix.DatabaseManager.Entities.DBDevice _device;
        
        /// <summary>
        /// OCEntities
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<MunkaidoTerminalDBNaploRekord>), typeof(UCKimutatasMunkaidoTerminalFile), new PropertyMetadata(new ObservableCollection<MunkaidoTerminalDBNaploRekord>())); 

        /// <summary>
        /// OCEntities
        /// </summary>
        public ObservableCollection<MunkaidoTerminalDBNaploRekord> OCEntities
        {
            // Before the first result is assigned, this is the metadata default, one collection
            // shared by all instances of this control, so Init's Clear acts on that shared
            // instance.
            get { return (ObservableCollection<MunkaidoTerminalDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT  { get { return dts.FilterDateTime; } }


        public UCKimutatasMunkaidoTerminalFile()
        {
            InitializeComponent();

            _ucName = "eszköz napló file alapján";
            // The control must be created on the UI thread; LekerdezesAsync's callback later calls
            // Send on this context, and Current can be null elsewhere.
            _context = SynchronizationContext.Current;  // Aszinkron műveletekhez elkérjük az aktuális context-ot
        }

        public UCKimutatasMunkaidoTerminalFile(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : this()
        {
            this._deviceInformation = di;
            // Refresh reads the device id through _deviceInformation, so the parameterless
            // constructor alone leaves this view unable to query.
            this._device = di.DBDevice;

        }

        private MunkaidoTerminalDBNaploRekord _lastRekord;
        private string _script;

        public void Init()
        {
            // 1 - töltögetésés osszes lekérdezés TÖRLÉSE
            OCEntities.Clear();

            // 2 - pl. most
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        /// <summary>
        /// Refresh funkcióló hívódik - a FILE-ból lekérdezett adatokat töltjük be a külső DataGrid/OCEntities-be
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            // Any exception from building the request, such as a null _deviceInformation, is
            // caught and shown in a message box.
            try
            {
                // 1 - rafrissítjük az időszakot pl ha ma nyílt meg
                dts.RefreshDateTimeFilter();

                // 2 Alapból file-ból lekérdezzük a naplót
                LekerdezesAsync(new System.Collections.Generic.List<uint> { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }

        private void _updateEntities(List<DBNaploFile2> list)
        {
            var rekordok = new List<MunkaidoTerminalDBNaploRekord>();

            // Id keeps running across all files, starting at 1, while index restarts at 1 for each
            // file. For example, undamaged files with 3 and 2 rows give Ids 1 to 5 and Index 1, 2,
            // 3, 1, 2.
            uint id = 1;
            foreach (var f in list)
            {
                // Files with a nonzero Serult flag are skipped entirely: they add no rows and use
                // up no Ids.
                if (f.Serult == 0)
                {
                    int index = 1;
                    var file = new LogFileWithFileId();
                    // The raw Adat bytes are loaded first; the rows in BaseLogArray become
                    // available only after the unpacking call below.
                    file.FromBytes(f.Adat);

                    LogFileWithFileId.FileAdatKibontasWithFileId(file);     // KIbontjuk a Zipből a fájlt + ARRAY-ből a naplosorokat


                    foreach (var row in file.BaseLogArray)
                    {
                        MunkaidoTerminalDBNaploRekord d = new MunkaidoTerminalDBNaploRekord(row);
                        // Each row keeps the Sorszam of the file it came from.
                        d.FileSorszam = f.Sorszam;
                        d.Id = id++;
                        d.Index = index++;

                        rekordok.Add(d);
                    }
                }
            }

            // Id and Index were assigned in file order before this sort, so after sorting they
            // show each row's place in its file rather than its position in the grid.
            rekordok.Sort(new IDBLogComparer());


            // A new collection is assigned so the bound grid receives a single property change.
            this.OCEntities = new ObservableCollection<MunkaidoTerminalDBNaploRekord>(rekordok);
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
            // Every tab must be a MyImageTabItem; any other TabItem makes the as-cast null and
            // this call throw.
            mti.ChangeImage();
        }

        private void LekerdezesAsync(System.Collections.Generic.List<uint> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate asyncOject =
                new AsyncLekerdezesDelegate(this._lekerdezes);

            // BeginInvoke runs _lekerdezes on a thread-pool thread, passing the delegate as the
            // state so the callback can call EndInvoke on it.
            asyncOject.BeginInvoke(listEszkozId, fdt, new AsyncCallback(LekerdezesCallbackMethod), asyncOject);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(System.Collections.Generic.List<uint> listEszkozId, FilterDateTime fdt);

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate (object x)
            {
                try
                {
                    IAsyncResult dar = (IAsyncResult)x;
                    AsyncLekerdezesDelegate ad = (AsyncLekerdezesDelegate)dar.AsyncState;
                    // EndInvoke returns the file list, or rethrows the exception thrown by
                    // _lekerdezes on the worker thread.
                    List<DBNaploFile2> entities = ad.EndInvoke(dar);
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

            // Send blocks the worker thread until the unpacking and the grid update have finished
            // on the UI thread.
            _context.Send(callback, ar);
        }

        /// <summary>
        /// FILE-ból lekérdezi a naplót és visszatér azokkal
        /// </summary>
        /// <returns></returns>
        List<DBNaploFile2> _lekerdezes(System.Collections.Generic.List<uint> listEszkozId, FilterDateTime fdt)
        {
            // TickCount is in milliseconds, so the END log entry records the query's elapsed time
            // in milliseconds.
            int tickStart = System.Environment.TickCount;

            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS START"));

            EszkozKimutatasRepository kimutatasRepo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            // Runs on the worker thread with a repository created for this call; it returns the
            // stored file records for the listed devices within the date filter, with "DATUM_IDO"
            // passed as the third argument.
            List<DBNaploFile2> data = kimutatasRepo.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            // The bar is set to 50 once the data has arrived; unpacking in _updateEntities follows
            // on the UI thread.
            Program.SetProgressBarValue(50);

            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", (System.Environment.TickCount - tickStart)));

            return data;
        }

    }
}
