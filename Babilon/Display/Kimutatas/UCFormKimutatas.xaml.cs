/*
 * Builds and drives a report browser. CreateTreeView creates one report control per report type
 * and wraps each in a tab of tc whose header is hidden. For each report it also registers a tree
 * node in tv and a menu item under the supplied menu, grouped under category nodes. A report can
 * be selected by a menu click, by an event from a report control, or by calling
 * SelectKimutatasTipus; each path selects the report's tree node, whose Selected handler updates
 * Title and selects the tab linked through the node's Tag. Two dictionaries keyed by
 * KimutatasTipus are the shared state that ties report types to tree nodes and to category menus.
 * CreateTreeView must run before Init, SelectKimutatasTipus or any handler, because the control
 * fields and dictionary entries exist only after it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager.Entities;
using Elvelor.Display.Kimutatas;
using TalsaTix.WPF.Controls;
using Application = System.Windows.Application;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCFormKimutatas.xaml
    /// </summary>
    public partial class UCFormKimutatas
    {
        #region Collections

        #region Variables
        /// <summary>
        /// Each of these 35 fields holds one report control. Its _create helper assigns it during
        /// CreateTreeView, and it is null before that. Init, SaveSettings and the event handlers
        /// use the fields directly.
        /// </summary>
        UCKimutatasCsatlakozas UCKimutatasCsatlakozas;
        UCKimutatasOsszesitettCsatlakozas UCKimutatasOsszesitettCsatlakozas;
        UCKimutatasEsemeny UCKimutatasEsemeny;
        UCKimutatasParancs UCKimutatasParancs;
        /// <summary>
        /// Target of two handlers: both work-time reports forward a DBMunkaido and its
        /// FilterDateTime here through SetTranzakciok.
        /// </summary>
        UCKimutatasTranzakcio UCKimutatasTranzakcio;
        UCKimutatasTranzakcioTulajdonsagokkal UCKimutatasTranzakcioTulajdonsagokkal;
        UCKimutatasVendegMunkaido UCKimutatasVendegMunkaido;
        UCKimutatasVendegMunkaidoTulajdonsagokkal UCKimutatasVendegMunkaidoTulajdonsagokkal;
        UCKimutatasNaploFile UCKimutatasNaploFile;
        UCKimutatasNaploFileLyuk UCKimutatasNaploFileLyuk;
        UCKimutatasVendegTartozkodasiHely UCKimutatasVendegTartozkodasiHely;
        UCKimutatasFelhasznaloBejelentkezes UCKimutatasFelhasznaloBejelentkezes;
        /// <summary>
        /// Created by _createMenetlevelKimutatas and registered under
        /// KimutatasTipus.EszkozMenetlevel with the header "Egyszerűsített útvonal".
        /// </summary>
        UCKimutatasEgyszerusitettUtvonal UCKimutatasEgyszerusitettUtvonal;
        UCKimutatasJarmuEgyszerusitettMenetlevel UCKimutatasJarmuEgyszerusitettMenetlevel;
        UCKimutatasJarmuUzemelesiStatisztika UCKimutatasJarmuUzemelesiStatisztika;
        /// <summary>
        /// Created by _createVendegHaviVezetoiKimutatas and registered under
        /// KimutatasTipus.VendegHaviVezetoiKimutatas with the header "Jármű használati
        /// statisztika".
        /// </summary>
        UCKimutatasVendegKullancs3NSHavi UCKimutatasVendegKullancs3NSHavi;
        /// <summary>
        /// Receives data from two handlers: the summarised movement report passes a DBMunkaido, and
        /// the corrected work-time report passes a DBKimutatasKorrigaltMunkaido.
        /// </summary>
        UCKimutatasVendegMozgasJogcimmel UCKimutatasVendegMozgasJogcimmel;
        UCKimutatasVendegOsszesitettMozgasJogcimmel UCKimutatasVendegOsszesitettMozgasJogcimmel;
        UCKimutatasVendegTranzakcioEsemeny UCKimutatasVendegTranzakcioEsemeny;
        UCKimutatasVendegBejartUtvonal UCKimutatasVendegBejartUtvonal;
        UCKimutatasVendegKorrigaltMunkaido UCKimutatasVendegKorrigaltMunkaido;
        UCKimutatasAkku UCKimutatasAkku;
        UCKimutatasTap UCKimutatasTap;
        /// <summary>
        /// The only control whose SaveSettings this class calls.
        /// </summary>
        UCKimutatasGSMTerero UCKimutatasGSMTerero;
        UCKimutatasGPSSebesseg UCKimutatasGPSSebesseg;
        UCKimutatasHomerseklet UCKimutatasHomerseklet;
        UCKimutatasErtesites UCKimutatasErtesites;
        UCKimutatasMerreJart UCKimutatasMerreJart;
        UCKimutatasKartyaErkezett UCKimutatasKartyaErkezett;
        UCKimutatasKartyaErkezettTulajdonsagokkal UCKimutatasKartyaErkezettTulajdonsagokkal;
        UCKimutatasIsmeretlenKartyaErkezett UCKimutatasIsmeretlenKartyaErkezett;
        UCKimutatasUtvonalCsomopont UCKimutatasUtvonalCsomopont;
        UCKimutatasIsmeretlenUtvonalCsomopont UCKimutatasIsmeretlenUtvonalCsomopont;
        UCKimutatasKartyaEszkozJog UCKimutatasKartyaEszkozJog;
        UCKimutatasEszkozHasznalat UCKimutatasEszkozHasznalat;

        /// <summary>
        /// Maps every registered type, both category and report, to its tree node. The indexer
        /// throws KeyNotFoundException for an unregistered type, so lookups only work after
        /// CreateTreeView has added the key.
        /// </summary>
        Dictionary<KimutatasTipus, TreeViewItem> _dictTreeViewItem;
        /// <summary>
        /// Holds only category menu items, because only _createMainTreeViewItem adds to it. Report
        /// menu items are attached through it but never stored in it.
        /// </summary>
        Dictionary<KimutatasTipus, MyFunctionMenuItem> _dictMenu;
        /// <summary>
        /// Root menu passed to CreateTreeView. Category items and the Nincs item are appended
        /// directly to its Items.
        /// </summary>
        MyFunctionMenuItem _menu;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UCFormKimutatas" /> class.
        /// </summary>
        public UCFormKimutatas()
        {
            // Creates tv (the tree) and tc (the tab control) from XAML. Every helper below adds to
            // these two controls.
            InitializeComponent();

            // Both maps stay empty until CreateTreeView fills them, so calling
            // SelectKimutatasTipus before then throws.
            _dictTreeViewItem = new Dictionary<KimutatasTipus, TreeViewItem>();
            _dictMenu = new Dictionary<KimutatasTipus, MyFunctionMenuItem>();
        }

        #endregion

        #endregion

        #region EventHandlers

        /// <summary>
        /// Raised by UCKimutatasVendegMunkaido. It jumps to the Tranzakciók report and loads it
        /// with the transactions for the chosen work-time row and date filter.
        /// </summary>
        void UCKimutatasMunkaido_MunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
        {
            SelectKimutatasTipus(KimutatasTipus.VendegTranzakcio);
            UCKimutatasTranzakcio.SetTranzakciok(munkaido, fdt);
        }
        /// <summary>
        /// Handles the munkaido event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="munkaido">The munkaido.</param>
        /// <param name="fdt">The FDT.</param>
        void UCKimutatasVendegMunkaidoTulajdonsagokkal_MunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
        {
            // Same drill-down as the plain work-time report: it switches to VendegTranzakcio and
            // hands the row and filter to UCKimutatasTranzakcio.
            SelectKimutatasTipus(KimutatasTipus.VendegTranzakcio);
            UCKimutatasTranzakcio.SetTranzakciok(munkaido, fdt);
        }

        /// <summary>
        /// Handles the munkaido event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="munkaido">The munkaido.</param>
        /// <param name="fdt">The FDT.</param>
        void UCKimutatasVendegMunkaidoMozgasJogcimmel_MunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
        {
            // Subscribed to UCKimutatasVendegOsszesitettMozgasJogcimmel's MunkaidoEvent. The
            // summary row drills down into the detailed "Személy mozgások jogcímmel" report.
            SelectKimutatasTipus(KimutatasTipus.VendegMozgasJogcimmel);
            UCKimutatasVendegMozgasJogcimmel.SetTranzakciok(munkaido, fdt);
        }

        /// <summary>
        /// Handles the korrigált munkaido event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="munkaido">The munkaido.</param>
        /// <param name="fdt">The FDT.</param>
        void UCKimutatasVendegKorrigaltMunkaido_KorrigaltMunkaidoEvent(object sender, DBKimutatasKorrigaltMunkaido munkaido, FilterDateTime fdt)
        {
            // Drill-down from the corrected work-time report into the same detailed movement
            // report. It uses the SetTranzakciok overload that accepts a
            // DBKimutatasKorrigaltMunkaido.
            SelectKimutatasTipus(KimutatasTipus.VendegMozgasJogcimmel);
            UCKimutatasVendegMozgasJogcimmel.SetTranzakciok(munkaido, fdt);
        }

        #endregion

        #region Functions 


        /// <summary>
        /// Initializes the UC.
        /// </summary>
        public void Init()
        {
            // Shows the empty Nincs tab first, so no report is visible until one is chosen. This
            // needs the Nincs entry that CreateTreeView registers.
            SelectKimutatasTipus(KimutatasTipus.Nincs);
            // Calls Init on each of the 35 report controls. Each field must already have been
            // assigned by CreateTreeView, otherwise this is a null dereference.
            UCKimutatasCsatlakozas.Init();
            UCKimutatasOsszesitettCsatlakozas.Init();
            UCKimutatasEsemeny.Init();
            UCKimutatasParancs.Init();
            UCKimutatasTranzakcio.Init();
            UCKimutatasTranzakcioTulajdonsagokkal.Init();
            UCKimutatasVendegMunkaido.Init();
            UCKimutatasVendegMunkaidoTulajdonsagokkal.Init();
            UCKimutatasNaploFile.Init();
            UCKimutatasNaploFileLyuk.Init();
            UCKimutatasVendegTartozkodasiHely.Init();
            UCKimutatasFelhasznaloBejelentkezes.Init();
            UCKimutatasEgyszerusitettUtvonal.Init();
            UCKimutatasJarmuEgyszerusitettMenetlevel.Init();
            UCKimutatasJarmuUzemelesiStatisztika.Init();
            UCKimutatasVendegKullancs3NSHavi.Init();
            UCKimutatasAkku.Init();
            UCKimutatasTap.Init();
            UCKimutatasGSMTerero.Init();
            UCKimutatasGPSSebesseg.Init();
            UCKimutatasHomerseklet.Init();
            UCKimutatasErtesites.Init();
            UCKimutatasMerreJart.Init();
            UCKimutatasKartyaErkezett.Init();
            UCKimutatasKartyaErkezettTulajdonsagokkal.Init();
            UCKimutatasIsmeretlenKartyaErkezett.Init();
            UCKimutatasVendegMozgasJogcimmel.Init();
            UCKimutatasVendegOsszesitettMozgasJogcimmel.Init();
            UCKimutatasVendegTranzakcioEsemeny.Init();
            UCKimutatasVendegBejartUtvonal.Init();
            UCKimutatasUtvonalCsomopont.Init();
            UCKimutatasIsmeretlenUtvonalCsomopont.Init();
            UCKimutatasVendegKorrigaltMunkaido.Init();
            UCKimutatasKartyaEszkozJog.Init();
            UCKimutatasEszkozHasznalat.Init();
        }

        /// <summary>
        /// Persists settings for the GSM térerő report only; no other report control's settings are
        /// saved from here.
        /// </summary>
        public void SaveSettings()
        {
            UCKimutatasGSMTerero.SaveSettings();
        }

        /// <summary>
        /// Selects one.
        /// </summary>
        /// <param name="tipus">The tipus.</param>
        public void SelectKimutatasTipus(KimutatasTipus tipus)
        {
            // Sets the shared program status to Kimutatas on every selection path: menu click,
            // drill-down event and Init.
            DataSources.Instance.ProgramStatus = ProgramStatus.Kimutatas;
            // For a report node, setting IsSelected raises Selected, and item_Selected then sets
            // Title and selects the linked tab. Example: VendegTranzakcio selects the
            // "Tranzakciók" node, Title becomes "Kimutatás - Tranzakciók", and the tab holding
            // UCKimutatasTranzakcio is shown. Category nodes have no Selected handler, so for them
            // only the tree highlight changes.
            _dictTreeViewItem[tipus].IsSelected = true;
            // Expands the enclosing category so the selected node is visible.
            if (_dictTreeViewItem[tipus].Parent != null)
            {
                // Category nodes and the Nincs node sit directly in tv, so their Parent is the
                // TreeView rather than a TreeViewItem, and nothing is expanded for them.
                if (_dictTreeViewItem[tipus].Parent is TreeViewItem)
                    ((TreeViewItem)_dictTreeViewItem[tipus].Parent).IsExpanded = true;
                
            }
        }   


        /// <summary>
        /// Creates the tress view.
        /// </summary>
        public void CreateTreeView(MyFunctionMenuItem menu)
        {
            // Any exception while building ends up in the catch below. This includes
            // Dictionary.Add rejecting a duplicate type, an apa lookup of a type not yet
            // registered, or a missing style resource.
            try
            {
                // Must be stored before any helper runs, because every category item and
                // root-level report item is appended to _menu.Items.
                _menu = menu;

                #region Nincs
                // Registered first and at the root with an empty header. Init selects it to show
                // an empty tab.
                _createNincsKimutatas(null, 0, KimutatasTipus.Nincs);
                #endregion

                #region Fejlesztő
                // A category must be created before its children, because each child looks up its
                // category in both dictionaries by the last argument (apa).
                TreeViewItem tiFejleszto = _createMainTreeViewItem("Fejlesztői", DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.Fejleszto);
                
                //rendszer esemény
                _createEsemenyekKimutatas(tiFejleszto, DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.RendszerEsemeny,
                                          KimutatasTipus.Fejleszto);
                //felhasználó bejelentkezések
                _createFelhasznaloBejelentkezesKimutatas(tiFejleszto, DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.FelhasznaloiBejelentkezes,
                                          KimutatasTipus.Fejleszto);
                #endregion

                #region Eszköz
                // From here on, every child's last argument is KimutatasTipus.Eszkoz, so all of
                // these nodes and menu items are placed under this category.
                TreeViewItem tiEszkoz = _createMainTreeViewItem("Eszköz", DBProgramFunkcio.KIMUTATAS_ESZKOZ.Id, KimutatasTipus.Eszkoz);
                //eszközparancs
                _createParancsokKimutatas(tiFejleszto, DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.EszkozParancs, KimutatasTipus.Eszkoz);
                //napló file
                _createNaploFileKimutatas(tiFejleszto, DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.EszkozNaploFile, KimutatasTipus.Eszkoz);
                //napló lyuk
                _createNaploLyukKimutatas(tiFejleszto, DBProgramFunkcio.FEJLESZTO.Id, KimutatasTipus.EszkozNaploFileLyuk, KimutatasTipus.Eszkoz);
                //összesített csatlakozás
                _createOsszesitettCsatlakozasokKimutatas(tiEszkoz, DBProgramFunkcio.CSATLAKOZAS.Id, KimutatasTipus.EszkozOsszesitettCsatlakozas, KimutatasTipus.Eszkoz);
                //csatlakozás
                _createCsatlakozasokKimutatas(tiEszkoz, DBProgramFunkcio.CSATLAKOZAS.Id, KimutatasTipus.EszkoCsatlakozas, KimutatasTipus.Eszkoz);
                //menetlevél
                _createMenetlevelKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_MENETLEVEL.Id, KimutatasTipus.EszkozMenetlevel, KimutatasTipus.Eszkoz);
                //táp kimutatás
                _createTapKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_TAP.Id, KimutatasTipus.EszkozTapKimutatas, KimutatasTipus.Eszkoz);
                //akku kimutatás
                _createAkkuKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_AKKU.Id, KimutatasTipus.EszkozAkkuKimutatas, KimutatasTipus.Eszkoz);
                //gsm térerő kimutatás
                _createGSMTereroKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_GSM_TERERO.Id, KimutatasTipus.EszkozGSMTereroKimutatas, KimutatasTipus.Eszkoz);
                //GPS sebesség kimutatás
                _createGPSSebessegKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Id, KimutatasTipus.EszkozGPSSebessegKimutatas, KimutatasTipus.Eszkoz);
                //hőmérséklet kimutatás
                _createHomersekletKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_HOMERSEKLET.Id, KimutatasTipus.EszkozHomersekletKimutatas, KimutatasTipus.Eszkoz);
                //értesítés kimutatás
                _createErtesitesKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_ERTESITES.Id, KimutatasTipus.EszkozErtesitesKimutatas, KimutatasTipus.Eszkoz);
                //útvonal kimutatás
                _createUtvonalKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_MERRE_JART.Id, KimutatasTipus.EszkozUtvonalKimutatas, KimutatasTipus.Eszkoz);               
                //kártya érkezett kimutatás
                _createKartyaErkezettKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id, KimutatasTipus.EszkozKartyaErkezettKimutatas, KimutatasTipus.Eszkoz);
                //kártya érkezett kimutatás tulajdonságokkal
                _createKartyaErkezettTulajdonsagokkalKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id, KimutatasTipus.EszkozKartyaErkezettKimutatasTulajdonsagokkal, KimutatasTipus.Eszkoz);
                //ismeretlen kártya érkezett kimutatás
                _createIsmeretlenKartyaErkezettKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id, KimutatasTipus.EszkozIsmeretlenKartyaErkezettKimutatas, KimutatasTipus.Eszkoz);
                //útvonal csomópont kimutatás
                _createUtvonalCsomopontKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Id, KimutatasTipus.EszkozUtvonalCsomopontKimutatas, KimutatasTipus.Eszkoz);
                //ismeretlen útvonal csomópont kimutatás
                _createIsmeretlenUtvonalCsomopontKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Id, KimutatasTipus.EszkozIsmeretlenUtvonalCsomopontKimutatas, KimutatasTipus.Eszkoz);
                //kártya eszköz jog
                _createKartyaEszkozJogKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_KARTYA_ESZKOZ_JOG.Id, KimutatasTipus.KartyaEszkozJogKimutatas, KimutatasTipus.Eszkoz);
                //eszköz használat kimutatás
                _createEszkozHasznalatKimutatas(tiEszkoz, DBProgramFunkcio.KIMUTATAS_ESZKOZ_HASZNALAT.Id, KimutatasTipus.EszkozHasznalatKimutatas, KimutatasTipus.Eszkoz);

                #endregion

                #region Vendég
                // The category header reads "Személy" while its KimutatasTipus is Vendeg. The
                // children below also subscribe to drill-down events inside their helpers.
                TreeViewItem tiVendeg = _createMainTreeViewItem("Személy", DBProgramFunkcio.KIMUTATAS_VENDEG.Id, KimutatasTipus.Vendeg);
                //munkaidő
                _createMunkaidoKimutatas(tiVendeg, DBProgramFunkcio.MUNKAIDO.Id, KimutatasTipus.VendegMunkaido, KimutatasTipus.Vendeg);
                //munkaidő tulajdonságokkal
                _createMunkaidoTulajdonsagokkalKimutatas(tiVendeg, DBProgramFunkcio.MUNKAIDO.Id, KimutatasTipus.VendegMunkaidoTulajdonsagokkal, KimutatasTipus.Vendeg);
                //tranzakció
                _createTranzakcioKimutatas(tiVendeg, DBProgramFunkcio.TRANZAKCIO.Id, KimutatasTipus.VendegTranzakcio, KimutatasTipus.Vendeg);
                //tranzakció tulajdonságokkal
                _createTranzakcioTulajdonsagokkalKimutatas(tiVendeg, DBProgramFunkcio.TRANZAKCIO.Id, KimutatasTipus.VendegTranzakcioTulajdonsagokkal, KimutatasTipus.Vendeg);
                //tranzakció esemény
                _createTranzakcioEsemenyKimutatas(tiVendeg, DBProgramFunkcio.TRANZAKCIO_ESEMENY.Id, KimutatasTipus.VendegTranzakcioEsemeny, KimutatasTipus.Vendeg);
                //összesített mozgás jogcímmel
                _createOsszesitettMozgasJogcimmelKimutatas(tiVendeg, DBProgramFunkcio.VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Id, KimutatasTipus.VendegOsszesitettMozgasJogcimmel, KimutatasTipus.Vendeg);
                //mozgás jogcímmel
                _createVendegMozgasJogcimmelKimutatas(tiVendeg, DBProgramFunkcio.VENDEG_MOZGAS_JOGCIMMEL.Id, KimutatasTipus.VendegMozgasJogcimmel, KimutatasTipus.Vendeg);
                //korrigált munkaidő
                _createKorrigaltMunkaidoKimutatas(tiVendeg, DBProgramFunkcio.VENDEG_KORRIGALT_MUNKAIDO.Id, KimutatasTipus.VendegKorrigaltMunkaido, KimutatasTipus.Vendeg);
                //személy tartozkodási hely
                _createVendegTartozkodasiHelyKimutatas(tiVendeg, DBProgramFunkcio.VENDEG_TARTOZKODAS_HELY.Id, KimutatasTipus.VendegTartozkodasiHely, KimutatasTipus.Vendeg);
                //személy havi vezetői
                _createVendegHaviVezetoiKimutatas(tiVendeg, DBProgramFunkcio.KIMUTATAS_VENDEG_HAVI_VEZETOI.Id, KimutatasTipus.VendegHaviVezetoiKimutatas, KimutatasTipus.Vendeg);
                //személy bejárt útvonal
                _createVendegBejartUtvonalKimutatas(tiVendeg, DBProgramFunkcio.KIMUTATAS_VENDEG_BEJART_UTVONAL.Id, KimutatasTipus.VendegBejartUtvonal, KimutatasTipus.Vendeg);
                #endregion

                #region Jármű
                // The last category. Its two reports complete the tree, so every KimutatasTipus
                // selected elsewhere in this class is registered by the end of this block.
                TreeViewItem tiJarmu = _createMainTreeViewItem("Jármű", DBProgramFunkcio.KIMUTATAS_JARMU.Id, KimutatasTipus.Jarmu);
                //jármű egyszerűsített menetlevél
                _createJarmuEgyszerusitettMenetlevelKimutatas(tiJarmu, DBProgramFunkcio.KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Id, KimutatasTipus.JarmuEgyszerusitettMenetlevel, KimutatasTipus.Jarmu);
                //jármű használati kimutatás
                _createJarmuHaviKimutatas(tiJarmu, DBProgramFunkcio.KIMUTATAS_JARMU_HAVI.Id, KimutatasTipus.JarmuHaviKimutatas, KimutatasTipus.Jarmu);
                #endregion
            }
            catch (Exception ex)
            {
                // Passes the exception to Program.LogExceptionAndMessageBoxAndShutdown with a
                // location label and a Hungarian message.
                Program.LogExceptionAndMessageBoxAndShutdown(ex, "_createTreeView", "Hiba a kimutatások inicializálásakor!");
            }
        }

        // createNincsKimutatas
        MyFunctionTreeViewItem _createNincsKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus)
        {
            // The tab has an empty header and null content, so selecting Nincs shows a blank page
            // and item_Selected sets Title to plain "Kimutatás".
            TabItem ti = _createTabItem("", null);
            // Passing KimutatasTipus.Nincs as apa places both the tree node and the menu item at
            // the root level.
            return _createTreeViewItem(ti, functionId, tipus, KimutatasTipus.Nincs, parent);
        }

        TreeViewItem _createMainTreeViewItem(string header, int functionId, KimutatasTipus tipus)
        {
            // Category node. It has no Tag and no Selected handler, so selecting it never changes
            // the visible tab.
            MyFunctionTreeViewItem tvi = new MyFunctionTreeViewItem();
            // Stores the caller's program-function id on the node. The same id is also set on the
            // matching menu item.
            tvi.FunctionId = functionId;
            tvi.Header = header;
            // Looks up a separate style for category nodes. FindResource throws if the key cannot
            // be resolved.
            tvi.Style = FindResource("TreeViewItemStyleKimutatasMain") as Style;
            // Attached only to category nodes. It re-syncs their children's selection with the
            // current tab when the category is clicked.
            tvi.PreviewMouseLeftButtonDown += item_PreviewMouseLeftButtonDown;
            tv.Items.Add(tvi);
            // Dictionary.Add throws ArgumentException if the same type is registered twice.
            _dictTreeViewItem.Add(tipus, tvi);

            // The category menu item gets no Tag and no click handler, so it only serves as a
            // submenu container for its reports.
            MyFunctionMenuItem mfi = new MyFunctionMenuItem();
            mfi.FunctionId = functionId;
            mfi.Header = header;
            // Stored so _createTreeViewItem can find this submenu by type.
            _dictMenu.Add(tipus, mfi);
            _menu.Items.Add(mfi);

            // Categories start expanded, so every report node is visible right after
            // CreateTreeView.
            tvi.IsExpanded = true;
            return tvi;
        }

        /// <summary>
        /// Preview runs before the tree handles the click. It keeps the child for the currently
        /// shown tab highlighted when a category header is clicked.
        /// </summary>
        void item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast assumes the sender is a TreeViewItem, which holds because only category
            // nodes subscribe.
            TreeViewItem tvi = sender as TreeViewItem;

            // Nothing is done when no tab is selected.
            TabItem ti = tc.SelectedItem as TabItem;
            if (ti != null)
            {
                // The child nodes are all TreeViewItems created by _createTreeViewItem. Each one's
                // Tag is the TabItem it shows.
                foreach (TreeViewItem tviTemp in tvi.Items)
                {
                    // Example: with the "Akku" tab showing, clicking "Eszköz" selects the Akku
                    // child and deselects the rest. Clicking "Személy" instead deselects all of
                    // its children, because none of them owns that tab.
                    if (tviTemp.Tag == ti)
                    {
                        // Raises Selected on the child when its state changes, and item_Selected
                        // then reselects the same tab and rewrites the same Title.
                        tviTemp.IsSelected = true;
                    }
                    else
                    {
                        tviTemp.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Every report page lives in tc. Tabs are switched only through IsSelected, never by the
        /// user clicking a tab header.
        /// </summary>
        TabItem _createTabItem(string header, object content)
        {
            TabItem ti = new TabItem()
            {
                Header = header
            };

            // Collapsing the TabItem hides its header strip entry. Its content still appears when
            // the tab is selected through IsSelected.
            ti.Visibility = Visibility.Collapsed;
            ti.Content = content;
            // Added in creation order. Nothing looks tabs up by index; they are reached through
            // the tree nodes' Tag.
            tc.Items.Add(ti);

            return ti;
        }
        /// <summary>
        /// Creates the tree view item.
        /// </summary>
        /// <param name="ti">The ti.</param>
        /// <param name="functionId">The functionId.</param>
        /// <param name="tipus">Kimutatas tipus.</param>
        /// <param name="apa">Kimutatas tipus.</param>
        /// <param name="parent">The parent.</param>
        MyFunctionTreeViewItem _createTreeViewItem(TabItem ti, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs, TreeViewItem parent = null)
        {
            // Report node. Its text, its tab link and its menu item all derive from the TabItem
            // passed in.
            MyFunctionTreeViewItem tvi = new MyFunctionTreeViewItem();
            tvi.FunctionId = functionId;
            // The tree and the menu reuse the tab header, so a header has to be set before this
            // call to appear in either.
            tvi.Header = ti.Header;
            tvi.Style = FindResource("TreeViewItemStyleKimutatas") as Style;
            // item_Selected is what actually switches tabs when this node gets selected.
            tvi.Selected += item_Selected;
            // The Tag links the node to its tab, and item_Selected and
            // item_PreviewMouseLeftButtonDown both read it back.
            tvi.Tag = ti;
            // Placement depends on apa alone: under the registered node for apa, or at the tree
            // root when apa is Nincs.
            if (apa != KimutatasTipus.Nincs)
                _dictTreeViewItem[apa].Items.Add(tvi);
            else
                tv.Items.Add(tvi);
            // Report types are added only to the tree map. A report type therefore can't serve as
            // apa for the menu lookup below.
            _dictTreeViewItem.Add(tipus, tvi);

            MyFunctionMenuItem mfi = new MyFunctionMenuItem();
            mfi.FunctionId = functionId;
            mfi.Header = ti.Header;
            // The Tag carries the report type back to menu_PreviewMouseLeftButtonDown, which casts
            // it to KimutatasTipus.
            mfi.Tag = tipus;
            mfi.PreviewMouseLeftButtonDown += menu_PreviewMouseLeftButtonDown;
            // _dictMenu holds category types only, so apa must be a category or Nincs. Any other
            // value makes the indexer throw.
            if (apa != KimutatasTipus.Nincs)
                _dictMenu[apa].Items.Add(mfi);
            else
                _menu.Items.Add(mfi);

            return tvi;
        }

        /// <summary>
        /// Menu path into the same selection flow the tree uses.
        /// </summary>
        void menu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MyFunctionMenuItem mfi = sender as MyFunctionMenuItem;
            // An empty header (the Nincs item) gives the bare "Kimutatás" title. Otherwise the
            // header is appended, e.g. "Kimutatás - Táp".
            if (!string.IsNullOrEmpty(mfi.Header.ToString()))
                Title = string.Format("Kimutatás - {0}", mfi.Header);
            else
                Title = "Kimutatás";

            // Only report menu items subscribe here, so their Tag is always the KimutatasTipus set
            // in _createTreeViewItem.
            KimutatasTipus tipus = (KimutatasTipus)mfi.Tag;
            // Selecting the tree node triggers item_Selected, which shows the tab and sets Title
            // again to the same text.
            SelectKimutatasTipus(tipus);
        }

        /// <summary>
        /// Single point where a selected report node turns into the visible tab, for clicks, menu
        /// picks and SelectKimutatasTipus alike.
        /// </summary>
        void item_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            // Same title rule as the menu handler. The Nincs node's empty header yields plain
            // "Kimutatás".
            if (!string.IsNullOrEmpty(tvi.Header.ToString()))
                Title = string.Format("Kimutatás - {0}", tvi.Header);
            else
                Title = "Kimutatás";

            // Report nodes always carry their TabItem in Tag. Category nodes never reach this
            // handler.
            TabItem ti = tvi.Tag as TabItem;
            // Selecting the collapsed TabItem makes tc display its content, which is the report
            // control or nothing for Nincs.
            ti.IsSelected = true;
        }

        #region Fejlesztő Kimutatások
        /// <summary>
        /// Creates the parancsok kimutatas.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The functionId.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createParancsokKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Assigns the field that Init later initialises. CreateTreeView calls this once, so
            // the field and the "Parancsok" tab hold the same instance.
            UCKimutatasParancs = new UCKimutatasParancs();
            TabItem ti = _createTabItem("Parancsok", UCKimutatasParancs);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Creates the esemenyek kimutatas.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The function id.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createEsemenyekKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // "Események" report, placed under the Fejlesztői category as RendszerEsemeny.
            UCKimutatasEsemeny = new UCKimutatasEsemeny();
            TabItem ti = _createTabItem("Események", UCKimutatasEsemeny);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Creates the napló file kimutatás.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The function id.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createNaploFileKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // The control is both stored in the field and set as the tab content, so Init acts on
            // the instance the user sees.
            UCKimutatasNaploFile = new UCKimutatasNaploFile();
            TabItem ti = _createTabItem("Napló file", UCKimutatasNaploFile);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Creates the napló lyuk kimutatás.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The function id.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createNaploLyukKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // "Napló lyuk" report, registered as EszkozNaploFileLyuk.
            UCKimutatasNaploFileLyuk = new UCKimutatasNaploFileLyuk();
            TabItem ti = _createTabItem("Napló lyuk", UCKimutatasNaploFileLyuk);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Creates the felhasználó bejelentkezés kimutatás.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The function id.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createFelhasznaloBejelentkezesKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // "Felhasználó bejelentkezések" report, placed under Fejlesztői as
            // FelhasznaloiBejelentkezes.
            UCKimutatasFelhasznaloBejelentkezes = new UCKimutatasFelhasznaloBejelentkezes();
            TabItem ti = _createTabItem("Felhasználó bejelentkezések", UCKimutatasFelhasznaloBejelentkezes);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        #endregion

        #region Eszköz Kimutatások
        /// <summary>
        /// Creates the csatlakozasok kimutatas.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The function id.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createCsatlakozasokKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // "Csatlakozások" report, registered as KimutatasTipus.EszkoCsatlakozas with the
            // identifier spelled as it stands.
            UCKimutatasCsatlakozas = new UCKimutatasCsatlakozas();
            TabItem ti = _createTabItem("Csatlakozások", UCKimutatasCsatlakozas);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createOsszesitettCsatlakozasokKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Summarised connections, created just before the detailed connections report, so it
            // is listed above it.
            UCKimutatasOsszesitettCsatlakozas = new UCKimutatasOsszesitettCsatlakozas();
            TabItem ti = _createTabItem("Összesített csatlakozások", UCKimutatasOsszesitettCsatlakozas);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createMenetlevelKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // The type is EszkozMenetlevel, but the control and the header are the
            // simplified-route ones ("Egyszerűsített útvonal").
            UCKimutatasEgyszerusitettUtvonal = new UCKimutatasEgyszerusitettUtvonal();
            TabItem ti = _createTabItem("Egyszerűsített útvonal", UCKimutatasEgyszerusitettUtvonal);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createTapKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Power-supply report ("Táp"), gated by KIMUTATAS_ESZKOZ_TAP.
            UCKimutatasTap = new UCKimutatasTap();
            TabItem ti = _createTabItem("Táp", UCKimutatasTap);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createAkkuKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Battery report ("Akku"), gated by KIMUTATAS_ESZKOZ_AKKU.
            UCKimutatasAkku = new UCKimutatasAkku();
            TabItem ti = _createTabItem("Akku", UCKimutatasAkku);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createGSMTereroKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // This instance is the one SaveSettings persists, so replacing it would lose any state
            // not yet saved.
            UCKimutatasGSMTerero = new UCKimutatasGSMTerero();
            TabItem ti = _createTabItem("GSM térerő", UCKimutatasGSMTerero);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createGPSSebessegKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // GPS speed report, registered as EszkozGPSSebessegKimutatas.
            UCKimutatasGPSSebesseg = new UCKimutatasGPSSebesseg();
            TabItem ti = _createTabItem("GPS sebesség", UCKimutatasGPSSebesseg);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createHomersekletKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Temperature report ("Hőmérséklet").
            UCKimutatasHomerseklet = new UCKimutatasHomerseklet();
            TabItem ti = _createTabItem("Hőmérséklet", UCKimutatasHomerseklet);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createErtesitesKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Notification report ("Értesítés").
            UCKimutatasErtesites = new UCKimutatasErtesites();
            TabItem ti = _createTabItem("Értesítés", UCKimutatasErtesites);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createUtvonalKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Registered as EszkozUtvonalKimutatas under the header "Merre járt?", with the
            // KIMUTATAS_ESZKOZ_MERRE_JART function id.
            UCKimutatasMerreJart = new UCKimutatasMerreJart();
            TabItem ti = _createTabItem("Merre járt?", UCKimutatasMerreJart);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createKartyaErkezettKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // First of three card reports that share one function id but have separate types and
            // tabs.
            UCKimutatasKartyaErkezett = new UCKimutatasKartyaErkezett();
            TabItem ti = _createTabItem("Kártya", UCKimutatasKartyaErkezett);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createKartyaErkezettTulajdonsagokkalKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Card report with properties. Its header differs from the plain card report only by
            // the "tulajdonságokkal" suffix.
            UCKimutatasKartyaErkezettTulajdonsagokkal = new UCKimutatasKartyaErkezettTulajdonsagokkal();
            TabItem ti = _createTabItem("Kártya tulajdonságokkal", UCKimutatasKartyaErkezettTulajdonsagokkal);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createIsmeretlenKartyaErkezettKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Unknown-card report, listed third among the card reports.
            UCKimutatasIsmeretlenKartyaErkezett = new UCKimutatasIsmeretlenKartyaErkezett();
            TabItem ti = _createTabItem("Ismeretlen kártya", UCKimutatasIsmeretlenKartyaErkezett);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createUtvonalCsomopontKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Header uses "ellenörzőpont" even though the type and control names say Csomopont.
            UCKimutatasUtvonalCsomopont = new UCKimutatasUtvonalCsomopont();
            TabItem ti = _createTabItem("Útvonal ellenörzőpont", UCKimutatasUtvonalCsomopont);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createIsmeretlenUtvonalCsomopontKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Unknown-checkpoint counterpart, sharing the function id of the report above.
            UCKimutatasIsmeretlenUtvonalCsomopont = new UCKimutatasIsmeretlenUtvonalCsomopont();
            TabItem ti = _createTabItem("Ismeretlen útvonal ellenörzőpont", UCKimutatasIsmeretlenUtvonalCsomopont);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        #endregion

        #region Vendég Kimutatások
        /// <summary>
        /// Creates the tranzakcio kimutatas.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The functionId.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createTranzakcioKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Created before the work-time reports' events can fire. Both work-time drill-down
            // handlers write into this control.
            UCKimutatasTranzakcio = new UCKimutatasTranzakcio();
            TabItem ti = _createTabItem("Tranzakciók", UCKimutatasTranzakcio);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createTranzakcioTulajdonsagokkalKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Transactions with properties. This report has no drill-down events wired.
            UCKimutatasTranzakcioTulajdonsagokkal = new UCKimutatasTranzakcioTulajdonsagokkal();
            TabItem ti = _createTabItem("Tranzakciók tulajdonságokkal", UCKimutatasTranzakcioTulajdonsagokkal);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createTranzakcioEsemenyKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Transaction events report. Its field is named with the Vendeg prefix, unlike its
            // helper.
            UCKimutatasVendegTranzakcioEsemeny = new UCKimutatasVendegTranzakcioEsemeny();
            TabItem ti = _createTabItem("Tranzakció események", UCKimutatasVendegTranzakcioEsemeny);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        /// <summary>
        /// Creates the munkaido kimutatas.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="functionId">The functionId.</param>
        /// <returns></returns>
        MyFunctionTreeViewItem _createMunkaidoKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Work-time report. Its MunkaidoEvent drives the jump into the Tranzakciók report.
            UCKimutatasVendegMunkaido = new UCKimutatasVendegMunkaido();
            // Subscribed once here, so each raised event triggers one switch to VendegTranzakcio.
            UCKimutatasVendegMunkaido.MunkaidoEvent += UCKimutatasMunkaido_MunkaidoEvent;
            TabItem ti = _createTabItem("Munkaidő", UCKimutatasVendegMunkaido);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createMunkaidoTulajdonsagokkalKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            UCKimutatasVendegMunkaidoTulajdonsagokkal = new UCKimutatasVendegMunkaidoTulajdonsagokkal();
            // The with-properties variant uses its own handler, which does the same switch to
            // Tranzakciók.
            UCKimutatasVendegMunkaidoTulajdonsagokkal.MunkaidoEvent += UCKimutatasVendegMunkaidoTulajdonsagokkal_MunkaidoEvent;
            TabItem ti = _createTabItem("Munkaidő tulajdonságokkal", UCKimutatasVendegMunkaidoTulajdonsagokkal);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createOsszesitettMozgasJogcimmelKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            UCKimutatasVendegOsszesitettMozgasJogcimmel = new UCKimutatasVendegOsszesitettMozgasJogcimmel();
            // A summary row here switches to and loads the detailed movement report created by the
            // next helper. That target must exist before the event fires, and it does once
            // CreateTreeView completes.
            UCKimutatasVendegOsszesitettMozgasJogcimmel.MunkaidoEvent += UCKimutatasVendegMunkaidoMozgasJogcimmel_MunkaidoEvent;
            TabItem ti = _createTabItem("Összesített mozgások jogcímmel", UCKimutatasVendegOsszesitettMozgasJogcimmel);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createVendegMozgasJogcimmelKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Detailed movement report that receives drill-downs from both the summary report and
            // the corrected work-time report.
            UCKimutatasVendegMozgasJogcimmel = new UCKimutatasVendegMozgasJogcimmel();
            TabItem ti = _createTabItem("Személy mozgások jogcímmel", UCKimutatasVendegMozgasJogcimmel);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createKorrigaltMunkaidoKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            UCKimutatasVendegKorrigaltMunkaido = new UCKimutatasVendegKorrigaltMunkaido();
            // A KorrigaltMunkaidoEvent carries a DBKimutatasKorrigaltMunkaido into the detailed
            // movement report.
            UCKimutatasVendegKorrigaltMunkaido.KorrigaltMunkaidoEvent += UCKimutatasVendegKorrigaltMunkaido_KorrigaltMunkaidoEvent;
            TabItem ti = _createTabItem("Korrigált munkaidő", UCKimutatasVendegKorrigaltMunkaido);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createVendegTartozkodasiHelyKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Person location report ("Személy tartózkodási hely").
            UCKimutatasVendegTartozkodasiHely = new UCKimutatasVendegTartozkodasiHely();
            TabItem ti = _createTabItem("Személy tartózkodási hely", UCKimutatasVendegTartozkodasiHely);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createVendegHaviVezetoiKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // The helper and type say monthly (Havi), while the control is
            // UCKimutatasVendegKullancs3NSHavi and the header reads "Jármű használati
            // statisztika".
            UCKimutatasVendegKullancs3NSHavi = new UCKimutatasVendegKullancs3NSHavi();
            TabItem ti = _createTabItem("Jármű használati statisztika", UCKimutatasVendegKullancs3NSHavi);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createVendegBejartUtvonalKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Travelled-route report ("Bejárt útvonal").
            UCKimutatasVendegBejartUtvonal = new UCKimutatasVendegBejartUtvonal();
            TabItem ti = _createTabItem("Bejárt útvonal", UCKimutatasVendegBejartUtvonal);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        #endregion

        #region Jármű Kimutatások

        MyFunctionTreeViewItem _createJarmuEgyszerusitettMenetlevelKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // First child of the Jármű category.
            UCKimutatasJarmuEgyszerusitettMenetlevel = new UCKimutatasJarmuEgyszerusitettMenetlevel();
            TabItem ti = _createTabItem("Egyszerűsített menetlevél", UCKimutatasJarmuEgyszerusitettMenetlevel);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        MyFunctionTreeViewItem _createJarmuHaviKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Registered as JarmuHaviKimutatas, with the "Üzemelési statisztika" header and the
            // operating-statistics control.
            UCKimutatasJarmuUzemelesiStatisztika = new UCKimutatasJarmuUzemelesiStatisztika();
            TabItem ti = _createTabItem("Üzemelési statisztika", UCKimutatasJarmuUzemelesiStatisztika);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        #endregion

        #region Extra Kimutatások


        MyFunctionTreeViewItem _createKartyaEszkozJogKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Although it sits in the Extra region, CreateTreeView places it under Eszköz through
            // its apa argument.
            UCKimutatasKartyaEszkozJog = new UCKimutatasKartyaEszkozJog();
            TabItem ti = _createTabItem("Kártya eszköz jog", UCKimutatasKartyaEszkozJog);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        MyFunctionTreeViewItem _createEszkozHasznalatKimutatas(TreeViewItem parent, int functionId, KimutatasTipus tipus, KimutatasTipus apa = KimutatasTipus.Nincs)
        {
            // Last report created. It ends up as the final entry under Eszköz in both the tree and
            // the menu.
            UCKimutatasEszkozHasznalat = new UCKimutatasEszkozHasznalat();
            TabItem ti = _createTabItem("Eszköz használat", UCKimutatasEszkozHasznalat);
            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }
        #endregion

        #endregion
    }
}
