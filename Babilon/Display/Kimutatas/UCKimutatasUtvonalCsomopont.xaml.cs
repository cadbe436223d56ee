/*
 * Lists route checkpoint rows for the selected device, or for every device in the drop-down when
 * none is selected, within the date filter from dts. Refresh reloads the device list, builds the
 * device list to query and runs _lekerdezes on a background thread through delegate BeginInvoke.
 * _lekerdezes queries the devices one by one, reports progress after each, and merges all rows
 * into one list sorted by DatumIdo. The callback marshals back to the SynchronizationContext
 * captured at construction and replaces OCEntities with the result.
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
    public partial class UCKimutatasUtvonalCsomopont : UserControl, IDisposable
    {
        #region Dependency Properties
        /// <summary>
        /// Registered so XAML can bind to OCEntities; results replace the whole collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
              "OCEntities", typeof(ObservableCollection<DBKimutatasUtvonalCsomopont>), typeof(UCKimutatasUtvonalCsomopont),
              new PropertyMetadata(new ObservableCollection<DBKimutatasUtvonalCsomopont>())
        );
        #endregion Dependency Properties

        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for the
        /// callback to post results back there.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";
        protected DBDevice _device = null;

        #region public Properties
        public ObservableCollection<DBKimutatasUtvonalCsomopont> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasUtvonalCsomopont>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion public Properties

        #region Constructor
        public UCKimutatasUtvonalCsomopont()
        {
            InitializeComponent();
            _ucName = "Útvonal ellenörzőpont";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Preselects only when the device is non-null, loading the list first because SelectEszkoz
        /// needs ItemsSource set.
        /// </summary>
        public UCKimutatasUtvonalCsomopont(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }
        #endregion Constructor

        #region public Methods
        /// <summary>
        /// Clears the rows, drops the selection and sets today's date; no query runs.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }
        /// <summary>
        /// Expects ItemsSource to be loaded and device non-null; both callers load the list first.
        /// Matching is by Id because the list holds instances from DataSources.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// Only empties the rows; it unhooks no events.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        #endregion public Methods

        #region Events
        private void UCKimutatasUtvonalCsomopont_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself, so the preselection runs only on the first Loaded.
                Loaded -= new RoutedEventHandler(UCKimutatasUtvonalCsomopont_Loaded);
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasUtvonalCsomopont_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Unlike a lazy load, the list is fetched and sorted by Nev on every drop-down and
            // every refresh.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIUtvonalCsomopontSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<DBDevice> l = new List<DBDevice>();
                // With no selection every listed device is queried, so three devices mean three
                // repository calls in _lekerdezes.
                if (mddcbEszkoz.SelectedItem == null)
                {
                    foreach (DBDevice ds in mddcbEszkoz.Items)
                    {
                        l.Add(ds);
                    }
                }
                else
                {
                    l.Add(mddcbEszkoz.SelectedItem as DBDevice); 
                }
                // Must run before FDT is read so the filter reflects the current date selection.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(l, FDT);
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
        /// Rows are shown as returned, already sorted by _lekerdezes.
        /// </summary>
        private void _updateEntities(List<DBKimutatasUtvonalCsomopont> entities)
        {
            OCEntities = new ObservableCollection<DBKimutatasUtvonalCsomopont>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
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
        /// Matches _lekerdezes so it can be run asynchronously through BeginInvoke.
        /// </summary>
        private delegate List<DBKimutatasUtvonalCsomopont> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);

        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            // The delegate is passed as the async state so the callback can call EndInvoke on it.
            del.BeginInvoke(l, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on a worker thread; Send blocks until the UI thread has run cb. EndInvoke rethrows
        /// any query exception for logging, and finally always closes the progress bar.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (System.IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncDel = (AsyncLekerdezesDelegate)iar.AsyncState;
                    List<DBKimutatasUtvonalCsomopont> entities = asyncDel.EndInvoke(iar);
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

        /// <summary>
        /// Uses one repository for all devices and queries them in list order. An empty list skips
        /// the loop and returns an empty list without dividing by zero.
        /// </summary>
        private List<DBKimutatasUtvonalCsomopont> _lekerdezes(List<DBDevice> l, FilterDateTime filter)
        {
            List<DBKimutatasUtvonalCsomopont> o = new List<DBKimutatasUtvonalCsomopont>();
            int index = 0;
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (DBDevice dev in l)
            {
                o.AddRange(r.EszkozKimutatasUtvonalCsomopont(dev.Id, dev.EszkozTipus.Id, filter));
                index++;
                // Percent done, truncated by the cast: with three devices the bar goes 33, 66,
                // 100.
                Program.SetProgressBarValue((int)((double)index / (double)l.Count * 100));
            }
            // Merges the per-device results into one ascending timeline by DatumIdo.
            o.Sort((a, b) => a.DatumIdo.CompareTo(b.DatumIdo));
            return o;
        }
        #endregion Lekerdezes
    }
}
