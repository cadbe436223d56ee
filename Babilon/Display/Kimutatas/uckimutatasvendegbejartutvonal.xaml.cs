/*
 * Builds a DBKimutatasBejartUtvonal report for the items picked in the mddcbSzemely and
 * mddcbUtvonal drop-downs over the date range chosen in dts. refresh_OnClick turns the two
 * selections into lists, using every listed item on a side that has nothing picked. It reads the
 * device list and the date filter, then starts _lekerdezes on a thread-pool thread through the
 * delegate's BeginInvoke. LekerdezesCallbackMethod runs on that worker thread and marshals to the
 * UI context captured in the constructor, where the result from EndInvoke replaces OCEntities. A
 * progress bar is shown when the query starts, advanced once per device, and closed in the
 * callback whether the query succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display.Properties;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Windows.Controls.Primitives;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasVendegBejartUtvonal.xaml
    /// </summary>
    public partial class UCKimutatasVendegBejartUtvonal : UserControl, IDisposable
    {
        /// <summary>
        /// Backs OCEntities so the grid can bind to it; _updateEntities replaces the whole
        /// collection with each result instead of filling this default instance.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasBejartUtvonal>),
                                      typeof(UCKimutatasVendegBejartUtvonal), new PropertyMetadata(new ObservableCollection<DBKimutatasBejartUtvonal>()));
        /// <summary>
        /// Captured in the constructor as the current context; LekerdezesCallbackMethod posts its
        /// result handling through it so grid and progress-bar updates happen back on the thread
        /// that created the control.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";

        public UCKimutatasVendegBejartUtvonal()
        {
            InitializeComponent();
            _ucName = "Bejárt útvonal";
            _context = SynchronizationContext.Current;
        }

        //Entities
        public ObservableCollection<DBKimutatasBejartUtvonal> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasBejartUtvonal>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }

        /// <summary>
        /// Resets the view to its starting state: no rows, nothing selected in either drop-down,
        /// and today's date range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbSzemely.UnselectAll();
            mddcbUtvonal.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Only empties the bound collection; nothing else is released here.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        //LOAD
        private void UCKimutatasVendegBejartUtvonal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches itself straight away, so this handler runs only for the first Loaded
                // event and not when the control is loaded into the tree again.
                Loaded -= UCKimutatasVendegBejartUtvonal_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasVendegBejartUtvonal_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Reloads every DBVendeg as the drop-down source, sorted by Nev, each time the list opens;
        /// refresh_OnClick also calls it with a null sender to get current data before reading the
        /// selection.
        /// </summary>
        private void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
            mddcbSzemely.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;
            mddcbSzemely.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void MaxDropDownComboBoxUtvonal_DropDownEvent(object sender)
        {
            mddcbUtvonal.ItemsSource = DBEszkozUtvonalProvider.Instance.GetOsszesUtvonal().Values;
            mddcbUtvonal.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        //TOOLBAR
        //REFRESH
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                 // Both sources are reloaded first so that the all-items fallback below walks the
                 // current lists.
                 MaxDropDownComboBoxSzemely_DropDownEvent(null);
                 MaxDropDownComboBoxUtvonal_DropDownEvent(null);
                 List<DBVendeg> lv = new List<DBVendeg>();
                 List<DBEszkozUtvonal> lu = new List<DBEszkozUtvonal>();
                 // At least one side must have a selection; with neither, the fallbacks below
                 // would take every listed item on both sides, so the user is warned and no query
                 // starts.
                 if ((mddcbSzemely.SelectedItems == null || mddcbSzemely.SelectedItems.Count == 0) &&
                     (mddcbUtvonal.SelectedItems == null || mddcbUtvonal.SelectedItems.Count == 0))
                 {
                     Program.ShowWarningMessageBox("Kérem válasszon személyt vagy útvonalat!", "Figyelmeztetés");
                     return;
                 }

                 //Csak a saját eszközök, nem kellenek a kötések
                 List<DBDevice> l;
                 // A side with nothing selected falls back to all of its listed items, e.g. two
                 // persons picked and no route picked gives those two persons combined with every
                 // listed route.
                 if(mddcbSzemely.SelectedItems != null && mddcbSzemely.SelectedItems.Count >0)
                 {
                     foreach (DBVendeg item in mddcbSzemely.SelectedItems)
                     {
                         lv.Add(item);
                     }
                 }else
                 {
                     foreach (DBVendeg item in mddcbSzemely.Items)
                     {
                         lv.Add(item);
                     }
                 }

                 if (mddcbUtvonal.SelectedItems != null && mddcbUtvonal.SelectedItems.Count > 0)
                 {
                     foreach (DBEszkozUtvonal item in mddcbUtvonal.SelectedItems)
                     {
                         lu.Add(item);
                     }
                 }
                 else
                 {
                     foreach (DBEszkozUtvonal item in mddcbUtvonal.Items)
                     {
                         lu.Add(item);
                     }
                 }

                 // The device list does not depend on the drop-down selections; _lekerdezes makes
                 // one repository call for each device returned here.
                 l = DataSources.Instance.GetIUtvonalCsomopontSajatEszkozok().ToList();
                 // Updates the filter before FDT hands it to the background query, which keeps
                 // using that FilterDateTime object while it runs.
                 dts.RefreshDateTimeFilter();
                 LekerdezesAsync(l,lv,lu, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        //EXPORT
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
        
        //END TOOLBAR

        //UPDATE
        private void _updateEntities(List<DBKimutatasBejartUtvonal> entities)
        {
            // Assigns a new collection instead of editing the old one, so the grid rebinds through
            // the dependency property in a single step; it is called on the UI thread from
            // LekerdezesCallbackMethod.
            OCEntities = new ObservableCollection<DBKimutatasBejartUtvonal>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // The foreach casts every tab item to MyImageTabItem, so any other item type throws
            // InvalidCastException; every tab refreshes its image, not only the newly selected
            // one.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as TalsaTix.WPF.Controls.MyImageTabItem).ChangeImage();
        }
        //END UPDATE

        private void _showUtvonalCsomopont(DBKimutatasBejartUtvonal bu)
        {
            // Shown non-modally, owned by and centred on the main window, so the report stays
            // usable and several of these windows can be open at once.
            var w = new WindowEszkozUtvonalErintettCsomopont(bu)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
            };
            w.Show();
        }
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                 // A double-click with no row selected, or with a selection of another type, does
                 // nothing.
                 DBKimutatasBejartUtvonal bu = dataGrid.SelectedItem as DBKimutatasBejartUtvonal;
                 if (bu != null) _showUtvonalCsomopont(bu);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", "Hiba az útvonal ellenörzőpontajinak megnyitásakor!");
            }
        }


        #region "Aszinkron lekérdezés"
        /// <summary>
        /// Matches _lekerdezes so it can be started with BeginInvoke and completed with EndInvoke.
        /// </summary>
        delegate List<DBKimutatasBejartUtvonal> AsyncLekerdezesDelegate(List<DBDevice> l, List<DBVendeg> lv, List<DBEszkozUtvonal> lu, FilterDateTime filter);

        ///<summary>
        /// Aszinkron lekérdezés
        ///</summary>
        private void LekerdezesAsync(List<DBDevice> l, List<DBVendeg> lv, List<DBEszkozUtvonal> lu, FilterDateTime filter)
        {
            // The delegate instance itself travels as the async state so the callback can call
            // EndInvoke on that same instance.
            AsyncLekerdezesDelegate asyncT = _lekerdezes;
            // Runs _lekerdezes on a thread-pool thread; LekerdezesCallbackMethod is called on that
            // thread when it ends, also when it threw.
            asyncT.BeginInvoke(l,lv,lu, filter, LekerdezesCallbackMethod, asyncT);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        ///<summary>
        /// Lekérdezés kész
        ///</summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // All UI work happens inside this callback on the captured context; Send blocks the
            // worker thread until it has finished.
            SendOrPostCallback o = delegate
            {
                try
                {
                    IAsyncResult result = ar;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception raised inside _lekerdezes, so query
                    // failures end up in the catch below.
                    List<DBKimutatasBejartUtvonal> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // In finally so the progress bar is closed after a failed query as well as a
                    // successful one.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(o, ar);
        }
        #endregion

        #region "Lekérdezések"
        /// <summary>
        /// Runs on the worker thread and reads no controls; it only works with the lists and filter
        /// passed in.
        /// </summary>
        private List<DBKimutatasBejartUtvonal> _lekerdezes(List<DBDevice> l, List<DBVendeg> lv, List<DBEszkozUtvonal> lu, FilterDateTime filter)
        {
            List<DBKimutatasBejartUtvonal> entities = new List<DBKimutatasBejartUtvonal>();
            int total = 0;

            // The repository takes Id values, so both entity lists are reduced to their ids once,
            // before the device loop.
            List<int> lvi = new List<int>();
            foreach (DBVendeg item in lv)
            {
                lvi.Add(item.Id);
            }
            List<int> lui = new List<int>();
            foreach (DBEszkozUtvonal item in lu)
            {
                lui.Add(item.Id);
            }

            EszkozKimutatasRepository sr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (DBDevice i in l)
            {
                // One repository call per device, each with the same filter, person ids and route
                // ids; the results are concatenated.
                entities.AddRange(sr.EszkozKimutatasBejartUtvonalSzemelyhez(i.Id, i.EszkozTipus.Id, filter, lvi, lui));
                total++;
                // Percentage of devices done, e.g. with 3 devices 33, 66 and 100; an empty device
                // list skips the loop, so no division by zero happens.
                Program.SetProgressBarValue((int)(total / (double)l.Count * 100));
            }

            // Orders rows from all devices by DatumIdoKezdo ascending; List.Sort is not stable, so
            // rows with equal start times may come in any order.
            entities.Sort(delegate(DBKimutatasBejartUtvonal a, DBKimutatasBejartUtvonal b)
            {
                return a.DatumIdoKezdo.CompareTo(b.DatumIdoKezdo);
            });

            return entities;
        }
        #endregion

    }
}
