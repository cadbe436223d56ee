/*
 * Shows Kullancs3DBNaploRekord records for one device in a grid, filtered by the log types the
 * user picks and a date range. refresh_OnClick gathers the filter and looks up the device's
 * current template in Kullancs3Template.DictKullancs3Template, using the Template value of its
 * status packet. It then passes that template's spec and measurement lists to LekerdezesAsync.
 * LekerdezesAsync runs the data manager query on a worker thread through a delegate's BeginInvoke
 * and shows a progress bar. LekerdezesCallbackMethod takes the result back to the UI thread
 * through the SynchronizationContext captured in the constructor, then replaces OCEntities and
 * closes the progress bar.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs3;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion using

namespace TalsaTix.Devices.Kullancs3
{
    public partial class UCKimutatasKullancs3FejlesztoNaplo : UserControl
    {
        /// <summary>
        /// Captured on the thread that constructs the control. LekerdezesCallbackMethod sends its
        /// work through it, so the control has to be created on the UI thread for the result to be
        /// applied there.
        /// </summary>
        private SynchronizationContext _context;
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        /// <summary>
        /// Inserted into the progress bar text and the error messages.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Konstruktor
        /// </summary>
        public UCKimutatasKullancs3FejlesztoNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;
            this.Loaded += UCKimutatasKullancs3Naplo_Loaded;
            // The log type list is filled and sorted by Nev once, at construction. refresh_OnClick
            // reads the Tipus of whichever entries are selected.
            this.mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(25);
            this.mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Only this constructor sets _device and _deviceInformation, which refresh_OnClick reads,
        /// so a control that will run queries has to be built through it. The call to this() runs
        /// first, so the base setup is already in place.
        /// </summary>
        public UCKimutatasKullancs3FejlesztoNaplo(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;
            this._device = di.DBDevice;
        }

        #region ItemsSource

        /// <summary>
        /// Holds the grid's records. _updateEntities replaces the whole collection instead of
        /// filling the existing one, so bindings get the new instance through the dependency
        /// property change.
        /// </summary>
        public ObservableCollection<Kullancs3DBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<Kullancs3DBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ItemsSourceProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<Kullancs3DBNaploRekord>), typeof(UCKimutatasKullancs3FejlesztoNaplo), new PropertyMetadata(new ObservableCollection<Kullancs3DBNaploRekord>()));

        #endregion ItemsSource

        /// <summary>
        /// Reads the date filter straight from the dts control. refresh_OnClick calls
        /// RefreshDateTimeFilter before reading it, so the query uses the values currently entered.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return this.dts.FilterDateTime; }
        }

        #region Functions
        /// <summary>
        /// Resets the view: it empties the records, clears the log type selection and sets the date
        /// range to today.
        /// </summary>
        public void Init()
        {
            this.OCEntities.Clear();

            this.mddcbLogTipus.UnselectAll();

            this.dts.SelectToday();
        }


        public virtual void Dispose()
        {
            this.OCEntities.Clear();
        }

        #endregion Functions

        #region Metódusok

        #region Load

        /// <summary>
        /// Unsubscribes itself on the first Loaded event, so it runs only once even if the control
        /// is loaded again.
        /// </summary>
        void UCKimutatasKullancs3Naplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= UCKimutatasKullancs3Naplo_Loaded;
            }
            catch (Exception exc)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(exc, "UCKimutatasKullancs3Naplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        #endregion Load

        #region Kattintások

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected the list stays empty and is passed to the query as it is.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity elem in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(elem.Tipus);
                }

                this.dts.RefreshDateTimeFilter();

                // The status packet's Template value picks the Kullancs3Template whose spec and
                // measurement lists go with the query. The read-only lists are copied into new
                // List instances so the worker gets lists of its own. A Template value missing
                // from the dictionary throws KeyNotFoundException, which the catch below reports.
                LekerdezesAsync(_device.Id,
                    this.FDT,
                    listLogTipus,
                    new List<DBEszkozNaploAdat>(Kullancs3Template.DictKullancs3Template[(
                        this._deviceInformation.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket
                          ).Template].ListEszkozNaploAdatSpec),
                    new List<DBEszkozNaploAdat>(Kullancs3Template.DictKullancs3Template[(
                        this._deviceInformation.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket
                          ).Template].ListEszkozNaploAdatMeres)
                 );
            }
            catch (Exception exc)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(exc, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Called only from the UI-thread part of LekerdezesCallbackMethod, since it sets a
        /// dependency property.
        /// </summary>
        void _updateEntities(List<Kullancs3DBNaploRekord> entities)
        {
            OCEntities = new ObservableCollection<Kullancs3DBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception exc)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(exc, "Export", "Hiba az exportáláskor!");
            }
        }

        #endregion Kattintások

        #region Events
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl sendTc = sender as TabControl;
            if (sendTc == null)
                return;

            // Every tab item gets ChangeImage on each selection change, not only the tab that was
            // just selected.
            foreach (MyImageTabItem myti in sendTc.Items)
            {
                _changeTabItemIcon(myti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion Events

        #region Async
        /// <summary>
        /// The signature has to match DataManager.EszkozKimutatasKullancs3FejlesztoiNaplo, which
        /// LekerdezesAsync wraps in this delegate.
        /// </summary>
        public delegate List<Kullancs3DBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus, List<DBEszkozNaploAdat> listNaploAdatSpec, List<DBEszkozNaploAdat> listNaploAdatMeres);

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus, List<DBEszkozNaploAdat> listNaploAdatSpec, List<DBEszkozNaploAdat> listNaploAdatMeres)
        {
            AsyncLekerdezesDelegate dc = new AsyncLekerdezesDelegate(Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasKullancs3FejlesztoiNaplo);

            // BeginInvoke runs the query on a thread-pool thread. The delegate itself is passed as
            // the state object so the callback can call EndInvoke on it.
            dc.BeginInvoke(eszkozId, filter, listLogTipus, listNaploAdatSpec, listNaploAdatMeres, LekerdezesCallbackMethod, dc);

            // The progress bar opened here is closed in the finally block of
            // LekerdezesCallbackMethod, whether the query succeeds or throws.
            Babilon.Display.Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName), 0, true);
        }

        /// <summary>
        /// Runs on the worker thread when the query ends. All UI work is wrapped in postMethod and
        /// sent to the captured context.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback postMethod = (o) =>
                                            {
                                                try
                                                {
                                                    IAsyncResult sourceAR = o as IAsyncResult;
                                                    AsyncLekerdezesDelegate dc = (AsyncLekerdezesDelegate)sourceAR.AsyncState;
                                                    // EndInvoke returns the query result or rethrows the
                                                    // exception the query raised, and the catch below
                                                    // then reports it.
                                                    List<Kullancs3DBNaploRekord> entities = dc.EndInvoke(sourceAR);

                                                    _updateEntities(entities);

                                                }
                                                catch (Exception exc)
                                                {
                                                    Babilon.Display.Program.LogExceptionAndMessageBox(exc, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                                                }
                                                finally
                                                {
                                                    Babilon.Display.Program.CloseProgressBar();
                                                }
                                            };

            // Send blocks the worker thread until postMethod has finished on the UI thread.
            _context.Send(postMethod, ar); // szinkron módon küldjük be a GUI thread számára

        }
        #endregion Async

        #endregion Metódusok
    }
}
