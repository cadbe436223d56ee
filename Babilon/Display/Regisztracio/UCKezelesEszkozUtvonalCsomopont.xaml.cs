/*
 * Runs a grid panel for route checkpoint entities, backed by the ODUtvonalCsomopont dictionary of
 * the DBEszkozUtvonalCsomopontProvider singleton. The constructor binds ODEntities to that
 * dictionary once, and the refresh, create and edit actions then work through the provider instead
 * of editing the collection here. Creating and editing open WindowEditEszkozUtvonalCsomopont
 * modally over the main window, with a flag that selects the mode. Provider updates follow only a
 * dialog result of true. Exceptions from these actions and from the CSV export are logged and
 * shown to the user by Program.LogExceptionAndMessageBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesEszkozUtvonalCsomopont.xaml
    /// </summary>
    public partial class UCKezelesEszkozUtvonalCsomopont
    {
        /// <summary>
        /// The default value is null, so the grid has no source until the constructor runs.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<Int32, DBEszkozUtvonalCsomopont>), typeof(UCKezelesEszkozUtvonalCsomopont), new PropertyMetadata(null));
        public ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> ODEntities
        {
            get { return (ObservableDictionary<Int32, DBEszkozUtvonalCsomopont>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        /// <summary>
        /// InitializeComponent comes first, so the named controls such as dataGrid and bEdit exist
        /// before the handlers can use them. The label assigned here overrides the field's empty
        /// initializer, because initializers run before the constructor body.
        /// </summary>
        public UCKezelesEszkozUtvonalCsomopont()
        {
            InitializeComponent();
            _ucName = "Útvonal ellenörzőpont";
            ODEntities = DBEszkozUtvonalCsomopontProvider.Instance.ODUtvonalCsomopont;
        }
        /// <summary>
        /// This text names the entity kind in the formatted error messages.
        /// </summary>
        protected String _ucName = "";

        public void _init()
        {

        }

        /// <summary>
        /// The provider reloads every checkpoint, and the grid follows through the bound
        /// dictionary. new_OnClick calls this method with a null RoutedEventArgs, which is harmless
        /// because the arguments are unused.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBEszkozUtvonalCsomopontProvider.Instance.RefreshOsszesUtvonalCsomopont();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing false means a new record, and the dialog edits a newly constructed
                // DBEszkozUtvonalCsomopont.
                WindowEditEszkozUtvonalCsomopont window = new WindowEditEszkozUtvonalCsomopont(false) { Entity = new DBEszkozUtvonalCsomopont(), Owner = Application.Current.MainWindow };
                if (window.ShowDialog() == true) 
                {
                    // On a successful save, the complete reload happens first and the individual
                    // RefreshEntity call follows, so the saved entity is refreshed against the
                    // reloaded data.
                    refresh_OnClick(sender, null);
                    DBEszkozUtvonalCsomopontProvider.Instance.RefreshEntity(window.Entity);
                } 
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }
        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // The `as` cast yields null both when nothing is selected and when the selected item
            // has another type, and in either case the user sees the no-selection message.
            DBEszkozUtvonalCsomopont selected = dataGrid.SelectedItem as DBEszkozUtvonalCsomopont;
            if (selected == null)
            {
                TalsaTix.WPF.Windows.MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName);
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

        /// <summary>
        /// The event is set as handled before the selection check, so no outer handler sees the
        /// double-click. An empty selection just returns, without a message.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBEszkozUtvonalCsomopont);
        }

        /// <summary>
        /// This method is shared by the button and the double-click handlers. When bEdit is not
        /// visible it does nothing, so the button's visibility also controls whether double-click
        /// editing works.
        /// </summary>
        private void _edit(DBEszkozUtvonalCsomopont originalEntity)
        {
            try
            {
                if (bEdit.Visibility != Visibility.Visible) return;
                // Passing true selects edit mode. OriginalEntity and Entity are filled from two
                // separate Copy() calls, so the dialog never receives the grid's own item.
                WindowEditEszkozUtvonalCsomopont window = new WindowEditEszkozUtvonalCsomopont(true) 
                { OriginalEntity = originalEntity.Copy(), Entity = originalEntity.Copy(), 
                  Owner = Application.Current.MainWindow};
                // Only a true result updates the provider, and then only the edited entity is
                // refreshed rather than the whole list.
                if (window.ShowDialog() == true)
                {
                    DBEszkozUtvonalCsomopontProvider.Instance.RefreshEntity(window.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName),null);
            }
        }

        /// <summary>
        /// Marking the bubbling SelectionChanged event as handled keeps it from propagating to
        /// parent controls.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
