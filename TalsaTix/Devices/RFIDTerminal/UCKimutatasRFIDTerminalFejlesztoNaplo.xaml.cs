/*
 * Shows a device's log records for a chosen date range and set of log types, loading them without
 * blocking the UI. A refresh click gathers the selected log types and the date filter, then
 * LekerdezesAsync starts the data manager query through the delegate's asynchronous invocation.
 * When the query completes, LekerdezesCallbackMethod runs on another thread. It uses the
 * SynchronizationContext captured in the constructor to update OCEntities and close the progress
 * bar on the UI thread. The grid can then be exported to CSV.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Utils = Babilon.Display.Utils.Utils;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDTerminalFejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasRFIDTerminalFejlesztoNaplo : UserControl
    {
        /// <summary>
        /// Captured in the constructor so the query callback can get back to the creating thread;
        /// it holds the UI context only if the control is built on the UI thread.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        /// <summary>
        /// The data manager query must match this signature. The delegate instance is passed as its
        /// own async state so the callback can call EndInvoke on it.
        /// </summary>
        public delegate List<RFIDTerminalDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        /// <summary>
        /// The default collection is created once, at registration, and is shared by every instance
        /// until OCEntities is assigned.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDTerminalDBNaploRekord>), typeof(UCKimutatasRFIDTerminalFejlesztoNaplo),
            new PropertyMetadata(new ObservableCollection<RFIDTerminalDBNaploRekord>()));

        public UCKimutatasRFIDTerminalFejlesztoNaplo()
            : base()
        {
            InitializeComponent();
            _ucName = "eszköz napló";

            _context = SynchronizationContext.Current;
            Loaded += UCKimutatas_Loaded;
            mddcbLogTipus.ItemsSource = (LogType.GetEszkozOsszesLogTipusEnum(30));
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the UI and the log type list exist
        /// before the device is stored for refresh_OnClick.
        /// </summary>
        public UCKimutatasRFIDTerminalFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        public ObservableCollection<RFIDTerminalDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDTerminalDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// Empties the results, clears the log type selection and sets the date selector to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        #region Esemenykezelo

        /// <summary>
        /// Unsubscribes itself, so the handler runs only on the first Loaded event.
        /// </summary>
        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatas_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<int> tipusok = new List<int>();
                // Each selected item supplies its Tipus code; with nothing selected, the query
                // gets an empty list.
                foreach (EnumEntity type in mddcbLogTipus.SelectedItems)
                {
                    tipusok.Add(type.Tipus);
                }
                // Called before FDT is read, so the query receives the filter as updated by this
                // call.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, tipusok);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Assigns a new collection instead of filling the old one, so bindings see the change
        /// through the dependency property.
        /// </summary>
        private void _updateEntities(List<RFIDTerminalDBNaploRekord> entities)
        {
            OCEntities = new ObservableCollection<RFIDTerminalDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion

        #region DesignEvents

        /// <summary>
        /// The foreach casts every tab item to MyImageTabItem, so an item of another type throws
        /// InvalidCastException. Every tab gets ChangeImage on each selection change.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl uxTabControl = sender as TabControl;
            if (uxTabControl == null)
                return;

            foreach (MyImageTabItem ti in uxTabControl.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        //Icon change methods
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion


        #region HelperMethod
        //Lekérdezés antitask eljárás
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate methodDelegate = DataSources.Instance.DataManager.EszkozKimutatasRFIDTerminalFejlesztoiNaplo;

            // The progress bar is shown after the query starts and is closed in the callback's
            // finally block.
            methodDelegate.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, methodDelegate);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName));
        }
        /// <summary>
        /// Runs on the thread that completed the query. Send blocks that thread until the lambda
        /// has run on the captured context. EndInvoke rethrows any exception from the query, so
        /// both failures and the collection update are handled on the UI thread, and the progress
        /// bar closes either way.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb =
                (o =>
                {
                    try
                    {
                        IAsyncResult res = (IAsyncResult)o;
                        AsyncLekerdezesDelegate result = (AsyncLekerdezesDelegate)res.AsyncState;

                        List<RFIDTerminalDBNaploRekord> endResult = result.EndInvoke(res);

                        _updateEntities(endResult);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                });
            _context.Send(cb, ar);
        }
        #endregion
    }
}
