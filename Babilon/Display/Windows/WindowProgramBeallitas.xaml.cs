/*
 * A settings dialog that loads the program settings, lets the user edit a working copy, and saves
 * only the entries that changed. On load, the provider's refreshed set is kept as the baseline and
 * a copy is bound to the dialog's controls. On OK, each entry of the copy is compared by its
 * DBName with the baseline, and the differing entries go to the repository in one call. Selecting
 * one of the two tree items switches to the matching tab.
 */
using TalsaTix;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Window = TalsaTix.WPF.Controls.MyScaleWindow;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowProgramBeallitas.xaml
    /// </summary>
    public partial class WindowProgramBeallitas : Window
    {
        /// <summary>
        /// Appears only in the error message shown when loading fails.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        protected SynchronizationContext _context;
        private ProgramBeallitasokRepository _repoProgramBeallitasok;


        /// <summary>
        /// The desired size is set before InitSize and InitializeComponent run. The repository is
        /// built here, so it exists before any button can be clicked.
        /// </summary>
        public WindowProgramBeallitas() : base()
        {
            DesiredWidth = 760;
            DesiredHeight = 430;
            this.InitSize();

            InitializeComponent();

            this.Title = "Beállítások";

            this._context = SynchronizationContext.Current;                                   //synchronizációs context mentése, UI thread miatt
            this.Loaded += WindowProgramBeallitas_Loaded;
            this.Closing += WindowProgramBeallitas_Closing;
            // Each of these tree items brings up its own tab.
            this.tviFejleszto.Selected += this.tviFejleszto_Selected;
            this.tviAltalanos.Selected += this.tviAltalanos_Selected;

            this._repoProgramBeallitasok =
                new ProgramBeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Az ablak betöltése során előállított eredeti konfigurációs állapot.
        /// </summary>
        public DBProgramBeallitas OriginalParameters { get; private set; }
        /// <summary>
        /// Az ablak betöltése során előállított, jelenlegi konfigurációs állapot.
        /// </summary>
        public DBProgramBeallitas Parameters { get; private set; }

        /// <summary>
        /// Runs once, because it unsubscribes itself first. If refreshing, copying or binding
        /// fails, the error is logged and shown, and the window closes without showing any
        /// settings.
        /// </summary>
        private void WindowProgramBeallitas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= WindowProgramBeallitas_Loaded;

                // OriginalParameters is never handed to a control, so it stays the baseline for
                // the comparison in bOK_Click.
                OriginalParameters = DBProgramBeallitasProvider.Instance.Refresh();
                Parameters = OriginalParameters.Copy() as DBProgramBeallitas;

                _load(Parameters);
            }
            catch (Exception hiba)
            {
                Program.LogExceptionAndMessageBox(hiba, "WindowProgramBeallitas_Loaded", 
                    "Hiba a " + WINDOW_NAME + " ablak megnyitásakor!");
                this.Close();
            }
        }

        /// <summary>
        /// Unsubscribes itself, then gives focus back to the owner if there is one.
        /// </summary>
        private void WindowProgramBeallitas_Closing(object sender, CancelEventArgs e)
        {
            this.Closing -= WindowProgramBeallitas_Closing;
            if (Owner != null) Owner.Focus();
        }


        /// <summary>
        /// Every control gets the same set p plus one entry looked up by name, so all edits land in
        /// the same set the OK handler later compares.
        /// </summary>
        private void _load(DBProgramBeallitas p)
        {
            tbSMTPSzerverCim.AddParameters(p, p[DBProgramBeallitasNev.SMTP_SZERVER_CIM]);
            tbSMTPSzerverPort.AddParameters(p, p[DBProgramBeallitasNev.SMTP_SZERVER_PORT]);
            tbSMTPSzerverEmailCim.AddParameters(p, p[DBProgramBeallitasNev.SZERVER_EMAIL_CIM]);
            tbSMTPSzerverFelhasznalo.AddParameters(p, p[DBProgramBeallitasNev.SZERVER_EMAIL_FELHASZNALO]);
            tbSMTPSzerverJelszo.AddParameters(p, p[DBProgramBeallitasNev.SZERVER_EMAIL_JELSZO]);
            tbSMTPSzerverSSLEngedelyezes.AddParameters(p, p[DBProgramBeallitasNev.SSL_ENGEDELYEZES]);

            cbKartyaJogok.AddParameters(p, p[DBProgramBeallitasNev.KARTYA_JOG_KEZELES]);

            tbKameraTempMappa.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_TEMP_MAPPA]);
            tbKameraVeglegesMappa.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_VEGLEGES_MAPPA]);
            tbKameraKepKeresesInterval.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_KEP_KERESES_INTERVAL]);
            cbKameraKepAutomatikusTorles.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_KEP_AUTOMATIKUS_TORLES]);
            tbKameraKepTorlesHatarido.AddParameters(p, p[DBProgramBeallitasNev.KAMERE_KEP_TORLES_HATARIDO]);
            tbKameraFelhasznalonev.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_FELHASZNALONEV]);
            tbKameraJelszo.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_JELSZO]);
            nbKameraKepMentesInterval.AddParameters(p, p[DBProgramBeallitasNev.KAMERA_KEP_MENTES_INTERVAL]);
        }

        /// <summary>
        /// For example, if only the SMTP port was changed, updates holds that single entry. If
        /// nothing changed, an empty list is still passed to ProgramBeallitasokSet.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //milyen adatok változtak meg?
                List<AParameter> updates = new List<AParameter>();
                foreach (var p in Parameters.DictParameters.Values)
                {
                    // The original entry is found by the same DBName key, so both sets must hold
                    // the same names.
                    if (p.Value != OriginalParameters[p.DBName].Value) updates.Add(p);
                }
                _repoProgramBeallitasok.ProgramBeallitasokSet(updates);

                // On a modal WPF window, setting DialogResult closes it and returns this value
                // from ShowDialog.
                this.DialogResult = true;
            }
            catch (Exception hiba)
            {
                Program.LogExceptionAndMessageBox(hiba, "bOK_Click",
                    "Hiba a beállítások mentésekor!");
                // Reports the failed save to the caller as false.
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so nothing is saved.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Switches to the developer tab.
        /// </summary>
        private void tviFejleszto_Selected(object sender, RoutedEventArgs e)
        {
            tiFejleszto.IsSelected = true;
        }

        /// <summary>
        /// Switches to the default tab.
        /// </summary>
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiDefault.IsSelected = true;
        }
    }
}
