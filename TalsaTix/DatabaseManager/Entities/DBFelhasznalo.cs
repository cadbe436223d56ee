/*
 * Represents a user account: name, password, contact details, notification switches, a guest link,
 * a settings XML document, the user's group, and three keyed collections of devices, own device
 * groups and ListCsatolo entries. The static constructor creates two built-in accounts once and
 * exposes them through static fields. The row constructor fills the scalar fields and the group,
 * and leaves the collections empty. Refresh and Copy duplicate an account, copying each collection
 * item. Each setter raises a change notification only when the value differs.
 */
#pragma warning disable 1591

namespace TalsaTix.DatabaseManager.Entities {
	#region Using Directives

	using System;
	using System.Data;
	using System.Text;
	using Classes;
	using TalsaTix.Database;
	using TalsaTix.Interfaces;
	using TalsaTix.Xml;

	#endregion

	public class DBFelhasznalo : EntityBase, IRekord, INev {
		#region Static Fields

		public static DBFelhasznalo RENDSZER;
		public static DBFelhasznalo FEJLESZTO;

		#endregion

		#region Private Fields

		private Int32 _id;
		private string _idString;
		private string _nev;
		private string _jelszo;
		private string _telefonszam;
		private bool _isSMSErtesites;
		private string _email;
		private bool _isEmailErtesites;
		private Int32 _vendegId;
		private string _vendegNev;
		private XmlExtendedDocument _beallitasok;
		private bool _saving;
		private bool _isDeleted;
		private bool _isSystem;
		private DBFelhasznaloCsoport _felhasznaloCsoport;
		private ObservableDictionary<uint, DBDevice> _odEszkozok;
		private ObservableDictionary<Int32, DBSajatEszkozCsoport> _listEszkozCsoport;
		private ObservableDictionary<Int16, DBCsatolo> _listCsatolo;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Builds the two built-in accounts, Id 0 and Id 1, with their matching
		/// DBFelhasznaloCsoport groups. Both are marked IsSystem and not deleted. This runs once,
		/// before the type is first used.
		/// </summary>
		static DBFelhasznalo() {
			RENDSZER = new DBFelhasznalo();
			RENDSZER.Id = 0;
			RENDSZER.Nev = "RENDSZER";
			RENDSZER.FelhasznaloCsoport = DBFelhasznaloCsoport.RENDSZER;
			RENDSZER.Jelszo = "<RENDSZER_PASSWORD>";
			RENDSZER.Telefonszam = "";
			RENDSZER.Email = "";
			RENDSZER.IsDeleted = false;
			RENDSZER.IsSystem = true;

			FEJLESZTO = new DBFelhasznalo();
			FEJLESZTO.Id = 1;
			FEJLESZTO.Nev = "FEJLESZTO";
			FEJLESZTO.FelhasznaloCsoport = DBFelhasznaloCsoport.FEJLESZTO;
			FEJLESZTO.Jelszo = "<FEJLESZTO_PASSWORD>";
			FEJLESZTO.Telefonszam = "";
			FEJLESZTO.Email = "";
			FEJLESZTO.IsDeleted = false;
			FEJLESZTO.IsSystem = true;
		}

		/// <summary>
		/// Creates every reference member here, including a settings document that holds only an
		/// empty SETTINGS root, so Refresh and the other methods can use them without null checks.
		/// </summary>
		public DBFelhasznalo() {
			Nev = "";
			Jelszo = "";
			Email = "";
			Telefonszam = "";
			VendegNev = "";
			ODEszkozok = new ObservableDictionary<uint, DBDevice>();
			ListEszkozCsoport = new ObservableDictionary<Int32, DBSajatEszkozCsoport>();
			ListCsatolo = new ObservableDictionary<Int16, DBCsatolo>();
			FelhasznaloCsoport = new DBFelhasznaloCsoport();
			Beallitasok = new XmlExtendedDocument(false);
			Beallitasok.LoadXml("<SETTINGS/>");
		}

		/// <summary>
		/// Beallitasok and IsDeleted are not read here, so SetBeallitasokFromRow and
		/// SetIsDeletedFromRow must be called separately when those columns are wanted.
		/// </summary>
		public DBFelhasznalo(DataRow dr) : this() {
			SetIdFromRow(dr);
			SetNevFromRow(dr);
			SetJelszoFromRow(dr);
			SetTelefonszamFromRow(dr);
			SetIsSMSErtesitesFromRow(dr);
			SetEmailFromRow(dr);
			SetIsEmailErtesitesFromRow(dr);
			SetVendegIdFromRow(dr);
			SetVendegNevFromRow(dr);
			SetSystemFromRow(dr);
			SetFelhasznaloCsoportFromRow(dr);
		}

		#endregion

		#region Public Properties

