/*
 * Forwards a click on its button as ExportEvent, so whoever subscribes performs the export; the
 * control itself holds no export logic.
 */
using System.Windows.Controls;

namespace Elvelor.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for UCExportVendegKartya.xaml
	/// </summary>
	public partial class UCExportVendegKartya : UserControl
	{
		public delegate void ExportEventHandler(object sender);
		public event ExportEventHandler ExportEvent;

		public UCExportVendegKartya()
		{
			InitializeComponent();
		}

		private void RaiseExportEvent(object sender)
		{
			if (ExportEvent != null)
			{
				ExportEvent(sender);
			}
		}

		private void extraButton1_OnClick(object sender)
		{
			// Passes this control, not the clicked button, as the event's sender.
			RaiseExportEvent(this);
		}
	}
}
