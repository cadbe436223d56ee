/*
 * Lets the user list, reload, register, edit and export zone records in a data grid. The
 * constructor points ODEntities at the dictionary exposed by DBZonaProvider.Instance, so changes
 * made through the provider appear in the grid. Registering and editing both open WindowEditZona
 * modally over the main window, passing false for a new zone and true for an edit. The provider is
 * updated only when the dialog returns true. Every handler catches its own exceptions and reports
 * them through Program.LogExceptionAndMessageBox.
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
    /// Interaction logic for UCKezelesZona.xaml
    /// </summary>
    public partial class UCKezelesZona : UserControl
    {
        /// <summary>
        /// Registered as a dependency property with a null default so the grid can bind to it; it
        /// is null only until the constructor runs.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
        "ODEntities", typeof(ObservableDictionary<int, DBZona>), typeof(UCKezelesZona), new PropertyMetadata(null));

        public ObservableDictionary<int, DBZona> ODEntities
        {
            get { return (ObservableDictionary<int, DBZona>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        /// <summary>
        /// Fills the {0} slot of the error texts, so "Hiba a {0} szerkesztésekor" becomes "Hiba a
        /// Zóna szerkesztésekor".
        /// </summary>
        protected string _ucName = "";

        public UCKezelesZona()
        {
            InitializeComponent();
            _ucName = "Zóna";
            // A local value referencing the dictionary object ODZona returns at construction; a
            // later replacement of that object on the provider would not be seen here.
            ODEntities = DBZonaProvider.Instance.ODZona;
        }

        public void _init()
        {
        }

        #region Gomb események

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBZonaProvider.Instance.RefreshOsszesZona();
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
                var wDialog = new WindowEditZona(false);
                wDialog.Entity = new DBZona();
                wDialog.Owner = Application.Current.MainWindow;
                // False or null from the nullable result (cancel or close) means nothing is
                // reloaded.
                if (wDialog.ShowDialog() == true)
                {
                    // refresh_OnClick does not read its event args, so null is passed; it reports
                    // its own failure, after which RefreshEntity below still runs.
                    refresh_OnClick(sender, null);
                    DBZonaProvider.Instance.RefreshEntity(wDialog.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            DBZona originalEntity = dataGrid.SelectedItem as DBZona;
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
            _edit(dataGrid.SelectedItem as DBZona);
        }

        #endregion

        #region Private szubrutinok

        private void _edit(DBZona originalEntity)
        {
            try
            {
                // Both the edit button and a double click end up here, so hiding bEdit turns off
                // editing from both.
                if (bEdit.Visibility != Visibility.Visible) return;
                var wDialog = new WindowEditZona(true);
                // Copy() results, not the grid's row object, go to the dialog; on success the
                // provider receives the edited entity.
                wDialog.OriginalEntity = originalEntity.Copy();
                wDialog.Entity = originalEntity.Copy();
                wDialog.Owner = Application.Current.MainWindow;
                if (wDialog.ShowDialog() == true)
                {
                    DBZonaProvider.Instance.RefreshEntity(wDialog.Entity);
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
