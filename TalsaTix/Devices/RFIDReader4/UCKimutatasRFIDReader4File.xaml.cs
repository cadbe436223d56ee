/*
 * A WPF control that shows a device's log records, decoded from the raw log files stored for it
 * within a date range, with CSV export. Refresh starts _lekerdezes on a worker thread through a
 * delegate's BeginInvoke. The callback then marshals back to the captured UI context and hands the
 * file list to _updateEntities. That method unpacks every undamaged file into records, numbers
 * them, sorts them and replaces OCEntities with the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDReader4File.xaml
    /// </summary>
    public partial class UCKimutatasRFIDReader4File : UserControl
    {

        #region AsyncLekerdezes

        /// <summary>
        /// Wraps _lekerdezes so it can run asynchronously; its result is the list of stored files,
        /// not yet decoded into records.
        /// </summary>
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);

        #endregion

        #region DependencyProperies
        /// <summary>
        /// The metadata default is one collection created at registration and shared by all
        /// instances until OCEntities is assigned.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReader4DBNaploRekord>),
                                                                                                    typeof(UCKimutatasRFIDReader4File), new PropertyMetadata(new ObservableCollection<RFIDReader4DBNaploRekord>()));



        #endregion

        #region Fields
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for
        /// callbacks to arrive there.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        private RFIDReader4DBNaploRekord _lastRekord;
        private String _script;


        #endregion


        public UCKimutatasRFIDReader4File()
        {
            InitializeComponent();
            _ucName = "eszköz napló file alapján";
            _context = SynchronizationContext.Current;

        }

        public UCKimutatasRFIDReader4File(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }


        #region Propeties
        public ObservableCollection<RFIDReader4DBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReader4DBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
		{ 
			get { return dts.FilterDateTime; } 
		}
        #endregion


        public void Init()
        {
            OCEntities.Clear();
            
            dts.SelectToday();
        }

        /// <summary>
        /// Torli a lekerdezett elemeket
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dts.RefreshDateTimeFilter();
                // Reads _deviceInformation.DBDevice.Id directly, so with the parameterless
                // constructor refresh throws and the catch reports it; the query takes a list,
                // which here holds this one device.
                LekerdezesAsync(new List<uint>() { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Skips files with a nonzero Serult. Id counts from 1 across all files, Index restarts at
        /// 1 in each file, and FileSorszam records the source file; for example, files of 3 and 2
        /// records give Ids 1 to 5 and Indexes 1, 2, 3, 1, 2. Numbering happens before the sort, so
        /// Ids follow the order the files arrived in, not the display order.
        /// </summary>
        private void _updateEntities(List<DBNaploFile2> list)
        {
            List<RFIDReader4DBNaploRekord> entities = new List<RFIDReader4DBNaploRekord>();
            uint id = 1;

            foreach (var item in list)
            {
                if (item.Serult == 0)
                {
                    int index = 1;
                    LogFileWithFileId log = new LogFileWithFileId();
                    // The static FileAdatKibontasWithFileId call runs on the log after FromBytes
                    // has loaded it and before BaseLogArray is enumerated.
                    log.FromBytes(item.Adat);
                    LogFileWithFileId.FileAdatKibontasWithFileId(log);
                    foreach (var data in log.BaseLogArray)
                    {
                        RFIDReader4DBNaploRekord dbnr = new RFIDReader4DBNaploRekord(data);
                        dbnr.FileSorszam = item.Sorszam;
                        dbnr.Id = id++;
                        dbnr.Index = index++;
                        entities.Add(dbnr);
                    }
                }

            }

            // Sorting happens after all files are merged, so IDBLogComparer orders records across
            // files, not just within each one.
            entities.Sort(new TalsaTix.Interfaces.IDBLogComparer());
            OCEntities = new ObservableCollection<RFIDReader4DBNaploRekord>(entities);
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
            TabControl tbc = sender as TabControl;
            if (tbc == null) return;

            foreach (MyImageTabItem ti in tbc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }





        #region AsyncMethods

        /// <summary>
        /// The progress bar opens after BeginInvoke; the callback closes it in its finally block
        /// whatever the outcome.
        /// </summary>
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);
            del.BeginInvoke(listEszkozId, fdt, new AsyncCallback(LekerdezesCallbackMethod), del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread; Send blocks it until the UI thread runs the lambda, where
        /// EndInvoke rethrows any query exception into the catch.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = (o) =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBNaploFile2> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(cb, ar);


        }

        /// <summary>
        /// Runs on the worker thread started by LekerdezesAsync. It logs start and end at Sql level
        /// with the elapsed milliseconds from Environment.TickCount (a start of 1000 and an end of
        /// 1450 logs 450), and sets the progress bar to 50 once the file list has arrived.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            int time = Environment.TickCount;
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));
            EszkozKimutatasRepository dr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBNaploFile2> list = dr.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");
            Program.SetProgressBarValue(50);
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - time));
            return list;
        }

        #endregion



    }
}
