/*
 * Provides a WPF settings window for a single device or for a group of devices. The constructor
 * captures the UI SynchronizationContext. When the window loads, it starts a background query with
 * BeginInvoke and shows a progress bar. Each callback uses Send to run on the UI context, where it
 * calls EndInvoke, reports any exception and closes the progress bar. The query fills the original
 * parameter sets and then their working copies. Subclasses build the pages in _load using the add
 * helpers. On OK, the working copies are compared with the originals by DBName, and only the
 * changed parameters are saved, again in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Xml;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowEszkozBeallitas.xaml
    /// </summary>
    public abstract partial class WindowEszkozBeallitasBase : MyScaleWindow, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Appears in the progress bar texts and the error messages of the query and save
        /// callbacks.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";
        /// <summary>
        /// Captured in the constructor on the creating thread; each callback uses Send, which waits
        /// until the UI code has run before the worker thread continues.
        /// </summary>
        protected SynchronizationContext _context;

        /// <summary>
        /// The four delegates below match the signatures of _eszkozCsoportBeallitasokLekerdezes,
        /// _lekerdezes, _mentes and _mentesCsoportosan, so those methods can be started with
        /// BeginInvoke and finished with EndInvoke.
        /// </summary>
        public delegate void AsyncEszkozCsoportBeallitasokDelegate(List<DBDevice> listDI);
        public delegate void AsyncLekerdezesDelegate(DBDevice eszkoz);
        public delegate void AsyncMentesDelegate(UInt32 eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters);
        public delegate void AsyncMentesCsoportosanDelegate(Dictionary<int, DBDevice> dictEszkoz, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC);

        #region Members
        #region Members
        /// <summary>
        /// Set to true only by the single-device constructor; it selects the query path, the save
        /// path, whether export runs and whether notification rows are added.
        /// </summary>
        protected Boolean _isSingle = false;
        protected DeviceInformation _deviceInformation;                                 //eszközcsoport esetén, ha tartozik deviceinformation esetén null
        /// <summary>
        /// Filled only by the list constructor and keyed by device Id; ToDictionary throws if two
        /// entries share an Id.
        /// </summary>
        protected Dictionary<UInt32, DeviceInformation> _dictDeviceInformation;
        /// <summary>
        /// Keyed by the device Id cast to int. In single mode it holds exactly one entry, so
        /// First() is that device.
        /// </summary>
        private Dictionary<int, DBDevice> _dictEszkoz;
        /// <summary>
        /// Receives the current user's notification settings from _lekerdezes.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;
        /// <summary>
        /// Both repositories are built in the constructor, each with its own repository info from
        /// DataSources.
        /// </summary>
        protected BeallitasokRepository _repoBeallitasok;
        protected BeallitasokPCRepository _repoBeallitasokPC;
        
        #endregion
        #region Properties

        /// <summary>
        /// Values as loaded; OK compares the working copy against these by DBName. They are
        /// assigned on the worker thread during the query.
        /// </summary>
        public AParameters OriginalParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Working copy produced by Copy() from OriginalParameters; import writes into it, and OK
        /// reads changes from it.
        /// </summary>
        public AParameters Parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// PC-side counterpart of OriginalParameters, set by the same query methods.
        /// </summary>
        public ParametersPC OriginalParametersPC
        {
            get;
            private set;
        }

        /// <summary>
        /// Working copy of OriginalParametersPC, handled the same way as Parameters.
        /// </summary>
        public ParametersPC ParametersPC
        {
            get;
            private set;
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Both public constructors chain here, so the size, the XAML components, the captured
        /// context, the event hooks and both repositories exist before any device data is stored.
        /// </summary>
        private WindowEszkozBeallitasBase()
        {
            DesiredWidth = 760;
            DesiredHeight = 420;
            InitSize();
            InitializeComponent();

            _context = SynchronizationContext.Current;
            _dictEszkoz = new Dictionary<int, DBDevice>();

            Loaded += this.WindowEszkozBeallitasBase_Loaded;
            Closing += WindowEszkozBeallitasBase_Closing;

            tviFejleszto.Selected += tviFejleszto_Selected;
            tviAltalanos.Selected += tviAltalanos_Selected;
            tviErtesites.Selected += tviErtesites_Selected;

            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());

        }

        /// <summary>
        /// Single-device mode: the window edits di's device and keeps di for export.
        /// </summary>
        public WindowEszkozBeallitasBase(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _dictEszkoz.Add((int)di.DBDevice.Id, di.DBDevice);
            this.Title = "Eszköz beállítás";
            this._isSingle = true;
        }
        /// <summary>
        /// Group mode: _isSingle stays false. An empty list makes ld[0] throw in the background
        /// group query, and that callback reports the error.
        /// </summary>
        public WindowEszkozBeallitasBase(List<DeviceInformation> list)
            : this()
        {
            this.Title = "Eszköz csoport beállításai";
            _dictDeviceInformation = list.ToDictionary(a => a.DBDevice.Id, a => a);
            foreach (DeviceInformation di in list)
            {
                _dictEszkoz.Add((int)di.DBDevice.Id, di.DBDevice);
            }


        }
        #endregion

        #region INotifyPropertyChanged members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        #endregion
    
        #region Event Handlers
        /// <summary>
        /// Runs once, because it unsubscribes itself first. Any exception is logged, shown and
        /// closes the window.
        /// </summary>
        private void WindowEszkozBeallitasBase_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= WindowEszkozBeallitasBase_Loaded;
                // Single mode queries the one device; group mode hides import/export and queries
                // all devices. _load is called once the chosen query has been started.
                if (this._isSingle)
                {
                    LekerdezesAsync(this._dictEszkoz.Values.First());
                }
                else
                {
                    // eszközcsoport esetén a gImportExport nem látszik, ha csak egy eszköz van landolva a gImportExport látszik.
                    this.gImportExport.Visibility = Visibility.Hidden;
                    EszkozCsoportBeallitasokAsync(new List<DBDevice>(this._dictEszkoz.Values));
                }
                _load(Parameters, ParametersPC);
                // The base _addErtesitesParameter adds rows only in single mode, so the
                // notification tree item is hidden when nothing has been added to gErtesites.
                if (gErtesites.Children.Count == 0)
                {
                    tviErtesites.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozBeallitasBase_Loaded", "Hiba a beállítások ablak megnyitásakor!", null);
                this.Close();
            }
        }
        /// <summary>
        /// Subclasses build their pages here using the add helpers, CreateGrid and AddControl.
        /// </summary>
        protected abstract void _load(AParameters p, ParametersPC ppc);

        /// <summary>
        /// Default accepts everything. If an override returns false, OK shows the message as a
        /// warning and does nothing else.
        /// </summary>
        protected virtual bool _validate(out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// Hook called after validation and before the change comparison, so anything it writes
        /// into Parameters or ParametersPC counts as a change.
        /// </summary>
        protected virtual void _save()
        {

        }

        /// <summary>
        /// Uses the same row pattern as _addParameterToGrid: an Auto row is inserted at the top and
        /// the new control takes the row before the last, so controls appear in call order and the
        /// last row stays at the end.
        /// </summary>
        protected void _addFejlesztoParameter(IParameters p, AParameter ap)
        {
            MyParameterRegistrationGrid mprg = new MyParameterRegistrationGrid();
            mprg.AddParameters(p, ap);
            this.gFejleszto.RowDefinitions.Insert(0, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mprg.SetValue(MyGrid.RowProperty, this.gFejleszto.RowDefinitions.Count - 2);
            this.gFejleszto.Children.Add(mprg);
        }

        /// <summary>
        /// Same as _addFejlesztoParameter, but fills the general page gAltalanos.
        /// </summary>
        protected void _addAltalanosParameter(IParameters p, AParameter ap)
        {
            MyParameterRegistrationGrid mprg = new MyParameterRegistrationGrid();
            mprg.AddParameters(p, ap);
            this.gAltalanos.RowDefinitions.Insert(0, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mprg.SetValue(MyGrid.RowProperty, this.gAltalanos.RowDefinitions.Count - 2);
            this.gAltalanos.Children.Add(mprg);
        }

        /// <summary>
        /// Adds a notification row only in single mode; in group mode the call has no effect and
        /// the notification page stays empty.
        /// </summary>
        protected virtual void _addErtesitesParameter(IParameters p, AParameter ap)
        {
            if (this._isSingle)
            {
                MyErtesitesParameterRegistrationGrid mprg = new MyErtesitesParameterRegistrationGrid();
                mprg.AddParameters(p, ap);
                this.gErtesites.RowDefinitions.Insert(0, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                mprg.SetValue(MyGrid.RowProperty, this.gErtesites.RowDefinitions.Count - 2);
                this.gErtesites.Children.Add(mprg);
            }
        }

        /// <summary>
        /// Adds a page made of a grid with one row and one column, placed in a tab with a hidden
        /// header and reached through a new tree item whose Tag is that tab. The returned grid is
        /// meant for _addParameterToGrid. FindResource throws if the style key does not exist.
        /// </summary>
        protected MyGrid CreateGrid(string name)
        {
            MyGrid grid = new MyGrid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            TabItem t = new TabItem();
            t.Visibility = Visibility.Hidden;
            t.Content = grid;
            this.tc.Items.Add(t);
            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = name;
            tvi.Tag = t;
            tvi.Selected += tvi_Selected;
            tvi.Style = FindResource("TreeViewItemStyleKimutatas") as Style;
            this.tv.Items.Add(tvi);

            return grid;
        }

        /// <summary>
        /// Example: a grid from CreateGrid starts with 1 row. The first call makes 2 rows and puts
        /// the control in row 0; the second makes 3 rows and uses row 1. The original row stays
        /// last.
        /// </summary>
        protected void _addParameterToGrid(IParameters p, AParameter ap, MyGrid grid)
        {
            MyParameterRegistrationGrid mprg = new MyParameterRegistrationGrid();
            mprg.AddParameters(p, ap);
            grid.RowDefinitions.Insert(0, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mprg.SetValue(MyGrid.RowProperty, grid.RowDefinitions.Count - 2);
            grid.Children.Add(mprg);
        }

        /// <summary>
        /// Like CreateGrid, but the tab's content is the given user control rather than a new grid.
        /// </summary>
        protected void AddControl(string name, UserControl uc)
        {
            TabItem t = new TabItem();
            t.Visibility = Visibility.Hidden;
            t.Content = uc;
            this.tc.Items.Add(t);
            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = name;
            tvi.Tag = t;
            tvi.Selected += tvi_Selected;
            tvi.Style = FindResource("TreeViewItemStyleKimutatas") as Style;
            this.tv.Items.Add(tvi);
        }

        /// <summary>
        /// Every tree item made by CreateGrid or AddControl carries its TabItem in Tag; selecting
        /// the item selects that tab.
        /// </summary>
        private void tvi_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            TabItem t = tvi.Tag as TabItem;
            t.IsSelected = true;
        }

        /// <summary>
        /// Unsubscribes itself, then gives focus back to the owner window, if there is one.
        /// </summary>
        private void WindowEszkozBeallitasBase_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Closing -= WindowEszkozBeallitasBase_Closing;
            if (this.Owner != null)
                this.Owner.Focus();
        }
        
        /// <summary>
        /// Saving happens only after validation passes. Exceptions are logged and shown, and the
        /// window stays open.
        /// </summary>
        private void bOK_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                string sMessage = "";
                if(!_validate(out sMessage))
                {
                    Program.ShowWarningMessageBox(sMessage, "Figyelmeztetés", null);
                    return;
                }
                _save();
                // A parameter counts as changed when its Value differs from the entry with the
                // same DBName in the original set.
                List<AParameter> listChangedParameters = new List<AParameter>();
                foreach (AParameter ap in Parameters.DictParameters.Values)
                {
                    if (ap.Value != OriginalParameters[ap.DBName].Value)
                        listChangedParameters.Add(ap);
                }

                List<AParameter> listChangedParametersPC = new List<AParameter>();
                foreach (AParameter ap in ParametersPC.DictParameters.Values)
                {
                    if (ap.Value != OriginalParametersPC[ap.DBName].Value)
                        listChangedParametersPC.Add(ap);
                }

                // Notification parameters count as changed when IsSMS or IsEmail differs from the
                // original. PC and main parameters both go into this one list.
                List<AParameter> listErtesitesChangedParameters = new List<AParameter>();
                if (ParametersPC != null)
                {
                    foreach (AParameter ap in ParametersPC.DictParameters.Values)
                    {
                        ParameterErtesites pe = ap as ParameterErtesites;
                        if (pe != null)
                        {
                            if (pe.IsSMS != ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsSMS || pe.IsEmail != ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsEmail)
                                listErtesitesChangedParameters.Add(ap);
                        }
                    }
                }

                foreach (AParameter ap in Parameters.DictParameters.Values)
                {
                    ParameterErtesites pe = ap as ParameterErtesites;
                    if (pe != null)
                    {
                        if (pe.IsSMS != ((ParameterErtesites)OriginalParameters[ap.DBName]).IsSMS || pe.IsEmail != ((ParameterErtesites)OriginalParameters[ap.DBName]).IsEmail)
                            listErtesitesChangedParameters.Add(ap);
                    }
                }


                // In group mode, making no change at all only shows a warning and keeps the window
                // open.
                if (!this._isSingle)
                {
                    if (listChangedParameters.Count == 0 && listChangedParametersPC.Count == 0 && listErtesitesChangedParameters.Count==0)
                    {
                        Program.ShowWarningMessageBox(String.Format("Nem változtatott meg egyetlen beállítást sem! "), "Figyelmeztetés", null);
                        return;
                    }
                    //eszközcsoport esetén meg kell mutatni a változó beállításokat is
                    StringBuilder sb = new StringBuilder();
                    foreach(AParameter ap in listChangedParameters)
                    {
                        sb.AppendLine(ap.LabelName);
                    }
                    foreach (AParameter ap in listChangedParametersPC)
                    {
                        sb.AppendLine(ap.LabelName);
                    }
                    // The group save starts only on Yes.
                    if (Program.ShowQuestionMessageBox(String.Format("A megváltoztatott beállítások az aktuális eszközcsoport összes eszközén át lesznek állítva!\nBiztosan módosítani szeretné a beállításokat?\nA módosított beállítások:\n{0}",sb.ToString()), null) == MessageBoxResult.Yes)
                    {
                        MentesCsoportosanAsync(this._dictEszkoz, listChangedParameters, listChangedParametersPC);
                    }
                }
                else
                {
                    // Single mode saves without a no-change check; _mentes skips empty lists
                    // itself.
                    MentesAsync(this._dictEszkoz.Values.First().Id, listChangedParameters, listChangedParametersPC,listErtesitesChangedParameters);
                }

                // Runs right after a save has been started in the background, or after the group
                // question was answered No.
                this.Close();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!", null);
            }
        }

        private void bCancel_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The three fixed tree items select their matching XAML tabs directly, without using Tag.
        /// </summary>
        private void tviFejleszto_Selected(object sender, RoutedEventArgs e)
        {
            this.tiFejleszto.IsSelected = true;
        }

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            this.tiDefault.IsSelected = true;
        }

        private void tviErtesites_Selected(object sender, RoutedEventArgs e)
        {
            this.tiErtesites.IsSelected = true;
        }

        /// <summary>
        /// Runs only in single mode. The root DEVICE_PARAMETERS element gets the device id, serial
        /// number, name and type as attributes, then both working parameter sets are written into
        /// it. The file is saved only if the dialog returns OK.
        /// </summary>
        private void _exportParameters()
        {
            try
            {
                if (this._isSingle)
                {
                    XmlExtendedDocument doc = new XmlExtendedDocument(false);
                    XmlExtendedElement deviceParameters = doc.AddNodeWithPath("DEVICE_PARAMETERS") as XmlExtendedElement;
                    deviceParameters.AddNodeWithPath("@DEVICE_ID", _deviceInformation.DBDevice.Id);
                    deviceParameters.AddNodeWithPath("@DEVICE_GYARI_SZAM", _deviceInformation.DBDevice.GyariSzam);
                    deviceParameters.AddNodeWithPath("@DEVICE_NAME", _deviceInformation.DBDevice.Nev);
                    deviceParameters.AddNodeWithPath("@DEVICE_TYPE", _deviceInformation.DBDevice.EszkozTipus.Id);
                    this.Parameters.SaveToXml(deviceParameters);
                    this.ParametersPC.SaveToXml(deviceParameters);

                    System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
                    save.Filter = "XML documents (.xml)|*.xml";
                    // Example: device 12 of type 3 with serial A1 and name Gate gives the default
                    // name 12_3_A1_Gate_beallitas.xml.
                    save.FileName = String.Format("{0}_{1}_{2}_{3}_beallitas.xml", _deviceInformation.DBDevice.Id, _deviceInformation.DBDevice.EszkozTipus.Id, _deviceInformation.DBDevice.GyariSzam, _deviceInformation.DBDevice.Nev);
                    var dialog = save.ShowDialog();
                    if (dialog == System.Windows.Forms.DialogResult.OK)
                    {
                        doc.Save(save.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_exportParameters", "Hiba a beállítások exportálásakor", null);
            }
        }

        /// <summary>
        /// Reads the root element's DEVICE_TYPE attribute. If parsing fails the type stays 0.
        /// Values are loaded only when the type equals the current device's type.
        /// </summary>
        private void _importParameters()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.Filter = "XML File (.xml)|*.xml";
                open.DefaultExt = ".xml";
                var dialog = open.ShowDialog();
                if (dialog == System.Windows.Forms.DialogResult.OK)
                {
                    XmlExtendedDocument doc = new XmlExtendedDocument(false);
                    doc.Load(open.FileName);
                    XmlExtendedElement deviceParameters = doc.DocumentElement as XmlExtendedElement;
                    string deviceId = XmlExtendedDocument.CheckAttribute(deviceParameters, "DEVICE_ID", "");
                    string deviceName = XmlExtendedDocument.CheckAttribute(deviceParameters, "DEVICE_NAME", "");
                    string deviceType = XmlExtendedDocument.CheckAttribute(deviceParameters, "DEVICE_TYPE", "");
                    int _eszkozTipus = 0;
                    int.TryParse(deviceType, out _eszkozTipus);
                    if (_eszkozTipus == this._dictEszkoz.Values.First().EszkozTipus.Id)
                    {
                        // Import writes into the working copies only, so OK treats the imported
                        // values as changes against the originals.
                        this.Parameters.LoadFromXml(deviceParameters);
                        this.ParametersPC.LoadFromXml(deviceParameters);
                    }
                    else
                    {
                        Program.ShowWarningMessageBox("A betöltött eszköz tipusa nem azonos az aktuális eszköz tipussal!", "Figyelmeztetés", null);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_importParameters", "Hiba a beállítások importálásakor", null);
            }
        }

        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            this._importParameters();
        }

        private void bExport_Click(object sender, RoutedEventArgs e)
        {
            this._exportParameters();
        }

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate is passed as the
        /// state so the callback can call EndInvoke on it. The progress bar is shown after the work
        /// has been started.
        /// </summary>
        private void LekerdezesAsync(DBDevice eszkoz)
        {
            AsyncLekerdezesDelegate del = this._lekerdezes;
            del.BeginInvoke(eszkoz, new AsyncCallback(this.LekerdezesCallbackMethod), del);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, this, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread. Send runs the block on the UI context, where EndInvoke
        /// rethrows any exception from _lekerdezes so it is logged and shown there. The progress
        /// bar closes in every case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    System.IAsyncResult arInner = (System.IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)arInner.AsyncState;
                    del.EndInvoke(arInner);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Loads the main parameters, the PC parameters and the current user's notification
        /// settings for one device, then sets the originals and their working copies.
        /// </summary>
        private void _lekerdezes(DBDevice _eszkoz)
        {
            AParameters ap = this._repoBeallitasok.BeallitasokLekerdezes(_eszkoz);
            ParametersPC ppc = this._repoBeallitasokPC.BeallitasokPCLekerdezes(_eszkoz);
            ObservableDictionary<Int32, DBEszkozFelhasznaloErtesites> odErtesites = this._repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_eszkoz, DataSources.Instance.Felhasznalo);

            // In single mode every parameter is added to ListAzonosErtekuParameterek once;
            // Contains prevents duplicates.
            foreach (AParameter ap2 in ap.DictParameters.Values)
            {
                if (!ap.ListAzonosErtekuParameterek.Contains(ap2))
                    ap.ListAzonosErtekuParameterek.Add(ap2);
            }
            foreach (AParameter ap2 in ppc.DictParameters.Values)
            {
                if (!ppc.ListAzonosErtekuParameterek.Contains(ap2))
                    ppc.ListAzonosErtekuParameterek.Add(ap2);
            }
            OriginalParameters = ap;
            OriginalParametersPC = ppc;
            this._odErtesites = odErtesites;
            List<AParameter> list = OriginalParameters.DictParameters.Values.ToList();
            list.AddRange(OriginalParametersPC.DictParameters.Values.ToList());
            // For each notification parameter in either set, every entry whose ErtesitesTipus is
            // present in the user's settings is refreshed from them. Its IsSMS and IsEmail flags
            // then become the parameter's original flags.
            foreach (AParameter ap2 in list)
            {
                ParameterErtesites pe = ap2 as ParameterErtesites;
                if (pe != null)
                {
                    foreach (DBEszkozFelhasznaloErtesites er in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (odErtesites.ContainsKey(er.ErtesitesTipus))
                        {
                            er.Refresh(odErtesites[er.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                            pe.IsSMSOriginal = er.IsSMS;
                            pe.IsEmailOriginal = er.IsEmail;
                        }
                    }
                }
            }
            
            // The copies are taken only after the lists and the notification flags have been set
            // on the originals.
            this.Parameters = this.OriginalParameters.Copy() as AParameters;
            this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;
        }


        /// <summary>
        /// Group counterpart of LekerdezesAsync. The progress bar is then advanced per device by
        /// _eszkozCsoportBeallitasokLekerdezes.
        /// </summary>
        public void EszkozCsoportBeallitasokAsync(List<DBDevice> listDI)
        {
            AsyncEszkozCsoportBeallitasokDelegate del = this._eszkozCsoportBeallitasokLekerdezes;
            del.BeginInvoke(listDI, new AsyncCallback(this._eszkozCsoportBeallitasokCallbackMethod), del);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 0, true, this, "Kérem várjon");
        }

        /// <summary>
        /// Same marshalling pattern as LekerdezesCallbackMethod, for the group query.
        /// </summary>
        private void _eszkozCsoportBeallitasokCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    System.IAsyncResult arInner = (System.IAsyncResult)o;
                    AsyncEszkozCsoportBeallitasokDelegate del = (AsyncEszkozCsoportBeallitasokDelegate)arInner.AsyncState;
                    del.EndInvoke(arInner);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "_eszkozCsoportBeallitasokCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Template parameter sets come from the first device's type. A parameter takes a value
        /// only when every loaded device agrees on it; otherwise it keeps the template value.
        /// </summary>
        private void _eszkozCsoportBeallitasokLekerdezes(List<DBDevice> ld)
        {
            AParameters szabvanyParameters = Parser.GetEszkozParameters(ld[0].EszkozTipus.Id) as AParameters;
            ParametersPC szabvanyParametersPC = Parser.GetEszkozParametersPC(ld[0].EszkozTipus.Id);
            Dictionary<uint, AParameters> dictEszkozParameters = new Dictionary<uint, AParameters>(); ;
            Dictionary<uint, AParametersPC> dictEszkozParametersPC = new Dictionary<uint, AParametersPC>();

            int i = 0;

            foreach (DBDevice dbd in ld)
            {
                AParameters ep = this._repoBeallitasok.BeallitasokLekerdezes(dbd);
                ParametersPC epc = this._repoBeallitasokPC.BeallitasokPCLekerdezes(dbd);
                // A failing Add, for example a duplicate Id, is logged and that device is left
                // out; the progress value does not advance for it.
                try
                {
                    dictEszkozParameters.Add(dbd.Id, ep);
                    dictEszkozParametersPC.Add(dbd.Id, (AParametersPC)epc);
                    // Example with 3 devices: the progress values are 33, 66 and 100.
                    Program.SetProgressBarValue((int)(((double)++i / ld.Count) * 100));
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_eszkozCsoportBeallitasokLekerdezes", String.Format("Hiba a beállítások lekérdezésekor!"));
                }
            }

            // An empty value is treated as not yet set. The values "", "5", "5" count as equal and
            // give "5"; "5", "", "5" do not. If no device was loaded, the loop body never runs, so
            // every key is set to "" and marked.
            foreach (string key in szabvanyParameters.DictParameters.Keys)
            {
                string value = "";
                bool azonosek = true;
                foreach (IParameters eszkozParameters in dictEszkozParameters.Values)
                {
                    if (value == "")
                        value = eszkozParameters[key].Value;
                    else
                    {
                        if (eszkozParameters[key].Value != value)
                        {
                            azonosek = false;
                            break;
                        }
                    }
                }
                // Only keys where all devices agree are added to ListAzonosErtekuParameterek.
                if (azonosek)
                {
                    szabvanyParameters[key].Value = value;
                    szabvanyParameters.ListAzonosErtekuParameterek.Add(szabvanyParameters[key]);
                }
            }

            // Same agreement check as above, applied to the PC parameters.
            foreach (string key in szabvanyParametersPC.DictParameters.Keys)
            {
                string value = "";
                bool azonosek = true;
                foreach (ParametersPC eszkozParametersPC in dictEszkozParametersPC.Values)
                {
                    if (value == "")
                        value = eszkozParametersPC[key].Value;
                    else
                    {
                        if (eszkozParametersPC[key].Value != value)
                        {
                            azonosek = false;
                            break;
                        }
                    }
                }
                if (azonosek)
                {
                    szabvanyParametersPC[key].Value = value;
                    szabvanyParametersPC.ListAzonosErtekuParameterek.Add(szabvanyParametersPC[key]);
                }
            }

            // The agreed template sets become the originals, and their copies become the working
            // sets.
            OriginalParameters = szabvanyParameters;
            OriginalParametersPC = szabvanyParametersPC;

            this.Parameters = this.OriginalParameters.Copy() as AParameters;
            this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;

        }

        /// <summary>
        /// Starts _mentes on a thread-pool thread with the delegate as state, then shows the save
        /// progress bar.
        /// </summary>
        private void MentesAsync(UInt32 eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters)
        {

            AsyncMentesDelegate del = this._mentes;

            del.BeginInvoke(eszkozId, listChangedParameters, listChangedParametersPC, listErtesitesChangedParameters, new AsyncCallback(this.MentesCallbackMethod), del);

            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, this, "Kérem várjon");
        }

        /// <summary>
        /// Same marshalling pattern as the query callbacks; EndInvoke surfaces any exception from
        /// _mentes.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    System.IAsyncResult arInner = (System.IAsyncResult)o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)arInner.AsyncState;
                    del.EndInvoke(arInner);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "MentesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Each list is written only if it is non-empty. Notification changes are stored for the
        /// current user.
        /// </summary>
        protected virtual void _mentes(UInt32 eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters)
        {
            if (listChangedParameters.Count > 0)
                this._repoBeallitasok.BeallitasokSet(this._dictEszkoz.Values.First().Id, listChangedParameters);
            if (listChangedParametersPC.Count > 0)
                this._repoBeallitasokPC.BeallitasokPCSet(this._dictEszkoz.Values.First().Id, listChangedParametersPC);
            if (listErtesitesChangedParameters.Count > 0)
                this._repoBeallitasokPC.ErtesitesBeallitasokSet(this._dictEszkoz.Values.First().Id, DataSources.Instance.Felhasznalo.Id, listErtesitesChangedParameters);

        }

        /// <summary>
        /// Starts _mentesCsoportosan in the background with the delegate as state.
        /// </summary>
        private void MentesCsoportosanAsync(Dictionary<int, DBDevice> dictEszkoz, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC)
        {
            AsyncMentesCsoportosanDelegate del = this._mentesCsoportosan;

            del.BeginInvoke(dictEszkoz, listChangedParameters, listChangedParametersPC, new AsyncCallback(this.MentesCsoportosanCallbackMethod), del);

            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 0, true, this, "Kérem várjon");
        }

        /// <summary>
        /// Same pattern; reports any exception from the group save on the UI context.
        /// </summary>
        private void MentesCsoportosanCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    System.IAsyncResult arInner = (System.IAsyncResult)o;
                    AsyncMentesCsoportosanDelegate del = (AsyncMentesCsoportosanDelegate)arInner.AsyncState;
                    del.EndInvoke(arInner);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "MentesCsoportosanCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Writes both lists to every device in the group, even when one of them is empty. Example
        /// with 4 devices: the progress values are 25, 50, 75 and 100.
        /// </summary>
        protected virtual void _mentesCsoportosan(Dictionary<int, DBDevice> dictEszkoz, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC)
        {
            int i = 1;
            foreach (DBDevice _eszkoz in dictEszkoz.Values)
            {
                this._repoBeallitasok.BeallitasokSet(_eszkoz.Id, listChangedParameters);
                this._repoBeallitasokPC.BeallitasokPCSet(_eszkoz.Id, listChangedParametersPC);
                Program.SetProgressBarValue((int)(((double)i++ / dictEszkoz.Count) * 100));
            }
        }
       
        #endregion
    }
}
