/*
 * Keeps the user's per-window settings in static objects and moves them to and from an XML
 * document. The static constructor creates each settings object, gives it a fixed Name and
 * registers it under that Name in DictSettingsWindowBase. Two further stores,
 * SettingsWindowEszkozKimutatas and SettingsWindowEszkozFunkcio, stay outside that dictionary and
 * are handled directly. LoadSettings first calls Init to empty the collected list items, then
 * fills every registered store from matching elements under SETTINGS/WINDOWS. SaveSettings works
 * the other way: it builds a fresh document in which each store writes its own element under
 * WINDOWS.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Xml;
using TalsaTix.Classes;
using TalsaTix.Log;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public static class DBFelhasznaloBeallitasok
    {
        //Többszálú futtatás esetén ezt lockolni kell!
        public static XmlExtendedDocument XmlSettings;

        /// <summary>
        /// Registry of every store that the LoadSettings and SaveSettings loops visit, keyed by
        /// each store's Name; the key is also the NAME attribute value searched for in the XML.
        /// Names must be unique: Dictionary.Add throws on a duplicate key, and inside the static
        /// constructor that becomes a TypeInitializationException on first use of the class.
        /// </summary>
        public static Dictionary<string, IXmlStore> DictSettingsWindowBase;

        public static SettingsWindowTablo SettingsWindowTablo;
        public static SettingsWindow SettingsWindowTabloParkolo;
        public static SettingsWindow SettingsWindowEditTabloParkolo;
        public static SettingsWindowBase SettingsWindowKullancs2Naplo;
        public static SettingsWindowBase SettingsWindowRFIDReaderNaplo;
        public static SettingsWindowBase SettingsWindowKullancsNaplo;
        public static SettingsWindowBase SettingsWindowZonaVezerloNaplo;
        public static SettingsWindowBase SettingsWindowParkolohelyFigyeloNaplo;
        public static SettingsWindowBase SettingsWindowTotemOszlopNaplo;
        public static SettingsWindowBase SettingsWindowCsatlakozas;
        public static SettingsWindowBase SettingsFormCsatlakozas;
        public static SettingsWindowBase SettingsFormEsemeny;
        public static SettingsWindowBase SettingsFormParancs;
        public static SettingsWindowBase SettingsFormTranzakcio;
        public static SettingsWindowBase SettingsFormMunkaido;
        public static SettingsWindowBase SettingsFormErtesitesOsszes;
        public static SettingsWindowBase SettingsFormFelhasznaloBejelentkezes;
        public static SettingsWindow SettingsWindowKullancs2Struktura;
        public static SettingsWindow SettingsWindowProgramModul;
        public static SettingsWindow SettingsWindowEszkozTipusValasztas;
        public static SettingsUI SettingsUI;
        public static SettingsWindowBase SettingsWindowMultiRFIDReaderNaplo;
        public static SettingsWindowBase SettingsWindowAtfolyasMeroNaplo;

        /// <summary>
        /// Report views are created with a null argument and registered like the other stores, so
        /// their saved state is found by Name in the same loops.
        /// </summary>
        public static SettingsWindowView SettingsWindowViewKimutatasPatrolNaplo;
        public static SettingsWindowView SettingsWindowViewKimutatasKullancs3NSNaplo;
        public static SettingsWindowView SettingsWindowViewKimutatasKullancs3Naplo;
        public static SettingsWindowView SettingsWindowViewKimutatasKullancs3NaploMeres;
        public static SettingsWindowView SettingsWindowViewKimutatasInfopultNaplo;
        /// <summary>
        /// These two stores are not in the dictionary; LoadSettings reads them from their own fixed
        /// paths under SETTINGS/WINDOWS rather than by NAME attribute, and SaveSettings calls them
        /// after the loop.
        /// </summary>
        public static SettingsWindowEszkozKimutatas SettingsWindowEszkozKimutatas;
        public static SettingsWindowEszkozFunkcio SettingsWindowEszkozFunkcio;

        /// <summary>
        /// Optional; when it is null, failures in LoadSettings and SaveSettings are swallowed
        /// without any record.
        /// </summary>
        public static ILogger Logger;

        /// <summary>
        /// Runs once, before the first use of any member, so every store exists and is registered
        /// before Init, LoadSettings or SaveSettings can run. Values set here, such as the 632 by
        /// 600 size of two windows, are only starting values that loaded XML may replace.
        /// </summary>
        static DBFelhasznaloBeallitasok()
        {
            XmlSettings = new XmlExtendedDocument(false);

            DictSettingsWindowBase = new Dictionary<string, IXmlStore>();

            // Each store gets its Name before registration because the dictionary key is read from
            // Name at Add time; renaming a store afterwards would not move its key.
            SettingsWindowTablo = SettingsWindowTablo.Alap;
            SettingsWindowTablo.Name = "TABLO";
            SettingsWindowTabloParkolo = new SettingsWindow();
            SettingsWindowTabloParkolo.Name = "TABLO_PARKOLO";
            SettingsWindowEditTabloParkolo = new SettingsWindow();
            SettingsWindowEditTabloParkolo.Name = "EDIT_TABLO_PARKOLO";
            SettingsWindowKullancs2Naplo = SettingsWindowBase.Alap;
            SettingsWindowKullancs2Naplo.Name = "KULLANCS2_NAPLO";
            SettingsWindowRFIDReaderNaplo = SettingsWindowBase.Alap;
            SettingsWindowRFIDReaderNaplo.Name = "RFIDREADER_NAPLO";
            SettingsWindowKullancsNaplo = SettingsWindowBase.Alap;
            SettingsWindowKullancsNaplo.Name = "KULLANCS_NAPLO";
            SettingsWindowZonaVezerloNaplo = SettingsWindowBase.Alap;
            SettingsWindowZonaVezerloNaplo.Name = "ZONA_VEZERLO_NAPLO";
            SettingsWindowParkolohelyFigyeloNaplo = SettingsWindowBase.Alap;
            SettingsWindowParkolohelyFigyeloNaplo.Name = "PARKOLOHELY_FIGYELO_NAPLO";
            SettingsWindowTotemOszlopNaplo = SettingsWindowBase.Alap;
            SettingsWindowTotemOszlopNaplo.Name = "TOTEM_OSZLOP_NAPLO";
            SettingsWindowMultiRFIDReaderNaplo = SettingsWindowBase.Alap;
            SettingsWindowMultiRFIDReaderNaplo.Name = "MULTI_RFIDREADER_NAPLO";
            SettingsWindowAtfolyasMeroNaplo = SettingsWindowBase.Alap;
            SettingsWindowAtfolyasMeroNaplo.Name = "ATFOLYAS_MERO_NAPLO";
            SettingsWindowCsatlakozas = SettingsWindowBase.Alap;
            SettingsWindowCsatlakozas.Name = "CSATLAKOZAS";
            SettingsFormCsatlakozas = SettingsWindowBase.Alap;
            SettingsFormCsatlakozas.Name = "FORM_CSATLAKOZAS";
            SettingsFormEsemeny = SettingsWindowBase.Alap;
            SettingsFormEsemeny.Name = "ESEMENY";
            SettingsFormParancs = SettingsWindowBase.Alap;
            SettingsFormParancs.Name = "PARANCS";
            SettingsFormTranzakcio = SettingsWindowBase.Alap;
            SettingsFormTranzakcio.Name = "TRANZAKCIO";
            SettingsFormMunkaido = SettingsWindowBase.Alap;
            SettingsFormMunkaido.Name = "MUNKAIDO";
            SettingsFormErtesitesOsszes = SettingsWindowBase.Alap;
            SettingsFormErtesitesOsszes.Name = "ERTESITES_OSSZES";
            SettingsFormFelhasznaloBejelentkezes = SettingsWindowBase.Alap;
            SettingsFormFelhasznaloBejelentkezes.Name = "FELHASZNALO_BEJELENTKEZES";
            SettingsWindowKullancs2Struktura = new SettingsWindow();
            SettingsWindowKullancs2Struktura.Name = "KULLANCS2_STRUKTURA";
            SettingsWindowProgramModul = new SettingsWindow() { Width = 632, Height = 600 };
            SettingsWindowProgramModul.Name = "PROGRAM_MODUL";
            SettingsWindowEszkozTipusValasztas = new SettingsWindow() { Width = 632, Height = 600 };
            SettingsWindowEszkozTipusValasztas.Name = "ESZKOZ_TIPUS_VALASZTAS";
            SettingsUI = SettingsUI.Alap;
            SettingsUI.Name = "FELULET";

            SettingsWindowViewKimutatasPatrolNaplo = new SettingsWindowView(null);
            SettingsWindowViewKimutatasPatrolNaplo.Name = "KIMUTATAS_PATROL_NAPLO";

            SettingsWindowViewKimutatasKullancs3NSNaplo = new SettingsWindowView(null);
            SettingsWindowViewKimutatasKullancs3NSNaplo.Name = "KIMUTATAS_KULLANCS3NS_NAPLO";

            SettingsWindowViewKimutatasKullancs3Naplo = new SettingsWindowView(null);
            SettingsWindowViewKimutatasKullancs3Naplo.Name = "KIMUTATAS_KULLANCS3_NAPLO";

            SettingsWindowViewKimutatasKullancs3NaploMeres = new SettingsWindowView(null);
            SettingsWindowViewKimutatasKullancs3NaploMeres.Name = "KIMUTATAS_KULLANCS3_NAPLO_MERES";

            SettingsWindowViewKimutatasInfopultNaplo = new SettingsWindowView(null);
            SettingsWindowViewKimutatasInfopultNaplo.Name = "KIMUTATAS_INFOPULT_NAPLO";

            // Only stores added here take part in the name-based load and save loops, so a new
            // store must be both declared as a field and added here to be persisted.
            DictSettingsWindowBase.Add(SettingsWindowTablo.Name, SettingsWindowTablo);
            DictSettingsWindowBase.Add(SettingsWindowTabloParkolo.Name, SettingsWindowTabloParkolo);
            DictSettingsWindowBase.Add(SettingsWindowEditTabloParkolo.Name, SettingsWindowEditTabloParkolo);
            DictSettingsWindowBase.Add(SettingsWindowKullancs2Naplo.Name, SettingsWindowKullancs2Naplo);
            DictSettingsWindowBase.Add(SettingsWindowRFIDReaderNaplo.Name, SettingsWindowRFIDReaderNaplo);
            DictSettingsWindowBase.Add(SettingsWindowKullancsNaplo.Name, SettingsWindowKullancsNaplo);
            DictSettingsWindowBase.Add(SettingsWindowZonaVezerloNaplo.Name, SettingsWindowZonaVezerloNaplo);
            DictSettingsWindowBase.Add(SettingsWindowParkolohelyFigyeloNaplo.Name, SettingsWindowParkolohelyFigyeloNaplo);
            DictSettingsWindowBase.Add(SettingsWindowTotemOszlopNaplo.Name, SettingsWindowTotemOszlopNaplo);
            DictSettingsWindowBase.Add(SettingsWindowMultiRFIDReaderNaplo.Name, SettingsWindowMultiRFIDReaderNaplo);
            DictSettingsWindowBase.Add(SettingsWindowAtfolyasMeroNaplo.Name, SettingsWindowAtfolyasMeroNaplo);
            DictSettingsWindowBase.Add(SettingsWindowCsatlakozas.Name, SettingsWindowCsatlakozas);
            DictSettingsWindowBase.Add(SettingsFormCsatlakozas.Name, SettingsFormCsatlakozas);
            DictSettingsWindowBase.Add(SettingsFormEsemeny.Name, SettingsFormEsemeny);
            DictSettingsWindowBase.Add(SettingsFormParancs.Name, SettingsFormParancs);
            DictSettingsWindowBase.Add(SettingsFormTranzakcio.Name, SettingsFormTranzakcio);
            DictSettingsWindowBase.Add(SettingsFormMunkaido.Name, SettingsFormMunkaido);
            DictSettingsWindowBase.Add(SettingsFormErtesitesOsszes.Name, SettingsFormErtesitesOsszes);
            DictSettingsWindowBase.Add(SettingsFormFelhasznaloBejelentkezes.Name, SettingsFormFelhasznaloBejelentkezes);
            DictSettingsWindowBase.Add(SettingsWindowKullancs2Struktura.Name, SettingsWindowKullancs2Struktura);
            DictSettingsWindowBase.Add(SettingsWindowProgramModul.Name, SettingsWindowProgramModul);
            DictSettingsWindowBase.Add(SettingsWindowEszkozTipusValasztas.Name, SettingsWindowEszkozTipusValasztas);
            DictSettingsWindowBase.Add(SettingsUI.Name, SettingsUI);

            DictSettingsWindowBase.Add(SettingsWindowViewKimutatasPatrolNaplo.Name, SettingsWindowViewKimutatasPatrolNaplo);
            DictSettingsWindowBase.Add(SettingsWindowViewKimutatasKullancs3NSNaplo.Name, SettingsWindowViewKimutatasKullancs3NSNaplo);
            DictSettingsWindowBase.Add(SettingsWindowViewKimutatasKullancs3Naplo.Name, SettingsWindowViewKimutatasKullancs3Naplo);
            DictSettingsWindowBase.Add(SettingsWindowViewKimutatasKullancs3NaploMeres.Name, SettingsWindowViewKimutatasKullancs3NaploMeres);
            DictSettingsWindowBase.Add(SettingsWindowViewKimutatasInfopultNaplo.Name, SettingsWindowViewKimutatasInfopultNaplo);

            SettingsWindowEszkozKimutatas = new SettingsWindowEszkozKimutatas();
            SettingsWindowEszkozFunkcio = new SettingsWindowEszkozFunkcio();
        }

        /// <summary>
        /// Empties the collected state of the stores before a load: the Tablo property dictionary,
        /// the list view items of each base store and report view, and the two separate stores,
        /// while SettingsUI resets itself through its own Init. The plain SettingsWindow entries
        /// TABLO_PARKOLO, EDIT_TABLO_PARKOLO, KULLANCS2_STRUKTURA, PROGRAM_MODUL and
        /// ESZKOZ_TIPUS_VALASZTAS are not touched here.
        /// </summary>
        public static void Init()
        {
            SettingsWindowTablo.DictTulajdonsag.Clear();

            SettingsWindowKullancs2Naplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowRFIDReaderNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowKullancsNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowZonaVezerloNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowParkolohelyFigyeloNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowTotemOszlopNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowCsatlakozas.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowMultiRFIDReaderNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsWindowAtfolyasMeroNaplo.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormCsatlakozas.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormEsemeny.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormParancs.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormTranzakcio.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormMunkaido.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormErtesitesOsszes.SettingsWindowView.View.ListViewItem.Clear();
            SettingsFormFelhasznaloBejelentkezes.SettingsWindowView.View.ListViewItem.Clear();
            SettingsUI.Init();

            SettingsWindowViewKimutatasPatrolNaplo.View.ListViewItem.Clear();
            SettingsWindowViewKimutatasKullancs3NSNaplo.View.ListViewItem.Clear();
            SettingsWindowViewKimutatasKullancs3Naplo.View.ListViewItem.Clear();
            SettingsWindowViewKimutatasKullancs3NaploMeres.View.ListViewItem.Clear();
            SettingsWindowViewKimutatasInfopultNaplo.View.ListViewItem.Clear();

            SettingsWindowEszkozKimutatas.Clear();
            SettingsWindowEszkozFunkcio.Clear();
        }

        /// <summary>
        /// Replaces the current settings with those in the given document, running Init first so
        /// list items from an earlier load do not stay next to the new ones. Any exception stops
        /// the load where it happened and is logged if Logger is set; stores loaded before it keep
        /// their new values, the rest stay as Init left them. A null document also ends in the
        /// catch: XmlSettings becomes null and the first SelectSingleNode call throws.
        /// </summary>
        public static void LoadSettings(XmlExtendedDocument settings)
        {
            try
            {
                Init();

                // Assigned before any lookup, so XmlSettings holds the new document even when
                // reading it fails later on.
                XmlSettings = settings;

                XmlExtendedElement eSettingsWindows = XmlSettings.SelectSingleNode("SETTINGS/WINDOWS") as XmlExtendedElement;
                // With no SETTINGS/WINDOWS element all name-based loading is skipped; the two
                // lookups further down go through the same path and so find nothing either.
                if (eSettingsWindows != null)
                {
                    // Five passes follow, one per element kind: WINDOW_KIMUTATAS, WINDOW, the
                    // Tablo node name, WINDOW_VIEW and UI. Each pass asks, for every store, for an
                    // element of that kind whose NAME equals the store's Name; for the TABLO store
                    // in the WINDOW pass the query is WINDOW[@NAME='TABLO']. A store with elements
                    // of several kinds is loaded once per kind in this order, so a later kind is
                    // applied after an earlier one, and within one kind only the first match is
                    // used.
                    foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                    {
                        XmlExtendedElement e = eSettingsWindows.SelectSingleNode(string.Format("{0}[@NAME='{1}']", "WINDOW_KIMUTATAS", isw.Name)) as XmlExtendedElement;
                        if (e != null)
                        {
                            isw.LoadFromXml(e);
                        }
                    }

                    foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                    {
                        XmlExtendedElement e = eSettingsWindows.SelectSingleNode(string.Format("{0}[@NAME='{1}']", "WINDOW", isw.Name)) as XmlExtendedElement;
                        if (e != null)
                        {
                            isw.LoadFromXml(e);
                        }
                    }

                    foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                    {
                        // The element name for this pass comes from the Tablo store's
                        // XML_NODE_NAME, yet the query is still run for every registered store,
                        // not only TABLO.
                        XmlExtendedElement e = eSettingsWindows.SelectSingleNode(string.Format("{0}[@NAME='{1}']", SettingsWindowTablo.XML_NODE_NAME, isw.Name)) as XmlExtendedElement;
                        if (e != null)
                        {
                            isw.LoadFromXml(e);
                        }
                    }

                    foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                    {
                        XmlExtendedElement e = eSettingsWindows.SelectSingleNode(string.Format("{0}[@NAME='{1}']", "WINDOW_VIEW", isw.Name)) as XmlExtendedElement;
                        if (e != null)
                        {
                            isw.LoadFromXml(e);
                        }
                    }

                    foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                    {
                        XmlExtendedElement e = eSettingsWindows.SelectSingleNode(string.Format("{0}[@NAME='{1}']", "UI", isw.Name)) as XmlExtendedElement;
                        if (e != null)
                        {
                            isw.LoadFromXml(e);
                        }
                    }
                }

                // Found by a fixed child path instead of a NAME attribute; here the query is
                // SETTINGS/WINDOWS/WINDOW_ESZKOZ_KIMUTATAS. A missing element leaves the store as
                // Init cleared it.
                XmlExtendedElement eSettingsWindowEszkozKimutatas = XmlSettings.SelectSingleNode(string.Format("SETTINGS/WINDOWS/{0}", "WINDOW_ESZKOZ_KIMUTATAS")) as XmlExtendedElement;
                if (eSettingsWindowEszkozKimutatas != null)
                {
                    SettingsWindowEszkozKimutatas.LoadFromXml(eSettingsWindowEszkozKimutatas);
                }

                XmlExtendedElement eSettingsWindowEszkozFunkcio = XmlSettings.SelectSingleNode(string.Format("SETTINGS/WINDOWS/{0}", "WINDOW_ESZKOZ_FUNKCIO")) as XmlExtendedElement;
                if (eSettingsWindowEszkozFunkcio != null)
                {
                    SettingsWindowEszkozFunkcio.LoadFromXml(eSettingsWindowEszkozFunkcio);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged and never rethrown, so callers get no sign that a load
                // failed.
                if (Logger != null)
                {
                    Logger.AddLog(LogLevel.Error, string.Format("LoadSettings >> Hiba a felhasználó beállításainak beolvasásakor"));

                    Logger.AddLog(LogLevel.ErrorForDeveloper, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a new document with a SETTINGS root and a WINDOWS child, lets every registered
        /// store and then the two separate stores write into WINDOWS, and returns it. On any
        /// exception the error is logged if Logger is set and a document holding only the SETTINGS
        /// root is returned instead, so callers still get a document.
        /// </summary>
        public static XmlExtendedDocument SaveSettings()
        {
            try
            {
                XmlExtendedDocument settings = new XmlExtendedDocument(false);
                XmlExtendedElement eSettings = (XmlExtendedElement)settings.AddNodeWithPath("SETTINGS");
                XmlExtendedElement eSettingsWindows = (XmlExtendedElement)eSettings.AddNodeWithPath("WINDOWS");
                XmlExtendedElement eKimutatas = (XmlExtendedElement)eSettings.AddNodeWithPath("KIMUTATAS");

                // The element each store appends to WINDOWS, with its kind and NAME, is up to that
                // store's SaveToXml.
                foreach (IXmlStore isw in DictSettingsWindowBase.Values)
                {
                    isw.SaveToXml(eSettingsWindows);
                }

                SettingsWindowEszkozKimutatas.SaveToXml(eSettingsWindows);
                SettingsWindowEszkozFunkcio.SaveToXml(eSettingsWindows);

                return settings;
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.AddLog(LogLevel.Error, "SaveSettings", "Hiba a felhasználó beállításainak mentésekor");

                    Logger.AddLog(LogLevel.ErrorForDeveloper, ex.ToString());
                }
            }

            {
                // Reached only when the try block threw, since the try returns on success. Passing
                // this document to LoadSettings finds no WINDOWS element and loads nothing beyond
                // the Init reset.
                XmlExtendedDocument settings = new XmlExtendedDocument(false);
                XmlExtendedElement eSettings = (XmlExtendedElement)settings.AddNodeWithPath("SETTINGS");

                return settings;
            }
        }
    }
}
