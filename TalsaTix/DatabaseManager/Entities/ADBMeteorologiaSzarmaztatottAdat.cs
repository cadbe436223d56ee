using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities {

    /// <summary>
    /// Base for the 10-minute, hourly, daily and monthly derived records. Every measured value is a
    /// float, and NaN stands for "no data".
    /// </summary>
    public abstract class ADBMeteorologiaSzarmaztatottAdat : EntityBase {
        /// <summary>
        /// ALLAPOT of a derived-data row once it is made: 2 made from measurements, 3 made for a period
        /// with none (the values the weather station devices write; 0 is a new, empty row).
        /// </summary>
        public enum ALLAPOT
        {
            GENERALVA = 2,
            KESZ = 3,
        }

        #region Konstruktorok

        /// <summary>
        /// EszkozNev starts as an empty string, never null. ToNaN is virtual, so subclass fields
        /// are also set to NaN here before any subclass constructor body runs.
        /// </summary>
        public ADBMeteorologiaSzarmaztatottAdat() {
            EszkozNev = "";
            ToNaN();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so any column read here with a NaN
        /// default still ends up NaN when the row holds no value.
        /// </summary>
        public ADBMeteorologiaSzarmaztatottAdat(DataRow dr)
            : this() {
            Id = DataRowValue.GetRowValue(dr, "ID", 0);
            EszkozId = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", 0u);
            HomersekletAtlag = DataRowValue.GetRowValue(dr, "HOMERSEKLET_ATLAG", float.NaN);
            HomersekletMaximum = DataRowValue.GetRowValue(dr, "HOMERSEKLET_MAXIMUM", float.NaN);
            HomersekletMinimum = DataRowValue.GetRowValue(dr, "HOMERSEKLET_MINIMUM", float.NaN);
            CsapadekSum = DataRowValue.GetRowValue(dr, "CSAPADEK_SUM", float.NaN);
            SzeliranyAtlag = DataRowValue.GetRowValue(dr, "SZELIRANY_ATLAG", float.NaN);
            SzellokesMaximum = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM", float.NaN);
            SzelsebessegAtlag = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG", float.NaN);
            ParatartalomAtlag = DataRowValue.GetRowValue(dr, "PARATARTALOM_ATLAG", float.NaN);
            BesugarzasAtlag = DataRowValue.GetRowValue(dr, "BESUGARZAS_ATLAG", float.NaN);

            TalajhomersekletAtlag = DataRowValue.GetRowValue(dr, "TALAJHOMERSEKLET_ATLAG", float.NaN);
            TalajhomersekletMaximum = DataRowValue.GetRowValue(dr, "TALAJHOMERSEKLET_MAXIMUM", float.NaN);
            TalajhomersekletMinimum = DataRowValue.GetRowValue(dr, "TALAJHOMERSEKLET_MINIMUM", float.NaN);

            Talajnedvesseg1Atlag = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_1_ATLAG", float.NaN);
            Talajnedvesseg1Maximum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_1_MAXIMUM", float.NaN);
            Talajnedvesseg1Minimum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_1_MINIMUM", float.NaN);

            Talajnedvesseg2Atlag = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_2_ATLAG", float.NaN);
            Talajnedvesseg2Maximum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_2_MAXIMUM", float.NaN);
            Talajnedvesseg2Minimum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_2_MINIMUM", float.NaN);

            Talajnedvesseg3Atlag = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_3_ATLAG", float.NaN);
            Talajnedvesseg3Maximum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_3_MAXIMUM", float.NaN);
            Talajnedvesseg3Minimum = DataRowValue.GetRowValue(dr, "TALAJNEDVESSEG_3_MINIMUM", float.NaN);


            LevelnedvessegSum = DataRowValue.GetRowValue(dr, "LEVELNEDVESSEG_SUM", float.NaN);



            // DateTime.MinValue is the fallback when the period bounds are missing from the row.
            KezdoDatumIdo = DataRowValue.GetRowValue(dr, "KEZDO_DATUM_IDO", DateTime.MinValue);
            VegDatumIdo = DataRowValue.GetRowValue(dr, "VEG_DATUM_IDO", DateTime.MinValue);

            Allapot = DataRowValue.GetRowValue(dr, "ALLAPOT", 0);
            AllapotDatumIdo = DataRowValue.GetRowValue(dr, "ALLAPOT_DATUM_IDO", DateTime.MinValue);
        }

        /// <summary>
        /// Az órai értékek számítását végző metódus.
        /// </summary>
        /// <param name="entity">Az órai számított érték entity példánya.</param>
        /// <param name="list">A perces mérési értékek listája.</param>
        public static void SzarmaztatottAdatOraiLetrehozas(DBMeteorologiaSzarmaztatottAdatOrai entity, List<IMeteorologiaMeres> list) {
            // An empty list leaves the entity unchanged. Its fields keep whatever they held, which
            // is NaN straight after construction.
            if (list.Count == 0) {
                return;
            }


            // The list's static type is List<IMeteorologiaMeres>, so this calls the
            // raw-measurement overload, not the one that combines derived records.
            SzarmaztatottAdatLetrehozas(entity, list);

            var msszelsebesseg10 = new FloatSummarizer();
            var msszelsebesseg20 = new FloatSummarizer();
            var msszelsebesseg30 = new FloatSummarizer();
            var msszelsebesseg40 = new FloatSummarizer();
            var msszelsebesseg50 = new FloatSummarizer();
            var msszelsebesseg60 = new FloatSummarizer();
            var levelnedvesseg = new FloatSummarizer();

            // Each reading goes into exactly one of six 10-minute buckets, chosen by the minute of
            // its timestamp. For example, 12:37 falls in the 30–39 bucket and feeds the "40"
            // fields. A bucket with no readings yields NaN.
            foreach (var tmpMeres in list) {
                if (tmpMeres.DatumIdoMeres.Minute < 10) {
                    msszelsebesseg10.Add(tmpMeres.WS_ms);
                }
                else if (tmpMeres.DatumIdoMeres.Minute < 20) {
                    msszelsebesseg20.Add(tmpMeres.WS_ms);
                }
                else if (tmpMeres.DatumIdoMeres.Minute < 30) {
                    msszelsebesseg30.Add(tmpMeres.WS_ms);
                }
                else if (tmpMeres.DatumIdoMeres.Minute < 40) {
                    msszelsebesseg40.Add(tmpMeres.WS_ms);
                }
                else if (tmpMeres.DatumIdoMeres.Minute < 50) {
                    msszelsebesseg50.Add(tmpMeres.WS_ms);
                }
                else if (tmpMeres.DatumIdoMeres.Minute < 60) {
                    // Minute is always 0–59, so this branch catches every remaining reading. The
                    // else-if order matters: each test relies on the earlier ones having failed.
                    msszelsebesseg60.Add(tmpMeres.WS_ms);
                }


                // Leaf wetness is summed over every reading in the hour, whatever its minute.
                levelnedvesseg.Add(tmpMeres.LWMWet);
            }

            entity.SzelsebessegAtlag10 = msszelsebesseg10.Avg;
            entity.SzelsebessegAtlag20 = msszelsebesseg20.Avg;
            entity.SzelsebessegAtlag30 = msszelsebesseg30.Avg;
            entity.SzelsebessegAtlag40 = msszelsebesseg40.Avg;
            entity.SzelsebessegAtlag50 = msszelsebesseg50.Avg;
            entity.SzelsebessegAtlag60 = msszelsebesseg60.Avg;

            // The gust maximum per bucket is the largest single wind-speed reading in that bucket,
            // not a separate gust sensor.
            entity.SzellokesMaximum10 = msszelsebesseg10.Max;
            entity.SzellokesMaximum20 = msszelsebesseg20.Max;
            entity.SzellokesMaximum30 = msszelsebesseg30.Max;
            entity.SzellokesMaximum40 = msszelsebesseg40.Max;
            entity.SzellokesMaximum50 = msszelsebesseg50.Max;
            entity.SzellokesMaximum60 = msszelsebesseg60.Max;


            entity.LevelnedvessegSum = levelnedvesseg.Sum;
        }

        /// <summary>
        /// A 10 perces értékek számítását végző metódus
        /// </summary>
        /// <param name="entity">A 10 perces számított érték entity példánya.</param>
        /// <param name="list">A perces mérési értékek listája.</param>
        public static void SzarmaztatottAdat10PercLetrehozas(DBMeteorologiaSzarmaztatottAdat10Perc entity, List<IMeteorologiaMeres> list) {
            // Same empty-list rule as the hourly method: the entity is left unchanged.
            if (list.Count == 0) {
                return;
            }
            // Raw readings go through the same overload as the hourly path, so the 10-minute and
            // hourly base fields are computed the same way.
            SzarmaztatottAdatLetrehozas(entity, list);
            var levelnedvesseg = new FloatSummarizer();
            foreach (var tmpMeres in list) {
                levelnedvesseg.Add(tmpMeres.LWMWet);

            }

            entity.LevelnedvessegSum = levelnedvesseg.Sum;
        }

        /// <summary>
        /// A napi értékek számítását végző metódus
        /// </summary>
        /// <param name="entity">A napi számított érték entity példánya.</param>
        /// <param name="list">Az órai számított értékek listája.</param>
        public static void SzarmaztatottAdatNapiLetrehozas(DBMeteorologiaSzarmaztatottAdatNapi entity, List<ADBMeteorologiaSzarmaztatottAdat> list) {
            // The input is hourly derived records, so each minimum and maximum here is taken over
            // the hourly minima and maxima.
            if (list.Count == 0) {
                return;
            }
            // The static type is List<ADBMeteorologiaSzarmaztatottAdat>, so this calls the
            // overload that combines derived records.
            SzarmaztatottAdatLetrehozas(entity, list);
            var levelnedvesseg = new FloatSummarizer();

            foreach (var tmpMeres in list) {
                levelnedvesseg.Add(tmpMeres.LevelnedvessegSum);
            }
            // The summed hourly leaf-wetness totals are divided by 60. For example, hourly sums of
            // 30 and 90 give (30+90)/60 = 2. If every input is NaN, the result stays NaN.
            entity.LevelnedvessegSum = levelnedvesseg.Sum / 60;
        }

        /// <summary>
        /// A havi értékek számítását végző metódus
        /// </summary>
        /// <param name="entity">A havi számított érték entity példánya.</param>
        /// <param name="list">A napi számított értékek listája.</param>
        public static void SzarmaztatottAdatHaviLetrehozas(DBMeteorologiaSzarmaztatottAdatHavi entity, List<ADBMeteorologiaSzarmaztatottAdat> list) {
            // The input is daily derived records. Apart from leaf wetness, the arithmetic is the
            // same as the daily level.
            if (list.Count == 0) {
                return;
            }

            SzarmaztatottAdatLetrehozas(entity, list);
            var levelnedvesseg = new FloatSummarizer();

            foreach (var tmpMeres in list) {
                levelnedvesseg.Add(tmpMeres.LevelnedvessegSum);
            }

            // The daily leaf-wetness values were already divided by 60 at the daily level, so
            // they are only summed here.
            entity.LevelnedvessegSum = levelnedvesseg.Sum;
        }

        /// <summary>
        /// Az órai / napi / havi számított értékek számítását végző metódus.
        /// </summary>
        /// <param name="entity">A számított érték entity példánya.</param>
        /// <param name="list">Az órai / napi / havi számított értékeinek listája.</param>
        private static void SzarmaztatottAdatLetrehozas(ADBMeteorologiaSzarmaztatottAdat entity, List<ADBMeteorologiaSzarmaztatottAdat> list) {
            // Shared by the daily and monthly levels. Entity fields are overwritten only when the
            // list is non-empty.
            if (list.Count == 0) {
                return;
            }
            var homersekseletAtlag = new FloatSummarizer();
            var homersekletMin = new FloatSummarizer();
            var homersekletMax = new FloatSummarizer();

            var csapadek = new FloatSummarizer();

            // Wind direction uses a circular mean, so 350° and 10° average to 0° rather than 180°.
            var szelirany = new SzelIranyFloatSummarizer();
            var szeleromersseg = new FloatSummarizer();
            var szelLokesMax = new FloatSummarizer();

            var paratartalom = new FloatSummarizer();

            var besugarzas = new FloatSummarizer();


            var talajhomersaseklet = new FloatSummarizer();
            var talajhomersaseletMin = new FloatSummarizer();
            var talajhomersaseletMax = new FloatSummarizer();

            var talajNewdesseg1 = new FloatSummarizer();
            var talajNewdesseg1Min = new FloatSummarizer();
            var talajNewdesseg1Max = new FloatSummarizer();

            var talajNewdesseg2 = new FloatSummarizer();
            var talajNewdesseg2Min = new FloatSummarizer();
            var talajNewdesseg2Max = new FloatSummarizer();

            var talajNewdesseg3 = new FloatSummarizer();
            var talajNewdesseg3Min = new FloatSummarizer();
            var talajNewdesseg3Max = new FloatSummarizer();

            // NaN inputs are skipped by every summarizer. A NaN in one field never hides valid
            // values from other records.
            foreach (var tmpAdat in list) {
                homersekseletAtlag.Add(tmpAdat.HomersekletAtlag);
                homersekletMin.Add(tmpAdat.HomersekletMinimum);
                homersekletMax.Add(tmpAdat.HomersekletMaximum);

                csapadek.Add(tmpAdat.CsapadekSum);

                szelirany.Add(tmpAdat.SzeliranyAtlag);
                szeleromersseg.Add(tmpAdat.SzelsebessegAtlag);
                szelLokesMax.Add(tmpAdat.SzellokesMaximum);

                paratartalom.Add(tmpAdat.ParatartalomAtlag);

                besugarzas.Add(tmpAdat.BesugarzasAtlag);


                talajhomersaseklet.Add(tmpAdat.TalajhomersekletAtlag);
                talajhomersaseletMax.Add(tmpAdat.TalajhomersekletMaximum);
                talajhomersaseletMin.Add(tmpAdat.TalajhomersekletMinimum);

                talajNewdesseg1.Add(tmpAdat.Talajnedvesseg1Atlag);
                talajNewdesseg1Max.Add(tmpAdat.Talajnedvesseg1Maximum);
                talajNewdesseg1Min.Add(tmpAdat.Talajnedvesseg1Minimum);

                talajNewdesseg2.Add(tmpAdat.Talajnedvesseg2Atlag);
                talajNewdesseg2Max.Add(tmpAdat.Talajnedvesseg2Maximum);
                talajNewdesseg2Min.Add(tmpAdat.Talajnedvesseg2Minimum);

                talajNewdesseg3.Add(tmpAdat.Talajnedvesseg3Atlag);
                talajNewdesseg3Max.Add(tmpAdat.Talajnedvesseg3Maximum);
                talajNewdesseg3Min.Add(tmpAdat.Talajnedvesseg3Minimum);
            }

            // Averages here are averages of the records' averages, with equal weight per record,
            // regardless of how many raw readings each record covered.
            entity.HomersekletAtlag = homersekseletAtlag.Avg;
            entity.HomersekletMaximum = homersekletMax.Max;
            // The minimum comes only from the records' minimum fields and the maximum only from
            // their maximum fields. Swapping the two would narrow the reported range.
            entity.HomersekletMinimum = homersekletMin.Min;

            // Precipitation is added up, not averaged. For example, hourly totals of 0.2 and 0.5
            // give a sum of 0.7.
            entity.CsapadekSum = csapadek.Sum;

            entity.SzeliranyAtlag = szelirany.Avg;
            entity.SzellokesMaximum = szelLokesMax.Max;
            entity.SzelsebessegAtlag = szeleromersseg.Avg;

            entity.ParatartalomAtlag = paratartalom.Avg;

            entity.BesugarzasAtlag = besugarzas.Avg;

            entity.TalajhomersekletAtlag = talajhomersaseklet.Avg;
            entity.TalajhomersekletMaximum = talajhomersaseletMax.Max;
            entity.TalajhomersekletMinimum = talajhomersaseletMin.Min;

            entity.Talajnedvesseg1Atlag = talajNewdesseg1.Avg;
            entity.Talajnedvesseg1Maximum = talajNewdesseg1Max.Max;
            entity.Talajnedvesseg1Minimum = talajNewdesseg1Min.Min;

            entity.Talajnedvesseg2Atlag = talajNewdesseg2.Avg;
            entity.Talajnedvesseg2Maximum = talajNewdesseg2Max.Max;
            entity.Talajnedvesseg2Minimum = talajNewdesseg2Min.Min;

            entity.Talajnedvesseg3Atlag = talajNewdesseg3.Avg;
            entity.Talajnedvesseg3Maximum = talajNewdesseg3Max.Max;
            entity.Talajnedvesseg3Minimum = talajNewdesseg3Min.Min;
        }

        /// <summary>
        /// A perces értékek számítását végző metódus
        /// </summary>
        /// <param name="entity">A perces számított érték entity példánya.</param>
        /// <param name="list">A mérési értékek listája.</param>
        private static void SzarmaztatottAdatLetrehozas(ADBMeteorologiaSzarmaztatottAdat entity, List<IMeteorologiaMeres> list) {
            // Handles raw per-reading measurements, where each reading gives one value per sensor.
            // A single summarizer therefore supplies the average, the minimum and the maximum.
            if (list.Count == 0) {
                return;
            }
            var homersekseletAtlag = new FloatSummarizer();
            var csapadek = new FloatSummarizer();
            var szelirany = new SzelIranyFloatSummarizer();
            var szelsebesseg = new FloatSummarizer();
            var paratartalom = new FloatSummarizer();
            var besugarzas = new FloatSummarizer();

            var talajhomersaseklet = new FloatSummarizer();
            var talajNedvesseg1 = new FloatSummarizer();
            var talajNedvesseg2 = new FloatSummarizer();
            var talajNedvesseg3 = new FloatSummarizer();
            foreach (var tmpMeres in list) {
                homersekseletAtlag.Add(tmpMeres.AirTC);
                csapadek.Add(tmpMeres.Rain_mm);
                // The raw wind direction is passed in degrees. The circular mean converts it to
                // radians.
                szelirany.Add(tmpMeres.WindDir);
                szelsebesseg.Add(tmpMeres.WS_ms);
                paratartalom.Add(tmpMeres.RH);
                besugarzas.Add(tmpMeres.SlrW);

                talajhomersaseklet.Add(tmpMeres.T107_C);
                talajNedvesseg1.Add(tmpMeres.VW_1);
                talajNedvesseg2.Add(tmpMeres.VW_2);
                talajNedvesseg3.Add(tmpMeres.VW_3);
            }

            entity.HomersekletAtlag = homersekseletAtlag.Avg;
            entity.HomersekletMaximum = homersekseletAtlag.Max;
            entity.HomersekletMinimum = homersekseletAtlag.Min;

            entity.CsapadekSum = csapadek.Sum;

            entity.SzeliranyAtlag = szelirany.Avg;
            // The gust maximum at this level is the highest raw wind speed in the list.
            entity.SzellokesMaximum = szelsebesseg.Max;
            entity.SzelsebessegAtlag = szelsebesseg.Avg;

            entity.ParatartalomAtlag = paratartalom.Avg;

            entity.BesugarzasAtlag = besugarzas.Avg;

            entity.TalajhomersekletAtlag = talajhomersaseklet.Avg;
            entity.TalajhomersekletMaximum = talajhomersaseklet.Max;
            entity.TalajhomersekletMinimum = talajhomersaseklet.Min;

            entity.Talajnedvesseg1Atlag = talajNedvesseg1.Avg;
            entity.Talajnedvesseg1Maximum = talajNedvesseg1.Max;
            entity.Talajnedvesseg1Minimum = talajNedvesseg1.Min;

            entity.Talajnedvesseg2Atlag = talajNedvesseg2.Avg;
            entity.Talajnedvesseg2Maximum = talajNedvesseg2.Max;
            entity.Talajnedvesseg2Minimum = talajNedvesseg2.Min;

            entity.Talajnedvesseg3Atlag = talajNedvesseg3.Avg;
            entity.Talajnedvesseg3Maximum = talajNedvesseg3.Max;
            entity.Talajnedvesseg3Minimum = talajNedvesseg3.Min;
        }
        #endregion
        #region Tulajdonságok

        /// <summary>
        /// A tábla ID-ja.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Az eszköz, akirol a mérés történt ID-ja.
        /// </summary>
        public uint EszkozId { get; set; }

        /// <summary>
        /// Az eszköz neve.
        /// </summary>
        public string EszkozNev { get; set; }

        /// <summary>
        /// A mért hőmérséklet átlaga (~levegőhőmérséklet)
        /// </summary>
        public float HomersekletAtlag { get; set; }
        /// <summary>
        /// A mért hőmérséklet maximuma (~levegőhőmérséklet)
        /// </summary>
        public float HomersekletMaximum { get; set; }
        /// <summary>
        /// A mért hőmérséklet Minimuma (~levegőhőmérséklet)
        /// </summary>
        public float HomersekletMinimum { get; set; }
        /// <summary>
        /// A mért csapadékmennyiség összege
        /// </summary>
        public float CsapadekSum { get; set; }
        /// <summary>
        /// A mért szélirány átlaga
        /// </summary>
        public float SzeliranyAtlag { get; set; }
        /// <summary>
        /// A mért szélsebesség maximuma (~szélsebesség)
        /// </summary>
        public float SzellokesMaximum { get; set; }
        /// <summary>
        /// A mért szélsebesség átlaga (~szélerősség)
        /// </summary>
        public float SzelsebessegAtlag { get; set; }
        /// <summary>
        /// A mért levegő páratartalom átlaga
        /// </summary>
        public float ParatartalomAtlag { get; set; }
        /// <summary>
        /// A mért napsugárzási érték átlaga
        /// </summary>
        public float BesugarzasAtlag { get; set; }


        /// <summary>
        /// A mért talajhőmérséklet átlaga
        /// </summary>
        public float TalajhomersekletAtlag { get; set; }
        /// <summary>
        /// A mért talajhőmérséklet Maximuma
        /// </summary>
        public float TalajhomersekletMaximum { get; set; }
        /// <summary>
        /// A mért talajhőmérséklet Minimuma
        /// </summary>
        public float TalajhomersekletMinimum { get; set; }

        /// <summary>
        /// A mért talajnedvesség 1 átlaga
        /// </summary>
        public float Talajnedvesseg1Atlag { get; set; }
        /// <summary>
        /// A mért talajnedvesség 1 Maximuma
        /// </summary>
        public float Talajnedvesseg1Maximum { get; set; }
        /// <summary>
        /// A mért talajnedvesség 1 Minimuma
        /// </summary>
        public float Talajnedvesseg1Minimum { get; set; }

        /// <summary>
        /// A mért talajnedvesség 2 átlaga
        /// </summary>
        public float Talajnedvesseg2Atlag { get; set; }
        /// <summary>
        /// A mért talajnedvesség 2 Maximuma
        /// </summary>
        public float Talajnedvesseg2Maximum { get; set; }
        /// <summary>
        /// A mért talajnedvesség 2 Minimuma
        /// </summary>
        public float Talajnedvesseg2Minimum { get; set; }

        /// <summary>
        /// A mért talajnedvesség 3 átlaga
        /// </summary>
        public float Talajnedvesseg3Atlag { get; set; }
        /// <summary>
        /// A mért talajnedvesség 3 Maximuma
        /// </summary>
        public float Talajnedvesseg3Maximum { get; set; }
        /// <summary>
        /// A mért talajnedvesség 3 Minimuma
        /// </summary>
        public float Talajnedvesseg3Minimum { get; set; }


        /// <summary>
        /// A mért levél-üveg nedvesség összege
        /// </summary>
        public float LevelnedvessegSum { get; set; }



        /// <summary>
        /// Az érték kezdő dátuma.
        /// </summary>
        public DateTime KezdoDatumIdo { get; set; }

        /// <summary>
        /// Időpont string formázva.
        /// </summary>
        public string KezdoDatumIdo10PercString {
            // Formatting uses the current culture's calendar and digits. The 10-minute label keeps
            // the minutes; the coarser labels below drop them.
            get { return KezdoDatumIdo.ToString("yyyy.MM.dd. HH:mm"); }
        }
        /// <summary>
        /// Időpont string formázva.
        /// </summary>
        public string KezdoDatumIdoOraString {
            get { return KezdoDatumIdo.ToString("yyyy.MM.dd. HH"); }
        }

        /// <summary>
        /// Időpont string formázva.
        /// </summary>
        public string KezdoDatumIdoNapString {
            get { return KezdoDatumIdo.ToString("yyyy.MM.dd."); }
        }

        /// <summary>
        /// Időpont string formázva.
        /// </summary>
        public string KezdoDatumIdoHoString {
            get { return KezdoDatumIdo.ToString("yyyy.MM."); }
        }

        /// <summary>
        /// Az érték vég dátuma.
        /// </summary>
        public DateTime VegDatumIdo { get; set; }


        /// <summary>
        /// Rekord szinkronizálási állapot kódja.
        /// </summary>
        public int Allapot { get; set; }


        /// <summary>
        /// Az állapot utolsó változásának a dátrum-idejet találjuk benne.
        /// </summary>
        public DateTime AllapotDatumIdo { get; set; }

        /// <summary>
        /// A verzió száma.
        /// </summary>
        public Int64 Verzio { get; set; }

        /// <summary>
        /// Az rekord létrehozásnak a dátum - ideje.
        /// </summary>
        public DateTime DatumIdo { get; set; }
        #endregion

        #region JSON

        /// <summary>
        /// A gyerekobjektumok is belekerülnek a stringbe.
        /// </summary>
        public string ToStringAll() {
            // Serializes the runtime type, so subclass properties are included. NaN values are
            // written the way Json.NET handles float.NaN.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Minden tagot NaN-ra állít
        /// </summary>
        public virtual void ToNaN() {
            BesugarzasAtlag = float.NaN;
            CsapadekSum = float.NaN;
            HomersekletAtlag = float.NaN;
            HomersekletMaximum = float.NaN;
            HomersekletMinimum = float.NaN;
            ParatartalomAtlag = float.NaN;
            SzeliranyAtlag = float.NaN;
            SzellokesMaximum = float.NaN;
            SzelsebessegAtlag = float.NaN;
            TalajhomersekletAtlag = float.NaN;
            TalajhomersekletMaximum = float.NaN;
            TalajhomersekletMinimum = float.NaN;
            Talajnedvesseg1Atlag = float.NaN;
            Talajnedvesseg1Maximum = float.NaN;
            Talajnedvesseg1Minimum = float.NaN;
            Talajnedvesseg2Atlag = float.NaN;
            Talajnedvesseg2Maximum = float.NaN;
            Talajnedvesseg2Minimum = float.NaN;
            Talajnedvesseg3Atlag = float.NaN;
            Talajnedvesseg3Maximum = float.NaN;
            Talajnedvesseg3Minimum = float.NaN;
            LevelnedvessegSum = float.NaN;
        }


        #endregion        
    }
}
