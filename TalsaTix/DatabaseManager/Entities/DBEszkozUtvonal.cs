/*
 * Holds one route read from a DataRow together with its list of route nodes, and each property
 * setter raises a change notification only when the value differs. The row constructor fills the
 * scalar fields through the SetXFromRow helpers, and the node collection starts empty. Refresh and
 * Copy build duplicates that copy every node as well. The three Get...UtvonalCsomopont methods
 * split the node list into start, end and in-between nodes using Sorszam.
 */
#pragma warning disable 1591

namespace TalsaTix.DatabaseManager.Entities {
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using Classes;
	using TalsaTix.Database;
	using TalsaTix.Interfaces;

	#endregion

	public class DBEszkozUtvonal : EntityBase, INev {
		#region Private Fields

		private int _id;
		private string _nev;
		private string _megjegyzes;
		private Int16 _csatoloId;
		private Boolean _isDeleted;
		private Int32 _startUtvonalCsomopontId;
		private String _startUtvonalCsomopontNev;
		private TimeSpan _hatarido;
		private ObservableCollection<DBEszkozUtvonalCsomopont> _ocEszkozUtvonalCsomopont;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Nev and Megjegyzes start as empty strings rather than null, and the node collection
		/// exists from the start, so the route methods below can read Count without a null check.
		/// </summary>
		public DBEszkozUtvonal() {
			Nev = "";
			Megjegyzes = "";
			OCEszkozUtvonalCsomopont = new ObservableCollection<DBEszkozUtvonalCsomopont>();
		}

