/*
 * Forwards a click on its button as ImportEvent, so whoever subscribes performs the import; the
 * control itself holds no import logic.
 */
using System.Windows.Controls;

namespace Elvelor.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for UCImportVendegKartya.xaml
	/// </summary>
	public partial class UCImportVendegKartya : UserControl
	{
		public delegate void ImportEventHandler(object sender);
		public event ImportEventHandler ImportEvent;

		public UCImportVendegKartya()
		{
			InitializeComponent();
		}

		private void RaiseImportEvent(object sender)
		{
			if (ImportEvent != null)
			{
				ImportEvent(sender);
			}
		}

		private void extraButton1_OnClick(object sender)
		{
			// Passes this control, not the clicked button, as the event's sender.
			RaiseImportEvent(this);
		}
	}
}
