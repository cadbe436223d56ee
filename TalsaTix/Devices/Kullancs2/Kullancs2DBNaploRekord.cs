/*
 * Holds one device log row read from the database and turns each column named by a DataList item
 * into a DBNaploAdat with a text value and a numeric value. The number is parsed only for GPS
 * data, for digital input and output data, or when charting is requested. Values marked for
 * charting are also pushed into chart elements. The accessors read fixed positions in the list,
 * and ListColumnHeaderItem builds grid columns that bind to ListAdat[i].ErtekString.
 */
using System.Collections.Generic;
using System;
using TalsaTix.Database;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using System.Data.OleDb;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.Kullancs2
{
    public class Kullancs2DBNaploRekord : DBNaploRekord
    {
        /// <summary>
        /// These are positions in ListAdat, which follows the enumeration order of
        /// dataList.DictDatas; GetAdat returns 0 for any position beyond the end of the list.
        /// </summary>
        private const int TAP_INDEX = 0;
        private const int GPS_VALOS_INDEX = 21;
        private const int GPS_SZELESSEG_INDEX = 24;
        private const int GPS_HOSSZUSAG_INDEX = 25;

        private List<DBNaploAdat> _listAdat;


        public Kullancs2DBNaploRekord()
        {
            _listAdat = new List<DBNaploAdat>();
        }

        public Kullancs2DBNaploRekord(DataRow dr)
            :base(dr)
        { }

        public Kullancs2DBNaploRekord(DataRow dr, DataList dataList, TalsaTix.DatabaseManager.Entities.View view = null, Dictionary<int, ChartElement> dictCE = null, bool isShowOnChart = false)
            : base(dr)
        {
            _listAdat = new List<DBNaploAdat>();
            // Adds one DBNaploAdat per data item, in enumeration order; the row value is read by
            // the item's name, with "" passed as the default.
            foreach (AData data in dataList.DictDatas)
            {
                DBNaploAdat naploAdat = new DBNaploAdat();
                naploAdat.ErtekString = DataRowValue.GetRowValue(dr, data.GetName(), "");
                if (data.DataCommunicationType == 9) // GPS
                {
                    if (!string.IsNullOrEmpty(naploAdat.ErtekString))
                    {
                        naploAdat.Ertek = double.Parse(naploAdat.ErtekString);
                    }
                }
                if (isShowOnChart)
                {
                    // View items and chart elements are both keyed by data.Index + 8, so data with
                    // Index 3 uses view item 11 and dictCE[11]; the value is charted against this
                    // record's DatumIdo.
                    if (view != null && view.ListViewItem[data.Index + 8].IsOnChart)
                    {

                        if (!string.IsNullOrEmpty(naploAdat.ErtekString))
                        {
                            // double.Parse uses the current culture and throws on text that is not
                            // a number.
                            naploAdat.Ertek = double.Parse(naploAdat.ErtekString);
                            if (dictCE != null)
                                dictCE[data.Index + 8].Add(DatumIdo, naploAdat.Ertek);
                        }

                    }
                }
                if (data.DataCommunicationType == 4 || data.DataCommunicationType == 5) // Digitális bemenet, kimenet
                {
                    if (!string.IsNullOrEmpty(naploAdat.ErtekString))
                    {
                        naploAdat.Ertek = double.Parse(naploAdat.ErtekString);
                        // For digital input and output, the numeric value is kept in Ertek while
                        // the displayed text is replaced by its value-type label.
                        naploAdat.ErtekString = AData.GetDataValueTypesString(data, naploAdat.Ertek);
                    }
                }
                _listAdat.Add(naploAdat);
            }
        }

        public List<DBNaploAdat> ListAdat
        {
            get { return _listAdat; }
            set
            {
                if (_listAdat != value)
                {
                    _listAdat = value;
                    OnPropertyChanged("ListAdat");
                }
            }
        }

        public override void SetLogTipusFromRow(DataRow dr)
        {
            // The column is parsed through its text, so a non-numeric value or one outside 0–255
            // throws; codes missing from the dictionary fall back to the number itself as
            // LogTipusString.
            byte logTipus = byte.Parse(dr["LOG_TIPUS"].ToString());

            LogTipus = logTipus;
            if (Kullancs2LogType.DictLogTypeWithStructures.ContainsKey(logTipus)) LogTipusString = Kullancs2LogType.DictLogTypeWithStructures[logTipus];
            else LogTipusString = logTipus.ToString();
        }

        public double GetAdat(int index)
        {
            if (_listAdat.Count > index)
                return _listAdat[index].Ertek;
            else
                return 0;
        }

        public double GetTap()
        {
            return GetAdat(TAP_INDEX);
        }

        public double GetGPSValos()
        {
            return GetAdat(GPS_VALOS_INDEX);
        }

        public double GetSzelesseg()
        {
            return GetAdat(GPS_SZELESSEG_INDEX);
        }

        public double GetHosszusag()
        {
            return GetAdat(GPS_HOSSZUSAG_INDEX);
        }

        public string ToStringAllAdat()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            int i = 0;
            foreach (DBNaploAdat adat in _listAdat)
            {
                // Example: the values "12" and "" give "Adat0: 12;Adat1: ;".
                result.Append(string.Format("Adat{0}: {1};", i++, adat.ErtekString));
            }
            return result.ToString();
        }

        public static Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem(DataList dataList)
        {
            Dictionary<string, ColumnHeaderItem> result = DBNaploRekord.ListColumnHeaderItem(4);

            foreach (AData data in dataList.DictDatas)
            {
                // The binding path uses data.Index, so it points at the right entry only when
                // Index equals the item's position in DictDatas order; a repeated Nev makes Add
                // throw.
                ColumnHeaderItem item = new ColumnHeaderItem(data.EditedName, "", string.Format("ListAdat[{0}].ErtekString", data.Index));
                item.HeaderNev = data.EditedName;
                result.Add(item.Nev, item);
            }

            return result;
        }

        public override List<string> ListProperties()
        {
            List<string> result = base.ListProperties();
            // Appends the log type text after the base properties, then every value string in list
            // order.
            result.Add(LogTipusString);
            foreach (DBNaploAdat adat in _listAdat)
            {
                result.Add(adat.ErtekString);
            }
            return result;
        }

    }
}
