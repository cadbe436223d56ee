/*
 * Lets the user list, reload, create, edit and export company records in a data grid. The
 * constructor points ODEntities at the dictionary that DBCegProvider.Instance exposes, so reloads
 * made through the provider show up in this grid. Creating and editing both open WindowEditCeg
 * modally over the main window. The provider is touched only when that dialog returns true. Each
 * handler catches its own exceptions and reports them through Program.LogExceptionAndMessageBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesCeg.xaml
    /// </summary>
    public partial class UCKezelesCeg : UserControl
    {
        /// <summary>
        /// Registered as a dependency property with a null default so the grid can bind to it; it
        /// is null only until the constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
        "ODEntities", typeof(ObservableDictionary<short, DBCeg>), typeof(UCKezelesCeg), new PropertyMetadata(null));

        public ObservableDictionary<short, DBCeg> ODEntities
        {
            get { return (ObservableDictionary<short, DBCeg>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        /// <summary>
        /// Fills the {0} slot of the error texts, so "Hiba a {0} lekérdezésekor" becomes "Hiba a
        /// Cég lekérdezésekor".
        /// </summary>
        protected string _ucName = "";

        public UCKezelesCeg()
        {
            InitializeComponent();
            _ucName = "Cég";
            // This is a local value holding the dictionary object ODCeg returns at this moment; if
            // the provider later replaced ODCeg with a new object, this control would not see it.
            ODEntities = DBCegProvider.Instance.ODCeg;
        }

        public void _init()
        {
        }

        #region Gomb események

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBCegProvider.Instance.RefreshOsszesCeg();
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
                var wDialog = new WindowEditCeg(false);
                wDialog.Entity = new DBCeg();
                wDialog.Owner = Application.Current.MainWindow;
                // ShowDialog returns a nullable bool, so both false and null (a cancelled or
                // closed dialog) skip the refresh.
                if (wDialog.ShowDialog() == true)
                {
                    // refresh_OnClick never reads its event args, so null is passed; it catches
                    // its own failure, so RefreshEntity below still runs.
                    refresh_OnClick(sender, null);
                    DBCegProvider.Instance.RefreshEntity(wDialog.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            DBCeg originalEntity = dataGrid.SelectedItem as DBCeg;
            if (originalEntity == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            _edit(originalEntity);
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
            // Stops the double click from bubbling further; with no selected row nothing happens.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBCeg);
        }

        #endregion

        #region Private szubrutinok

        private void _edit(DBCeg originalEntity)
        {
            try
            {
                // Both the edit button and a double click end up here, so hiding bEdit turns off
                // editing from both.
                if (bEdit.Visibility != Visibility.Visible) return;
                var wDialog = new WindowEditCeg(true);
                wDialog.OriginalEntity = originalEntity.Copy();
                wDialog.Entity = originalEntity.Copy();
                wDialog.Owner = Application.Current.MainWindow;
                if (wDialog.ShowDialog() == true)
                {
                    DBCegProvider.Instance.RefreshEntity(wDialog.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }

        #endregion

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so marking it handled keeps it from reaching handlers on
            // enclosing selector controls.
            e.Handled = true;
        }
    }
}
