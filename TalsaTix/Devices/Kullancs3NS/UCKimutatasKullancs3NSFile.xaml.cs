/*
 * A WPF control that lists the records of a device's Kullancs3NS log files for a chosen date
 * range. A refresh click updates the date filter and runs the database query on a worker thread
 * through the delegate's BeginInvoke. The callback moves back to the UI thread through the
 * captured SynchronizationContext, where _updateEntities unpacks each undamaged file, numbers and
 * sorts its records, and replaces OCEntities. A progress bar is shown when the query starts and
 * closed in the callback's finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.Kullancs3NS
{
    public partial class UCKimutatasKullancs3NSFile
    {
        public delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime fdt);

        /// <summary>
        /// The default collection instance in the metadata is shared by every control until
        /// OCEntities is assigned a new one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty OCEntitiesProperty =
            System.Windows.DependencyProperty.Register("OCEntities",
                                                       typeof(ObservableCollection<Kullancs3NSDBNaploRekord>), typeof(UCKimutatasKullancs3NSFile), new System.Windows.PropertyMetadata(new ObservableCollection<Kullancs3NSDBNaploRekord>()));

        private readonly SynchronizationContext _context;

        protected TalsaTix.DatabaseManager.Entities.DeviceInformation _deviceInformation;
        protected string _ucName = "";
        protected DBDevice _device;

        public UCKimutatasKullancs3NSFile()
        {
            InitializeComponent();
            _ucName = "eszköz napló file alapján";

            // The control must be built on the UI thread so that this context exists for
            // LekerdezesCallbackMethod.
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Refreshing needs this constructor, because refresh_OnClick reads the device id from
        /// _deviceInformation.
        /// </summary>
        public UCKimutatasKullancs3NSFile(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
        }

        public ObservableCollection<Kullancs3NSDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<Kullancs3NSDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT => dts.FilterDateTime;

        public void Init()
        {
            OCEntities.Clear();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void refresh_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The filter is refreshed first, so FDT below reflects the current selection.
                dts.RefreshDateTimeFilter();

                LekerdezesAsync(new List<uint> { _deviceInformation.DBDevice.Id }, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        public void _updateEntities(List<DBNaploFile2> list)
        {
            var ocm = new List<Kullancs3NSDBNaploRekord>();
            // id runs across all files, while i restarts per file. Example: files with 3 and 2
            // records give Ids 1 to 5 and Indexes 1, 2, 3, 1, 2.
            uint id = 1;

            foreach (var file in list)
            {
                // Damaged files, those with a nonzero Serult, are left out entirely.
                if (file.Serult != 0) continue;

                int i = 1;
                var log = new LogFileWithFileId();
                log.FromBytes(file.Adat);
                // The file is decoded in two steps before BaseLogArray is read.
                LogFileWithFileId.FileAdatKibontasWithFileId(log);

                foreach (BaseLogPacket block in log.BaseLogArray)
                {
                    var row = new Kullancs3NSDBNaploRekord(block);
                    row.FileSorszam = file.Sorszam;
                    row.Id = id++;
                    row.Index = i++;
                    ocm.Add(row);
                }
            }

            // The sort comes after numbering, so Id and Index keep the file order, not the sorted
            // order.
            ocm.Sort(new IDBLogComparer());
            // A new collection is assigned rather than the old one refilled, so bindings receive
            // the new property value.
            OCEntities = new ObservableCollection<Kullancs3NSDBNaploRekord>(ocm);
        }

        private void export_OnClick(object sender, System.Windows.RoutedEventArgs e)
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

        private void tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.TabControl tc = sender as System.Windows.Controls.TabControl;
            if (tc == null)
                return;

            // Every tab must be a MyImageTabItem; the foreach cast throws on any other item.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(System.Windows.Controls.TabItem ti)
        {
            var mti = ti as MyImageTabItem;
            mti.ChangeImage();
        }

        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime fdt)
        {
            AsyncLekerdezesDelegate adc = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the state so the callback can call EndInvoke on it; errors
            // from _lekerdezes surface there.
            adc.BeginInvoke(listEszkozId, fdt, LekerdezesCallbackMethod, adc);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate (object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBNaploFile2> list = del.EndInvoke(result);
                    _updateEntities(list);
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

            // Send blocks the worker thread until the UI thread has run the callback.
            _context.Send(callback, ar);
        }

        private List<DBNaploFile2> _lekerdezes(List<uint> listEszkozId, FilterDateTime fdt)
        {
            int tick = Environment.TickCount;
            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));
            var er = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            // The results are ordered by the DATUM_IDO column.
            var res = er.EszkozKimutatasNaploFile(listEszkozId, fdt, "DATUM_IDO");
            // Called from the worker thread, halfway through, before the UI update runs.
            Program.SetProgressBarValue(50);
            Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - tick));
            return res;
        }
    }
}
