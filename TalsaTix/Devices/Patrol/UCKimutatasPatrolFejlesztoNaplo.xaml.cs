/*
 * Displays Patrol device log records for the device given to the constructor, filtered by a date
 * range and by the log types picked in mddcbLogTipus. The refresh button gathers the selected type
 * codes, refreshes the date filter and starts the DataManager query on a worker through a
 * delegate's BeginInvoke, while a progress bar is shown. When the query finishes,
 * LekerdezesCallbackMethod returns through the SynchronizationContext captured in the constructor.
 * It ends the call, replaces OCEntities and closes the progress bar whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Patrol log üzenetek
    /// </summary>
    public partial class UCKimutatasPatrolFejlesztoNaplo : UserControl
    {
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for Send in
        /// the callback to reach that thread.
        /// </summary>
        private SynchronizationContext _context;

        protected String _ucName = "";

        /// <summary>
        /// Device ID
        /// </summary>
        protected DeviceInformation _deviceInformation;

        /// <summary>
        /// Set only by the DeviceInformation constructor. refresh_OnClick reads its Id, so after
        /// the parameterless constructor a refresh fails with NullReferenceException, which is
        /// caught and shown in a message box.
        /// </summary>
        protected DBDevice _device;

        /// <summary>
        /// The metadata default collection is a single instance created once for the type.
        /// _updateEntities assigns a new collection for each query result instead of filling it.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<PatrolDBNaploRekord>),
            typeof(UCKimutatasPatrolFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<PatrolDBNaploRekord>()));

        public ObservableCollection<PatrolDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<PatrolDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Függvény delegáltja
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="filter"></param>
        /// <param name="listLogTipus"></param>
        /// <returns></returns>
        public delegate List<PatrolDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);


        public UCKimutatasPatrolFejlesztoNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";

            _context = SynchronizationContext.Current;
            this.Loaded += new RoutedEventHandler(UCKimutatasPatrolNaplo_Loaded);

            // Log típusok betöltése a listába
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum((int)EszkozTipus.Patrol);
            mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending); 
        }

        public UCKimutatasPatrolFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }

        public void Init()
        {
            // Resets the view without querying; no rows appear until the refresh button starts
            // LekerdezesAsync.
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler unsubscribes itself on the first Loaded event, so its body runs once
                // even if the control is loaded again.
                this.Loaded -= new RoutedEventHandler(UCKimutatasPatrolNaplo_Loaded);
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", 
                    string.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {             
                // Log típusok
                List<int> listLogTipus = new List<int>();
                // The numeric Tipus of each selected entry is collected. With nothing selected, an
                // empty list is passed to the query.
                foreach (EnumEntity ec in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(ec.Tipus);
                }

                // Mindenképp frissíteni kell a dátumokat:
                dts.RefreshDateTimeFilter();

                // This call returns at once and the results arrive in LekerdezesCallbackMethod.
                // Exceptions from the query itself are therefore not caught by this try block.
                LekerdezesAsync(_device.Id, FDT, listLogTipus);

            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                    String.Format("Hiba a {0} lekérdezésekor", this._ucName), null);
            }
        }

        private void _updateEntities(List<PatrolDBNaploRekord> entities)
        {
            // Assigning a new collection changes the dependency property value itself, instead of
            // adding items one by one to the old collection.
            OCEntities = new ObservableCollection<PatrolDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl == null)
                return;

            // Every tab item is expected to be a MyImageTabItem; any other item type makes the
            // foreach cast throw InvalidCastException.
            foreach (MyImageTabItem ti in tabControl.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        /// <summary>
        /// Tab item ikon kiválasztása
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem ti2 = ti as MyImageTabItem;
            // ti2 is null when ti is not a MyImageTabItem, and the call then throws
            // NullReferenceException.
            ti2.ChangeImage();
        }

        #region Async

        /// <summary>
        /// Aszinkron lekérdezés indítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="filter"></param>
        /// <param name="listLogTipus"></param>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasPatrolFejlesztoiNaplo);
            // The delegate itself is passed as the async state, so the callback can read it back
            // from AsyncState and call EndInvoke on it.
            del.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, del);
            // The progress bar opens after the query has started. CloseProgressBar in the
            // callback's finally closes it after both success and failure.
            Babilon.Display.Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Aszinkron lekérdezés eredményének feldolgozása
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback sendOrPostCallback =
                delegate(object o)
                {
                    try
                    {
                        IAsyncResult iar = (IAsyncResult)o;
                        AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)iar.AsyncState;
                        List<PatrolDBNaploRekord> e = d.EndInvoke(iar);

                        _updateEntities(e);
                    }
                    catch (Exception ex)
                    {
                        Babilon.Display.Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                    }
                    finally
                    {
                        Babilon.Display.Program.CloseProgressBar();
                    }
                };
            // Send runs the delegate on the captured UI context and blocks the worker until the
            // collection is replaced. EndInvoke inside it rethrows any exception from the query,
            // which is logged and shown to the user.
            _context.Send(sendOrPostCallback, ar);
        }
        #endregion
    }
}
