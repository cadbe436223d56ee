/*
 * Lets the user view, edit and export device-type records in a data grid, with no handlers for
 * reloading or creating records. ODEntities gets its data from a binding to
 * DataSources.Instance.EszkozTipusok rather than from a one-time assignment. Editing goes through
 * WindowEditEszkozTipus, opened modally over the main window. When that dialog returns true, its
 * entity is applied with Refresh to the row object the grid holds, and no provider is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesEszkozTipus.xaml
    /// </summary>
    public partial class UCKezelesEszkozTipus : UserControl
    {
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
        "ODEntities", typeof(ObservableDictionary<int, DBEszkozTipus>), typeof(UCKezelesEszkozTipus), new PropertyMetadata(null));

        public ObservableDictionary<int, DBEszkozTipus> ODEntities
        {
            get { return (ObservableDictionary<int, DBEszkozTipus>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        protected string _ucName = "";

        public UCKezelesEszkozTipus()
        {
            InitializeComponent();
            // Fills the {0} slot of the edit error text, giving "Hiba a Eszköz tipus
            // szerkesztésekor".
            _ucName = "Eszköz tipus";
            // A binding keeps ODEntities following EszkozTipusok whenever that property raises a
            // change notification; a plain assignment would not.
            var binding = new Binding("EszkozTipusok");
            binding.Source = DataSources.Instance;
            SetBinding(ODEntitiesProperty, binding);
        }

        public void _init()
        {
        }

        #region Gomb események

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            DBEszkozTipus originalEntity = dataGrid.SelectedItem as DBEszkozTipus;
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
            _edit(dataGrid.SelectedItem as DBEszkozTipus);
        }

        private void _edit(DBEszkozTipus originalEntity)
        {
            try
            {
                // Both the edit button and a double click end up here, so hiding bEdit turns off
                // editing from both.
                if (bEdit.Visibility != Visibility.Visible) return;
                var wDialog = new WindowEditEszkozTipus(true);
                wDialog.OriginalEntity = originalEntity.Copy();
                wDialog.Entity = originalEntity.Copy();
                wDialog.Owner = Application.Current.MainWindow;
                if (wDialog.ShowDialog() == true)
                {
                    // The result goes into the grid's own row object, not a copy, so the grid
                    // shows the change without reloading the list.
                    originalEntity.Refresh(wDialog.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so marking it handled keeps it from reaching handlers on
            // enclosing selector controls.
            e.Handled = true;
        }

        #endregion

    }
}
