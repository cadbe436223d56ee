/*
 * Exposes DBFelhasznalo records through ODEntities, which is bound once to the provider's
 * ODFelhasznalo collection, and handles reload, create, edit and CSV export. Create and edit open
 * WindowEditFelhasznalo modally, and on a true result the saved entity is pushed back through
 * DBFelhasznaloProvider.RefreshEntity. When the edited record has the Id of
 * DataSources.Instance.Felhasznalo, that in-memory user and its devices are updated as well.
 * Errors are logged and shown in a message box.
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
    /// Interaction logic for UCKezelesFelhasznalo.xaml
    /// </summary>
    public partial class UCKezelesFelhasznalo : UserControl
    {
        public UCKezelesFelhasznalo()
        {
            InitializeComponent();
            _ucName = "Felhasználó";
            // Set only here. refresh_OnClick and the dialog results work through the provider and
            // never reassign ODEntities.
            ODEntities = DBFelhasznaloProvider.Instance.ODFelhasznalo;
            
        }

        
        
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
           "ODEntities", typeof(ObservableDictionary<int, DBFelhasznalo>), typeof(UCKezelesFelhasznalo),
           new PropertyMetadata(null));
        public ObservableDictionary<int, DBFelhasznalo> ODEntities
        {
            get { return (ObservableDictionary<int, DBFelhasznalo>)GetValue(ODEntitiesProperty); }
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
                DBFelhasznaloProvider.Instance.RefreshOsszesFelhasznalo();
            }
            catch (Exception ex)
            {
                // With _ucName set in the constructor, the message reads "Hiba a Felhasználó
                // lekérdezésekor".
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // false selects create mode, so the dialog gets an empty DBFelhasznalo and no
                // OriginalEntity.
                WindowEditFelhasznalo win = new WindowEditFelhasznalo(false)
                {
                    Entity = new DBFelhasznalo() {                         
                    },

                    Owner = Application.Current.MainWindow
                };
                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // A full reload runs first, then RefreshEntity is applied to the dialog's
                    // entity. refresh_OnClick reads neither argument, so passing null for e has no
                    // effect.
                    refresh_OnClick(sender,null);
                    DBFelhasznaloProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            var currentEntity = dataGrid.SelectedItem as DBFelhasznalo;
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
            // Double-click on an empty selection returns without the warning that edit_OnClick
            // shows.
            if (dataGrid.SelectedItem == null)
            return;
            _edit(dataGrid.SelectedItem as DBFelhasznalo);
        }

        private void _edit(DBFelhasznalo originalEntity)
        {
            try
            {
                // Gating on bEdit means hiding that button also blocks double-click editing,
                // without a message.
                if (bEdit.Visibility != Visibility.Visible)
                    return;
                // The dialog gets two copies: OriginalEntity keeps the pre-edit values and Entity
                // is edited. The grid row object itself is never handed to the dialog.
                WindowEditFelhasznalo win = new WindowEditFelhasznalo(true)
                {
                    OriginalEntity = originalEntity.Copy(),
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };

                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // Compares the pre-edit Id with DataSources.Instance.Felhasznalo.
                    // RefreshFelhasznaloEszkozok receives both old and new versions while that
                    // object still holds its pre-edit values, and only then does Refresh overwrite
                    // it.
                    if (win.OriginalEntity.Id == DataSources.Instance.Felhasznalo.Id)
                    {
                        DataSources.Instance.RefreshFelhasznaloEszkozok(win.OriginalEntity, win.Entity);
                        DataSources.Instance.Felhasznalo.Refresh(win.Entity);
                    }
                    // Runs for every saved edit, whether or not it matched
                    // DataSources.Instance.Felhasznalo.
                    DBFelhasznaloProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
