/*
 * Lets the user edit one device's structure settings in a dialog: the shared data list flags, the
 * developer structures and the log-event structures, with one tab for each structure. The
 * constructor stores the device and the StructureCollection it is given, and the tabs are built
 * once when the window loads. The clone buttons take a device from combo boxes filled with the
 * user's devices of the same type, check its type again, and copy names or stored structures from
 * it into the edited collection. Save checks every data item's communication type before closing
 * with a true DialogResult. The two converters at the end translate enum values for the XAML
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF.Windows;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using TalsaTix.WPF.Controls;
using System.Windows.Controls;
using Babilon.Display.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// MEGTEKINTŐ NÉZET STRUKTURÁK
    /// </summary>
    public partial class WindowStructure : MyMemoryWindow
    {
        /// <summary>
        /// Window title text that is put into the error messages of the load and save handlers.
        /// </summary>
        private const String WINDOW_NAME = "Struktúrák beállítása";

        /// <summary>
        /// Holds the collection being edited. The constructor assigns the caller's object, and the
        /// handlers below change its members directly rather than working on a separate copy.
        /// </summary>
        public static readonly DependencyProperty StructureCollectionProperty = DependencyProperty.Register("StructureCollection",
            typeof(StructureCollection), typeof(WindowStructure));

        /// <summary>
        /// The default list is computed once, when the class's static fields are initialised, and
        /// that same instance is the default for every window of this type.
        /// </summary>
        public static readonly DependencyProperty DataCommunicationTypeListProperty = DependencyProperty.Register("DataCommunicationTypeList",
            typeof(IEnumerable<DataCommunicationTypes>), typeof(WindowStructure), new PropertyMetadata(AData.GetDataCommunicationTypes()));

        /// <summary>
        /// Like the list above, the default comes from a static AData call made once at type
        /// initialisation.
        /// </summary>
        public static readonly DependencyProperty DataDatabaseTypeListProperty = DependencyProperty.Register("DataDatabaseTypeList",
            typeof(IEnumerable<DataDatabaseTypes>), typeof(WindowStructure), new PropertyMetadata(AData.GetDataDatabaseTypes()));

        /// <summary>
        /// The default is computed once at type initialisation and is shared by all instances.
        /// </summary>
        public static readonly DependencyProperty DataValueTypeListProperty = DependencyProperty.Register("DataValueTypeList",
            typeof(IEnumerable<DataValueTypes>), typeof(WindowStructure), new PropertyMetadata(AData.GetDataValueTypes()));

        /// <summary>
        /// The default is computed once at type initialisation and is shared by all instances.
        /// </summary>
        public static readonly DependencyProperty DataConversionTypeListProperty = DependencyProperty.Register("DataConversionTypeList",
            typeof(IEnumerable<DataConversionTypes>), typeof(WindowStructure), new PropertyMetadata(AData.GetDataConversionTypes()));

        /// <summary>
        /// Eszköz meta-describe
        /// </summary>
        private DeviceInformation _di;

        /// <summary>
        /// Struktúra lekérdezés, mentés repository
        /// </summary>
        private StrukturaRepository _repoStruktura;

        /// <summary>
        /// The settings object goes to the base window. The device information and the collection
        /// are kept for the load, save and clone handlers.
        /// </summary>
        public WindowStructure(DeviceInformation di, StructureCollection structureCollection, SettingsWindow settings)
            : base(settings)
        {
            // This must run before onLoaded, because it creates the named elements (the combo
            // boxes, tab controls and list views) that the handlers use.
            InitializeComponent();

            _di = di;
            StructureCollection = structureCollection;

            // The tabs and combo box sources are set up in onLoaded, not here.
            this.Loaded += onLoaded;
            Closed += WindowStructure_Closed;
            // The repository is used only by the three clone handlers that load another device's
            // last stored structure.
            _repoStruktura = new StrukturaRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// CLR wrapper over the dependency property. The handlers read the collection through this
        /// property each time they run.
        /// </summary>
        public StructureCollection StructureCollection
        {
            get { return (StructureCollection)GetValue(StructureCollectionProperty); }
            set { SetValue(StructureCollectionProperty, value); }
        }

        public IEnumerable<DataCommunicationTypes> DataCommunicationTypeList
        {
            get { return (IEnumerable<DataCommunicationTypes>)GetValue(DataCommunicationTypeListProperty); }
            set { SetValue(DataCommunicationTypeListProperty, value); }
        }

        public IEnumerable<DataDatabaseTypes> DataDatabaseTypeList
        {
            get { return (IEnumerable<DataDatabaseTypes>)GetValue(DataDatabaseTypeListProperty); }
            set { SetValue(DataDatabaseTypeListProperty, value); }
        }

        public IEnumerable<DataValueTypes> DataValueTypeList
        {
            get { return (IEnumerable<DataValueTypes>)GetValue(DataValueTypeListProperty); }
            set { SetValue(DataValueTypeListProperty, value); }
        }

        public IEnumerable<DataConversionTypes> DataConversionTypeList
        {
            get { return (IEnumerable<DataConversionTypes>)GetValue(DataConversionTypeListProperty); }
            set { SetValue(DataConversionTypeListProperty, value); }
        }

        #region Window eseményei

        /// <summary>
        /// Aktuális ablak megnyitása utáni utasítások lekérdezés, beállítás...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The handler unsubscribes itself first because a WPF Loaded event can fire more than
            // once. Without this, the tabs would be added again each time.
            this.Loaded -= onLoaded;

            try
            {
                // Appends the device name to the title, for example "Struktúrák beállítása -
                // <device name>".
                Title += String.Format(" - {0}", _di.DBDevice.Nev);

                // Klónozáshoz a felhasználó azonos tipusú eszközei: a klónozás gombok csak ilyenről
                // engednek adatot átvenni (_checkEszkozTipus).
                var azonosTipusuEszkozok = DataSources.Instance.GetAzonosTipusuSajatEszkozok(_di.DBDevice.EszkozTipus.Id);
                // The same device list is the source of all four combo boxes. Each clone button
                // reads only its own combo box's selection.
                cbDevcies.ItemsSource = azonosTipusuEszkozok;
                cbDevciesLogStructure.ItemsSource = azonosTipusuEszkozok;
                cbDevciesStructureParameter.ItemsSource = azonosTipusuEszkozok;
                cbDevciesStructure.ItemsSource = azonosTipusuEszkozok;

                // Eszközfejlesztő - strutkúrák beállítása
                foreach (var structure in StructureCollection.StructureList)
                {
                    // Each developer structure gets its own tab, headed with the structure's Name.
                    // The tab holds a UCStructure whose DataContext is that structure, so the
                    // control edits the structure object directly.
                    var ti = new TabItem() { Header = structure.Name };
                    UCStructure ucStructure = new UCStructure()
                    {
                        DataContext = structure
                    };
                    ti.Content = ucStructure;

                    tc.Items.Add(ti);
                }

                // Eszköz naplóesemény struktúrák beállítása
                foreach (var structure in StructureCollection.LogTypeStructureList)
                {
                    // Log-event structures are built the same way, but their tabs go into a
                    // separate tab control.
                    var ti = new TabItem() { Header = structure.Name };
                    UCStructure ucStructure = new UCStructure()
                    {
                        DataContext = structure
                    };
                    ti.Content = ucStructure;

                    tcNaploEsemenyStrukturak.Items.Add(ti);
                }
            }
            catch (Exception ex)
            {
                // If anything fails during setup, the error is logged and shown, and the window
                // closes instead of staying half built.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Removes the mouse-wheel handlers that the two ScrollViewer Loaded handlers attached with
        /// AddHandler.
        /// </summary>
        private void WindowStructure_Closed(object sender, EventArgs e)
        {
            // RemoveHandler needs a delegate of the same type and target method as the one added,
            // so the cast to RoutedEventHandler matches the one used in AddHandler.
            lvFejleszto.RemoveHandler(MouseWheelEvent, (RoutedEventHandler)svFejleszto_MouseWheelHandler);
            lvStructureParameter.RemoveHandler(MouseWheelEvent, (RoutedEventHandler)svStructureParameter_MouseWheelHandler);
        }
        #endregion

        /// <summary>
        /// Mentés gomb kezelése
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Items are checked in order, and the first invalid one stops the save. For
                // example, if the third item fails the check, only its EditedName is shown,
                // DialogResult is not set, and the dialog stays open for correction.
                foreach (var item in StructureCollection.DataList.DictDatas)
                {
                    if (!item.CheckIsDataCommunicationTypeValid())
                    {
                        MessageBoxWindow.Show(String.Format("A(z) {0} adat kommunikációs tipusa nem megfelelő!", item.EditedName), "Figyelmeztetés",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation, null, false);

                        return;
                    }
                }

                // Setting DialogResult closes a window opened with ShowDialog and returns true to
                // the caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Marks the click event as not handled before logging the exception, so the window
                // stays open.
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Mégse gomb kezelése
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and reports false to the caller. This code does not undo changes
            // made to the collection in place.
            DialogResult = false;
        }

        #region Megjelenítet struktúra - adat átvezetése mátrix

        /// <summary>
        /// KIVEZETENDŐ - adat = megjelenítés oszlop dinamikus létrehozás
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                throw new NotImplementedException("TILOS!!");
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "Button_Click", String.Format("Hiba az oszlop létrehozásakor!"));
            }
        }
        #endregion

        /// <summary>
        /// Klónozás fülekre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bCloneFejleszto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                // If no device is selected, the method does nothing. The selected item is expected
                // to be a DBDevice.
                var d = (cbDevcies.SelectedItem as DBDevice);
                if (d == null) return;

                // Copying happens only when the selected device has the same device type as the
                // edited one. A mismatch shows a warning and changes nothing.
                if (this._checkEszkozTipus(d))
                {
                    // The top-level data and mode lists are filled from the selected device's
                    // lists first. The loops below read from them afterwards.
                    StructureCollection.DataList.Clone(d.DataList);
                    StructureCollection.ModeList.Clone(d.ModeList);

                    // Eszköz naplóesemény struktúrák klónozása
                    foreach (var s in StructureCollection.LogTypeStructureList)
                    {
                        // Names are copied by position: item i of each structure's list gets the
                        // names of item i of the top-level DataList. For example, structure item 0
                        // takes the OriginalName and EditedName of DataList[0]. The loop count is
                        // the structure's own DataCount.
                        for (int i = 0; i < s.DataList.DataCount; i++)
                        {
                            s.DataList[i].OriginalName = StructureCollection.DataList[i].OriginalName;
                            s.DataList[i].EditedName = StructureCollection.DataList[i].EditedName;
                        }
                    }

                    // Eszközfejlesztő - struktúrák klónozása
                    foreach (var s in StructureCollection.StructureList)
                    {
                        // Developer structures get their data names copied by index in the same
                        // way.
                        for (int i = 0; i < s.DataList.DataCount; i++)
                        {
                            s.DataList[i].OriginalName = StructureCollection.DataList[i].OriginalName;
                            s.DataList[i].EditedName = StructureCollection.DataList[i].EditedName;
                        }

                        // For modes, only OriginalName is copied, again matched by index against
                        // the top-level ModeList.
                        for (int i = 0; i < s.ModeList.DataCount; i++)
                        {
                            s.ModeList[i].OriginalName = StructureCollection.ModeList[i].OriginalName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                // Any exception in the clone is logged and shown, and the window stays open.
                Program.LogExceptionAndMessageBox(ex, "bCloneFejleszto_Click", String.Format("Hiba a klónozás gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Klónozás fülekre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bCloneLogStructure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                // Uses the combo box that belongs to the log-structure clone button.
                var d = cbDevciesLogStructure.SelectedItem as DBDevice;
                if (d == null) return;

                if (this._checkEszkozTipus(d))
                {
                    // Fetches the selected device's last stored structure record. If there is none
                    // (null), the click does nothing.
                    var struktura = _repoStruktura.StrukturaUtolsoLekerdezes(d.Id);

                    if (struktura != null)
                    {
                        struktura.initXml(); // Az xml értéket le kell deserializálni, hiányzik róla a típusinformáció

                        // The stored XML is loaded into a separate, temporary collection built on
                        // the selected device's lists. Only the CloneLogStructure call then moves
                        // data into the edited collection.
                        StructureCollection structureCollection = new StructureCollection(d.DataList.Copy(), d.ModeList.Copy());
                        structureCollection.LoadFromXml(struktura.Xml);

                        // Only the log-event structure part of the loaded collection is
                        // transferred here.
                        StructureCollection.CloneLogStructure(structureCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "bCloneLogStructure_Click", String.Format("Hiba a klónozás gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Klónozás fülekre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bCloneStructureParameter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                // Same flow as the log-structure clone, but it reads its own combo box.
                var d = cbDevciesStructureParameter.SelectedItem as DBDevice;
                if (d == null) return;

                if (this._checkEszkozTipus(d))
                {
                    // A null result means the device has no stored structure, and nothing is
                    // cloned.
                    var struktura = _repoStruktura.StrukturaUtolsoLekerdezes(d.Id);

                    if (struktura != null)
                    {
                        struktura.initXml(); // Az xml értéket le kell deserializálni, hiányzik róla a típusinformáció

                        StructureCollection structureCollection = new StructureCollection(d.DataList.Copy(), d.ModeList.Copy());
                        structureCollection.LoadFromXml(struktura.Xml);

                        // Transfers only the structure-parameter part of the temporary collection.
                        StructureCollection.CloneStructureParameter(structureCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "bCloneStructureParameter_Click", String.Format("Hiba a klónozás gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Klónozás fülekre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bCloneStructure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                // Same flow again, this time for the whole structure set, driven by its own combo
                // box.
                var d = cbDevciesStructure.SelectedItem as DBDevice;
                if (d == null) return;

                if (this._checkEszkozTipus(d))
                {
                    var struktura = _repoStruktura.StrukturaUtolsoLekerdezes(d.Id);

                    if (struktura != null)
                    {
                        struktura.initXml(); // Az xml értéket le kell deserializálni, hiányzik róla a típusinformáció

                        StructureCollection structureCollection = new StructureCollection(d.DataList.Copy(), d.ModeList.Copy());
                        structureCollection.LoadFromXml(struktura.Xml);

                        // Transfers the structure part of the temporary collection into the edited
                        // one.
                        StructureCollection.CloneStructure(structureCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "bCloneStructure_Click", String.Format("Hiba a klónozás gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Compares the device type Id of the edited device with the candidate's. On a mismatch, a
        /// warning is shown and false is returned, so the caller copies nothing. The combo boxes
        /// are filled with same-type devices, so this is a second check.
        /// </summary>
        private bool _checkEszkozTipus(DBDevice device)
        {
            if (_di.DBDevice.EszkozTipus.Id != device.EszkozTipus.Id)
            {
                MessageBoxWindow.Show($"A kiválasztott eszköz tipusa eltér! Csak azonos tipusú eszközről lehet adatok klónozni!",
                        String.Format("{0} - {1}", Program.ProgramName, "Figyelmeztetés"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }
            return true;
        }

        #region Mindent mutat - event-ek

        /// <summary>
        /// Each of these checkbox handlers sets one flag on every item in the top-level data list.
        /// Checking or unchecking overwrites any value that was set on a single item.
        /// </summary>
        private void cbNameEditable_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsNameEditable = true;
            }
        }

        /// <summary>
        /// Unchecking sets the flag to false on every item, whatever its earlier state.
        /// </summary>
        private void cbNameEditable_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsNameEditable = false;
            }
        }

        /// <summary>
        /// Turns communication-type editing on for all items at once.
        /// </summary>
        private void cbDataCommunicationTypeEditable_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDataCommunicationTypeEditable = true;
            }
        }

        private void cbDataCommunicationTypeEditable_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDataCommunicationTypeEditable = false;
            }
        }

        /// <summary>
        /// Turns value-type editing on for all data items.
        /// </summary>
        private void cbDataValueTypeEditable_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDataValueTypeEditable = true;
            }
        }

        private void cbDataValueTypeEditable_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDataValueTypeEditable = false;
            }
        }

        /// <summary>
        /// Sets IsOffset on every data item. Unchecking below clears it on every item.
        /// </summary>
        private void cbIsOffset_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsOffset = true;
            }
        }

        private void cbIsOffset_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsOffset = false;
            }
        }

        /// <summary>
        /// Sets IsDivider on every data item. Unchecking below clears it on every item.
        /// </summary>
        private void cbIsDivider_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDivider = true;
            }
        }

        private void cbIsDivider_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsDivider = false;
            }
        }

        /// <summary>
        /// Sets IsMeasureable on every data item. Unchecking below clears it on every item.
        /// </summary>
        private void cbIsMeasureable_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsMeasureable = true;
            }
        }

        private void cbIsMeasureable_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructureCollection.DataList.DictDatas)
            {
                item.IsMeasureable = false;
            }
        }


        #endregion

        #region Fejlesztő NÉZET

        /// <summary>
        /// Az egér görgető eseményeinek kezelésére.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void svFejleszto_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is added with handledEventsToo set to true. The list view's own
            // scrolling marks wheel events as handled, and only this way does the outer
            // ScrollViewer still receive them and scroll.
            lvFejleszto.AddHandler(MouseWheelEvent, (RoutedEventHandler)svFejleszto_MouseWheelHandler, true);
        }

        /// <summary>
        /// Az egér görgető eseményeinek kezelésére.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void svFejleszto_MouseWheelHandler(object sender, RoutedEventArgs e)
        {
            // The cast works because the handler is attached only to MouseWheelEvent.
            var eargs = (MouseWheelEventArgs)e;

            double changeVert = eargs.Delta;
            double currVert = svFejleszto.VerticalOffset;

            // A positive Delta (wheel turned away from the user) lowers the offset. For example,
            // offset 300 with Delta 120 goes to 180, moving the content up. The ScrollViewer keeps
            // the result inside its valid range.
            svFejleszto.ScrollToVerticalOffset(currVert - changeVert);
        }
        #endregion

        #region Fejlesztő Paraméter NÉZET

        /// <summary>
        /// Az egér görgető eseményeinek kezelésére.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void svStructureParameter_Loaded(object sender, RoutedEventArgs e)
        {
            // Same arrangement for the parameter view: handled wheel events from the list view are
            // still passed to the outer ScrollViewer.
            lvStructureParameter.AddHandler(MouseWheelEvent, (RoutedEventHandler)svStructureParameter_MouseWheelHandler, true);
        }

        /// <summary>
        /// Az egér görgető eseményeinek kezelésére.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void svStructureParameter_MouseWheelHandler(object sender, RoutedEventArgs e)
        {
            var eargs = (MouseWheelEventArgs)e;

            double changeVert = eargs.Delta;
            double currVert = svStructureParameter.VerticalOffset;

            // The offset changes by exactly the wheel Delta. For example, offset 0 with Delta −120
            // goes to 120, scrolling down.
            svStructureParameter.ScrollToVerticalOffset(currVert - changeVert);
        }
        #endregion
    }

    /// <summary>
    /// DataConversionTypes alapján állítja be a Valueox-ok láthatóságát
    /// </summary>
    public class ConverterDataConversionValueVisibility : IValueConverter
    {
        /// <summary>
        /// Hidden keeps the value boxes' layout space, so the columns do not shift when the
        /// conversion type changes.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is null or not a DataConversionTypes. Only the
            // divide conversion (Osztas) shows the value boxes.
            DataConversionTypes t = (DataConversionTypes)value;
            switch (t)
            {
                case DataConversionTypes.Osztas:
                    return Visibility.Visible;
                case DataConversionTypes.Nincs:
                default:
                    return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null for any input.
            return null;
        }
    }

    /// <summary>
    /// Az AData int típuskódja és a típuslista enum eleme között vált (ConverterParameter: az enum
    /// típusa), így a típus oszlopok ComboBox-a az int tulajdonságot állítja
    /// </summary>
    public class ConverterDataTypeEnum : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The ConverterParameter must be the enum Type. For example, value 2 with
            // typeof(DataValueTypes) gives the DataValueTypes member whose underlying value is 2.
            // A null parameter or a non-enum type makes the call throw.
            return Enum.ToObject((Type)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With nothing selected the stored code is left as it is.
            if (value == null) return Binding.DoNothing;
            // Turns the selected enum member back into its underlying integer. For example, a
            // member with value 2 writes 2 back to the int property.
            return System.Convert.ToInt32(value);
        }
    }
}
