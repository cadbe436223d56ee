namespace Babilon.Display.Windows
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using TalsaTix.Devices;
  using TalsaTix.WPF.Controls;
  using TalsaTix.WPF.Converters;
  using TalsaTix.WPF.Windows;
  using TalsaTix.DatabaseManager.Entities;
  using TalsaTix.DatabaseManager;

  /// <summary>
  /// Interaction logic for WindowGlobalSettings.xaml
  /// </summary>
  public partial class WindowGlobalSettings : MyToolScaleWindow
  {
    // Az aszinkron metódusok aszinkron eljárás hívásához szükséges delegate.
    public delegate void AsyncEszkozCsoportBeallitasokDelegate(List<AParameter> changedParameters, List<AParameter> changedParametersPC, List<DeviceInformation> listDI);

    #region member var (private)

    private SynchronizationContext _context;

    #endregion
    
    // Az adatbázishoz szükséges repositoryk.
    BeallitasokRepository _repoBeallitasok;
    BeallitasokPCRepository _repoBeallitasokPC;

    List<DeviceInformation> _listDI;

    #region ctor

    /// <summary>
    /// Létrehozza az eszközcsoport beállításait megjelenítő ablakot.
    /// </summary>
    /// <param name="parameters">Eszköz paraméterek.</param>
    /// <param name="parametersPC">PC paraméterek.</param>
    /// <param name="header">Az ablak címéhez fűzött szöveg.</param>
    /// <param name="listDI">Az eszközcsoport eszközei.</param>
    public WindowGlobalSettings(IParameters parameters, ParametersPC parametersPC, string header, List<DeviceInformation> listDI)
    {
      DesiredWidth = 620;
      DesiredHeight = 640;
      InitSize();
      InitializeComponent();
      // Captured on the UI thread so the save callback, which runs on a thread-pool thread, can
      // marshal back to it through Send.
      _context = SynchronizationContext.Current;

      Title += header;

      // Edits bind to the copy. The original keeps the starting values, and OK compares the two to
      // find what changed.
      OriginalParameters = parameters;
      Parameters = OriginalParameters.Copy();

      // The same copy-and-compare rule applies to the PC parameters.
      OriginalParametersPC = parametersPC;
      ParametersPC = OriginalParametersPC.Copy() as ParametersPC;

      // Kept for the background save, which writes the changed values to every device in this
      // list.
      _listDI = listDI;
      // Az RowDefiniton-öket a paraméterek ikszelésénél adjuk a griddhez.
      for (int i = 0; i < Parameters.DictParameters.Keys.Count; i++)
      {
        // One Auto row is reserved for every device and PC parameter, hidden ones included.
        // Parameters are placed only at rows 0..count-1, so extra rows stay empty at zero height.
        gParameters.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
      }
      for (int i = 0; i < ParametersPC.DictParameters.Keys.Count; i++)
      {
        gParameters.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
      }
      // Shared row index for both the device and the PC loop, so PC parameters continue below the
      // device ones in the same grid.
      int count = 0;
      foreach (AParameter ap in Parameters.DictParameters.Values)
      {
        // Hidden or disabled parameters get no row. Group 2 parameters go to the notification tab
        // instead.
        if (!(ap.IsVisible && ap.IsEnabled) || ap.ParameterGroup == 2)
          continue;

        // A paraméterek rowindex-el számolnak.
        MyTextBlock labelName = _createParameterTextBlock(ap, count);
        // A parameter missing from this list has differing values across the group's devices, so
        // its label is marked red.
        if (!Parameters.ListAzonosErtekuParameterek.Contains(ap))
        {
          labelName.Background = System.Windows.Media.Brushes.Red;
          // Comboboxnál alapból a legelső elem van kiválasztva, 
          // így ha azonos értékű akkor nem észleli a felhasználó.
          if (ap.VisualType == VisualType.ComboBox)
          {
            // Both the copy and the original get "-1". With no selection shown, the user sees that
            // the value differs. Because both sides match, the parameter counts as changed on OK
            // only if the user picks a value.
            ap.Value = "-1";
            OriginalParameters.DictParameters[ap.DBName].Value = "-1";
          }
          // A checkboxnál sincs semmi szöveg. ("")
          if (ap.VisualType == VisualType.CheckBox)
          {
            // Same rule for checkboxes: the value is set on both sides, so an untouched mixed
            // checkbox is not saved.
            ap.Value = "-1";
            OriginalParameters.DictParameters[ap.DBName].Value = "-1";
          }
        }
        gParameters.Children.Add(labelName);
        _addParameter(ap, count);
        // Incremented only for shown parameters, so the rows stay contiguous with no gaps.
        count++;
      }
      // PC parameters get the same treatment, checked against the PC's own list of equal-valued
      // parameters.
      foreach (var ap in ParametersPC.DictParameters.Values)
      {
        if (!(ap.IsVisible && ap.IsEnabled) || ap.ParameterGroup == 2)
          continue;

        // A paraméterek rowindex-el számolnak.
        MyTextBlock labelName = _createParameterTextBlock(ap, count);
        if (!ParametersPC.ListAzonosErtekuParameterek.Contains(ap))
        {
          labelName.Background = System.Windows.Media.Brushes.Red;
          // Comboboxnál alapból a legelső elem van kiválasztva, 
          // így ha azonos értékű akkor nem észleli a felhasználó.
          if (ap.VisualType == VisualType.ComboBox)
          {
            ap.Value = "-1";
            OriginalParametersPC.DictParameters[ap.DBName].Value = "-1";
          }
          // A checkboxnál sincs semmi szöveg. ("")
          if (ap.VisualType == VisualType.CheckBox)
          {
            ap.Value = "-1";
            OriginalParametersPC.DictParameters[ap.DBName].Value = "-1";
          }
        }
        gParameters.Children.Add(labelName);
        _addParameter(ap, count);
        count++;
      }

      // Az ErtesitesBeallitasok indexelése a változók számának újraindításával kezdődik.
      count = 0;

      // Ertesites paraméterek feltöltése a gridekbe.
      foreach (var ap in Parameters.GetParameterGroup(2).Values)
      {
        // Only group 2 parameters are listed here. Rows restart from 0 because this is a separate
        // grid.
        if (!(ap.IsVisible && ap.IsEnabled))
          continue;

        // A paraméterek rowindex-el számolnak.
        MyTextBlock labelName = _createParameterTextBlock(ap, count);
        if (!Parameters.ListAzonosErtekuParameterek.Contains(ap))
        {
          labelName.Background = System.Windows.Media.Brushes.Red;
          // Comboboxnál alapból a legelső elem van kiválasztva, 
          // így ha azonos értékű akkor nem észleli a felhasználó.
          if (ap.VisualType == VisualType.ComboBox)
          {
            ap.Value = "-1";
            OriginalParameters.DictParameters[ap.DBName].Value = "-1";
          }
          // A checkboxnál sincs semmi szöveg. ("")
          if (ap.VisualType == VisualType.CheckBox)
          {
            ap.Value = "-1";
            OriginalParameters.DictParameters[ap.DBName].Value = "-1";
          }
        }
        gErtesites.Children.Add(labelName);
        // If the parameter is not a ParameterErtesites, `as` yields null.
        _addErtesites(ap as ParameterErtesites, count);
        count++;
      }
      foreach (var ap in ParametersPC.GetParameterGroup(2).Values)
      {
        if (!(ap.IsVisible && ap.IsEnabled))
          continue;

        // A paraméterek rowindex-el számolnak.
        MyTextBlock labelName = _createParameterTextBlock(ap, count);
        if (!ParametersPC.ListAzonosErtekuParameterek.Contains(ap))
        {
          labelName.Background = System.Windows.Media.Brushes.Red;
          // Comboboxnál alapból a legelső elem van kiválasztva, 
          // így ha azonos értékű akkor nem észleli a felhasználó.
          if (ap.VisualType == VisualType.ComboBox)
          {
            ap.Value = "-1";
            OriginalParametersPC.DictParameters[ap.DBName].Value = "-1";
          }
          // A checkboxnál sincs semmi szöveg. ("")
          if (ap.VisualType == VisualType.CheckBox)
          {
            ap.Value = "-1";
            OriginalParametersPC.DictParameters[ap.DBName].Value = "-1";
          }
        }
        // Device and PC notification parameters share one count, so PC rows continue after the
        // device rows.
        gErtesites.Children.Add(labelName);
        _addErtesites(ap as ParameterErtesites, count);
        count++;
      }
      // Ha nincs ErtesitesBeallitasok paraméter akkor ne jelenjen meg a lap.
      if (count == 0)
      {
        (tc.Items[0] as MyTabItem).Visibility = Visibility.Collapsed;
        (tc.Items[1] as MyTabItem).Visibility = Visibility.Collapsed;
      }
      // Both repositories are created here and used later from the background save thread.
      _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
      _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
    }
    #endregion

    #region public prop
    
    public IParameters OriginalParameters { get; private set; }
    public IParameters Parameters { get; private set; }
    public ParametersPC OriginalParametersPC { get; private set; }
    public ParametersPC ParametersPC { get; private set; }

    #endregion

    #region private method
    
    /// <summary>
    /// Letölti az eredeti paraméterlistából az aktuális értékeket.
    /// </summary>
    private void _init()
    {
      foreach (var p in Parameters.DictParameters.Values)
      {
        // Copies every original device value back into the edited copy, which also undoes the
        // bound controls. The PC parameters are not touched here.
        p.Value = OriginalParameters.DictParameters[p.DBName].Value;
      }
    }

    /// <summary>
    /// Létrehoz egy új MyTextBlökt a, a paraméterhez szükséges nevekkel.
    /// </summary>
    /// <param name="ap">Paraméter.</param>
    /// <param name="count">Új gridhez adáshoz szükséges index.</param>
    /// <returns>MyTextBlock</returns>
    private MyTextBlock _createParameterTextBlock(AParameter ap, int count)
    {
      MyTextBlock tb = new MyTextBlock();

      tb.Foreground = System.Windows.Media.Brushes.White;
      // labelname megadása a beállításnak.
      tb.Text = ap.LabelName;
      tb.TextWrapping = TextWrapping.Wrap;
      // Margo beállítása a szöveg körül.
      tb.Margin = new Thickness(2);
      tb.FontSize = 16;
      // Gridhez adásakor megadott index.
      tb.SetValue(Grid.RowProperty, count);

      // Only the row is set. The column stays 0, the label column, while the editor goes in column
      // 1.
      return tb;
    }

    /// <summary>
    /// Hozzáadja a paramétert a listához.
    /// </summary>
    /// <param name="ap">Hozzáadandó paraméter.</param>
    /// <param name="count">Griddhez adáshoz szükséges index.</param>
    private void _addParameter(AParameter ap, int count)
    {
      switch (ap.VisualType)
      {
        case VisualType.TextBox:
          // Ha a paraméter visual type textbox akkor az sz 
          // alapján textboxot kell csinálni.
          TextBox textBox = new TextBox();
          // The editor binds straight to the parameter's Value, so typing updates the copy, not
          // the original.
          textBox.Width = 300;
          textBox.Margin = new Thickness(1);
          textBox.SetValue(Grid.RowProperty, count);
          textBox.SetValue(Grid.ColumnProperty, 1);
          Binding bindingTB = new Binding("Value");
          bindingTB.Source = ap;
          textBox.SetBinding(TextBox.TextProperty, bindingTB);
          gParameters.Children.Add(textBox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            textBox.ToolTip = ap.ToolTip;
          // Tooltips stay visible for 30000 ms, that is 30 seconds.
          ToolTipService.SetShowDuration(textBox, 30000);
          // Non-editable parameters are still shown, just greyed out.
          textBox.IsEnabled = ap.IsEditable;
          break;
        case VisualType.NumBox:
          NumBox numbox = new NumBox();
          numbox.Min = 0;
          numbox.Width = 300;
          numbox.Margin = new Thickness(1);
          numbox.SetValue(Grid.RowProperty, count);
          numbox.SetValue(Grid.ColumnProperty, 1);
          // This sets a provisional maximum from the storage type, for example 255 for Byte or
          // 65535 for UInt16, and 1000 for other types.
          if (ap is ParameterNumber)
          {
            switch ((ap as ParameterNumber).ParameterType)
            {
              case ParameterType.Byte:
                numbox.Max = Byte.MaxValue;
                break;
              case ParameterType.UInt16:
                numbox.Max = UInt16.MaxValue;
                break;
              case ParameterType.UInt32:
                numbox.Max = UInt32.MaxValue;
                break;
              default:
                numbox.Max = 1000;
                break;
            }
          }
          Binding bindingNB = new Binding("Value");
          bindingNB.Source = ap;
          numbox.SetBinding(NumBox.ValueProperty, bindingNB);
          gParameters.Children.Add(numbox);
          // The final range comes from the parameter's own MinValue and MaxValue, replacing the
          // type-based limits above. If the parameter is not a ParameterNumber, `as` yields null
          // here.
          numbox.Max = (ap as ParameterNumber).MaxValue;
          numbox.Min = (ap as ParameterNumber).MinValue;
          if (!string.IsNullOrEmpty(ap.ToolTip))
            numbox.ToolTip = string.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, numbox.Min, numbox.Max);
          ToolTipService.SetShowDuration(numbox, 30000);
          numbox.IsEnabled = ap.IsEditable;
          break;        
        case VisualType.ComboBox:
          ComboBox cbox = new ComboBox();
          cbox.Margin = new Thickness(1);
          cbox.SetValue(Grid.RowProperty, count);
          cbox.SetValue(Grid.ColumnProperty, 1);
          cbox.VerticalContentAlignment = VerticalAlignment.Center;
          // Ha combobox típusú a paraméter, 
          // akkor a műveletnek a paraméterben megadott tartalmú 
          // listával kell létrejönnie.
          foreach (var item in ap.ComboBoxItems)
          {
            cbox.Items.Add(item);
          }
          Binding bindingCB = new Binding("Value");
          bindingCB.Source = ap;
          // The value is bound as SelectedIndex, so Value is an index into ComboBoxItems. "-1"
          // means no item is selected.
          cbox.SetBinding(ComboBox.SelectedIndexProperty, bindingCB);
          gParameters.Children.Add(cbox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            cbox.ToolTip = ap.ToolTip;
          ToolTipService.SetShowDuration(cbox, 30000);
          cbox.IsEnabled = ap.IsEditable;
          break;
        case VisualType.CheckBox:
          CheckBox chBox = new CheckBox();
          chBox.Margin = new Thickness(1);
          chBox.SetValue(Grid.RowProperty, count);
          chBox.SetValue(Grid.ColumnProperty, 1);
          chBox.VerticalAlignment = VerticalAlignment.Center;
          Binding bindingChb = new Binding("Value");
          bindingChb.Source = ap;
          // The checkbox state is stored as a number, and the converter translates it to and from
          // IsChecked.
          bindingChb.Converter = new ConverterLongToBoolean();
          chBox.SetBinding(CheckBox.IsCheckedProperty, bindingChb);
          gParameters.Children.Add(chBox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            chBox.ToolTip = ap.ToolTip;
          ToolTipService.SetShowDuration(chBox, 30000);
          chBox.IsEnabled = ap.IsEditable;
          break;
      }
    }

    /// <summary>
    /// Ugyanaz mint a _addParameter, de nincs IsEnabled beállítás a doboz létrehozásánál!
    /// </summary>
    /// <param name="ap">Hozzáadandó értesítés paraméter.</param>
    /// <param name="count">Griddhez adáshoz szükséges index.</param>
    private void _addErtesites(ParameterErtesites ap, int count)
    {
      // A sorok megfelelő elhelyezéséhez szükséges a sor lerkédezése.
      // (A _createParameterTextBlockból hívva nem tudná legenerálni a sort. 
      // 2 oszlop miatt jöttek létre a zavarok.)
      gErtesites.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
      // No IsEnabled is applied to these controls, so notification parameters stay editable
      // whatever their IsEditable says.
      switch (ap.VisualType)
      {
        case VisualType.TextBox:
          // Ha a paraméter visual type textbox akkor az sz 
          // alapján textboxot kell csinálni.
          TextBox textBox = new TextBox();
          textBox.Width = 300;
          textBox.Margin = new Thickness(1);
          textBox.SetValue(Grid.RowProperty, count);
          textBox.SetValue(Grid.ColumnProperty, 1);
          Binding bindingTB = new Binding("Value");
          bindingTB.Source = ap;
          textBox.SetBinding(TextBox.TextProperty, bindingTB);
          gErtesites.Children.Add(textBox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            textBox.ToolTip = ap.ToolTip;
          ToolTipService.SetShowDuration(textBox, 30000);
          break;
        case VisualType.NumBox:
          NumBox numbox = new NumBox();
          numbox.Min = 0;
          numbox.Width = 300;
          numbox.Margin = new Thickness(1);
          numbox.SetValue(Grid.RowProperty, count);
          numbox.SetValue(Grid.ColumnProperty, 1);
          if (ap != null)
          {
            switch (ap.ParameterType)
            {
              case ParameterType.Byte:
                numbox.Max = Byte.MaxValue;
                break;
              case ParameterType.UInt16:
                numbox.Max = UInt16.MaxValue;
                break;
              case ParameterType.UInt32:
                numbox.Max = UInt32.MaxValue;
                break;
              default:
                numbox.Max = 1000;
                break;
            }
          }
          Binding bindingNB = new Binding("Value");
          bindingNB.Source = ap;
          numbox.SetBinding(NumBox.ValueProperty, bindingNB);
          gErtesites.Children.Add(numbox);
          numbox.Max = ap.MaxValue;
          numbox.Min = ap.MinValue;
          if (!string.IsNullOrEmpty(ap.ToolTip))
            numbox.ToolTip = string.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, numbox.Min, numbox.Max);
          else
            numbox.ToolTip = string.Format("(Min: {0}, Max: {1})", numbox.Min, numbox.Max);
          ToolTipService.SetShowDuration(numbox, 30000);
          break;
        case VisualType.ComboBox:
          ComboBox cbox = new ComboBox();
          cbox.Margin = new Thickness(1);
          cbox.SetValue(Grid.RowProperty, count);
          cbox.SetValue(Grid.ColumnProperty, 1);
          cbox.VerticalContentAlignment = VerticalAlignment.Center;
          // Ha combobox típusú a paraméter, 
          // akkor a műveletnek a paraméterben megadott tartalmú 
          // listával kell létrejönnie.
          foreach (var item in ap.ComboBoxItems)
          {
            cbox.Items.Add(item);
          }
          Binding bindingCB = new Binding("Value");
          bindingCB.Source = ap;
          cbox.SetBinding(ComboBox.SelectedIndexProperty, bindingCB);
          gErtesites.Children.Add(cbox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            cbox.ToolTip = ap.ToolTip;
          ToolTipService.SetShowDuration(cbox, 30000);
          break;
        case VisualType.CheckBox:
          CheckBox chBox = new CheckBox();
          chBox.VerticalAlignment = VerticalAlignment.Center;
          chBox.HorizontalAlignment = HorizontalAlignment.Center;
          chBox.Margin = new Thickness(1);
          chBox.SetValue(Grid.RowProperty, count);
          chBox.SetValue(Grid.ColumnProperty, 1);
          Binding bindingChb = new Binding("Value");
          bindingChb.Source = ap;
          bindingChb.Converter = new ConverterLongToBoolean();
          chBox.SetBinding(CheckBox.IsCheckedProperty, bindingChb);
          gErtesites.Children.Add(chBox);
          if (!string.IsNullOrEmpty(ap.ToolTip))
            chBox.ToolTip = ap.ToolTip;
          ToolTipService.SetShowDuration(chBox, 30000);
          break;
      }
    }

    /// <summary>
    /// Elfogadás gomb eseményvezéreJe.
    /// </summary>
    /// <param name="sender">Küldő objektum.</param>
    /// <param name="e">Esemény argumentum.</param>
    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      List<AParameter> changedParameters = new List<AParameter>();

      foreach (AParameter p in Parameters.DictParameters.Values)
      {
        // A parameter is changed only if its Value differs from the original. Mixed-value
        // ComboBoxes and CheckBoxes left at "-1" on both sides are skipped.
        if (p.Value != OriginalParameters.DictParameters[p.DBName].Value)
          changedParameters.Add(p);
      }

      List<AParameter> changedParametersPC = new List<AParameter>();
      // PC changes are gathered only when a PC parameter set exists. Otherwise the list stays
      // empty.
      if (ParametersPC != null)
      {
        foreach (AParameter p in ParametersPC.DictParameters.Values)
        {
          if (p.Value != OriginalParametersPC.DictParameters[p.DBName].Value)
            changedParametersPC.Add(p);
        }
      }

      // With nothing changed, only an information message appears and the window stays open.
      if (changedParameters.Count == 0 && changedParametersPC.Count == 0)
      {
        string szoveg = string.Format("Nem változtatott meg egyetlen beállítást sem! ");
        MessageBoxWindow.Show(szoveg, Program.ProgramName + " - Információ", MessageBoxButton.OK, MessageBoxImage.Information);
      }
      else
      {
        // szöveg előkészítése, ami mutatja az aktuálisan változtatott paraméterek
        // listáját.
        StringBuilder sb = new StringBuilder();
        foreach (AParameter p in changedParameters)
        {
          // The confirmation lists the label of every changed device and PC parameter, one per
          // line.
          sb.AppendLine(p.LabelName);
        }
        foreach (AParameter p in changedParametersPC)
        {
          sb.AppendLine(p.LabelName);
        }

        // Biztos hogy módosítani szeretnénk?
        MessageBoxResult result = MessageBoxWindow.Show(string.Format("A megváltoztatott beállítások az aktuális eszközcsoport összes eszközén át lesznek állítva!\nBiztosan módosítani szeretné a beállításokat?\nA módosított beállítások:\n{0}", sb.ToString()), Program.ProgramName + " - Megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
        {
          // Ha aszinkron akkor aszinkron metódus hívás.
          try
          {
            // This returns right after starting the background save. The catch here sees only
            // errors raised while starting it; save errors reach the callback.
            _eszkozCsoportBeallitasokAsync(changedParameters, changedParametersPC, _listDI);
          }
          catch (Exception ex)
          {
            Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!", null);
          }
        }
        else
        {
          // Ha a felhasználó nem akarta beírni a változásokat akkor ne zárja be az ablakot. 
          // Ezt visszajelzi az evt kereső metódusnak.
          e.Handled = true;
          // Az aktuális beállítást vissza kell állítani.
          _init();
          return;
        }
        // The window closes while the save is still running. Results and errors are reported by
        // the callback.
        Close();

      }
    }

    /// <summary>
    /// Visszavonás gomb eseményvezéreJe.
    /// </summary>
    /// <param name="sender">Küldő objektum.</param>
    /// <param name="e">Esemény argumentum.</param>
    private void bCancel_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the window when it was opened as a dialog.
      DialogResult = false;
    }

    /// <summary>
    /// Aszinkron metódus hívás létrehozása és végül a 
    /// callback metódus létrehozása. (Methods)
    /// </summary>
    /// <param name="changedParameters">Megváltoztatott eszköz paraméterek.</param>
    /// <param name="changedParametersPC">Megváltoztatott PC paraméterek.</param>
    /// <param name="listDI">Az eszközcsoport eszközei.</param>
    private void _eszkozCsoportBeallitasokAsync(List<AParameter> changedParameters, List<AParameter> changedParametersPC, List<DeviceInformation> listDI)
    {
      // Delegate létrehozása és aszinkron metódus hívása.
      AsyncEszkozCsoportBeallitasokDelegate worker = new AsyncEszkozCsoportBeallitasokDelegate(_eszkozCsoportBeallitas);
      // The delegate itself is passed as the state object so the callback can get it back and call
      // EndInvoke on it.
      worker.BeginInvoke(changedParameters, changedParametersPC, listDI, _eszkozCsoportBeallitasokCallbackMethod, worker);
      //Felugró ablak létrehozása, ha szükséges.
      Program.ShowProgressBar("Eszköz beállítások mentése...", 100, false, "Kérem várjon");
    }

    /// <summary>
    /// Callback metódusa az aszinkron metódus hívásnak.
    /// </summary>
    /// <param name="ar">Eredmény.</param>
    private void _eszkozCsoportBeallitasokCallbackMethod(IAsyncResult ar)
    {
      // This body runs on the UI thread through the captured context, so it may show messages and
      // close the progress window.
      SendOrPostCallback method = new SendOrPostCallback((o) =>
      {
        try
        {
          IAsyncResult iAr = (IAsyncResult)o;
          var r = (AsyncEszkozCsoportBeallitasokDelegate)iAr.AsyncState;
          // Az aszinkron metódus eredményének lekérdezése.
          r.EndInvoke(iAr);
        }
        catch (Exception ex)
        {
          // Hibaüzenet megjelenítése.
          Program.LogExceptionAndMessageBox(ex, "_eszkozCsoportBeallitasokCallbackMethod", "Hiba az eszköz beállítások mentésekor! ", null);
        }
        finally
        {
          // Felugró ablak eltüntetése.
          Program.CloseProgressBar();
        }
      });

      // Context meghívása.
      _context.Send(method, ar);
    }

    /// <summary>
    /// Aszinkron metódus törzse.
    /// </summary>
    private void _eszkozCsoportBeallitas(List<AParameter> changedParameters, List<AParameter> changedParametersPC, List<DeviceInformation> listDI)
    {
      List<DBDevice> listDBDevices = new List<DBDevice>();
      // Kitölti a listát.
      foreach (var item in listDI)
      {
        // The repositories work on DBDevice entries, so each device's DBDevice is collected first.
        listDBDevices.Add(item.DBDevice);
      }
      // Device settings are written before PC settings. If the device write throws, the PC write
      // does not run.
      _repoBeallitasok.EszkozCsoportBeallitasokSet(changedParameters, listDBDevices);
      _repoBeallitasokPC.EszkozCsoportBeallitasokPCSet(changedParametersPC, listDBDevices);
    }

    #endregion
  }
}
