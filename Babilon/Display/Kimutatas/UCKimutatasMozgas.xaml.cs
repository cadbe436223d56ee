/*
 * Shows records for one chosen device over a date range. A click or one of the preset range
 * methods reloads the device list, reads the selected device and the date filter, and starts the
 * repository query on a thread-pool thread through an asynchronous delegate. The callback passes
 * the result back through the SynchronizationContext captured in the constructor. There,
 * _updateEntities turns runs of consecutive IsMozgas records into SavItem intervals for ucSav and
 * replaces OCEntities for the grid. A progress bar opens when the query starts and closes in the
 * callback's finally block, whether the query succeeded or threw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TalsaTix.WPF.Controls;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;
using Babilon.Display.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasMozgas : IDisposable
    {
        /// <summary>
        /// Backs the grid's rows. After each query, _updateEntities assigns a new collection
        /// instead of filling the current one, so bindings see a property change.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasMozgas>), typeof(UCKimutatasMozgas), new PropertyMetadata(new ObservableCollection<DBKimutatasMozgas>()));
        public ObservableCollection<DBKimutatasMozgas> OCEntities { get { return (ObservableCollection<DBKimutatasMozgas>)GetValue(OCEntitiesProperty); } set { SetValue(OCEntitiesProperty, value); } }
        protected string _ucName = "";
        /// <summary>
        /// Captured on the thread that constructs the control; LekerdezesCallbackMethod later runs
        /// result handling on this context.
        /// </summary>
        private System.Threading.SynchronizationContext _context = null;
        /// <summary>
        /// Holds the device passed in or the one last queried. refresh_OnClick overwrites it with
        /// the current selection, and the Loaded handler uses it to restore the selection.
        /// </summary>
        protected DBDevice _device = null;
        /// <summary>
        /// refresh_OnClick reads this only after calling dts.RefreshDateTimeFilter(), so the query
        /// gets the bounds dts currently holds.
        /// </summary>
        private TalsaTix.DatabaseManager.Entities.FilterDateTime FDT { get { return dts.FilterDateTime; } }

        public UCKimutatasMozgas()
        {
            InitializeComponent();
            _ucName = "Eszköz mozgás";
            _context = System.Threading.SynchronizationContext.Current;

            ucSav.InitSize(980.0);
        }
        public UCKimutatasMozgas(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : this()
        {
            // The device list is filled right away so the given device can be selected by Id;
            // UCKimutatasMozgas_Loaded repeats this once the control is loaded.
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }
        public void Init()
        {
            // Resets to a blank state: no rows, no intervals, no device and today's range. Nothing
            // is queried until a refresh.
            OCEntities.Clear();
            ucSav.Clear();
            mddcbEszkoz.SelectedItem = null;

            dts.SelectToday();
        }

        #region úgynevezett Publikus metódusok

        /// <summary>
        /// Each preset picks a range on dts and then takes the same path as the refresh button, so
        /// with no device selected it only shows the warning.
        /// </summary>
        public void MozgasMa()
        {
            dts.SelectToday();
            refresh_OnClick(null, null);
        }

        public void MozgasTegnap()
        {
            dts.SelectYesterday();
            refresh_OnClick(null, null);
        }

        public void MozgasAHeten()
        {
            dts.SelectThisWeek();
            refresh_OnClick(null, null);
        }

        public void MozgasMultHeten()
        {
            dts.SelectLastWeek();
            refresh_OnClick(null, null);
        }

        /// <summary>
        /// Matches by Id rather than by reference because ItemsSource holds freshly loaded objects.
        /// If no item matches, the selection is left as it was.
        /// </summary>
        public void SelectEszkoz(TalsaTix.DatabaseManager.Entities.DBDevice device)
        {
            foreach (TalsaTix.DatabaseManager.Entities.DBDevice ad in mddcbEszkoz.ItemsSource)
            {
                if (ad.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = ad;
                    break;
                }
            }
        }

        #endregion úgynevezett Publikus metódusok

        #region Override eljárások

        /// <summary>
        /// Kioldaná a modell és az usercontrol közötti kapcsolatot
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }

        #endregion Override eljárások

        #region EventFüggvények

        private void UCKimutatasMozgas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first, so the reload and reselect run only on the first Loaded
                // event and not each time the control is loaded again.
                this.Loaded -= UCKimutatasMozgas_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasMozgas_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Replaces the items with a newly loaded device list sorted by Nev. This runs before
            // every query and every selection.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMozgasSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as TalsaTix.DatabaseManager.Entities.DBDevice;
                // A missing or non-DBDevice selection stops here with a warning, before any query
                // starts or the progress bar opens.
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                dts.RefreshDateTimeFilter();
                // Returns at once; the rows arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Builds one SavItem per run of consecutive IsMozgas records, spanning from the first
        /// record's DatumIdo to the last one's. A run opens only if the next record also has
        /// IsMozgas or the record is the last in the list, so an isolated record yields no
        /// interval. Example with flags F,T,T,F,T,F,T at times t0..t6: t1 opens [t1,t1], t2 extends
        /// it to [t1,t2] and t3 closes it. t4 is skipped because t5 is F, and t6 is last, so
        /// [t6,t6] opens and is added after the loop.
        /// </summary>
        private void _updateEntities(List<DBKimutatasMozgas> entities)
        {
            ucSav.Clear();
            List< SavItem > l = new List<SavItem>();

            SavItem si = null;
            int cn = 0;
            foreach (DBKimutatasMozgas em in entities)
            {
                if (em.IsMozgas)
                {
                    if (si == null)
                    {
                        bool create = true;
                        if (cn < entities.Count - 1)
                        {
                            if (!entities[cn + 1].IsMozgas)
                                create = false;
                        }
                        if (create)
                        {
                            si = new SavItem();
                            si.DatumIdoKezdo = em.DatumIdo;
                        }
                    }
                    if (si != null)
                        si.DatumIdoVeg = em.DatumIdo;
                }
                else
                {
                    if (si != null)
                    {
                        l.Add(si);
                        si = null;
                    }
                }
                ++cn;
            }
            // A run still open at the end of the list is added here.
            if (si != null)
                l.Add(si);

            ucSav.Init(l, "Mozgás", "mozgott");

            OCEntities = new ObservableCollection<TalsaTix.DatabaseManager.Entities.DBKimutatasMozgas>(entities);
        }

        /// <summary>
        /// Refreshes the icon of every tab, not only the selected one. Every item must be a
        /// MyImageTabItem, since the loop casts each one.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion EventFüggvények

        #region Async

        /// <summary>
        /// Matches the signature of EszkozKimutatasRepository.EszkozKimutatasMozgas so that
        /// BeginInvoke can run it on a thread-pool thread. This kind of asynchronous delegate
        /// invocation works only on .NET Framework.
        /// </summary>
        delegate List<DBKimutatasMozgas> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus, TalsaTix.DatabaseManager.Entities.FilterDateTime filter);
        private void LekerdezesAsync(uint eszkozId, int eszkozTipus, TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            // A fresh repository is built for each query.
            EszkozKimutatasRepository eszKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(eszKimutatasRepository.EszkozKimutatasMozgas);
            // The delegate itself is passed as the state object so the callback can call EndInvoke
            // on it.
            del.BeginInvoke(eszkozId, eszkozTipus, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName));
        }

        /// <summary>
        /// Runs on the worker thread, and Send blocks that thread until the UI-side work finishes.
        /// EndInvoke rethrows any exception from the query, which is then logged. The finally block
        /// closes the progress bar in both cases.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object p)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)p;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBKimutatasMozgas> output = del.EndInvoke(result);
                    _updateEntities(output);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        #endregion Async
    }
}
