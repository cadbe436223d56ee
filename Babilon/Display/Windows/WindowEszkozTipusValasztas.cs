/*
 * Lists the device types from DataSources. When the user clicks an active type, the window closes
 * itself and opens the edit dialog for a new DBDevice that fits that type id. Reader and terminal
 * families share one editor, each given its own function parameter. Other ids get their own
 * editors, with Kullancs2 as the fallback. A confirmed dialog adds the device to the data sources
 * and to the current user's device list, and any exception during selection is logged, not
 * rethrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.RFIDReader4;
using TalsaTix.Devices.RFIDReader4Pin;
using Babilon.Display.Regisztracio;
using Elvelor.Display.Regisztracio;

namespace Babilon.Display.Windows {
	public partial class WindowEszkozTipusValasztas : MyMemoryWindow, INotifyPropertyChanged {
		#region --- FIELDS ---
		private List<DBEszkozTipus> _listEszkozTipus;
		#endregion
		
		#region --- PROPERTIES ---
		public List<DBEszkozTipus> ListEszkozTipus {
			get { return _listEszkozTipus; }
			// Notifies only when a different list instance is assigned; changes made inside the
			// same list raise no PropertyChanged.
			set { if (_listEszkozTipus != value) { _listEszkozTipus = value; OnPropertyChanged("ListEszkozTipus"); } }
		}
		#endregion
		#region --- EVENTS ---
		#region --- PropertyChanged ---
		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string name) {
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
		#endregion
		#endregion

		#region --- CTOR ---
		public WindowEszkozTipusValasztas(SettingsWindow settings) : base(settings) {
			InitializeComponent();
			
			// Takes a snapshot of the type dictionary's values at construction, so later changes
			// to that dictionary do not show here.
			ListEszkozTipus = DataSources.Instance.EszkozTipusok.Values.ToList();
		}
		#endregion

		#region --- EVENT HANDLERS ---
		/// <summary>
		/// Fires only when the sender is a UserControl whose DataContext is a DBEszkozTipus; any
		/// other sender, or an inactive type, is ignored without feedback.
		/// </summary>
		private void EszkozTipus_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			try {
				UserControl UC = sender as UserControl;
				if (UC == null) return;

				DBEszkozTipus et = UC.DataContext as DBEszkozTipus;
				if (et == null) return;

				if (!et.IsActive) return;

				// The window is closed before any dialog opens, so each dialog is owned by the
				// application's main window rather than this one.
				this.Close();
				switch (et.Id) {
					case 1: // RFIDReader
						TalsaTix.Devices.AParameter apRFIDReader = new TalsaTix.Devices.RFIDReader.RFIDReaderParameters()[TalsaTix.Devices.RFIDReader.RFIDReaderParameterName.EszkozFunkcio];
						this._showWindowEditEszkozBelepteto(et, apRFIDReader);
						break;
					case 9: // MultiRFIDReader
						AParameter apMultiRFIDReader = new TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderParameters()[TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderParameterName.EszkozFunkcio];
						this._showWindowEditEszkozBelepteto(et, apMultiRFIDReader);
						break;
					case 22: // SMSKüldő
						// Type 22 may exist only once: if any device of that type is already
						// registered, a warning is shown and no dialog opens.
						if (DataSources.Instance.GetAzonosTipusuEszkozok(22).Count > 0) {
							Program.ShowWarningMessageBox("Már szerepel SMS Küldő eszköz a rendszerben!", "Figyelmeztetés", null);
						} else {
							WindowEditEszkozSMSKuldo weSMSKuldo = new WindowEditEszkozSMSKuldo(false) { Entity = new DBDevice(), Owner = Application.Current.MainWindow };
							weSMSKuldo.Entity.EszkozTipus = et.Copy();
							weSMSKuldo.Entity.HardverString = weSMSKuldo.Entity.EszkozTipus.Hardver;
							bool? result = weSMSKuldo.ShowDialog();
							if (result != null && result == true) {
								this._addDevice(weSMSKuldo.Entity);
							}
						}
						break;
					case 7: // ParkolóhelyFigyelő
						WindowEditEszkozParkolohelyFigyelo weParkolohelyFigyelo = new WindowEditEszkozParkolohelyFigyelo(false) { Entity = new DBDevice(), Owner = Application.Current.MainWindow };
						weParkolohelyFigyelo.Entity.EszkozTipus = et.Copy();
						weParkolohelyFigyelo.Entity.HardverString = weParkolohelyFigyelo.Entity.EszkozTipus.Hardver;
						bool? result7 = weParkolohelyFigyelo.ShowDialog();
						if (result7 != null && result7 == true) {
							this._addDevice(weParkolohelyFigyelo.Entity);
						}
						
						
						// A second Close call after the dialog, present only in this branch and
						// the default one.
						this.Close();
						break;
					case 25:
						WindowEditEszkozKullancs3 weKullancs3 = new WindowEditEszkozKullancs3(false) { Entity = new DBDevice(), Owner = Application.Current.MainWindow };
						weKullancs3.Entity.EszkozTipus = et.Copy();
						weKullancs3.Entity.HardverString = weKullancs3.Entity.EszkozTipus.Hardver;
						bool? resultK3 = weKullancs3.ShowDialog();
						if (resultK3 != null && resultK3 == true) {
							this._addDevice(weKullancs3.Entity);
						}
						break;
					case 24: // Infopult
						WindowEditEszkozInfopult weInfopult = new WindowEditEszkozInfopult(false) { Entity = new DBDevice(), Owner = Application.Current.MainWindow };
						weInfopult.Entity.EszkozTipus = et.Copy();
						weInfopult.Entity.HardverString = weInfopult.Entity.EszkozTipus.Hardver;
						bool? resultInfo = weInfopult.ShowDialog();
						if (resultInfo != null && resultInfo == true) {
							this._addDevice(weInfopult.Entity);
						}
						break;
					case 30: // RFIDTerminal
						TalsaTix.Devices.AParameter apRFIDTerminal = new TalsaTix.Devices.RFIDTerminal.RFIDTerminalParameters()[TalsaTix.Devices.RFIDTerminal.RFIDTerminalParameterName.FUNKCIO];
						this._showWindowEditEszkozBelepteto(et, apRFIDTerminal);
						break;
					case 63: // Munkaidő Terminál
						TalsaTix.Devices.AParameter apMunkaidoTerminal = new TalsaTix.Devices.MunkaidoTerminal.MunkaidoTerminalParameters()[TalsaTix.Devices.MunkaidoTerminal.MunkaidoTerminalParameterName.FUNKCIO];
						this._showWindowEditEszkozBelepteto(et, apMunkaidoTerminal);
						break;
					// Ids 34 to 39 all use the RFIDReader4 function parameter; ids 88 to 93 below
					// use the RFIDReader4Pin one in the same way.
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
						TalsaTix.Devices.AParameter apRFIDReader4 = new TalsaTix.Devices.RFIDReader4.RFIDReader4Parameters()[TalsaTix.Devices.RFIDReader4.RFIDReader4ParameterName.EszkozFunkcio];
						this._showWindowEditEszkozBelepteto(et, apRFIDReader4);
						break;
					case 88:
					case 89:
					case 90:
					case 91:
					case 92:
					case 93:
						TalsaTix.Devices.AParameter apRFIDReader4Pin = new TalsaTix.Devices.RFIDReader4Pin.RFIDReader4PinParameters()[TalsaTix.Devices.RFIDReader4Pin.RFIDReader4PinParameterName.EszkozFunkcio];
						this._showWindowEditEszkozBelepteto(et, apRFIDReader4Pin);
						break;
					// Any id not matched above, including 1 or 9 with a different meaning, falls
					// through to the Kullancs2 editor.
					default:
						WindowEditEszkozKullancs2 weKullancs2 = new WindowEditEszkozKullancs2(false) { Entity = new DBDevice(), Owner = Application.Current.MainWindow };
						weKullancs2.Entity.EszkozTipus = et.Copy();
						weKullancs2.Entity.HardverString = weKullancs2.Entity.EszkozTipus.Hardver;
						bool? result2 = weKullancs2.ShowDialog();
						if (result2 != null && result2 == true) {
							this._addDevice(weKullancs2.Entity);
						}
						
						this.Close();
						break;
				}
			} catch (System.Exception ex) {
				// The handler's name and a fixed message are logged; the window may already be
				// closed at this point.
				Program.LogException(ex, "EszkozTipus_PreviewMouseLeftButtonDown", "Hiba az eszköztipus kiválasztásakor");
			}
		}
		#endregion
		
		#region --- LOGIC ---
		#region --- Eszközök típusra ---
		/// <summary>
		/// Shared path for the reader and terminal types: the editor gets the family's function
		/// parameter, and the new device gets a copy of the type with HardverString taken from the
		/// type's Hardver. The device is added only when the dialog returns true; false or null
		/// discards it.
		/// </summary>
		private void _showWindowEditEszkozBelepteto(DBEszkozTipus et, AParameter ap) {
			WindowEditEszkozBelepteto weBelepto = new WindowEditEszkozBelepteto(ap, false) {  Entity = new DBDevice(), Owner = Application.Current.MainWindow };
			weBelepto.Entity.EszkozTipus = et.Copy();
			weBelepto.Entity.HardverString = weBelepto.Entity.EszkozTipus.Hardver;
			bool? result = weBelepto.ShowDialog();
			if (result != null && result == true) {
				this._addDevice(weBelepto.Entity);
			}
		}
		/// <summary>
		/// Registers the device globally, then updates the current user's device list.
		/// </summary>
		private void _addDevice(DBDevice d) {
			DataSources.Instance.AddDevice(d);
			
			// The user is copied before the device is added, so the refresh below receives both
			// the old and the new state; adding first would make the two equal.
			DBFelhasznalo tempF = DataSources.Instance.Felhasznalo.Copy();
			// Stores a copy under d.Id rather than the instance passed to AddDevice.
			DataSources.Instance.Felhasznalo.ODEszkozok.Add(d.Id, d.Copy());
			
			DataSources.Instance.RefreshFelhasznaloEszkozok(tempF, DataSources.Instance.Felhasznalo);
		}
		#endregion
		#endregion
	}
}
