/*
 * Shows one chosen person's movement transactions, each with its movement reason, for a chosen
 * date range, both in a data grid and as a drawn bar that is corrected against the person's group
 * work-time template and the calendar. A refresh checks that a person is chosen and refreshes the
 * date filter. It then runs the repository query on a background thread and marshals the result
 * back through the context captured in the constructor, where the grid collection is replaced and
 * the bar is redrawn. Clicking a bar segment stores its transaction and opens a popup whose
 * buttons open the event registration window in different modes; a dialog that returns true
 * triggers another refresh. SetTranzakciok lets other views preload a person, a range and a
 * transaction list without running the query.
 */
using Babilon.Display.Controls;
using Babilon.Display.Regisztracio;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegMozgasJogcimmel : UserControl
    {
        /// <summary>
        /// Until _updateEntities assigns a new collection, OCEntities refers to the single default
        /// instance given in this metadata.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
           "OCEntities"
           , typeof(ObservableCollection<DBTranzakcio>)
           , typeof(UCKimutatasVendegMozgasJogcimmel)
           , new PropertyMetadata(new ObservableCollection<DBTranzakcio>()));

        /// <summary>
        /// The constructor replaces this default with the movement reason provider's own
        /// collection.
        /// </summary>
        public static readonly DependencyProperty OCMozgasJogcimProperty = DependencyProperty.Register(
          "OCMozgasJogcim"
          , typeof(ObservableCollection<DBMozgasJogcim>)
          , typeof(UCKimutatasVendegMozgasJogcimmel)
          , new PropertyMetadata(new ObservableCollection<DBMozgasJogcim>()));

        public ObservableCollection<DBTranzakcio> OCEntities
        {
            get { return (ObservableCollection<DBTranzakcio>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        public ObservableCollection<DBMozgasJogcim> OCMozgasJogcim
        {
            get { return (ObservableCollection<DBMozgasJogcim>)GetValue(OCMozgasJogcimProperty); }
            set { SetValue(OCMozgasJogcimProperty, value); }
        }


        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for this to
        /// be non-null; LekerdezesCallbackMethod uses it to run the result handling on that thread.
        /// </summary>
        private SynchronizationContext _context = null;

        /// <summary>
        /// Appears in progress bar texts and error messages only.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Transaction of the last clicked bar segment. Null means the popup actions open the
        /// registration window for the person in general rather than for one transaction. Set by
        /// ucSav_BorderClickEvent and cleared by ucSav_CanvasClickEvent, Init and
        /// _showWindowTranzakcioEsemeny.
        /// </summary>
        DBTranzakcio _aktualisTranzakcio = null;
        /// <summary>
        /// Person whose data are shown, set by refresh_OnClick or SetTranzakciok; _drawSav and the
        /// general-mode windows read it without a null check.
        /// </summary>
        DBVendeg _selectedVendeg = null;

        public UCKimutatasVendegMozgasJogcimmel()
        {
            InitializeComponent();

            _ucName = "Személy mozgás jogcímmel";
            _context = SynchronizationContext.Current;

            ucSav.InitSize(40, 690, 60);
            // Binds the reason list to the provider's shared collection rather than to a local
            // copy.
            OCMozgasJogcim=DBMozgasJogcimProvider.Instance.ODMozgasJogcim.OC;

            ucSav.BorderClickEvent += new UCSav.BorderClickEventHandler(ucSav_BorderClickEvent);
            ucSav.CanvasClickEvent += new UCSav.CanvasClickEventHandler(ucSav_CanvasClickEvent);
            ucSav.HelpEvent += new UCSav.HelpEventHandler(ucSav_HelpEvent);
            ucSav.IsHelpButtonVisible = true;

            // Fills the transaction type grid once, at construction.
            dgTranzakcioTipus.ItemsSource = TranzakcioTipus.GetListTranzakcioTipus();
        }
             
        /// <summary>
        /// Shortcut to the date selector's filter. refresh_OnClick calls dts.RefreshDateTimeFilter
        /// before reading it, so the query sees the current selection.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// Returns the control to its starting state: the grid and bar are cleared, no person is
        /// selected, the current month is chosen, and both stored selections are forgotten so popup
        /// actions start without context.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucSav.Clear();

            mddcbSzemely.SelectedItem = null;

            dts.SelectThisMonth();

            _aktualisTranzakcio = null;
            _selectedVendeg = null;
        }

        /// <summary>
        /// Unlike Init, it leaves the person selection, the stored transaction and the date range
        /// as they are.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }
              

        #region UCSav events

        /// <summary>
        /// Click on the bar outside any segment. It does nothing until data are loaded and a person
        /// is known. It drops the stored transaction so the popup offers only person-level actions,
        /// hiding the three buttons that need a transaction.
        /// </summary>
        private void ucSav_CanvasClickEvent(object sender)
        {
            try
            {
                if (OCEntities.Count > 0)
                {
                    _aktualisTranzakcio = null;
                    if (_selectedVendeg != null)
                    {
                        pbJogcimValtas.Visibility = System.Windows.Visibility.Collapsed;
                        pbKilepesJogcimValtas.Visibility = System.Windows.Visibility.Collapsed;
                        pbUjJogcimFelvetele.Visibility = System.Windows.Visibility.Collapsed;

                        popUpSmart.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucSav_CanvasClickEvent", "");
            }
        }

        /// <summary>
        /// The sender must be a Border whose DataContext is a DBTranzakcio; otherwise a null
        /// dereference is caught and logged and no popup opens.
        /// </summary>
        private void ucSav_BorderClickEvent(object sender)
        {
            try
            {
                var border = sender as Border;
                var tr = border.DataContext as DBTranzakcio;

                _aktualisTranzakcio = tr;

                // For an exit or no-reason transaction only the exit-reason change is offered; any
                // other reason offers reason change and new reason instead.
                if (tr.MozgasJogcimId == DBMozgasJogcim.KILEPES.Id || tr.MozgasJogcimId == DBMozgasJogcim.NINCS_JOGCIM.Id)
                {
                    pbJogcimValtas.Visibility = System.Windows.Visibility.Collapsed;
                    pbKilepesJogcimValtas.Visibility = System.Windows.Visibility.Visible;
                    pbUjJogcimFelvetele.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    pbJogcimValtas.Visibility = System.Windows.Visibility.Visible;
                    pbKilepesJogcimValtas.Visibility = System.Windows.Visibility.Collapsed;
                    pbUjJogcimFelvetele.Visibility = System.Windows.Visibility.Visible;
                }

                popUpSmart.IsOpen = true;
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucSav_BorderClickEvent", "");
            }
        }
        private void PopUpGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true; //disable to close the popup if somewhere else on popup is clicked
        }

        /// <summary>
        /// Same as the main popup grid: a click inside the help popup is swallowed so the popup
        /// stays open.
        /// </summary>
        private void PopUpHelpGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void ucSav_HelpEvent(object sender)
        {
            popUpHelp.IsOpen = true;
        }

        #endregion UCSav events
        #region event

        /// <summary>
        /// Looks up the work-time template of the selected person's group. An id of 0 means the
        /// group has none, which is reported instead of opening the editor.
        /// </summary>
        protected void bOpenMunkaidoSablon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popUpHelp.IsOpen = false;

                if (_selectedVendeg != null)
                {
                    RelVendegCsoportMunkaidoSablonRepository repo = new RelVendegCsoportMunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
                    int munkaidoSablonId = repo.VendegCsoportMunkaidoSablonIdLekerdezes(_selectedVendeg.VendegCsoport.Id);
                    if (munkaidoSablonId == 0) Program.ShowInformationMessageBox(string.Format("A '{0}' személy csoporthoz nem tartozik munkaidő sablon!", _selectedVendeg.VendegCsoport.Nev), null);
                    else
                    {
                        MunkaidoSablonRepository mRepo = new MunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
                        DBMunkaidoSablon entity = mRepo.MunkaidoSablonLekerdezes(munkaidoSablonId);

                        // The window receives two separate Copy() results as OriginalEntity and
                        // Entity, not the fetched instance itself.
                        WindowEditMunkaidoSablon window = new WindowEditMunkaidoSablon(true)
                        {
                            OriginalEntity = entity.Copy(),
                            Entity = entity.Copy(),
                            Owner = Application.Current.MainWindow
                        };
                        // Without rights to the template function the editor opens read-only: save
                        // and delete are hidden and both panels are disabled.
                        if (!DataSources.Instance.CheckControl(DBProgramFunkcio.MUNKAIDO_SABLON.Id))
                        {
                            window.ucEditButtons.IsSaveVisible = false;
                            window.ucEditButtons.IsDeleteVisible = false;
                            window.gAltalanos.IsEnabled = false;
                            window.gMozgasJogcim.IsEnabled = false;
                        }
                        window.ShowDialog();
                    }
                }
                else Program.ShowInformationMessageBox(string.Format("Nincs személy információ a sávon!"), null);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOpenMunkaidoSablon_Click", "Hiba a Munkaidő sablon megnyitásakor!", null);
            }
        }

        /// <summary>
        /// With a stored transaction, the registration window is prefilled from it (start and end
        /// time, record ids, entry and exit reason ids, card and card holder) in entry mode.
        /// Without one, it opens in general mode for the selected person.
        /// </summary>
        protected void bBeleptetes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;

                if (_aktualisTranzakcio != null)
                {
                    var tr = _aktualisTranzakcio;

                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, tr.MozgasJogcimId, tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Beleptetes)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
                else
                {
                    // General mode passes the widest time range, -1 as both record ids and 0 as
                    // both reason ids, because no transaction is attached.
                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1,0,0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBeleptetes_Click", "Hiba a személy beléptetésekor!", null);
            }
        }

        /// <summary>
        /// Mirrors bBeleptetes_Click in exit mode. In the general branch, SetEsemenyTipusKilepes
        /// must be called before ShowDialog so the window opens with exit as the event type.
        /// </summary>
        protected void bKileptetes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;

                if (_aktualisTranzakcio != null)
                {
                    var tr = _aktualisTranzakcio;

                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, tr.MozgasJogcimId, tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Kileptetes)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
                else
                {

                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };
                    w.SetEsemenyTipusKilepes();

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bKileptetes_Click", "Hiba a személy kiléptetésekor!", null);
            }
        }

        /// <summary>
        /// Has no null check of its own: it relies on the popup showing this button only after a
        /// segment click has stored a transaction. If none is stored, the dereference throws and
        /// the error is logged and shown.
        /// </summary>
        protected void bJogcimValtas_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;

                var tr = _aktualisTranzakcio;

                WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, tr.MozgasJogcimId, tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.JogcimValtas)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                };

                bool? dlgResult = w.ShowDialog();
                if (dlgResult == true) refresh_OnClick(null, null);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bJogcimValtas_Click", " Hiba a jogcím váltásakor !", null);
            }
        }

        /// <summary>
        /// Same flow as bJogcimValtas_Click, opening the window in exit-reason change mode.
        /// </summary>
        protected void bKilepesJogcimValtas_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;

                var tr = _aktualisTranzakcio;

                WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, tr.MozgasJogcimId, tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.KilepesJogcimValtas)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                };

                bool? dlgResult = w.ShowDialog();
                if (dlgResult == true) refresh_OnClick(null, null);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bJogcimValtas_Click", " Hiba a jogcím váltásakor !", null);
            }
        }

        /// <summary>
        /// Unlike entry and exit, the branch without a stored transaction still opens the window in
        /// new-reason mode, for the selected person.
        /// </summary>
        protected void bUjJogcimFelvetele_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;

                if (_aktualisTranzakcio != null)
                {
                    var tr = _aktualisTranzakcio;

                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, tr.MozgasJogcimId, tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.UjJogcimFelvetele)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
                else
                {
                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.UjJogcimFelvetele)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bUjJogcimFelvetele_Click", " Hiba az Új jogcím felvételekor !", null);
            }
        }

        /// <summary>
        /// Reloads all persons each time the drop-down opens, and sorts them by Nev in ascending
        /// order. It is also called from refresh_OnClick.
        /// </summary>
        private void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
            mddcbSzemely.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;
            mddcbSzemely.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Reloads the person list and the movement reasons before it reads the selection. With no
        /// person selected it warns and returns, leaving the grid and bar as they were.
        /// </summary>
        private void refresh_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxSzemely_DropDownEvent(null);

                DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();

                var listVendeg = new List<DBVendeg>();

                if (mddcbSzemely.SelectedItem == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés", null);
                    return;
                }
                else listVendeg.Add(mddcbSzemely.SelectedItem as DBVendeg);


                // The list only ever holds the one selected person. Storing it here, before the
                // query starts, is what lets _drawSav and the popup actions use it later.
                if (listVendeg.Count > 0) _selectedVendeg = listVendeg[0];


                dts.RefreshDateTimeFilter();

                // Returns at once; the grid and bar change only when LekerdezesCallbackMethod
                // runs. Errors from the query surface there, not in this catch.
                LekerdezesAsync(FDT, listVendeg);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        private void export_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Exports what the data grid holds as a CSV file through the shared utility.
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        #endregion event

        #region SetTranzakciok
               
        /// <summary>
        /// Assigns a new collection instead of refilling the old one, so bindings see a property
        /// change. It must run on the UI thread, which holds for both callers: SetTranzakciok and
        /// the marshalled callback.
        /// </summary>
        private void _updateEntities(List<DBTranzakcio> entities)
        {
            OCEntities = new ObservableCollection<DBTranzakcio>(entities);

            _drawSav(entities);
        }

        /// <summary>
        /// Redraw pipeline. It groups the transactions with their reasons up to the end of the
        /// filter range and builds the raw bar for the selected person. It then fetches the group's
        /// template id, the template and the calendar days of the range, builds the corrected list,
        /// and draws raw and corrected together with the template.
        /// </summary>
        private void _drawSav(List<DBTranzakcio> tr)
        {
            // Szűrés jogcímmel...
            var listTranzakcioJogcim = DBTranzakcio.CreateTranzakcioListMozgasJogcimmel(tr, FDT.MeddigDatumIdo);

            DBVendeg vendeg = _selectedVendeg;

            var savTr = SavVendegTranzakciok.CreateSavFromTranzakciok(vendeg, listTranzakcioJogcim);

            // Munkaidő sablon vendéghez
            var rmRepo = new RelVendegCsoportMunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
            // The template lookup goes through the person's group, so the person's VendegCsoport
            // must be set.
            int munkaidoSablonId = rmRepo.VendegCsoportMunkaidoSablonIdLekerdezes(vendeg.VendegCsoport.Id);

            MunkaidoSablonRepository msRepo = new MunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
            DBMunkaidoSablon munkaidoSablon = msRepo.MunkaidoSablonLekerdezes(munkaidoSablonId);

            // The calendar repository is built from the data manager directly, not through
            // CreateRepositoryInfo like the others.
            KalendarRepository kRepo = new KalendarRepository(new RepositoryInfo(DataSources.Instance.DataManager));
            var kalendarList = kRepo.KalendarLekerdezes(FDT.MettolDatum, FDT.MeddigDatum);


            SavVendegTranzakciok savKorrigaltTr = SavVendegTranzakciok.CreateKorrigaltTranzakcioListMozgasJogcimmel(savTr, munkaidoSablon, kalendarList);
            SavKorrigaltMunkaido savKorrigaltMunkaido = new SavKorrigaltMunkaido(vendeg, savTr, savKorrigaltTr);

            // rajzolás
            ucSav.InitSavVendegTranzakcioKorrigalt(savKorrigaltMunkaido, FDT, munkaidoSablon);
        }

        /// <summary>
        /// The button and the grid double-click both open the general registration window through
        /// the same helper.
        /// </summary>
        private void bTranzakcioEsemeny_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _showWindowTranzakcioEsemeny();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UjTranzakcioEsemeny_Click", string.Format("Hiba a tranzakció esemény ablak megnyitásakor!"), null);
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _showWindowTranzakcioEsemeny();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", string.Format("Hiba a {0} eseményinek lekérdezésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// Shows a given transaction list for another view without querying. It reloads reasons and
        /// persons, clears the selection, then selects the person whose Id matches. If none
        /// matches, _selectedVendeg keeps its previous value.
        /// </summary>
        public void SetTranzakciok(DBMunkaido munkaido, FilterDateTime fdt)
        {
            try
            {
                DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();
                UCMaxDropDownSingleSelectComboBox ctrl = mddcbSzemely;
                ctrl.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().OC;

                if (ctrl.SelectedItem != null) ctrl.SelectedItem = null;
                foreach (DBVendeg vendeg in ctrl.Items)
                {
                    if (vendeg.Id == munkaido.Vendeg.Id)
                    {
                        ctrl.SetSelectedItem(vendeg);
                        _selectedVendeg = vendeg;
                        break;
                    }
                }

                // SelectDefault runs first and FDT.Refresh then overwrites it with the caller's
                // range, so the bar is drawn for that range.
                dts.SelectDefault();
                FDT.Refresh(fdt);

                // Switches to the second tab before drawing. Errors are only logged, with no
                // message box.
                tc.SelectedIndex = 1;

                _updateEntities(munkaido.ListTranzakcio);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "SetTranzakciok", "");
            }
        }

        /// <summary>
        /// Same as the overload above, but matches the person by munkaido.VendegId instead of
        /// through a Vendeg object.
        /// </summary>
        public void SetTranzakciok(DBKimutatasKorrigaltMunkaido munkaido, FilterDateTime fdt)
        {
            try
            {
                DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();
                UCMaxDropDownSingleSelectComboBox ctrl = mddcbSzemely;
                ctrl.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().OC;

                if (ctrl.SelectedItem != null) ctrl.SelectedItem = null;
                foreach (DBVendeg vendeg in ctrl.Items)
                {
                    if (vendeg.Id == munkaido.VendegId)
                    {
                        ctrl.SetSelectedItem(vendeg);
                        _selectedVendeg = vendeg;
                        break;
                    }
                }

                dts.SelectDefault();
                FDT.Refresh(fdt);

                tc.SelectedIndex = 1;

                _updateEntities(munkaido.ListTranzakcio);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "SetTranzakciok", "");
            }
        }

        /// <summary>
        /// Drops any stored transaction so the window always opens in general mode. A person must
        /// be chosen first.
        /// </summary>
        private void _showWindowTranzakcioEsemeny()
        {
            try
            {
                _aktualisTranzakcio = null;

                if (_selectedVendeg != null)
                {
                    WindowTranzakcioEsemenyRegisztracio w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1,0,0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };

                    bool? dlgResult = w.ShowDialog();
                    if (dlgResult == true) refresh_OnClick(null, null);
                }
                else Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés", null);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_showWindowTranzakcioEsemeny", "Hiba a tranzakció esemény ablak megynitásakor!", null);
            }
        }

        #endregion SetTranzakciok

        #region TabControl

        /// <summary>
        /// On each selection change every tab updates its image. All tab items must be
        /// MyImageTabItem, or the foreach cast throws.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;

            if (tabControl == null) return;

            foreach (MyImageTabItem ti in tabControl.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion TabControl

        #region async methods

        /// <summary>
        /// Matches _lekerdezes so it can be started with BeginInvoke and finished with EndInvoke.
        /// </summary>
        public delegate List<DBTranzakcio> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendeg> listVendeg);

        private void LekerdezesAsync(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {
            // Lekérdezés mindig csak a háttérben mehet...
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            AsyncCallback completedCallback = new AsyncCallback(LekerdezesCallbackMethod);

            // The delegate itself is passed as the async state, so the callback can take it back
            // and call EndInvoke on it.
            worker.BeginInvoke(fdt, listVendeg, completedCallback, worker);

            // Shown after the worker has started; LekerdezesCallbackMethod closes it whether the
            // query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread. Send blocks that thread until the UI thread has run the
        /// callback body.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb =
              delegate (object o)
              {
                  try
                  {
                      var a = (IAsyncResult)o;
                      AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)a.AsyncState;

                      // EndInvoke returns the list, or rethrows whatever _lekerdezes threw, which
                      // the catch below then logs and shows.
                      var list = del.EndInvoke(a);

                      _updateEntities(list);

                  }
                  catch (Exception ex)
                  {
                      Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                  }
                  finally
                  {
                      Program.CloseProgressBar();
                  }
              };

            _context.Send(cb, ar);
        }

        /// <summary>
        /// Runs on the worker thread and queries each person separately, appending the results.
        /// After each person the progress is set to i/count*100: with one person it jumps to 100,
        /// with four it goes 25, 50, 75, 100. An empty list returns empty without dividing.
        /// </summary>
        private List<DBTranzakcio> _lekerdezes(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {
            var list =new List<DBTranzakcio>();

            int i = 0;
            TranzakcioRepository repo = new TranzakcioRepository(DataSources.Instance.CreateRepositoryInfo());

            foreach (var vendeg in listVendeg)
            {
                var tr = repo.TranzakcioLekerdezesVendeghezMozgasJogcimmel(fdt, vendeg.Id);
                list.AddRange(tr);

                i++;
                Program.SetProgressBarValue((int)(((double)i / listVendeg.Count) * 100));
            }

            return list;
        }

        #endregion async methods        
    }
}
