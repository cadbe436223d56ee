/*
 * Lists the shared device collection in a grid and lets the user open an edit dialog for the
 * selected device, export the grid, or narrow it with four prefix filters. Double-click and the
 * edit button both go through _edit, which picks a dialog by the device's type id and hands it a
 * copy of the device. When that dialog is confirmed, _edit either removes the device from
 * DataSources or refreshes it there. The filter text boxes rebuild the filter predicate of the
 * collection's default view on every text change, and a toggle button opens and closes the popup
 * that holds them. Errors in the button and edit handlers are logged and shown through Program.
 */
using Babilon.Display.Windows;
using Babilon.Display;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TalsaTix.WPF.Windows;
using TalsaTix.Classes;
using Babilon.Display.Utils;
using Elvelor.Display.Regisztracio;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesEszkoz.xaml
    /// </summary>
    public partial class UCKezelesEszkoz : UserControl
    {
        /// <summary>
        /// Display name for this screen, inserted into the error messages of new_OnClick and _edit.
        /// </summary>
        protected string _ucName = "";

        public UCKezelesEszkoz()
        {
            InitializeComponent();
            _ucName = "Eszköz";
            // The grid's items and the filter both come from this shared instance. _filter reads
            // ODEntities.OC, so it relies on this assignment having run first.
            this.ODEntities = DataSources.Instance.Eszkozok;
        }

        /// <summary>
        /// Dependency property backed by ODEntitiesProperty so that it can serve as a binding
        /// source. It holds null until the constructor assigns it.
        /// </summary>
        public ObservableDictionary<uint, DBDevice> ODEntities
        {
            get { return (ObservableDictionary<uint, DBDevice>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<uint, DBDevice>), typeof(UCKezelesEszkoz), new PropertyMetadata(null));

        public void _init()
        {

        }

        /// <summary>
        /// Opens the type-selection dialog modally. Its result is not read here, so any
        /// registration and list update happen outside this handler.
        /// </summary>
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is built from the settings object held in
                // DBFelhasznaloBeallitasok.SettingsWindowEszkozTipusValasztas.
                var win = new WindowEszkozTipusValasztas(DBFelhasznaloBeallitasok.SettingsWindowEszkozTipusValasztas);
                win.ShowDialog();
            }
            catch (Exception exc)
            {
                // The exception is logged and shown with _ucName in the message, so it does not
                // propagate out of the click handler.
                Program.LogExceptionAndMessageBox(exc, "new_OnClick", string.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }
        /// <summary>
        /// This is the edit button path. Without a DBDevice selected it shows a warning instead of
        /// calling _edit, so _edit never gets null from here.
        /// </summary>
        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            var eszkoz = dataGrid.SelectedItem as DBDevice;
            if (eszkoz == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
            }
            else
                _edit(eszkoz);
        }
        /// <summary>
        /// Exports what dataGrid holds through the shared CSV helper. Any exception is logged and
        /// shown instead of leaving the handler.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "Export", "Hiba az exportáláskor!");
            }
        }
        /// <summary>
        /// Marks the routed event handled so it does not bubble to ancestor elements, then edits
        /// the selected row. A double-click with nothing selected does nothing.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null)
                return;
            _edit(dataGrid.SelectedItem as DBDevice);
        }

        /// <summary>
        /// Opens the edit dialog that matches the device's type id, always on a copy. The outcome
        /// is pushed back to DataSources only when the dialog returns true.
        /// </summary>
        private void _edit(DBDevice eszkoz)
        {
            try
            {
                // Editing is allowed only while the edit button is visible, so hiding bEdit also
                // disables the double-click path.
                if (bEdit.Visibility != Visibility.Visible)
                    return;

                // Every branch follows the same pattern: OriginalEntity is the grid item itself,
                // Entity is eszkoz.Copy(), and the main window is the owner. ShowDialog returns
                // true, false or null, and only true leads to an update. A type id that matches no
                // case opens nothing.
                switch (eszkoz.EszkozTipus.Id)
                {
                    case 1: 
                        {
                            // The dialog is given the entry picked by the EszkozFunkcio name from
                            // a freshly built parameter set. The 9, 34–39 and 88–93 branches do
                            // the same with their own parameter classes.
                            var par = new TalsaTix.Devices.RFIDReader.RFIDReaderParameters()[TalsaTix.Devices.RFIDReader.RFIDReaderParameterName.EszkozFunkcio];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            // Because the dialog edits a copy, a false or null result leaves the
                            // listed device as it was, and this method does nothing further.
                            if (res == true)
                            {
                                // The dialog reports deletion by flagging the copy. That flag
                                // decides between removing the device and refreshing it with the
                                // edited values.
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 9:
                        {
                            var par = new TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderParameters()[TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderParameterName.EszkozFunkcio];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 25:
                        {
                            var win = new WindowEditEszkozKullancs3(true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 24:
                        {
                            var win = new WindowEditEszkozInfopult(true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 30:
                        {
                            // Unlike the other reader branches, this branch and the 63 branch
                            // select the entry named FUNKCIO.
                            var par = new TalsaTix.Devices.RFIDTerminal.RFIDTerminalParameters()[TalsaTix.Devices.RFIDTerminal.RFIDTerminalParameterName.FUNKCIO];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 63:
                        {
                            var par = new TalsaTix.Devices.MunkaidoTerminal.MunkaidoTerminalParameters()[TalsaTix.Devices.MunkaidoTerminal.MunkaidoTerminalParameterName.FUNKCIO];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    // Six type ids share one branch. For example, a device with type id 36 opens
                    // the same dialog with the same RFIDReader4 parameter as one with id 34.
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                        {
                            var par = new TalsaTix.Devices.RFIDReader4.RFIDReader4Parameters()[TalsaTix.Devices.RFIDReader4.RFIDReader4ParameterName.EszkozFunkcio];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    // Same shape as the 34–39 group, but the parameter comes from
                    // RFIDReader4PinParameters.
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                    case 93:
                        {
                            var par = new TalsaTix.Devices.RFIDReader4Pin.RFIDReader4PinParameters()[TalsaTix.Devices.RFIDReader4Pin.RFIDReader4PinParameterName.EszkozFunkcio];
                            var win = new WindowEditEszkozBelepteto(par,true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    // Twenty type ids share WindowEditEszkozKullancs2, which takes no parameter
                    // argument.
                    case 2:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 11:
                    case 12:
                    case 13:
                    case 17:
                    case 26:
                    case 46:
                    case 54:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 77:
                    case 96:
                    case 145:
                    case 150:
                        {

                            var win = new WindowEditEszkozKullancs2(true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 7: //Parkolóhely figyelő
                        {
                            var win = new WindowEditEszkozParkolohelyFigyelo(true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }
                        }
                        break;
                    case 22: //SMS küldő
                        {
                            var win = new WindowEditEszkozSMSKuldo(true) { OriginalEntity = eszkoz, Entity = eszkoz.Copy(), Owner = Application.Current.MainWindow };
                            var res = win.ShowDialog();
                            if (res == true)
                            {
                                if (win.Entity.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(win.Entity);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(win.Entity);
                                }
                            }

                        }
                        break;
                    
                }

            }
            catch (Exception exc)
            {
                // Exceptions from the parameter lookup, the dialogs or DataSources all end here.
                // They are logged and shown with _ucName in the message.
                Program.LogExceptionAndMessageBox(exc, "_edit", string.Format("Hiba a {0} szerkesztésekor",_ucName));
            }
        }
        /// <summary>
        /// Stops SelectionChanged, a bubbling routed event, from reaching ancestor elements.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        #region Filter
        /// <summary>
        /// Rebuilds the filter of the default view over ODEntities.OC from the four text boxes. It
        /// also sets tbFilter.IsFiltered whenever any box holds text.
        /// </summary>
        private void _filter()
        {
            try
            {
                // The texts are lowercased once here and captured by the predicate, so each call
                // replaces the filter with one bound to the current texts.
                var tGyariSzam = tbGyariSzam.Text.ToLower();
                var tNev = tbNev.Text.ToLower();
                var tMegjegyzes = tbMegjegyzes.Text.ToLower();
                var tTipus = tbTipus.Text.ToLower();

                // IsFiltered becomes true as soon as one box is non-empty; for example, only
                // tbTipus holding "x" is enough.
                if (!string.IsNullOrEmpty(tGyariSzam) || !string.IsNullOrEmpty(tNev) || !string.IsNullOrEmpty(tMegjegyzes) || !string.IsNullOrEmpty(tTipus)) tbFilter.IsFiltered = true; else tbFilter.IsFiltered = false;

                // GetDefaultView returns the same view each time for the same collection. The
                // filter therefore applies to every binding that uses that default view, not only
                // this grid.
                System.ComponentModel.ICollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(ODEntities.OC);
                // Assigning Filter makes the view re-evaluate every item at once, which is how the
                // grid follows the typed text.
                collectionView.Filter = (item)=>
                {
                    DBDevice z = (DBDevice)item;
                    // A device is kept only if all four of its fields start with the matching
                    // text, and the checks stop at the first miss. An empty text matches any
                    // value, because every string starts with the empty string. For example, tbNev
                    // "ab" with the others empty keeps a device named "ABC-1", since "abc-1"
                    // starts with "ab". It hides one named "XAB".
                    bool ret = true;
                    var val = z.GyariSzam.ToString().ToLower();
                    if (val.StartsWith(tGyariSzam, StringComparison.InvariantCulture)) ret = true; else ret = false;
                    if (ret)
                    {
                        val = z.Nev.ToLower();
                        if (val.StartsWith(tNev, StringComparison.InvariantCulture)) ret = true; else ret = false;
                    }
                    if (ret)
                    {
                        val = z.Megjegyzes.ToLower();
                        if (val.StartsWith(tMegjegyzes, StringComparison.InvariantCulture)) ret = true; else ret = false;
                    }
                    if (ret)
                    {
                        val = z.EszkozTipus.Nev.ToLower();
                        if (val.StartsWith(tTipus, StringComparison.InvariantCulture)) ret = true; else ret = false;
                    }
                    return ret;
                };
            }
            catch (Exception exc)
            {
                // Failures here are only logged, with no message box, unlike the button handlers.
                Program.LogException(exc, "_filter", "Hiba a szűréskor! ");
            }
        }

        /// <summary>
        /// If the mouse is over the toggle, the click that closed the popup carries on to the
        /// toggle and changes IsChecked there. Otherwise the toggle is unchecked here so that it
        /// matches the closed popup.
        /// </summary>
        private void popUpFilter_Closed(object sender, EventArgs e)
        {
            if (!tbFilter.IsMouseOver)
                tbFilter.IsChecked = false;
        }

        /// <summary>
        /// Checked and Unchecked keep popUpFilter.IsOpen in step with the toggle state.
        /// </summary>
        private void tbFilter_Checked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = true;
        }

        private void tbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = false;
        }
        /// <summary>
        /// Each call rebuilds the filter from all four boxes, whichever box raised the event.
        /// </summary>
        private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            _filter();
        }

        #endregion        
    }

}
