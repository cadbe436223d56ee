/*
 * Lists the DBMunkaidoSablon entries held by the DBMunkaidoSablonProvider singleton in a grid.
 * From it the user can reload them, create or edit one in a WindowEditMunkaidoSablon dialog, or
 * export the grid. Creating and editing both work on a separate entity, and they report back to
 * the provider through RefreshEntity only when the dialog returns true. Creating also reloads the
 * whole list first. Errors are logged and shown through Program.
 */
using Babilon.Display.Windows;
using Babilon.Display;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.WPF.Windows;
using TalsaTix.Classes;
using Babilon.Display.Utils;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesMunkaidoSablon.xaml
    /// </summary>
    public partial class UCKezelesMunkaidoSablon : UserControl
    {
        /// <summary>
        /// Display name inserted into the error messages of the refresh, new and edit handlers.
        /// </summary>
        protected string _ucName = "";

        public UCKezelesMunkaidoSablon()
        {
            InitializeComponent();
            _ucName = "Munkaidő sablon";
            // The grid's items come from the provider's shared dictionary rather than from a list
            // owned by this control.
            this.ODEntities = DBMunkaidoSablonProvider.Instance.ODMunkaidoSablon;
        }

        public ObservableDictionary<int, DBMunkaidoSablon> ODEntities
        {
            get { return (ObservableDictionary<int, DBMunkaidoSablon>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<int, DBMunkaidoSablon>), typeof(UCKezelesMunkaidoSablon), new PropertyMetadata(null));

        public void _init()
        {

        }

        /// <summary>
        /// Asks the provider to reload all entries. Errors are caught here and not passed to the
        /// caller.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DBMunkaidoSablonProvider.Instance.RefreshOsszesMunkaidoSablon();
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog gets a fresh entity and false, where _edit passes true and copies.
                var win = new WindowEditMunkaidoSablon(false) { Entity = new DBMunkaidoSablon(), Owner = Application.Current.MainWindow };
                var result = win.ShowDialog();
                if (result == true)
                {
                    // The full reload runs first and handles its own errors, so RefreshEntity
                    // still runs for the new entity even if the reload failed. It is called with
                    // null event args, which refresh_OnClick does not read.
                    refresh_OnClick(sender, null);
                    DBMunkaidoSablonProvider.Instance.RefreshEntity(win.Entity);
                }

            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "new_OnClick", string.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }
        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            var munkaidosablon = dataGrid.SelectedItem as DBMunkaidoSablon;
            if (munkaidosablon == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
            }
            else
               _edit(munkaidosablon);
        }
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "Export", "Hiba az exportáláskor!");
            }
        }
        /// <summary>
        /// Marks the event handled so it does not bubble further. With nothing selected, nothing is
        /// edited.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (dataGrid.SelectedItem == null)
                return;
              _edit(dataGrid.SelectedItem as DBMunkaidoSablon);
        }

        private void _edit(DBMunkaidoSablon originalEntity)
        {
            try
            {
                // Editing is allowed only while bEdit is visible, which also gates the
                // double-click path.
                if (bEdit.Visibility != Visibility.Visible)
                    return;

                // OriginalEntity and Entity are both copies, so the dialog never receives the
                // listed item itself. Changes reach the list only through RefreshEntity after a
                // true result.
                var win = new WindowEditMunkaidoSablon(true) {OriginalEntity=originalEntity.Copy(), Entity = originalEntity.Copy(), Owner = Application.Current.MainWindow };
                var result = win.ShowDialog();
                if (result == true)
                {
                    DBMunkaidoSablonProvider.Instance.RefreshEntity(win.Entity);
                }


            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "_edit", string.Format("Hiba a {0} szerkesztésekor",_ucName));
            }
        }
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

    }

}
