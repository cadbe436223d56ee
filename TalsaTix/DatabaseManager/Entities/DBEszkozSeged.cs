/*
 * Holds five long values read from DataRow columns, with a change notification on each property,
 * plus Refresh and Copy for duplicating an instance.
 */
using System.Data;
using TalsaTix.Database;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
	public class DBEszkozSeged : TalsaTix.Classes.EntityBase
	{		
		#region Variables
		#region Private
		long _id;
		long _olvasasiIndex;
		long _fileSorszam;
		long _rekordSorszam;
		long _adat1;
		#endregion
		#endregion
		
		#region Constructor
		public DBEszkozSeged()
		{
			// These three start at -1 until a row or Refresh sets them, while Id and Adat1 start
			// at 0.
			OlvasasiIndex = -1;
			FileSorszam = -1;
			RekordSorszam = -1;
		}
		/// <summary>
		/// Reads four columns; ADAT1 is loaded only by SetAdat1FromRow.
		/// </summary>
		public DBEszkozSeged(DataRow dr) : this()
		{
			SetIdFromRow(dr);
			SetOlvasasiIndexFromRow(dr);
			SetFileSorszamFromRow(dr);
			SetRekordSorszamFromRow(dr);
		}
		#endregion
		
		#region Properties
		public long Id {
			get { return _id; }
			set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } }
		}
		
		public long OlvasasiIndex {
			get { return _olvasasiIndex; }
			set { if (_olvasasiIndex != value) { _olvasasiIndex = value; OnPropertyChanged("OlvasasiIndex"); } }
		}

		public long FileSorszam {
			get { return _fileSorszam; }
			set { if (_fileSorszam != value) { _fileSorszam = value; OnPropertyChanged("FileSorszam"); } }
		}
		
		public long RekordSorszam {
			get { return _rekordSorszam; }
			set { if (_rekordSorszam != value) { _rekordSorszam = value; OnPropertyChanged("RekordSorszam"); } }
		}
		
		public long Adat1 {
			get { return _adat1; }
			set { if (_adat1 != value) { _adat1 = value; OnPropertyChanged("Adat1");} }
		}
		#endregion
		
		#region Public Functions
		public void SetIdFromRow(DataRow dr)
		{
			// long.Parse throws FormatException for a DBNull column, whose text is empty; the same
			// holds for every setter below.
			Id = long.Parse(dr["ID"].ToString());
		}
		
		public void SetOlvasasiIndexFromRow(DataRow dr)
		{
			OlvasasiIndex = long.Parse(dr["OLVASASI_INDEX"].ToString());
		}
		
		public void SetFileSorszamFromRow(DataRow dr)
		{
			FileSorszam = long.Parse(dr["FILE_SORSZAM"].ToString());
		}

		public void SetRekordSorszamFromRow(DataRow dr)
		{
			RekordSorszam = long.Parse(dr["REKORD_SORSZAM"].ToString());
		}

		public void SetAdat1FromRow(DataRow dr)
		{
			Adat1 = long.Parse(dr["ADAT1"].ToString());
		}

		public void Refresh(DBEszkozSeged e)
		{
			Id = e.Id;
			OlvasasiIndex = e.OlvasasiIndex;
			FileSorszam = e.FileSorszam;
			RekordSorszam = e.RekordSorszam;
			Adat1 = e.Adat1;
		}
		
		public DBEszkozSeged Copy()
		{
			DBEszkozSeged c = new DBEszkozSeged();
			c.Refresh(this);
			return c;
		}
		
		public override string ToString() {
			return Id.ToString();
		}
		
		public string ToStringAll()
		{
			// Only Id is included.
			return string.Format("ID: {0};", Id);
		}
		#endregion
	}
}
