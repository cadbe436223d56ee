/*
 * Lists card groups in a grid bound to the shared KartyaCsoportok dictionary and lets the user
 * create, edit, delete and export them through WindowEditKartyaCsoport. The list is updated
 * directly: a confirmed dialog adds a new entry to the dictionary, replaces an edited one by id,
 * or removes one flagged as deleted. Edit requests come from the edit button or a double-click,
 * and both go through _edit. Failures are logged and shown to the user; they are not passed on to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for UCKezelesKartyaCsoport.xaml
    /// </summary>

    public partial class UCKezelesKartyaCsoport : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Display name of the managed entity, built into the error messages; the constructor sets
        /// it.
        /// </summary>
        protected string _ucName = "";
        /// <summary>
        /// Holds the id-keyed collection the XAML binds to. The default is null until the
        /// constructor assigns the shared instance.
        /// </summary>
        public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<int, DBKartyaCsoport>), typeof(UCKezelesKartyaCsoport), new PropertyMetadata(null));
        public TalsaTix.Classes.ObservableDictionary<int, DBKartyaCsoport> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<int, DBKartyaCsoport>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public UCKezelesKartyaCsoport()
        {
            InitializeComponent();
            _ucName = "Kártya csoport";
            // Assigns the instance held by DataSources rather than a copy, so additions and
            // removals made here are seen by every other user of that dictionary.
            ODEntities = DataSources.Instance.KartyaCsoportok;
        }

        public void _init()
        {
        }

        #region button events/methods/filters
        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowEditKartyaCsoport wEdit = new WindowEditKartyaCsoport(false)
                {
                    Entity = new DBKartyaCsoport(),
                    Owner = Application.Current.MainWindow
                };
                // ShowDialog returns true only when the user confirms; a cancelled or closed
                // dialog leaves the list untouched.
                if (wEdit.ShowDialog() == true)
                {
                    // Add is called only when the id is not already a key, so a dialog that
                    // returns an existing id leaves the current entry in place.
                    if (!ODEntities.ContainsKey(wEdit.Entity.Id))
                        ODEntities.Add(wEdit.Entity.Id, wEdit.Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "new_OnClick", String.Format("Hiba a {0} regisztrációjakor", _ucName));
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null both when nothing is selected and when the row is not a
            // DBKartyaCsoport, and either case gets the warning.
            var selected = dataGrid.SelectedItem as DBKartyaCsoport;
            if (selected == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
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

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the double-click from bubbling further. An empty
            // selection is ignored silently here, while the edit button warns.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;

            _edit(dataGrid.SelectedItem as DBKartyaCsoport);
        }

        private void _edit(DBKartyaCsoport originalEntity)
        {
            try
            {
                // The dialog gets the grid's own object as OriginalEntity and a copy to edit, so a
                // cancelled edit does not touch the displayed row.
                WindowEditKartyaCsoport wEdit = new WindowEditKartyaCsoport(true)
                {
                    OriginalEntity = originalEntity,
                    Entity = originalEntity.Copy(),
                    Owner = Application.Current.MainWindow
                };
                if (wEdit.ShowDialog() == true)
                {
                    // A confirmed dialog can delete through the IsDeleted flag on the edited copy;
                    // the entry is then removed by id, and a missing id is skipped.
                    if (wEdit.Entity.IsDeleted)
                    {
                        if (ODEntities.ContainsKey(wEdit.Entity.Id))
                            ODEntities.Remove(wEdit.Entity.Id);
                    }
                    else
                    {
                        // Otherwise the edited copy replaces the entry stored under its id, which
                        // swaps the displayed row for the new object.
                        ODEntities[wEdit.Entity.Id] = wEdit.Entity;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_edit", String.Format("Hiba a {0} szerkesztésekor", _ucName));
            }
        }
        #endregion

        #region eventhandlers

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handling the bubbling SelectionChanged here keeps the grid's selection changes from
            // reaching handlers in the parent elements.
            e.Handled = true;
        }
        #endregion
    }
}
