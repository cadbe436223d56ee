/*
 * Shows the transaction events recorded on one or more devices within a date range, as a WPF user
 * control. The device picker is reloaded from DataSources on each dropdown and on every refresh. A
 * refresh queries either the selected devices or, if none is selected, all listed ones, on a
 * thread-pool thread through a delegate's BeginInvoke. The callback returns to the
 * SynchronizationContext captured in the constructor, replaces OCEntities with the results and
 * closes the progress bar. Double-clicking a row opens the camera image viewer if the event has a
 * saved image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display.Utils;
using System.ComponentModel;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasEszkozTranzakcioEsemeny.xaml
    /// </summary>
    public partial class UCKimutatasEszkozTranzakcioEsemeny : UserControl
    {
        /// <summary>
        /// Captured in the parameterless constructor so that LekerdezesCallbackMethod, which runs
        /// on a thread-pool thread, can run its UI updates on the thread that created the control.
        /// </summary>
        SynchronizationContext _context = null;
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        protected string _ucName = ""; //widget neve

        /// <summary>
        /// The default value is one collection object that every instance of this control shares
        /// until _updateEntities assigns a new collection to that instance.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
          DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBTranzakcioEsemeny>),
          typeof(UCKimutatasEszkozTranzakcioEsemeny),
          new PropertyMetadata(new ObservableCollection<DBTranzakcioEsemeny>()));

        /// <summary>
        /// Tranzakció események
        /// </summary>
        public ObservableCollection<DBTranzakcioEsemeny> OCEntities
        {
            get { return (ObservableCollection<DBTranzakcioEsemeny>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Szűrési feltételek
        /// </summary>
        FilterDateTime FDT
        {
            // Reads the date selector's current filter, so refresh_OnClick calls
            // dts.RefreshDateTimeFilter before reading this.
            get { return dts.FilterDateTime; }
        }

        public UCKimutatasEszkozTranzakcioEsemeny()
        {
            InitializeComponent();
            _ucName = "Tranzakció események eszközön";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Init clears any selection first, and SelectEszkoz then selects the given device, so the
        /// order of these two calls matters.
        /// </summary>
        public UCKimutatasEszkozTranzakcioEsemeny(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            Init();
            SelectEszkoz();
        }

        /// <summary>
        /// Inicializálás
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();

            //készülék
            mddcbEszkoz.UnselectAll();

            //dátum
            dts.SelectThisMonth();
        }

        public void SelectEszkoz()
        {
            // Without a device the picker is left with nothing selected.
            if (_device == null) return;

            //adatok újra beolvasása, hogy az újonnan hozzáadottak is benne legyenek
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            //eszköz kiválasztása a beküldött eszköz alapján
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                // The match is by Id rather than by reference, because ItemsSource has just been
                // reloaded and the passed _device need not be one of those objects.
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(d);
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

#region EVENTS
        /// <summary>
        /// The sender is ignored, which is why the other methods call this with null to reload the
        /// list.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Each call replaces the whole item list and sorts it by Nev in ascending order.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIBeleptetoSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the device list first so that devices added since the last dropdown are
                // included.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<DBDevice> listEszkoz = new List<DBDevice>();
                // With no selection, every device in the list is queried; for example, if none of
                // 5 listed devices is picked, all 5 are passed to the query.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice dbDevice in mddcbEszkoz.Items)
                    {
                        listEszkoz.Add(dbDevice);
                    }
                }
                else
                {
                    foreach (DBDevice d in mddcbEszkoz.SelectedItems)
                    {
                        listEszkoz.Add(d);
                    }
                }
                dts.RefreshDateTimeFilter();
                // Returns at once, and the results arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(FDT, listEszkoz);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure during export is logged and shown to the user instead of leaving
                // this handler.
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Calls SetImage on each event before wrapping the list, then assigns a new collection so
        /// the binding receives one new value instead of one change per item.
        /// </summary>
        private void _updateEntities(List<DBTranzakcioEsemeny> entities)
        {
            foreach (var e in entities)
            {
                e.SetImage();
            }

            OCEntities = new ObservableCollection<DBTranzakcioEsemeny>(entities);
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DBTranzakcioEsemeny tr = dataGrid.SelectedItem as DBTranzakcioEsemeny;
            // Ignores double-clicks that do not land on a row; _showImages checks the selection
            // again for callers that reach it another way.
            if (tr == null) return;

            _showImages();
        }

        private void _showImages()
        {
            try
            {
                DBTranzakcioEsemeny tr = dataGrid.SelectedItem as DBTranzakcioEsemeny;
                if (tr == null)
                {
                    Program.ShowWarningMessageBox("Nincs kiválasztott esemény!", "Figyelmeztetés");
                    return;
                }

                // Only events marked IsKameraKep open the viewer.
                if (!tr.IsKameraKep)
                {
                    Program.ShowWarningMessageBox("Az eseményhez nincs mentett kamera kép!", "Figyelmeztetés");
                    return;
                }

                Windows.WindowKameraKepViewer w = new Windows.WindowKameraKepViewer(tr);
                w.Owner = Application.Current.MainWindow;
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The viewer is modal and centred on the main window, so this call waits until it
                // is closed.
                w.ShowDialog();
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "_showImages", String.Format("Hiba a kamera képek ablak megnyitásakor!"));
            }
        }

#endregion


#region ASYNC LEKÉRDEZÉS

        /// <summary>
        /// Delegate definition for async call.
        /// </summary>
        public delegate List<DBTranzakcioEsemeny> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBDevice> listEszkoz);

        private void LekerdezesAsync(FilterDateTime fdt, List<DBDevice> listEszkoz)
        {
            // The delegate is passed as the async state so the callback can get it back and call
            // EndInvoke on it.
            AsyncLekerdezesDelegate caller = _lekerdezes;
            caller.BeginInvoke(fdt, listEszkoz, LekerdezesCallbackMethod, caller);
            // The worker moves this progress bar through SetProgressBarValue, and the callback's
            // finally block closes it whether the query succeeds or fails.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName), 0, true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = (o) =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke returns the list, or rethrows any exception from _lekerdezes,
                    // which the catch below then logs and shows.
                    List<DBTranzakcioEsemeny> entities = caller.EndInvoke(result);

                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has finished running cb.
            _context.Send(cb, ar);
        }

        private List<DBTranzakcioEsemeny> _lekerdezes(FilterDateTime fdt, List<DBDevice> listEszkoz)
        {
            try
            {
                // All per-device queries run inside one transaction, which is committed after the
                // last device or rolled back on any error.
                DataSources.Instance.DataManager.BeginTransaction(true);
                List<DBTranzakcioEsemeny> entities = new List<DBTranzakcioEsemeny>();

                int counter = 0;
                TranzakcioEsemenyRepository repo = new TranzakcioEsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
                foreach (DBDevice d in listEszkoz)
                {
                    List<DBTranzakcioEsemeny> trl = repo.TranzakcioEsemenyLekerdezesEszkozhoz(d.Id, fdt);
                    foreach (DBTranzakcioEsemeny tr in trl)
                    {
                        // Overwrites each event's Eszkoz.Nev with the name taken from the device
                        // list.
                        tr.Eszkoz.Nev = d.Nev;
                    }
                    entities.AddRange(trl);

                    counter++;
                    // The percentage of devices finished so far: with 3 devices it is set to 33,
                    // then 66, then 100. An empty list skips the loop, so there is no division,
                    // and an empty result is returned.
                    Program.SetProgressBarValue((int)(((double)counter / (double)listEszkoz.Count) * 100));
                }

                DataSources.Instance.DataManager.Commit();

                return entities;
            }
            catch (Exception ex)
            {
                // After the rollback the exception is thrown again, and EndInvoke passes it on to
                // the callback.
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }
#endregion


    }
}
