/*
 * Runs a management panel that shows route entities from a shared provider in a data grid and lets
 * the user reload, add, edit and export them. The constructor points the ODEntities dependency
 * property at the provider singleton's ODUtvonal dictionary, so the list changes only when that
 * dictionary is reloaded through the provider. Adding and editing both open
 * WindowEditEszkozUtvonal as a modal dialog owned by the main window, and they change the provider
 * only when the dialog returns true. Errors from reloading, adding, editing and exporting are
 * caught and passed to Program.LogExceptionAndMessageBox instead of being propagated.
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
    /// Interaction logic for UCKezelesEszkozUtvonal.xaml
    /// </summary>
    public partial class UCKezelesEszkozUtvonal
    {
        /// <summary>
        /// The property is registered with a null default, so it holds no collection until the
        /// constructor assigns one.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<Int32, DBEszkozUtvonal>), typeof(UCKezelesEszkozUtvonal), new PropertyMetadata(null));
        public ObservableDictionary<Int32, DBEszkozUtvonal> ODEntities
        {
            get { return (ObservableDictionary<Int32, DBEszkozUtvonal>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        /// <summary>
        /// Field initializers run before this body, so the empty-string initializer on _ucName is
        /// always replaced with the label set here. The collection is assigned only once, so later
        /// changes to the list must arrive through this same provider object.
        /// </summary>
        public UCKezelesEszkozUtvonal()
        {
            InitializeComponent();
            _ucName = "Útvonal";
            ODEntities = DBEszkozUtvonalProvider.Instance.ODUtvonal;
        }
        /// <summary>
        /// This label is inserted into the reload, create and edit error messages through
        /// String.Format.
        /// </summary>
        protected String _ucName = "";

        public void _init()
        {

        }

        /// <summary>
        /// The whole list is reloaded through the provider, and ODEntities is never modified here
        /// directly. new_OnClick also calls this method with a null event argument, and that works
        /// because neither argument is read.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBEszkozUtvonalProvider.Instance.RefreshOsszesUtvonal();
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
                // Passing false opens the window in creation mode, the counterpart of the true
                // passed in _edit, and the window starts from a fresh DBEszkozUtvonal.
                WindowEditEszkozUtvonal window = new WindowEditEszkozUtvonal(false) { Entity = new DBEszkozUtvonal(), Owner = Application.Current.MainWindow };
                if (window.ShowDialog() == true) 
                {
                    // The full reload runs before RefreshEntity, so the single-entity refresh acts
                    // on the freshly loaded collection.
                    refresh_OnClick(sender, null);
                    DBEszkozUtvonalProvider.Instance.RefreshEntity(window.Entity);
                } 
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }
        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // Without a selection, the button shows a message to the user, whereas a double-click
            // with no selection returns silently.
            DBEszkozUtvonal selected = dataGrid.SelectedItem as DBEszkozUtvonal;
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
        /// The event is marked handled first, so the double-click stops travelling up the element
        /// tree even when nothing is selected.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBEszkozUtvonal);
        }

        /// <summary>
        /// Both the edit button and a double-click use this method. If the bEdit button is hidden,
        /// it returns without opening a dialog, so hiding that button also disables editing by
        /// double-click.
        /// </summary>
        private void _edit(DBEszkozUtvonal originalEntity)
        {
            try
            {
                if (bEdit.Visibility != Visibility.Visible) return;
                // Passing true opens the window in edit mode. The window receives two separate
                // Copy() results as OriginalEntity and Entity, so it gets a starting value and a
                // working value, and neither of them is the grid's own item.
                WindowEditEszkozUtvonal window = new WindowEditEszkozUtvonal(true) 
                { OriginalEntity = originalEntity.Copy(), Entity = originalEntity.Copy(), 
                  Owner = Application.Current.MainWindow};
                // If the dialog returns anything but true, the provider is left untouched. On
                // success only the edited entity is refreshed, unlike creation, which also reloads
                // the whole list.
                if (window.ShowDialog() == true)
                {
                    DBEszkozUtvonalProvider.Instance.RefreshEntity(window.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName),null);
            }
        }

        /// <summary>
        /// Marking SelectionChanged as handled stops this bubbling routed event from reaching
        /// handlers on enclosing controls.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
