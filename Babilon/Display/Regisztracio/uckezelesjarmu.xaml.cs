/*
 * A user control that lists vehicle records held by a shared provider and lets the user reload
 * them all, add or edit one through a modal edit window, and export the grid to CSV. ODEntities
 * holds the provider's own dictionary, not a separate list. After a confirmed dialog the saved
 * entity is passed back to the provider through RefreshEntity. The filter text boxes rebuild a
 * prefix filter on the default view of that dictionary's OC collection each time any of them
 * changes.
 */
namespace Babilon.Display.Regisztracio
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using TalsaTix.Classes;
  using TalsaTix.DatabaseManager.Entities;
  using TalsaTix.WPF.Windows;

  public partial class UCKezelesJarmu : UserControl
  {
    /// <summary>
    /// Registered without metadata, so it has no default value and no change callback.
    /// </summary>
    public static readonly DependencyProperty
      ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<int, DBJarmu>), typeof(UCKezelesJarmu));

    public ObservableDictionary<int, DBJarmu> ODEntities
    {
      get { return (ObservableDictionary<int, DBJarmu>) GetValue(ODEntitiesProperty); }
      set { SetValue(ODEntitiesProperty, value); }
    }

    /// <summary>
    /// Used only to fill the error-message templates below.
    /// </summary>
    protected string _ucName = "";

    public UCKezelesJarmu()
    {
      InitializeComponent();
      _ucName = "Jármű";

      // Assigns the provider's dictionary itself, so reloading through the provider changes what
      // this control holds without reassigning the property.
      ODEntities = DBJarmuProvider.Instance.ODJarmu;
    }


    public void _init()
    {
    }


    #region Controls

    /// <summary>
    /// Errors are logged and shown here rather than rethrown, so callers such as new_OnClick carry
    /// on after a failed reload. The event arguments are never read, which is why callers pass
    /// null.
    /// </summary>
    private void refresh_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        DBJarmuProvider.Instance.RefreshOsszesJarmu();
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
        // Opens the window with false, where _edit passes true, and starts it from an empty
        // entity.
        WindowEditJarmu win = new WindowEditJarmu(false);
        win.Entity = new DBJarmu();
        win.Owner = Application.Current.MainWindow;

        if (win.ShowDialog() == true)
        {
          // On confirmation, reloads every vehicle first and then refreshes the saved entity in
          // the provider.
          refresh_OnClick(sender, null);
          DBJarmuProvider.Instance.RefreshEntity(win.Entity);
        }
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "new_OnClick", string.Format("Hiba a {0} regisztrációjakor", _ucName));
      }
    }

    /// <summary>
    /// Toolbar path: warns when no DBJarmu row is selected, otherwise uses the same editor as a
    /// double-click.
    /// </summary>
    private void edit_OnClick(object sender, RoutedEventArgs e)
    {
      DBJarmu entity = dataGrid.SelectedItem as DBJarmu;

      if (entity == null)
      {
        MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      _edit(entity);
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

    private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;

      if (dataGrid.SelectedItem == null)
        return;

      _edit(dataGrid.SelectedItem as DBJarmu);
    }

    private void _edit(DBJarmu originalEntity)
    {
      try
      {
        // The edit button's visibility acts as a gate, so a double-click cannot open the editor
        // while that button is hidden.
        if (bEdit.Visibility != Visibility.Visible)
          return;

        WindowEditJarmu win = new WindowEditJarmu(true);
        // The window receives two results of Copy(), one as the original and one to edit, never
        // the grid row itself.
        win.OriginalEntity = originalEntity.Copy();
        win.Entity = originalEntity.Copy();
        win.Owner = Application.Current.MainWindow;

        if (win.ShowDialog() == true)
        {
          DBJarmuProvider.Instance.RefreshEntity(win.Entity);
        }
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "_edit", string.Format("Hiba a {0} szerkesztésekor", _ucName));
      }
    }

    /// <summary>
    /// Marking the routed event handled stops it from bubbling to parent elements.
    /// </summary>
    private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      e.Handled = true;
    }

    #endregion


    #region Filter

    /// <summary>
    /// Every non-empty box must be a case-insensitive prefix of its field. An empty box always
    /// matches, because StartsWith("") is true. For example, the box "ab" keeps "ABC-123"
    /// ("abc-123" starts with "ab"), but "bc" drops it.
    /// </summary>
    private void _filter()
    {
      try
      {
        string tRendszam = tbRendszam.Text.ToLower();
        string tMegjegyzes = tbMegjegyzes.Text.ToLower();
        string tGyartmany = tbGyartmany.Text.ToLower();
        string tTipus = tbTipus.Text.ToLower();

        if (string.IsNullOrEmpty(tRendszam) && string.IsNullOrEmpty(tMegjegyzes) && string.IsNullOrEmpty(tGyartmany) && string.IsNullOrEmpty(tTipus))
          tbFilter.IsFiltered = false;
        else
          tbFilter.IsFiltered = true;

        var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(ODEntities.OC);
        // Fields are tested in order, and once one fails the later ones are skipped. A filter is
        // installed even when every box is empty, and it then keeps every item.
        dataView.Filter = item =>
        {
          DBJarmu tItem = (DBJarmu)item;
          bool rval = true;
          string text = tItem.Rendszam.ToLower();


          if (text.StartsWith(tRendszam, StringComparison.InvariantCulture))
            rval = true;
          else
            rval = false;


          if (rval)
          {
            text = tItem.Megjegyzes.ToLower();
            if (text.StartsWith(tMegjegyzes, StringComparison.InvariantCulture))
              rval = true;
            else
              rval = false;
          }

          if (rval)
          {
            text = tItem.Gyartmany.Nev.ToLower();
            if (text.StartsWith(tGyartmany, StringComparison.InvariantCulture))
              rval = true;
            else
              rval = false;
          }

          if (rval)
          {
            text = tItem.Tipus.Nev.ToLower();
            if (text.StartsWith(tTipus, StringComparison.InvariantCulture))
              rval = true;
            else
              rval = false;
          }



          return rval;
        };
      }
      catch (Exception ex)
      {
        Program.LogException(ex, "_filter", "Hiba a szűréskor! ");
      }
    }

    /// <summary>
    /// Unchecks the toggle when the popup closes, unless the mouse is over the toggle, in which
    /// case that click is left to change the toggle itself.
    /// </summary>
    private void popUpFilter_Closed(object sender, EventArgs e)
    {
      if (!tbFilter.IsMouseOver)
        tbFilter.IsChecked = false;
    }

    private void tbFilter_Checked(object sender, RoutedEventArgs e)
    {
      popUpFilter.IsOpen = true;
    }

    private void tbFilter_Unchecked(object sender, RoutedEventArgs e)
    {
      popUpFilter.IsOpen = false;
    }

    /// <summary>
    /// Every keystroke rebuilds the whole filter from the current text of all the boxes.
    /// </summary>
    private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
    {
      _filter();
    }

    #endregion
  }
}