		/// <summary>
		/// IsDeleted is not read from the row and keeps its default false, and no nodes are loaded
		/// here.
		/// </summary>
		public DBEszkozUtvonal(DataRow dr)
			: this() {
			SetIdFromRow(dr);
			SetNevFromRow(dr);
			SetMegjegyzesFromRow(dr);
			SetCsatoloIdFromRow(dr);
			SetStartUtvonalCsomopontIdFromRow(dr);
			SetStartUtvonalCsomopontNevFromRow(dr);
			SetHataridoFromRow(dr);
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

		public Boolean IsDeleted {
			get { return _isDeleted; }
			set {
				if (_isDeleted == value) return;
				_isDeleted = value;
				OnPropertyChanged("IsDeleted");
			}
		}

		public Int32 StartUtvonalCsomopontId {
			get { return _startUtvonalCsomopontId; }
			set {
				if (_startUtvonalCsomopontId == value) return;
				_startUtvonalCsomopontId = value;
				OnPropertyChanged("StartUtvonalCsomopontId");
			}
		}

		public String StartUtvonalCsomopontNev {
			get { return _startUtvonalCsomopontNev; }
			set {
				if (_startUtvonalCsomopontNev == value) return;
				_startUtvonalCsomopontNev = value;
				OnPropertyChanged("StartUtvonalCsomopontNev");
			}
		}

		/// <summary>
		/// HataridoPerc is computed from this value, so both names are raised to keep bindings on
		/// the minute count current.
		/// </summary>
		public TimeSpan Hatarido {
			get { return _hatarido; }
			set {
				if (_hatarido == value) return;
				_hatarido = value;
				OnPropertyChanged("Hatarido");
				OnPropertyChanged("HataridoPerc");
			}
		}

		/// <summary>
		/// Counts whole minutes, truncated by the cast: a 90 second deadline gives 1, and 2 h 30
		/// min gives 150.
		/// </summary>
		public Int32 HataridoPerc {
			get { return (Int32) Hatarido.TotalMinutes; }
		}

		public ObservableCollection<DBEszkozUtvonalCsomopont> OCEszkozUtvonalCsomopont {
			get { return _ocEszkozUtvonalCsomopont; }
			set {
				if (_ocEszkozUtvonalCsomopont == value) return;
				_ocEszkozUtvonalCsomopont = value;
				OnPropertyChanged("OCEszkozUtvonalCsomopont");
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// DataRow alapján beállítja az azonosítóját.
		/// </summary>
		public void SetIdFromRow(DataRow dr) {
			Id = Int32.Parse(dr["ID"].ToString());
		}

		/// <summary>
		/// DataRow alapján beállítja a nevét.
		/// </summary>
		public void SetNevFromRow(DataRow dr) {
			Nev = DataRowValue.GetRowValue(dr, "NEv", "");
		}

		/// <summary>
		/// DataRow alapján beállítja a megjegyzését.
		/// </summary>
		public void SetMegjegyzesFromRow(DataRow dr) {
			Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
		}

		/// <summary>
		/// DataRow alapján beállítja a csatolójának azonosítóját.
		/// </summary>
		public void SetCsatoloIdFromRow(DataRow dr) {
			CsatoloId = DataRowValue.GetRowValue(dr, "CSATOLO_ID", (Int16) 0);
		}

		public void SetStartUtvonalCsomopontIdFromRow(DataRow dr) {
			StartUtvonalCsomopontId = DataRowValue.GetRowValue(dr, "START_UTVONAL_CSOMOPONT_ID", (Int32) 0);
		}

		public void SetStartUtvonalCsomopontNevFromRow(DataRow dr) {
			StartUtvonalCsomopontNev = DataRowValue.GetRowValue(dr, "START_UTVONAL_CSOMOPONT_NEV", "");
		}

		public void SetHataridoFromRow(DataRow dr) {
			// TimeSpan.MinValue is passed as the fallback rather than zero.
			Hatarido = DataRowValue.GetRowValue(dr, "HATARIDO", TimeSpan.MinValue);
		}

		/// <summary>
		/// Copies each scalar property through its setter, so only values that differ raise
		/// notifications. It then empties this route's own collection and refills it with Copy()
		/// results of the source nodes. The collection instance is kept, so anything bound to it
		/// sees the Clear and Add calls.
		/// </summary>
		public void Refresh(DBEszkozUtvonal e) {
			Id = e.Id;
			Nev = e.Nev;
			Megjegyzes = e.Megjegyzes;
			CsatoloId = e.CsatoloId;
			IsDeleted = e.IsDeleted;
			StartUtvonalCsomopontId = e.StartUtvonalCsomopontId;
			StartUtvonalCsomopontNev = e.StartUtvonalCsomopontNev;
			Hatarido = e.Hatarido;

			OCEszkozUtvonalCsomopont.Clear();
			foreach (var k in e.OCEszkozUtvonalCsomopont) {
				var k2 = k.Copy();
				OCEszkozUtvonalCsomopont.Add(k2);
			}
		}

		public DBEszkozUtvonal Copy() {
			var e = new DBEszkozUtvonal();
			e.Refresh(this);
			return e;
		}

		public override string ToString() {
			return Nev;
		}

		public string ToStringAll() {
			return String.Format("ID: {0}; Név: {1}; Megjegyzés: {2}; CsatoloId: {3}", Id, Nev, Megjegyzes, CsatoloId);
		}

		/// <summary>
		/// Finds the node with the highest Sorszam, and the strict comparison keeps the earlier
		/// node on ties. With Sorszam values 1, 3, 2 it returns the second node, and it returns
		/// null for an empty list.
		/// </summary>
		public DBEszkozUtvonalCsomopont GetVegUtvonalCsomopont() {
			if (OCEszkozUtvonalCsomopont.Count == 0) return null;
			var max = OCEszkozUtvonalCsomopont[0];
			foreach (var eszkozUtvonalCsomopont in OCEszkozUtvonalCsomopont) {
				if (eszkozUtvonalCsomopont.Sorszam > max.Sorszam) max = eszkozUtvonalCsomopont;
			}
			return max;
		}

		/// <summary>
		/// Starts from the first node and replaces it only with a node whose Id equals
		/// StartUtvonalCsomopontId and whose Sorszam is smaller. Take nodes (Id 5, Sorszam 2) and
		/// (Id 7, Sorszam 1): with StartUtvonalCsomopontId 7 the result is Id 7, and with 9 it is
		/// the first node, Id 5.
		/// </summary>
		public DBEszkozUtvonalCsomopont GetStartUtvonalCsomopont() {
			if (OCEszkozUtvonalCsomopont.Count == 0) return null;
			var min = OCEszkozUtvonalCsomopont[0];
			foreach (var eszkozUtvonalCsomopont in OCEszkozUtvonalCsomopont) {
				if (eszkozUtvonalCsomopont.Id == StartUtvonalCsomopontId
				    && eszkozUtvonalCsomopont.Sorszam < min.Sorszam) {
					min = eszkozUtvonalCsomopont;
				}
			}
			return min;
		}

		/// <summary>
		/// Returns a new collection with every node except the ones returned as start and end,
		/// compared by reference. For Sorszam 1, 2, 3 with the start at Sorszam 1 it holds only the
		/// Sorszam 2 node. With a single node, start and end are that same node, so the result is
		/// empty.
		/// </summary>
		public ObservableCollection<DBEszkozUtvonalCsomopont> GetBelsoUtvonalCsomopont() {
			var list = new ObservableCollection<DBEszkozUtvonalCsomopont>();
			if (OCEszkozUtvonalCsomopont.Count == 0) return list;
			var startUtvonal = GetStartUtvonalCsomopont();
			var endUtvonal = GetVegUtvonalCsomopont();
			foreach (var eszkozUtvonalCsomopont in OCEszkozUtvonalCsomopont) {
				if ((eszkozUtvonalCsomopont != startUtvonal) && (eszkozUtvonalCsomopont != endUtvonal))
					list.Add(eszkozUtvonalCsomopont);
			}
			return list;
		}

		#endregion
	}
}
