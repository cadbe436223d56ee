/*
 * Lists where persons are located in the chosen zones, in a grid bound to OCEntities. Refresh
 * reloads the zones and collects the Ids of the selected ones, or of all zones when none is
 * selected. It then runs the repository's location query on a background delegate while a progress
 * bar is shown. The callback sends the result to the UI thread captured in the constructor and
 * replaces OCEntities, and export writes the grid to CSV.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegTartozkodasiHely : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// The grid binds to this property; _updateEntities assigns a new collection instead of
        /// editing this one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(System.Collections.ObjectModel.ObservableCollection<DBVendegTartozkodasHely>),
            typeof(UCKimutatasVendegTartozkodasiHely), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<DBVendegTartozkodasHely>()));

        #endregion

        #region Constructor

        /// <summary>
        /// Captured in the constructor, so the control has to be built on the UI thread; the
        /// callback uses it to update the grid there.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        protected readonly string _ucName = "";

        public UCKimutatasVendegTartozkodasiHely()
        {
            InitializeComponent();

            _ucName = "személy tartózkodási hely";
            _context = System.Threading.SynchronizationContext.Current;
        }
        #endregion

        #region Properties
        public System.Collections.ObjectModel.ObservableCollection<DBVendegTartozkodasHely> OCEntities
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<DBVendegTartozkodasHely>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Clears the rows and the zone selection.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbZona.UnselectAll();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Reloads the zones each time the drop-down opens and sorts them by name.
        /// </summary>
        private void MaxDropDownComboBoxZona_DropDownEvent(object sender)
        {
            mddcbZona.ItemsSource = DBZonaProvider.Instance.GetOsszesZona().Values;
            mddcbZona.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }
        #endregion

        #region Private events

        
        #region Button events
        /// <summary>
        /// Selected zones 3 and 8 give [3, 8]. With no selection, every zone in the just-reloaded
        /// list is queried, so an empty selection means all zones.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxZona_DropDownEvent(null);

                List<int> listZona = new List<int>();
                System.Collections.IList list = mddcbZona.SelectedItems;
                if (list.Count > 0)
                {
                    foreach (DBZona zo in list)
                    {
                        listZona.Add(zo.Id);
                    }
                }
                if (listZona.Count == 0)
                {
                    foreach (DBZona zo in mddcbZona.Items)
                    {
                        listZona.Add(zo.Id);
                    }
                }
                LekerdezesAsync(listZona);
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
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces the bound collection instead of editing it.
        /// </summary>
        private void _updateEntities(List<DBVendegTartozkodasHely> entities)
        {
            OCEntities = new System.Collections.ObjectModel.ObservableCollection<DBVendegTartozkodasHely>(entities);
        }
        /// <summary>
        /// On every tab change each tab's icon is updated; the tab items are expected to be
        /// MyImageTabItem.
        /// </summary>
        private void tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;

            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Asynchronous
        /// <summary>
        /// Matches the repository's query method so that method can run through BeginInvoke.
        /// </summary>
        private delegate List<DBVendegTartozkodasHely> AsyncLekerdezesDelegate(List<int> listZona);

        /// <summary>
        /// The repository is created on the UI thread, while its query runs on a thread-pool
        /// thread. The delegate is passed as its own async state for EndInvoke in the callback.
        /// </summary>
        private void LekerdezesAsync(List<int> listZona)
        {
            var repo = new VendegKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            var task = new AsyncLekerdezesDelegate(repo.VendegTartozkodasiHelyLekerdezes);
            task.BeginInvoke(listZona, LekerdezesCallbackMethod, task);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread; Send blocks it until the UI-thread handler finishes. A query
        /// exception is rethrown by EndInvoke and shown, and the progress bar closes either way.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = delegate
            {
                try
                {
                    IAsyncResult result = ar;
                    AsyncLekerdezesDelegate task;
                    task = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBVendegTartozkodasHely> entities = task.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            this._context.Send(method, ar);
        }
        #endregion
        #endregion
    }
}
