/*
 * Shows the decoded log entries stored in one device's log files for a selected date-time range. A
 * refresh calls refreshFilter, which starts _lekerdezes on a worker thread through the delegate's
 * BeginInvoke. LekerdezesCallbackMethod then moves back to the SynchronizationContext captured in
 * the constructor. There it ends the call, unpacks each undamaged file's bytes into per-entry rows
 * and publishes them to OCEntities. A progress bar stays open from the start of the query until
 * the callback's finally block.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Linq;
using TalsaTix.DatabaseManager;
using Babilon.Display;
using Babilon.Display.Controls;
using TalsaTix.DatabaseManager.Entities;
using Entities = TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;


namespace TalsaTix.Devices.Infopult
{
   
    public class UCKimutatasInfopultFile : UCGridViewKimutatas2
    {

        protected SynchronizationContext _context;

        private DeviceInformation _deviceInformation;
        protected ColumnHeaderItem _chiDT; 

        private UCKimutatasInfopultFile()
        {
            InitializeComponent();

            // táblázat neve
            _ucName = "Eszköz file ";

            // Captured here so the worker callback can later reach the thread that built the
            // control; it is null if there is no context at construction time.
            _context = SynchronizationContext.Current;
            IsRefreshVisible = true;
            IsExportVisible = true;
            IsDataPagerVisible = false;
            IsTimeIntervalSelectorVisible = true;

            CBAutomaticRefreshFunctionId = DataSources.Instance.ProgramFunkcio.FejlesztoId;
            IsTabItemTablazatVisible = true;
            // Refresh requests from the base grid run the query through refreshFilter.
            RefreshEvent += new UCGridViewKimutatas2.RefreshEventHandler(refresh_OnClick);
            initColumnHeader(DictColumnHeaderItem.InfopultDBNaploRekordListColumnHeaderItemNaploFile());
        }

        public UCKimutatasInfopultFile(DeviceInformation di)
            : this()
        {
            // Set only after the chained constructor finishes, so refreshFilter depends on this
            // value being present.
            _deviceInformation = di;
        }
        private void initColumnHeader(Dictionary<string, ColumnHeaderItem> _dictColumnHeaderItem)
        {
            ListColumnHeaderItem = _dictColumnHeaderItem;

            // The dictionary must contain this key, or a KeyNotFoundException ends construction.
            _chiDT = _dictColumnHeaderItem["Dátum idő"];
            UCDateTimeFilter ucDT = new UCDateTimeFilter();

            ucDT.DataContext = _chiDT.FilterDateTime;
            wpFilter.Children.Add(ucDT);

            // _fdt is the same FilterDateTime the filter control is bound to, so the query uses
            // the range chosen there.
            _fdt = _chiDT.FilterDateTime; 
        }
        protected virtual void refreshFilter()
        {
            try
            {
                // A null device or DBDevice throws here and is reported by the catch below. Errors
                // on the worker thread come back only through EndInvoke in the callback.
                LekerdezesAsync(new List<uint> { _deviceInformation.DBDevice.Id }, _fdt);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refreshFilter", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
            }
        }
        private void refresh_OnClick(object sender)
        {
            refreshFilter();
        }
       
        private void _updateEntities(List<object> entities)
        {
            OCEntities = new ObservableCollection<object>(entities);
        }
        protected List<object> CreateEntitiesFromDataTable(List<DBNaploFile2> dataTable)
        {
            List<InfopultDBNaploRekord> res = new List<InfopultDBNaploRekord>();

            uint idCounter = 1;
            foreach (var dbDatatableRekord in dataTable)
            {
                // Records with any nonzero Serult value are skipped, so none of their entries are
                // shown.
                if (dbDatatableRekord.Serult != 0x00) continue;

                int i = 1;
                var log = new LogFileWithFileId();
                log.FromBytes(dbDatatableRekord.Adat);
                LogFileWithFileId.FileAdatKibontasWithFileId(log);

                foreach (var logitem in log.BaseLogArray)
                {
                    var rekord = new InfopultDBNaploRekord(logitem);
                    rekord.FileSorszam = dbDatatableRekord.Sorszam;
                    // Id runs across all files while Index restarts at 1 for each file. For
                    // example, files holding 3 and 2 entries give Ids 1 to 5 and Indexes 1, 2, 3,
                    // 1, 2.
                    rekord.Id = idCounter++;  
                    rekord.Index = i++;  
                    res.Add(rekord);
                }
            }
            // Sorting runs after numbering, so Id and Index keep the order of decoding and not the
            // displayed order.
            res.Sort(new IDBLogComparer());

            return res.ToList<object>();
        }

        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            var d = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is passed as state so the callback can call EndInvoke on it.
            d.BeginInvoke(listEszkozId, fdt, LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            var sd = new SendOrPostCallback(
                delegate(object o)
                {
                    try
                    {
                        var ar1 = (IAsyncResult)o;
                        var d = (AsyncLekerdezesDelegate)ar1.AsyncState;

                        // EndInvoke rethrows any exception from _lekerdezes, which the catch then
                        // logs and shows.
                        var result = d.EndInvoke((IAsyncResult)o);
                        _updateEntities(CreateEntitiesFromDataTable(result));
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                                                string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                }
            );
            // Send blocks the worker thread until the context has run the delegate.
            this._context.Send(sd, ar);
        }

        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            // TickCount is in milliseconds, so the end log gives the query time in milliseconds.
            int startTicks = Environment.TickCount;
            Program.Logger.AddLog(Log.LogLevel.Sql,
                                  string.Format("TÁBLA1 LEKÉRDEZÉS START"));

            var repository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBNaploFile2> dataTable = repository.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");
            // Runs on the worker thread and sets the progress bar to 50 once the rows have been
            // fetched.
            Program.SetProgressBarValue(50);

            Program.Logger.AddLog(Log.LogLevel.Sql,
                                string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - startTicks));
            return dataTable;
        }
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);
    }
}
