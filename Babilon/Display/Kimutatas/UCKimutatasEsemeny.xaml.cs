/*
 * Shows event records for a date range and a set of selected users, loaded in the background so
 * the UI stays responsive. The refresh click reloads the user list, collects the IDs of all
 * selected users and refreshes the date filter. It then starts EsemenyRepository.EsemenyLekerdezes
 * through a delegate's BeginInvoke and shows a progress bar. The completion callback runs on a
 * worker thread, so it hands its work to the SynchronizationContext captured in the constructor.
 * On the UI thread it ends the call, replaces OCEntities with the result and closes the progress
 * bar; the export button writes the grid to CSV.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TalsaTix.DatabaseManager;
using TalsaTix.WPF;
using Babilon.Display.Controls;
using Babilon.Display.Utils;
using System.Threading;


namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasEsemeny.xaml
    /// </summary>
    public partial class UCKimutatasEsemeny : UserControl
    {
        /// <summary>
        /// Because this is a dependency property, bindings are notified when _updateEntities
        /// assigns a whole new collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBEsemeny>), typeof(UCKimutatasEsemeny), new PropertyMetadata(new ObservableCollection<DBEsemeny>()));

        /// <summary>
        /// Matches the signature of EsemenyRepository.EsemenyLekerdezes, so the query can run
        /// through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate List<DBEsemeny> AsyncLekerdezesDelegate(FilterDateTime fdt, List<int> listFelhasznalo);
        
        /// <summary>
        /// The UI thread's context, which the worker-thread callback needs in order to touch the
        /// control.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";

        public UCKimutatasEsemeny()
        {
            this.InitializeComponent();
            _ucName = "Esemény";
            // Read here because the constructor runs on the thread that creates the control, while
            // LekerdezesCallbackMethod runs on another thread.
            this._context = SynchronizationContext.Current;
        }

        public ObservableCollection<DBEsemeny> OCEntities
        {
            get { return (ObservableCollection<DBEsemeny>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// Reads whatever values dts holds at the moment, so callers refresh dts first.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return this.dts.FilterDateTime; }
        }

        public void Init()
        {
            this.OCEntities.Clear();
        }

        /// <summary>
        /// Rebinds the combo box to the full user list each time it is called.
        /// </summary>
        private void MaxDropDownComboBox_DropDownEvent(object sender)
        {
            this.mddcbFelhasznalo.ItemsSource = DBFelhasznaloProvider.Instance.GetOsszesFelhasznalo().OC;
        }

        #region Event metódusok

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MaxDropDownComboBox_DropDownEvent(null);
                List<int> listFelhasznalo = new List<int>();
                // If nothing is selected, an empty list is passed to the query unchanged.
                foreach (DBFelhasznalo var in this.mddcbFelhasznalo.SelectedItems)
                {
                    listFelhasznalo.Add(var.Id);
                }
                // Done before FDT is read, so the query gets the filter's current values.
                this.dts.RefreshDateTimeFilter();
                // Returns at once; the results arrive later in LekerdezesCallbackMethod.
                LekerdezesAsync(this.FDT, listFelhasznalo);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        #endregion

        #region Adatok feldolgozása

        private void _updateEntities(List<DBEsemeny> entities)
        {
            this.OCEntities = new ObservableCollection<DBEsemeny>(entities);
        }
        #endregion

        #region Lekérdezés
        private void LekerdezesAsync(FilterDateTime fdt, List<int> listFelhasznalo)
        {
            EsemenyRepository q = new EsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(q.EsemenyLekerdezes);
            // The delegate itself is passed as the async state so the callback can fetch it and
            // call EndInvoke on it.
            IAsyncResult ar = del.BeginInvoke(fdt, listFelhasznalo, LekerdezesCallbackMethod, del);
            // The bar is closed in the callback's finally block, whether the query succeeds or
            // fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {

            SendOrPostCallback del = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)iar.AsyncState;
                    // EndInvoke rethrows any exception from the query, which the catch below logs.
                    List<DBEsemeny> list = d.EndInvoke(iar);
                    _updateEntities(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the worker thread until the UI thread has run del.
            _context.Send(del, ar);
        }

        #endregion

    }
}
