/*
 * Maps a boolean relay state to one of two status icon paths, and shows a device info tile that
 * binds its command count once on first load and opens a structure editor for the device. The
 * structure button builds a StructureCollection from copies of the device's data and mode lists.
 * It fills that collection from the record returned by StrukturaUtolsoLekerdezes, or initialises
 * it from the device's StructureCount, and pads it to the required sizes. An untouched copy is
 * edited in a modal window. On OK, a new structure record is stored and the device XML is
 * rewritten, each only when the edited result differs from the starting state.
 */
using Babilon.Display;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using TalsaTix.DatabaseManager;
using Babilon.Display;

namespace Elvelor.Display
{
    #region ConverterReleImage

    /// <summary>
    /// Visszaadja a relé képét.
    /// </summary>
    public class ConverterReleImage : IValueConverter
    {
        /// <summary>
        /// Visszaadja a relé képét.
        /// </summary>
        /// <param name="value">Relé 1</param>
        /// <param name="targetType">Image URI azonosító</param>
        /// <param name="parameter">Nem használt paraméter</param>
        /// <param name="culture">Kultura</param>
        /// <returns>Relé képe.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing cast: a null or non-bool value throws here instead of yielding an icon.
            bool relestatus = (bool)value;
            if (relestatus)
                return "/Images/DeviceInfoItem/statusz_ikon_ok.png";
            else
                return "/Images/DeviceInfoItem/statusz_ikon_uzemenkivul.png";
        }

        #region mégegykonverter

