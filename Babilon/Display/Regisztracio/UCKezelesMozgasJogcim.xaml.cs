/*
 * Shows and edits DBMozgasJogcim entities keyed by short Id, with ODEntities taken at construction
 * from DBMozgasJogcimProvider's ODMozgasJogcim dictionary, so _init is empty. Refresh reloads all
 * entries through the provider, and a confirmed WindowEditMozgasJogcim dialog passes its entity to
 * RefreshEntity. After an edit, the static DBMozgasJogcim.KILEPES also takes the new name when its
 * Id matches. Errors are logged and shown with _ucName in the message.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Regisztracio
{
    public partial class UCKezelesMozgasJogcim : UserControl
    {
        public static readonly DependencyProperty ODEntitiesProperty =
            DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<short, DBMozgasJogcim>), typeof(UCKezelesMozgasJogcim), new PropertyMetadata(null));
        
        /// <summary>
        /// Inserted into error messages; the constructor sets the real value.
        /// </summary>
        protected string _ucName = "";

        public UCKezelesMozgasJogcim()
        {
            InitializeComponent();
            _ucName = "Mozgás jogcím";
            // Assigned once here; no other member of this class sets ODEntities.
            ODEntities = DBMozgasJogcimProvider.Instance.ODMozgasJogcim;
        }

        public TalsaTix.Classes.ObservableDictionary<short, DBMozgasJogcim> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<short, DBMozgasJogcim>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public void _init()
        {

        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Caught here, so a failed reload called from new_OnClick does not stop the
                // RefreshEntity call that follows it.
                DBMozgasJogcimProvider.Instance.RefreshOsszesMozgasJogcim();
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
                WindowEditMozgasJogcim win = new WindowEditMozgasJogcim(false) { Entity = new DBMozgasJogcim(), Owner = Application.Current.MainWindow };
                if (win.ShowDialog() == true)
                {
                    // Passing null is accepted because the refresh handler ignores its arguments;
                    // the reload runs before RefreshEntity.
                    refresh_OnClick(sender, null);
                    DBMozgasJogcimProvider.Instance.RefreshEntity(win.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            DBMozgasJogcim entity = dataGrid.SelectedItem as DBMozgasJogcim;
            // A selection that is not a DBMozgasJogcim becomes null through as and shows the
            // warning box.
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
            // Handled is set before the selection is checked, so even a double click with nothing
            // selected is consumed.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBMozgasJogcim);
        }

        private void _edit(DBMozgasJogcim originalEntity)
        {
            try
            {
                // A hidden bEdit disables editing from both the button and the double click.
                if (bEdit.Visibility != Visibility.Visible) return;

                // The dialog gets two copies, so the object shown in the grid is not the one it
                // edits.
                WindowEditMozgasJogcim win = new WindowEditMozgasJogcim(true) { OriginalEntity = originalEntity.Copy(), Entity = originalEntity.Copy(), Owner = Application.Current.MainWindow };
                if (win.ShowDialog() == true)
                {
                    // The name sync below runs only after RefreshEntity, and only when the edited
                    // Id equals KILEPES.Id; for example, renaming the entry with that Id copies
                    // its new Nev onto the static KILEPES instance.
                    DBMozgasJogcimProvider.Instance.RefreshEntity(win.Entity);
                    //Kilépés megnevezése változott
                    if (win.Entity.Id == DBMozgasJogcim.KILEPES.Id) DBMozgasJogcim.KILEPES.Nev = win.Entity.Nev;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} szerkesztésekor", _ucName), null);
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the selection event from bubbling to ancestor elements.
            e.Handled = true;
        }

    }
}
