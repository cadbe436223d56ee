/*
 * Shows a table of DBNaploFileLyuk rows for the devices picked in mddcbEszkoz. A refresh click
 * collects device ids and runs EszkozKimutatasRepository.EszkozKimutatasNaploFileLyuk on a
 * background delegate. The callback then uses the SynchronizationContext captured at construction
 * to pass the result back, and there it replaces OCEntities. A progress bar opens when the query
 * starts and closes after the result is handled or has failed. SelectEszkoz needs the device list
 * already loaded into mddcbEszkoz, so every path that preselects a device reloads that list first.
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
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion USING_DIRECTIVES

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasNaploFileLyuk.xaml
    /// </summary>
    public partial class UCKimutatasNaploFileLyuk : UserControl, IDisposable
    {
        #region DEPENDENCY PROPERTY
        /// <summary>
        /// The default value is one collection, created once when the property is registered.
        /// _updateEntities puts a new collection in place after each query instead of filling this
        /// one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBNaploFileLyuk>), typeof(UCKimutatasNaploFileLyuk),
                                        new PropertyMetadata(new ObservableCollection<DBNaploFileLyuk>()));

        public ObservableCollection<DBNaploFileLyuk> OCEntities
        {
            get { return (ObservableCollection<DBNaploFileLyuk>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }
        #endregion DEPENDENCY PROPERTY

        #region DELEGATES
        /// <summary>
        /// Matches the signature of EszkozKimutatasNaploFileLyuk, so the repository call can start
        /// with BeginInvoke and finish with EndInvoke in the callback.
        /// </summary>
        private delegate List<DBNaploFileLyuk> AsyncLekerdezesDelegate(List<uint> listEszkozId);
        #endregion DELEGATES

        #region MEMBER FIELDS
        /// <summary>
        /// Captured in the constructor so LekerdezesCallbackMethod can get back to the thread that
        /// built the control. The control must therefore be created on the UI thread.
        /// </summary>
        private SynchronizationContext _context;
        #endregion MEMBER FIELDS

        #region CONSTRUCTORS

        public UCKimutatasNaploFileLyuk()
        {
            InitializeComponent();
            _ucName = "Eszköz értesítés";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Loads the device list, then preselects the given device at once. The list is loaded
        /// first because SelectEszkoz enumerates ItemsSource.
        /// </summary>
        public UCKimutatasNaploFileLyuk(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                this.SelectEszkoz(_device);
            }
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES
        protected DBDevice _device;
        protected string _ucName = "";

        #endregion PROPERTIES

        #region METHODS

        public void Init()
        {
            this.OCEntities.Clear();
            this.mddcbEszkoz.UnselectAll();
        }

        /// <summary>
        /// Matches by Id, not by reference, because ItemsSource holds the objects from
        /// SajatEszkozok rather than the device passed in. Only the first match is selected, and if
        /// no Id matches, the selection stays as it was. A foreach over a null ItemsSource throws.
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
        }

        #endregion

        #region EVENT METHODS

        /// <summary>
        /// Vezérlő betöltődésekor kezdeményezett események
        /// </summary>
        private void UCKimutatasNaploFileLyuk_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes itself so the preselection runs only on the first Loaded. WPF
                // raises Loaded again each time the control re-enters the visual tree.
                this.Loaded -= new RoutedEventHandler(UCKimutatasNaploFileLyuk_Loaded);
                if (_device != null)
                {
                    this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    this.SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasNaploFileLyuk_Loaded",
                                                  string.Format("Hiba az {0} betöltésekor!", _ucName),
                                                  null);
            }
        }

        /// <summary>
        /// Reloads the items from SajatEszkozok.Values and sorts them by Nev. The sender is not
        /// read, so callers pass null.
        /// </summary>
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
                // With nothing selected, every listed device is queried. For example, with three
                // devices listed and none selected, all three Ids are sent; with one selected,
                // only its Id is sent.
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
                this.LekerdezesAsync(listEszkozId);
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
        private void _updateEntities(List<DBNaploFileLyuk> entities)
        {
            // Runs on the UI thread through _context.Send. Assigning a whole new collection raises
            // one property change for the binding instead of one change per row.
            this.OCEntities = new ObservableCollection<DBNaploFileLyuk>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // Every tab item must be a MyImageTabItem. The foreach cast throws for any other item
            // type, and nothing here catches it.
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
        private void LekerdezesAsync(List<uint> listEszkozId)
        {
            EszkozKimutatasRepository eszkozRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(eszkozRepository.EszkozKimutatasNaploFileLyuk);
            // Runs the query on a thread-pool thread. The delegate itself is passed as AsyncState
            // so the callback can call EndInvoke on it.
            d.BeginInvoke(
                listEszkozId,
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
                        // EndInvoke returns the list or rethrows any exception the query raised,
                        // and the catch below logs and shows that exception.
                        List<DBNaploFileLyuk> deviceNaploList = d.EndInvoke(result);

                        this._updateEntities(deviceNaploList);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                    }
                    finally
                    {
                        // Placed in finally so the progress bar opened by LekerdezesAsync closes
                        // whether the query succeeded or failed.
                        Program.CloseProgressBar();
                    }
                });
            // Called on the worker thread. Send blocks that thread until cb has finished on the UI
            // context.
            _context.Send(cb, ar);
        }
        #endregion
    }
}
