/*
 * Holds one node of a route, read from a DataRow, with Sorszam giving the position that the
 * route's start, end and inner lookups order by. Each setter raises a change notification only
 * when the value differs. Szabvany also raises SzabvanyString, because that text is computed from
 * it. Refresh copies every stored field from another node, and Copy uses Refresh to build a
 * separate duplicate.
 */
namespace TalsaTix.DatabaseManager.Entities {
	#region Using Directives

	using System;
	using System.Data;
	using Classes;
	using TalsaTix.Database;
	using TalsaTix.Interfaces;

	#endregion

	public class DBEszkozUtvonalCsomopont : EntityBase, INev, ISorszam {
		#region Private Fields

		private Int32 _id;
		private string _nev;
		private string _megjegyzes;
		private Int16 _csatoloId;
		private Int64 _szam;
		private Int32 _szabvany;
		private Boolean _isDeleted;
		private Int32 _sorszam;

		#endregion

		#region Constructors and Destructors

		public DBEszkozUtvonalCsomopont() {
			Nev = "";
			Megjegyzes = "";
		}

		/// <summary>
		/// IsDeleted is not read from the row and keeps its default false.
		/// </summary>
		public DBEszkozUtvonalCsomopont(DataRow dr) : this() {
			SetIdFromRow(dr);
			SetNevFromRow(dr);
			SetMegjegyzesFromRow(dr);
			SetCsatoloIdFromRow(dr);
			SetSzamFromRow(dr);
			SetSzabvanyFromRow(dr);
			SetSorszamFromRow(dr);
		}

		#endregion

		#region Public Properties

		public Int32 Id {
			get { return _id; }
			set {
				if (_id == value) return;
				_id = value;
				OnPropertyChanged("Id");
			}
		}

		public String Nev {
			get { return _nev; }
			set {
				if (_nev == value) return;
				_nev = value;
				OnPropertyChanged("Nev");
			}
		}

		public String Megjegyzes {
			get { return _megjegyzes; }
			set {
				if (_megjegyzes == value) return;
				_megjegyzes = value;
				OnPropertyChanged("Megjegyzes");
			}
		}

		public Int16 CsatoloId {
			get { return _csatoloId; }
			set {
				if (_csatoloId == value) return;
				_csatoloId = value;
				OnPropertyChanged("CsatoloId");
			}
		}

		public Int64 Szam {
			get { return _szam; }
			set {
				if (_szam == value) return;
				_szam = value;
				OnPropertyChanged("Szam");
			}
		}

		public Int32 Szabvany {
			get { return _szabvany; }
			set {
				if (_szabvany == value) return;
				_szabvany = value;
				OnPropertyChanged("Szabvany");
				OnPropertyChanged("SzabvanyString");
			}
		}

		/// <summary>
		/// Computed on each read from the current Szabvany value, and it has no field or setter of
		/// its own.
		/// </summary>
		public String SzabvanyString {
			get { return DBKartya.GetKartyaSzabvanyNev(Szabvany); }
		}

		public Boolean IsDeleted {
			get { return _isDeleted; }
			set {
				if (_isDeleted == value) return;
				_isDeleted = value;
				OnPropertyChanged("IsDeleted");
			}
		}

		public Int32 Sorszam {
			get { return _sorszam; }
			set {
				if (_sorszam == value) return;
				_sorszam = value;
				OnPropertyChanged("Sorszam");
			}
		}

		#endregion

		/// <summary>
		/// DataRow alapján beállítja az azonosítóját.
		/// </summary>
		public void SetIdFromRow(DataRow dr) {
			// ID is required: a DBNull value becomes an empty string, and Int32.Parse throws a
			// FormatException on it.
			Id = Int32.Parse(dr["ID"].ToString());
		}

		/// <summary>
		/// DataRow alapján beállítja a nevét.
		/// </summary>
		public void SetNevFromRow(DataRow dr) {
			Nev = DataRowValue.GetRowValue(dr, "nev", "");
		}

		/// <summary>
		/// DataRow alapján beállítja a megjegyzését.
		/// </summary>
		public void SetMegjegyzesFromRow(DataRow dr) {
			Megjegyzes = DataRowValue.GetRowValue(dr, "megjegyzes", "");
		}

		/// <summary>
		/// DataRow alapján beállítja a csatolójának azonosítóját.
		/// </summary>
		public void SetCsatoloIdFromRow(DataRow dr) {
			// The cast makes the fallback an Int16 so it matches the property's type, and SZAM
			// below uses 0L for the same reason with Int64.
			CsatoloId = DataRowValue.GetRowValue(dr, "CSATOLO_ID", (Int16) 0);
		}

		/// <summary>
		/// DataRow alapján beállítja a pont számot.
		/// </summary>
		public void SetSzamFromRow(DataRow dr) {
			Szam = DataRowValue.GetRowValue(dr, "SZAM", 0L);
		}

		/// <summary>
		/// DataRow alapján beállítja a szabvány típusát.
		/// </summary>
		public void SetSzabvanyFromRow(DataRow dr) {
			Szabvany = DataRowValue.GetRowValue(dr, "SZABVANY", 0);
		}

		/// <summary>
		/// DataRow alapján beállítja a sorszámát (útvonalban).
		/// </summary>
		public void SetSorszamFromRow(DataRow dr) {
			// The fallback is 0, so a node given it sorts before any node with a positive number
			// in the route's Sorszam comparisons.
			Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", 0);
		}

		/// <summary>
		/// Copies all eight stored fields through their setters, so notifications fire only for
		/// values that differ, and SzabvanyString follows Szabvany.
		/// </summary>
		public void Refresh(DBEszkozUtvonalCsomopont e) {
			Id = e.Id;
			Nev = e.Nev;
			Megjegyzes = e.Megjegyzes;
			Szam = e.Szam;
			Szabvany = e.Szabvany;
			CsatoloId = e.CsatoloId;
			IsDeleted = e.IsDeleted;
			Sorszam = e.Sorszam;
		}

		/// <summary>
		/// Returns a new node object with the same values, and the route's Refresh relies on it so
		/// that the node objects are not shared.
		/// </summary>
		public DBEszkozUtvonalCsomopont Copy() {
			var e = new DBEszkozUtvonalCsomopont();
			e.Refresh(this);
			return e;
		}

		public string ToStringAll() {
			return String.Format("ID: {0}; Név: {1}; Megjegyzés: {2}; Szám: {3}; Szabvány: {4}", Id, Nev, Megjegyzes,
			                     Szam, SzabvanyString);
		}

	}
}
