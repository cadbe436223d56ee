/*
 * Lists people from the shared DBVendegProvider collection, filters them by name, comment and
 * group prefixes, and opens WindowEditVendeg to create or edit them. Unlike the card-group list,
 * confirmed dialogs are not written into the dictionary here; the result is handed to the provider
 * through RefreshOsszesVendeg and RefreshEntity. SelectVendeg lets other code jump to a card's
 * owner: it refreshes, puts the owner's name into the name filter, and opens the editor when
 * exactly one row is left. The card button raises VendegKartyaEvent with the selected person for a
 * listener outside this control to handle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Windows.Data;
using TalsaTix.WPF.Windows;
using Babilon.Display.Utils;
using Elvelor.Display.Regisztracio;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesVendeg.xaml
    /// </summary>
    public partial class UCKezelesVendeg : System.Windows.Controls.UserControl
    {
        protected string _ucName = "";
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<int, DBVendeg>), typeof(UCKezelesVendeg), new PropertyMetadata(null));
        public TalsaTix.Classes.ObservableDictionary<int, DBVendeg> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<int, DBVendeg>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public UCKezelesVendeg()
        {
            InitializeComponent();
            // Display name used in the error messages and in the no-selection warning of the card
            // button.
            _ucName = "Személy";
            // Binds the provider's own dictionary, so provider refreshes show up in this grid
            // without reassigning the property.
            ODEntities = DBVendegProvider.Instance.ODVendeg;
        }

        public void _init()
        {
        }

        /// <summary>
        /// Expects kartya and its Vendeg to be non-null. Any exception is logged and shown instead
        /// of propagating.
        /// </summary>
        public void SelectVendeg(DBKartya kartya)
        {
            try
            {
                // refresh_OnClick catches its own errors, so a failed refresh does not stop the
                // lookup below.
                refresh_OnClick(null, null);
                DBVendeg vendeg = DBVendegProvider.Instance.GetVendeg(kartya.Vendeg.Id);
                tbNev.Text = vendeg.Nev;
                // Clears the other two filter fields so only the name prefix limits the grid.
                tbMegjegyzes.Text = "";
                tbVendegCsoport.Text = "";
                // Editing opens only when exactly one row is left. For example, a name that is
                // also a prefix of two other names leaves three rows, and the user has to choose.
                if (dataGrid.Items.Count == 1)
                {
                    dataGrid.SelectedItem = dataGrid.Items[0];
                    // edit_OnClick then passes through _edit's visibility check on bEdit, so no
                    // dialog appears while the edit button is hidden.
                    edit_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "SelectVendeg", "Hiba a kártya tulajdonosának lekérdezésekor!");
            }
        }

        #region button events/methods/filters
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBVendegProvider.Instance.RefreshOsszesVendeg();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowEditVendeg wEdit = new WindowEditVendeg(false)
                {
                    Entity = new DBVendeg(),
                    Owner = Application.Current.MainWindow
                };
                if (wEdit.ShowDialog() == true)
                {
                    // After a confirmed create, all people are reloaded first and then the new
                    // entity is refreshed on its own.
                    refresh_OnClick(sender, null);
                    DBVendegProvider.Instance.RefreshEntity(wEdit.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // A null selection or a row of another type both end in the warning below.
            var selected = dataGrid.SelectedItem as DBVendeg;
            if (selected == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            _edit(selected);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;

            _edit(dataGrid.SelectedItem as DBVendeg);
        }

        private void _edit(DBVendeg originalEntity)
        {
            try
            {
                // Editing is possible only while bEdit is visible, which also blocks double-click
                // and SelectVendeg from opening the dialog.
                if (bEdit.Visibility != Visibility.Visible) return;
                // OriginalEntity and Entity are two separate copies, so nothing the dialog does
                // reaches the grid's object directly.
                WindowEditVendeg wEdit = new WindowEditVendeg(true)
                {
                    OriginalEntity = originalEntity.Copy(),
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };
                if (wEdit.ShowDialog() == true)
                {
                    // The confirmed result goes back through the provider instead of being written
                    // into ODEntities here.
                    DBVendegProvider.Instance.RefreshEntity(wEdit.Entity);
                }
                // Runs whether or not the dialog was confirmed, after any RefreshEntity call, and
                // empties the attachment bytes on the dialog's copy.
                wEdit.Entity.Csatolmany = new byte[0];
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }

        #endregion

        #region eventhandlers

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        private void bKartya_OnClick(object sender, RoutedEventArgs e)
        {
            var selected = dataGrid.SelectedItem as DBVendeg;

            if (selected == null)
            {
                MessageBoxWindow.Show(String.Format("Nincs kijelölt {0}!", _ucName), Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Passes this control, not the button, as the sender.
            RaiseVendegKartyaEvent(this, selected);
        }

        public delegate void VendegKartyaEventHandler(object sender, DBVendeg vendeg);
        public event VendegKartyaEventHandler VendegKartyaEvent;
        private void RaiseVendegKartyaEvent(Object sender, DBVendeg vendeg)
        {
            // The null check avoids invoking an event that has no subscribers.
            if (VendegKartyaEvent != null)
                VendegKartyaEvent(sender, vendeg);
        }

        #endregion

        #region filters

        /// <summary>
        /// Rebuilds the filter of the collection's default view from the three text boxes. Matching
        /// is a lower-cased prefix test, and an empty box matches everything, because StartsWith
        /// with an empty string is true.
        /// </summary>
        private void _filter()
        {
            try
            {
                string tNev = tbNev.Text.ToLower();
                string tMegjegyzes = tbMegjegyzes.Text.ToLower();
                string tSzemelyCsoport = tbVendegCsoport.Text.ToLower();

                // The toggle shows the filtered state when any of the three boxes is non-empty,
                // since the expression equals "name, comment or group is non-empty".
                if (!(String.IsNullOrEmpty(tNev) && String.IsNullOrEmpty(tMegjegyzes)) || !String.IsNullOrEmpty(tSzemelyCsoport))
                    tbFilter.IsFiltered = true;
                else
                    tbFilter.IsFiltered = false;

                // The filter is set on the default view of ODEntities.OC, which WPF shares with
                // every binding to that collection that has no view of its own.
                ICollectionView view = CollectionViewSource.GetDefaultView(ODEntities.OC);
                view.Filter = delegate(Object item)
                {
                    DBVendeg s = (DBVendeg)item;
                    bool tmp = true;

                    String tmpStr = s.Nev.ToString().ToLower();
                    if (tmpStr.StartsWith(tNev, StringComparison.InvariantCulture)) tmp = true;
                    else tmp = false;

                    // Each later field is compared only while the earlier ones still match. For
                    // example, name "ko" on "Kovács" matches, and an empty comment box then
                    // matches as well.
                    if (tmp)
                    {
                        tmpStr = s.Megjegyzes.ToLower();
                        if (tmpStr.StartsWith(tMegjegyzes, StringComparison.InvariantCulture)) tmp = true;
                        else tmp = false;
                    }

                    if (tmp)
                    {
                        tmpStr = s.VendegCsoport.Nev.ToLower();
                        if (tmpStr.StartsWith(tSzemelyCsoport, StringComparison.InvariantCulture)) tmp = true;
                        else tmp = false;
                    }

                    return tmp;
                };
            }
            catch (Exception ex)
            {
                // Filter errors are only logged, with no message box, because this runs on every
                // keystroke.
                Program.LogException(ex, "_filter", "Hiba a szűréskor! ");
            }
        }

        private void popUpFilter_Closed(object sender, EventArgs e)
        {
            // If the mouse is over the toggle, its own click unchecks it, so unchecking here could
            // reopen the popup at once.
            if (!tbFilter.IsMouseOver)
                tbFilter.IsChecked = false;
        }

        private void tbFilter_Checked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = true;
        }

        private void tbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = false;
        }

        private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            _filter();
        }
        #endregion
    }
}
