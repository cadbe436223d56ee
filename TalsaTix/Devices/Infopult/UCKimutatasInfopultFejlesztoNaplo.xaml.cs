/*
 * Shows a developer-facing list of one device's log records, filtered by a date-time range and by
 * selected log types. The public constructor stores the device, then builds the grid columns and
 * the two filter controls from the supplied column header items. When a refresh is raised, the
 * selected log types and the shared date filter are passed to a repository query. That query runs
 * on a worker through the delegate's BeginInvoke while a progress bar is shown. The completion
 * callback marshals back through the SynchronizationContext captured at construction, replaces
 * OCEntities with the results, and always closes the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.ObjectModel;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Controls;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Eszköz napló kimutatás fejlesztőknek
    /// </summary>
    public partial class UCKimutatasInfopultFejlesztoNaplo : UCGridViewKimutatas2
    {
        /// <summary>
        /// This must be captured on the UI thread, because the query callback uses it to run the
        /// grid update there.
        /// </summary>
        protected SynchronizationContext _context;

        #region Aszinkron esemény
        /// <summary>
        /// Aszinkron lekérdezés egy eszköz naplóbejegyzéseihez
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="filter"></param>
        /// <param name="listLogTipus"></param>
        /// <returns></returns>
        public delegate List<InfopultDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        #endregion Async events

        /// <summary>
        /// This is the device whose DBDevice.Id is sent to every query.
        /// </summary>
        DeviceInformation _deviceInformation;
        /// <summary>
        /// szűrő
        /// </summary>
        ColumnHeaderItem _chiDT;
        /// <summary>
        /// This holds the multi-select combo box whose selected items become the log-type filter on
        /// refresh.
        /// </summary>
        ColumnHeaderItem _chiLogTipus;
        #region ctor
        /// <summary>
        /// Kötelező konstruktor a statikus tartalomhoz
        /// </summary>
        private UCKimutatasInfopultFejlesztoNaplo()
        {
            InitializeComponent();
            this._ucName = "Eszköz napló ";
            // Current is read while the control is being created, so the constructor has to run on
            // the thread that owns the control.
            _context = System.Threading.SynchronizationContext.Current;

            this.IsRefreshVisible = true;
            this.IsExportVisible = true;
            this.IsDataPagerVisible = false;

            this.IsTimeIntervalSelectorVisible = true;

            this.CBAutomaticRefreshFunctionId = DataSources.Instance.ProgramFunkcio.FejlesztoId;

            this.IsTabItemTablazatVisible = true;

            // This is the only path that starts a query; nothing loads data until a refresh is
            // raised.
            this.RefreshEvent += new UCGridViewKimutatas2.RefreshEventHandler(refresh_OnClick);
        }

        /// <summary>
        /// Konstruktor a megadott eszközhöz
        /// </summary>
        /// <param name="di"></param>
        public UCKimutatasInfopultFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            // The columns are set up only after _deviceInformation is stored, using the developer
            // variant of the column set.
            initColumnHeader(DictColumnHeaderItem.InfopultDBNaploRekordListColumnHeaderItemFejleszto());
            
        }
        /// <summary>
        /// Adatszűrők is inicializálódnak
        /// </summary>
        /// <param name="_dictColumnHeaderItem"></param>
        private void initColumnHeader(Dictionary<string, ColumnHeaderItem> _dictColumnHeaderItem)
        {
            this.ListColumnHeaderItem = _dictColumnHeaderItem;

            // Both keys must exist in the supplied dictionary, or a KeyNotFoundException is thrown
            // here.
            this._chiDT = _dictColumnHeaderItem["Dátum idő"];
            this._chiLogTipus = _dictColumnHeaderItem["Log tipus"];

            
            //Szűrő DateTime
            UCDateTimeFilter udtf = new UCDateTimeFilter();
            udtf.DataContext = this._chiDT.FilterDateTime;
            wpFilter.Children.Add(udtf);

            // _fdt is the same FilterDateTime object the date control is bound to, so each refresh
            // sees the user's current range.
            this._fdt = this._chiDT.FilterDateTime;

            this._chiLogTipus.MultiSelectComboBox.Width = 160;
            this._chiLogTipus.MultiSelectComboBox.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(24);

            MyLabel lbl = new MyLabel();
            lbl.Content = String.Format("{0}: ", this._chiLogTipus.LabelContent);
            MyStackPanel sp = new MyStackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(lbl);
            sp.Children.Add(this._chiLogTipus.MultiSelectComboBox);
            wpFilter.Children.Add(sp);
        }
        #endregion

        #region Refresh
        void refresh_OnClick(object sender)
        {
            try
            {
                List<int> listLogTipus = new List<int>();
                // Each selected item is cast to EnumEntity. With nothing selected, an empty list
                // is passed to the query.
                foreach (EnumEntity item in this._chiLogTipus.MultiSelectComboBox.SelectedItems)
                {
                    listLogTipus.Add(item.Tipus);
                }
                LekerdezesAsync(_deviceInformation.DBDevice.Id,this._fdt, listLogTipus);

            }
            catch (Exception ex)
            {
                // Errors raised before the query starts, such as a failed cast, are logged and
                // shown here. Errors from the query itself arrive in the callback instead.
                Program.LogExceptionAndMessageBox(ex, "refreshFilter", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
            }
        }
        #endregion

        #region Async metódusok

        /// <summary>
        /// Feltölti a megjelenítendő table-t lekérdezett eredménnyel
        /// </summary>
        /// <param name="entities"></param>
        private void _updateEntities(List<InfopultDBNaploRekord> entities)
        {
            // The whole collection is replaced rather than updated, so the grid rebinds to the new
            // result set.
            this.OCEntities =  new ObservableCollection<Object>(entities);
        }

        /// <summary>
        /// Aszinkron lekérés
        /// 
        /// </summary>
        /// <param name="eszkozId">Eszköz id</param>
        /// <param name="filter">szűrő feltételek</param>
        /// <param name="listLogTipus">log típusok</param>
        private void LekerdezesAsync(uint eszkozId,FilterDateTime filter,List<int> listLogTipus)
        {
            EszkozKimutatasRepository db = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            AsyncLekerdezesDelegate del = db.EszkozKimutatasInfopultNaplo;
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on the same instance that started the call.
            del.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, del);

            //progress indítása
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true);
        }

        /// <summary>
        /// Callback metódus
        /// Adatbázis lekérdezés után fut
        ///
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker thread, so all use of the result and the UI is
            // wrapped here for the captured context.
            SendOrPostCallback sp = new SendOrPostCallback((o) =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    // EndInvoke rethrows any exception from the query, which the catch below logs
                    // and reports.
                    List<InfopultDBNaploRekord> kimutatas = del.EndInvoke(result);

                    _updateEntities(kimutatas);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // The progress bar opened in LekerdezesAsync is closed here on success and on
                    // failure alike.
                    Program.CloseProgressBar();
                }
            }
            );
            // Send runs the delegate on the UI context and blocks the worker until it finishes.
            _context.Send(sp, ar);
        }
        #endregion
    }
}
