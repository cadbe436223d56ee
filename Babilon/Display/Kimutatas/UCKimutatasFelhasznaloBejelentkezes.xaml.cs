/*
 * Shows one user's login sessions for a date range, built by pairing raw login and logout events.
 * The refresh click requires exactly one selected user and warns, then stops, if there is none.
 * Otherwise it refreshes the date filter and runs
 * EsemenyRepository.FelhasznaloBejelentkezesLekerdezes in the background with a progress bar, like
 * the event list view. When the query returns on the UI thread, _updateEntities turns the event
 * list into DBFelhasznaloBejelentkezes records. Those records feed both ucSav and OCEntities.
 * Changing tabs makes every tab item refresh its icon.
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
    /// Interaction logic for UCKimutatasFelhasznaloBejelentkezes.xaml
    /// </summary>
    public partial class UCKimutatasFelhasznaloBejelentkezes : UserControl
    {
        /// <summary>
        /// A dependency property, so a new collection assigned in _updateEntities reaches bindings.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBFelhasznaloBejelentkezes>), typeof(UCKimutatasFelhasznaloBejelentkezes), new PropertyMetadata(new ObservableCollection<DBFelhasznaloBejelentkezes>()));

        /// <summary>
        /// Returns raw DBEsemeny events, not sessions; the pairing into sessions happens in
        /// _updateEntities.
        /// </summary>
        public delegate List<DBEsemeny> AsyncLekerdezesDelegate(FilterDateTime fdt, List<int> listFelhasznalo);

        private SynchronizationContext _context;

        protected string _ucName = "";

        public UCKimutatasFelhasznaloBejelentkezes()
        {
            this.InitializeComponent();
            _ucName = "Felhasználó bejelentkezés";
            // Captured on the creating thread for use by the worker-thread callback.
            this._context = SynchronizationContext.Current;
        }

        public ObservableCollection<DBFelhasznaloBejelentkezes> OCEntities
        {
            get { return (ObservableCollection<DBFelhasznaloBejelentkezes>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// Valid only after dts.RefreshDateTimeFilter, which refresh_OnClick calls just before
        /// reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return this.dts.FilterDateTime; }
        }

        public void Init()
        {
            this.OCEntities.Clear();
        }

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
                    // Only SelectedItem is read, so the query always gets a list of exactly one
                    // user ID.
                    if (this.mddcbFelhasznalo.SelectedItem == null) { Program.ShowWarningMessageBox("Nincs felhasználó kiválasztva!", "Figyelmeztetés", null); return; }
                    listFelhasznalo.Add(((DBFelhasznalo)this.mddcbFelhasznalo.SelectedItem).Id);
                    this.dts.RefreshDateTimeFilter();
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

            /// <summary>
            /// Walks the events in the order the query returns them and keeps, per user ID, at most
            /// one open session in dict. DateTime.MinValue in a login or logout time is treated as
            /// not set. Example for one user: login 8:00 opens {in 8:00}. Logout 12:00 fills
            /// {8:00–12:00}, which stays in dict. Login 13:00 sees a set login time, so it closes
            /// and lists {8:00–12:00} and opens {in 13:00}. At the end that open session is listed
            /// too, giving two records.
            /// </summary>
            private void _updateEntities(List<DBEsemeny> entities)
            {
                List<DBFelhasznaloBejelentkezes> list = new List<DBFelhasznaloBejelentkezes>();
                Dictionary<int, DBFelhasznaloBejelentkezes> dict = new Dictionary<int, DBFelhasznaloBejelentkezes>();
                // ucSav is cleared before the loop and refilled with the finished list at the end.
                this.ucSav.Clear();
                foreach (DBEsemeny entitiy in entities)
                {
                    // This is the first event for the user since dict last had no entry for them.
                    if (!dict.ContainsKey(entitiy.Felhasznalo.Id))
                    {
                        DBFelhasznaloBejelentkezes new_DBFelhasznaloBejelentkezes = new DBFelhasznaloBejelentkezes();
                        new_DBFelhasznaloBejelentkezes.Felhasznalo = entitiy.Felhasznalo;
                        if (entitiy.EsemenyTipus == (int)EsemenyTipus.Bejelentkezes)
                        {
                            new_DBFelhasznaloBejelentkezes.DTBejelentkezes = entitiy.DatumIdo;
                            dict.Add(new_DBFelhasznaloBejelentkezes.Felhasznalo.Id, new_DBFelhasznaloBejelentkezes);
                        }
                        else
                        {
                            // A logout with no open session becomes a record with only a logout
                            // time; it is listed directly and never goes into dict.
                            new_DBFelhasznaloBejelentkezes.DTKijelentkezes = entitiy.DatumIdo;
                            list.Add(new_DBFelhasznaloBejelentkezes);
                        }
                        continue;
                    }
                    else
                    {
                        DBFelhasznaloBejelentkezes old_DBFelhasznaloBejelentkezes = dict[entitiy.Felhasznalo.Id];
                        if (entitiy.EsemenyTipus == (int)EsemenyTipus.Bejelentkezes)
                        {
                            // A set login time means a second login arrived; the current session
                            // is closed and a new one opened in its place.
                            if (old_DBFelhasznaloBejelentkezes.DTBejelentkezes != DateTime.MinValue)
                            {
                                old_DBFelhasznaloBejelentkezes.RefreshBenttartozkodasiIdo();
                                list.Add(old_DBFelhasznaloBejelentkezes);
                                old_DBFelhasznaloBejelentkezes = new DBFelhasznaloBejelentkezes();
                                old_DBFelhasznaloBejelentkezes.Felhasznalo = entitiy.Felhasznalo;
                                old_DBFelhasznaloBejelentkezes.DTBejelentkezes = entitiy.DatumIdo;
                                dict[old_DBFelhasznaloBejelentkezes.Felhasznalo.Id] = old_DBFelhasznaloBejelentkezes;
                            }
                            else
                            {
                                old_DBFelhasznaloBejelentkezes.DTBejelentkezes = entitiy.DatumIdo;
                            }
                        }
                        else
                        {
                            // A set logout time means this is a second logout after the session
                            // was completed. The completed session is listed, and so is a new
                            // record holding only this logout; the user's dict entry is removed.
                            // For example, 8:00 in, 12:00 out, 12:05 out gives {8:00–12:00} and
                            // {out 12:05}.
                            if (old_DBFelhasznaloBejelentkezes.DTKijelentkezes != DateTime.MinValue)
                            {
                                old_DBFelhasznaloBejelentkezes.RefreshBenttartozkodasiIdo();
                                list.Add(old_DBFelhasznaloBejelentkezes);
                                old_DBFelhasznaloBejelentkezes = new DBFelhasznaloBejelentkezes();
                                old_DBFelhasznaloBejelentkezes.Felhasznalo = entitiy.Felhasznalo;
                                old_DBFelhasznaloBejelentkezes.DTKijelentkezes = entitiy.DatumIdo;
                                if (dict.ContainsKey(old_DBFelhasznaloBejelentkezes.Felhasznalo.Id)) dict.Remove(old_DBFelhasznaloBejelentkezes.Felhasznalo.Id);
                                list.Add(old_DBFelhasznaloBejelentkezes);
                            }
                            else
                            {
                                // The session is now complete but stays in dict; it is listed only
                                // when the user's next event or the final loop handles it.
                                old_DBFelhasznaloBejelentkezes.DTKijelentkezes = entitiy.DatumIdo;
                            }

                        }
                        continue;
                    }
                }

                // Sessions still in dict, whether complete or open, are added after all the ones
                // closed during the loop.
                foreach (DBFelhasznaloBejelentkezes felhasznaloBejelentkezes in dict.Values) 
                {
                  // Called on every record before it is listed, like the closed sessions above.
                  felhasznaloBejelentkezes.RefreshBenttartozkodasiIdo();
                  list.Add(felhasznaloBejelentkezes);
                }

                this.ucSav.Init(list);
                // Both ucSav and OCEntities get the same list object.
                this.OCEntities = new ObservableCollection<DBFelhasznaloBejelentkezes>(list);
            }
            #endregion

            #region GUI Hívások
            private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                TabControl tc = sender as TabControl;
                if (tc == null) return;
                // Every item in the TabControl is cast to MyImageTabItem, not just the newly
                // selected one.
                foreach (MyImageTabItem ti in tc.Items)
                {
                this._changeTabItemIcon(ti);
                }
            }
            private void _changeTabItemIcon(TabItem ti)
            {
                (ti as MyImageTabItem).ChangeImage();
            }
            #endregion

            #region Lekérdezés
            private void LekerdezesAsync(FilterDateTime fdt,List<int> listFelhasznalo)
            {
                EsemenyRepository q = new EsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
                // The same EsemenyRepository type as the event list view, but a different query
                // method.
                AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(q.FelhasznaloBejelentkezesLekerdezes);
                // del is passed as the async state so LekerdezesCallbackMethod can call EndInvoke
                // on it.
                IAsyncResult ar = del.BeginInvoke(fdt, listFelhasznalo, LekerdezesCallbackMethod, del);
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
                        // EndInvoke rethrows any exception from the query into the catch below.
                        List<DBEsemeny> list = d.EndInvoke(iar);
                        _updateEntities(list);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
                    }
                    finally
                    {
                        // Runs whether the query or _updateEntities succeeded or failed, so the
                        // progress bar always closes.
                        Program.CloseProgressBar();
                    }
                };
                // Send, not Post, so this thread waits until the UI thread has handled the result
                // or logged the exception from EndInvoke.
                _context.Send(del, ar);
            }

            #endregion
 
    }
}
