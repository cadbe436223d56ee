/*
 * Shows a device's log records in a grid, filtered by a date-time range and a multi-select list of
 * log types. The constructors set up the toolbar and the filter controls. A refresh event collects
 * the selected log types and starts the repository query through a delegate's BeginInvoke while a
 * progress bar is shown. When the query finishes, the callback returns to the
 * SynchronizationContext captured at construction, takes the result with EndInvoke, replaces
 * OCEntities and closes the progress bar in a finally block.
 */
using Babilon.Display.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs3NS;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    public class UCKimutatasKullancs3NSFejlesztoNaplo : UCGridViewKimutatas2
    {
        /// <summary>
        /// Captured from the constructing thread. The completion callback sends to it, so the
        /// control has to be created on the UI thread for the grid update to run there.
        /// </summary>
        protected SynchronizationContext _context;

        DeviceInformation _deviceInformation;

        private ColumnHeaderItem _chiDT, _chiLogTipus;
        
        /// <summary>
        /// Matches the repository's EszkozKimutatasKullancs3NSNaplo, so that method can be run
        /// through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate List<Kullancs3NSDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// Base setup that the public constructor chains to; it also subscribes refresh_OnClick to
        /// RefreshEvent.
        /// </summary>
        UCKimutatasKullancs3NSFejlesztoNaplo()
        {
            InitializeComponent();

            _ucName = "Eszköz napló ";

            _context = SynchronizationContext.Current;

            IsRefreshVisible = true;
            IsExportVisible = true;
            IsDataPagerVisible = false;
            IsTimeIntervalSelectorVisible = true;
            CBAutomaticRefreshFunctionId = DataSources.Instance.ProgramFunkcio.FejlesztoId;
            IsTabItemTablazatVisible = true;
            RefreshEvent += new RefreshEventHandler(refresh_OnClick);
        }

        public UCKimutatasKullancs3NSFejlesztoNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;
			initColumnHeader(DictColumnHeaderItem.Kullancs3NSDBNaploRekordListColumnHeaderItemFejleszto());       
        }
        
        /// <summary>
        /// Takes the date and log-type columns by their keys, which throws KeyNotFoundException if
        /// either is missing. The date filter control is bound to the same FilterDateTime object
        /// stored in _fdt, so the range edited there is the one refresh passes to the query.
        /// </summary>
        private void initColumnHeader(Dictionary<string,ColumnHeaderItem> _dictColumnHeaderItem)
        {
            ListColumnHeaderItem = _dictColumnHeaderItem;
            _chiDT = _dictColumnHeaderItem["Dátum idő"];
            _chiLogTipus = _dictColumnHeaderItem["Log tipus"];
            
            UCDateTimeFilter _ucdt = new UCDateTimeFilter()
            {
                DataContext = _chiDT.FilterDateTime,
            };
            wpFilter.Children.Add(_ucdt);
            _fdt = _chiDT.FilterDateTime;
            
            _chiLogTipus.MultiSelectComboBox.Width = 160;
            _chiLogTipus.MultiSelectComboBox.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(17);

            MyLabel _lblLogTipus = new MyLabel();
            _lblLogTipus.Content = String.Format("{0}: ", _chiLogTipus.LabelContent);

            MyStackPanel _stp = new MyStackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            _stp.Children.Add(_lblLogTipus);
            _stp.Children.Add(_chiLogTipus.MultiSelectComboBox);

            wpFilter.Children.Add(_stp);
        }

        /// <summary>
        /// An empty selection yields an empty type list. Only failures in starting the query are
        /// caught here; errors thrown by the query itself surface at EndInvoke in the callback.
        /// </summary>
        private void refresh_OnClick(object sender)
        {
            try
            {
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity ey in _chiLogTipus.MultiSelectComboBox.SelectedItems)
                {
                    listLogTipus.Add(ey.Tipus);
                }
                LekerdezesAsync(_deviceInformation.DBDevice.Id, _fdt, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refreshFilter", string.Format("Hiba az {0} lekérdezésekor!",_ucName), null);
            }
        }
        
        private void _updateEntities(List<Kullancs3NSDBNaploRekord> entities)
        {
        	OCEntities = new ObservableCollection<object>(entities);
        }

        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            EszkozKimutatasRepository _bkr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_bkr.EszkozKimutatasKullancs3NSNaplo);
            AsyncCallback completedCallback = new AsyncCallback(LekerdezesCallbackMethod);		
            // The delegate itself is passed as the async state so the callback can retrieve it and
            // call EndInvoke.
            worker.BeginInvoke(eszkozId, filter, listLogTipus, completedCallback, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...",_ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the worker's completion thread. The body is sent to the UI context, and Send
            // blocks until it has run. The finally closes the progress bar opened in
            // LekerdezesAsync whether the query succeeded or threw.
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = o as IAsyncResult;
                    AsyncLekerdezesDelegate del = result.AsyncState as AsyncLekerdezesDelegate;

                    // EndInvoke returns the list or rethrows the exception raised in the
                    // repository call.
                    List<Kullancs3NSDBNaploRekord> _entities = del.EndInvoke(result);
                    _updateEntities(_entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!",_ucName), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }
    }
}
