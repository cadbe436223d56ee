/*
 * Lets the user edit the AnalogKuszob and AnalogKuszobAlso values of one DBMeroModul. The
 * constructor binds a copy to the view, so the object that was passed in stays untouched while the
 * user types. bOK_Click saves the copy, writes both values back to the original, and queues a
 * device command that carries the same values. Closing without OK throws the copy away.
 */
namespace Babilon.Display.Windows {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using TalsaTix.DatabaseManager;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Classes;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using TalsaTix.WPF.Controls;
    using TalsaTix.Devices.ParkolohelyFigyelo;
    using TalsaTix.Devices.ZonaVezerlo;

    public partial class WindowMeroModulAnalogKuszobBeallitas : MyWindow, INotifyPropertyChanged {

        #region ---FIELDS---

        private DBMeroModul _originalMM;
        private DBMeroModul _mm;

        #endregion

        #region ---CONSTRUCTOR---

        public WindowMeroModulAnalogKuszobBeallitas(DBMeroModul mm) {
            InitializeComponent();
            this._originalMM = mm;
            // The form edits this copy. _originalMM changes only when OK gets past the database
            // update.
            this._mm = mm.Copy();
            Title = String.Format("Mérő modul analóg küszöb beállítása - Gyári szám: {0}", this._mm.GyariSzam);
            DataContext = this._mm;
            nbAnalogKuszob.Focus();
        }

        #endregion---CONSTRUCTOR---

        #region ---EVENTS---
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Control Event Handlers
        /// <summary>
        /// The steps run in order: database update, then the original, then the queued command. An
        /// exception at any step is logged and shown, and the window stays open, but steps already
        /// done are not undone.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e) {
            try {
                var mmRepo = new MeroModulRepository(DataSources.Instance.CreateRepositoryInfo());
                mmRepo.MeroModulAnalogKuszobFrissites(this._mm);

                this._originalMM.AnalogKuszob = this._mm.AnalogKuszob;
                this._originalMM.AnalogKuszobAlso = this._mm.AnalogKuszobAlso;

                var packet = new MeroModulKuszobErtekPacket();
                packet.MMGyariSzam = this._mm.GyariSzam;
                packet.MMAnalogKuszobAlso = this._mm.AnalogKuszobAlso;
                packet.MMAnalogKuszob = this._mm.AnalogKuszob;

                var paranccsorRepo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The packet's bytes become a hex string and are queued for the module's Eszkoz
                // under SEND_MERO_MODUL_KUSZOB_ERTEK. The values reach the device through this
                // command queue, not from this window.
                paranccsorRepo.InsertParancs(this._mm.Eszkoz,
                    TalsaTix.Devices.Command.SEND_MERO_MODUL_KUSZOB_ERTEK,
                    TalsaTix.Communications.Packets.GetHexStringFromByteArray(packet.ToBytes()));

                Close();
            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az analóg küszöb módosításakor!");
            }
        }
        #endregion






    }
}
