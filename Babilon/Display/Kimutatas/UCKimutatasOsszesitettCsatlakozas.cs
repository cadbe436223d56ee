/*
 * Sums the valid connection records per device into DBEsemenyOsszesites rows and shows them in two
 * places: a grid bound to OCEntities and a two-series bar chart. A refresh click collects device
 * ids from mddcbEszkoz and the date filter from dts, then runs
 * EszkozKimutatasRepository.EszkozKimutatasOsszesitettCsatlakozas on a background delegate. The
 * callback uses the SynchronizationContext captured at construction to pass the raw DBCsatlakozas
 * list back, and _updateEntities then rebuilds the chart and replaces OCEntities. The two
 * ChartElement fields are created once in the constructor and refilled on each query. A progress
 * bar stays open from the start of the query until its result is handled.
 */
#region USING_DIRECTIVES

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion USING_DIRECTIVES

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasOsszesitettCsatlakozas.xaml
    /// </summary>
    public partial class UCKimutatasOsszesitettCsatlakozas : UserControl, IDisposable
    {
        #region DEPENDENCY PROPERTY
        /// <summary>
        /// The default is one collection, created at registration. After each query,
        /// _updateEntities puts a new collection built from the summaries in its place.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBEsemenyOsszesites>), typeof(UCKimutatasOsszesitettCsatlakozas),
                                        new PropertyMetadata(new ObservableCollection<DBEsemenyOsszesites>()));

        public ObservableCollection<DBEsemenyOsszesites> OCEntities
        {
            get { return (ObservableCollection<DBEsemenyOsszesites>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }
        #endregion DEPENDENCY PROPERTY

        #region DELEGATES
        /// <summary>
        /// Returns raw connection rows, not summaries. The per-device totals are computed later in
        /// _updateEntities on the UI thread.
        /// </summary>
        private delegate List<DBCsatlakozas> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime filter);
        #endregion DELEGATES

        #region MEMBER FIELDS
        private SynchronizationContext _context;
        /// <summary>
        /// Both series are created and added to ucChart only in the constructor. Each query resets
        /// the chart and adds new points to these same objects.
        /// </summary>
        private ChartElement _ceCsatlakozasokSzama;
        private ChartElement _ceBenttartozkodasiIdo;
        #endregion MEMBER FIELDS

        #region CONSTRUCTORS

        public UCKimutatasOsszesitettCsatlakozas()
        {
            InitializeComponent();
            _ucName = "Összesített csatlakozás";
            _context = SynchronizationContext.Current;

            ucChart.IsShowSliderLabels = false;
            _ceCsatlakozasokSzama = new ChartElement(ChartViewType.Oszlop, "Csatlakozások száma", Brushes.Blue);
            _ceCsatlakozasokSzama.ChartView.MinYValue = 1;
            ucChart.AddChartElement(_ceCsatlakozasokSzama);
            _ceBenttartozkodasiIdo = new ChartElement(ChartViewType.Oszlop, "Benttartózkodási idő [óra]", Brushes.Brown);
            _ceBenttartozkodasiIdo.ChartView.MinYValue = 1;
            ucChart.AddChartElement(_ceBenttartozkodasiIdo);
            // The Loaded handler preselects the device, so the DeviceInformation constructor only
            // stores _device.
            this.Loaded += new RoutedEventHandler(UCKimutatasOsszesitettCsatlakozas_Loaded);
        }

        public UCKimutatasOsszesitettCsatlakozas(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES
        protected DBDevice _device;
        protected string _ucName = "";
        /// <summary>
        /// Returns whatever dts holds when it is read. refresh_OnClick calls RefreshDateTimeFilter
        /// before reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return this.dts.FilterDateTime;
            }
        }
        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Returns the control to a blank state: no rows, an empty chart, no device selected, and
        /// the date filter set to today.
        /// </summary>
        public void Init()
        {
            this.OCEntities.Clear();
            this.ucChart.ResetChart();
            this.mddcbEszkoz.UnselectAll();
            this.dts.SelectToday();
        }

        /// <summary>
        /// Compares by Id because the items come from SajatEszkozok, not from the device passed in.
        /// It stops at the first match and changes nothing if no Id matches.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice dev in this.mddcbEszkoz.ItemsSource)
            {
                if (dev.Id == device.Id)
                {
                    this.mddcbEszkoz.SetSelectedItem(dev);
                    break;
                }
            }
        }

        #endregion METHODS

        #region IDisposable Members

        public virtual void Dispose()
        {
            this.OCEntities.Clear();
            // Besides clearing the rows, this also disposes the chart the constructor set up.
            this.ucChart.Dispose();
        }

        #endregion

        #region EVENT METHODS

        /// <summary>
        /// Vezérlő betöltődésekor kezdeményezett események
        /// </summary>
        private void UCKimutatasOsszesitettCsatlakozas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes itself so the preselection happens only on the first Loaded, even
                // if the control is loaded again later.
                this.Loaded -= new RoutedEventHandler(UCKimutatasOsszesitettCsatlakozas_Loaded);
                if (_device != null)
                {
                    this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    this.SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasOsszesitettCsatlakozas_Loaded",
                                                  string.Format("Hiba az {0} betöltésekor!", _ucName),
                                                  null);
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(Object sender)
        {
            this.mddcbEszkoz.ItemsSource = DataSources.Instance.SajatEszkozok.Values;
            this.mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Lekérdezés indítása
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<uint> listEszkozId = new List<uint>();
                // An empty selection means every listed device is queried. For example, with four
                // devices listed and none selected, four Ids are sent.
                if (this.mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice dev in this.mddcbEszkoz.Items)
                    {
                        listEszkozId.Add(dev.Id);
                    }
                }
                else
                {
                    foreach (DBDevice dev in this.mddcbEszkoz.SelectedItems)
                    {
                        listEszkozId.Add(dev.Id);
                    }
                }
                // Runs before FDT is read, so the filter passed to the query is the one dts holds
                // after this refresh.
                this.dts.RefreshDateTimeFilter();
                this.LekerdezesAsync(listEszkozId, this.FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                                                  string.Format("Hiba a {0} lekérdezésekor", _ucName),
                                                  null);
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
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        /// <summary>
        /// Adatbázisból visszatért adatok megjelenítése
        /// </summary>
        private void _updateEntities(List<DBCsatlakozas> entities)
        {
            // Keyed by device Id, so all connections of one device fold into a single summary row.
            Dictionary<UInt32, DBEsemenyOsszesites> dict = new Dictionary<uint, DBEsemenyOsszesites>();
            this.ucChart.ResetChart();
            foreach (DBCsatlakozas cs in entities)
            {
                // Rows whose device is missing from DataSources.Instance.Eszkozok are skipped. For
                // all other rows, the device name is copied from there before the row is used.
                if (DataSources.Instance.Eszkozok.ContainsKey(cs.Eszkoz.Id))
                    cs.Eszkoz.Nev = DataSources.Instance.Eszkozok[cs.Eszkoz.Id].Nev;
                else
                    continue;

                // Only valid connections are counted. A device whose connections are all invalid
                // gets no row and no bars.
                if (cs.IsValid)
                {
                    if (dict.ContainsKey(cs.Eszkoz.Id))
                    {
                        // Example: device 7 has two valid connections of 1 h 30 min and 30 min.
                        // Its entry ends with EsemenyekSzama 2 and TSBenttartozkodasiIdo 2 h,
                        // which is plotted below as 2.0.
                        dict[cs.Eszkoz.Id].TSBenttartozkodasiIdo += cs.BenttartozkodasiIdo;
                        dict[cs.Eszkoz.Id].EsemenyekSzama++;
                    }
                    else
                    {
                        DBEsemenyOsszesites es = new DBEsemenyOsszesites();
                        es.Nev = cs.Eszkoz.Nev;
                        es.TSBenttartozkodasiIdo = cs.BenttartozkodasiIdo;
                        es.EsemenyekSzama = 1;
                        dict.Add(cs.Eszkoz.Id, es);
                    }
                }
            }
            this.ucChart.BeginUpdate();
            // Each device gets one x position i, counted from 0 in the dictionary's enumeration
            // order and labelled with its name. Both series use the same cdst key, so their bars
            // line up per device.
            int i = 0;
            foreach (DBEsemenyOsszesites es in dict.Values)
            {
                ChartDataStringType cdst = new ChartDataStringType(i++, es.Nev);
                _ceCsatlakozasokSzama.Add(cdst, es.EsemenyekSzama);
                // TotalHours turns the summed time into fractional hours; for example, 1 h 45 min
                // becomes 1.75.
                _ceBenttartozkodasiIdo.Add(cdst, es.TSBenttartozkodasiIdo.TotalHours);
            }
            this.ucChart.EndUpdate();

            // The grid rows are the same summary objects the chart was built from, in the same
            // order.
            this.OCEntities = new ObservableCollection<DBEsemenyOsszesites>(dict.Values);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // Every tab item must be a MyImageTabItem, because the foreach cast throws for any
            // other type.
            foreach (MyImageTabItem ti in tc.Items)
            {
                this._changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion EVENT METHODS

        #region Async Loading
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime filter)
        {
            EszkozKimutatasRepository eszkozRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(eszkozRepository.EszkozKimutatasOsszesitettCsatlakozas);
            // Runs the query on a thread-pool thread. The delegate goes in as AsyncState so the
            // callback can end the call.
            d.BeginInvoke(
                listEszkozId, filter,
                LekerdezesCallbackMethod, d);

            Program.ShowProgressBar(
                string.Format("{0} lekérdezése...", _ucName), 0, true,
                "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        IAsyncResult result = (IAsyncResult)o;
                        AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)result.AsyncState;
                        // Rethrows any exception from the query, and the catch below logs it and
                        // shows a message box.
                        List<DBCsatlakozas> deviceNaploList = d.EndInvoke(result);

                        this._updateEntities(deviceNaploList);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                    }
                    finally
                    {
                        // Closes the progress bar opened in LekerdezesAsync on success and on
                        // failure alike.
                        Program.CloseProgressBar();
                    }
                });
            // Blocks the worker thread until the update has run on the UI context captured in the
            // constructor.
            _context.Send(cb, ar);
        }
        #endregion
    }
}
