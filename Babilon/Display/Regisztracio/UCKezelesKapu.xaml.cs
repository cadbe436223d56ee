/*
 * Manages gate records, which are DBEszkozCsoport entities kept by the DBEszkozCsoportProvider
 * singleton and shown in a data grid. The constructor binds ODEntities to the provider's
 * ODEszkozCsoport dictionary, and every later change to the list goes through that provider's
 * refresh methods. Adding and editing open WindowEditKapu modally with the main window as owner,
 * and the provider is touched only when the dialog reports true. The reload, add, edit and export
 * paths catch exceptions and report them through Program.LogExceptionAndMessageBox.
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
    /// Interaction logic for UCKezelesKapu.xaml
    /// </summary>
    public partial class UCKezelesKapu
    {
        /// <summary>
        /// The default is null, so the grid shows nothing until the constructor assigns a
        /// dictionary.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<Int32, DBEszkozCsoport>), typeof(UCKezelesKapu), new PropertyMetadata(null));
        public ObservableDictionary<Int32, DBEszkozCsoport> ODEntities
        {
            get { return (ObservableDictionary<Int32, DBEszkozCsoport>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        /// <summary>
        /// The label is set after InitializeComponent and overwrites the empty field initializer.
        /// The bound collection comes from the provider and is assigned only once.
        /// </summary>
        public UCKezelesKapu()
        {
            InitializeComponent();
            _ucName = "Kapu";
            ODEntities = DBEszkozCsoportProvider.Instance.ODEszkozCsoport;
        }
        /// <summary>
        /// This label is formatted into the error messages for reloading, registering and editing.
        /// </summary>
        protected String _ucName = "";

        public void _init()
        {

        }

        /// <summary>
        /// Every gate is reloaded through the provider. new_OnClick also calls this with a null
        /// event argument, which is fine because neither argument is read.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBEszkozCsoportProvider.Instance.RefreshOsszesEszkozCsoport();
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
                // Passing false opens the window for creating a gate, starting from a new, empty
                // DBEszkozCsoport.
                WindowEditKapu window = new WindowEditKapu(false) { Entity = new DBEszkozCsoport(), Owner = Application.Current.MainWindow };
                if (window.ShowDialog() == true) 
                {
                    // The entire list is reloaded before the new entity is refreshed on its own,
                    // so that refresh runs on the reloaded collection.
                    refresh_OnClick(sender, null);
                    DBEszkozCsoportProvider.Instance.RefreshEntity(window.Entity);
                } 
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }
        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // A missing or differently typed selection gives null, and the user is told that
            // nothing is selected.
            DBEszkozCsoport selected = dataGrid.SelectedItem as DBEszkozCsoport;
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
        /// The event is marked handled even when the selection is empty. In that case the method
        /// returns without any message.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBEszkozCsoport);
        }

        /// <summary>
        /// If the bEdit button is not visible, this method exits immediately, so double-click
        /// editing is blocked whenever that button is hidden.
        /// </summary>
        private void _edit(DBEszkozCsoport originalEntity)
        {
            try
            {
                if (bEdit.Visibility != Visibility.Visible) return;
                // Passing true means editing. OriginalEntity and Entity each get their own Copy()
                // of the selected gate instead of the grid's own item.
                WindowEditKapu window = new WindowEditKapu(true) 
                { OriginalEntity = originalEntity.Copy(), Entity = originalEntity.Copy(), 
                  Owner = Application.Current.MainWindow};
                // A cancelled dialog changes nothing. A confirmed one refreshes just this entity,
                // without the full reload used after creation.
                if (window.ShowDialog() == true)
                {
                    DBEszkozCsoportProvider.Instance.RefreshEntity(window.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName),null);
            }
        }

        /// <summary>
        /// Handling SelectionChanged here stops the bubbling event before it reaches enclosing
        /// controls.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