		public Int32 Id {
			get { return _id; }
			set {
				// IdString is recomputed before the equality check, so assigning the current value
				// still sets it. For example, Id 0 gives "F000", 7 gives "F007" and 1234 gives
				// "F1234".
				IdString = String.Format("F{0}", value.ToString("000"));
				if (_id == value) return;
				_id = value;
				OnPropertyChanged("Id");
			}
		}

		public string IdString {
			get { return _idString; }
			set {
				if (_idString == value) return;
				_idString = value;
				OnPropertyChanged("IdString");
			}
		}

		public string Nev {
			get { return _nev; }
			set {
				if (_nev == value) return;
				_nev = value;
				OnPropertyChanged("Nev");
			}
		}

		public string Jelszo {
			get { return _jelszo; }
			set {
				if (_jelszo == value) return;
				_jelszo = value;
				OnPropertyChanged("Jelszo");
			}
		}

		public string Telefonszam {
			get { return _telefonszam; }
			set {
				if (_telefonszam == value) return;
				_telefonszam = value;
				OnPropertyChanged("Telefonszam");
			}
		}

		public bool IsSMSErtesites {
			get { return _isSMSErtesites; }
			set {
				if (_isSMSErtesites == value) return;
				_isSMSErtesites = value;
				OnPropertyChanged("IsSMSErtesites");
			}
		}

		public string Email {
			get { return _email; }
			set {
				if (_email == value) return;
				_email = value;
				OnPropertyChanged("Email");
			}
		}

		public bool IsEmailErtesites {
			get { return _isEmailErtesites; }
			set {
				if (_isEmailErtesites == value) return;
				_isEmailErtesites = value;
				OnPropertyChanged("IsEmailErtesites");
			}
		}

		public Int32 VendegId {
			get { return _vendegId; }
			set {
				if (_vendegId == value) return;
				_vendegId = value;
				OnPropertyChanged("VendegId");
			}
		}

		public string VendegNev {
			get { return _vendegNev; }
			set {
				if (_vendegNev == value) return;
				_vendegNev = value;
				OnPropertyChanged("VendegNev");
			}
		}

		public XmlExtendedDocument Beallitasok {
			get { return _beallitasok; }
			set {
				if (_beallitasok == value) return;
				_beallitasok = value;
				OnPropertyChanged("Beallitasok");
			}
		}

		/// <summary>
		/// Reading serialises the current document. Writing parses the text into a new document and
		/// assigns it straight to the field, bypassing the Beallitasok setter, so no change
		/// notification is raised.
		/// </summary>
		public string BeallitasokString {
			get { return _beallitasok.OuterXml; }
			set {
				_beallitasok = new XmlExtendedDocument(false);
				_beallitasok.LoadXml(value);
			}
		}

		public bool Saving {
			get { return _saving; }
			set {
				if (value == _saving) return;
				_saving = value;
				OnPropertyChanged("Saving");
			}
		}

		public bool IsDeleted {
			get { return _isDeleted; }
			set {
				if (_isDeleted == value) return;
				_isDeleted = value;
				OnPropertyChanged("IsDeleted");
			}
		}

		public bool IsSystem {
			get { return _isSystem; }
			set {
				if (_isSystem == value) return;
				_isSystem = value;
				OnPropertyChanged("IsSystem");
			}
		}

		public DBFelhasznaloCsoport FelhasznaloCsoport {
			get { return _felhasznaloCsoport; }
			set {
				if (value == _felhasznaloCsoport) return;
				_felhasznaloCsoport = value;
				OnPropertyChanged("FelhasznaloCsoport");
			}
		}

		public ObservableDictionary<uint, DBDevice> ODEszkozok {
			get { return _odEszkozok; }
			set {
				if (_odEszkozok == value) return;
				_odEszkozok = value;
				OnPropertyChanged("ODEszkozok");
			}
		}

		public ObservableDictionary<Int32, DBSajatEszkozCsoport> ListEszkozCsoport {
			get { return _listEszkozCsoport; }
			set {
				if (value == _listEszkozCsoport) return;
				_listEszkozCsoport = value;
				OnPropertyChanged("ListEszkozCsoport");
			}
		}

		public ObservableDictionary<Int16, DBCsatolo> ListCsatolo {
			get { return _listCsatolo; }
			set {
				if (value == _listCsatolo) return;
				_listCsatolo = value;
				OnPropertyChanged("ListCsatolo");
			}
		}

		#endregion

		#region Public methods

		public Int64 GetId() {
			return Id;
		}

		public void SetIdFromRow(DataRow dr) {
			Id = Int32.Parse(dr["ID"].ToString());
		}

		public void SetNevFromRow(DataRow dr) {
			Nev = DataRowValue.GetRowValue(dr, "NEV", "");
		}

		public void SetJelszoFromRow(DataRow dr) {
			Jelszo = DataRowValue.GetRowValue(dr, "Jelszo", "");
		}

		public void SetEmailFromRow(DataRow dr) {
			Email = DataRowValue.GetRowValue(dr, "EMAIL", "");
		}

