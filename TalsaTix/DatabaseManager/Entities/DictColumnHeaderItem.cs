/*
 * Builds the column definitions used by log-record (Naplo) lists for three device families, and by
 * a guest-card import list. Each method returns a new Dictionary keyed by the column's Nev. For
 * each device family, three methods form a chain. The plain method creates the base columns. The
 * Fejleszto method calls it and surrounds those columns with status, error and alarm columns. The
 * NaploFile method calls the Fejleszto method, drops Id and adds file-position columns, plus
 * measurement columns for Kullancs3DB. Since every entry goes in through Dictionary.Add, a Nev
 * that appears twice within one chain throws ArgumentException, and a base that lacks Id, Dátum
 * idő or Log tipus makes the upper layers throw KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Has no fields. Every method creates its ColumnHeaderItem objects with new on each call, so
    /// two calls never hand back the same column instances, and changing one result's columns
    /// leaves the other results unchanged.
    /// </summary>
    public static class DictColumnHeaderItem
    {
        #region Kullancs3DB

        /// <summary>
        /// Builds the widest Kullancs3DB column set. It takes the 52 columns of the Fejleszto layer
        /// and removes Id, leaving 51. It moves Dátum idő and Log tipus ahead of three
        /// file-position columns. It then appends the remaining 49 and ten measurement columns,
        /// returning 64 entries. Log tipus is also made non-filterable here.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3DBNaploRekordListColumnHeaderItemNaploFile()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // This dictionary is owned only by this call, because the Fejleszto method builds it
            // fresh. Removing keys from it therefore cannot affect any other caller.
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemFejleszto = Kullancs3DBNaploRekordListColumnHeaderItemFejleszto();

            // Dictionary.Remove returns false instead of throwing when the key is absent, so this
            // line tolerates a Fejleszto layer without Id. Because Id is gone, the foreach below
            // never copies it.
            dColumnHeaderItemFejleszto.Remove("Id");

            // The indexer throws KeyNotFoundException if the Fejleszto layer has no Dátum idő
            // entry. That makes this key, and Log tipus below, required in the lower layers.
            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemFejleszto["Dátum idő"]);
            // The removal right after copying is needed. Without it, the foreach would Add Dátum
            // idő a second time and Dictionary.Add would throw ArgumentException on the duplicate
            // key. The same holds for Log tipus on the next two lines.
            dColumnHeaderItemFejleszto.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemFejleszto["Log tipus"]);
            dColumnHeaderItemFejleszto.Remove("Log tipus");
            // File sorszám, Index and Akku szint [mv] exist only in this NaploFile layer. They are
            // added before the copied Fejleszto columns, so their names must not collide with any
            // Fejleszto or base Nev.
            var column = new ColumnHeaderItem("File sorszám", "", "FileSorszam") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Index", "", "Index") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Akku szint [mv]", "", "AkkuSzint") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);

            // Copies the 49 Fejleszto columns still present, from Állapot bitek to Adat (hex).
            // Each key is unique in the source dictionary, so these Adds only fail if a name
            // matches one of the five columns already added above.
            foreach (var item in dColumnHeaderItemFejleszto)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // The ten measurement columns use dotted property paths under Meres. Each sets
            // IsChartable to true with its own ChartColor, except that Frekvencia 2 and Digitális
            // bemenetek share DarkMagenta. These are the only columns in this method explicitly
            // marked chartable.
            column = new ColumnHeaderItem("Mozgás intenzitás", "", "Meres.MozgasIntenzitas") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Black };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("W1 hőmérséklet", "", "Meres.W1Homerseklet") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("AT30 hőmérséklet", "", "Meres.AT30Homerseklet") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Red };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Szintjel 1", "", "Meres.Szintjel1String") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.DarkGreen };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Analóg 1", "", "Meres.Analog1") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Violet };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Analóg 2", "", "Meres.Analog2") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.SteelBlue };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Analóg fény", "", "Meres.AnalogFeny") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.YellowGreen };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Frekvencia 1", "", "Meres.Frekvencia1") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Brown };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Frekvencia 2", "", "Meres.Frekvencia2") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.DarkMagenta };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Digitális bemenetek", "", "Meres.MultiIn") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.DarkMagenta };
            dColumnHeaderItem.Add(column.Nev, column);

            // This is the same ColumnHeaderItem instance that the base method created during this
            // call, so the flag only affects this returned set. The Fejleszto and base methods
            // leave IsFilterable at whatever value the constructor sets.
            dColumnHeaderItem["Log tipus"].IsFilterable = false;

            // For the current definitions the result holds 64 entries: 5 leading columns, 49
            // copied ones and 10 measurements.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Adds diagnostic columns around the Kullancs3DB base set. Id, Dátum idő and Log tipus
        /// from the base go in first, followed by 20 status, error and alarm columns. The other 25
        /// base columns come next, and four record-metadata and converted columns come last, 52
        /// entries in all. The NaploFile method calls this and reshapes its result.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3DBNaploRekordListColumnHeaderItemFejleszto()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // A fresh base dictionary from this call. Entries are taken out of it as they are
            // moved, so the foreach below only sees the columns not yet placed.
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemStandard = Kullancs3DBNaploRekordListColumnHeaderItem();

            // Id must exist in the base; otherwise this indexer throws KeyNotFoundException.
            // Removing it on the next line keeps the foreach from adding the same key twice.
            dColumnHeaderItem.Add("Id", dColumnHeaderItemStandard["Id"]);
            dColumnHeaderItemStandard.Remove("Id");

            ////Id után

            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemStandard["Dátum idő"]);
            // Each key is removed right after it is copied. Without this, the foreach would Add
            // Dátum idő and Log tipus again and throw ArgumentException.
            dColumnHeaderItemStandard.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemStandard["Log tipus"]);
            dColumnHeaderItemStandard.Remove("Log tipus");
            // The bit-field columns bind to hex-string properties and are right-aligned, like the
            // other numeric-looking text columns. They leave IsChartable unset.
            var column = new ColumnHeaderItem("Állapot bitek", "", "AllapotHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Hiba bitek", "", "HibaHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            // Single-flag error columns are centre-aligned, the alignment this file uses for the
            // boolean-style Is... properties. None of them sets IsChartable or ChartColor.
            column = new ColumnHeaderItem("RTC hiba", "", "IsRTCHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Flash hiba", "", "IsFlashHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("G szenzor hiba", "", "IsGSzenzorHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS hiba", "", "IsGPSHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("W1 hőmérő hiba", "", "IsW1HomeroHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("AT30 hőmérő hiba", "", "IsAT30HomeroHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Sepi hiba", "", "IsSzintjelHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Külső antenna hiba", "", "IsKulsoAntennaHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            // Riasztas bitek starts the alarm group: one hex-string column followed by ten
            // centre-aligned alarm flags, ending with Felborult riasztás.
            column = new ColumnHeaderItem("Riasztas bitek", "", "RiasztasHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Mozgás riasztás", "", "IsMozgasRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Tápfeszültség riasztás", "", "IsTapfeszultsegMegvaltozottRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Hívás riasztás", "", "IsHivasRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Nyomógomb riasztás", "", "IsNyomogombRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Gyújtás riasztás", "", "IsGyujtasRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Fényérzékelő riasztás", "", "IsFenyerzekeloRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Külső szabotázs riasztás", "", "IsKulsoSzabotazsRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Sebesség határ riasztás", "", "IsSebessegHatarRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Felborult riasztás", "", "IsFelborultRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);

            // Appends the 25 base columns left after the three moves, from Táp to Kártya szabvány
            // (neve). A base Nev equal to one of the 23 names added above would throw
            // ArgumentException here.
            foreach (var item in dColumnHeaderItemStandard)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // Parancs rekord Id and Inicializálás file sorszám are added after all base columns
            // and are explicitly kept off charts.
            column = new ColumnHeaderItem("Parancs rekord Id", "", "ParancsRekordId") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Inicializálás file sorszám", "", "InicializalasFileSorszam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            ////konvertalt mezok
            column = new ColumnHeaderItem("Dátum idő pontosítás", "", "DatumIdoPontositasString") { IsChartable = false };
            // DatumIdoPontositasString and AdatString are the two converted text fields. They are
            // left-aligned because no HorizontalAlignment is set, and they are not chartable.
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Adat (hex)", "", "AdatString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);


            // Returns 52 entries for the current definitions: 3 moved, 20 diagnostic, 25 remaining
            // base columns and 4 trailing columns.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Creates the 28 base Kullancs3DB log-record columns. Only Id, Dátum idő and Log tipus
        /// receive a non-empty second constructor argument and a ColumnHeaderItemType, so only they
        /// carry the upper-case identifiers and typed filters. All other columns pass an empty
        /// string there.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3DBNaploRekordListColumnHeaderItem()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // Id is the key both upper layers fetch first. Renaming its Nev would make their
            // indexers throw.
            var column = new ColumnHeaderItem("Id", "ID", "Id") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // Dátum idő is the only DateTime-typed column in this method. It binds to a string
            // property, DatumIdoString, rather than to a DateTime.
            column = new ColumnHeaderItem("Dátum idő", "DATUM_IDO", "DatumIdoString", ColumnHeaderItemType.DateTime) { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // Log tipus is Enum-typed, and its value list comes from
            // Devices.LogType.GetEszkozOsszesLogTipus. The argument 25 here differs from the 17
            // and 24 that the Kullancs3NSDB and Infopult bases pass.
            column = new ColumnHeaderItem("Log tipus", "LOG_TIPUS", "LogTipusString", ColumnHeaderItemType.Enum, Devices.LogType.GetEszkozOsszesLogTipus(25)) { IsChartable = false };
            // Reading MultiSelectComboBox assumes the Enum-typed constructor has created it. If it
            // is null this line throws NullReferenceException. SelectionMode.Multiple lets the WPF
            // list accept several selected items at once.
            column.MultiSelectComboBox.SelectionMode = SelectionMode.Multiple;
            dColumnHeaderItem.Add(column.Nev, column);
            // The boolean input, output and GSM state columns from Táp to GSM szerver kommunikáció
            // are all centre-aligned and explicitly non-chartable.
            column = new ColumnHeaderItem("Táp", "", "IsTap") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("In0", "", "IsIn0") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("In1", "", "IsIn1") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Out1", "", "IsOut1") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Out2", "", "IsOut2") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Fényérzékelő bemenet", "", "FenyerzekeloIn") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("W1In", "", "W1In") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM bekpacsolva", "", "IsGSMTap") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM Soros porti kommunikáció", "", "IsGSMSorosPortiKommunikacio") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM PIN kód rendben", "", "IsGSMPinKodOk") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM kapcsolat aktív", "", "IsGSMKapcsolat") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM SMS fogadásra képes", "", "IsGSMSMSFogadas") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPRS kapcsolat aktív", "", "IsGPRSKapcsolat") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM szerver kommunikáció", "", "IsGSMSzerverKommunikacio") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // GSM térerő, Akku szint [%], Tápfeszültség and GPS sebesség get a ChartColor but do
            // not set IsChartable. Their chartability is whatever the ColumnHeaderItem default is,
            // unlike the neighbouring columns, which set it to false.
            column = new ColumnHeaderItem("GSM térerő [%]", "", "GSMTerero") { HorizontalAlignment = HorizontalAlignment.Right, ChartColor = Brushes.Black };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Akku szint [%]", "", "AkkuSzintSzazalek") { HorizontalAlignment = HorizontalAlignment.Right, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Tápfeszültség [mv]", "", "Tapfeszultseg") { HorizontalAlignment = HorizontalAlignment.Right, ChartColor = Brushes.Red };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS valos", "", "IsGPSValos") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS sebesség [km/h]", "", "GPSSebesseg") { HorizontalAlignment = HorizontalAlignment.Right, ChartColor = Brushes.DarkGreen };
            dColumnHeaderItem.Add(column.Nev, column);
            // GPS satellite count, coordinates, odometer and card number are right-aligned numeric
            // values, explicitly excluded from charts.
            column = new ColumnHeaderItem("GPS műholdak száma", "", "GPSMuholdakSzama") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS szélesség", "", "GPSSzelesseg") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS hosszúság", "", "GPSHosszusag") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kilóméter óra", "", "Kilometerora") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szám", "", "KartyaSzam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szabvány (neve)", "", "KartyaSzabvanyString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            // Returns 28 entries. The Fejleszto layer relies on the first three keys being
            // present.
            return dColumnHeaderItem;
        }

        #endregion

        #region Kullancs3NSDB

        /// <summary>
        /// Builds the widest Kullancs3NSDB column set. It drops Id from the 32-entry Fejleszto
        /// result and moves Dátum idő and Log tipus in front. It then adds eight columns of its
        /// own: file position, a Riasztas value, three alarm flags, battery millivolts and a Hiba
        /// value. The remaining 29 follow, giving 39 entries. Unlike the Kullancs3DB variant, it
        /// adds no Meres measurement columns.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3NSDBNaploRekordListColumnHeaderItemNaploFile()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemFejleszto = Kullancs3NSDBNaploRekordListColumnHeaderItemFejleszto();

            // Removing Id first means the foreach below cannot re-add it. Remove does not throw if
            // Id is missing.
            dColumnHeaderItemFejleszto.Remove("Id");

            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemFejleszto["Dátum idő"]);
            // Removing each moved key right after copying it prevents a duplicate Add, and the
            // ArgumentException it would cause, in the foreach.
            dColumnHeaderItemFejleszto.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemFejleszto["Log tipus"]);
            dColumnHeaderItemFejleszto.Remove("Log tipus");
            var column = new ColumnHeaderItem("File sorszám", "", "FileSorszam") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Index", "", "Index") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            // In this family the alarm columns live in the NaploFile layer, whereas Kullancs3DB
            // puts them in its Fejleszto layer. Their names must still stay unique against the 29
            // copied columns.
            column = new ColumnHeaderItem("Riasztas", "", "Riasztas") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Mozgás riasztás", "", "IsMozgasRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Tápfeszültség riasztás", "", "IsTapfeszultsegMegvaltozottRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Hívás riasztás", "", "IsHivasRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Akku szint [mv]", "", "AkkuSzint") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Hiba", "", "Hiba") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);

            // Copies the 29 Fejleszto columns left after removing Id, Dátum idő and Log tipus:
            // seven error flags, 18 base columns and four trailing columns.
            foreach (var item in dColumnHeaderItemFejleszto)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // Only this NaploFile layer turns filtering off for Log tipus. The lower layers return
            // it as the constructor configured it.
            dColumnHeaderItem["Log tipus"].IsFilterable = false;

            // Returns 39 entries for the current definitions: 10 leading columns and 29 copied
            // ones.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Adds seven centre-aligned error-flag columns after the moved Id, Dátum idő and Log tipus
        /// from the Kullancs3NSDB base. The 18 other base columns and four record-metadata and
        /// converted columns follow, 32 entries in total. Unlike the Kullancs3DB and Infopult
        /// Fejleszto layers, it adds no hex-string bit columns and no alarm columns.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3NSDBNaploRekordListColumnHeaderItemFejleszto()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // A fresh base dictionary that this method drains of the three moved keys before
            // copying the rest.
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemStandard = Kullancs3NSDBNaploRekordListColumnHeaderItem();

            // Throws KeyNotFoundException if the base lacks Id. The removal on the next line stops
            // the foreach from adding Id twice.
            dColumnHeaderItem.Add("Id", dColumnHeaderItemStandard["Id"]);
            dColumnHeaderItemStandard.Remove("Id");

            ////Id után

            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemStandard["Dátum idő"]);
            // Removes Dátum idő immediately after copying it, and Log tipus likewise, so neither
            // key reaches the foreach.
            dColumnHeaderItemStandard.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemStandard["Log tipus"]);
            dColumnHeaderItemStandard.Remove("Log tipus");
            // The seven error flags run from G szenzor hiba to Flash hiba. Each binds to an Is...
            // property and sets only alignment.
            var column = new ColumnHeaderItem("G szenzor hiba", "", "IsGSzenzorHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("RTC hiba", "", "IsRTCHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("SD kártya hiba", "", "IsSDHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("CAN hiba", "", "IsCANiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS hiba", "", "IsGPSHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM hiba", "", "IsGSMHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Flash hiba", "", "IsFlashHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);

            // Appends the 18 remaining base columns, from Táp to Kártya szabvány (neve).
            foreach (var item in dColumnHeaderItemStandard)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // The record-metadata and converted text columns match those of the other two
            // Fejleszto methods and are explicitly non-chartable.
            column = new ColumnHeaderItem("Parancs rekord Id", "", "ParancsRekordId") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Inicializálás file sorszám", "", "InicializalasFileSorszam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            ////konvertalt mezok
            column = new ColumnHeaderItem("Dátum idő pontosítás", "", "DatumIdoPontositasString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Adat (hex)", "", "AdatString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);


            // Returns 32 entries: 3 moved, 7 error flags, 18 base columns and 4 trailing columns.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Creates the 21 base Kullancs3NSDB columns. Id, Dátum idő and Log tipus come first, then
        /// eight centre-aligned flags, then right-aligned numeric columns, ending with the two card
        /// columns. No column here sets a ChartColor.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> Kullancs3NSDBNaploRekordListColumnHeaderItem()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            var column = new ColumnHeaderItem("Id", "ID", "Id") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Dátum idő", "DATUM_IDO", "DatumIdoString", ColumnHeaderItemType.DateTime) { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // Passes 17 to GetEszkozOsszesLogTipus, so the selectable log types differ from those
            // of the other two families.
            column = new ColumnHeaderItem("Log tipus", "LOG_TIPUS", "LogTipusString", ColumnHeaderItemType.Enum, Devices.LogType.GetEszkozOsszesLogTipus(17)) { IsChartable = false };
            // Assumes MultiSelectComboBox is non-null for an Enum-typed column; otherwise this
            // line throws NullReferenceException. It enables choosing several log types at once.
            column.MultiSelectComboBox.SelectionMode = SelectionMode.Multiple;
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Táp", "", "IsTap") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM bekpacsolva", "", "IsGSMBekapcsolva") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GSM kapcsolat aktív", "", "IsGSMKapcsolatAktiv") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPRS kapcsolat aktív", "", "IsGPRSKapcsolatAktiv"){ HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS valos", "", "IsGPSValos") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("In11", "", "IsIn11") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("In10", "", "IsIn10") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("In02", "", "IsIn02") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // GSM térerő, Akku szint [%], Tápfeszültség and GPS sebesség set neither IsChartable
            // nor ChartColor, so both stay at the ColumnHeaderItem defaults.
            column = new ColumnHeaderItem("GSM térerő [%]", "", "GSMTerero") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Akku szint [%]", "", "AkkuSzintSzazalek") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Tápfeszültség [mv]", "", "Tapfeszultseg") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS sebesség [km/h]", "", "GPSSebesseg") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            // The remaining GPS, odometer and card columns are explicitly non-chartable.
            column = new ColumnHeaderItem("GPS műholdak száma", "", "GPSMuholdakSzama") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS szélesség", "", "GPSSzelesseg") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("GPS hosszúság", "", "GPSHosszusag") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kilóméter óra", "", "Kilometerora") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szám", "", "KartyaSzam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szabvány (neve)", "", "KartyaSzabvanyString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            // Returns 21 entries. Both upper layers index its first three keys directly.
            return dColumnHeaderItem;
        }
        
        #endregion

        #region InfopultDB

        /// <summary>
        /// Builds the widest Infopult column set. It removes Id from the 29-entry Fejleszto result
        /// and moves Dátum idő and Log tipus first. It then adds only the File sorszám and Index
        /// columns and appends the remaining 26, giving 30 entries.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> InfopultDBNaploRekordListColumnHeaderItemNaploFile()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemFejleszto = InfopultDBNaploRekordListColumnHeaderItemFejleszto();

            // Remove simply returns false if Id is absent. Dropping it keeps Id out of both the
            // moved block and the foreach.
            dColumnHeaderItemFejleszto.Remove("Id");

            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemFejleszto["Dátum idő"]);
            // Each moved key is removed right away, so the foreach does not Add it a second time
            // and throw ArgumentException.
            dColumnHeaderItemFejleszto.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemFejleszto["Log tipus"]);
            dColumnHeaderItemFejleszto.Remove("Log tipus");
            // File sorszám and Index exist only in this layer. Their names must not collide with
            // any copied Fejleszto column.
            var column = new ColumnHeaderItem("File sorszám", "", "FileSorszam") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Index", "", "Index") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);

            // Copies the 26 Fejleszto columns left after the three removals.
            foreach (var item in dColumnHeaderItemFejleszto)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // Makes Log tipus non-filterable only in this widest set. The instance is the one the
            // base method created in this call.
            dColumnHeaderItem["Log tipus"].IsFilterable = false;

            // Returns 30 entries for the current definitions.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Adds Infopult diagnostic columns around the base set. Id, Dátum idő and Log tipus go
        /// first, then seven status, error and alarm columns, then the other 15 base columns, and
        /// finally four trailing columns, 29 entries in all.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> InfopultDBNaploRekordListColumnHeaderItemFejleszto()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // A fresh base dictionary that loses the three moved keys before the foreach copies
            // the rest.
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItemStandard = InfopultDBNaploRekordListColumnHeaderItem();

            // The base must contain Id, or this indexer throws KeyNotFoundException.
            dColumnHeaderItem.Add("Id", dColumnHeaderItemStandard["Id"]);
            dColumnHeaderItemStandard.Remove("Id");

            ////Id után

            dColumnHeaderItem.Add("Dátum idő", dColumnHeaderItemStandard["Dátum idő"]);
            // Removing Dátum idő and then Log tipus right after their copies stops the foreach
            // from adding them again.
            dColumnHeaderItemStandard.Remove("Dátum idő");
            dColumnHeaderItem.Add("Log tipus", dColumnHeaderItemStandard["Log tipus"]);
            dColumnHeaderItemStandard.Remove("Log tipus");
            // Two hex-string bit columns and three centre-aligned error flags follow the moved
            // columns.
            var column = new ColumnHeaderItem("Állapot bitek", "", "AllapotHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Hiba bitek", "", "HibaHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("RTC hiba", "", "IsRTCHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("EPROM hiba", "", "IsEPROMHiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("RS485 hiba", "", "IsRS485Hiba") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Riasztas bitek", "", "RiasztasHexString") { HorizontalAlignment = HorizontalAlignment.Right };
            dColumnHeaderItem.Add(column.Nev, column);
            // Fék riasztás is the only single alarm flag in this family. It follows the Riasztas
            // bitek hex column.
            column = new ColumnHeaderItem("Fék riasztás", "", "IsFekRiasztas") { HorizontalAlignment = HorizontalAlignment.Center };
            dColumnHeaderItem.Add(column.Nev, column);

            // Appends the 15 remaining base columns, from Kikapcsolva to Kártya szabvány (neve).
            foreach (var item in dColumnHeaderItemStandard)
            {
                dColumnHeaderItem.Add(item.Key, item.Value);
            }

            // The same four trailing columns as the other Fejleszto methods. All are explicitly
            // non-chartable, and the last two are left-aligned.
            column = new ColumnHeaderItem("Parancs rekord Id", "", "ParancsRekordId") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Inicializálás file sorszám", "", "InicializalasFileSorszam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            ////konvertalt mezok
            column = new ColumnHeaderItem("Dátum idő pontosítás", "", "DatumIdoPontositasString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Adat (hex)", "", "AdatString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);


            // Returns 29 entries: 3 moved, 7 diagnostic, 15 remaining base columns and 4 trailing
            // columns.
            return dColumnHeaderItem;
        }

        /// <summary>
        /// Creates the 18 base Infopult columns. Beyond the three shared leading columns it holds
        /// state flags, menu and button values, and chartable analog, converted-litre and speed
        /// columns, followed by the two card columns.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> InfopultDBNaploRekordListColumnHeaderItem()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            var column = new ColumnHeaderItem("Id", "ID", "Id") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Dátum idő", "DATUM_IDO", "DatumIdoString", ColumnHeaderItemType.DateTime) { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // Passes 24 to GetEszkozOsszesLogTipus, which sets this family's list of selectable
            // log types.
            column = new ColumnHeaderItem("Log tipus", "LOG_TIPUS", "LogTipusString", ColumnHeaderItemType.Enum, Devices.LogType.GetEszkozOsszesLogTipus(24)) { IsChartable = false };
            // Needs a non-null MultiSelectComboBox on the Enum-typed column; otherwise it throws
            // NullReferenceException. It allows selecting multiple log types.
            column.MultiSelectComboBox.SelectionMode = SelectionMode.Multiple;
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kikapcsolva", "", "IsBekapcsolva") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Relé", "", "IsRele") { HorizontalAlignment = HorizontalAlignment.Center, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // Menu1, Menu2 and Gomb are right-aligned and excluded from charts.
            column = new ColumnHeaderItem("Menu1", "", "Menu1") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Menu2", "", "Menu2") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Gomb", "", "Gomb") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            // The analog columns bind to MMLiter...Analog properties and are explicitly chartable.
            // Analog2, Analog3, Fordulatszám and Fordulatszám konvertált all use Brushes.Blue.
            column = new ColumnHeaderItem("Analog1", "", "MMLiter1Analog") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Black };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Analog2", "", "MMLiter2Analog") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Analog3", "", "MMLiter3Analog") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            // The three converted-litre columns are the only columns in the file that set
            // IsOnChart to true. Liter2 and Liter3 share DarkGreen.
            column = new ColumnHeaderItem("Liter1 konvertált", "", "MMLiter1Konvertalt") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, IsOnChart = true, ChartColor = Brushes.Red };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Liter2 konvertált", "", "MMLiter2Konvertalt") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, IsOnChart = true, ChartColor = Brushes.DarkGreen };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Liter3 konvertált", "", "MMLiter3Konvertalt") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, IsOnChart = true, ChartColor = Brushes.DarkGreen };
            dColumnHeaderItem.Add(column.Nev, column);
            // Fordulatszám and its converted value are chartable, like the analog columns, with
            // the same Blue brush.
            column = new ColumnHeaderItem("Fordulatszám", "", "MMFordulatAnalog") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Fordulatszám konvertált", "", "MMFordulatKonvertalt") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = true, ChartColor = Brushes.Blue };
            dColumnHeaderItem.Add(column.Nev, column);
            // The card columns close the base set. Kártya szám is right-aligned; the standard name
            // is left at its default alignment.
            column = new ColumnHeaderItem("Kártya szám", "", "KartyaSzam") { HorizontalAlignment = HorizontalAlignment.Right, IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szabvány (neve)", "", "KartyaSzabvanyString") { IsChartable = false };
            dColumnHeaderItem.Add(column.Nev, column);

            // Returns 18 entries. Id, Dátum idő and Log tipus must stay present for the Fejleszto
            // layer.
            return dColumnHeaderItem;
        }

        #endregion

        #region DBImport Vendeg Kartya

        /// <summary>
        /// Creates the five columns of the guest-card import list: Sorszám, person, person group,
        /// card number and card standard as text. It is not part of any device-family chain and
        /// sets no alignment, type or chart properties, so every column uses the ColumnHeaderItem
        /// defaults.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> DBImportVendegKartyaListColumnHeaderItem()
        {
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
            // Sorszám appears only in this list view; the export variant below leaves it out.
            var column = new ColumnHeaderItem("Sorszám", "", "Sorszam");
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Személy", "", "VendegNev");
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Személy csoport", "", "VendegCsoportNev");
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szám", "", "Szam");
            dColumnHeaderItem.Add(column.Nev, column);
            // The display list shows the card standard through SzabvanyString, whereas the export
            // variant binds the raw Szabvany property.
            column = new ColumnHeaderItem("Kártya szabvány szövegesen", "", "SzabvanyString");
            dColumnHeaderItem.Add(column.Nev, column);

            return dColumnHeaderItem;
        }

        /// <summary>
        /// Builds the four-column version of the guest-card list used for export. It drops Sorszám
        /// and replaces the text card-standard column with Kártya szabvány bound to Szabvany. The
        /// person, group and card-number columns are defined the same way as in the list method.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> DBImportVendegKartyaListColumnHeaderItemForExport()
        {
            // A new dictionary on every call. The export set shares no ColumnHeaderItem instances
            // with the list set.
            Dictionary<string, ColumnHeaderItem> dColumnHeaderItem = new Dictionary<string,ColumnHeaderItem>();
            var column = new ColumnHeaderItem("Személy", "", "VendegNev");
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Személy csoport", "", "VendegCsoportNev");
            dColumnHeaderItem.Add(column.Nev, column);
            column = new ColumnHeaderItem("Kártya szám", "", "Szam");
            dColumnHeaderItem.Add(column.Nev, column);
            // The key here is Kártya szabvány, not Kártya szabvány szövegesen. Code that looks
            // columns up by Nev has to use the key matching the chosen variant.
            column = new ColumnHeaderItem("Kártya szabvány", "", "Szabvany");
            dColumnHeaderItem.Add(column.Nev, column);
            // Returns four entries: Személy, Személy csoport, Kártya szám and Kártya szabvány.
            return dColumnHeaderItem;
        }

        #endregion


    }
}
