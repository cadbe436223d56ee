/*
 * Lets the user rename one device. The constructor fills DeviceName from the device record, and
 * pressing OK or Enter validates that name, saves it through EszkozRepository, updates the
 * in-memory records and closes. Validation rejects a null or empty name and anything over 250
 * characters with a message box, leaving the window open. Any exception during saving is logged
 * and shown, and the window also stays open then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.WPF.Windows;
using Microsoft.Win32;
using System.ComponentModel;
using FirebirdSql.Data.FirebirdClient;
using System.Net.Sockets;
using Newtonsoft.Json;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// A fejléc UC-ban megjelenő eszköznév szerkesztési ablak logikája
    /// </summary>
    public partial class WindowDeviceEditName : TalsaTix.WPF.Controls.MyWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Az eszköz információk tárolása
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Az eszköz neve
        /// </summary>
        private string _deviceName;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="di">Az eszköz információi</param>
        public WindowDeviceEditName(DeviceInformation di)
        {
            InitializeComponent();
            _deviceInformation = di;
            // The field starts from the current stored name, so pressing OK without edits saves
            // the same name again.
            DeviceName = _deviceInformation.DBDevice.Nev;
            Title = string.Format("Eszköz név módosítás - Eszköznév: {0}", di.DBDevice.Nev);
            this.Loaded += WindowDeviceEditName_Loaded;
            Closed += WindowDeviceEditName_Closed;
        }

        private void WindowDeviceEditName_Closed(object sender, EventArgs e)
        {
        }

        void WindowDeviceEditName_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "WindowDeviceEditName_Loaded", "Hiba az ablak megnyitásakor!", null);
                Close();
            }
        }

        /// <summary>
        /// Az eszköz szerkesztett neve.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    // Raised only when the text actually differs from the stored one.
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        //Change notify---------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Jelzi egy tulajdonság értékének változását.
        /// </summary>
        /// <param name="name">A megváltozott tulajdonság neve</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Event handler: Elfogadás gombnyomás
        /// </summary>
        /// <param name="sender">Event küldő</param>
        /// <param name="e">Event argumentumok</param>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsNullOrEmpty catches both null and an empty string; a name made only of spaces
                // passes this check.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    MessageBoxWindow.Show("Az eszköz neve legalább 1 karakterből kell álljon!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
                    return;
                }
                // Length counts UTF-16 characters, so a 251-character name is refused while
                // exactly 250 is accepted.
                if (DeviceName.Length > 250)
                {
                    MessageBoxWindow.Show("Az eszköz neve maximum 250 karakterből állhat!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
                    return;
                }

                // The repository write comes first; if it throws, the in-memory name stays
                // unchanged and the catch below reports the error.
                var er = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
                er.EszkozNevFrissites(_deviceInformation.DBDevice.Id, DeviceName);
                // After the write, the name is copied into the device record this window was
                // opened with. If the same Id is present in DataSources.Instance.Eszkozok, the
                // name goes into that entry too; an absent Id is skipped without error.
                _deviceInformation.DBDevice.Nev = DeviceName;
                if (DataSources.Instance.Eszkozok.ContainsKey(_deviceInformation.DBDevice.Id)) 
                    DataSources.Instance.Eszkozok[_deviceInformation.DBDevice.Id].Nev = DeviceName;
                // Close runs only after the write and the in-memory updates have all succeeded.
                Close();
            }
            catch (Exception exc)
            {
                // The window stays open here, so the user can correct the name or try again.
                Program.LogExceptionAndMessageBox(exc, "bOK_Click", "Hiba az eszköz nevének módosításakor!", null);
            }
        }

        private void tbUzenofal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void sendMessage(string message)
        {
            try
            {
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "sendMessage", "Hiba az üzenet küldésekor!", null);
            }
        }

        /// <summary>
        /// Event handler: tbName szövegdoboz, ENTER billentyű lenyomás
        /// </summary>
        /// <param name="sender">Event küldő</param>
        /// <param name="e">Event argumentumok</param>
        private void tbName_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter reuses the OK logic with null sender and arguments, which bOK_Click never
            // reads. Handled stops further processing of the key.
            if (e.Key == Key.Return)
            {
                bOK_Click(null, null);
                e.Handled = true;
            }
        }
    }
}
