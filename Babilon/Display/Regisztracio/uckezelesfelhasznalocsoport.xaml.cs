/*
 * Exposes DBFelhasznaloCsoport records through ODEntities, which is bound once to the provider's
 * ODFelhasznaloCsoport collection, and handles reload, create, edit and CSV export. Create and
 * edit open WindowEditFelhasznaloCsoport modally, and on a true result the saved entity goes back
 * through DBFelhasznaloCsoportProvider.RefreshEntity; nothing else is updated locally. Errors are
 * logged and shown in a message box.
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
    /// Interaction logic for UCKezelesFelhasznaloCsoport.xaml
    /// </summary>
    public partial class UCKezelesFelhasznaloCsoport : UserControl
    {
        public UCKezelesFelhasznaloCsoport()
        {
            InitializeComponent();
            _ucName = "Felhasználó csoport";
            // Set only here. Reloads and dialog results go through the provider and never reassign
            // ODEntities.
            ODEntities = DBFelhasznaloCsoportProvider.Instance.ODFelhasznaloCsoport;
            
        }

        
        
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
           "ODEntities", typeof(ObservableDictionary<int, DBFelhasznaloCsoport>), typeof(UCKezelesFelhasznaloCsoport),
           new PropertyMetadata(null));
        public ObservableDictionary<int, DBFelhasznaloCsoport> ODEntities
        {
            get { return (ObservableDictionary<int, DBFelhasznaloCsoport>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        protected string _ucName="";



        public void _init()
        {

        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBFelhasznaloCsoportProvider.Instance.RefreshOsszesFelhasznaloCsoport();
            }
            catch (Exception ex)
            {
                // With _ucName set in the constructor, the message reads "Hiba a Felhasználó
                // csoport lekérdezésekor".
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // false selects create mode, with an empty DBFelhasznaloCsoport and no
                // OriginalEntity.
                WindowEditFelhasznaloCsoport win = new WindowEditFelhasznaloCsoport(false)
                {
                    Entity = new DBFelhasznaloCsoport()
                    {                         
                    },

                    Owner = Application.Current.MainWindow
                };
                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // Reloads everything first, then applies RefreshEntity to the dialog's entity.
                    // refresh_OnClick ignores both arguments, so a null e has no effect.
                    refresh_OnClick(sender,null);
                    DBFelhasznaloCsoportProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // as yields null for an empty selection or for a row of another type, and either case
            // triggers the warning.
            var currentEntity = dataGrid.SelectedItem as DBFelhasznaloCsoport;
            if (currentEntity == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;

            }
            _edit(currentEntity);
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
            // Unlike edit_OnClick, an empty selection returns silently.
            if (dataGrid.SelectedItem == null)
            return;
            _edit(dataGrid.SelectedItem as DBFelhasznaloCsoport);
        }

        private void _edit(DBFelhasznaloCsoport originalEntity)
        {
            try
            {
                // Both entry points pass this check, so hiding bEdit also blocks double-click
                // editing without any message.
                if (bEdit.Visibility != Visibility.Visible)
                    return;
                // The dialog gets two copies, OriginalEntity with the pre-edit values and Entity
                // to edit, and never the grid row object itself.
                WindowEditFelhasznaloCsoport win = new WindowEditFelhasznaloCsoport(true)
                {
                    OriginalEntity = originalEntity.Copy(),
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };

                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // There is no IsDeleted branch here; every true result is handled by
                    // RefreshEntity alone.
                    DBFelhasznaloCsoportProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so grid selection changes do not bubble to parent elements.
            e.Handled = true;
        }
    }
}
