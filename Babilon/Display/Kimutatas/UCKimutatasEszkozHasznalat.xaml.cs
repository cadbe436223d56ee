/*
 * A WPF control that builds, for one selected device and date range, a grid with one row per card
 * that has a right on the device and one column per day. A cell holds "1" if the card had an
 * entry-type event that day, and a last row holds the daily totals. refresh_OnClick checks the
 * input and starts LekerdezesAsync, which runs _lekerdezes on a thread-pool thread. _lekerdezes
 * rebuilds the day columns on the UI thread through _context. LekerdezesCallbackMethod then hands
 * the rows to OCEntities on the UI thread. _listDataGridTextColumn carries the generated columns
 * from one query to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using Babilon.Display.Utils;
using TalsaTix.WPF.Controls;
using System.Linq;
using System.Windows.Data;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// UCKimutatasEszkozHasznalat.xaml interakciós logikája
    /// </summary>
    public partial class UCKimutatasEszkozHasznalat : UserControl, IDisposable
    {
        /// <summary>
        /// Captured from SynchronizationContext.Current in the constructor, so the control must be
        /// created on the UI thread for the Send calls in the query code to reach it.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Only used to name the view in progress and error messages.
        /// </summary>
        protected string _ucName = "";
        /// <summary>
        /// The metadata default is one collection shared by every instance of this control until
        /// OCEntities is assigned, so Init and Dispose clear that shared default until a query has
        /// run.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasEszkozHasznalat>), typeof(UCKimutatasEszkozHasznalat), new PropertyMetadata(new ObservableCollection<DBKimutatasEszkozHasznalat>()));

        /// <summary>
        /// When set before Loaded, the loaded handler fills the device list and preselects this
        /// device.
        /// </summary>
        protected DBDevice _device;

        /// <summary>
        /// Only the per-day columns added by the last query, so they can be removed without
        /// touching the columns declared in XAML.
        /// </summary>
        private List<DataGridTextColumn> _listDataGridTextColumn = new List<DataGridTextColumn>();

        public UCKimutatasEszkozHasznalat()
        {
            this.InitializeComponent();
            this._ucName = "Eszköz használat";
            _context = SynchronizationContext.Current;
        }

        public ObservableCollection<DBKimutatasEszkozHasznalat> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasEszkozHasznalat>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reflects the selector's values only after dts.RefreshDateTimeFilter has run, as
        /// refresh_OnClick does.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return this.dts.FilterDateTime;
            }
        }

        /// <summary>
        /// Resets the view: drops the rows, clears the device choice and sets the date selector to
        /// today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Matches on Id rather than reference, so a device object from elsewhere selects the equal
        /// item in the list. ItemsSource must already be filled, and if no Id matches the selection
        /// is left unchanged.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice item in mddcbEszkoz.ItemsSource)
            {
                if (item.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(item);
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        /// <summary>
        /// Unsubscribes itself first, so the preselection runs only on the first load even if the
        /// control is loaded again.
        /// </summary>
        private void UCKimutatasEszkozHasznalat_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= new RoutedEventHandler(UCKimutatasEszkozHasznalat_Loaded);
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasEszkozHasznalat_Loaded", string.Format("Hiba az {0} betöltésekor!", this._ucName));
            }
        }

        /// <summary>
        /// Refetches and re-sorts the device list each time it is called: on dropdown, on first
        /// load and on every refresh.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIKartyaErkezettSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                DBDevice eszkoz = mddcbEszkoz.SelectedItem as DBDevice;
                if (eszkoz == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                // The filter is refreshed from the selector first, so the check below reads the
                // dates the user picked.
                dts.RefreshDateTimeFilter();
                // Start plus 62 days is still accepted, giving at most 63 day columns, and start
                // plus 63 days is rejected. An end before the start passes this check and yields
                // no day columns.
                if (FDT.MettolDatum.Date.AddDays(62) < FDT.MeddigDatum.Date)
                {
                    Program.ShowWarningMessageBox("Legfeljebb 62 napos intervallum adható meg!", "Figyelmeztetés");
                    return;
                }
                // Returns at once; the rows arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(eszkoz, FDT);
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
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(List<DBKimutatasEszkozHasznalat> entities)
        {
            // Assigns a new collection instead of refilling the old one, so the grid picks up the
            // rows through the dependency property change.
            OCEntities = new ObservableCollection<DBKimutatasEszkozHasznalat>(entities);
        }

        /// <summary>
        /// Every tab item is cast to MyImageTabItem, so the tab control may hold only that item
        /// type.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tab = sender as TabControl;
            if (tab == null) return;
            foreach (MyImageTabItem ti in tab.Items)
                _changeTabItemIcon(ti);
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #region Lekerdezes

        /// <summary>
        /// Matches _lekerdezes so that BeginInvoke and EndInvoke can run it asynchronously with
        /// typed arguments and result.
        /// </summary>
        private delegate List<DBKimutatasEszkozHasznalat> AsyncLekerdezesDelegate(DBDevice l, FilterDateTime filter);

        private void LekerdezesAsync(DBDevice l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate dlgt = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the async state so the callback can get it back and call
            // EndInvoke on it.
            dlgt.BeginInvoke(l, filter, new AsyncCallback(LekerdezesCallbackMethod), dlgt);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread. Send blocks it until the UI-thread delegate finishes.
        /// EndInvoke rethrows any exception from _lekerdezes, and the finally closes the progress
        /// bar on success and on failure alike.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback PostOp = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBKimutatasEszkozHasznalat> retEntity = del.EndInvoke(result);
                    _updateEntities(retEntity);
                }
                catch (Exception exc)
                {
                    Program.LogExceptionAndMessageBox(exc, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(PostOp, ar);
        }

        /// <summary>
        /// Runs off the UI thread. It keys one row per card id from the device's right records,
        /// where a later record with the same card id replaces the earlier one. It then marks, for
        /// each day, which of those cards had a counted event. It also switches to the UI thread
        /// once to rebuild the day columns before returning the rows.
        /// </summary>
        private List<DBKimutatasEszkozHasznalat> _lekerdezes(DBDevice eszkoz, FilterDateTime fdt)
        {
            try
            {
                // kartyák, akik bejuthatnak ezzen eszközön
                Dictionary<long, DBKimutatasEszkozHasznalat> dictKartyaEszkozHasznalat = new Dictionary<long, DBKimutatasEszkozHasznalat>();
                RepositoryInfo repositoryInfo = DataSources.Instance.CreateRepositoryInfo();
                JogEszkozKartyaRepository jogEszkozKartyaRepository = new JogEszkozKartyaRepository(repositoryInfo);
                List<DBJogEszkozKartya> listJogEszkozKartya = jogEszkozKartyaRepository.GetByEszkozId(eszkoz.Id);
                foreach (DBJogEszkozKartya item in listJogEszkozKartya)
                {
                    DBKimutatasEszkozHasznalat jogKartyaEszkoz = new DBKimutatasEszkozHasznalat();

                    jogKartyaEszkoz.KartyaSzam = item.KartyaSzam;
                    jogKartyaEszkoz.VendegNev = item.VendegNev;

                    dictKartyaEszkozHasznalat[item.KartyaId] = jogKartyaEszkoz;
                }

                //kartyák eseményei
                TranzakcioEsemenyRepository tranzakcioEsemenyRepository = new TranzakcioEsemenyRepository(repositoryInfo);
                // Events for this device within the filter's range, read with the same repository
                // info as the rights.
                List<DBTranzakcioEsemeny> listTranzakcioEsemeny = tranzakcioEsemenyRepository.TranzakcioEsemenyLekerdezesEszkozhoz(eszkoz.Id, fdt);

                //tranzakciók a napok alapján
                Dictionary<DateTime, List<long>> dictNapKartyaId = new Dictionary<DateTime, List<long>>();
                // Every day from start to end, inclusive, gets an empty list first, so days
                // without events still get an all-"0" column.
                for (DateTime nap = fdt.MettolDatum.Date; nap <= fdt.MeddigDatum.Date; nap = nap.AddDays(1))
                {
                    dictNapKartyaId[nap] = new List<long>();
                }

                foreach (var item in listTranzakcioEsemeny)
                {
                    // Only these four event types count; other types, and cards without a right
                    // record, are ignored.
                    switch (item.Tipus)
                    {
                        // belépés kiotSiker, belépési kérelmet
                        case TranzakcioTipus.kiotSiker:
                        case TranzakcioTipus.bpKerelem:
                        case TranzakcioTipus.belepSikeres:
                        case TranzakcioTipus.belepSikertelen:
                            if (dictKartyaEszkozHasznalat.ContainsKey(item.Kartya.Id))
                            {
                                // An event dated outside the prepared days adds an extra day key,
                                // which then also gets its own column.
                                if (!dictNapKartyaId.ContainsKey(item.DatumIdo.Date)) dictNapKartyaId[item.DatumIdo.Date] = new List<long>();
                                // A card is listed at most once per day, so several events on one
                                // day still give "1".
                                if (!dictNapKartyaId[item.DatumIdo.Date].Contains(item.Kartya.Id)) dictNapKartyaId[item.DatumIdo.Date].Add(item.Kartya.Id);
                            }
                            break;

                        default:
                            break;
                    }
                }

                //szumma hozzáadása
                DBKimutatasEszkozHasznalat summa = new DBKimutatasEszkozHasznalat();
                // The totals row uses card number 0 and is appended after every card row.
                summa.KartyaSzam = 0;
                summa.VendegNev = "Szumma";

                //napok gen
                foreach (KeyValuePair<DateTime, List<long>> item in dictNapKartyaId)
                {
                    int db = 0;
                    foreach (KeyValuePair<long, DBKimutatasEszkozHasznalat> item2 in dictKartyaEszkozHasznalat)
                    {
                        if (item.Value.Contains(item2.Key))
                        {
                            item2.Value.ListMozgasDarabszam.Add("1");
                            db++;
                        }
                        else item2.Value.ListMozgasDarabszam.Add("0");
                    }
                    summa.ListMozgasDarabszam.Add(db.ToString());
                }


                // Runs on the UI thread while this worker waits in Send. Column i is bound to
                // ListMozgasDarabszam[i] and is built from the same dictNapKartyaId enumeration as
                // the cell values above, so headers and values line up.
                SendOrPostCallback PostOp = delegate(object o)
                {
                    try
                    {
                        foreach (var item in _listDataGridTextColumn)
                        {
                            dataGrid.Columns.Remove(item);
                        }
                        _listDataGridTextColumn.Clear();
                        int i = 0;
                        foreach (DateTime item in dictNapKartyaId.Keys)
                        {
                            DataGridTextColumn column = new DataGridTextColumn() { Header = item.ToString("MM.dd"), Binding = new Binding(string.Format("ListMozgasDarabszam[{0}]", i++)) };
                            dataGrid.Columns.Add(column);
                            _listDataGridTextColumn.Add(column);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Column errors are only logged here; the rows are still returned.
                        Program.LogException(exc, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", this._ucName));
                    }
                };
                _context.Send(PostOp, null);

                // Card rows come in dictionary order, followed by the totals row last.
                List<DBKimutatasEszkozHasznalat> retVal = dictKartyaEszkozHasznalat.Values.ToList();
                retVal.Add(summa);
                return retVal;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion Lekerdezes
    }
}
