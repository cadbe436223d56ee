/*
 * Lists an RFID reader's log records rebuilt from the log files stored for one device within a
 * date filter. Refresh starts _lekerdezes on a worker thread via BeginInvoke, and _lekerdezes
 * fetches the files through a repository. The callback returns to the creating thread through the
 * captured SynchronizationContext. There _updateEntities decodes every undamaged file into its log
 * packets, numbers them, sorts them and replaces OCEntities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDReaderFile.xaml
    /// </summary>
    public partial class UCKimutatasRFIDReaderFile : UserControl
    {
        #region Fields

        /// <summary>
        /// Captured from the creating thread. The query callback sends its work back to this
        /// context, so the control must be built on a thread that has one.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";

        protected DeviceInformation _deviceInformation;

        protected DBDevice _device;

        /// <summary>
        /// Matches _lekerdezes, which returns stored files rather than records; _updateEntities
        /// turns the files into records.
        /// </summary>
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<UInt32> listEszkozId, FilterDateTime fdt);

        /// <summary>
        /// The metadata default is a single collection shared by every instance until
        /// _updateEntities assigns one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = 
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReaderDBNaploRekord>),typeof(UCKimutatasRFIDReaderFile), new PropertyMetadata(new ObservableCollection<RFIDReaderDBNaploRekord>()));
        #endregion

        #region Constructor

        public UCKimutatasRFIDReaderFile()
        {
            InitializeComponent();
            this._ucName = "eszköz napló file alapján";
            this._context = SynchronizationContext.Current;
            Loaded += UCKimutatasPatrolNaplo_Loaded;
        }

        /// <summary>
        /// Refresh reads _deviceInformation, so this constructor is needed before any query; with
        /// the parameterless one, the refresh handler's catch reports the null access.
        /// </summary>
        public UCKimutatasRFIDReaderFile(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;
            this._device = di.DBDevice;
        }
        #endregion

        #region Proeprties

        public ObservableCollection<RFIDReaderDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReaderDBNaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Empties the records and sets the date filter to today; this control has no device or log
        /// type selection to reset.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            this.dts.SelectToday();
        }

        public virtual void Dispose()
        {
            this.OCEntities.Clear();
        }
        #endregion

        #region EventHandlers

        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
               
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
            finally
            {
                // Removed in finally, so the handler runs only on the first load.
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshing first makes FDT reflect the picker's current values. The query always
                // covers exactly one device.
                this.dts.RefreshDateTimeFilter();
                LekerdezesAsync(new List<UInt32>() { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
            
        }

        /// <summary>
        /// Skips files whose Serult is nonzero. Id keeps counting up from 1 across files, while
        /// Index restarts at 1 in each file: two files with 3 and 2 packets give Ids 1 to 5 and
        /// Indexes 1, 2, 3, 1, 2. A FromBytes failure is passed up to the callback's catch.
        /// </summary>
        private void _updateEntities(List<DBNaploFile2> list)
        {
            List<RFIDReaderDBNaploRekord> entities = new List<RFIDReaderDBNaploRekord>();

            uint id = 1;
            foreach (DBNaploFile2 file in list)
            {
                if (file.Serult != 0) continue;

                int index = 1;
                LogFile logFile = new LogFile();
                logFile.FromBytes(file.Adat);
                foreach (BaseLogPacket logPacket in logFile.BaseLogArray)
                {
                    RFIDReaderDBNaploRekord entity = new RFIDReaderDBNaploRekord(logPacket);
                    entity.FileSorszam = file.Sorszam;
                    entity.Id = id++;
                    entity.Index = index++;
                    entities.Add(entity);
                }
            }
            // Sorting happens after numbering, so Id and Index keep file and packet order, not
            // display order.
            entities.Sort(new IDBLogComparer());

            // Assigning a new collection notifies bindings through the dependency property.
            this.OCEntities = new ObservableCollection<RFIDReaderDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;

            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Private helpers

        private void LekerdezesAsync(List<UInt32> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate del =
                 new AsyncLekerdezesDelegate(this._lekerdezes);

            // Passing the delegate as the state lets the callback call EndInvoke on the same
            // instance.
            del.BeginInvoke(listEszkozId, fdt,
                new AsyncCallback(LekerdezesCallbackMethod), del);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName));
        }

        /// <summary>
        /// Runs on the worker thread. Send blocks that thread until the lambda finishes on the
        /// creating thread, where EndInvoke rethrows query errors for the catch and finally closes
        /// the progress bar.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    List<DBNaploFile2> entities = del.EndInvoke(result);
                    this._updateEntities(entities);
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
            _context.Send(cb, ar);
        }

        /// <summary>
        /// Runs on the worker thread. It times the repository query with Environment.TickCount,
        /// logs the start and the elapsed milliseconds at Sql level, and moves the progress bar to
        /// 50 once the files are loaded.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<UInt32> listEszkozId, FilterDateTime fdt)
        {
            int start = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS START"));
            EszkozKimutatasRepository repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBNaploFile2> entities1 = repo.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            Program.SetProgressBarValue(50);

            Program.Logger.AddLog(LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - start));
            return entities1;
        }
        #endregion
    }
}
