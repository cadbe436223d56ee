/*
 * Holds one device log record for the log grid and chart, built either from a database row or from
 * a decoded log packet. Both paths fill ListAdat with one display value per log data item. The
 * static column builders bind each grid column to ListAdat by position, so the list order must
 * follow the data indexes. The object-typed properties are filled separately, one column at a
 * time, by the SetXFromRow methods. The log type text comes from LogTipus through
 * _setLogTipusString, which is called after LogTipus is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Localization;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.Kullancs
{
	public class KullancsDBNaploRekord : DBNaploRekord
	{
		public object Hiba { get; set; }

		/// <summary>
		/// Formats Hiba as upper-case hex with at least two digits, so 10 gives "0A", 300 gives
		/// "12C" and -1 gives "FFFF"; a null Hiba gives an empty string. The cast unboxes, so Hiba
		/// must hold a boxed short, and any other boxed type throws InvalidCastException.
		/// </summary>
		public object HibaHexString
		{
			get
			{
				return Hiba != null ? ((short)Hiba).ToString("X2") : "";
			}
		}

		public object AkkuSzintSzazalek { get; set; }
		public object IsTap { get; set; }

		public object GSMTerero { get; set; }
		public object IsGSMBekapcsolva { get; set; }
		public object IsGSMKapcsolat { get; set; }
		public object IsGPRSKapcsolat { get; set; }

		public object Sebesseg { get; set; }
		public object Gyorsulas { get; set; }
		public object GyorsulasMegszakitas { get; set; }
		
		public object IsGPSValos { get; set; }
		
		public object GPSSebesseg { get; set; }
		public object GPSMuholdakSzama { get; set; }
		public object GPSSzelesseg { get; set; }
		public object GPSHosszusag { get; set; }

		public object Homerseklet { get; set; }

		/// <summary>
		/// Grid columns read entry i through the binding path ListAdat[i].ErtekString, so position
		/// i must hold the value of the data item with index i.
		/// </summary>
		public List<DBNaploAdat> ListAdat { get; set; }


		public KullancsDBNaploRekord()
		{
			ListAdat = new List<DBNaploAdat>();
		}

		public KullancsDBNaploRekord(DataRow dr) : base(dr)
		{

		}

		/// <summary>
		/// Reads each data item's column from the row as text, with an empty string as the default.
		/// A missing or empty value skips every parse, and non-numeric text makes Double.Parse
		/// throw. View items and chart elements sit at d.Index + 8, so data index 0 uses view item
		/// 8 and chart element 8, and each charted value is added under this record's DatumIdo.
		/// </summary>
		public KullancsDBNaploRekord(DataRow dr, DataList dataList, View view, Dictionary<int, ChartElement> dictCE,bool isShowOnChart=false):base(dr)
		{
			ListAdat = new List<DBNaploAdat>();

			foreach(AData d in dataList.DictDatas)
			{
				DBNaploAdat dBNaploAdat = new DBNaploAdat();
				dBNaploAdat.ErtekString = DataRowValue.GetRowValue(dr, d.GetName(), "");
				if (d.DataCommunicationType == (byte)DataDatabaseCommunicationType.Szorzo100000)
				{
					if (!string.IsNullOrEmpty(dBNaploAdat.ErtekString))
					{
						dBNaploAdat.Ertek = Double.Parse(dBNaploAdat.ErtekString);
					}
				}

				if(isShowOnChart)
				{
					if (view.ListViewItem[d.Index+8].IsOnChart)
					{
						if (!string.IsNullOrEmpty(dBNaploAdat.ErtekString))
						{
							dBNaploAdat.Ertek = double.Parse(dBNaploAdat.ErtekString);
							dictCE[d.Index+8].Add(DatumIdo, dBNaploAdat.Ertek);
						}
					}
				}
				// For these two kinds the raw number in ErtekString is replaced by the display
				// text that GetDataValueTypesString builds from the item and the parsed value,
				// while Ertek keeps the number.
				if (d.DataCommunicationType==(byte)DataDatabaseCommunicationType.BoolFromInt || d.DataCommunicationType==(byte)DataDatabaseCommunicationType.Szorzo0_1)
				{
					if (!string.IsNullOrEmpty(dBNaploAdat.ErtekString))
					{
						dBNaploAdat.Ertek = Double.Parse(dBNaploAdat.ErtekString);
						dBNaploAdat.ErtekString = AData.GetDataValueTypesString(d, dBNaploAdat.Ertek);
					}
				}
				ListAdat.Add(dBNaploAdat);
			}
		}

		/// <summary>
		/// this() starts an empty ListAdat, and the log type decides which payload type ILog is
		/// read as. Status-family types give 15 entries, STATUS_EXTENDED adds temperature as entry
		/// 16, and STATUS_EXTENDED_2 adds temperature and battery voltage for 17. DEBUG fills only
		/// AdatString, RESET and FACTORY fill only ParancsRekordId, and any other type leaves
		/// ListAdat empty.
		/// </summary>
		public KullancsDBNaploRekord(BaseLogPacket blp) : this()
		{
			DatumIdo = blp.DTDatumIdo;
			LogTipus = blp.LogTipus;
			_setLogTipusString();

			switch (LogTipus)
			{
				case KullancsLogType.STATUS:
				case KullancsLogType.TERULETFIGYELES_BE:
				case KullancsLogType.TERULETFIGYELES_KI:
				case KullancsLogType.HIBA_TERULET:
				case KullancsLogType.HIBA_TERULET_OK:
					KullancsStatusBasePacket ksbp = blp.ILog as KullancsStatusBasePacket;
					ListAdat = new List<DBNaploAdat>();
					_fromStatusBase(ksbp);
					break;

				case KullancsLogType.STATUS_EXTENDED:
					KullancsStatusBaseExtendedPacket ksbep = blp.ILog as KullancsStatusBaseExtendedPacket;
					ListAdat = new List<DBNaploAdat>();
					_fromStatusBase(ksbep);
					DBNaploAdat dBNaploAdat = new DBNaploAdat();
					dBNaploAdat.ErtekString = ksbep.Homerseklet.ToString();
					ListAdat.Add(dBNaploAdat);
					break;
				case KullancsLogType.STATUS_EXTENDED_2:
					KullancsStatusBaseExtended2Packet ksbe2p = blp.ILog as KullancsStatusBaseExtended2Packet;
					ListAdat = new List<DBNaploAdat>();
					_fromStatusBase(ksbe2p);
					// dBNaploAdat was declared in the previous case section; a C# switch block is
					// a single scope, so it is reused here without a new declaration.
					dBNaploAdat = new DBNaploAdat();
					dBNaploAdat.ErtekString = ksbe2p.Homerseklet.ToString();
					ListAdat.Add(dBNaploAdat);
					dBNaploAdat = new DBNaploAdat();
					dBNaploAdat.ErtekString = ksbe2p.ElektromosAkkuFeszultseg.ToString();
					ListAdat.Add(dBNaploAdat);
					break;
				case KullancsLogType.DEBUG:
					DebugPacket dbp = blp.ILog as DebugPacket;
					AdatString = dbp.UzenetString;
					break;
				case KullancsLogType.RESET:
				case KullancsLogType.FACTORY:
					PacketResetLog prl = blp.ILog as PacketResetLog;
					ParancsRekordId = prl.RekordId;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Appends the 15 status values as text in a fixed order: error, battery, power, GSM
		/// signal, GSM on, GSM link, GPRS link, speed, acceleration, acceleration interrupt, GPS
		/// valid, latitude, longitude, satellite count and GPS speed. Changing this order changes
		/// which grid column each value appears in.
		/// </summary>
		private void _fromStatusBase(KullancsStatusBasePacket ksbp)
		{
			DBNaploAdat dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.ErrorString;
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.AkkumulatorSzintSzazalek.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.Tap.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GSMTereroSzazalek.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GSMPowerOn.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GSMConnectionActive.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPRSConnectionActive.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.Sebesseg.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.Gyorsulas.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GyorsulasMegszakitas.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPSPacket.Valos.ToString() ;
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPSPacket.Szelesseg.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPSPacket.Hosszusag.ToString();
			ListAdat.Add(dBNaploAdat);

			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPSPacket.MuholdakSzama.ToString();
			ListAdat.Add(dBNaploAdat);


			dBNaploAdat = new DBNaploAdat();
			dBNaploAdat.ErtekString = ksbp.GPSPacket.Sebesseg.ToString();
			ListAdat.Add(dBNaploAdat);
		}

		#region set field from row

		/// <summary>
		/// HIBA_BYTE is read with a (short)0 default, which matches the short that HibaHexString
		/// unboxes. Flag columns below default to false, and numeric columns are kept as raw
		/// objects.
		/// </summary>
		public void SetHibaFromRow(DataRow dr)
		{
			Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
		}
		public void SetAkkuSzintSzazalekFromRow(DataRow dr)
		{
			AkkuSzintSzazalek = DataRowValue.GetObjectRowValue(dr, "AKKU_SZINT_SZAZALEK");
		}
		public void SetIsTapFromRow(DataRow dr)
		{
			IsTap = DataRowValue.GetBoolRowValueFromInt(dr, "TAP", false);
		}


		public void SetGSMTereroFromRow(DataRow dr)
		{
			GSMTerero = DataRowValue.GetObjectRowValue(dr, "GSM_TERERO");
		}
		public void SetIsGSMSBekapcsolvaFromRow(DataRow dr)
		{
			IsGSMBekapcsolva = DataRowValue.GetBoolRowValueFromInt(dr, "GSM_BEKAPCSOLVA", false);
		}
		public void SetIsGSMKapcsolatFromRow(DataRow dr)
		{
			IsGSMKapcsolat = DataRowValue.GetBoolRowValueFromInt(dr, "GSM_KAPCSOLAT_AKTIV", false);
		}
		public void SetIsGPRSKapcsolatFromRow(DataRow dr)
		{
			IsGPRSKapcsolat = DataRowValue.GetBoolRowValueFromInt(dr, "GPRS_KAPCSOLAT_AKTIV", false);
		}


		public void SetSebessegFromRow(DataRow dr)
		{
			Sebesseg = DataRowValue.GetObjectRowValue(dr, "SEBESSEG");
		}
		public void SetGyorsulasFromRow(DataRow dr)
		{
			Gyorsulas = DataRowValue.GetObjectRowValue(dr, "GYORSULAS");
		}
		public void SetGyorsulasMegszakitasFromRow(DataRow dr)
		{
			GyorsulasMegszakitas = DataRowValue.GetObjectRowValue(dr, "GYORSULAS_MEGSZAKITAS");
		}


		public void SetIsGPSValosFromRow(DataRow dr)
		{
			IsGPSValos = DataRowValue.GetBoolRowValueFromInt(dr, "GPS_VALOS", false);
		}
		public void SetGPSSebessegFromRow(DataRow dr)
		{
			GPSSebesseg = DataRowValue.GetObjectRowValue(dr, "GPS_SEBESSEG");
		}
		public void SetGPSMuholdakSzamaFromRow(DataRow dr)
		{
			GPSMuholdakSzama = DataRowValue.GetObjectRowValue(dr, "GPS_MUHOLDAK_SZAMA");
		}
		public void SetGPSSzelessegFromRow(DataRow dr)
		{
			GPSSzelesseg = DataRowValue.GetObjectRowValue(dr, "GPS_SZELESSEG");
		}
		public void SetGPSHosszusagFromRow(DataRow dr)
		{
			GPSHosszusag = DataRowValue.GetObjectRowValue(dr, "GPS_HOSSZUSAG");
		}


		public void SetHomersekletFromRow(DataRow dr)
		{
			Homerseklet = DataRowValue.GetObjectRowValue(dr, "HOMERSEKLET");
		}

		/// <summary>
		/// Parses LOG_TIPUS from its text form, so non-numeric text or a value outside 0–255 makes
		/// byte.Parse throw. The type text is then refreshed to match the new value.
		/// </summary>
		public override void SetLogTipusFromRow(DataRow dr)
		{
			byte logTipus = byte.Parse(dr["LOG_TIPUS"].ToString());
			LogTipus = logTipus;
			_setLogTipusString();
		}

		/// <summary>
		/// Uses the known name for the log type if DictLogTypeWithStructures has one, and otherwise
		/// falls back to the record's own ToString() text.
		/// </summary>
		private void _setLogTipusString()
		{
			if (KullancsLogType.DictLogTypeWithStructures.ContainsKey((byte)LogTipus))
				LogTipusString = KullancsLogType.DictLogTypeWithStructures[(byte)LogTipus];
			else
				LogTipusString = ToString();
		}
		#endregion
		/// <summary>
		/// Starts from the base columns and adds one column per data item. Each column is headed by
		/// the item's edited name and bound to its ListAdat position, so index 3 binds
		/// ListAdat[3].ErtekString. Dictionary.Add throws if two columns share a Nev.
		/// </summary>
		public static Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem(DataList dataList)
		{
			Dictionary<string, ColumnHeaderItem> dictColumnHeaderItem = DBNaploRekord.ListColumnHeaderItem(2);
			foreach (AData d in dataList.DictDatas)
			{
				ColumnHeaderItem chi = new ColumnHeaderItem(d.EditedName, "", String.Format("ListAdat[{0}].ErtekString", d.Index));
				chi.HeaderNev = d.EditedName;
				dictColumnHeaderItem.Add(chi.Nev, chi);
			}
			return dictColumnHeaderItem;
		}

		/// <summary>
		/// Builds the columns for the log-file view in display order: date-time and log type first,
		/// then the file sequence and index columns, then the remaining columns, and the command
		/// record id last. Remove on a missing key only returns false, but the indexer reads of
		/// "Dátum idő" and "Log tipus" throw if the base set lacks them.
		/// </summary>
		public static Dictionary<string, ColumnHeaderItem> ListColumnHeaderItemNaploFile(DataList dataList)
		{
			Dictionary<string, ColumnHeaderItem> dictColumnHeaderItem = new Dictionary<string, ColumnHeaderItem>();
			Dictionary<string, ColumnHeaderItem> dictAll = ListColumnHeaderItem(dataList);
			dictAll.Remove("Eszköz");
			dictAll.Remove("Adat");
			dictAll.Remove("Sorszám");
			dictAll.Remove("Napló file id");
			dictAll.Remove("ReadIndex");
			dictAll.Remove("Id");

			dictColumnHeaderItem.Add("Dátum idő", dictAll["Dátum idő"]);
			dictAll.Remove("Dátum idő");

			dictColumnHeaderItem.Add("Log tipus", dictAll["Log tipus"]);
			dictAll.Remove("Log tipus");

			ColumnHeaderItem chi = new ColumnHeaderItem("File sorszám","","FileSorszam");
			chi.HorizontalAlignment = HorizontalAlignment.Right;
			dictColumnHeaderItem.Add(chi.Nev, chi);

			chi = new ColumnHeaderItem("Index", "", "Index");
			chi.HorizontalAlignment = HorizontalAlignment.Right;
			dictColumnHeaderItem.Add(chi.Nev, chi);

			foreach (KeyValuePair<string, ColumnHeaderItem> kvp in dictAll)
			{
				dictColumnHeaderItem.Add(kvp.Key, kvp.Value);
			}

			chi = new ColumnHeaderItem("Parancs rekord Id","","ParancsRekordId");
			chi.HorizontalAlignment = HorizontalAlignment.Right;
			chi.IsChartable = false;
			dictColumnHeaderItem.Add(chi.Nev, chi);

			dictColumnHeaderItem["Log tipus"].IsFilterable = false;

			return dictColumnHeaderItem;
		}


		/// <summary>
		/// Adds the log type name after the base values, followed by each ListAdat text in list
		/// order.
		/// </summary>
		public override List<string> ListProperties()
		{
			List<string> listRow = base.ListProperties();
			listRow.Add(LogTipusString);
			foreach (DBNaploAdat naploAdat in ListAdat)
			{
				listRow.Add(naploAdat.ErtekString);
			}
			
			return listRow;
		}
	}
}