        /// <summary>
        /// Nem ezt az átalakítást használjuk!
        /// </summary>
        /// <param name="value">Az érték amit kapunk.</param>
        /// <param name="targetType">Hova kell az érteket átalakítani.</param>
        /// <param name="parameter">Paraméter amit át kell adni.</param>
        /// <param name="culture">Nyelv.</param>
        /// <returns>Hiba!</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is only used one way, so converting an icon path back to a relay state
            // always throws.
            throw new NotSupportedException();
        }
        #endregion mégegykonverter
    }

    #endregion ConverterReleImage

	/// <summary>
	/// Interaction logic for UCKullancs2InfoItem.xaml
	/// </summary>
	public partial class UCKullancs2InfoItem : DeviceInfoItem2
	{
        #region Konstruktor

        /// <summary>
        /// Létrehozza a usercontrolt.
        /// </summary>
        public UCKullancs2InfoItem()
			: base()
		{
			InitializeComponent();

			// Setup waits for Loaded because the DataContext is assigned only after this
			// constructor returns.
			this.Loaded += new RoutedEventHandler(UCKullancs2InfoItem_Loaded);
		}

        /// <summary>
        /// Létrehozza a usercontrolt és beállítja a visszatérési információk objektumot.
        /// </summary>
        /// <param name="di">Eszköz visszatérési információk objektum</param>
        public UCKullancs2InfoItem(DeviceInformation di)
			: this()
		{
            // Assigned after this() so the Loaded handler can read it as the device information.
            this.DataContext = di;
		}

		#endregion Konstruktor

        #region Loaded

        /// <summary>
        /// Ez hajtódik végre, amikor a User Control teljesen be van töltve.
        /// </summary>
        /// <param name="sender">Ki küldte.</param>
        /// <param name="e">Parancs.</param>
        void UCKullancs2InfoItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing keeps the setup to a single run, even if the control is removed and
			// loaded again.
			this.Loaded -= new RoutedEventHandler(UCKullancs2InfoItem_Loaded);

            // The as cast yields null when the DataContext is not a DeviceInformation, and the
            // member access below would then throw.
            DeviceInformation di = this.DataContext as DeviceInformation;
            _deviceInformation = di;
            // Looks up the command list by the device id and binds the count label to it.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
		}

		#endregion Loaded

        #region Command

        #region bStructure_Click

        /// <summary>
        /// A Struktúra vezérlőn lenyomták.
        /// Struktúra/képesség ablak megjelenítésére szolgál.
        /// </summary>
        /// <param name="sender">bStructure (Button)</param>
        /// <param name="e">Parancs</param>
        private void bStructure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no data entries the editor is not opened; the user gets an information box
                // and the method returns.
                if (_deviceInformation.DBDevice.DataList.DataCount == 0)
                {
                    MessageBoxWindow.Show(string.Format("Az eszköz képessége ismeretlen, mert még nem csatlakozott a szerverhez."),
                        Program.ProgramName + " - Információ", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                StrukturaRepository repository = new StrukturaRepository(DataSources.Instance.CreateRepositoryInfo());
                // Copies keep the editor's changes away from the device's live lists, and scol
                // remains the baseline for the later comparisons.
                TalsaTix.Devices.StructureCollection scol = new TalsaTix.Devices.StructureCollection(_deviceInformation.DBDevice.DataList.Copy(), _deviceInformation.DBDevice.ModeList.Copy());
                DBStruktura str = repository.StrukturaUtolsoLekerdezes(_deviceInformation.DBDevice.Id);
                if (str != null)
                    str.initXml();
                // A stored record supplies the XML; without one, the collection starts with the
                // device's StructureCount structures.
                if (str != null)
                    scol.LoadFromXml(str.Xml);
                else
                {
                    scol.Init(_deviceInformation.DBDevice.StructureCount);
                }

                // Only grows the list: for example, 3 loaded structures with a device count of 5
                // become 5, while 6 are left as they are.
                if (scol.StructureList.Count < _deviceInformation.DBDevice.StructureCount)
                {
                    scol.SetStructureCount(_deviceInformation.DBDevice.StructureCount);
                }

                // Pads the log type structures the same way, up to the number of entries in
                // DictDynamicLogType.
                if (scol.LogTypeStructureList.Count < Kullancs2LogType.DictDynamicLogType.Count)
                    scol.SetLogTypeStructureCount(Kullancs2LogType.DictDynamicLogType);

                // The window receives a copy, so scol still reflects the state before editing.
                Babilon.Display.Windows.WindowStructure win =
                    new Babilon.Display.Windows.WindowStructure(_deviceInformation, scol.Copy(), DBFelhasznaloBeallitasok.SettingsWindowKullancs2Struktura);
                win.Owner = Application.Current.MainWindow;
                win.ShowInTaskbar = false;
                // ShowDialog returns a nullable bool, so a cancel or a null result skips all
                // saving.
                if (win.ShowDialog() == true)
                {
                    // A difference in any of the three compared parts registers a whole new
                    // structure record built from the edited collection.
                    if (!scol.IsStructureEqual(win.StructureCollection) ||
                        !scol.IsStructureParameterEqual(win.StructureCollection) ||
                        !scol.IsLogTypeStructureEqual(win.StructureCollection))
                    {
                        DBStruktura StrukturaRecord = new DBStruktura();
                        StrukturaRecord.Eszkoz = this._deviceInformation.DBDevice;
                        StrukturaRecord.XmlString = win.StructureCollection.SaveToXml().OuterXml;
                        repository.StrukturaRegisztracio(StrukturaRecord);
                    }
                    if (!_deviceInformation.DBDevice.DataList.IsDeviceEqual(win.StructureCollection.DataList) ||
                        !_deviceInformation.DBDevice.ModeList.IsDeviceEqual(win.StructureCollection.ModeList))
                    {
                        // The in-memory device is updated first, so the XML saved below contains
                        // the edited lists.
                        _deviceInformation.DBDevice.DataList = win.StructureCollection.DataList;
                        _deviceInformation.DBDevice.ModeList = win.StructureCollection.ModeList;

                        EszkozRepository eszkozRepository = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
                        eszkozRepository.EszkozXmlFrissites(_deviceInformation.DBDevice.Id, _deviceInformation.DBDevice.SaveToXml().OuterXml);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported, and the device keeps whatever changes were
                // already applied.
                Program.LogExceptionAndMessageBox(ex, "bStructure_Click", "Hiba a struktúra beállító ablakban!");
            }
        }

        #endregion bStructure_Click

		#endregion Command

    }
}
