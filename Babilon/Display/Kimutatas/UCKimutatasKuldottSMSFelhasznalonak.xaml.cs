/*
 * A WPF control that lists, per user, the SMS messages sent by one device within a date filter,
 * and can export that list to CSV. A refresh click starts the repository query on a worker thread
 * through a delegate's BeginInvoke. The callback runs on a worker thread, so it is sent back
 * through the SynchronizationContext captured in the constructor, where EndInvoke collects the
 * result and OCEntities is replaced. The progress bar opened when the query starts is closed in
 * that callback's finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas {
    public partial class UCKimutatasKuldottSMSFelhasznalonak : UserControl, IDisposable {

        /// <summary>
        /// Until a query sets a new collection, OCEntities returns this metadata default, a single
        /// instance shared by every control of this type.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKuldottSMSFelhasznalo>),
                                                          typeof(UCKimutatasKuldottSMSFelhasznalonak), new PropertyMetadata(new ObservableCollection<DBKuldottSMSFelhasznalo>()));
        private System.Threading.SynchronizationContext _context;
        protected string _ucName = "";
        protected DBDevice _device;

        public UCKimutatasKuldottSMSFelhasznalonak() {
            InitializeComponent();
            _ucName = "Küldött SMS felhasználónak";
            // Captured here so the query callback can run its work on the thread that created the
            // control.
            this._context = System.Threading.SynchronizationContext.Current;
        }

        public UCKimutatasKuldottSMSFelhasznalonak(DeviceInformation di)
            : this() {
            // Queries read _device.Id, so only this constructor sets up a device to query.
            _device = di.DBDevice;
        }

        public ObservableCollection<DBKuldottSMSFelhasznalo> OCEntities {
            get { return (ObservableCollection<DBKuldottSMSFelhasznalo>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT {
            get { return dts.FilterDateTime; }
        }

        public void Init() {
            OCEntities.Clear();
            this.dts.SelectToday();
        }

        public virtual void Dispose() {
            this.OCEntities.Clear();
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e) {
            try {
                // Returns as soon as the query is started; this catch only sees errors raised
                // while starting it, and query errors surface at EndInvoke in the callback.
                LekerdezesAsync(_device.Id, FDT);
            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e) {
            try {
                Utils.Utils.ExportCSV8(dataGrid);
            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        private void _updateEntities(List<DBKuldottSMSFelhasznalo> entities) {
            // Assigns a new collection instead of filling the current one, so the dependency
            // property changes and the shared default is left alone.
            this.OCEntities = new ObservableCollection<DBKuldottSMSFelhasznalo>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var tCtrl = sender as TabControl;
            if (tCtrl == null) return;

            // The loop casts every tab item to MyImageTabItem, so any other item type throws here.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tCtrl.Items) {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti) {
            (ti as TalsaTix.WPF.Controls.MyImageTabItem).ChangeImage();
        }

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter) {
            var eszkozRepo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            var del = new AsyncLekerdezesDelegate(eszkozRepo.EszkozKimutatasKuldottSMSFelhasznalonak);

            // The delegate goes in as the async state so the callback can call EndInvoke on it.
            del.BeginInvoke(eszkozId, filter, LekerdezesCallbackMethod, del);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar) {
            System.Threading.SendOrPostCallback method = delegate(object o) {
                try {
                    var arres = (IAsyncResult)o;
                    var del = (AsyncLekerdezesDelegate)arres.AsyncState;

                    var entities = del.EndInvoke(arres);
                    this._updateEntities(entities);
                } catch (Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                } finally {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the method has run on the captured context.
            this._context.Send(method, ar);
        }

        /// <summary>
        /// Matches the signature of the repository method it wraps.
        /// </summary>
        private delegate List<DBKuldottSMSFelhasznalo> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter);
    }
}
