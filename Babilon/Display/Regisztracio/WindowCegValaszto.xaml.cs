/*
 * Dialog that lists all companies in a combo box and returns the chosen one: once the list has
 * loaded, the caller checks the dialog result and reads Ceg.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using TalsaTix.Log;
using TalsaTix.DatabaseManager;
using Newtonsoft.Json;

namespace Babilon.Display.Regisztracio
{
  public partial class WindowCegValaszto
  {
		#region Windows

    private static string WINDOW_NAME = "Cég választó";

		#endregion

		#region Constructor

		public WindowCegValaszto()
		{
		  DesiredWidth = 400;
		  DesiredHeight = 177;
		  InitSize();
			InitializeComponent();
			Loaded += onLoaded;

			Title = "Cég választás";
		}
    #endregion

		#region Functions

		public DBCeg Ceg
		{
		  get
		  {
        // Null when nothing is selected or the selected item is not a DBCeg.
        return cbCeg.SelectedItem as DBCeg;
		  }
		}
		#endregion

		#region Events

		private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Detaches itself so the list is fetched once even if Loaded fires again.
			Loaded -= onLoaded;

			try
			{
			  var cegek = DBCegProvider.Instance.GetOsszesCeg().OC;
        cbCeg.ItemsSource = cegek;
        // Preselects the first company, so confirming without touching the box still yields one.
        cbCeg.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} ablak megnyitásakor!", WINDOW_NAME));
				Close();
			}
		}

    private void save_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
          // Setting DialogResult closes a window shown with ShowDialog; the caller then reads Ceg.
          DialogResult = true;
      }
      catch (Exception ex)
      {
        e.Handled = false;
        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
      }
    }

    private void cancel_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
    #endregion
  }
}
