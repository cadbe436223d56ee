/*
 * Shows and edits a dictionary of DBCsatolo entities keyed by short Id. _init sets ODEntities to
 * the current Felhasznalo's ListCsatolo, and until then it is null, so new and edit fail into
 * their catch blocks and are logged. New and edit open WindowEditCsatolo modally over the main
 * window. On confirmation they update the dictionary by Id, pass the entity to the provider's
 * RefreshEntity, then call CreateCsatoloTreeView over the whole dictionary. Failures go to
 * Program.LogExceptionAndMessageBox with _ucName in the message.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Regisztracio
{
    public partial class UCKezelesCsatolo : UserControl
    {
        public static readonly DependencyProperty ODEntitiesProperty =
            DependencyProperty.Register("ODEntities", typeof(TalsaTix.Classes.ObservableDictionary<short, DBCsatolo>), typeof(UCKezelesCsatolo), new PropertyMetadata(null));

        /// <summary>
        /// Inserted into error messages; the constructor replaces the empty default.
        /// </summary>
        protected string _ucName = "";

        public UCKezelesCsatolo()
        {
            InitializeComponent();
            _ucName = "Logikai egység";
        }

        public TalsaTix.Classes.ObservableDictionary<short, DBCsatolo> ODEntities
        {
            get { return (TalsaTix.Classes.ObservableDictionary<short, DBCsatolo>)GetValue(ODEntitiesProperty); }
            set { SetValue(ODEntitiesProperty, value); }
        }

        public void _init()
        {
            ODEntities = DataSources.Instance.Felhasznalo.ListCsatolo;
        }

        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowEditCsatolo win = new WindowEditCsatolo(false) { Entity = new DBCsatolo(), Owner = Application.Current.MainWindow };
                if (win.ShowDialog() == true)
                {
                    // An existing key is kept, not overwritten: if Id 5 is already present, the
                    // old object stays in the dictionary.
                    if (!ODEntities.ContainsKey(win.Entity.Id)) ODEntities.Add(win.Entity.Id, win.Entity);
                    DBCsatoloProvider.Instance.RefreshEntity(win.Entity);
                    // Called after the dictionary change so the tree is built from a list that
                    // already holds the new entry.
                    DBCsatolo.CreateCsatoloTreeView(ODEntities);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} regisztrációjakor", _ucName), null);
            }
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // The as cast turns any selection that is not a DBCsatolo into null, which shows the
            // warning instead of editing.
            DBCsatolo entity = dataGrid.SelectedItem as DBCsatolo;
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
            // Handled is set first, so the double click is consumed even when nothing is selected.
            e.Handled = true;
            if (dataGrid.SelectedItem == null) return;
            _edit(dataGrid.SelectedItem as DBCsatolo);
        }

        private void _edit(DBCsatolo originalEntity)
        {
            try
            {
                // Editing works only while bEdit is visible, and this check also blocks the
                // double-click path.
                if (bEdit.Visibility != Visibility.Visible) return;

                // OriginalEntity is the stored object and Entity a Copy, so the dictionary changes
                // only after the dialog is confirmed.
                WindowEditCsatolo win = new WindowEditCsatolo(true) { OriginalEntity = originalEntity, Entity = originalEntity.Copy(), Owner = Application.Current.MainWindow };                
                if (win.ShowDialog() == true)
                {
                    // IsDeleted removes the key; otherwise the indexer replaces the entry under
                    // that Id, or adds it if the Id is new.
                    if (win.Entity.IsDeleted)
                    {
                        if (ODEntities.ContainsKey(win.Entity.Id)) ODEntities.Remove(win.Entity.Id);
                    }
                    else
                    {
                        ODEntities[win.Entity.Id] = win.Entity;   
                    }

                    DBCsatoloProvider.Instance.RefreshEntity(win.Entity);
                    DBCsatolo.CreateCsatoloTreeView(ODEntities);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodBase.GetCurrentMethod().Name, string.Format("Hiba a {0} szerkesztésekor", _ucName), null);
            }
        }

        /// <summary>
        /// Marking the event handled stops the routed selection event from bubbling to ancestor
        /// elements.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

    }
}
