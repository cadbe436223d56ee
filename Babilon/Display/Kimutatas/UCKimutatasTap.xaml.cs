/*
 * Shows, for one chosen device, the time spans when its rows are flagged IsTap, both as bands in
 * ucSav and as raw rows in the grid. Refresh reads the selected device and the date filter from
 * dts, then runs the repository query on a background thread through delegate BeginInvoke. The
 * callback marshals back to the SynchronizationContext captured at construction, turns runs of
 * consecutive IsTap rows into SavItem bands and replaces OCEntities. The date shortcut methods set
 * dts first and then run the same refresh path, so a device must be selected. The device list is
 * loaded lazily, only once per control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Collections.ObjectModel;
using System.Threading;
using System.ComponentModel;
using Colors = System.Windows.Media.Colors;
using ColorConverter = System.Windows.Media.ColorConverter;
using Button = System.Windows.Controls.Button;
using Babilon.Display.Controls;
using Babilon.Display.Utils;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasTap : UserControl, IDisposable
    {
        #region Dependency Properties
        /// <summary>
        /// Registered so XAML can bind to OCEntities; the rows are published by assigning a new
        /// collection here rather than by changing the existing one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(ObservableCollection<DBKimutatasTap>), typeof(UCKimutatasTap),
            new PropertyMetadata(new ObservableCollection<DBKimutatasTap>())
        );
        #endregion Dependency Properties

        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for the
        /// query callback to post results back there.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";
        protected DBDevice _device = null;

        #region public Properties
        public ObservableCollection<DBKimutatasTap> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasTap>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Holds the current filter only after dts.RefreshDateTimeFilter has run, which
        /// refresh_OnClick calls before reading this.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion public Properties

        #region Constructor
        public UCKimutatasTap()
        {
            InitializeComponent();
            _ucName = "Eszköz táp";
            _context = SynchronizationContext.Current;
            ucSav.InitSize(980);
        }

        /// <summary>
        /// Remembers the given device and preselects it; SelectEszkoz loads the device list itself
        /// first.
        /// </summary>
        public UCKimutatasTap(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }
        #endregion Constructor

        #region public Methods
        /// <summary>
        /// Resets the view to an empty result and today's date without running a query.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucSav.Clear();
            mddcbEszkoz.SelectedItem = null;            
            dts.SelectToday();
        }

        /// <summary>
        /// Like the other date shortcuts, this goes through refresh_OnClick, so with no device
        /// selected it shows a warning instead of querying.
        /// </summary>
        public void TapMa()
        {
            dts.SelectToday();
            refresh_OnClick(null, null);
        }

        public void TapTegnap()
        {
            dts.SelectYesterday();
            refresh_OnClick(null, null);
        }

        public void TapAHeten()
        {
            dts.SelectThisWeek();
            refresh_OnClick(null, null);
        }

        public void TapMultHeten()
        {
            dts.SelectLastWeek();
            refresh_OnClick(null, null);
        }

        /// <summary>
        /// Does nothing when no device is remembered; it matches by Id because the list items come
        /// from DataSources, not from the caller.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// Only empties the rows and bands; it unhooks no events.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }
        #endregion public Methods

        #region Events
        private void UCKimutatasTap_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself, so the preselection runs only on the first Loaded
                // and not each time the control re-enters the visual tree.
                Loaded -= new RoutedEventHandler(UCKimutatasTap_Loaded);
                if (_device != null)
                {
                    SelectEszkoz();
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasTap_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Once ItemsSource is set, this control never reloads it.
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetITapSajatEszkozok();
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The remembered device is overwritten by the current selection, so a device given
                // to the constructor is replaced by whatever the user picked.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                dts.RefreshDateTimeFilter();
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
        /// Scans rows in the order the repository returned them; a tap row opens a band or extends
        /// its end, and a non-tap row closes it. Rows T 10:00, T 10:05, F 10:10, T 10:15 give bands
        /// 10:00–10:05 and 10:15–10:15.
        /// </summary>
        private void _updateEntities(List<DBKimutatasTap> entities)
        {
            ucSav.Clear();
            List<SavItem> l = new List<SavItem>();
            SavItem c = null;
            foreach (DBKimutatasTap dk in entities)
            {
                if (dk.IsTap)
                {
                    if (c == null)
                    {
                        c = new SavItem();
                        c.DatumIdoKezdo = dk.DatumIdo;
                    }
                    c.DatumIdoVeg = dk.DatumIdo;
                    continue;
                }
                else
                {
                    if (c != null)
                    {
                        l.Add(c);
                        c = null;
                    }
                }
            }
            // Closes a band still open when the list ends with tap rows; an empty list yields no
            // bands.
            if (c != null) l.Add(c);
            ucSav.Init(l, "Táp", "volt tápon");
            OCEntities = new ObservableCollection<DBKimutatasTap>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // Every tab's icon is refreshed, not just the newly selected one.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as TalsaTix.WPF.Controls.MyImageTabItem).ChangeImage();
        }
        #endregion Events

        #region Lekerdezes

        /// <summary>
        /// Its signature matches the repository method, so that method can be run asynchronously
        /// through BeginInvoke.
        /// </summary>
        private delegate List<DBKimutatasTap> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus, FilterDateTime filter);

        private void LekerdezesAsync(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = r.EszkozKimutatasTap;
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on it.
            del.BeginInvoke(eszkozId, eszkozTipus, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on a worker thread; Send blocks until the UI thread has run cb. EndInvoke rethrows
        /// any query exception, which is logged there, and the progress bar opened by
        /// LekerdezesAsync is always closed in finally.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (System.IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncDel = (AsyncLekerdezesDelegate)iar.AsyncState;
                    List<DBKimutatasTap> entities = asyncDel.EndInvoke(iar);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(cb, ar);
        }
        #endregion Lekerdezes
    }
}
