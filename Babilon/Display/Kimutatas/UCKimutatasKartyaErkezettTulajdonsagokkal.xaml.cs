/*
 * Builds a report of card-arrival records for the chosen devices, with one extra grid column for
 * each property found among the records' DBVendeg entries. A refresh click collects the devices
 * and the date filter and passes them to LekerdezesAsync. LekerdezesAsync runs _lekerdezes on a
 * thread-pool thread through delegate BeginInvoke. _lekerdezes reads rows, property definitions
 * and property values inside one transaction, then rebuilds the extra grid columns on the UI
 * thread through the captured SynchronizationContext and returns the rows.
 * LekerdezesCallbackMethod then switches back to the UI thread, gets the result with EndInvoke,
 * stores it in OCEntities and closes the progress bar.
 */
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.ComponentModel;
using TalsaTix.Classes;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasKartyaErkezettTulajdonsagokkal : UserControl, IDisposable
    {
        protected string _ucName = "";
        /// <summary>
        /// Same signature as _lekerdezes, so the query can start with BeginInvoke and finish with
        /// EndInvoke in LekerdezesCallbackMethod.
        /// </summary>
        private delegate List<DBKimutatasKartyaErkezettTulajdonsagokkal> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);

        #region -  Változók -

        /// <summary>
        /// Captured in the parameterless constructor and used by both Send calls, so the control
        /// has to be created on the UI thread; if it is null, those calls fail.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Set only by the DeviceInformation constructor; when it is not null, the Loaded handler
        /// reloads the device list and preselects this device.
        /// </summary>
        protected DBDevice _device;

        /// <summary>
        /// Holds exactly the property columns this control added, so the next query can remove them
        /// and leave the other dataGrid columns untouched.
        /// </summary>
        private List<DataGridTextColumn> _listDataGridTextColumn = new List<DataGridTextColumn>();
        #endregion

        #region - OCEntities -

        /// <summary>
        /// _updateEntities assigns a new collection instead of filling this one, so a change
        /// arrives as a property change rather than as item notifications.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasKartyaErkezettTulajdonsagokkal>),
            typeof(UCKimutatasKartyaErkezettTulajdonsagokkal), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaErkezettTulajdonsagokkal>()));

        public ObservableCollection<DBKimutatasKartyaErkezettTulajdonsagokkal> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKartyaErkezettTulajdonsagokkal>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        #endregion

        #region - FDT -

        /// <summary>
        /// refresh_OnClick calls dts.RefreshDateTimeFilter just before it reads this property.
        /// </summary>
        FilterDateTime FDT { get { return dts.FilterDateTime; } }
        #endregion

        #region + UCKimutatasKartya()
        public UCKimutatasKartyaErkezettTulajdonsagokkal()
        {
            this.InitializeComponent();
            _ucName = "Kártya érkezett tulajdonságokkal";
            // Must run on the thread that will handle the results, because every UI update from
            // the worker is sent back through this context.
            _context = SynchronizationContext.Current;
        }
        #endregion + UCKimutatasKartya()

        #region + UCKimutatasKartya(DeviceInformation di)
        public UCKimutatasKartyaErkezettTulajdonsagokkal(DeviceInformation di)
            : this()
        {
            this._device = di.DBDevice;
            if (_device != null)
            {
                // SelectEszkoz walks ItemsSource, so the device list is loaded before the device
                // is selected.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }
        #endregion + UCKimutatasKartya(DeviceInformation di)

        #region + Init()
        /// <summary>
        /// Returns the control to its start state: no rows, no selected devices and today's date
        /// range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();

            dts.SelectToday();
        }
        #endregion + Init()

        #region + SelectEszkoz(DBDevice device)
        /// <summary>
        /// Matches by Id rather than by reference, because ItemsSource holds freshly loaded
        /// objects. If no Id matches, the selection stays as it was.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice dev in mddcbEszkoz.ItemsSource)
            {
                if (dev.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(dev);
                    break;
                }
            }
        }
        #endregion + SelectEszkoz(DBDevice device)

        #region EventHandlers
        #region - UCKimutatasKartyaErkezett_Loaded -
        private void UCKimutatasKartyaErkezett_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first, so a later Loaded event, such as when the control is placed
                // in the tree again, does not repeat the selection.
                Loaded -= UCKimutatasKartyaErkezett_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasKartyaErkezett_Loaded",
                        string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
        #endregion
        #region - refresh_OnClick -
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the device list from DataSources before its Items or SelectedItems are
                // read.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<DBDevice> lstDevice = new List<DBDevice>();
                // An empty selection means every listed device is queried; for example, with three
                // devices listed and none selected, all three are sent.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice dev in mddcbEszkoz.Items)
                    {
                        lstDevice.Add(dev);
                    }
                }
                else
                {
                    foreach (DBDevice dev in mddcbEszkoz.SelectedItems)
                    {
                        lstDevice.Add(dev);
                    }
                }

                dts.RefreshDateTimeFilter();

                // Returns at once; the rows arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(lstDevice, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

		#endregion

        #region - export_OnClick -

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

        #endregion

        #region - MaxDropDownComboBoxEszkoz_DropDownEvent -
        /// <summary>
        /// sender is not used, which is why the code calls this with null. It reloads the device
        /// list and sorts it by Nev in ascending order.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIKartyaErkezettSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }
        #endregion - MaxDropDownComboBoxEszkoz_DropDownEvent -
        #endregion

        #region Callback Methods

        /// <summary>
        /// Called on the UI thread from the Send callback in LekerdezesCallbackMethod.
        /// </summary>
        private void _updateEntities(List<DBKimutatasKartyaErkezettTulajdonsagokkal> entities)
        {
            OCEntities = new ObservableCollection<DBKimutatasKartyaErkezettTulajdonsagokkal>(entities);
        }

        #endregion Callback Methods method

        #region OnTab changed

		#region - tc_SelectionChanged -
		/// <summary>
		/// Refreshes the icon of every tab on each selection change, not only the tabs that were
		/// selected or deselected.
		/// </summary>
		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;

            if (tc == null)
                return;

            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }
		#endregion

		#region - _changeTabItemIcon -
		private void _changeTabItemIcon(TabItem ti)
        {
            // Expects every item of the TabControl to be a MyImageTabItem.
            var tab = (ti as TalsaTix.WPF.Controls.MyImageTabItem);
            tab.ChangeImage();
        }
		#endregion
		#endregion OnTab changed

        #region Data

        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate asyncLekerdezesDelegate = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is passed as the async state, so the callback can call EndInvoke
            // on the same instance.
            asyncLekerdezesDelegate.BeginInvoke(l, filter, new AsyncCallback(LekerdezesCallbackMethod), asyncLekerdezesDelegate);
            // The worker updates this bar's value for each device, and the callback closes it.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");

        }

        /// <summary>
        /// Runs on the worker thread. Send blocks until the UI thread has run the callback.
        /// EndInvoke rethrows any exception from _lekerdezes, which is logged and shown, and the
        /// finally block closes the progress bar whether the query succeeded or failed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult asyncResult = (IAsyncResult)o;

                    var eszkozKimutatasDelegate = (AsyncLekerdezesDelegate)asyncResult.AsyncState;
                    var result = eszkozKimutatasDelegate.EndInvoke(asyncResult);

                    _updateEntities(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
            finally{
                    Program.CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs in three phases: database reads inside one transaction, an in-memory pass that
        /// fills each row's property list, and a synchronous column rebuild on the UI thread before
        /// the rows are returned.
        /// </summary>
        private List<DBKimutatasKartyaErkezettTulajdonsagokkal> _lekerdezes(List<DBDevice> listEszkoz, FilterDateTime fdt)
        {
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);
                var listZero = new List<DBKimutatasKartyaErkezettTulajdonsagokkal>();
                // Keyed by Id, and only the first instance with each Id is kept. Later rows with
                // the same Id read their property values from that instance, looked up by Id
                // further down.
                var dictVendeg = new Dictionary<int, DBVendeg>();
                int eszkozIndex = 0;

                Dictionary<int, DBTulajdonsag> tulajdonsagok = new Dictionary<int, DBTulajdonsag>();
                // Gives each property Id a column position in the order it is first found; for
                // example, if Ids 7 and then 3 are found, 7 maps to 0 and 3 maps to 1.
                Dictionary<int, int> tulajdonsagIndex = new Dictionary<int, int>();
                int odIndex = 0;

                // Makes sure each DBVendegCsoport has its property settings queried only once.
                Dictionary<int, DBVendegCsoport> odVendegCsoport = new Dictionary<int, DBVendegCsoport>();


                
                var repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
                foreach (var device in listEszkoz)
                {
                    var l = repo.EszkozKimutatasKartyaErkezett(device.Id, device.EszkozTipus.Id, fdt);

                    foreach (DBKimutatasKartyaErkezett kartyaErkezett in l)
                    {
                        DBKimutatasKartyaErkezettTulajdonsagokkal kartyaErkezettTulajdonsagokkal = new DBKimutatasKartyaErkezettTulajdonsagokkal(kartyaErkezett);
                        listZero.Add(kartyaErkezettTulajdonsagokkal);
                        if (!dictVendeg.ContainsKey(kartyaErkezett.Vendeg.Id))
                            dictVendeg.Add(kartyaErkezett.Vendeg.Id, kartyaErkezett.Vendeg);
                    }

                    eszkozIndex++;
                    // Percentage of devices done; for example, after the second of four devices, 2
                    // / 4 * 100 = 50. An empty device list skips the loop, so the division never
                    // runs.
                    Program.SetProgressBarValue((int)((double)eszkozIndex / listEszkoz.Count * 100));
                }
                VendegCsoportRepository vendegCsoportRepository = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
                
                foreach (var v in dictVendeg.Values)
                {
                   if(!odVendegCsoport.ContainsKey(v.VendegCsoport.Id))
                   {
                       odVendegCsoport.Add(v.VendegCsoport.Id, v.VendegCsoport);
                       Dictionary<int, DBVendegCsoportTulajdonsag> lvendegTulajdonsagokGroup =
                           vendegCsoportRepository.VendegCsoportTulajdonsagLekerdezes(v.VendegCsoport);
                       foreach (var vendegTulajdonsagGroup in lvendegTulajdonsagokGroup.Values)
                       {
                           // Only entries with Jog set add a property, and a property set this way
                           // in any queried group becomes a column.
                           if (vendegTulajdonsagGroup.Jog && !tulajdonsagok.ContainsKey(vendegTulajdonsagGroup.Tulajdonsag.Id))
                           {
                                tulajdonsagok.Add(vendegTulajdonsagGroup.Tulajdonsag.Id, vendegTulajdonsagGroup.Tulajdonsag);
                                tulajdonsagIndex.Add(vendegTulajdonsagGroup.Tulajdonsag.Id, odIndex++);
                           }
                       }
                   }
                }

                var vendegRepo = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
                foreach (var v in dictVendeg.Values)
                {
                    v.ODTulajdonsag = new ObservableDictionary<int, DBVendegTulajdonsag>(vendegRepo.VendegTulajdonsagLekerdezes(v)); 
                }

                // Committed before the in-memory pass, because nothing after this point reads the
                // database.
                DataSources.Instance.DataManager.Commit();

                


                foreach (var kartyaErkezettTulajdonsagokkal in listZero)
                {
                    // Appends one empty string per column, so the indexed writes below land in
                    // range and missing values show as blank; for example, with three columns and
                    // a value only at position 1, the row gets "", value, "".
                    for (int i = 0; i < tulajdonsagok.Count; i++)
                    {
                        kartyaErkezettTulajdonsagokkal.ListTulajdonsag.Add("");
                    }
                    foreach (DBVendegTulajdonsag vendegTulajdonsag in dictVendeg[kartyaErkezettTulajdonsagokkal.Vendeg.Id].ODTulajdonsag.Values)
                    {
                        // Values of properties that never became a column are skipped.
                        if (tulajdonsagok.ContainsKey(vendegTulajdonsag.Tulajdonsag.Id))
                            kartyaErkezettTulajdonsagokkal.ListTulajdonsag[tulajdonsagIndex[vendegTulajdonsag.Tulajdonsag.Id]] = vendegTulajdonsag.Ertek;
                    }
                }

                // Grid columns can only be changed on the UI thread. Send blocks the worker until
                // they are rebuilt, so the columns exist before the rows are returned.
                SendOrPostCallback callback = delegate(object o)
                {
                    try
                    {
                        foreach (DataGridTextColumn dataGridTextColumn in _listDataGridTextColumn)
                        {
                            dataGrid.Columns.Remove(dataGridTextColumn);
                        }
                        _listDataGridTextColumn.Clear();
                        int index = 0;
                        foreach (DBTulajdonsag dBTulajdonsag in tulajdonsagok.Values)
                        {
                            DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();
                            dataGridTextColumn.Header = dBTulajdonsag.Nev;
                            // The binding path ListTulajdonsag[n] reads the nth padded value of
                            // each row.
                            dataGridTextColumn.Binding = new Binding(string.Format("ListTulajdonsag[{0}]", index++));
                            dataGrid.Columns.Add(dataGridTextColumn);
                            _listDataGridTextColumn.Add(dataGridTextColumn);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors here are only logged, and the rows are still returned and shown.
                        Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", _ucName));
                    }
                };

                _context.Send(callback, null);

                return listZero;
            }
            catch (Exception ex)
            {
                // Rolls back and rethrows, so the exception comes out of EndInvoke in
                // LekerdezesCallbackMethod, where it is reported to the user.
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Empties the collection currently held in OCEntities; the control's other state is left
        /// as it is.
        /// </summary>
        public virtual void Dispose()
        {
			OCEntities.Clear();       	
        }
        #endregion

    }
}
