/*
 * Keeps device records keyed by their database Id, and opens a detail window for the Id string a
 * caller passes in; setDeviceInformations must run first to fill the lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Windows;

namespace Babilon.Display
{
	[ComVisible(true)]
	public class ScriptInterface
	{
		Dictionary<uint, DeviceInformation> _dict;

		public ScriptInterface()
		{
			_dict = new Dictionary<uint, DeviceInformation>();
		}

		public void setDeviceInformations(List<DeviceInformation> list)
		{
			_dict.Clear();

			foreach (DeviceInformation item in list)
			{
				// Add throws on a duplicate Id, which leaves the dictionary holding only the items
				// added before it.
				_dict.Add(item.DBDevice.Id, item);
			}
		}

		public void showDeviceInformation(string id)
		{
			try
			{
				// A non-numeric Id or an unknown key throws here; the catch logs it and no window
				// opens.
				WindowDeviceInfoItem win = new WindowDeviceInfoItem(_dict[uint.Parse(id)])
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					ShowInTaskbar = false
				};
				win.Show();
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "ScriptInterface >> showDeviceInformation", "Hiba a showDeviceInformation függvényben!");
			}
		}
	}
}
