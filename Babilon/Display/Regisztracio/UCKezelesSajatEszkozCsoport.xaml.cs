/*
 * Exposes a user's DBSajatEszkozCsoport collection through ODEntities and handles creating,
 * editing, deleting and CSV export from dataGrid. The collection is swapped in on the captured
 * context whenever DBFelhasznaloProvider reports a user change. Create and edit open
 * WindowEditSajatEszkozCsoport modally. Only on a true result do they update
 * DataSources.Instance.Felhasznalo.ListEszkozCsoport and mirror the change on the main window's
 * device borders. Errors in the click handlers are logged and shown in a message box instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesSajatEszkozCsoport.xaml
    /// </summary>
    public partial class UCKezelesSajatEszkozCsoport : UserControl
    {
        /// <summary>
        /// Captured on the constructing thread so the user-changed handler can set ODEntities from
        /// there, since a dependency property is tied to its owning thread.
        /// </summary>
        private SynchronizationContext _context ;

        public UCKezelesSajatEszkozCsoport()
        {
            InitializeComponent();
            _context = SynchronizationContext.Current;
            _ucName = "Eszköz csoport";
            // ODEntities stays null until this event first fires, because nothing else in this
            // control assigns it.
            DBFelhasznaloProvider.Instance.FelhasznaloChangedEvent += Instance_FelhasznaloChangedEvent;
        }

        void Instance_FelhasznaloChangedEvent(DBFelhasznalo o, DBFelhasznalo n)
        {
            SendOrPostCallback callback = (obj) =>
                {
                    try
                    {

                        ODEntities = n.ListEszkozCsoport;
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a null n, is only logged, with no message box, and
                        // the previous collection stays in place.
                        Program.LogException(ex, "Instance_FelhasznaloChangedEvent", String.Format("Hiba"));                        
                    }
                };

            // Send is synchronous, so the raising thread waits until ODEntities has been replaced.
            _context.Send(callback,null);
        }
        
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
          "ODEntities", typeof(ObservableDictionary<int, DBSajatEszkozCsoport>), typeof(UCKezelesSajatEszkozCsoport),
          new PropertyMetadata(null));
        public ObservableDictionary<int, DBSajatEszkozCsoport> ODEntities
        {
            get { return (ObservableDictionary<int, DBSajatEszkozCsoport>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        protected string _ucName = "";



        public void _init()
        {
          
            
        }
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowEditSajatEszkozCsoport win = new WindowEditSajatEszkozCsoport(false)
                {
                    Entity = new DBSajatEszkozCsoport(),
                    Owner = Application.Current.MainWindow
                    
                };
                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // Only a true dialog result counts. An Id already in the list is skipped, so a
                    // duplicate key gets neither a second entry nor a second border.
                    if (!DataSources.Instance.Felhasznalo.ListEszkozCsoport.ContainsKey(win.Entity.Id))
                    {
                        // Separate copies go to the list and to the main window, so the stored
                        // entry and the border are distinct objects.
                        var clone = win.Entity.Copy();
                        DataSources.Instance.Felhasznalo.ListEszkozCsoport.Add(clone.Id, clone);
                        DataSources.Instance.MainWindow.AddDeviceBorder(clone.Copy());
                    }
                }
                                
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            var currentEntity = dataGrid.SelectedItem as DBSajatEszkozCsoport;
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
            // Unlike edit_OnClick, an empty selection returns here without a warning.
            e.Handled = true;
            if (dataGrid.SelectedItem == null)
                return;
            _edit(dataGrid.SelectedItem as DBSajatEszkozCsoport);
        }

        private void _edit(DBSajatEszkozCsoport originalEntity)
        {
            try
            {
                // Both the button and double-click pass through here, so hiding bEdit also
                // disables double-click editing, silently.
                if (bEdit.Visibility != Visibility.Visible)
                    return;
                // OriginalEntity keeps the pre-edit values and Entity is the working copy. The
                // grid row object is never handed to the dialog.
                WindowEditSajatEszkozCsoport win = new WindowEditSajatEszkozCsoport(true)
                {
                    OriginalEntity = originalEntity.Copy(),
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };

                bool? dialogresult = win.ShowDialog();
                if (dialogresult == true)
                {
                    // The dialog signals deletion through IsDeleted.
                    if (win.Entity.IsDeleted)
                    {
                        DataSources.Instance.Felhasznalo.ListEszkozCsoport.Remove(win.Entity.Id);
                        DataSources.Instance.MainWindow.RemoveDeviceBorder(win.Entity);
                    }
                    else
                    {
                        // Refresh updates the stored entry in place, and that same object then
                        // refreshes its border. A missing Id throws KeyNotFoundException, which
                        // the catch logs and reports.
                        DataSources.Instance.Felhasznalo.ListEszkozCsoport[win.Entity.Id].Refresh(win.Entity);
                        DataSources.Instance.MainWindow.RefreshDeviceBorder(DataSources.Instance.Felhasznalo.ListEszkozCsoport[win.Entity.Id]);
                       
                    }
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
