/*
 * Holds a distributor record with an id, name, note and an optional attached image kept in three
 * forms: raw bytes, a System.Drawing.Bitmap and a WPF BitmapSource. The two Set...FromCsatlomany
 * methods convert between the bytes and the image forms as PNG, and Refresh rebuilds the images
 * from the copied bytes. A static DISZTRIBUTOR instance with Id 1 is created before first use.
 */
using System.Data;
using System.Windows.Media.Imaging;
using System.Text;

using TalsaTix.Database;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
	public class DBDisztributor : TalsaTix.Classes.EntityBase
	{
		#region Variables
		#region Private
		private int _id;
		private string _nev;
		private string _megjegyzes;
		private byte[] _csatolmany;
		private BitmapSource _csatolmanyKep;
		private System.Drawing.Bitmap _csatolmanyBitmap;
		#endregion
		#region Public
		/// <summary>
		/// Creates the shared DISZTRIBUTOR instance with Id 1; its other fields keep the
		/// constructor's empty values.
		/// </summary>
		static DBDisztributor()
		{
			DISZTRIBUTOR = new DBDisztributor();
			DISZTRIBUTOR.Id = 1;
		}
		
		public static DBDisztributor DISZTRIBUTOR;
		#endregion
		#endregion
		
		#region Constructor
		public DBDisztributor()
		{
			Id = 0;
			Nev = "";
			Megjegyzes = "";
			// Starts as an empty array rather than null, because SetCsatolmanyKepFromCsatlomany
			// and Refresh read its Length.
			Csatolmany = new byte[0];
		}
		
		/// <summary>
		/// Does not read the CSATOLMANY column; SetCsatolmanyFromRow and then
		/// SetCsatolmanyKepFromCsatlomany must be called to load the image.
		/// </summary>
		public DBDisztributor(DataRow dr) : this()
		{
			SetIdFromRow(dr);
			SetNevFromRow(dr);
			SetMegjegyzesFromRow(dr);
		}
		#endregion
		
		#region Properties
		public int Id
		{
			get { return _id; }
			set
			{
				if (value == _id) {return;}
				_id = value;
				OnPropertyChanged("Id");
				OnPropertyChanged("IdString");
			}
		}
		
		public string IdString {
			// Id 7 gives DI00007.
			get { return string.Format("DI{0}", _id.ToString("00000"));  }
		}
		
		/// <summary> Disztributor neve. </summary>
		public string Nev {
			get { return _nev; }
			set {
				if (_nev != value)
				{
					_nev = value;
					OnPropertyChanged("Nev");
				}
			}
		}

		public string Megjegyzes {
			get { return _megjegyzes; }
			set {
				if (_megjegyzes != value)
				{
					_megjegyzes = value;
					OnPropertyChanged("Megjegyzes");
				}
			}
		}

		/// <summary> Csatolmány. </summary>
		public byte[] Csatolmany {
			get { return _csatolmany; }
			// Arrays compare by reference, so assigning a different array with the same bytes
			// still raises the event.
			set{ if (_csatolmany != value) { _csatolmany = value; OnPropertyChanged("Csatolmany"); } }
		}

		/// <summary> Csatolmány kép. </summary>
		public BitmapSource CsatolmanyKep {
			get { return _csatolmanyKep; }
			// Raises the event on every assignment, even of the same image.
			set { _csatolmanyKep = value; OnPropertyChanged("CsatolmanyKep");}
		}

		/// <summary> Csatolmány bitmap. </summary>
		public System.Drawing.Bitmap CsatolmanyBitmap {
			get { return _csatolmanyBitmap; }
			set{ if (_csatolmanyBitmap != value) { _csatolmanyBitmap = value; OnPropertyChanged("CsatolmanyBitmap");} }
		}
		#endregion
		
		#region Public Functions
		public void SetIdFromRow(DataRow dr)
		{
			Id = int.Parse(dr["ID"].ToString());
		}
		
		public void SetNevFromRow(DataRow dr)
		{
			Nev = DataRowValue.GetRowValue(dr, "NEV", "");
		}
		
		public void SetMegjegyzesFromRow(DataRow dr)
		{
			Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
		}

		public void SetCsatolmanyFromRow(DataRow dr)
		{
			Csatolmany = DataRowValue.GetRowValue(dr, "CSATOLMANY", new byte[0]);
		}
		
		public void SetCsatolmanyKepFromCsatlomany()
		{
			// An empty attachment leaves any earlier bitmap and image in place; Refresh clears
			// them in that case.
			if (Csatolmany.Length > 0)
			{
				CsatolmanyBitmap = ImageProcessing.ConvertByteArrayToBitmap(Csatolmany);
				CsatolmanyKep = ImageProcessing.ConvertBitmapToBitmapImage(CsatolmanyBitmap, System.Drawing.Imaging.ImageFormat.Png);
			}
		}

		public void SetCsatolmanyFromCsatlomanyBitmap()
		{
			if (CsatolmanyBitmap != null)
				Csatolmany = ImageProcessing.ConvertBitmapToByteArrayWithStream(CsatolmanyBitmap, System.Drawing.Imaging.ImageFormat.Png);
		}
		
		public override string ToString()
		{
			return Nev;
		}
		
		public string ToStringAll()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ID: {0}; Nev: {1}; Megjegyzés: {2} ", IdString, Nev, Megjegyzes));
			return sb.ToString();
		}
		
		public void Refresh(DBDisztributor v)
		{
			Id = v.Id;
			Nev = v.Nev;
			Megjegyzes = v.Megjegyzes;
			// Shares v's byte array rather than copying its contents.
			Csatolmany = v.Csatolmany;
			SetCsatolmanyKepFromCsatlomany();
			if (Csatolmany.Length == 0)
			{
				CsatolmanyBitmap = null;
				CsatolmanyKep = null;
			}
		}
		
		public DBDisztributor Copy()
		{
			DBDisztributor c = new DBDisztributor();
			c.Refresh(this);
			return c;
		}
		#endregion
	}
}