		public void SetIsEmailErtesitesFromRow(DataRow dr) {
			// The flag is stored as a number and any value above zero means enabled: 1 gives true,
			// and 0 or the 0 fallback gives false.
			IsEmailErtesites = DataRowValue.GetRowValue(dr, "EMAIL_ERTESITES", 0) > 0;
		}

		public void SetTelefonszamFromRow(DataRow dr) {
			Telefonszam = DataRowValue.GetRowValue(dr, "TELEFONSZAM", "");
		}

		public void SetIsSMSErtesitesFromRow(DataRow dr) {
			IsSMSErtesites = DataRowValue.GetRowValue(dr, "SMS_ERTESITES", 0) > 0;
		}

		public void SetVendegIdFromRow(DataRow dr) {
			VendegId = DataRowValue.GetRowValue(dr, "VENDEG_ID", 0);
		}

		public void SetVendegNevFromRow(DataRow dr) {
			VendegNev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
		}

		public void SetBeallitasokFromRow(DataRow dr) {
			// Loads into the existing document rather than replacing it, with an empty SETTINGS
			// root as the fallback.
			Beallitasok.LoadXml(DataRowValue.GetRowValue(dr, "BEALLITASOK", "<SETTINGS/>"));
		}

		public void SetIsDeletedFromRow(DataRow dr) {
			IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0;
		}

		public void SetSystemFromRow(DataRow dr) {
			// S is required: it is parsed as Int16, and any non-zero value counts as true, so 1
			// gives true and 0 gives false.
			IsSystem = Convert.ToBoolean(Int16.Parse(dr["S"].ToString()));
		}

		public void SetFelhasznaloCsoportFromRow(DataRow dr) {
			// The group id column is required and is parsed like ID. A new group object replaces
			// the current one instead of being refreshed in place.
			int id = Int32.Parse(dr["felhasznalo_csoport_id"].ToString());
			string nev = DataRowValue.GetRowValue(dr, "felhasznalo_csoport_nev", "");
			FelhasznaloCsoport = new DBFelhasznaloCsoport(id, nev);
		}

		public override string ToString() {
			return Nev;
		}

		public string ToStringAll() {
			return String.Format("ID: {0}; Nev: {1}; S: {2}, FCS_id: {3}; FCS_név: {4}; SzemélyNév: {5}", IdString, Nev,
			                     IsSystem.ToString(),
			                     FelhasznaloCsoport.IdString, FelhasznaloCsoport.Nev, VendegNev);
		}

		public string CheckRequiredFields() {
			// IsNullOrEmpty is checked first so Length is never read on null. "Al" yields the
			// message, "Ali" yields null, and null means the check passed.
			if (string.IsNullOrEmpty(Nev) || Nev.Length < 3) return "Kérem írjon be nevet!";
			return null;
		}

		/// <summary>
		/// Copies the scalar properties through their setters and refreshes the existing group
		/// object in place. Each dictionary is rebuilt from the Copy() results of the source items,
		/// keyed by each item's Id. Beallitasok and Saving are not copied, so a Copy keeps its own
		/// empty SETTINGS document.
		/// </summary>
		public void Refresh(DBFelhasznalo f) {
			Id = f.Id;
			Nev = f.Nev;
			Jelszo = f.Jelszo;
			Telefonszam = f.Telefonszam;
			IsSMSErtesites = f.IsSMSErtesites;
			Email = f.Email;
			IsEmailErtesites = f.IsEmailErtesites;
			VendegId = f.VendegId;
			VendegNev = f.VendegNev;
			IsSystem = f.IsSystem;
			IsDeleted = f.IsDeleted;
			FelhasznaloCsoport.Refresh(f.FelhasznaloCsoport);
			ODEszkozok.Clear();
			foreach (var k in f.ODEszkozok.Values) {
				ODEszkozok.Add(k.Id, k.Copy());
			}
			ListEszkozCsoport.Clear();
			foreach (var k in f.ListEszkozCsoport.Values) {
				ListEszkozCsoport.Add(k.Id, k.Copy());
			}
			ListCsatolo.Clear();
			foreach (var k in f.ListCsatolo.Values) {
				ListCsatolo.Add(k.Id, k.Copy());
			}
		}

		public DBFelhasznalo Copy() {
			var e = new DBFelhasznalo();
			e.Refresh(this);
			return e;
		}

		/// <summary>
		/// Joins the Id of each ListCsatolo.OC item with commas, so ids 3 and 8 give "3,8". An
		/// empty collection gives "-1", so the result is never an empty string.
		/// </summary>
		public string GetCsatoloIdList() {
			var res = new StringBuilder();
			if (ListCsatolo.Count == 0) res.Append("-1");
			else {
				bool first = true;
				foreach (var csatolo in ListCsatolo.OC) {
					if (!first) res.Append(",");
					else first = false;
					res.Append(String.Format("{0}", csatolo.Id));
				}
			}
			return res.ToString();
		}
		#endregion
	}
}
