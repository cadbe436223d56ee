/*
 * Provides an editor window with one tab per parking-space-monitor device, each showing the
 * device's area picture with the measuring modules of its zone controllers placed on it. Tabs are
 * built once when the window loads. When the window closes, module positions from every tab and
 * any changed backgrounds are gathered and written to the database through an asynchronous
 * delegate call while a progress bar is shown. The constructor captures the UI thread's
 * SynchronizationContext. The completion callback and the in-memory position refresh are both sent
 * back through it, so the progress bar is closed and the shared module provider is updated on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;

using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.ParkolohelyFigyelo;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowEditTabloParkolo.xaml
    /// </summary>
    public partial class WindowEditTabloParkolo : MyMemoryWindow
    {
        #region Publikus metódusok, tulajdonságok

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public WindowEditTabloParkolo(SettingsWindow settings): base(settings)
        {
            InitializeComponent();
            // Captured here because the constructor runs on the UI thread; _saveCallbackMethod and
            // the refresh step in _save run on other threads and use it to get back.
            _context = SynchronizationContext.Current;

            Loaded += WindowEditTabloParkolo_Loaded;
            Closed += WindowEditTabloParkolo_Closed;

            ListUCPF = new List<UCEditTabloParkolohelyFigyelo>();
            _listMenuItem = new Dictionary<uint, MyTabItem>();
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public List<UCEditTabloParkolohelyFigyelo> ListUCPF
        {
            get { return _listUCPF; }
            set
            {
                if (_listUCPF != value)
                    _listUCPF = value;
            }
        }

        #endregion

        #region Protektív metódusok, tulajdonságok, események

        protected void Init(SettingsWindow settings)
        {
            base.LoadSettings(settings);
        }

        #endregion

        #region Private metódusok, tulajdonságok, események

        private void WindowEditTabloParkolo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first makes _init run only once, even if Loaded is raised again.
                Loaded -= WindowEditTabloParkolo_Loaded;
                _init();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowEditTabloParkolo_Loaded", "Hiba a parkoló tabló szerkesztő ablak megnyitásakor", null);
                // Close still raises Closed, so _saveAsync runs over whatever tabs were built
                // before the exception.
                Close();
            }
        }

        private void WindowEditTabloParkolo_Closed(object sender, EventArgs e)
        {
            _saveAsync();
        }

        private void _init()
        {
            var listParkolo = DataSources.Instance.GetAzonosTipusuEszkozok(DBEszkozTipus.PARKOLOHELY_FIGYELO.Id);

            foreach (var item in listParkolo)
            {
                var paramParkolo = _repoBeallitasok.BeallitasokLekerdezes(item) as ParkolohelyFigyeloParameters;
                var listZonaVezerloId = paramParkolo.GetAllZonaVezerloId();
                var listMeroModul = new List<DBMeroModul>();
                var listMeroModulWithPosition = new List<DBMeroModul>();

                // A module belongs to this device when its Eszkoz.Id is among the device's zone
                // controller ids, so a module matching two devices appears in both tabs.
                foreach (var meroModul in DBMeroModulProvider.Instance.GetOsszesMeroModul().OC)
                {
                    if (listZonaVezerloId.Contains(meroModul.Eszkoz.Id))
                    {
                        listMeroModul.Add(meroModul.Copy());

                        // A coordinate of -1 marks an unplaced module: (0, 0) counts as
                        // positioned, (-1, 5) does not. Copy() is called separately for each list,
                        // so the two lists never hold the same returned object.
                        if (meroModul.ShapeRectangle.X > -1 && meroModul.ShapeRectangle.Y > -1)
                            listMeroModulWithPosition.Add(meroModul.Copy());
                    }
                }

                var repoTerulet = new TeruletRepository(DataSources.Instance.CreateRepositoryInfo());
                var bmpBackground = ImageProcessing.ConvertByteArrayToBitmap(repoTerulet.TeruletKepLekerdezesParkolohelyFigyelohoz(item.Id, ParkolohelyFigyeloParameterName.TERULET_ID.ToString()));
                var uCPF = new UCEditTabloParkolohelyFigyelo(item);

                uCPF.SetBackground(bmpBackground);
                // InitDataSource receives every matching module, while Init receives only the
                // placed ones.
                uCPF.InitDataSource(listMeroModul);
                //csak azokat az eszközöket adjuk át amik pozícionálva vannak
                uCPF.Init(listMeroModulWithPosition);
                ListUCPF.Add(uCPF);
                var tabItem = new MyTabItem();
                tabItem.Header = item.Nev;
                tabItem.Content = uCPF;
                tc.Items.Add(tabItem);
                // Keyed by device Id; Dictionary.Add throws on a second device with the same Id,
                // which the Loaded handler then reports before closing.
                _listMenuItem.Add(item.Id, tabItem);
            }

            foreach (var item in _listMenuItem.Values)
            {
                // With a single device its tab is collapsed and selected, so its editor shows
                // without a tab header. With three devices all three headers are visible. With
                // none the loop does nothing.
                if (listParkolo.Count <= 1)
                {
                    item.Visibility = Visibility.Collapsed;
                    item.IsSelected = true;
                }
                else
                    item.Visibility = Visibility.Visible;
            }
        }

        private void _saveAsync()
        {
            try
            {
                // If a module Id comes from several tabs, the entry from the later tab in ListUCPF
                // wins. For example, module 7 in tab A and then tab B is saved with B's position.
                var dictMeroModul = new Dictionary<uint, DBMeroModul>();
                var dictBackground = new Dictionary<DBDevice, Bitmap>();

                foreach (var uCPF in ListUCPF)
                {
                    foreach (var mm in uCPF.GetAllMeroModul())
                    {
                        if (!dictMeroModul.ContainsKey(mm.Id))
                            dictMeroModul.Add(mm.Id, mm);
                        else
                            dictMeroModul[mm.Id] = mm;
                    }

                    // Only changed backgrounds are passed on, so _save rewrites only those areas'
                    // pictures.
                    if (uCPF.IsBackgroundImageChanged)
                    {
                        dictBackground.Add(uCPF.ParkolohelyFigyelo, uCPF.Bitmap);
                    }
                }

                var result = new AsyncSaveMeroModulsDelegate(_save);
                // BeginInvoke runs _save off the UI thread and passes the delegate itself as the
                // state, so the callback can call EndInvoke on it. The progress bar is shown right
                // after the call starts.
                result.BeginInvoke(dictMeroModul.Values.ToList(), dictBackground, new AsyncCallback(_saveCallbackMethod), result);
                Program.ShowProgressBar("Mérő modul pozíciók mentése...", 100, true, "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_saveAsync", "Hiba a mérőmodul pozíciók mentésekor!", null);
            }
        }

        private void _saveCallbackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker's thread, so EndInvoke and CloseProgressBar are sent
            // to the UI thread. EndInvoke rethrows any exception _save threw, and finally closes
            // the progress bar whether the save succeeded or not.
            SendOrPostCallback method = (o) =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    var del = (AsyncSaveMeroModulsDelegate)result.AsyncState;
                    del.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "_saveCallbackMethod", "Hiba a mérőmodul pozíciók mentésekor!", null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the calling thread until the UI thread has run the lambda.
            _context.Send(method, ar);
        }

        private void _save(List<DBMeroModul> listEntity, Dictionary<DBDevice, Bitmap> dictBackground)
        {
            try
            {
                var repoMeroModul = new MeroModulRepository(DataSources.Instance.CreateRepositoryInfo());
                repoMeroModul.MeroModulokPozicioFrissites(listEntity);

                // A tab's background is the picture of its device's area (TERULET_ID), where _init
                // reads it from, so a changed background is stored as that area's picture.
                var repoTerulet = new TeruletRepository(DataSources.Instance.CreateRepositoryInfo());
                foreach (var item in dictBackground)
                {
                    var paramParkolo = _repoBeallitasok.BeallitasokLekerdezes(item.Key) as ParkolohelyFigyeloParameters;
                    // The TERULET_ID parameter's numeric value selects the area from
                    // TeruletOsszesLekerdezes's result. A copy then gets the new bitmap and its
                    // byte form, and TeruletFrissites receives both the old and new versions.
                    var terulet = repoTerulet.TeruletOsszesLekerdezes()[(int)((TalsaTix.Devices.ParameterNumber)paramParkolo[ParkolohelyFigyeloParameterName.TERULET_ID]).GetValue()];
                    var teruletUj = terulet.Copy();
                    teruletUj.KepBitmap = item.Value;
                    teruletUj.SetKepBytesFromKepBitmap();
                    repoTerulet.TeruletFrissites(terulet, teruletUj);
                }

                // After the database writes, the provider's module objects are updated on the UI
                // thread through RefreshPosition, and Ids the provider does not return are
                // skipped. A failure here shuts the application down instead of reaching the
                // callback.
                SendOrPostCallback method = (list) =>
                {
                    try
                    {
                        var listE = list as List<DBMeroModul>;

                        foreach (DBMeroModul mmE in listE)
                        {
                            var source = DBMeroModulProvider.Instance.GetMeroModul(mmE.Id);

                            if (source != null)
                                source.RefreshPosition(mmE);
                        }

                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBoxAndShutdown(ex, "_save(főszál)", "Hiba a mérőmodulok pozíciójának frissítésekor!");
                    }
                };

                _context.Send(method, listEntity);
            }
            catch (Exception ex)
            {
                // Errors in the background part are logged and rethrown, so EndInvoke in the callback
                // reports them to the user on the UI thread.
                Program.LogException(ex, "_save", "Hiba a mérőmodul pozíciók mentésekor!");
                throw;
            }
        }

        #endregion

        #region Változók

        /// <summary>
        /// Signature of _save, used with BeginInvoke/EndInvoke to run the save asynchronously.
        /// </summary>
        public delegate void AsyncSaveMeroModulsDelegate(List<DBMeroModul> listEntity, Dictionary<DBDevice, Bitmap> dictBackground);

        private SynchronizationContext _context;
        private List<UCEditTabloParkolohelyFigyelo> _listUCPF;
        /// <summary>
        /// Maps each device Id to its tab; after building, every tab's visibility is set from it.
        /// </summary>
        private Dictionary<uint, MyTabItem> _listMenuItem;
        /// <summary>
        /// Created once in the constructor and used both on the UI thread in _init and on the
        /// worker thread in _save.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;

        #endregion
    }
}
