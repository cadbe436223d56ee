/*
 * Shows the SMS messages sent to the one device passed to the constructor, within a date filter.
 * Refresh binds the repository's query to a delegate and starts it on a thread-pool thread. The
 * completion callback sends itself to the captured _context. There EndInvoke fetches the list,
 * which then replaces OCEntities. The default constructor leaves _device null, and refresh then
 * fails and logs instead of querying.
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
    public partial class UCKimutatasKuldottSMSEszkoznek : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor; used to run the completion callback on that thread.
        /// </summary>
        private SynchronizationContext _context;
        protected DBDevice _device;
        protected string _ucName = "";

        public UCKimutatasKuldottSMSEszkoznek()
        {
            InitializeComponent();

            _ucName = "Küldött SMS eszköznek";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasKuldottSMSEszkoznek(DeviceInformation di)
            : this()
        {
            // Only stored; every query uses this device's Id.
            _device = di.DBDevice;
        }

        // OCEntities Property
        public ObservableCollection<DBKuldottSMSEszkoz> OCEntities
        {
            get { return (ObservableCollection<DBKuldottSMSEszkoz>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The metadata default collection is one instance used by every control of this type until
        /// OCEntities is assigned.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKuldottSMSEszkoz>), typeof(UCKimutatasKuldottSMSEszkoznek), new PropertyMetadata(new ObservableCollection<DBKuldottSMSEszkoz>()));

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
                // With a null _device this throws NullReferenceException, which the catch logs and
                // shows; no query starts.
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

        private void _updateEntities(List<DBKuldottSMSEszkoz> entities)
        {
            // Assigns a new collection, so bindings are notified through the dependency property.
            OCEntities = new ObservableCollection<DBKuldottSMSEszkoz>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // The foreach casts each tab item to MyImageTabItem, so any other item type throws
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
            // A fresh repository is made for each query.
            var repository = new TalsaTix.DatabaseManager.EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            // The repository method is bound directly, so the delegate's signature must match it;
            // no progress is reported, so the bar stays at 0.
            AsyncLekerdezesDelegate adw = new AsyncLekerdezesDelegate(repository.EszkozKimutatasKuldottSMSEszkoznek);
            AsyncCallback cb = new AsyncCallback(this.LekerdezesCallbackMethod);
            // The delegate is passed as the state object so the callback can retrieve it for
            // EndInvoke.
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

                    // Rethrows any exception from the repository call, so the catch handles query
                    // failures as well.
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
                    // Closes the bar on success and on failure.
                    Program.CloseProgressBar();
                }
            };

            // Blocks the worker until cb has run on the captured context.
            _context.Send(cb, ar);
        }

        private delegate List<DBKuldottSMSEszkoz> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter);
    }
}
