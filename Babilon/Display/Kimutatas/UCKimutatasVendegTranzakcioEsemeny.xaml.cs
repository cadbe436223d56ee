/*
 * Lists the transaction events of one selected DBVendeg over a date range, and opens a camera
 * image viewer for an event on double-click. refresh_OnClick requires a selected person, then
 * LekerdezesAsync runs _lekerdezes on a thread-pool thread. LekerdezesCallbackMethod brings the
 * result back through the SynchronizationContext captured in the constructor. _updateEntities
 * prepares each item's image before publishing the list in OCEntities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.ComponentModel;
using System.Threading;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegTranzakcioEsemeny : UserControl
    {
        #region Vars

        /// <summary>
        /// Text inserted into the progress bar caption and error messages.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Captured in the constructor, so construction must happen on the UI thread for the result
        /// handling to run there.
        /// </summary>
        private SynchronizationContext _context;

        #endregion Vars
        #region Properties

        /// <summary>
        /// The default collection here is one object shared by all instances until OCEntities is
        /// assigned; _updateEntities always assigns a new one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof (ObservableCollection<DBTranzakcioEsemeny>),
            typeof (UCKimutatasVendegTranzakcioEsemeny),
            new PropertyMetadata(new ObservableCollection<DBTranzakcioEsemeny>()));

        public ObservableCollection<DBTranzakcioEsemeny> OCEntities
        {
            get { return (ObservableCollection<DBTranzakcioEsemeny>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Properties

        #region Constructor

        public UCKimutatasVendegTranzakcioEsemeny()
        {
            InitializeComponent();
            _ucName = "személy tranzakció események";
            _context = SynchronizationContext.Current;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Clears results and the person selection and sets the date range to the current month.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbSzemely.SelectedItem = null;

            dts.SelectThisMonth();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion Methods

        #region EventHandling

        /// <summary>
        /// The person list is reloaded from the provider and sorted by Nev each time the drop-down
        /// opens.
        /// </summary>
        private void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
            mddcbSzemely.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;
            mddcbSzemely.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxSzemely_DropDownEvent(null);
                // Without a selected person no query is started; the user only gets a warning.
                if (mddcbSzemely.SelectedItem == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés");
                    return;
                }

                // Refreshing the filter first makes FDT carry the dates currently entered.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(FDT, mddcbSzemely.SelectedItem as DBVendeg);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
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
        /// SetImage is called on every item before the collection is published, so the grid sees
        /// items already prepared.
        /// </summary>
        private void _updateEntities(List<DBTranzakcioEsemeny> entities)
        {
            foreach (DBTranzakcioEsemeny item in entities)
            {
                item.SetImage();
            }

            OCEntities = new ObservableCollection<DBTranzakcioEsemeny>(entities);
        }

        /// <summary>
        /// Double-clicks with no selected row are ignored instead of producing the no-selection
        /// warning.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DBTranzakcioEsemeny currItem = dataGrid.SelectedItem as DBTranzakcioEsemeny;
            if (currItem == null)
                return;

            _showImages();
        }

        private void _showImages()
        {
            try
            {
                // The selection is read again here, so _showImages works on its own as well as
                // from the double-click handler.
                DBTranzakcioEsemeny currItem = dataGrid.SelectedItem as DBTranzakcioEsemeny;
                if (currItem==null)
                {
                    Program.ShowWarningMessageBox("Nincs kiválasztott esemény!", "Figyelmeztetés");
                    return;
                }

                // Events without a saved camera image get a warning instead of an empty viewer.
                if (!currItem.IsKameraKep)
                {
                    Program.ShowWarningMessageBox("Az eseményhez nincs mentett kamera kép!", "Figyelmeztetés");
                    return;
                }
                

                // The viewer is modal, owned by the main window and centred on it.
                WindowKameraKepViewer window = new WindowKameraKepViewer(currItem) {Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner};
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_showImages", "Hiba a kamera képek ablak megnyitásakor!");
            }
        }

        #endregion EventHandling

        #region Network

        public delegate List<DBTranzakcioEsemeny> AsyncLekerdezesDelegate(FilterDateTime fdt, DBVendeg vendeg);

        /// <summary>
        /// Delegate BeginInvoke runs _lekerdezes on a thread-pool thread and passes the delegate as
        /// state for EndInvoke; the callback closes the progress bar opened here.
        /// </summary>
        private void LekerdezesAsync(FilterDateTime fdt, DBVendeg vendeg)
        {
            AsyncLekerdezesDelegate lekerdezesDelegate = new AsyncLekerdezesDelegate(_lekerdezes);

            lekerdezesDelegate.BeginInvoke(fdt, vendeg, LekerdezesCallbackMethod, lekerdezesDelegate);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true);
        }


        /// <summary>
        /// Runs on the worker thread and blocks it with Send until the UI-side update finishes.
        /// Exceptions from _lekerdezes come back through EndInvoke and are shown, and the progress
        /// bar is closed either way.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
                {
                    try
                    {
                        IAsyncResult res = (IAsyncResult) o;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate) res.AsyncState;

                        List<DBTranzakcioEsemeny> list = del.EndInvoke(res);

                        _updateEntities(list);
                    }
                    catch (Exception e)
                    {
                        Program.LogExceptionAndMessageBox(e, "LekerdezesCallbackMethod",
                                                                 String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Runs off the UI thread as a single repository query, without opening a transaction; any
        /// exception propagates to EndInvoke in the callback.
        /// </summary>
        private List<DBTranzakcioEsemeny> _lekerdezes(FilterDateTime fdt, DBVendeg vendeg)
        {
            TranzakcioEsemenyRepository tranzRep = new TranzakcioEsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBTranzakcioEsemeny> beleptetesek = tranzRep.TranzakcioEsemenyLekerdezesVendeghez(fdt, vendeg);

            return beleptetesek;
        }

        #endregion Network
    }
}
