/*
 * A WPF user control that loads the stored log files of one device for a chosen date range,
 * unpacks every undamaged file into individual log records and shows them in a grid that can be
 * exported to CSV. A refresh click runs the database query on a worker thread through a delegate's
 * BeginInvoke and shows a progress bar. The completion callback switches back to the captured UI
 * synchronization context, unpacks the files, replaces the bound collection and closes the
 * progress bar. Refreshing reads the device id from the DeviceInformation given to the second
 * constructor, so that constructor must have been used first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TalsaTix.DatabaseManager.Entities;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using Babilon.Display.Controls;
using System.Windows.Controls.Primitives;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Interaction logic for UCKimutatasPatrolFile.xaml
    /// </summary>
    public partial class UCKimutatasPatrolFile : UserControl
    {
        private System.Threading.SynchronizationContext _context;

        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        protected string _ucName = "";
        PatrolDBNaploRekord _lastRekord;
        private string _script;

        public UCKimutatasPatrolFile()
        {
            InitializeComponent();

            _ucName = "eszköz napló file alapján";
            // Captured on the creating thread so that LekerdezesCallbackMethod can run its UI work
            // back on that thread.
            _context = System.Threading.SynchronizationContext.Current;
        }

        public UCKimutatasPatrolFile(DeviceInformation di):this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        public ObservableCollection<PatrolDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<PatrolDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// The default value is one collection object shared by every instance of this control
        /// until _updateEntities assigns a fresh collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<PatrolDBNaploRekord>), typeof(UCKimutatasPatrolFile),
                new PropertyMetadata(new ObservableCollection<PatrolDBNaploRekord>()));


        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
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
                //vezérlő változása miatt a dátum pozicionáló frissítése
                dts.RefreshDateTimeFilter();
                // The query takes a list of device ids, but here it only ever holds this control's
                // one device.
                LekerdezesAsync(new List<uint>() { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        void _updateEntities(List<DBNaploFile2> list)
        {
            List<PatrolDBNaploRekord> liTmp = new List<PatrolDBNaploRekord>();

            // The id keeps counting across all files, so each record's Id is unique, while index
            // restarts at 1 for every file; two files of 3 and 2 records get Ids 1 to 5 and
            // Indexes 1,2,3,1,2.
            uint id = 1;
            foreach (DBNaploFile2 dbnf in list)
            {
                // Files with a nonzero Serult are skipped entirely and use up no ids.
                if (dbnf.Serult == 0)
                {
                    int index = 1;
                    var lff = new LogFileWithFileId();

                    lff.FromBytes(dbnf.Adat);
                    LogFileWithFileId.FileAdatKibontasWithFileId(lff, false);
                    foreach (BaseLogPacket alog in lff.BaseLogArray)
                    {
                        var rekord = new PatrolDBNaploRekord(alog);
                        rekord.FileSorszam = dbnf.Sorszam;
                        rekord.Id = id++;
                        rekord.Index = index++;
                        liTmp.Add(rekord);
                    }
                }
            }

            // Records from all files are merged and sorted together, then wrapped in a new
            // collection so that setting the dependency property notifies the grid binding.
            liTmp.Sort(new TalsaTix.Interfaces.IDBLogComparer());
            OCEntities = new ObservableCollection<PatrolDBNaploRekord>(liTmp);
        }

        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {

                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tctrl = sender as TabControl;
            if (tctrl == null) return;

            // The foreach casts each item, so every tab item must be a MyImageTabItem or an
            // InvalidCastException is thrown.
            foreach (MyImageTabItem tabItem in tctrl.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem iti = ti as MyImageTabItem;
            iti.ChangeImage();
        }
        #region lekérdezés
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            var cbmethod = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is passed as the state object so the callback can get it back
            // and call EndInvoke on it.
            cbmethod.BeginInvoke(listEszkozId, fdt, new AsyncCallback(LekerdezesCallbackMethod), cbmethod);
            // The progress bar stays open until the callback's finally block closes it, whether
            // the query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // _context because we are working in wf
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult aresult = (IAsyncResult)o;

                    AsyncLekerdezesDelegate dlg = (AsyncLekerdezesDelegate)aresult.AsyncState;
                    // EndInvoke returns the query result or rethrows any exception thrown in
                    // _lekerdezes, which the catch below then reports.
                    List<DBNaploFile2> list = dlg.EndInvoke(aresult);

                    _updateEntities(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has finished running the callback.
            _context.Send(callback, ar);
        }

        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            int t1 = Environment.TickCount;

            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));

            EszkozKimutatasRepository repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            var dl = repo.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");

            // Called from the worker thread once the query has returned, halfway through the
            // overall progress.
            Program.SetProgressBarValue(50);

            // Elapsed milliseconds come from the difference of two TickCount readings.
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - t1));
            return dl;
        }
        #endregion
    }

}
