/*
 * Manages the list of Terület records: it exposes the dictionary held by DBTeruletProvider as a
 * dependency property, and its toolbar handlers reload the list, open WindowEditTerulet to create
 * or edit one record, or export the grid to CSV. After a dialog confirms, the saved entity goes to
 * DBTeruletProvider.RefreshEntity. Errors are logged and shown with the _ucName label inserted
 * into the message.
 */
using System;
using System.Windows;
using Babilon.Display.Regisztracio;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
	public partial class UCKezelesTerulet
	{
		public ObservableDictionary<int, DBTerulet> ODEntities
		{
			get { return (ObservableDictionary<int, DBTerulet>) GetValue(ODEntitiesProperty); }
			set { SetValue(ODEntitiesProperty, value); }
		}

		public static readonly DependencyProperty ODEntitiesProperty = DependencyProperty.Register(
			"ODEntities",
			typeof (ObservableDictionary<int, DBTerulet>),
			typeof (UCKezelesTerulet),
			new PropertyMetadata(null));

		/// <summary>
		/// Label inserted into every error message; the constructor sets it.
		/// </summary>
		protected String _ucName = "";

		#region Constructor

		public UCKezelesTerulet()
		{
			InitializeComponent();
			_ucName = "Terület";
			// Takes the dictionary held by the DBTeruletProvider singleton, the same provider the
			// reload and RefreshEntity calls below work on.
			ODEntities = DBTeruletProvider.Instance.ODTerulet;
		}

		public void _init()
		{
		}

		#endregion

		#region Functions

		#endregion

		#region Events

		private void refresh_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				DBTeruletProvider.Instance.RefreshOsszesTerulet();
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
			}
		}

		private void new_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				var win = new WindowEditTerulet(isEditing: false);
				win.Entity = new DBTerulet();
				win.Owner = System.Windows.Application.Current.MainWindow;
				var r = win.ShowDialog();
				// ShowDialog returns a nullable bool, so only an explicit true counts as saved;
				// closing the window any other way gives false or null.
				if (r.HasValue && r.Value)
				{
					// Reloads every record first, then refreshes the new entity itself;
					// refresh_OnClick never reads the null event args.
					refresh_OnClick(sender, null);
					DBTeruletProvider.Instance.RefreshEntity(win.Entity);
				}
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "new_OnClick", string.Format("Hiba a {0} regisztrációjakor", _ucName));
			}
		}

		private void edit_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			var originalEntity = dataGrid.SelectedItem as DBTerulet;
			if (originalEntity == null)
			{
				MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, System.Windows.MessageBoxButton.OK,
				                      System.Windows.MessageBoxImage.Warning);
				return;
			}

			_edit(originalEntity);
		}

		private void export_OnClick(object sender, System.Windows.RoutedEventArgs e)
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

		private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Marks the double-click handled so it does not bubble further; with nothing selected
			// the click does nothing.
			e.Handled = true;
			if (dataGrid.SelectedItem == null)
				return;
			_edit(dataGrid.SelectedItem as DBTerulet);
		}

		private void _edit(DBTerulet originalEntity)
		{
			try
			{
				// Editing is allowed only while the edit button is visible, so hiding bEdit also
				// disables double-click editing.
				if (bEdit.Visibility != System.Windows.Visibility.Visible)
					return;
				// The dialog receives two separate Copy() results of the selected row, one kept as
				// OriginalEntity and one to edit; only a true dialog result leads to
				// RefreshEntity.
				var win = new WindowEditTerulet(isEditing: true)
					{
						OriginalEntity = originalEntity.Copy(),
						Entity = originalEntity.Copy(),
						Owner = System.Windows.Application.Current.MainWindow
					};
				var r = win.ShowDialog();
				if (r.HasValue && r.Value)
				{
					DBTeruletProvider.Instance.RefreshEntity(win.Entity);
				}
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "_edit", string.Format("Hiba a {0} szerkesztésekor", _ucName));
			}
		}

		private void dataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			e.Handled = true;
		}
		#endregion
	}
}
