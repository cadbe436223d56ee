/*
 * A user control that lists card records from a shared provider, with reload, add, edit, CSV
 * export and a prefix filter on card number, standard and guest name. Card numbers also arrive
 * from a shared RFID reader watcher. When keyboard focus is inside the control, a read opens the
 * new-card dialog prefilled with that number. When focus is elsewhere and the filter popup is
 * open, the number goes into the number filter instead. Typing a number and pressing Enter opens
 * the same new-card dialog. The guest button raises VendegEvent with the selected card for whoever
 * subscribes. SelectVendegKartya does the reverse: it narrows the list to one guest's cards and,
 * when exactly one row remains, opens that card's editor.
 */
namespace Babilon.Display.Regisztracio
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using TalsaTix.Classes;
  using TalsaTix.DatabaseManager.Entities;
  using TalsaTix.WPF.Windows;

  public partial class UCKezelesKartya : UserControl
  {
    public static readonly DependencyProperty
      ODEntitiesProperty = DependencyProperty.Register("ODEntities", typeof(ObservableDictionary<int, DBKartya>), typeof(UCKezelesKartya));

    public ObservableDictionary<int, DBKartya> ODEntities
    {
      get { return (ObservableDictionary<int, DBKartya>) GetValue(ODEntitiesProperty); }
      set { SetValue(ODEntitiesProperty, value); }
    }

    /// <summary>
    /// Handler signature for VendegEvent, carrying the selected card.
    /// </summary>
    public delegate void VendegEventHandler(object sender, DBKartya kartya); //create a delegate  
    public event VendegEventHandler VendegEvent; //our event

    protected string _ucName = "";

    public UCKezelesKartya()
    {
      InitializeComponent();
      _ucName = "Kártya";

      ODEntities = DBKartyaProvider.Instance.ODKartya;

      // Subscribes to every card read from the shared watcher. The handler itself decides from
      // focus and popup state whether the read concerns this control.
      DataSources.Instance.RFIDReaderWatcher.KartyaErkezettEvent += new RFIDReaderWatcher.KartyaErkezettEventHandler(rfidReaderWatcher_KartyaErkezettEvent);
      // Focusing the number box on load puts keyboard focus inside the control, which is the
      // condition that sends reader events to the new-card path.
      this.Loaded += new RoutedEventHandler(UCKezelesKartya_Loaded);
    }

    private void UCKezelesKartya_Loaded(object sender, RoutedEventArgs e)
    {
      tbKartyaSzam.Focus();
    }

    private void rfidReaderWatcher_KartyaErkezettEvent(object sender, uint kartya)
    {
      try
      {
        // Focus is checked first, so the filter popup only receives the number when focus lies
        // outside the control.
        if (this.IsKeyboardFocusWithin)
        {
          // Pads to ten digits, so 12345 shows here as "0000012345", while the dialog's box below
          // gets plain "12345".
          tbKartyaSzam.Text = kartya.ToString("0000000000");

          WindowEditKartya win = new WindowEditKartya(false);
          win.Entity = new DBKartya() { Szam = kartya};

          win.tbKartyaSzam.Text = kartya.ToString();

          win.Owner = Application.Current.MainWindow;
            // After confirmation, reloads all cards and then refreshes the provider with a Copy of
            // the saved entity.
            if (win.ShowDialog() == true)
            {
              refresh_OnClick(sender, null);
              DBKartyaProvider.Instance.RefreshEntity(win.Entity.Copy());
            }
        }
        else if (popUpFilter.IsOpen)
        {
          tbSzam.Text = kartya.ToString();
        }
      }
      catch (Exception ex)
      {
        Program.LogException(ex, "rfidReaderWatcher_KartyaErkezettEvent", string.Format("Hiba az rfidReaderWatcher_KartyaErkezettEvent eseményben"));
      }
    }


    public void _init()
    { 
    }

    /// <summary>
    /// Clears the number and standard filter boxes and puts the guest's name into the guest box,
    /// whose filter matches by name prefix, so other guests whose names start with the same text
    /// stay listed too. A null guest throws at vendeg.Nev and is reported through the catch.
    /// </summary>
    public void SelectVendegKartya(DBVendeg vendeg)
    {
      try
      {
        // Both arguments are passed as null, which refresh_OnClick never reads.
        refresh_OnClick(null, null);

        tbSzam.Text = "";
        tbSzabvany.Text = "";
        tbVendeg.Text = vendeg.Nev;

        // Opens the editor directly only when exactly one row is in the grid. With zero or several
        // rows, the list is left for the user to choose from.
        if (dataGrid.Items.Count == 1)
        {
          dataGrid.SelectedItem = dataGrid.Items[0];
          edit_OnClick(null, null);
        }
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "SelectVendegKartya", "Hiba a vendég kártyáinak lekérdezésekor!");
      }
    }


    #region Controls

    private void refresh_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        DBKartyaProvider.Instance.RefreshOsszesKartya();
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
        WindowEditKartya win = new WindowEditKartya(false);
        win.Entity = new DBKartya();
        win.Owner = Application.Current.MainWindow;

        if (win.ShowDialog() == true)
        {
          refresh_OnClick(sender, null);
          DBKartyaProvider.Instance.RefreshEntity(win.Entity);
        }
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "new_OnClick", string.Format("Hiba a {0} regisztrációjakor", _ucName));
      }
    }

    private void edit_OnClick(object sender, RoutedEventArgs e)
    {
      DBKartya entity = dataGrid.SelectedItem as DBKartya;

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

      _edit(dataGrid.SelectedItem as DBKartya);
    }

    private void _edit(DBKartya originalEntity)
    {
      try
      {
        if (bEdit.Visibility != Visibility.Visible)
          return;

        WindowEditKartya win = new WindowEditKartya(true);
        win.OriginalEntity = originalEntity.Copy();
        win.Entity = originalEntity.Copy();
        win.Owner = Application.Current.MainWindow;

        if (win.ShowDialog() == true)
        {
          DBKartyaProvider.Instance.RefreshEntity(win.Entity);
        }
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "_edit", string.Format("Hiba a {0} szerkesztésekor", _ucName));
      }
    }

    private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      e.Handled = true;
    }

    /// <summary>
    /// Requires a selected card, then raises VendegEvent with this control as sender. With no
    /// subscriber, nothing further happens.
    /// </summary>
    private void bVendeg_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        DBKartya entity = dataGrid.SelectedItem as DBKartya;

        if (entity == null)
        {
          MessageBoxWindow.Show(string.Format("Nincs kijelölt {0}!", _ucName), Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }

        RaiseVendegEvent(this, entity);
      }
      catch (Exception exc)
      {
        Program.LogExceptionAndMessageBox(exc, "Vendeg_OnClick", "Hiba a kártya tulajdonosának megnyitásakor!");
      }
    }


    /// <summary>
    /// On Enter, every non-digit is replaced in place by '0', so the length is kept: "12a4" becomes
    /// "1204". The result is written back, parsed as a uint, and the new-card dialog opens only if
    /// parsing succeeds. The text is then selected, so the next entry replaces it.
    /// </summary>
    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        int caretPos = 0;
        
        TextBox tb = sender as TextBox;
        string newText = tb.Text;

        string text = tb.Text;

        // caretPos tracks the index of each character. Because each Remove is followed by an
        // Insert of one character, indices in newText stay aligned with those in text.
        foreach (var chr in text)
        {
          switch (chr)
          {
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
              break;
            default:
              newText = newText.Remove(caretPos, 1);
              newText = newText.Insert(caretPos, "0");
              break;
          }
          caretPos++;
        }

        tb.Text = newText;


        if (!string.IsNullOrEmpty(newText))
        {
          uint uintKartyaSzam = 0;
          // Parsing fails on values above 4294967295; for example, an eleven-digit entry opens no
          // dialog and leaves only the cleaned text.
          if (uint.TryParse(newText, out uintKartyaSzam))
          {
            WindowEditKartya win = new WindowEditKartya(false);
            win.Entity = new DBKartya() { Szam = uintKartyaSzam };
            win.tbKartyaSzam.Text = uintKartyaSzam.ToString();
            win.Owner = Application.Current.MainWindow;

            if (win.ShowDialog() == true)
            {
              refresh_OnClick(sender, null);
              DBKartyaProvider.Instance.RefreshEntity(win.Entity.Copy());
            }
          }
        }
        tb.SelectAll();
      } 
    }

    /// <summary>
    /// The null check covers the case where nothing has subscribed to VendegEvent.
    /// </summary>
    private void RaiseVendegEvent(object sender, DBKartya kartya)
    {
      if (VendegEvent != null)
        VendegEvent(sender, kartya);
    }
    #endregion


    #region Filter

    /// <summary>
    /// The card number is compared in its plain decimal form without leading zeros. For card 12345,
    /// the box "123" matches but "0123" does not, which fits the reader handler writing the
    /// unpadded number into tbSzam.
    /// </summary>
    private void _filter()
    {
      try
      {
        string tSzam = tbSzam.Text.ToLower();
        string tSzabvany = tbSzabvany.Text.ToLower();
        string tSzemely = tbVendeg.Text.ToLower();

        if (string.IsNullOrEmpty(tSzam) && string.IsNullOrEmpty(tSzabvany) && string.IsNullOrEmpty(tSzemely))
          tbFilter.IsFiltered = false;
        else
          tbFilter.IsFiltered = true;

        var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(ODEntities.OC);
        // All three criteria are lower-cased prefix tests applied in order. Each later field is
        // read only if the earlier tests passed.
        dataView.Filter = item =>
        {
          DBKartya tItem = (DBKartya)item;
          bool rval = true;
          string text = tItem.Szam.ToString().ToLower();
          

          if (text.StartsWith(tSzam, StringComparison.InvariantCulture))
            rval = true;
          else
            rval = false;


          if (rval)
          {
            text = tItem.SzabvanyString.ToLower();
            if (text.StartsWith(tSzabvany, StringComparison.InvariantCulture))
              rval = true;
            else
              rval = false;
          }
          

          if (rval)
          {
            text = tItem.Vendeg.Nev.ToLower();
            if (text.StartsWith(tSzemely, StringComparison.InvariantCulture))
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
    /// Every keystroke rebuilds the whole filter from the current text of all three boxes.
    /// </summary>
    private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
    {
      _filter();
    }

    #endregion
  }
}
