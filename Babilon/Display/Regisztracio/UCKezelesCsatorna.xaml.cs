/*
 * Shows and edits DBCsatorna entities keyed by int Id, with ODEntities taken from the provider's
 * ODCsatorna dictionary at construction, so _init has nothing to do. No member of this control
 * writes to that dictionary. Refresh asks DBCsatornaProvider to reload all entries, and after a
 * confirmed WindowEditCsatorna dialog the entity is handed to RefreshEntity. Failures are logged
 * and shown with _ucName in the message.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Regisztracio
{
    public partial class UCKezelesCsatorna : UserControl
    {
        public static readonly DependencyProperty ODEntitiesProperty =
            DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<int, DBCsatorna>), typeof(UCKezelesCsatorna), new PropertyMetadata(null));
        
        protected string _ucName = "";        
        
        public UCKezelesCsatorna()
        {
            InitializeComponent();
            _ucName = "Csatorna";
            // Set right after InitializeComponent, so ODEntities holds the provider's dictionary
            // as soon as the control is constructed.
            ODEntities = DBCsatornaProvider.Instance.ODCsatorna;
        }

        public TalsaTix.Classes.ObservableDictionary<int, DBCsatorna> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<int, DBCsatorna>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public void _init()
        {

        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from the reload are caught here, so a caller such as new_OnClick
                // carries on after a failed reload.
                DBCsatornaProvider.Instance.RefreshOsszesCsatorna();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is built with false here and with true in _edit; a cancelled dialog
                // leaves everything unchanged.
                WindowEditCsatorna win = new WindowEditCsatorna(false) { Entity = new DBCsatorna(), Owner = Application.Current.MainWindow };
                if (win.ShowDialog() == true)
                {
                    // The refresh handler reads neither argument, so null is passed; the full
                    // reload runs before RefreshEntity on the new entity.
                    refresh_OnClick(sender, null);
                    DBCsatornaProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            DBCsatorna entity = dataGrid.SelectedItem as DBCsatorna;
            // A selection that is not a DBCsatorna becomes null through as and shows the warning
            // box.
            if (entity == null) TalsaTix.WPF.Windows.MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation, null, false);
            else _edit(entity);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Handled is set before the null check, so the click is consumed even with no
            // selection.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBCsatorna);
        }

        private void _edit(DBCsatorna originalEntity)
        {
            try
            {
                // Editing is allowed only while bEdit is visible, which covers the double-click
                // path too.
                if (bEdit.Visibility != Visibility.Visible) return;

                // Both OriginalEntity and Entity are copies, so the dialog never receives the
                // grid's own item.
                WindowEditCsatorna win = new WindowEditCsatorna(true) { OriginalEntity = originalEntity.Copy(), Entity = originalEntity.Copy(), Owner = Application.Current.MainWindow };
                if (win.ShowDialog() == true)
                {
                    DBCsatornaProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} szerkesztésekor", _ucName), null);
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stops the routed selection event from bubbling to ancestor elements.
            e.Handled = true;
        }

    }
}
