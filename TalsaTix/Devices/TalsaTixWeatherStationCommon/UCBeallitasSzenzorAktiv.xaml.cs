/*
 * Shows two sensor parameters as check boxes, one box per bit, and writes the boxes back as bit
 * masks. Init reads each parameter's Value as a decimal UInt16 and checks the box for every set
 * bit. Save rebuilds each mask from the boxes and stores it as a decimal string. Init must run
 * before Save, because Save writes through the two parameter references that only Init stores.
 */
using TalsaTix.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
	/// <summary>
	/// Interaction logic for UCBeallitasSzenzorAktiv.xaml
	/// </summary>
	public partial class UCBeallitasSzenzorAktiv : UserControl {

		#region Fields

		/// <summary>
		/// Parameter whose bits 0 to 14 map to the fifteen boxes of the first group; assigned only
		/// in Init.
		/// </summary>
		private AParameter _pSzenzorAktiv;
		/// <summary>
		/// Parameter whose bits 0 to 5 map to the six boxes of the second group; assigned only in
		/// Init.
		/// </summary>
		AParameter _pSzenzorAktiv2;

		#endregion

		#region Constructors

		public UCBeallitasSzenzorAktiv() {
			InitializeComponent();
		}

		#endregion

		#region Methods

		public void Init( AParameter pSzenzorAktiv, AParameter pSzenzorAktiv2 ) {
			_pSzenzorAktiv = pSzenzorAktiv;
			UInt16 iValue = 0;
			// If Value is not a decimal number from 0 to 65535, TryParse leaves iValue at 0 and
			// every box of this group is unchecked. Example: "5" sets bits 0 and 2, so
			// cbTalajnedvesseg1 and cbTalajnedvesseg3 are checked.
			UInt16.TryParse( _pSzenzorAktiv.Value, out iValue );
			cbTalajnedvesseg1.IsChecked = ( ( iValue & ( 1 << 0 ) ) > 0 ) ? true : false;
			cbTalajnedvesseg2.IsChecked = ( ( iValue & ( 1 << 1 ) ) > 0 ) ? true : false;
			cbTalajnedvesseg3.IsChecked = ( ( iValue & ( 1 << 2 ) ) > 0 ) ? true : false;
			cbLevelnedvesseg.IsChecked = ( ( iValue & ( 1 << 3 ) ) > 0 ) ? true : false;
			cbTalajhomerseklet.IsChecked = ( ( iValue & ( 1 << 4 ) ) > 0 ) ? true : false;
			cbBesugarzas.IsChecked = ( ( iValue & ( 1 << 5 ) ) > 0 ) ? true : false;
			cbVIN.IsChecked = ( ( iValue & ( 1 << 6 ) ) > 0 ) ? true : false;
			cbSzelirany.IsChecked = ( ( iValue & ( 1 << 7 ) ) > 0 ) ? true : false;
			cbEso.IsChecked = ( ( iValue & ( 1 << 8 ) ) > 0 ) ? true : false;
			cbSzelerosseg.IsChecked = ( ( iValue & ( 1 << 9 ) ) > 0 ) ? true : false;
			cbNyomas.IsChecked = ( ( iValue & ( 1 << 10 ) ) > 0 ) ? true : false;
			cbHomero.IsChecked = ( ( iValue & ( 1 << 11 ) ) > 0 ) ? true : false;
			cbParatartalom.IsChecked = ( ( iValue & ( 1 << 12 ) ) > 0 ) ? true : false;
			cbHomero2.IsChecked = ( ( iValue & ( 1 << 13 ) ) > 0 ) ? true : false;
			cbParatartalom2.IsChecked = ( ( iValue & ( 1 << 14 ) ) > 0 ) ? true : false;
			_pSzenzorAktiv2 = pSzenzorAktiv2;
			iValue = 0;
			// Parsed the same way as the first group; any bits above 5 are read but no box shows
			// them.
			UInt16.TryParse( _pSzenzorAktiv2.Value, out iValue );
			cbTalajhomerseklet2.IsChecked = ( ( iValue & ( 1 << 0 ) ) > 0 ) ? true : false;
			cbTalajhomerseklet3.IsChecked = ( ( iValue & ( 1 << 1 ) ) > 0 ) ? true : false;
			cbTalajvezetokepesseg1.IsChecked = ( ( iValue & ( 1 << 2 ) ) > 0 ) ? true : false;
			cbTalajvezetokepesseg2.IsChecked = ( ( iValue & ( 1 << 3 ) ) > 0 ) ? true : false;
			cbTalajnedvessegPotencial1.IsChecked = ( ( iValue & ( 1 << 4 ) ) > 0 ) ? true : false;
			cbTalajnedvessegPotencial2.IsChecked = ( ( iValue & ( 1 << 5 ) ) > 0 ) ? true : false;
		}

		public void Save() {
			// A box with IsChecked null counts as cleared, since only == true sets its bit. Bit 15
			// is never set here, so it is always written back as 0.
			Int32 iValue = 0;
			iValue |= ( cbTalajnedvesseg1.IsChecked == true ) ? ( 1 << 0 ) : 0;
			iValue |= ( cbTalajnedvesseg2.IsChecked == true ) ? ( 1 << 1 ) : 0;
			iValue |= ( cbTalajnedvesseg3.IsChecked == true ) ? ( 1 << 2 ) : 0;
			iValue |= ( cbLevelnedvesseg.IsChecked == true ) ? ( 1 << 3 ) : 0;
			iValue |= ( cbTalajhomerseklet.IsChecked == true ) ? ( 1 << 4 ) : 0;
			iValue |= ( cbBesugarzas.IsChecked == true ) ? ( 1 << 5 ) : 0;
			iValue |= ( cbVIN.IsChecked == true ) ? ( 1 << 6 ) : 0;
			iValue |= ( cbSzelirany.IsChecked == true ) ? ( 1 << 7 ) : 0;
			iValue |= ( cbEso.IsChecked == true ) ? ( 1 << 8 ) : 0;
			iValue |= ( cbSzelerosseg.IsChecked == true ) ? ( 1 << 9 ) : 0;
			iValue |= ( cbNyomas.IsChecked == true ) ? ( 1 << 10 ) : 0;
			iValue |= ( cbHomero.IsChecked == true ) ? ( 1 << 11 ) : 0;
			iValue |= ( cbParatartalom.IsChecked == true ) ? ( 1 << 12 ) : 0;
			iValue |= ( cbHomero2.IsChecked == true ) ? ( 1 << 13 ) : 0;
			iValue |= ( cbParatartalom2.IsChecked == true ) ? ( 1 << 14 ) : 0;
			// Example: with only cbTalajnedvesseg1 and cbTalajnedvesseg3 checked, the mask is 1 |
			// 4 = 5, stored as "5".
			_pSzenzorAktiv.Value = iValue.ToString();
			iValue = 0;
			iValue |= ( cbTalajhomerseklet2.IsChecked == true ) ? ( 1 << 0 ) : 0;
			iValue |= ( cbTalajhomerseklet3.IsChecked == true ) ? ( 1 << 1 ) : 0;
			iValue |= ( cbTalajvezetokepesseg1.IsChecked == true ) ? ( 1 << 2 ) : 0;
			iValue |= ( cbTalajvezetokepesseg2.IsChecked == true ) ? ( 1 << 3 ) : 0;
			iValue |= ( cbTalajnedvessegPotencial1.IsChecked == true ) ? ( 1 << 4 ) : 0;
			iValue |= ( cbTalajnedvessegPotencial2.IsChecked == true ) ? ( 1 << 5 ) : 0;
			// Bits 6 and above of this parameter are always written as 0.
			_pSzenzorAktiv2.Value = iValue.ToString();
		}

		#endregion
	}
}
