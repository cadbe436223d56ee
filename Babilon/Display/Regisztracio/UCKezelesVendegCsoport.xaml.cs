/*
 * Lists person groups from the shared DBVendegCsoportProvider collection and opens
 * WindowEditVendegCsoport to create or edit them. Results are not written into the dictionary by
 * this control; a confirmed dialog sends the entity, and for edits each entry of the dialog's
 * _listToroltTulajdonsag, back through the providers' refresh methods. Errors are logged and shown
 * to the user through Program.LogExceptionAndMessageBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using System.Windows.Input;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesVendegCsoport.xaml
    /// </summary>
    public partial class UCKezelesVendegCsoport : System.Windows.Controls.UserControl
    {
        protected string _ucName = "";
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<int, DBVendegCsoport>), typeof(UCKezelesVendegCsoport), new PropertyMetadata(null));
        public TalsaTix.Classes.ObservableDictionary<int, DBVendegCsoport> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<int, DBVendegCsoport>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public UCKezelesVendegCsoport()
        {
            InitializeComponent();
            _ucName = "Személy csoport";
            // Binds the provider's dictionary instance itself, so a refresh through the provider
            // shows up in this grid.
            ODEntities = DBVendegCsoportProvider.Instance.ODVendegCsoport;
        }

        public void _init()
        {
        }

        #region button events/methods/filters
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBVendegCsoportProvider.Instance.RefreshOsszesVendegCsoport();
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
                WindowEditVendegCsoport wEdit = new WindowEditVendegCsoport(false)
                {
                    Entity = new DBVendegCsoport(),
                    Owner = Application.Current.MainWindow
                };
                if (wEdit.ShowDialog() == true)
                {
                    // A confirmed create reloads every group first and then refreshes the new
                    // entity by itself.
                    refresh_OnClick(sender, null);
                    DBVendegCsoportProvider.Instance.RefreshEntity(wEdit.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // A null or foreign-typed selection leads to the warning.
            var selected = dataGrid.SelectedItem as DBVendegCsoport;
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
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Handled stops the double-click from bubbling; an empty selection returns silently.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;

            _edit(dataGrid.SelectedItem as DBVendegCsoport);
        }

        private void _edit(DBVendegCsoport originalEntity)
        {
            try
            {
                // While bEdit is hidden, both the edit button path and the double-click path stop
                // here without any message.
                if (bEdit.Visibility != Visibility.Visible) return;
                // Both dialog properties get separate copies, so cancelling leaves the grid's
                // object unchanged.
                WindowEditVendegCsoport wEdit = new WindowEditVendegCsoport(true)
                {
                    OriginalEntity = originalEntity.Copy(),
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };
                if (wEdit.ShowDialog() == true)
                {
                    DBVendegCsoportProvider.Instance.RefreshEntity(wEdit.Entity);
                    // Every DBTulajdonsag that the dialog collected in _listToroltTulajdonsag is
                    // refreshed through its own provider after the group itself; an empty list
                    // refreshes nothing more.
                    foreach (DBTulajdonsag item in wEdit._listToroltTulajdonsag)
                    {
                        DBTulajdonsagProvider.Instance.RefreshEntity(item);
                    }
                }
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
            // Handling the bubbling SelectionChanged keeps grid selection changes from reaching
            // parent elements.
            e.Handled = true;
        }
        #endregion
    }
}
