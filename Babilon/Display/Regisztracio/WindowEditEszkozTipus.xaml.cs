/*
 * Backs a WPF dialog that edits a DBEszkozTipus bound through the Entity dependency property, with
 * four list properties whose defaults come from AData. Saving checks the name field, then hands
 * Entity to the repository's EszkozTipusFrissites on a thread-pool thread through the delegate's
 * BeginInvoke while a progress bar is shown. The completion callback marshals back through the
 * SynchronizationContext captured at construction, stores the repository response in the shared _r
 * field and closes the progress bar. save_OnClick reads _r to choose between an error box and
 * DialogResult true, and a wheel handler on lv scrolls sv until the window closes.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditEszkozTipus
    {
        /// <summary>
        /// Used as the log source and inside progress and error texts.
        /// </summary>
        private const string WINDOW_NAME = "Eszköz tipus";
        /// <summary>
        /// Matches the signature of the repository's EszkozTipusFrissites, so that method can be
        /// wrapped and run with BeginInvoke/EndInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBEszkozTipus entity);

        #region Fields

        /// <summary>
        /// Set once by the public constructor; it picks the title and whether saving sends an
        /// update.
        /// </summary>
        private bool _isEditing;
        protected EszkozTipusRepository _repoEszkozTipus;

        #endregion

        #region DependencyProperty

        /// <summary>
        /// No default value, so Entity stays null until it is set, and the save and checkbox
        /// handlers dereference it.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBEszkozTipus), typeof(WindowEditEszkozTipus));

        /// <summary>
        /// The default list is fetched once, when the static field is initialized, and that single
        /// instance is shared by every window that never sets its own list; the next three
        /// properties work the same way.
        /// </summary>
        public static readonly DependencyProperty DataDatabaseTypeListProperty =
           DependencyProperty.Register("DataDatabaseTypeList", typeof(System.Collections.Generic.IEnumerable<DataDatabaseTypes>), typeof(WindowEditEszkozTipus), new PropertyMetadata(AData.GetDataDatabaseTypes()));

        public static readonly DependencyProperty DataCommunicationTypeListProperty =
            DependencyProperty.Register("DataCommunicationTypeList", typeof(System.Collections.Generic.IEnumerable<DataCommunicationTypes>), typeof(WindowEditEszkozTipus), new PropertyMetadata(AData.GetDataCommunicationTypes()));

        public static readonly DependencyProperty DataValueTypeListProperty =
            DependencyProperty.Register("DataValueTypeList", typeof(System.Collections.Generic.IEnumerable<DataValueTypes>), typeof(WindowEditEszkozTipus), new PropertyMetadata(AData.GetDataValueTypes()));

        public static readonly DependencyProperty DataConversionTypeListProperty =
           DependencyProperty.Register("DataConversionTypeList", typeof(System.Collections.Generic.IEnumerable<DataConversionTypes>), typeof(WindowEditEszkozTipus), new PropertyMetadata(AData.GetDataConversionTypes()));

        #endregion

        #region Inicializálás

        /// <summary>
        /// Latest repository response; until a callback stores one, it holds the state set by
        /// SetCommunicationError.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Context of the thread that constructs the window; the worker callback sends its work
        /// back to it.
        /// </summary>
        private readonly System.Threading.SynchronizationContext _context;
        /// <summary>
        /// Shared setup that runs before the public constructor body, so the repository, _r and the
        /// Closed handler exist before InitializeComponent loads the markup.
        /// </summary>
        private WindowEditEszkozTipus()
        {
            _context = System.Threading.SynchronizationContext.Current;
            OriginalEntity = new DBEszkozTipus();
            this.Closed += WindowEditEszkozTipus_Closed;
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoEszkozTipus = new EszkozTipusRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// _isEditing is set before InitializeComponent, so anything the markup triggers while
        /// loading already sees the mode.
        /// </summary>
        public WindowEditEszkozTipus(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            this.InitializeComponent();
            if (IsEditing) Title = "Eszköz tipus adatainak szerkesztése";
            else Title = "Új eszköz tipus felvétele";
        }

        #endregion

        #region Property

        public DBEszkozTipus Entity
        {
            get { return (DBEszkozTipus)this.GetValue(EntityProperty); }
            set { this.SetValue(EntityProperty, value); }
        }

        public System.Collections.Generic.IEnumerable<DataDatabaseTypes> DataDatabaseTypeList
        {
            get { return (System.Collections.Generic.IEnumerable<DataDatabaseTypes>)this.GetValue(DataDatabaseTypeListProperty); }
            set { this.SetValue(DataDatabaseTypeListProperty, value); }
        }

        public System.Collections.Generic.IEnumerable<DataCommunicationTypes> DataCommunicationTypeList
        {
            get { return (System.Collections.Generic.IEnumerable<DataCommunicationTypes>)this.GetValue(DataCommunicationTypeListProperty); }
            set { this.SetValue(DataCommunicationTypeListProperty, value); }
        }

        public System.Collections.Generic.IEnumerable<DataValueTypes> DataValueTypeList
        {
            get { return (System.Collections.Generic.IEnumerable<DataValueTypes>)this.GetValue(DataValueTypeListProperty); }
            set { this.SetValue(DataValueTypeListProperty, value); }
        }

        public System.Collections.Generic.IEnumerable<DataConversionTypes> DataConversionTypeList
        {
            get { return (System.Collections.Generic.IEnumerable<DataConversionTypes>)this.GetValue(DataConversionTypeListProperty); }
            set { this.SetValue(DataConversionTypeListProperty, value); }
        }

        public DBEszkozTipus OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion


        private void WindowEditEszkozTipus_Closed(object sender, EventArgs e)
        {
            // Detaches the handler that sv_Loaded attached; delegates compare by target and
            // method, so the new delegate instance still matches it.
            lv.RemoveHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(sv_MouseWheelHandler));
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the name is checked, and any non-empty text, even whitespace, passes.
            string validationMessage = null;
            if (string.IsNullOrEmpty(tbNev.Text)) validationMessage = "Kérem írjon be eszköz nevet!";

            if (!string.IsNullOrEmpty(validationMessage))
            {
                TalsaTix.WPF.Windows.MessageBoxWindow.Show(
                    validationMessage,
                    "Hiányzó adat!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation
                );
            }
            else if (IsEditing)
            {
                #region Update

                try
                {
                    FrissitesAsync(Entity);
                    // _r is read right after FrissitesAsync returns: an Error above zero shows its
                    // message and keeps the dialog open, anything else logs the save and closes
                    // with DialogResult true.
                    if (_r.Error > 0)
                    {
                        TalsaTix.WPF.Windows.MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} mentese. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                        this.DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    // The dialog stays open and the exception is logged and shown.
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME), null);
                }
                #endregion

            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                throw new NotImplementedException("TILOS!!");
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "Button_Click", String.Format("Hiba az oszlop létrehozásakor!"), null);
            }
        }

        private void cbIsMeasureable_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the flag on every item in DictDatas; the Unchecked handler clears it the same
            // way, so the box switches all items at once.
            foreach (AData data in Entity.DataList.DictDatas)
            {
                data.IsMeasureable = true;
            }
        }

        private void cbIsMeasureable_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (AData data in Entity.DataList.DictDatas)
            {
                data.IsMeasureable = false;
            }
        }

        private void cbIsChartable_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void cbIsChartable_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void sv_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true as the last argument makes the handler run even for wheel events that
            // lv has already marked handled.
            lv.AddHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(sv_MouseWheelHandler), true);
        }

        void sv_MouseWheelHandler(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is only registered for MouseWheelEvent.
            var mea = (MouseWheelEventArgs)e;

            double distance = mea.Delta;
            double svOffset = sv.VerticalOffset;
            // Subtracting Delta scrolls up for positive values: offset 300 with Delta 120 moves to
            // 180, and Delta -120 moves to 420.
            sv.ScrollToVerticalOffset(svOffset - distance);
        }

        #region Eszköztípus szerkesztése

        private void FrissitesAsync(DBEszkozTipus entity)
        {
            // BeginInvoke runs EszkozTipusFrissites on a thread-pool thread and returns at once;
            // the delegate is passed as state so the callback can call EndInvoke on it.
            var worker = new AsyncEszkozFrissitesDelegate(_repoEszkozTipus.EszkozTipusFrissites);
            var task = worker.BeginInvoke(entity, FrissitesCallbackMethod, worker);
            // The progress bar opens after the call has started; FrissitesCallbackMethod closes
            // it.
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false);
        }
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            // Called on a thread-pool thread; the work is wrapped so it runs on the captured
            // context instead.
            var worker = new System.Threading.SendOrPostCallback(o =>
            {
                try
                {
                    var result = (IAsyncResult)o;
                    var worker2 = (AsyncEszkozFrissitesDelegate)result.AsyncState;
                    // EndInvoke returns the response or rethrows what EszkozTipusFrissites threw;
                    // on an exception _r keeps its earlier value and the error is only logged.
                    _r = worker2.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    // In finally so the progress bar closes whether or not EndInvoke failed.
                    Program.CloseProgressBar();
                }
            });
            // Send blocks this worker thread until the body has run on the context's thread.
            _context.Send(worker, ar);
        }
        #endregion

    }
}
