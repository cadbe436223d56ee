/*
 * Base grid control that builds a filter, runs a table query off the UI thread and shows or
 * exports the result. A refresh or export merges the derived class's virtual filters with the
 * grid's own filter into `_whereClause`, asks the derived class for the SQL, and starts
 * `_lekerdezes` asynchronously. The callback returns to the captured UI context, maps the
 * `DataTable` to `ICSV` entities through `CreateEntitiesFromDataTable`, and either fills the grid
 * or exports them. `_isRefresh` and `_isExport` carry state from the starting handler to that
 * callback, which always clears them.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Controls;
using Elvelor.Display.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCGridViewInterface.xaml
    /// </summary>
    public partial class UCGridViewInterface : UserControl
    {
        /// <summary>
        /// Matches the signature of `_lekerdezes`, so that method can be started with `BeginInvoke`
        /// and finished with `EndInvoke`.
        /// </summary>
        public delegate DataTable AsyncLekerdezesDelegate(string sql, int count);
        public const int DATA_TABLE_COUNT_LIMIT = 100000;

        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread; the query
        /// callback posts its UI work through this context.
        /// </summary>
        protected SynchronizationContext _context;
        protected string _ucName = "";
        protected string _tableName = "";
        /// <summary>
        /// Rebuilt on every `refreshFilter` call; an empty value makes `_createSqlCount` omit the
        /// where keyword.
        /// </summary>
        protected string _whereClause;

        private bool _isDataPager;
        /// <summary>
        /// Read by `_updateEntities` to send the next result to export instead of replacing the
        /// grid contents.
        /// </summary>
        private bool _isExport = false;
        /// <summary>
        /// True from the start of `refreshFilter` until the query callback finishes, so
        /// `dataPager_IndexChanged` does not start a second query meanwhile.
        /// </summary>
        private bool _isRefresh = false;
        private bool _isShowProgressBarValue;
        private bool _isDataTableCountLimit;

        public System.Windows.Controls.DataGrid DataGrid
        {
            get { return this.ucGV.dataGrid; }
        }
        public TalsaTix.WPF.Controls.Chart ucChart
        {
            get { return this.ucGV.ucChart; }
        }
        public System.Windows.Controls.WebBrowser WebBrowser
        {
            get { return this.ucGV.webBrowser1; }
        }

        public System.Windows.Controls.DataGrid DataGridOsszesites
        {
            get { return this.ucGV.dataGridOsszesites; }
        }
        public TalsaTix.WPF.Controls.Chart ucChartOsszesites
        {
            get { return this.ucGV.ucChartOsszesites; }
        }


        /// <summary>
        /// The setter also shows or hides the pager in `ucGV`, and query code checks
        /// `ucGV.IsDataPagerVisible`, not this field.
        /// </summary>
        public bool IsDataPager
        {
            get { return _isDataPager; }
            set
            {
                _isDataPager = value;
                ucGV.IsDataPagerVisible = value;
            }
        }
        public bool IsShowProgressBarValue
        {
            get { return _isShowProgressBarValue; }
            set { _isShowProgressBarValue = value; }
        }
        public bool IsDataTableCountLimit
        {
            get { return _isDataTableCountLimit; }
            set { _isDataTableCountLimit = value; }
        }

        public UCGridViewInterface()
        {
            InitializeComponent();
            this._context = SynchronizationContext.Current;
            IsShowProgressBarValue = true;
            IsDataTableCountLimit = true;
        }

        /// <summary>
        /// Empties both entity collections, `ucSav` and both charts; the settings argument is not
        /// used here.
        /// </summary>
        public virtual void _init(SettingsWindowBase settings = null)
        {
            ucGV.OCEntities.Clear();
            ucGV.OCEntitiesOsszesites.Clear();
            ucGV.ucSav.Clear();
            ucChart.ResetChart();
            ucChartOsszesites.ResetChart();
        }

        public virtual void Dispose()
        {
            ucGV.Dispose();
        }

        /// <summary>
        /// Overrides can return false to stop both refresh and export before any query starts.
        /// </summary>
        protected virtual bool CheckRefresh()
        {
            return true;
        }

        protected virtual void refreshFilter()
        {
            try
            {
                if (CheckRefresh())
                {
                    _isRefresh = true;
                    string vfs = GetVirtualFilterSql();
                    string fs = ucGV.GetFilterSql();
                    // Example: vfs "a=1", fs "b=2" and vfs2 "c=3" give "a=1 and b=2 or c=3"; with
                    // only fs "b=2" the clause is "b=2", and with every part empty it is "".
                    if (!string.IsNullOrEmpty(vfs))
                    {
                        if (!string.IsNullOrEmpty(fs))
                        {
                            _whereClause = string.Format("{0} and {1}", vfs, fs);
                        }
                        else
                        {
                            _whereClause = string.Format("{0}", vfs);
                        }
                    }
                    else
                    {
                        _whereClause = string.Format("{0}", fs);
                    }

                    // The or-filter is appended after the and-combined clause with no parentheses,
                    // so it is joined by SQL's usual and/or precedence.
                    string vfs2 = GetVirtualOrFilterSql();
                    if (!string.IsNullOrEmpty(vfs2))
                    {
                        if (!string.IsNullOrEmpty(_whereClause))
                        {
                            _whereClause = string.Format("{0} or {1}", _whereClause, vfs2);
                        }
                        else
                        {
                            _whereClause = string.Format("{0}", vfs2);
                        }
                    }
                    if (ucGV.IsDataPagerVisible)
                    {
                        // The count query runs synchronously with the same where clause before the
                        // page query. Example: page 3 with 50 rows per page fetches 50 rows from
                        // offset (3-1)*50 = 100.
                        ucGV.ItemsCount = DataSources.Instance.DataManager.TablaMeretLekerdezes(_createSqlCount());
                        LekerdezesAsync(CreateSql(ucGV.ItemPerSeat(), (ucGV.Index() - 1) * ucGV.ItemPerSeat()), ucGV.ItemPerSeat());
                    }
                    else
                    {
                        LekerdezesAsync(CreateSql(), 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures before the async start land here; after a successful start, the
                // callback resets the flag.
                _isRefresh = false;
                Program.LogExceptionAndMessageBox(ex, "refreshFilter", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender)
        {
            refreshFilter();
        }

        private void new_OnClick(object sender)
        {
            New();
        }

        private void edit_OnClick(object sender, ICSV item)
        {
            Edit(item);
        }

        private void itemSelected(object sender, ICSV item)
        {
            ItemSelected(item);
        }

        private void export_OnClick(object sender)
        {
            if (CheckRefresh())
            {
                _isExport = true;
                // With paging, export requests all `ItemsCount` rows from offset 0 rather than
                // just the visible page.
                if (ucGV.IsDataPagerVisible)
                    LekerdezesAsync(CreateSql(ucGV.ItemsCount, 0), ucGV.ItemsCount);
                else
                    LekerdezesAsync(CreateSql(), 0);
            }
        }

        private void dataPager_IndexChanged(object sender, int e)
        {
            try
            {
                // Köztes dataPager váltásoknál ne menjen le Async lekérdezés
                // Helyette a refreshFilter fog lefutni.
                if (ucGV.ItemsCount > 0 && !_isRefresh)
                {
                    UCGridView ucGridView = sender as UCGridView;
                    string sql = CreateSql(ucGV.ItemPerSeat(), (ucGV.Index() - 1) * ucGV.ItemPerSeat());
                    LekerdezesAsync(sql, ucGV.ItemPerSeat());
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataPager_IndexChanged", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
            }
        }

        private string _createSqlCount()
        {
            // The where clause goes into a query that aliases the table as t1, so filter columns
            // must resolve against that alias.
            if (!string.IsNullOrEmpty(_whereClause))
            {
                return string.Format("select count(t1.id) from {0} t1 where {1}",
                    _tableName, _whereClause);
            }
            else
            {
                return string.Format("select count(t1.id) from {0} t1",
                   _tableName);
            }
        }

        /// <summary>
        /// Hooks for derived classes; these defaults add no filter and produce no SQL.
        /// </summary>
        protected virtual string GetVirtualFilterSql()
        {
            return "";
        }

        protected virtual string GetVirtualOrFilterSql()
        {
            return "";
        }

        protected virtual string CreateSql()
        {
            return "";
        }

        protected virtual string CreateSql(int count, int index)
        {
            return "";
        }

        private void _updateEntities(List<ICSV> entities)
        {
            if (_isExport)
            {
                ucGV.Export(entities);
            }
            else
            {
                // Replaces the grid's collection with a new one rather than changing the existing
                // collection in place.
                ucGV.OCEntities = new System.Collections.ObjectModel.ObservableCollection<ICSV>(entities);
            }
        }

        /// <summary>
        /// Derived classes map query rows to grid items; the default yields an empty list.
        /// </summary>
        protected virtual List<ICSV> CreateEntitiesFromDataTable(DataTable dt)
        {
            return new List<ICSV>();
        }

        protected virtual void New()
        {

        }
        protected virtual void Edit(ICSV item)
        {

        }
        protected virtual void ItemSelected(ICSV item)
        {

        }

        #region Lekerdezes

        private void LekerdezesAsync(string sql, int count)
        {
            // The delegate is passed as the async state so the callback can get it back and call
            // `EndInvoke`.
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(this._lekerdezes);
            d.BeginInvoke(sql, count, LekerdezesCallbackMethod, d);
            // The progress bar is opened after the query starts, with a starting value of 0 when
            // its value is shown and 100 when it is not.
            if(IsShowProgressBarValue)
                Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, IsShowProgressBarValue, "Kérem várjon");
            else
                Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 100, IsShowProgressBarValue, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the worker thread; everything that touches the grid is wrapped so it
            // executes on the UI context.
            SendOrPostCallback checkOutput = new SendOrPostCallback(
                o =>
                {
                    try
                    {
                        IAsyncResult result = ar;
                        AsyncLekerdezesDelegate d = result.AsyncState as AsyncLekerdezesDelegate;
                        // `EndInvoke` rethrows any exception from `_lekerdezes`, which is then
                        // logged and shown here instead of being lost on the worker thread.
                        DataTable dtOutput = d.EndInvoke(result);
                        _updateEntities(CreateEntitiesFromDataTable(dtOutput));
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        // Runs after success or failure, so the flags are cleared and the progress
                        // bar is closed in both cases.
                        _isExport = false;
                        _isRefresh = false;
                        Program.CloseProgressBar();
                    }
                }
            );
            // `Send` blocks the worker thread until the UI work above has completed.
            _context.Send(checkOutput, ar);
        }

        // Aszinkron hívásban lefutó metódus
        private DataTable _lekerdezes(string sql, int count)
        {
            // `Environment.TickCount` is in milliseconds, so the end log records the elapsed query
            // time in ms.
            int ido = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Information, string.Format("TÁBLA LEKÉRDEZÉS START"));
            // The data manager returns the result as a string, which is parsed into a `DataTable`
            // on this background thread before returning to the UI.
            string output = DataSources.Instance.DataManager.TablaLekerdezesCount(sql, count);
            DataTable dtOutput = TalsaTix.Database.DataRowValue.CreateDataTableFromString(output);
            Program.Logger.AddLog(LogLevel.Information, string.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - ido));
            return dtOutput;
        }

        #endregion
    }
}
