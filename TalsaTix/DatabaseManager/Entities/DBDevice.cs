/*
 * Represents one device record and moves its values between three forms. DataRow columns come in
 * through the Set...FromRow methods, a fixed-order binary packet goes through ToBytes and
 * FromBytes, and an XML document holds StructureCount plus the data, mode and error lists. Every
 * property setter stores a value only when it differs, then raises OnPropertyChanged, so bindings
 * see only real changes. Refresh copies another instance into this one in place, and Copy builds
 * on it. A static RENDSZER instance with Id 0 and IsSystem set is created before the class is
 * first used.
 */
using System;
using System.Data;
using System.Text;
using TalsaTix.Xml;

using TalsaTix.Interfaces;
using TalsaTix.Communications;
using TalsaTix.Database;

using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
	public class DBDevice : TalsaTix.Classes.EntityBase, IPacket, IRekord
	{
		/// <summary>
		/// Packet length returned by both GetSize and GetSizeFromBytes; FromBytes rejects shorter
		/// arrays and ToBytes uses it as the initial stream capacity.
		/// </summary>
		public const int BaseSize = 40;
		
		public const uint RENDSZER_ESZKOZ_ID = 0;
		/// <summary>
		/// Built once by the static constructor and shared, so changing its properties affects
		/// every place that reads it.
		/// </summary>
		public static DBDevice RENDSZER;
		
		/// <summary>
		/// Runs init before the first instance is created or any static member is read, so RENDSZER
		/// is already set when first read.
		/// </summary>
		static DBDevice()
		{
			init();
		}
		
		#region Variables
		#region Private
		private string _nev;
		private uint _id;
		private byte _cim;
		private uint _gyariSzam;
		private ushort _hardverFoVerzio;
		private byte _hardverAlVerzio;
		private byte _hardverAlAlVerzio;
		private string _hardverString;
		private byte _szoftver;
		private uint _build;
		private string _szoftverString;
		private MicroDateTime _gyartasiIdo;
		private DBEszkozTipus eszkozTipus;
		private DBCsatorna _csatorna;
		private uint _apaId;
		private string _megjegyzes;
		private string _telefonszam;
		private uint _ujraindulasokSzama;
		private uint _kuldottCsomagok;
		private uint _fogadottCsomagok;
		private int _eszkozCsoportId;
		private bool _isDeleted;
		private bool _isSystem;
		private byte _firmwareDownloadingProgress;
		private bool _isFirmwareDownloading;
		private DBZona _zona;
		private long _verzio;
		#endregion
		#region Public
		public HibaItemList HibaItemList { get; set; }

		public DataList DataList { get; set; }
		public ModeList ModeList { get; set; }
		/// <summary>
		/// Read from and written to the STRUCTURE_COUNT attribute of the XML root by LoadFromXml
		/// and SaveToXml.
		/// </summary>
		public int StructureCount { get; set; }
		
		/// <summary> Objektum amin keresztül a technológiai adaytokat lehet lekérdezni. </summary>
		public XmlExtendedDocument XML;
		public EszkozTelepites EszkozTelepites { get; set; }
		#endregion
		#endregion
		
		#region Constructor
		/// <summary>
		/// Calls _init first so the type, channel and lists exist; the DataRow constructor,
		/// FromBytes and Refresh write into these objects rather than replacing them.
		/// </summary>
		public DBDevice()
		{
			_init();
			Zona = new DBZona();
			XML = new XmlExtendedDocument(false);
			this.EszkozTelepites = new EszkozTelepites(this);
			GyartasiIdo = new MicroDateTime();
			HardverString = "";
			SzoftverString = "";
		}
		
		/// <summary>
		/// Loads only the columns read by _init(DataRow); hardware, software, build, manufacture
		/// time, counters, deleted and system flags, zone, XML and VERZIO must be loaded by calling
		/// their own Set...FromRow methods.
		/// </summary>
		public DBDevice(DataRow dr) : this()
		{
			_init(dr);
		}
		#endregion
		
		#region Properties

		/// <summary> Eszköz neve. </summary>
		public string Nev {
			get { return _nev; }
			set {
				if (value != _nev)
				{
					_nev = value;
					OnPropertyChanged("Nev");
				}
			}
		}
		
		/// <summary> Eszköz ID-je. </summary>
		public uint Id
		{
			get { return _id; }
			set
			{
				if (value == _id) {return;}
				_id = value;
				OnPropertyChanged("Id");
				// IdString is computed from _id, so its change is announced together with Id.
				OnPropertyChanged("IdString");
			}
		}
		
		public string IdString {
			// Pads to at least five digits: Id 42 gives E00042, while 123456 gives E123456.
			get { return string.Format("E{0}", _id.ToString("00000"));  }
		}
		
		/// <summary> EGYEDI!! Eszköz címe. </summary>
		public byte Cim {
			get { return _cim; }
			set { if (value != _cim) { _cim = value; OnPropertyChanged("Cim"); } }
		}
		
		/// <summary> EGYEDI!! Eszköz gyári száma. </summary>
		public uint GyariSzam {
			get { return _gyariSzam; }
			set { if (value != _gyariSzam) { _gyariSzam = value; OnPropertyChanged("GyariSzam");} }
		}
		
		///<summary> Eszköz hardver főverziója. </summary>
		public ushort HardverFoVerzio {
			get { return _hardverFoVerzio; }
			set { if (value != _hardverFoVerzio) { _hardverFoVerzio = value; OnPropertyChanged("HardverFoVerzio"); } }
		}
		
		///<summary> Eszköz hardver al-verziója. </summary>
		public byte HardverAlVerzio {
			get { return _hardverAlVerzio; }
			set { if (value != _hardverAlVerzio) { _hardverAlVerzio = value; OnPropertyChanged("HardverAlVerzio"); } }
		}
		
		///<summary> Eszköz hardver al-al-verziója. </summary>
		public byte HardverAlAlVerzio {
			get { return _hardverAlAlVerzio; }
			set { if (value != _hardverAlAlVerzio) { _hardverAlAlVerzio = value; OnPropertyChanged("HardverAlAlVerzio"); } }
		}
		
		public string HardverString {
			get { return _hardverString; }
			set { if (value != _hardverString) { _hardverString = value; OnPropertyChanged("HardverString");} }
		}
		
		///<summary> Eszköz szoftverének főverziója. </summary>
		public byte Szoftver {
			get { return _szoftver; }
			set {
				if (value != _szoftver)
				{
					_szoftver = value;
					// Keeps SzoftverString as major.build in step with both parts; Szoftver 3 and
					// Build 120 give 3.120, and the Build setter rewrites it the same way.
					SzoftverString = string.Format("{0}.{1}", _szoftver, _build);
					OnPropertyChanged("Szoftver");
				}
			}
		}
		
		///<summary> Eszköz szoftverének build verziója. </summary>
		public uint Build {
			get { return _build; }
			set {
				if (value != _build)
				{
					_build = value;
					SzoftverString = string.Format("{0}.{1}", _szoftver, _build);
					OnPropertyChanged("Build");
				}
			}
		}
		
		public string SzoftverString {
			get { return _szoftverString; }
			set { if (value != _szoftverString) { _szoftverString = value; OnPropertyChanged("SzoftverString"); } }
		}
		
		/// <summary> Eszköz gyártási időpontja (engedélyezéskor, szoftverrel). </summary>
		public MicroDateTime GyartasiIdo {
			get { return _gyartasiIdo; }
			set { if (value != _gyartasiIdo) { _gyartasiIdo = value; OnPropertyChanged("GyartasiIdo");} }
		}
		
		private DateTime _dtGyartasiIdo;
		public DateTime DTGyartasiIdo {
			get { return _dtGyartasiIdo; }
			set { if (value != _dtGyartasiIdo) { _dtGyartasiIdo = value; OnPropertyChanged("DTGyartasiIdo"); } }
		}
		
		private DateTime _datumIdo;
		public DateTime DatumIdo {
			get { return _datumIdo; }
			set { if (value != _datumIdo) { _datumIdo = value; OnPropertyChanged("DatumIdo"); } }
		}
		
		/// <summary> Egyes eszköztipusák leírása, és későbbi javításainak nyomkövetése érdekében tároljuk. </summary>
		public DBEszkozTipus EszkozTipus {
			get { return eszkozTipus; }
			set {
				if (value != eszkozTipus)
				{
					eszkozTipus = value;
					OnPropertyChanged("EszkozTipus");
				}
			}
		}
		
		/// <summary> Eszköz csatorna(ID, Név, Direction) </summary>
		public DBCsatorna Csatorna {
			get { return _csatorna; }
			set {
				if (value != _csatorna)
				{
					_csatorna = value;
					OnPropertyChanged("Csatorna");
				}
			}
		}
		
		/// <summary> Hálózathoz tartozó Anya eszköz Id-je. </summary>
		public uint ApaId {
			get { return _apaId; }
			set { if (value != _apaId) { _apaId = value; OnPropertyChanged("ApaId"); } }
		}
		
		/// <summary> Megjegyzés. </summary>
		public string Megjegyzes {
			get { return _megjegyzes; }
			set { if (value != _megjegyzes) { _megjegyzes = value; OnPropertyChanged("Megjegyzes"); }}
		}
		
		public string Telefonszam {
			get { return _telefonszam; }
			set { if (value != _telefonszam) { _telefonszam = value; OnPropertyChanged("Telefonszam"); }}
		}

		/// <summary> Eszköz újraindulásainak száma. </summary>
		public uint UjraindulasokSzama {
			get { return _ujraindulasokSzama; }
			set { if (value != _ujraindulasokSzama) { _ujraindulasokSzama = value; OnPropertyChanged("UjraindulasokSzama"); } }
		}

		/// <summary> Eszköz által küldött csomagok száma. </summary>
		public uint KuldottCsomagok {
			get { return _kuldottCsomagok; }
			set { if (value != _kuldottCsomagok) { _kuldottCsomagok = value; OnPropertyChanged("KuldottCsomagok"); } }
		}
		
		/// <summary> Eszköz által fogadott csomagok száma. </summary>
		public uint FogadottCsomagok {
			get { return _fogadottCsomagok; }
			set { if (value != _fogadottCsomagok) { _fogadottCsomagok = value; OnPropertyChanged("FogadottCsomagok"); } }
		}
		
		/// <summary> Eszköz csoport azonosítója. </summary>
		public int EszkozCsoportId {
			get { return _eszkozCsoportId; }
			set { if (value != _eszkozCsoportId) { _eszkozCsoportId = value; OnPropertyChanged("EszkozCsoportId"); } }
		}
		
		/// <summary> Törölve. </summary>
		public bool IsDeleted {
			get { return _isDeleted; }
			set { if (_isDeleted != value) { _isDeleted = value; OnPropertyChanged("IsDeleted"); } }
		}
		
		/// <summary> Rendszer eszkozök, amik nem deallokálhatóak. </summary>
		public bool IsSystem {
			get { return _isSystem; }
			set { if (_isSystem != value) { _isSystem = value; OnPropertyChanged("IsSystem"); } }
		}
		
		/// <summary> Firmware letöltési folyamat. </summary>
		public byte FirmwareDownloadingProgress {
			get { return _firmwareDownloadingProgress; }
			set {
				if (value != _firmwareDownloadingProgress)
				{
					_firmwareDownloadingProgress = value;
					// Any non-zero progress marks a download as running and zero marks it
					// finished, so the two properties stay consistent when set through this
					// setter.
					if (_firmwareDownloadingProgress > 0) {IsFirmwareDownloading = true;}
					else {IsFirmwareDownloading = false;}
					OnPropertyChanged("FirmwareDownloadingProgress");
				}
			}
		}
		
		/// <summary> Firmware letöltési folyamat. </summary>
		public bool IsFirmwareDownloading {
			get { return _isFirmwareDownloading; }
			set { if (value != _isFirmwareDownloading) { _isFirmwareDownloading = value; OnPropertyChanged("IsFirmwareDownloading"); } }
		}
		
		/// <summary> Eszköz zónája. </summary>
		public DBZona Zona {
			get { return _zona; }
			set { if (value != _zona) { _zona = value; OnPropertyChanged("Zona"); } }
		}
		
		public long Verzio {
			get { return _verzio; }
			set { if (value != _verzio) { _verzio = value; OnPropertyChanged("Verzio"); } }
		}
		
		/// <summary>
		/// Builds a multi-line summary; EszkozTipus must not be null because its Nev is read, and
		/// the manufacture time comes from DTGyartasiIdo, not GyartasiIdo.
		/// </summary>
		public string InfoToolTip {
			get {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Format("Név: {0}", this.Nev));
				sb.AppendLine(string.Format("Id: {0}", this.Id));
				sb.AppendLine(string.Format("Gyári szám: {0}", this.GyariSzam));
				sb.AppendLine(string.Format("Hardver: {0}", this.HardverString));
				sb.AppendLine(string.Format("Szoftver: {0}", this.SzoftverString));
				sb.AppendLine(string.Format("Gyártási idő: {0}", DTGyartasiIdo.ToString("yyyy.MM.dd HH:mm:ss")));
				sb.AppendLine(string.Format("Megjegyzés: {0}", Megjegyzes));
				sb.AppendLine(string.Format("Telefonszám: {0}", Telefonszam));
				sb.AppendLine(string.Format("Eszköz tipus: {0}", EszkozTipus.Nev));
				return sb.ToString();
			}
		}
		
		#endregion
		
		#region Public Functions
		/// <summary>
		/// Fills the shared RENDSZER device through its setters; the hardware text uses the
		/// underscore form that SetHardverFromRow splits.
		/// </summary>
		private static void init()
		{
			RENDSZER = new DBDevice();
			RENDSZER.Id = RENDSZER_ESZKOZ_ID;
			RENDSZER.GyariSzam = 0;
			RENDSZER.HardverString = "0_0_0";
			RENDSZER.Nev = "RENDSZER";
			RENDSZER.Megjegyzes = "RENDSZER";
			RENDSZER.EszkozTipus = DBEszkozTipus.RENDSZER;
			RENDSZER.Csatorna = DBCsatorna.RENDSZER;
			RENDSZER.IsDeleted = false;
			RENDSZER.IsSystem = true;
		}
		
		/// <summary>
		/// Sets _gyartasiIdo, _dtGyartasiIdo and _nev directly on the fields without change events,
		/// but uses setters for the rest; the type, channel and lists start as new empty objects
		/// that the row and packet readers then fill in place.
		/// </summary>
		void _init()
		{
			_gyartasiIdo = new MicroDateTime();
			_dtGyartasiIdo = DateTime.MinValue;
			_nev = "";
			Megjegyzes = "";
			Telefonszam = "";
			EszkozTipus = new DBEszkozTipus();
			Csatorna = new DBCsatorna();
			DataList = new DataList();
			ModeList = new ModeList();
			HibaItemList = new HibaItemList();
		}
		
		/// <summary>
		/// Must run after the parameterless constructor, because SetEszkozTipusFromRow and
		/// SetCsatornaIdFromRow write into objects that _init() created.
		/// </summary>
		void _init(DataRow dr)
		{
			SetNevFromRow(dr);
			SetIdFromRow(dr);
			SetGyariSzamFromRow(dr);
			SetMegjegyzesFromRow(dr);
			SetTelefonszamFromRow(dr);
			SetEszkozTipusFromRow(dr);

			SetCsatornaIdFromRow(dr);
			SetApaIdFromRow(dr);
			SetEszkozCsoportIdFromRow(dr, "ESZKOZ_CSOPORT_ID");
			SetDatumIdoFromRow(dr);
		}

		public void SetIdFromRow(DataRow dr)
		{
			// A DBNull column gives an empty string here, so uint.Parse throws FormatException; a
			// negative number throws OverflowException.
			Id = uint.Parse(dr["ID"].ToString());
		}
		
		public void SetNevFromRow(DataRow dr)
		{
			// Uses DataRowValue.GetRowValue with a fallback value instead of parsing, unlike the
			// Parse-based setters in this class.
			Nev = DataRowValue.GetRowValue(dr, "NEV", "");
		}

		public void SetGyariSzamFromRow(DataRow dr)
		{
			GyariSzam = DataRowValue.GetRowValue<uint>(dr, "GYARI_SZAM", 0);
		}

		public void SetHardverFromRow(DataRow dr)
		{
			// The column holds parts separated by underscores, such as 2_1_3; the raw text is
			// stored without a change event and then replaced below by the dotted form.
			_hardverString = dr["HARDVER"].ToString();
			string[] arr = _hardverString.Split('_');
			// Split returns at least one element even for an empty string, and ushort.Parse
			// rejects that empty part with FormatException.
			if (arr.Length > 0)
				HardverFoVerzio = ushort.Parse(arr[0]);
			
			// Parts that are absent keep their earlier values: from a column of just 5, the minor
			// and sub-minor versions stay as they were.
			if (arr.Length > 1)
				HardverAlVerzio = byte.Parse(arr[1]);
			
			if (arr.Length > 2)
				HardverAlAlVerzio = byte.Parse(arr[2]);
			// For 2_1_3 this yields 2.1.3.
			HardverString = string.Format("{0}.{1}.{2}", HardverFoVerzio, HardverAlVerzio, HardverAlAlVerzio);
		}
		
		public void SetSzoftverFromRow(DataRow dr)
		{
			Szoftver = byte.Parse(dr["SZOFTVER"].ToString());
		}
		
		public void SetBuildFromRow(DataRow dr)
		{
			Build = uint.Parse(dr["Build"].ToString());
		}

		public void SetGyartasiIdoFromRow(DataRow dr)
		{
			// DateTime.Parse uses the current culture; the same instant is then also stored as a
			// MicroDateTime, which ToBytes writes.
			DTGyartasiIdo = DateTime.Parse(dr["GYARTASI_IDO"].ToString());
			GyartasiIdo = new MicroDateTime(DTGyartasiIdo);
		}
		
		public void SetEszkozTipusFromRow(DataRow dr)
		{
			// Writes into the existing EszkozTipus object instead of replacing it, so its
			// reference stays the same.
			EszkozTipus.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_TIPUS_ID", 0);
			EszkozTipus.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_TIPUS_NEV", "");
		}

		public void SetUjraindulasokSzamaFromRow(DataRow dr)
		{
			UjraindulasokSzama = uint.Parse(dr["UJRAINDULASOK_SZAMA"].ToString());
		}

		public void SetKuldottCsomagokFromRow(DataRow dr)
		{
			KuldottCsomagok = uint.Parse(dr["KULDOTT_CSOMAGOK"].ToString());
		}

		public void SetFogadottCsomagokFromRow(DataRow dr)
		{
			FogadottCsomagok = uint.Parse(dr["FOGADOTT_CSOMAGOK"].ToString());
		}

		public void SetEszkozCsoportIdFromRow(DataRow dr, string column = "ESZKOZ_CSOPORT_ID")
		{
			EszkozCsoportId = DataRowValue.GetRowValue(dr, column, 0);
		}

		public void SetMegjegyzesFromRow(DataRow dr)
		{
			Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
		}
		
		public void SetTelefonszamFromRow(DataRow dr)
		{
			Telefonszam = DataRowValue.GetRowValue(dr, "TELEFONSZAM", "");
		}
		
		public void SetApaIdFromRow(DataRow dr)
		{
			ApaId = DataRowValue.GetRowValue<uint>(dr, "APA_ID", 0);
		}

		public void SetIsDeletedFromRow(DataRow dr)
		{
			// Only a positive value in column D counts as deleted; zero, a negative value or the
			// fallback 0 count as not deleted.
			IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0;
		}

		public void SetIsSystemFromRow(DataRow dr)
		{
			IsSystem = DataRowValue.GetRowValue(dr, "S", 0) > 0;
		}

		public void SetCsatornaIdFromRow(DataRow dr)
		{
			// Only the channel Id is set; the channel's other data is left as it was.
			Csatorna.Id = DataRowValue.GetRowValue(dr, "CSATORNA_ID", 0);
		}

		public void SetZonaFromRow(DataRow dr)
		{
			Zona.Id = DataRowValue.GetRowValue(dr, "ZONA_ID", 0);
			Zona.Nev = DataRowValue.GetRowValue(dr, "ZONA_NEV", "");
		}
		
		public void SetDatumIdoFromRow(DataRow dr)
		{
			DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
		}
		
		/// <summary> Xml beállítása a sqlreader-ből </summary>
		public void SetXmlFromRow(DataRow dr)
		{
			// The fallback is an empty XML root, which gives LoadFromXml the root node it selects.
			XML.LoadXml(DataRowValue.GetRowValue(dr, "XML", "<XML />"));
			LoadFromXml(XML);
		}
		
		public void SetVerzioFromRow(DataRow dr)
		{
			Verzio = long.Parse(dr["VERZIO"].ToString());
		}

		public long GetId()
		{
			return Id;
		}
		
		/// <summary>
		/// Copies d into this instance in place: type, channel, zone, data and mode lists keep
		/// their own objects and are refreshed from d, while DatumIdo, Verzio, XML, HibaItemList
		/// and EszkozTelepites are not copied.
		/// </summary>
		public void Refresh(DBDevice d)
		{
			Id = d.Id;
			Cim = d.Cim;
			Nev = d.Nev;
			Megjegyzes = d.Megjegyzes;
			Telefonszam = d.Telefonszam;
			GyariSzam = d.GyariSzam;
			HardverFoVerzio = d.HardverFoVerzio;
			HardverAlVerzio = d.HardverAlVerzio;
			HardverAlAlVerzio = d.HardverAlAlVerzio;
			HardverString = d.HardverString;
			GyartasiIdo = d.GyartasiIdo;
			DTGyartasiIdo = d.DTGyartasiIdo;
			EszkozTipus.Refresh(d.EszkozTipus);
			Szoftver = d.Szoftver;
			Build = d.Build;
			// Assigned after Szoftver and Build, whose setters rebuild it, so d's own text is what
			// remains.
			SzoftverString = d.SzoftverString;
			UjraindulasokSzama = d.UjraindulasokSzama;
			KuldottCsomagok = d.KuldottCsomagok;
			FogadottCsomagok = d.FogadottCsomagok;
			// Its setter also sets IsFirmwareDownloading from the progress value.
			FirmwareDownloadingProgress = d.FirmwareDownloadingProgress;
			
			Csatorna.Refresh(d.Csatorna);
			ApaId = d.ApaId;
			IsDeleted = d.IsDeleted;
			IsSystem = d.IsSystem;
			Zona.Refresh(d.Zona);
			EszkozCsoportId = d.EszkozCsoportId;
			
			StructureCount = d.StructureCount;
			DataList.Refresh(d.DataList);
			ModeList.Refresh(d.ModeList);
		}
		
		public DBDevice Copy()
		{
			// The copy gets fresh sub-objects from the constructor and values through Refresh, so
			// it lacks the fields Refresh leaves out.
			DBDevice c = new DBDevice();
			c.Refresh(this);
			return c;
		}
		
		public override string ToString() {
			return Nev;
		}

		public string ToStringAll()
		{
			return string.Format("ID: {0}; Cím: {1};  Név: {2}; Megjegyzés: {3}; Telefonszam: {4}; Tipus: {5}; Gyári szám: {6}; Hardver: {7}; Szoftver: {8}; Gyártási idő: {9}; ",
			                   	this.IdString, this.Cim, this.Nev, Megjegyzes, Telefonszam, EszkozTipus.Nev, this.GyariSzam, HardverString, SzoftverString, DTGyartasiIdo.ToString("yyyy.MM.dd HH:mm:ss"));
		}
		
		public void LoadFromXml(XmlExtendedDocument xml)
		{
			// A null document leaves all loaded values unchanged.
			if (xml == null) return;
			
			XmlExtendedElement node = xml.SelectSingleNode("XML") as XmlExtendedElement;
			
			// CheckAttribute is given 0 as the fallback for a missing STRUCTURE_COUNT; a
			// non-numeric value makes int.Parse throw.
			StructureCount = int.Parse(XmlExtendedDocument.CheckAttribute(node, "STRUCTURE_COUNT", "0"));
			DataList.LoadFromXml(node);
			ModeList.LoadFromXml(node);
			HibaItemList.LoadFromXml(node);
		}
		
		public XmlExtendedDocument SaveToXml()
		{
			// Produces the layout LoadFromXml reads: an XML root with STRUCTURE_COUNT as an
			// attribute, then the three lists in the same order they are loaded.
			XmlExtendedDocument xml = new XmlExtendedDocument(false);
			XmlExtendedElement node = xml.AddNodeWithPath("XML") as XmlExtendedElement;
			
			node.AddNodeWithPath("@STRUCTURE_COUNT", StructureCount);
			DataList.SaveToXml(node);
			ModeList.SaveToXml(node);
			HibaItemList.SaveToXml(node);
			
			return xml;
		}
		#endregion
		
		#region Interface
		#region IPacket
		public int GetSize()
		{
			// Fixed-size packet: both size methods return BaseSize regardless of content.
			return BaseSize;
		}
		
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}
		
		public byte[] ToBytes()
		{
			// BinaryWriter writes little-endian, and FromBytes must read the fields back in
			// exactly this order.
			using (System.IO.MemoryStream f = new System.IO.MemoryStream(GetSize()))
			{
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(f);
				
				// Id, GyariSzam, Build and the three counters take 4 bytes each, HardverFoVerzio
				// 2, and the other version bytes and the progress 1 each, for 30 bytes in all
				// besides EszkozTipus.Id and the GyartasiIdo bytes.
				bw.Write(Id);
				bw.Write(GyariSzam);
				bw.Write(HardverFoVerzio);
				bw.Write(HardverAlVerzio);
				bw.Write(HardverAlAlVerzio);
				bw.Write(Szoftver);
				bw.Write(Build);
				bw.Write(GyartasiIdo.ToBytes());
				bw.Write(EszkozTipus.Id);
				bw.Write(UjraindulasokSzama);
				bw.Write(KuldottCsomagok);
				bw.Write(FogadottCsomagok);
				bw.Write(FirmwareDownloadingProgress);
				bw.Flush();
				// GetBuffer returns the stream's internal array, which is at least the capacity
				// long, so any unwritten tail is zero bytes.
				return f.GetBuffer();
			}
		}
		
		public void FromBytes(byte[] data)
		{
			// A null array throws ArgumentNullException and one shorter than BaseSize throws
			// ArgumentException, before any field changes.
			if (data == null) {throw new ArgumentNullException("A 'data' értéke null.");}
			if (data.Length < GetSizeFromBytes()) {throw new ArgumentException("A 'data' mérete túl kicsi.");}

			using (System.IO.MemoryStream f = new System.IO.MemoryStream(data))
			{
				System.IO.BinaryReader br = new System.IO.BinaryReader(f);
				
				// Reads straight into the backing fields, so these values raise no change events;
				// only the derived strings, date, type and progress flag below go through setters.
				Packets.ReadFromReader(br, ref _id);
				Packets.ReadFromReader(br, ref _gyariSzam);
				Packets.ReadFromReader(br, ref _hardverFoVerzio);
				Packets.ReadFromReader(br, ref _hardverAlVerzio);
				Packets.ReadFromReader(br, ref _hardverAlAlVerzio);
				HardverString = string.Format("{0}.{1}.{2}", HardverFoVerzio, HardverAlVerzio, HardverAlAlVerzio);
				
				Packets.ReadFromReader(br, ref _szoftver);
				Packets.ReadFromReader(br, ref _build);
				// Szoftver 3 and Build 120 give the text 3.120. with a closing dot.
				SzoftverString = string.Format("{0}.{1}.", Szoftver, Build);
				
				// GyartasiIdo is filled in place, then converted to DTGyartasiIdo for display.
				Packets.ReadFromReader(br, GyartasiIdo);
				DTGyartasiIdo = GyartasiIdo.ToDateTime();
				
				int e = 0;
				// The type arrives as an int id only, and its name is looked up through
				// GetTipusNev.
				Packets.ReadFromReader(br, ref e);
				EszkozTipus.Id = e;
				EszkozTipus.Nev = DBEszkozTipus.GetTipusNev(eszkozTipus.Id);
				
				Packets.ReadFromReader(br, ref _ujraindulasokSzama);
				Packets.ReadFromReader(br, ref _kuldottCsomagok);
				Packets.ReadFromReader(br, ref _fogadottCsomagok);
				Packets.ReadFromReader(br, ref _firmwareDownloadingProgress);
				// A zero progress leaves IsFirmwareDownloading unchanged, since only the positive
				// case is set here.
				if (FirmwareDownloadingProgress > 0) {IsFirmwareDownloading = true;}
			}
		}
		#endregion
		#endregion
	}
}
