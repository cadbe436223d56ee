/*
 * Shows the SMS messages sent and received by the one device passed to the constructor, within a
 * date filter. Refresh hands the repository's query straight to a delegate that runs on a thread
 * pool thread. The completion callback moves result handling to the captured _context. There the
 * direction of each entity is set and the list replaces OCEntities. The default constructor leaves
 * _device null, and refresh then cannot run a query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasKuldottFogadottSMS : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor; LekerdezesCallbackMethod sends result handling back to that
        /// thread through it.
        /// </summary>
        private SynchronizationContext _context;
        protected DBDevice _device;
        protected string _ucName = "";

        public UCKimutatasKuldottFogadottSMS()
        {
            InitializeComponent();

            _ucName = "Eszköz küldött fogadott SMS";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasKuldottFogadottSMS(DeviceInformation di)
            : this()
        {
            // Only stored here; unlike the card-arrival view there is no device selector, and
            // every query uses this device's Id.
            _device = di.DBDevice;
        }

        // OCEntities Property
        public ObservableCollection<DBKuldottFogadottSMS> OCEntities
        {
            get { return (ObservableCollection<DBKuldottFogadottSMS>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The metadata default is one collection instance used by every control of this type until
        /// OCEntities is assigned.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKuldottFogadottSMS>), typeof(UCKimutatasKuldottFogadottSMS), new PropertyMetadata(new ObservableCollection<DBKuldottFogadottSMS>()));

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            OCEntities.Clear();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a null _device this throws NullReferenceException, which the catch below
                // logs and shows; no query starts.
                LekerdezesAsync(this._device.Id, FDT);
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
                Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(List<DBKuldottFogadottSMS> entities)
        {
            // Calls SetIrany with each entity's own SMSIrany value before the collection is built,
            // so the grid sees entities already processed.
            foreach (DBKuldottFogadottSMS entitie in entities)
            {
                entitie.SetIrany(entitie.SMSIrany);
            }

            // Assigns a new collection instead of refilling the old one, so bindings are notified
            // through the dependency property.
            OCEntities = new ObservableCollection<DBKuldottFogadottSMS>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // The foreach casts every tab item to MyImageTabItem, so any other item type throws
            // InvalidCastException.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            ((ti as TalsaTix.WPF.Controls.MyImageTabItem)).ChangeImage();
        }

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter)
        {
            // A new repository is created for each query from the current repository info.
            var repository = new TalsaTix.DatabaseManager.EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            // Binds the repository method directly, so AsyncLekerdezesDelegate's signature must
            // match it exactly; no per-item progress is reported, so the bar stays at 0.
            AsyncLekerdezesDelegate adw = new AsyncLekerdezesDelegate(repository.EszkozKimutatasKuldottFogadottSMS);
            AsyncCallback cb = new AsyncCallback(this.LekerdezesCallbackMethod);
            // The delegate travels as the state object so the callback can call EndInvoke on it.
            IAsyncResult ar = adw.BeginInvoke(eszkozId, filter, cb, adw);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    var adw = (AsyncLekerdezesDelegate)result.AsyncState;

                    // Rethrows any exception raised by the repository call on the worker thread,
                    // so the catch handles query failures too.
                    var entities = adw.EndInvoke(result);

                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        string.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    // Closes the progress bar whether or not the query succeeded.
                    Program.CloseProgressBar();
                }
            };

            // Blocks the worker until the captured context has run cb; the UI thread only gets to
            // it after refresh_OnClick returns, so this closes after ShowProgressBar.
            _context.Send(cb, ar);
        }

        private delegate List<DBKuldottFogadottSMS> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter);
    }
}
