/*
 * Defines the fixed tree of program function nodes: each node carries an Id, a Nev, a Megjegyzes,
 * an ApaId holding its parent's Id, and active, deleted and system flags. The static constructor
 * creates the built-in nodes as static fields, each copying the Id of a node created earlier into
 * its ApaId, and ends by calling CreateProgramFunkcioTreeView. That pass walks the Id-keyed
 * dictionary from GetProgramFunkciok and, for each node, collects into ListGyerekProgramFunkcio
 * the dictionary nodes whose ApaId equals its Id. Nodes can also be read from a DataRow with ID,
 * NEV, MEGJEGYZES, AKTIV and APA_ID columns, and most setters call OnPropertyChanged only when the
 * value changes. Instance getters return the Ids of the static nodes.
 */
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
	/// <summary>
	/// Each instance is one node: ApaId holds the parent's Id, and ListGyerekProgramFunkcio holds
	/// the nodes whose ApaId equals this node's Id. The static fields below hold the built-in
	/// nodes. Parentage comes only from the ApaId each node is given in the static constructor, not
	/// from how the declarations are indented.
	/// </summary>
	public class DBProgramFunkcio : EntityBase
	{
		/// <summary>
		/// Root node with Id 0 and ApaId 0, so it names itself as parent. The child-list pass
		/// therefore puts RENDSZER into its own ListGyerekProgramFunkcio beside PROGRAM.
		/// </summary>
		public static DBProgramFunkcio RENDSZER;
		/// <summary>
		/// Id 100 under RENDSZER, and parent of DISPLAY_SZOFTVER (101) and WEB (10000).
		/// </summary>
		public static DBProgramFunkcio PROGRAM;
			/// <summary>
			/// Id 101. It is the ApaId of the top menus REGISZTRACIO, FEJLESZTO, ESZKOZ_MENU,
			/// KIMUTATAS, BEALLITAS_MENU, SEGITSEG and ARCHIVUM_MENU.
			/// </summary>
			public static DBProgramFunkcio DISPLAY_SZOFTVER;
                /// <summary>
                /// Id 200 and parent of the largest group, whose Ids run from 210 up to 7203. An
                /// Id's size therefore says nothing about where the node hangs.
                /// </summary>
                public static DBProgramFunkcio REGISZTRACIO;
                    public static DBProgramFunkcio FELHASZNALO_CSOPORT;
                    public static DBProgramFunkcio FELHASZNALO;
                    public static DBProgramFunkcio VENDEG_CSOPORT;
                    public static DBProgramFunkcio VENDEG;
                    public static DBProgramFunkcio KARTYA_CSOPORT;
                    public static DBProgramFunkcio KARTYA;
                    public static DBProgramFunkcio ZONA;
                    public static DBProgramFunkcio CSATORNA;
                /// <summary>
                /// ESZKOZ (300) is declared one level out, but it is still given ApaId REGISZTRACIO
                /// like its neighbours 210 to 290.
                /// </summary>
                public static DBProgramFunkcio ESZKOZ;
                    public static DBProgramFunkcio SAJAT_ESZKOZ_CSOPORT;
                /// <summary>
                /// Id 400, and parent of TERKEP_ESZKOZ_CSOPORT 4010, ESZKOZ_BEALLITAS_MODOSITAS
                /// 4100 and ESZKOZ_TELEPITES_ABLAK 4200.
                /// </summary>
                public static DBProgramFunkcio ESZKOZ_MENU;

                /// <summary>
                /// Id 500. It is the ApaId of KIMUTATAS_ESZKOZ, KIMUTATAS_VENDEG, KIMUTATAS_JARMU,
                /// TABLO, NAPLO, ERTESITESEK and ERTESITESEK_SAJAT.
                /// </summary>
                public static DBProgramFunkcio KIMUTATAS;
                    /// <summary>
                    /// TABLO 509 is parent of TABLO_VENDEG 510 and of TABLO_PARKOLO 580.
                    /// TABLO_PARKOLO in turn is parent of TABLO_PARKOLO_SZERKESZTES 581.
                    /// </summary>
                    public static DBProgramFunkcio TABLO;
                        public static DBProgramFunkcio TABLO_VENDEG;
                    public static DBProgramFunkcio NAPLO;
                    /// <summary>
                    /// CSATLAKOZAS (530) is declared beside NAPLO, but it gets ApaId
                    /// KIMUTATAS_ESZKOZ (501) rather than KIMUTATAS.
                    /// </summary>
                    public static DBProgramFunkcio CSATLAKOZAS;
                    
                    /// <summary>
                    /// ESEMENY 540 and PARANCS 550 hang under FEJLESZTO 800. TRANZAKCIO 560 and
                    /// MUNKAIDO 570 hang under KIMUTATAS_VENDEG 502.
                    /// </summary>
                    public static DBProgramFunkcio ESEMENY;
                    public static DBProgramFunkcio PARANCS;
                    public static DBProgramFunkcio TRANZAKCIO;
                    public static DBProgramFunkcio MUNKAIDO;
                
                /// <summary>
                /// Id 690, and parent of PROGRAM_BEALLITAS 700, PROFIL 710 and KALENDAR 7204.
                /// </summary>
                public static DBProgramFunkcio BEALLITAS_MENU;
                    public static DBProgramFunkcio PROGRAM_BEALLITAS;
                    public static DBProgramFunkcio PROFIL;

                /// <summary>
                /// Id 2000 under REGISZTRACIO. Its one child is PROGRAM_MODUL_VASARLAS 2010.
                /// </summary>
                public static DBProgramFunkcio PROGRAM_MODUL_MENU;
                    public static DBProgramFunkcio PROGRAM_MODUL_VASARLAS;

                /// <summary>
                /// Id 800 under DISPLAY_SZOFTVER. ESEMENY, PARANCS, FELHASZNALO_BEJELENTKEZES and
                /// ERTESITESEK_OSSZES copy its Id as their ApaId.
                /// </summary>
                public static DBProgramFunkcio FEJLESZTO;

                /// <summary>
                /// Id 900, and parent of FORGALMAZO 920 and HIBAJELENTES_KULDESE 930.
                /// FORGALMAZO_BANNER_SZERKESZTES 921 sits one level lower, under FORGALMAZO.
                /// </summary>
                public static DBProgramFunkcio SEGITSEG;
                    public static DBProgramFunkcio FORGALMAZO;
                        public static DBProgramFunkcio FORGALMAZO_BANNER_SZERKESZTES;
                    
                /// <summary>
                /// ERTESITESEK 1000 and ERTESITESEK_SAJAT 1020 get ApaId KIMUTATAS, while
                /// ERTESITESEK_OSSZES 1010 gets FEJLESZTO, so the 1000 range is not one subtree.
                /// </summary>
                public static DBProgramFunkcio ERTESITESEK;
                /// <summary>
                /// MERO_MODUL 320, TERULET 330 and JARMU 340 are REGISZTRACIO children.
                /// TABLO_PARKOLO 580 sits under TABLO, and TABLO_PARKOLO_SZERKESZTES 581 sits under
                /// TABLO_PARKOLO.
                /// </summary>
                public static DBProgramFunkcio MERO_MODUL;
                public static DBProgramFunkcio TABLO_PARKOLO;
                public static DBProgramFunkcio TABLO_PARKOLO_SZERKESZTES;
                public static DBProgramFunkcio TERULET;
                public static DBProgramFunkcio JARMU;

                /// <summary>
                /// FELHASZNALO_BEJELENTKEZES 590 hangs under FEJLESZTO, although its Id falls among
                /// the 560 to 650 children of KIMUTATAS_VENDEG.
                /// </summary>
                public static DBProgramFunkcio FELHASZNALO_BEJELENTKEZES;
                public static DBProgramFunkcio ERTESITESEK_OSSZES;
                public static DBProgramFunkcio ERTESITESEK_SAJAT;

                /// <summary>
                /// TERKEP_ESZKOZ_CSOPORT 4010 hangs under ESZKOZ_MENU. IMPORT_MENU 5000 and
                /// EXPORT_MENU 6000 hang under REGISZTRACIO.
                /// </summary>
                public static DBProgramFunkcio TERKEP_ESZKOZ_CSOPORT;
                public static DBProgramFunkcio IMPORT_MENU;
                public static DBProgramFunkcio EXPORT_MENU;

                /// <summary>
                /// Parents are as follows: VENDEG_TARTOZKODAS_HELY 600 under KIMUTATAS_VENDEG,
                /// HIBAJELENTES_KULDESE 930 under SEGITSEG, 4100 and 4200 under ESZKOZ_MENU, and
                /// ESZKOZ_BEALLITAS_ENGEDELYEZES 4101 under 4100.
                /// </summary>
                public static DBProgramFunkcio VENDEG_TARTOZKODAS_HELY;
                public static DBProgramFunkcio HIBAJELENTES_KULDESE;
                public static DBProgramFunkcio ESZKOZ_BEALLITAS_MODOSITAS;
                public static DBProgramFunkcio ESZKOZ_BEALLITAS_ENGEDELYEZES;
                public static DBProgramFunkcio ESZKOZ_TELEPITES_ABLAK;

                /// <summary>
                /// Id 7000, and parent of ARCHIVUM_ESZKOZ 7001, ARCHIVUM_JARMU 7100 and
                /// ARCHIVUM_VENDEG 7200.
                /// </summary>
                public static DBProgramFunkcio ARCHIVUM_MENU;

		/// <summary>
		/// Id 501 under KIMUTATAS. It is parent of the nodes with Ids 5033 to 5044 declared below
		/// it, and also of CSATLAKOZAS 530.
		/// </summary>
		public static DBProgramFunkcio KIMUTATAS_ESZKOZ;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_MENETLEVEL;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_TAP;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_AKKU;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_GSM_TERERO;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_GPS_SEBESSEG;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_HOMERSEKLET;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_ERTESITES;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_MERRE_JART;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT;
			public static DBProgramFunkcio 	KIMUTATAS_KARTYA_ESZKOZ_JOG;
			public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_HASZNALAT;
		/// <summary>
		/// Id 502. It is the ApaId of the nodes 560, 570, 600 to 650 and 5021.
		/// </summary>
		public static DBProgramFunkcio KIMUTATAS_VENDEG;
		/// <summary>
		/// Id 503, and parent of KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL 5031 and
		/// KIMUTATAS_JARMU_HAVI 5032.
		/// </summary>
		public static DBProgramFunkcio KIMUTATAS_JARMU;
				/// <summary>
				/// KIMUTATAS_VENDEG_HAVI_VEZETOI 5021 is declared among the KIMUTATAS_JARMU
				/// entries, but its ApaId is KIMUTATAS_VENDEG.
				/// </summary>
				public static DBProgramFunkcio KIMUTATAS_VENDEG_HAVI_VEZETOI;
				public static DBProgramFunkcio KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL;
				public static DBProgramFunkcio KIMUTATAS_JARMU_HAVI;

				/// <summary>
				/// CEG 350 and CSATOLO 360 both hang directly under REGISZTRACIO.
				/// </summary>
				public static DBProgramFunkcio CEG;
				public static DBProgramFunkcio CSATOLO;

                

                /// <summary>
                /// ARCHIVUM_JARMU 7100 owns 7101 and 7102. ARCHIVUM_VENDEG 7200 is indented under
                /// it but is its sibling under ARCHIVUM_MENU, and it owns 7201.
                /// </summary>
                public static DBProgramFunkcio ARCHIVUM_JARMU;
                    public static DBProgramFunkcio ARCHIVUM_VENDEG;
                        public static DBProgramFunkcio ARCHIVUM_VENDEG_HAVI_VEZETOI;
                    public static DBProgramFunkcio ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL;
                    public static DBProgramFunkcio ARCHIVUM_JARMU_HAVI;
                    /// <summary>
                    /// ARCHIVUM_ESZKOZ 7001 sits under ARCHIVUM_MENU and owns
                    /// ARCHIVUM_ESZKOZ_MENETLEVEL 7002.
                    /// </summary>
                    public static DBProgramFunkcio ARCHIVUM_ESZKOZ;
                      public static DBProgramFunkcio ARCHIVUM_ESZKOZ_MENETLEVEL;

                    /// <summary>
                    /// MOZGAS_JOGCIM 370 hangs under REGISZTRACIO.
                    /// </summary>
                    public static DBProgramFunkcio MOZGAS_JOGCIM;
                    
		/// <summary>
		/// These three nodes (610, 620 and 630) hang under KIMUTATAS_VENDEG.
		/// </summary>
		public static DBProgramFunkcio VENDEG_MOZGAS_JOGCIMMEL;
		public static DBProgramFunkcio VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL;
		public static DBProgramFunkcio TRANZAKCIO_ESEMENY;
        /// <summary>
        /// UTVONAL 380 and UTVONAL_CSOMOPONT 390 are siblings under REGISZTRACIO.
        /// KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT 5042 goes under KIMUTATAS_ESZKOZ, and
        /// KIMUTATAS_VENDEG_BEJART_UTVONAL 640 goes under KIMUTATAS_VENDEG.
        /// </summary>
        public static DBProgramFunkcio UTVONAL;
        public static DBProgramFunkcio UTVONAL_CSOMOPONT;
        public static DBProgramFunkcio	KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT;
        public static DBProgramFunkcio	KIMUTATAS_VENDEG_BEJART_UTVONAL;
		public static DBProgramFunkcio VENDEG_KORRIGALT_MUNKAIDO;
        /// <summary>
        /// MUNKAIDO_SABLON 7202 and REGISZTRACIO_KAPU 7203 hang under REGISZTRACIO, and KALENDAR
        /// 7204 under BEALLITAS_MENU, even though their Ids follow ARCHIVUM_VENDEG_HAVI_VEZETOI
        /// 7201.
        /// </summary>
        public static DBProgramFunkcio MUNKAIDO_SABLON;
        public static DBProgramFunkcio REGISZTRACIO_KAPU;
        public static DBProgramFunkcio KALENDAR;
        /// <summary>
        /// WEB 10000 is a second branch under PROGRAM beside DISPLAY_SZOFTVER. WEB_NYOMKOVETES
        /// 10010 is its child and owns 10011 and 10012.
        /// </summary>
        public static DBProgramFunkcio WEB;
        public static DBProgramFunkcio WEB_NYOMKOVETES;
        public static DBProgramFunkcio WEB_NYOMKOVETES_UTVONAL;
        public static DBProgramFunkcio WEB_NYOMKOVETES_ESZKOZ_BEALLITAS;

        /// <summary>
        /// Backing field for Id. It starts at 0, which is also the Id of RENDSZER.
        /// </summary>
        private int _id;
        /// <summary>
        /// Text form of Id, kept in step by the Id setter; for example, 520 becomes PF00520.
        /// </summary>
        private string _idString;
        private string _nev;
        private string _megjegyzes;
        /// <summary>
        /// Id of the parent node. It is 0 by default, the same value as RENDSZER's Id, so the child
        /// scan would treat such a node as a child of RENDSZER.
        /// </summary>
        private int _apaId;
        /// <summary>
        /// The parameterless constructor sets _isActive to true. _isDeleted and _isSystem keep the
        /// bool default of false unless a setter changes them.
        /// </summary>
        private bool _isActive;
        private bool _isDeleted;
        private bool _isSystem;
        /// <summary>
        /// Child nodes. The parameterless constructor creates the list empty, and
        /// _createListGyerekProgramFunkcio fills it for the nodes in GetProgramFunkciok.
        /// </summary>
        private List<DBProgramFunkcio> _listGyerekProgramFunkcio;
        
        /// <summary>
        /// Runs once, before the type is first used. Each block creates a node and copies an
        /// earlier node's Id into ApaId, so a parent must be created before its children; moving
        /// the CSATLAKOZAS block above KIMUTATAS_ESZKOZ, for example, would read a null field and
        /// fail the type's initialization. IsSystem is set to true only for RENDSZER, PROGRAM,
        /// DISPLAY_SZOFTVER and WEB.
        /// </summary>
        static DBProgramFunkcio()
        {
			// Id 0 equals the field's default, so the Id setter returns early but still sets
			// IdString to PF00000. Setting ApaId = Id makes the root its own parent.
			RENDSZER = new DBProgramFunkcio();
			RENDSZER.Id = 0;
			RENDSZER.Nev = "RENDSZER";
			RENDSZER.Megjegyzes = RENDSZER.Nev;
			RENDSZER.ApaId = RENDSZER.Id;
			RENDSZER.IsActive = true;
            RENDSZER.IsDeleted = false;
            RENDSZER.IsSystem = true;

				// Id 100 gives IdString PF00100. ApaId 0 makes PROGRAM, beside the root itself,
				// the one dictionary node under RENDSZER.
				PROGRAM = new DBProgramFunkcio();
				PROGRAM.Id = 100;
				PROGRAM.Nev = "PROGRAM";
				PROGRAM.Megjegyzes = PROGRAM.Nev;
				PROGRAM.ApaId = RENDSZER.Id;
				PROGRAM.IsActive = true;
                PROGRAM.IsDeleted = false;
                PROGRAM.IsSystem = true;
                    // DISPLAY_SZOFTVER must exist before the following blocks, which read
                    // DISPLAY_SZOFTVER.Id for their ApaId.
                    DISPLAY_SZOFTVER = new DBProgramFunkcio();
                    DISPLAY_SZOFTVER.Id = 101;
                    DISPLAY_SZOFTVER.Nev = "DISPLAY_SZOFTVER";
                    DISPLAY_SZOFTVER.Megjegyzes = DISPLAY_SZOFTVER.Nev;
                    DISPLAY_SZOFTVER.ApaId = PROGRAM.Id;
                    DISPLAY_SZOFTVER.IsActive = true;
                    DISPLAY_SZOFTVER.IsDeleted = false;
                    DISPLAY_SZOFTVER.IsSystem = true;
                        // FEJLESZTO sets no flags, so it keeps IsActive true from the constructor
                        // and IsDeleted and IsSystem false.
                        FEJLESZTO = new DBProgramFunkcio();
                        FEJLESZTO.Id = 800;
                        FEJLESZTO.Nev = "Fejlesztői funkciók";
                        FEJLESZTO.Megjegyzes = FEJLESZTO.Nev;
                        FEJLESZTO.ApaId = DISPLAY_SZOFTVER.Id;

                        // REGISZTRACIO sets IsDeleted and IsSystem to false explicitly, which
                        // matches the defaults; IsActive stays true from the constructor.
                        REGISZTRACIO = new DBProgramFunkcio();
                        REGISZTRACIO.Id = 200;
                        REGISZTRACIO.Nev = "Regisztráció menü";
                        REGISZTRACIO.Megjegyzes = REGISZTRACIO.Nev;
                        REGISZTRACIO.ApaId = DISPLAY_SZOFTVER.Id;
                        REGISZTRACIO.IsDeleted = false;
                        REGISZTRACIO.IsSystem = false;
                            // From here down to CSATOLO, each block takes REGISZTRACIO.Id (200) as
                            // its ApaId.
                            FELHASZNALO_CSOPORT = new DBProgramFunkcio();
                            FELHASZNALO_CSOPORT.Id = 210;
                            FELHASZNALO_CSOPORT.Nev = "Felhasználó csoport kezelés";
                            FELHASZNALO_CSOPORT.Megjegyzes = FELHASZNALO_CSOPORT.Nev;
                            FELHASZNALO_CSOPORT.ApaId = REGISZTRACIO.Id;
                            FELHASZNALO_CSOPORT.IsDeleted = false;
                            FELHASZNALO_CSOPORT.IsSystem = false;

                            FELHASZNALO = new DBProgramFunkcio();
                            FELHASZNALO.Id = 220;
                            FELHASZNALO.Nev = "Felhasználó kezelés";
                            FELHASZNALO.Megjegyzes = FELHASZNALO.Nev;
                            FELHASZNALO.ApaId = REGISZTRACIO.Id;
                            FELHASZNALO.IsDeleted = false;
                            FELHASZNALO.IsSystem = false;

                            VENDEG_CSOPORT = new DBProgramFunkcio();
                            VENDEG_CSOPORT.Id = 240;
                            VENDEG_CSOPORT.Nev = "Személy csoport kezelés";
                            VENDEG_CSOPORT.Megjegyzes = VENDEG_CSOPORT.Nev;
                            VENDEG_CSOPORT.ApaId = REGISZTRACIO.Id;
                            VENDEG_CSOPORT.IsDeleted = false;
                            VENDEG_CSOPORT.IsSystem = false;

                            VENDEG = new DBProgramFunkcio();
                            VENDEG.Id = 250;
                            VENDEG.Nev = "Személy kezelés";
                            VENDEG.Megjegyzes = VENDEG.Nev;
                            VENDEG.ApaId = REGISZTRACIO.Id;
                            VENDEG.IsDeleted = false;
                            VENDEG.IsSystem = false;

                            KARTYA_CSOPORT = new DBProgramFunkcio();
                            KARTYA_CSOPORT.Id = 260;
                            KARTYA_CSOPORT.Nev = "Kártya csoport kezelés";
                            KARTYA_CSOPORT.Megjegyzes = KARTYA_CSOPORT.Nev;
                            KARTYA_CSOPORT.ApaId = REGISZTRACIO.Id;
                            KARTYA_CSOPORT.IsDeleted = false;
                            KARTYA_CSOPORT.IsSystem = false;

                            KARTYA = new DBProgramFunkcio();
                            KARTYA.Id = 270;
                            KARTYA.Nev = "Kártya kezelés";
                            KARTYA.Megjegyzes = KARTYA.Nev;
                            KARTYA.ApaId = REGISZTRACIO.Id;
                            KARTYA.IsDeleted = false;
                            KARTYA.IsSystem = false;

                            ZONA = new DBProgramFunkcio();
                            ZONA.Id = 280;
                            ZONA.Nev = "Zóna kezelés";
                            ZONA.Megjegyzes = ZONA.Nev;
                            ZONA.ApaId = REGISZTRACIO.Id;
                            ZONA.IsDeleted = false;
                            ZONA.IsSystem = false;

                            CSATORNA = new DBProgramFunkcio();
                            CSATORNA.Id = 290;
                            CSATORNA.Nev = "Kommunikáció tipus kezelés";
                            CSATORNA.Megjegyzes = CSATORNA.Nev;
                            CSATORNA.ApaId = REGISZTRACIO.Id;
                            CSATORNA.IsDeleted = false;
                            CSATORNA.IsSystem = false;

                            // ESZKOZ 300, and SAJAT_ESZKOZ_CSOPORT 310 after it, stay under
                            // REGISZTRACIO, not under ESZKOZ_MENU.
                            ESZKOZ = new DBProgramFunkcio();
                            ESZKOZ.Id = 300;
                            ESZKOZ.Nev = "Eszköz kezelés";
                            ESZKOZ.Megjegyzes = ESZKOZ.Nev;
                            ESZKOZ.ApaId = REGISZTRACIO.Id;
                            ESZKOZ.IsDeleted = false;
                            ESZKOZ.IsSystem = false;

                            SAJAT_ESZKOZ_CSOPORT = new DBProgramFunkcio();
                            SAJAT_ESZKOZ_CSOPORT.Id = 310;
                            SAJAT_ESZKOZ_CSOPORT.Nev = "Saját eszköz csoport kezelés";
                            SAJAT_ESZKOZ_CSOPORT.Megjegyzes = SAJAT_ESZKOZ_CSOPORT.Nev;
                            SAJAT_ESZKOZ_CSOPORT.ApaId = REGISZTRACIO.Id;
                            SAJAT_ESZKOZ_CSOPORT.IsDeleted = false;
                            SAJAT_ESZKOZ_CSOPORT.IsSystem = false;

                            MERO_MODUL = new DBProgramFunkcio();
                            MERO_MODUL.Id = 320;
                            MERO_MODUL.Nev = "Mérő modul kezelés";
                            MERO_MODUL.Megjegyzes = MERO_MODUL.Nev;
                            MERO_MODUL.ApaId = REGISZTRACIO.Id;
                            MERO_MODUL.IsDeleted = false;
                            MERO_MODUL.IsSystem = false;

                            TERULET = new DBProgramFunkcio();
                            TERULET.Id = 330;
                            TERULET.Nev = "Terület kezelés";
                            TERULET.Megjegyzes = TERULET.Nev;
                            TERULET.ApaId = REGISZTRACIO.Id;
                            // TERULET is the only built-in node switched off; every other node
                            // keeps IsActive true from the constructor or sets it to true.
                            TERULET.IsActive = false;
                            TERULET.IsDeleted = false;
                            TERULET.IsSystem = false;

                            // Unlike the blocks above it, JARMU sets Megjegyzes to an empty string
                            // instead of repeating Nev. It leaves IsDeleted and IsSystem at their
                            // false defaults.
                            JARMU = new DBProgramFunkcio();
                            JARMU.Id = 340;
                            JARMU.Nev = "Jármű kezelés";
                            JARMU.Megjegyzes = "";
                            JARMU.ApaId = REGISZTRACIO.Id;
                            JARMU.IsActive = true;


							// CSATOLO 360 follows JARMU 340 in the REGISZTRACIO group; Id 350 goes
							// to CEG further down.
							CSATOLO = new DBProgramFunkcio();
							CSATOLO.Id = 360;
							CSATOLO.Nev = "Logikai egység kezelés";
							CSATOLO.Megjegyzes = "";
							CSATOLO.ApaId = REGISZTRACIO.Id;
							CSATOLO.IsActive = true;


						// ESZKOZ_MENU is created before TERKEP_ESZKOZ_CSOPORT,
						// ESZKOZ_BEALLITAS_MODOSITAS and ESZKOZ_TELEPITES_ABLAK, which read its Id
						// 400.
						ESZKOZ_MENU = new DBProgramFunkcio();
						ESZKOZ_MENU.Id = 400;
						ESZKOZ_MENU.Nev = "Eszköz menü";
						ESZKOZ_MENU.Megjegyzes = "";
						ESZKOZ_MENU.ApaId = DISPLAY_SZOFTVER.Id;


                        // KIMUTATAS 500 must come before its sub-branches 501, 502, 503 and 509,
                        // which are created next.
                        KIMUTATAS = new DBProgramFunkcio();
                        KIMUTATAS.Id = 500;
                        KIMUTATAS.Nev = "Kimutatás menü";
                        KIMUTATAS.Megjegyzes = "";
                        KIMUTATAS.ApaId = DISPLAY_SZOFTVER.Id;

                            // KIMUTATAS_ESZKOZ is created early because CSATLAKOZAS and all the
                            // 5033 to 5044 blocks, much further down, copy its Id 501.
                            KIMUTATAS_ESZKOZ = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ.Id = 501;
                            KIMUTATAS_ESZKOZ.Nev = "Eszköz kimutatás";
                            KIMUTATAS_ESZKOZ.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ.ApaId = KIMUTATAS.Id;
                               

                            KIMUTATAS_VENDEG = new DBProgramFunkcio();
                            KIMUTATAS_VENDEG.Id = 502;
                            KIMUTATAS_VENDEG.Nev = "Személy kimutatás";
                            KIMUTATAS_VENDEG.Megjegyzes = "";
                            KIMUTATAS_VENDEG.ApaId = KIMUTATAS.Id;


                            KIMUTATAS_JARMU = new DBProgramFunkcio();
                            KIMUTATAS_JARMU.Id = 503;
                            KIMUTATAS_JARMU.Nev = "Jármű kimutatás";
                            KIMUTATAS_JARMU.Megjegyzes = "";
                            KIMUTATAS_JARMU.ApaId = KIMUTATAS.Id;

                            // TABLO 509 comes before TABLO_VENDEG and TABLO_PARKOLO, which both
                            // take its Id.
                            TABLO = new DBProgramFunkcio();
                            TABLO.Id = 509;
                            TABLO.Nev = "Tabló menü";
                            TABLO.Megjegyzes = TABLO.Nev;
                            TABLO.ApaId = KIMUTATAS.Id;

                                TABLO_VENDEG = new DBProgramFunkcio();
                                TABLO_VENDEG.Id = 510;
                                TABLO_VENDEG.Nev = "Személy tabló megjelenítés";
                                TABLO_VENDEG.Megjegyzes = TABLO_VENDEG.Nev;
                                TABLO_VENDEG.ApaId = TABLO.Id;


                      // NAPLO 520 is a direct child of KIMUTATAS; no node takes its Id as ApaId.
                      NAPLO = new DBProgramFunkcio();
                      NAPLO.Id = 520;
                      NAPLO.Nev = "Napló";
                      NAPLO.Megjegyzes = NAPLO.Nev;
                      NAPLO.ApaId = KIMUTATAS.Id;
			

                            // CSATLAKOZAS goes under KIMUTATAS_ESZKOZ (501), not under KIMUTATAS.
                            CSATLAKOZAS = new DBProgramFunkcio();
                            CSATLAKOZAS.Id = 530;
                            CSATLAKOZAS.Nev = "Eszköz csatlakozások kimutatás";
                            CSATLAKOZAS.Megjegyzes = CSATLAKOZAS.Nev;
                            CSATLAKOZAS.ApaId = KIMUTATAS_ESZKOZ.Id;


                        // ESEMENY and PARANCS take FEJLESZTO's Id 800 as ApaId, even though their
                        // Ids 540 and 550 sit among the KIMUTATAS numbers.
                        ESEMENY = new DBProgramFunkcio();
                        ESEMENY.Id = 540;
                        ESEMENY.Nev = "Események kimutatása";
                        ESEMENY.Megjegyzes = ESEMENY.Nev;
                        ESEMENY.ApaId = FEJLESZTO.Id;

                        PARANCS = new DBProgramFunkcio();
                        PARANCS.Id = 550;
                        PARANCS.Nev = "Eszköz parancsok kimutatása";
                        PARANCS.Megjegyzes = PARANCS.Nev;
                        PARANCS.ApaId = FEJLESZTO.Id;

                            // TRANZAKCIO and MUNKAIDO need KIMUTATAS_VENDEG (502), which is
                            // created above.
                            TRANZAKCIO = new DBProgramFunkcio();
                            TRANZAKCIO.Id = 560;
                            TRANZAKCIO.Nev = "Személy tranzakciók kimutatása";
                            TRANZAKCIO.Megjegyzes = TRANZAKCIO.Nev;
                            TRANZAKCIO.ApaId = KIMUTATAS_VENDEG.Id;

                            MUNKAIDO = new DBProgramFunkcio();
                            MUNKAIDO.Id = 570;
                            MUNKAIDO.Nev = "Személy munkaidő kimutatása";
                            MUNKAIDO.Megjegyzes = MUNKAIDO.Nev;
                            MUNKAIDO.ApaId = KIMUTATAS_VENDEG.Id;

                            // TABLO_PARKOLO 580 is created before TABLO_PARKOLO_SZERKESZTES 581,
                            // which reads its Id. Their IdString values are PF00580 and PF00581.
                            TABLO_PARKOLO = new DBProgramFunkcio();
                            TABLO_PARKOLO.Id = 580;
                            TABLO_PARKOLO.Nev = "Parkoló tabló megjelenítése";
                            TABLO_PARKOLO.Megjegyzes = TABLO_PARKOLO.Nev;
                            TABLO_PARKOLO.ApaId = TABLO.Id;

                                TABLO_PARKOLO_SZERKESZTES = new DBProgramFunkcio();
                                TABLO_PARKOLO_SZERKESZTES.Id = 581;
                                TABLO_PARKOLO_SZERKESZTES.Nev = "Parkoló tabló szerkesztés";
                                TABLO_PARKOLO_SZERKESZTES.Megjegyzes = TABLO_PARKOLO_SZERKESZTES.Nev;
                                TABLO_PARKOLO_SZERKESZTES.ApaId = TABLO_PARKOLO.Id;

                            // FELHASZNALO_BEJELENTKEZES 590 also goes under FEJLESZTO.
                            FELHASZNALO_BEJELENTKEZES = new DBProgramFunkcio();
                            FELHASZNALO_BEJELENTKEZES.Id = 590;
                            FELHASZNALO_BEJELENTKEZES.Nev = "Felhasználói bejelentkezések kimutatása";
                            FELHASZNALO_BEJELENTKEZES.Megjegyzes = FELHASZNALO_BEJELENTKEZES.Nev;
                            FELHASZNALO_BEJELENTKEZES.ApaId = FEJLESZTO.Id;

                        // BEALLITAS_MENU 690 must come before PROGRAM_BEALLITAS, PROFIL and, far
                        // below, KALENDAR.
                        BEALLITAS_MENU = new DBProgramFunkcio();
                        BEALLITAS_MENU.Id = 690;
                        BEALLITAS_MENU.Nev = "Beállítások menü";
                        BEALLITAS_MENU.Megjegyzes = BEALLITAS_MENU.Nev;
                        BEALLITAS_MENU.ApaId = DISPLAY_SZOFTVER.Id;

                            PROGRAM_BEALLITAS = new DBProgramFunkcio();
                            PROGRAM_BEALLITAS.Id = 700;
                            PROGRAM_BEALLITAS.Nev = "Program beállítások ablak";
                            PROGRAM_BEALLITAS.Megjegyzes = PROGRAM_BEALLITAS.Nev;
                            PROGRAM_BEALLITAS.ApaId = BEALLITAS_MENU.Id;

                            PROFIL = new DBProgramFunkcio();
                            PROFIL.Id = 710;
                            PROFIL.Nev = "Profil ablak";
                            PROFIL.Megjegyzes = BEALLITAS_MENU.Nev;
                            PROFIL.ApaId = BEALLITAS_MENU.Id;

                        // SEGITSEG 900 is created before FORGALMAZO and HIBAJELENTES_KULDESE,
                        // which read its Id.
                        SEGITSEG = new DBProgramFunkcio();
                        SEGITSEG.Id = 900;
                        SEGITSEG.Nev = "Segítség menü";
                        SEGITSEG.Megjegyzes = SEGITSEG.Nev;
                        SEGITSEG.ApaId = DISPLAY_SZOFTVER.Id;

                            // FORGALMAZO 920 is in turn the ApaId of FORGALMAZO_BANNER_SZERKESZTES
                            // 921, so 921 sits three levels below DISPLAY_SZOFTVER.
                            FORGALMAZO = new DBProgramFunkcio();
                            FORGALMAZO.Id = 920;
                            FORGALMAZO.Nev = "Forgalmazó megjelenítése";
                            FORGALMAZO.Megjegyzes = FORGALMAZO.Nev;
                            FORGALMAZO.ApaId = SEGITSEG.Id;

                                FORGALMAZO_BANNER_SZERKESZTES = new DBProgramFunkcio();
                                FORGALMAZO_BANNER_SZERKESZTES.Id = 921;
                                FORGALMAZO_BANNER_SZERKESZTES.Nev = "Forgalmazó banner szerkesztése";
                                FORGALMAZO_BANNER_SZERKESZTES.Megjegyzes = FORGALMAZO_BANNER_SZERKESZTES.Nev;
                                FORGALMAZO_BANNER_SZERKESZTES.ApaId = FORGALMAZO.Id;

                        // ERTESITESEK is created after SEGITSEG but depends only on KIMUTATAS,
                        // which already exists.
                        ERTESITESEK = new DBProgramFunkcio();
                        ERTESITESEK.Id = 1000;
                        ERTESITESEK.Nev = "Értesítések menü";
                        ERTESITESEK.Megjegyzes = ERTESITESEK.Nev;
                        ERTESITESEK.ApaId = KIMUTATAS.Id;

                            ERTESITESEK_OSSZES = new DBProgramFunkcio();
                            ERTESITESEK_OSSZES.Id = 1010;
                            ERTESITESEK_OSSZES.Nev = "Összes értesítés";
                            ERTESITESEK_OSSZES.Megjegyzes = ERTESITESEK_OSSZES.Nev;
                            ERTESITESEK_OSSZES.ApaId = FEJLESZTO.Id;

                            ERTESITESEK_SAJAT = new DBProgramFunkcio();
                            ERTESITESEK_SAJAT.Id = 1020;
                            ERTESITESEK_SAJAT.Nev = "Saját értesítések";
                            ERTESITESEK_SAJAT.Megjegyzes = ERTESITESEK_SAJAT.Nev;
                            ERTESITESEK_SAJAT.ApaId = KIMUTATAS.Id;

                        // PROGRAM_MODUL_MENU 2000 is placed under REGISZTRACIO, and
                        // PROGRAM_MODUL_VASARLAS 2010 under it.
                        PROGRAM_MODUL_MENU = new DBProgramFunkcio();
                        PROGRAM_MODUL_MENU.Id = 2000;
                        PROGRAM_MODUL_MENU.Nev = "Program modulok ablak";
                        PROGRAM_MODUL_MENU.Megjegyzes = PROGRAM_MODUL_MENU.Nev;
                        PROGRAM_MODUL_MENU.ApaId = REGISZTRACIO.Id;

                            PROGRAM_MODUL_VASARLAS = new DBProgramFunkcio();
                            PROGRAM_MODUL_VASARLAS.Id = 2010;
                            PROGRAM_MODUL_VASARLAS.Nev = "Program modul vásárlás";
                            PROGRAM_MODUL_VASARLAS.Megjegyzes = PROGRAM_MODUL_VASARLAS.Nev;
                            PROGRAM_MODUL_VASARLAS.ApaId = PROGRAM_MODUL_MENU.Id;

                        // TERKEP_ESZKOZ_CSOPORT 4010 gets IdString PF04010 from the five-digit
                        // padding in the Id setter.
                        TERKEP_ESZKOZ_CSOPORT = new DBProgramFunkcio();
                        TERKEP_ESZKOZ_CSOPORT.Id = 4010;
                        TERKEP_ESZKOZ_CSOPORT.Nev = "Térkép eszköz csoport";
                        TERKEP_ESZKOZ_CSOPORT.Megjegyzes = TERKEP_ESZKOZ_CSOPORT.Nev;
                        TERKEP_ESZKOZ_CSOPORT.ApaId = ESZKOZ_MENU.Id;

                        // IMPORT_MENU 5000 and EXPORT_MENU 6000 hang under REGISZTRACIO. Neither
                        // is the parent of the 5000-range nodes such as 5021 or 5033.
                        IMPORT_MENU = new DBProgramFunkcio();
                        IMPORT_MENU.Id = 5000;
                        IMPORT_MENU.Nev = "Importálás menü";
                        IMPORT_MENU.Megjegyzes = IMPORT_MENU.Nev;
                        IMPORT_MENU.ApaId = REGISZTRACIO.Id;

                        EXPORT_MENU = new DBProgramFunkcio();
                        EXPORT_MENU.Id = 6000;
                        EXPORT_MENU.Nev = "Exportálás menü";
                        EXPORT_MENU.Megjegyzes = EXPORT_MENU.Nev;
                        EXPORT_MENU.ApaId = REGISZTRACIO.Id;

                        // VENDEG_TARTOZKODAS_HELY 600 is created late, but it needs only
                        // KIMUTATAS_VENDEG, which already exists.
                        VENDEG_TARTOZKODAS_HELY = new DBProgramFunkcio();
                        VENDEG_TARTOZKODAS_HELY.Id = 600;
                        VENDEG_TARTOZKODAS_HELY.Nev = "Személy tartózkodási hely kimutatása";
                        VENDEG_TARTOZKODAS_HELY.Megjegyzes = VENDEG_TARTOZKODAS_HELY.Nev;
                        VENDEG_TARTOZKODAS_HELY.ApaId = KIMUTATAS_VENDEG.Id;

                        // HIBAJELENTES_KULDESE 930 is SEGITSEG's second child, after FORGALMAZO.
                        HIBAJELENTES_KULDESE = new DBProgramFunkcio();
                        HIBAJELENTES_KULDESE.Id = 930;
                        HIBAJELENTES_KULDESE.Nev = "Hibajelentés küldése";
                        HIBAJELENTES_KULDESE.Megjegyzes = HIBAJELENTES_KULDESE.Nev;
                        HIBAJELENTES_KULDESE.ApaId = SEGITSEG.Id;

                        // ESZKOZ_BEALLITAS_MODOSITAS 4100 must exist before
                        // ESZKOZ_BEALLITAS_ENGEDELYEZES 4101, which nests one level below it.
                        ESZKOZ_BEALLITAS_MODOSITAS = new DBProgramFunkcio();
                        ESZKOZ_BEALLITAS_MODOSITAS.Id = 4100;
                        ESZKOZ_BEALLITAS_MODOSITAS.Nev = "Eszköz beállítások módosítása";
                        ESZKOZ_BEALLITAS_MODOSITAS.Megjegyzes = ESZKOZ_BEALLITAS_MODOSITAS.Nev;
                        ESZKOZ_BEALLITAS_MODOSITAS.ApaId = ESZKOZ_MENU.Id;

                        ESZKOZ_BEALLITAS_ENGEDELYEZES = new DBProgramFunkcio();
                        ESZKOZ_BEALLITAS_ENGEDELYEZES.Id = 4101;
                        ESZKOZ_BEALLITAS_ENGEDELYEZES.Nev = "Eszköz beállítások engedélyezése";
                        ESZKOZ_BEALLITAS_ENGEDELYEZES.Megjegyzes = ESZKOZ_BEALLITAS_ENGEDELYEZES.Nev;
                        ESZKOZ_BEALLITAS_ENGEDELYEZES.ApaId = ESZKOZ_BEALLITAS_MODOSITAS.Id;

                        // ESZKOZ_TELEPITES_ABLAK 4200 is a sibling of 4100 under ESZKOZ_MENU.
                        ESZKOZ_TELEPITES_ABLAK = new DBProgramFunkcio();
                        ESZKOZ_TELEPITES_ABLAK.Id = 4200;
                        ESZKOZ_TELEPITES_ABLAK.Nev = "Eszköz telepítési ablak";
                        ESZKOZ_TELEPITES_ABLAK.Megjegyzes = ESZKOZ_TELEPITES_ABLAK.Nev;
                        ESZKOZ_TELEPITES_ABLAK.ApaId = ESZKOZ_MENU.Id;

                        // ARCHIVUM_MENU 7000 must come before the ARCHIVUM_ blocks below. Each of
                        // them takes its ApaId from it, either directly or through ARCHIVUM_JARMU,
                        // ARCHIVUM_VENDEG or ARCHIVUM_ESZKOZ.
                        ARCHIVUM_MENU = new DBProgramFunkcio();
                        ARCHIVUM_MENU.Id = 7000;
                        ARCHIVUM_MENU.Nev = "Archívum menü";
                        ARCHIVUM_MENU.Megjegyzes = ARCHIVUM_MENU.Nev;
                        ARCHIVUM_MENU.ApaId = DISPLAY_SZOFTVER.Id;																								
																								// This block is placed after ARCHIVUM_MENU but is
																								// parented by KIMUTATAS_VENDEG. The next two blocks
																								// take KIMUTATAS_JARMU (503) as their parent.
																								KIMUTATAS_VENDEG_HAVI_VEZETOI = new DBProgramFunkcio();
																								KIMUTATAS_VENDEG_HAVI_VEZETOI.Id = 5021;
																								KIMUTATAS_VENDEG_HAVI_VEZETOI.Nev = "Jármű használati statisztika kimutatás";
																								KIMUTATAS_VENDEG_HAVI_VEZETOI.Megjegyzes = "";
																								KIMUTATAS_VENDEG_HAVI_VEZETOI.ApaId = KIMUTATAS_VENDEG.Id;
																								
																								KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL = new DBProgramFunkcio();
																								KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Id = 5031;
																								KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Nev = "Egyszerűsített menetlevél kimutatás";
																								KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Megjegyzes = "";
																								KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.ApaId = KIMUTATAS_JARMU.Id;
																								
																								KIMUTATAS_JARMU_HAVI = new DBProgramFunkcio();
																								KIMUTATAS_JARMU_HAVI.Id = 5032;
																								KIMUTATAS_JARMU_HAVI.Nev = "Üzemelési statisztika kimutatás";
																								KIMUTATAS_JARMU_HAVI.Megjegyzes = "";
																								KIMUTATAS_JARMU_HAVI.ApaId = KIMUTATAS_JARMU.Id;

                            // CEG 350 joins the REGISZTRACIO group, and its IdString is PF00350.
                            CEG = new DBProgramFunkcio();
							CEG.Id = 350;
							CEG.Nev = "Cég kezelés";
							CEG.Megjegyzes = "";
							CEG.ApaId = REGISZTRACIO.Id;

                                // ARCHIVUM_JARMU 7100 comes before its two children, 7101 and
                                // 7102.
                                ARCHIVUM_JARMU = new DBProgramFunkcio();
                                ARCHIVUM_JARMU.Id = 7100;
                                ARCHIVUM_JARMU.Nev = "Jármű archivum";
                                ARCHIVUM_JARMU.Megjegyzes = "";
                                ARCHIVUM_JARMU.ApaId = ARCHIVUM_MENU.Id;

                                    ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL = new DBProgramFunkcio();
                                    ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Id = 7101;
                                    ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Nev = "Egyszerűsített menetlevél archivum";
                                    ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Megjegyzes = "";
                                    ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.ApaId = ARCHIVUM_JARMU.Id;

                                    ARCHIVUM_JARMU_HAVI = new DBProgramFunkcio();

                                    ARCHIVUM_JARMU_HAVI.Id = 7102;
                                    ARCHIVUM_JARMU_HAVI.Nev = "Üzemelési statisztika archivum";
                                    ARCHIVUM_JARMU_HAVI.Megjegyzes = "";
                                    ARCHIVUM_JARMU_HAVI.ApaId = ARCHIVUM_JARMU.Id;

                                // ARCHIVUM_VENDEG 7200 sits beside ARCHIVUM_JARMU under
                                // ARCHIVUM_MENU and owns ARCHIVUM_VENDEG_HAVI_VEZETOI 7201.
                                ARCHIVUM_VENDEG = new DBProgramFunkcio();
                                ARCHIVUM_VENDEG.Id = 7200;
                                ARCHIVUM_VENDEG.Nev = "Személy archivum";
                                ARCHIVUM_VENDEG.Megjegyzes = "";
                                ARCHIVUM_VENDEG.ApaId = ARCHIVUM_MENU.Id;

                                    ARCHIVUM_VENDEG_HAVI_VEZETOI = new DBProgramFunkcio();
                                    ARCHIVUM_VENDEG_HAVI_VEZETOI.Id = 7201;
                                    ARCHIVUM_VENDEG_HAVI_VEZETOI.Nev = "Jármű használati statisztika archivum";
                                    ARCHIVUM_VENDEG_HAVI_VEZETOI.Megjegyzes = "";
                                    ARCHIVUM_VENDEG_HAVI_VEZETOI.ApaId = ARCHIVUM_VENDEG.Id;

                                // ARCHIVUM_ESZKOZ takes Id 7001, one above ARCHIVUM_MENU's 7000,
                                // and owns 7002.
                                ARCHIVUM_ESZKOZ = new DBProgramFunkcio();
                                ARCHIVUM_ESZKOZ.Id = 7001;
                                ARCHIVUM_ESZKOZ.Nev = "Eszköz";
                                ARCHIVUM_ESZKOZ.Megjegyzes = "";
                                ARCHIVUM_ESZKOZ.ApaId = ARCHIVUM_MENU.Id;

                                    ARCHIVUM_ESZKOZ_MENETLEVEL = new DBProgramFunkcio();
                                    ARCHIVUM_ESZKOZ_MENETLEVEL.Id = 7002;
                                    ARCHIVUM_ESZKOZ_MENETLEVEL.Nev = "Egyszerűsített útvonal kimutatás";
                                    ARCHIVUM_ESZKOZ_MENETLEVEL.Megjegyzes = "";
                                    ARCHIVUM_ESZKOZ_MENETLEVEL.ApaId = ARCHIVUM_ESZKOZ.Id;
                                                            
                                // From here through 5044, each node takes KIMUTATAS_ESZKOZ (501)
                                // as its parent. The Ids run without a gap from 5033 to 5044, with
                                // 5042 assigned later in the UTVONAL blocks.
                                KIMUTATAS_ESZKOZ_MENETLEVEL = new DBProgramFunkcio();
                                KIMUTATAS_ESZKOZ_MENETLEVEL.Id = 5033;
                                KIMUTATAS_ESZKOZ_MENETLEVEL.Nev = "Egyszerűsített útvonal";
                                KIMUTATAS_ESZKOZ_MENETLEVEL.Megjegyzes = "";
                                KIMUTATAS_ESZKOZ_MENETLEVEL.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_TAP = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_TAP.Id = 5034;
                            KIMUTATAS_ESZKOZ_TAP.Nev = "Táp";
                            KIMUTATAS_ESZKOZ_TAP.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_TAP.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_AKKU = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_AKKU.Id = 5035;
                            KIMUTATAS_ESZKOZ_AKKU.Nev = "Akku";
                            KIMUTATAS_ESZKOZ_AKKU.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_AKKU.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_GSM_TERERO = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_GSM_TERERO.Id = 5036;
                            KIMUTATAS_ESZKOZ_GSM_TERERO.Nev = "GSM térerő";
                            KIMUTATAS_ESZKOZ_GSM_TERERO.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_GSM_TERERO.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_GPS_SEBESSEG = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Id = 5037;
                            KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Nev = "GPS sebesség";
                            KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_GPS_SEBESSEG.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_HOMERSEKLET = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_HOMERSEKLET.Id = 5038;
                            KIMUTATAS_ESZKOZ_HOMERSEKLET.Nev = "Hőmérséklet";
                            KIMUTATAS_ESZKOZ_HOMERSEKLET.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_HOMERSEKLET.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_ERTESITES = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_ERTESITES.Id = 5039;
                            KIMUTATAS_ESZKOZ_ERTESITES.Nev = "Értesítés";
                            KIMUTATAS_ESZKOZ_ERTESITES.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_ERTESITES.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_MERRE_JART = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_MERRE_JART.Id = 5040;
                            KIMUTATAS_ESZKOZ_MERRE_JART.Nev = "Merre járt?";
                            KIMUTATAS_ESZKOZ_MERRE_JART.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_MERRE_JART.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id = 5041;
                            KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Nev = "Kártya";
                            KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.ApaId = KIMUTATAS_ESZKOZ.Id;

                            // KIMUTATAS_KARTYA_ESZKOZ_JOG takes 5043, which leaves 5042 for
                            // KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT below. Both sit under
                            // KIMUTATAS_ESZKOZ.
                            KIMUTATAS_KARTYA_ESZKOZ_JOG = new DBProgramFunkcio();
                            KIMUTATAS_KARTYA_ESZKOZ_JOG.Id = 5043;
                            KIMUTATAS_KARTYA_ESZKOZ_JOG.Nev = "Kártya eszköz jog";
                            KIMUTATAS_KARTYA_ESZKOZ_JOG.Megjegyzes = "";
                            KIMUTATAS_KARTYA_ESZKOZ_JOG.ApaId = KIMUTATAS_ESZKOZ.Id;

                            KIMUTATAS_ESZKOZ_HASZNALAT = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_HASZNALAT.Id = 5044;
                            KIMUTATAS_ESZKOZ_HASZNALAT.Nev = "Eszköz használat";
                            KIMUTATAS_ESZKOZ_HASZNALAT.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_HASZNALAT.ApaId = KIMUTATAS_ESZKOZ.Id;

                        // MOZGAS_JOGCIM 370 joins REGISZTRACIO and sets IsActive to true, the
                        // value the constructor already gave it.
                        MOZGAS_JOGCIM = new DBProgramFunkcio();
                        MOZGAS_JOGCIM.Id = 370;
                        MOZGAS_JOGCIM.Nev = "Mozgás jogcím kezelés";
                        MOZGAS_JOGCIM.Megjegyzes = "";
                        MOZGAS_JOGCIM.ApaId = REGISZTRACIO.Id;
                        MOZGAS_JOGCIM.IsActive = true;

                                // These blocks add 610, 620, 650 and 630 under KIMUTATAS_VENDEG.
                                // Their creation order differs from their Id order, and each one
                                // reads only KIMUTATAS_VENDEG.Id.
                                VENDEG_MOZGAS_JOGCIMMEL = new DBProgramFunkcio();
                                VENDEG_MOZGAS_JOGCIMMEL.Id = 610;
                                VENDEG_MOZGAS_JOGCIMMEL.Nev = "Személy mozgások kimutatása jogcímmel";
                                VENDEG_MOZGAS_JOGCIMMEL.Megjegyzes = "";
                                VENDEG_MOZGAS_JOGCIMMEL.ApaId = KIMUTATAS_VENDEG.Id;

                                VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL = new DBProgramFunkcio();
                                VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Id = 620;
                                VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Nev = "Személy összesített mozgások kimutatása jogcímmel";
                                VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Megjegyzes = "";
                                VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.ApaId = KIMUTATAS_VENDEG.Id;


                                VENDEG_KORRIGALT_MUNKAIDO = new DBProgramFunkcio();
                                VENDEG_KORRIGALT_MUNKAIDO.Id = 650;
                                VENDEG_KORRIGALT_MUNKAIDO.Nev = "Személy korrigált munkaidő kimutatása";
                                VENDEG_KORRIGALT_MUNKAIDO.Megjegyzes = "";
                                VENDEG_KORRIGALT_MUNKAIDO.ApaId = KIMUTATAS_VENDEG.Id;

                                TRANZAKCIO_ESEMENY = new DBProgramFunkcio();
                                TRANZAKCIO_ESEMENY.Id = 630;
                                TRANZAKCIO_ESEMENY.Nev = "Személy tranzakció események kimutatás";
                                TRANZAKCIO_ESEMENY.Megjegyzes = "";
                                TRANZAKCIO_ESEMENY.ApaId = KIMUTATAS_VENDEG.Id;

                        // UTVONAL 380 hangs under REGISZTRACIO.
                        UTVONAL = new DBProgramFunkcio();
                        UTVONAL.Id = 380;
                        UTVONAL.Nev = "Útvonal kezelés";
                        UTVONAL.Megjegyzes = "";
                        UTVONAL.ApaId = REGISZTRACIO.Id;

                            // UTVONAL_CSOMOPONT 390 is indented like a child of UTVONAL, but its
                            // ApaId is REGISZTRACIO, so it is UTVONAL's sibling.
                            UTVONAL_CSOMOPONT = new DBProgramFunkcio();
                            UTVONAL_CSOMOPONT.Id = 390;
                            UTVONAL_CSOMOPONT.Nev = "Útvonal ellenörzőpont kezelés";
                            UTVONAL_CSOMOPONT.Megjegyzes = "";
                            UTVONAL_CSOMOPONT.ApaId = REGISZTRACIO.Id;

                            KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT = new DBProgramFunkcio();
                            KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Id = 5042;
                            KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Nev = "Útvonal ellenörzőpont";
                            KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Megjegyzes = "";
                            KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.ApaId = KIMUTATAS_ESZKOZ.Id;

							// KIMUTATAS_VENDEG_BEJART_UTVONAL 640 is the last KIMUTATAS_VENDEG
							// child to be created.
							KIMUTATAS_VENDEG_BEJART_UTVONAL = new DBProgramFunkcio();
							KIMUTATAS_VENDEG_BEJART_UTVONAL.Id = 640;
							KIMUTATAS_VENDEG_BEJART_UTVONAL.Nev = "Bejárt útvonal";
							KIMUTATAS_VENDEG_BEJART_UTVONAL.Megjegyzes = "";
							KIMUTATAS_VENDEG_BEJART_UTVONAL.ApaId = KIMUTATAS_VENDEG.Id;
							
						// MUNKAIDO_SABLON and REGISZTRACIO_KAPU take Ids right after
						// ARCHIVUM_VENDEG's 7200 numbers, yet they hang under REGISZTRACIO.
						MUNKAIDO_SABLON = new DBProgramFunkcio();
						MUNKAIDO_SABLON.Id = 7202;
						MUNKAIDO_SABLON.Nev = "Munkaidő sablon kezelés";
						MUNKAIDO_SABLON.Megjegyzes = "";
						MUNKAIDO_SABLON.ApaId = REGISZTRACIO.Id;
						MUNKAIDO_SABLON.IsActive = true;
						
						REGISZTRACIO_KAPU = new DBProgramFunkcio();
						REGISZTRACIO_KAPU.Id = 7203;
						REGISZTRACIO_KAPU.Nev = "Kapu kezelés";
						REGISZTRACIO_KAPU.Megjegyzes = "";
						REGISZTRACIO_KAPU.ApaId = REGISZTRACIO.Id;
						REGISZTRACIO_KAPU.IsActive = true;
						
						// KALENDAR 7204 goes under BEALLITAS_MENU.
						KALENDAR = new DBProgramFunkcio();
						KALENDAR.Id = 7204;
						KALENDAR.Nev = "Kalendár";
						KALENDAR.Megjegyzes = "";
						KALENDAR.ApaId = BEALLITAS_MENU.Id;
										
				// WEB 10000 is a second top branch under PROGRAM and is marked IsSystem like
				// PROGRAM and DISPLAY_SZOFTVER. Its IdString PF10000 fills all five digits.
				WEB = new DBProgramFunkcio();
				WEB.Id = 10000;
				WEB.Nev = "WEB";
				WEB.Megjegyzes = WEB.Nev;
				WEB.ApaId = PROGRAM.Id;
				WEB.IsActive = true;
                WEB.IsDeleted = false;
                WEB.IsSystem = true;

					// WEB_NYOMKOVETES 10010 must exist before its children, 10011 and 10012.
					WEB_NYOMKOVETES = new DBProgramFunkcio();
					WEB_NYOMKOVETES.Id = 10010;
					WEB_NYOMKOVETES.Nev = "Nyomkövetés";
					WEB_NYOMKOVETES.Megjegyzes = WEB_NYOMKOVETES.Nev;
					WEB_NYOMKOVETES.ApaId = WEB.Id;
					WEB_NYOMKOVETES.IsActive = true;

					WEB_NYOMKOVETES_UTVONAL = new DBProgramFunkcio();
					WEB_NYOMKOVETES_UTVONAL.Id = 10011;
					WEB_NYOMKOVETES_UTVONAL.Nev = "Útvonal";
					WEB_NYOMKOVETES_UTVONAL.Megjegyzes = WEB_NYOMKOVETES_UTVONAL.Nev;
					WEB_NYOMKOVETES_UTVONAL.ApaId = WEB_NYOMKOVETES.Id;
					WEB_NYOMKOVETES_UTVONAL.IsActive = true;

					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS = new DBProgramFunkcio();
					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.Id = 10012;
					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.Nev = "Eszköz beállítás";
					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.Megjegyzes = WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.Nev;
					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.ApaId = WEB_NYOMKOVETES.Id;
					WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.IsActive = true;

            // This call must stay last. GetProgramFunkciok reads the static fields, and a field
            // not yet assigned would be null and throw when its Id is read.
            CreateProgramFunkcioTreeView();
        }
    
		/// <summary>
		/// Assigning Id = 0 is what gives a new node its IdString PF00000, because the Id setter
		/// formats before its equality test. Nev and Megjegyzes start as empty strings rather than
		/// null. The child list is created here, so the Add calls in the tree pass never meet a
		/// null list.
		/// </summary>
		public DBProgramFunkcio()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            ListGyerekProgramFunkcio = new List<DBProgramFunkcio>();
            IsActive = true;
        }

        /// <summary>
        /// Runs this() first, so the child list exists, IsActive defaults to true and IdString has
        /// a value before the row fields overwrite them. IsDeleted and IsSystem are not read and
        /// stay false. The child list stays empty, because the tree pass covers only the nodes in
        /// GetProgramFunkciok.
        /// </summary>
        public DBProgramFunkcio(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetIsActiveFromRow(dr);
            SetApaIdFromRow(dr);
        }

        /// <summary>
        /// Builds a new dictionary on every call, keyed by Id, whose values are the shared static
        /// instances, so changing a value changes the static node itself. Dictionary.Add throws
        /// ArgumentException on a repeated key, so a new node needs an Id that no other entry uses.
        /// A node takes part in the tree only if it is added here, since child lists are built from
        /// these values alone.
        /// </summary>
        public static Dictionary<int, DBProgramFunkcio> GetProgramFunkciok()
		{
			Dictionary<int, DBProgramFunkcio> dictOsszesProgramFunkcio = new Dictionary<int, DBProgramFunkcio>();
			
            dictOsszesProgramFunkcio.Add(RENDSZER.Id, RENDSZER);
            dictOsszesProgramFunkcio.Add(PROGRAM.Id, PROGRAM);
            dictOsszesProgramFunkcio.Add(DISPLAY_SZOFTVER.Id, DISPLAY_SZOFTVER);
            dictOsszesProgramFunkcio.Add(REGISZTRACIO.Id, REGISZTRACIO);
            dictOsszesProgramFunkcio.Add(FELHASZNALO_CSOPORT.Id, FELHASZNALO_CSOPORT);
            dictOsszesProgramFunkcio.Add(FELHASZNALO.Id, FELHASZNALO);
            dictOsszesProgramFunkcio.Add(VENDEG_CSOPORT.Id, VENDEG_CSOPORT);
            dictOsszesProgramFunkcio.Add(VENDEG.Id, VENDEG);
            dictOsszesProgramFunkcio.Add(KARTYA_CSOPORT.Id, KARTYA_CSOPORT);
            dictOsszesProgramFunkcio.Add(KARTYA.Id, KARTYA);
            dictOsszesProgramFunkcio.Add(ZONA.Id, ZONA);
            dictOsszesProgramFunkcio.Add(CSATORNA.Id, CSATORNA);
            dictOsszesProgramFunkcio.Add(ESZKOZ.Id, ESZKOZ);
            dictOsszesProgramFunkcio.Add(SAJAT_ESZKOZ_CSOPORT.Id, SAJAT_ESZKOZ_CSOPORT);
            dictOsszesProgramFunkcio.Add(KIMUTATAS.Id, KIMUTATAS);
            dictOsszesProgramFunkcio.Add(TABLO.Id, TABLO);
            dictOsszesProgramFunkcio.Add(TABLO_VENDEG.Id, TABLO_VENDEG);
            dictOsszesProgramFunkcio.Add(NAPLO.Id, NAPLO);
            dictOsszesProgramFunkcio.Add(CSATLAKOZAS.Id, CSATLAKOZAS);
            dictOsszesProgramFunkcio.Add(ESEMENY.Id, ESEMENY);
            dictOsszesProgramFunkcio.Add(PARANCS.Id, PARANCS);
            dictOsszesProgramFunkcio.Add(TRANZAKCIO.Id, TRANZAKCIO);
            dictOsszesProgramFunkcio.Add(MUNKAIDO.Id, MUNKAIDO);
            dictOsszesProgramFunkcio.Add(PROGRAM_BEALLITAS.Id, PROGRAM_BEALLITAS);
            dictOsszesProgramFunkcio.Add(FEJLESZTO.Id, FEJLESZTO);
            dictOsszesProgramFunkcio.Add(SEGITSEG.Id, SEGITSEG);
            dictOsszesProgramFunkcio.Add(FORGALMAZO.Id, FORGALMAZO);
            dictOsszesProgramFunkcio.Add(FORGALMAZO_BANNER_SZERKESZTES.Id, FORGALMAZO_BANNER_SZERKESZTES);
            dictOsszesProgramFunkcio.Add(MERO_MODUL.Id, MERO_MODUL);
            dictOsszesProgramFunkcio.Add(TABLO_PARKOLO.Id, TABLO_PARKOLO);
            dictOsszesProgramFunkcio.Add(TABLO_PARKOLO_SZERKESZTES.Id, TABLO_PARKOLO_SZERKESZTES);
            dictOsszesProgramFunkcio.Add(ESZKOZ_MENU.Id, ESZKOZ_MENU);
            dictOsszesProgramFunkcio.Add(BEALLITAS_MENU.Id, BEALLITAS_MENU);
            dictOsszesProgramFunkcio.Add(PROFIL.Id, PROFIL);
            dictOsszesProgramFunkcio.Add(PROGRAM_MODUL_MENU.Id, PROGRAM_MODUL_MENU);
            dictOsszesProgramFunkcio.Add(PROGRAM_MODUL_VASARLAS.Id, PROGRAM_MODUL_VASARLAS);
            dictOsszesProgramFunkcio.Add(TERULET.Id, TERULET);
            dictOsszesProgramFunkcio.Add(ERTESITESEK_SAJAT.Id, ERTESITESEK_SAJAT);
            dictOsszesProgramFunkcio.Add(TERKEP_ESZKOZ_CSOPORT.Id, TERKEP_ESZKOZ_CSOPORT);
            dictOsszesProgramFunkcio.Add(IMPORT_MENU.Id, IMPORT_MENU);
            dictOsszesProgramFunkcio.Add(EXPORT_MENU.Id, EXPORT_MENU);
            dictOsszesProgramFunkcio.Add(VENDEG_TARTOZKODAS_HELY.Id, VENDEG_TARTOZKODAS_HELY);
            dictOsszesProgramFunkcio.Add(FELHASZNALO_BEJELENTKEZES.Id, FELHASZNALO_BEJELENTKEZES);

            dictOsszesProgramFunkcio.Add(HIBAJELENTES_KULDESE.Id, HIBAJELENTES_KULDESE);
            dictOsszesProgramFunkcio.Add(ESZKOZ_BEALLITAS_MODOSITAS.Id, ESZKOZ_BEALLITAS_MODOSITAS);
            dictOsszesProgramFunkcio.Add(ESZKOZ_BEALLITAS_ENGEDELYEZES.Id, ESZKOZ_BEALLITAS_ENGEDELYEZES);
            dictOsszesProgramFunkcio.Add(ESZKOZ_TELEPITES_ABLAK.Id, ESZKOZ_TELEPITES_ABLAK);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_MENU.Id, ARCHIVUM_MENU);
			dictOsszesProgramFunkcio.Add(JARMU.Id, JARMU);
			
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ.Id, KIMUTATAS_ESZKOZ);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_VENDEG.Id, KIMUTATAS_VENDEG);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_JARMU.Id, KIMUTATAS_JARMU);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_VENDEG_HAVI_VEZETOI.Id, KIMUTATAS_VENDEG_HAVI_VEZETOI);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Id, KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_JARMU_HAVI.Id, KIMUTATAS_JARMU_HAVI);
			dictOsszesProgramFunkcio.Add(CEG.Id, CEG);
			dictOsszesProgramFunkcio.Add(CSATOLO.Id, CSATOLO);
			
			dictOsszesProgramFunkcio.Add(ARCHIVUM_ESZKOZ.Id, ARCHIVUM_ESZKOZ);
            dictOsszesProgramFunkcio.Add(ARCHIVUM_ESZKOZ_MENETLEVEL.Id, ARCHIVUM_ESZKOZ_MENETLEVEL);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_JARMU.Id, ARCHIVUM_JARMU);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_VENDEG.Id, ARCHIVUM_VENDEG);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_VENDEG_HAVI_VEZETOI.Id, ARCHIVUM_VENDEG_HAVI_VEZETOI);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Id, ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL);
			dictOsszesProgramFunkcio.Add(ARCHIVUM_JARMU_HAVI.Id, ARCHIVUM_JARMU_HAVI);
			
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_MENETLEVEL.Id, KIMUTATAS_ESZKOZ_MENETLEVEL);
			
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_TAP.Id, KIMUTATAS_ESZKOZ_TAP);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_AKKU.Id, KIMUTATAS_ESZKOZ_AKKU);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_GSM_TERERO.Id, KIMUTATAS_ESZKOZ_GSM_TERERO);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Id, KIMUTATAS_ESZKOZ_GPS_SEBESSEG);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_HOMERSEKLET.Id, KIMUTATAS_ESZKOZ_HOMERSEKLET);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_ERTESITES.Id, KIMUTATAS_ESZKOZ_ERTESITES);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_MERRE_JART.Id, KIMUTATAS_ESZKOZ_MERRE_JART);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id, KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_KARTYA_ESZKOZ_JOG.Id, KIMUTATAS_KARTYA_ESZKOZ_JOG);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_HASZNALAT.Id, KIMUTATAS_ESZKOZ_HASZNALAT);
			dictOsszesProgramFunkcio.Add(MOZGAS_JOGCIM.Id, MOZGAS_JOGCIM);
			
			dictOsszesProgramFunkcio.Add(VENDEG_MOZGAS_JOGCIMMEL.Id, VENDEG_MOZGAS_JOGCIMMEL);
			dictOsszesProgramFunkcio.Add(VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Id, VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL);
			dictOsszesProgramFunkcio.Add(TRANZAKCIO_ESEMENY.Id, TRANZAKCIO_ESEMENY);
            dictOsszesProgramFunkcio.Add(UTVONAL.Id, UTVONAL);
            dictOsszesProgramFunkcio.Add(UTVONAL_CSOMOPONT.Id, UTVONAL_CSOMOPONT);
            dictOsszesProgramFunkcio.Add(KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Id, KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT);
			dictOsszesProgramFunkcio.Add(KIMUTATAS_VENDEG_BEJART_UTVONAL.Id, KIMUTATAS_VENDEG_BEJART_UTVONAL);
			dictOsszesProgramFunkcio.Add(VENDEG_KORRIGALT_MUNKAIDO.Id, VENDEG_KORRIGALT_MUNKAIDO);
			
			dictOsszesProgramFunkcio.Add(MUNKAIDO_SABLON.Id, MUNKAIDO_SABLON);
			dictOsszesProgramFunkcio.Add(REGISZTRACIO_KAPU.Id, REGISZTRACIO_KAPU);
			dictOsszesProgramFunkcio.Add(KALENDAR.Id, KALENDAR);
			
			dictOsszesProgramFunkcio.Add(WEB.Id, WEB);
			dictOsszesProgramFunkcio.Add(WEB_NYOMKOVETES.Id, WEB_NYOMKOVETES);
			dictOsszesProgramFunkcio.Add(WEB_NYOMKOVETES_UTVONAL.Id, WEB_NYOMKOVETES_UTVONAL);
			dictOsszesProgramFunkcio.Add(WEB_NYOMKOVETES_ESZKOZ_BEALLITAS.Id, WEB_NYOMKOVETES_ESZKOZ_BEALLITAS);

            return dictOsszesProgramFunkcio;
		}

        /// <summary>
        /// Fills the child list of each dictionary node. The method is public and appends without
        /// clearing, so a second call would add each child a second time; the static constructor
        /// calls it once.
        /// </summary>
        public static void CreateProgramFunkcioTreeView()
        {
            Dictionary<int, DBProgramFunkcio> dict = GetProgramFunkciok();
            foreach (DBProgramFunkcio pf in dict.Values)
            {
                pf._createListGyerekProgramFunkcio();
            }
        }

        /// <summary>
        /// The setter keeps IdString in step with the number, and the getter returns the raw int
        /// used as the dictionary key and as other nodes' ApaId.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is refreshed before the equality test, so even assigning the unchanged
                // 0 on a new node fills it with PF00000. The format pads to five digits, so 4010
                // gives PF04010 and 10012 gives PF10012.
                IdString = string.Format("PF{0}", value.ToString("00000")); 

                // Only a real change updates _id and raises the Id notification.
                if (value == _id)
                    return;

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Public setter: a value written here directly is replaced the next time Id is assigned.
        /// </summary>
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString == value)
                    return;

                _idString = value;
                OnPropertyChanged("IdString");
            }
        }

        /// <summary>
        /// Nev is what ToString returns, and IsEqual compares it.
        /// </summary>
        public string Nev
        {
            get
            {
                return _nev;
            }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        /// <summary>
        /// Megjegyzes is compared by IsEqual and carried over by Copy.
        /// </summary>
        public string Megjegyzes
        {
            get
            {
                return _megjegyzes;
            }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    OnPropertyChanged("Megjegyzes");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises no OnPropertyChanged. Changing ApaId after
        /// construction also leaves every child list as it was.
        /// </summary>
        public int ApaId
        {
            get { return _apaId; }
            set
            {
                if (value == _apaId)
                    return;

                _apaId = value;
            }
        }

        /// <summary>
        /// Set from AKTIV by the DataRow constructor. IsEqual compares it, but Copy does not carry
        /// it over.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Not read from a row and not copied by Copy, but compared in IsEqual.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// Not read from a row, not copied and not compared in IsEqual.
        /// </summary>
        public bool IsSystem
        {
            get
            {
                return _isSystem;
            }
            set
            {
                if (_isSystem != value)
                {
                    _isSystem = value;
                    OnPropertyChanged("IsSystem");
                }
            }
        }

        /// <summary>
        /// The setter compares list references, so assigning the same list raises nothing, and
        /// adding items to the list never raises a notification.
        /// </summary>
        public List<DBProgramFunkcio> ListGyerekProgramFunkcio
        {
            get
            {
                return _listGyerekProgramFunkcio;
            }
            set
            {
                if (_listGyerekProgramFunkcio != value)
                {
                    _listGyerekProgramFunkcio = value;
                    OnPropertyChanged("ListGyerekProgramFunkcio");
                }
            }
        }

        /// <summary>
        /// Instance getters over the static nodes, so every instance returns the same value;
        /// NAPLO.RegisztracioMenuId and TABLO.RegisztracioMenuId both give 200.
        /// </summary>
        public int RegisztracioMenuId { get { return REGISZTRACIO.Id; } }
            
        public int FelhasznaloCsoportId { get { return FELHASZNALO_CSOPORT.Id; } }
        public int FelhasznaloId { get { return FELHASZNALO.Id; } }
        public int VendegCsoportId { get { return VENDEG_CSOPORT.Id; } }
        public int VendegId { get { return VENDEG.Id; } }
        public int KartyaCsoportId { get { return KARTYA_CSOPORT.Id; } }
        public int KartyaId { get { return KARTYA.Id; } }
        public int ZonaId { get { return ZONA.Id; } }
        public int CsatornaId { get { return CSATORNA.Id; } }
        public int EszkozId { get { return ESZKOZ.Id; } }
        public int SajatEszkozCsoportId { get { return SAJAT_ESZKOZ_CSOPORT.Id; } }
        

        /// <summary>
        /// The same pattern applies to the menu-level nodes: EszkozMenuId is 400, KimutatasMenuId
        /// is 500 and TabloId is 509.
        /// </summary>
        public int EszkozMenuId { get { return ESZKOZ_MENU.Id; } }
        public int KimutatasMenuId { get { return KIMUTATAS.Id; } }
        public int TabloId { get { return TABLO.Id; } }
        public int TabloVendegId { get { return TABLO_VENDEG.Id; } }
        public int NaploId { get { return NAPLO.Id; } }
        public int CsatlakozasId { get { return CSATLAKOZAS.Id; } }

        public int EsemenyId { get { return ESEMENY.Id; } }
        public int ParancsId { get { return PARANCS.Id; } }
        public int TranzakcioId { get { return TRANZAKCIO.Id; } }
        public int MunkaidoId { get { return MUNKAIDO.Id; } }
        
        public int BeallitasMenuId { get { return BEALLITAS_MENU.Id; } }
        public int ProgramBeallitasId { get { return PROGRAM_BEALLITAS.Id; } }
        public int ProfilId { get { return PROFIL.Id; } }

        public int ProgramModulMenuId { get { return PROGRAM_MODUL_MENU.Id; } }
        public int ProgramModulVasarlasId { get { return PROGRAM_MODUL_VASARLAS.Id; } }

        public int FejlesztoId { get { return FEJLESZTO.Id; } }

        public int SegitsegMenuId { get { return SEGITSEG.Id; } }
        public int ForgalmazoId { get { return FORGALMAZO.Id; } }
        public int ForgalmazoBannerSzerkesztesId { get { return FORGALMAZO_BANNER_SZERKESZTES.Id; } }
        /// <summary>
        /// ErtesitesekId returns 1000, and ErtesitesekOsszesId further down returns 1010.
        /// </summary>
        public int ErtesitesekId { get { return ERTESITESEK.Id; } }

        public int MeroModulId { get { return MERO_MODUL.Id; } }
        public int TabloParkoloId { get { return TABLO_PARKOLO.Id; } }
        public int TabloParkoloSzerkesztesId { get { return TABLO_PARKOLO_SZERKESZTES.Id; } }
        public int TeruletId { get { return TERULET.Id; } }
        public int ErtesitesekOsszesId { get { return ERTESITESEK_OSSZES.Id; } }
        public int ErtesitesekSajatId { get { return ERTESITESEK_SAJAT.Id; } }

        public int TerkepEszkozCsoport { get { return TERKEP_ESZKOZ_CSOPORT.Id; } }
        public int ImportId { get { return IMPORT_MENU.Id; } }
        public int ExportId { get { return EXPORT_MENU.Id; } }

        public int VendegTartozkodasHelyId { get { return VENDEG_TARTOZKODAS_HELY.Id; } }
        public int FelhasznaloBejelentkezesId { get { return FELHASZNALO_BEJELENTKEZES.Id; } }

        public int HibajelentesKuldeseId { get { return HIBAJELENTES_KULDESE.Id; } }
        public int EszkozBeallitasModositasId { get { return ESZKOZ_BEALLITAS_MODOSITAS.Id; } }
        public int EszkozBeallitasEngedelyezesId { get { return ESZKOZ_BEALLITAS_ENGEDELYEZES.Id; } }
        public int EszkozTelepitesAblakId { get { return ESZKOZ_TELEPITES_ABLAK.Id; } }
		public int JarmuId { get { return JARMU.Id; }}
		
		/// <summary>
		/// These getters return the Ids of the 501 subtree, from 5033 to 5044.
		/// </summary>
		public int KimutatasEszkozId { get { return KIMUTATAS_ESZKOZ.Id; } }
		public int KimutatasEszkozMenetlevelId { get { return KIMUTATAS_ESZKOZ_MENETLEVEL.Id; } }
		public int KimutatasEszkozTapId { get { return KIMUTATAS_ESZKOZ_TAP.Id; } }
		public int KimutatasEszkozAkkuId { get { return KIMUTATAS_ESZKOZ_AKKU.Id; } }
		public int KimutatasEszkozGSMTereroId { get { return KIMUTATAS_ESZKOZ_GSM_TERERO.Id; } }
		public int KimutatasEszkozGPSSebessegId { get { return KIMUTATAS_ESZKOZ_GPS_SEBESSEG.Id; } }
		public int KimutatasEszkozEszkozHomersekletId { get { return KIMUTATAS_ESZKOZ_HOMERSEKLET.Id; } }
		public int KimutatasEszkozErtesitesId { get { return KIMUTATAS_ESZKOZ_ERTESITES.Id; } }
		
		public int KimutatasEszkozMerreJartId { get { return KIMUTATAS_ESZKOZ_MERRE_JART.Id; } }
		public int KimutatasEszkozKartyaErkezettId { get { return KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT.Id; } }
		
		public int KimutatasKartyaEszkozJogId { get { return KIMUTATAS_KARTYA_ESZKOZ_JOG.Id; } }
		public int KimutatasEszkozHasznalatId { get { return KIMUTATAS_ESZKOZ_HASZNALAT.Id; } }
		
		public int KimutatasVendegId { get { return KIMUTATAS_VENDEG.Id; } }
		
		public int KimutatasJarmuId { get { return KIMUTATAS_JARMU.Id; } }
		public int KimutatasVendegHaviVezetoiId { get { return KIMUTATAS_VENDEG_HAVI_VEZETOI.Id; } }
		public int KimutatasJarmuEgyszerusitettMenetlevelId { get { return KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL.Id; } }
		public int KimutatasJarmuHaviId { get { return KIMUTATAS_JARMU_HAVI.Id; } }
		
		public int CegId { get { return CEG.Id; } }
		public int CsatoloId { get { return CSATOLO.Id; } }
		
		public int ArchivumMenuId { get { return ARCHIVUM_MENU.Id; } }
		public int ArchivumEszkozId { get { return ARCHIVUM_ESZKOZ.Id; } }
		public int ArchivumEszkozMenetlevelId { get { return ARCHIVUM_ESZKOZ_MENETLEVEL.Id; } }
		public int ArchivumJarmuId { get { return ARCHIVUM_JARMU.Id; } }
		/// <summary>
		/// ArchivumVendegJarmuId returns ARCHIVUM_VENDEG's 7200, not ARCHIVUM_JARMU's 7100.
		/// </summary>
		public int ArchivumVendegJarmuId { get { return ARCHIVUM_VENDEG.Id; } }
		public int ArchivumVendegHaviVezetoiId { get { return ARCHIVUM_VENDEG_HAVI_VEZETOI.Id; } }
		public int ArchivumJarmuEgyszerusitettMenetlevelId { get { return ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Id; } }
		public int ArchivumJarmuHaviId { get { return ARCHIVUM_JARMU_HAVI.Id; } }
		
		public int MozgasJogcimId { get { return MOZGAS_JOGCIM.Id; } }
		
		public int VendegMozgasJogcimmelId { get { return VENDEG_MOZGAS_JOGCIMMEL.Id; } }
		public int VendegOsszesitettMozgasJogcimmelId { get { return VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL.Id; } }
		public int TranzakcioEsemenyId { get { return TRANZAKCIO_ESEMENY.Id; } }
		public int UtvonalId { get { return UTVONAL.Id; } }
		public int UtvonalCsomopontId { get { return UTVONAL_CSOMOPONT.Id; } }
		public int KimutatasEszkozUtvonalCsomopontId { get { return KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT.Id; } }
		public int KimutatasVendegBejartUtvonalId { get { return KIMUTATAS_VENDEG_BEJART_UTVONAL.Id; } }
		
		public int VendegKorrigaltMunkaidoId { get { return VENDEG_KORRIGALT_MUNKAIDO.Id; } }
		
		public int MunkaidoSablonId { get { return MUNKAIDO_SABLON.Id; } }
		public int RegisztracioKapuId { get { return REGISZTRACIO_KAPU.Id; } }
		
		public int KalendarId { get { return KALENDAR.Id; } }
		
    
        /// <summary>
        /// Uses int.Parse on the cell's text, so a non-numeric cell, or a DBNull cell whose text is
        /// empty, throws FormatException. A missing ID column throws from the DataRow indexer.
        /// </summary>
        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        /// <summary>
        /// Reads NEV through DataRowValue.GetRowValue, passing "" as the last argument.
        /// </summary>
        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        /// <summary>
        /// Reads APA_ID, passing 0 as the last argument. The value it gets decides which node's Id
        /// this one would point to as its parent.
        /// </summary>
        public void SetApaIdFromRow(DataRow dr)
        {
            ApaId = DataRowValue.GetRowValue(dr, "APA_ID", 0);
        }

        public void SetIsActiveFromRow(DataRow dr)
        {
            // The short read from AKTIV counts as active only when it is greater than 0, so 1
            // gives true and 0 or a negative value gives false. The (short) cast sets the type
            // GetRowValue is called with.
            IsActive = DataRowValue.GetRowValue(dr, "AKTIV", (short)0) > 0 ? true : false;
        }

        /// <summary>
        /// Returns Nev, so anything that formats the node through ToString shows its Nev.
        /// </summary>
        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            // For NAPLO this gives "ID: PF00520; Név: Napló; Megjegyzés: Napló, ApaId: 500; ",
            // using IdString rather than the raw Id.
            return string.Format("ID: {0}; Név: {1}; Megjegyzés: {2}, ApaId: {3}; ", IdString, Nev, Megjegyzes, ApaId);
        }

        /// <summary>
        /// Copies Id, Nev, Megjegyzes and ApaId into a new node. IsActive comes out true from the
        /// constructor, IsDeleted and IsSystem stay false, and the child list is empty. Copying
        /// TERULET, which is inactive, therefore gives a node for which TERULET.IsEqual(copy) is
        /// false.
        /// </summary>
        public DBProgramFunkcio Copy()
        {
            DBProgramFunkcio pf = new DBProgramFunkcio();
            pf.Id = Id;
            pf.Nev = Nev;
            pf.Megjegyzes = Megjegyzes;
            pf.ApaId = ApaId;
            return pf;
        }

        #region UtilityFunctions

        /// <summary>
        /// Compares Nev, Megjegyzes, ApaId, IsActive and IsDeleted, but not Id, IsSystem or
        /// children, so two nodes with different Ids and the same other values count as equal. pf
        /// must not be null, because its members are read directly.
        /// </summary>
        public bool IsEqual(DBProgramFunkcio pf)
        {
            if (Nev != pf.Nev ||
                Megjegyzes != pf.Megjegyzes ||
                ApaId != pf.ApaId ||
                IsActive != pf.IsActive ||
                IsDeleted != pf.IsDeleted)
                return false;
            
            return true;
        }

        /// <summary>
        /// Builds a fresh dictionary on each call and appends matches without clearing. Run once
        /// per node from CreateProgramFunkcioTreeView, that means one dictionary and one full scan
        /// per node, and only nodes in GetProgramFunkciok can be found as children.
        /// </summary>
        private void _createListGyerekProgramFunkcio() //megkeresi azokat az elemeket, melyekben apa_id = aktualis elem ... (minden objektumra kiszámolódik az adott objektum alatt bezsgő objektum lista)
        {
            Dictionary<int, DBProgramFunkcio> dict = GetProgramFunkciok();
            foreach (DBProgramFunkcio pf in dict.Values)
            {
                if (pf.ApaId == Id)
                    ListGyerekProgramFunkcio.Add(pf);
            }
        }


        #endregion
    }
}
