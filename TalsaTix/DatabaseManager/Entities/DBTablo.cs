/*
 * Represents a named item with a numeric id, a presence flag, a card, a zone and an optional image
 * attachment, and raises OnPropertyChanged when a property actually changes. The attachment is
 * kept as bytes and can be converted to and from a Bitmap and a BitmapSource on request. Refresh
 * and Copy cover the id, name, flag, card and zone, but not the attachment.
 */
using System;
using TalsaTix.Classes; using System.Data; using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities {
	public class DBTablo : EntityBase {
		private int _id;
		private string _idString;
		private string _nev;
		private bool _isBent;
		private byte[] _csatolmany;
		private System.Windows.Media.Imaging.BitmapSource _csatolmanyKep;
		private System.Drawing.Bitmap _csatolmanyBitmap;
		private DBKartya _kartya;
		private DBZona _zona;

		/// <summary>
		/// The zone starts as the result of DBZona.KULTER.Copy() rather than KULTER itself, because
		/// Refresh later writes into Zona in place.
		/// </summary>
		public DBTablo () {
			Id = 0;
			Nev = "";

			Csatolmany = new byte[0];

			this.Kartya = new DBKartya();
			this.Zona = DBZona.KULTER.Copy();
		}

		/// <summary>
		/// Loads only the ID, NEV and card columns from the row. The attachment needs a separate
		/// SetCsatolmanyFromRow call, and IsBent and Zona keep their defaults.
		/// </summary>
		public DBTablo (DataRow dr) : this() { 
			SetIdFromRow(dr);
			SetNevFromRow(dr);
			this.Kartya = new DBKartya(dr);
		}

		public int Id {
			get { return _id; }
			set {
				// IdString is rebuilt before the equality check, so setting 0 on a new instance
				// still yields "TA00000". The value 42 gives "TA00042", and 123456 gives
				// "TA123456".
				this.IdString = "TA" + value.ToString("00000");
				if ( value == _id )
					return;
				_id = value;
				OnPropertyChanged("Id");
			}
		}
		public String IdString {
			get { return _idString; }
			set {
				if ( _idString == value )
					return;
				_idString = value;
				OnPropertyChanged("IdString");
			}
		}
		public string Nev {
			get { return _nev; }
			set {
				if (_nev != value) {
					_nev = value;
					OnPropertyChanged("Nev");
				}
			}
		}
		public bool IsBent {
			get { return _isBent; }
			set {
				if (value == _isBent)
					return;
				_isBent = value;
				OnPropertyChanged("IsBent");
			}
		}
		public byte[] Csatolmany {
			get { return _csatolmany; }
			set {
				// These comparisons are by reference. A new array with equal content still raises
				// a notification, while editing the existing array in place raises none.
				if ( _csatolmany == value )
					return;
				_csatolmany = value;
				OnPropertyChanged("Csatolmany");
			}
		}
		public System.Windows.Media.Imaging.BitmapSource CsatolmanyKep {
			get { return _csatolmanyKep; }
			set {
				if ( _csatolmanyKep == value )
					return;
				_csatolmanyKep = value;
				OnPropertyChanged("CsatolmanyKep");
			}
		}
		public System.Drawing.Bitmap CsatolmanyBitmap {
			get { return _csatolmanyBitmap; }
			set {
				if ( _csatolmanyBitmap == value )
					return;
				_csatolmanyBitmap = value;
				OnPropertyChanged("CsatolmanyBitmap");
			}
		}
		public DBKartya Kartya {
			get { return _kartya; }
			set {
				if ( _kartya == value )
					return;
				_kartya = value;
				OnPropertyChanged("Kartya");
			}
		}
		public DBZona Zona {
			get { return _zona; }
			set {
				if ( value == _zona )
					return;
				_zona = value;
				OnPropertyChanged("Zona");
			}
		}

		#region Set From Functions

		public void SetIdFromRow ( DataRow dr ) {
			this.Id = int.Parse(dr["ID"].ToString());
		}

		public void SetNevFromRow ( DataRow dr ) {
			this.Nev = DataRowValue.GetRowValue( dr, "NEV", "" );
		}

		public void SetCsatolmanyFromRow ( DataRow dr ) {
			this.Csatolmany = DataRowValue.GetRowValue( dr, "CSATOLMANY", new byte[0] );
		}

		/// <summary>
		/// Builds the Bitmap first because the BitmapSource is made from CsatolmanyBitmap. An empty
		/// attachment leaves both images as they were.
		/// </summary>
		public void SetCsatolmanyKepFromCsatlomany()
		{
			if ( this.Csatolmany.Length > 0 ) {
				this.CsatolmanyBitmap = TalsaTix.Classes.ImageProcessing.ConvertByteArrayToBitmap(this.Csatolmany);
				this.CsatolmanyKep = TalsaTix.Classes.ImageProcessing.ConvertBitmapToBitmapImage(this.CsatolmanyBitmap, System.Drawing.Imaging.ImageFormat.Png);
			}
		}

		public void SetCsatolmanyFromCsatlomanyBitmap()
		{
			if ( CsatolmanyBitmap != null )
				this.Csatolmany = TalsaTix.Classes.ImageProcessing.ConvertBitmapToByteArrayWithStream(this.CsatolmanyBitmap, System.Drawing.Imaging.ImageFormat.Png);
		}

		#endregion

		public override string ToString()
		{
			return Nev;
		}

		#region Helper Functions

		/// <summary>
		/// Kartya and Zona are refreshed in place, so they keep their object identity. The
		/// attachment and its images are not copied.
		/// </summary>
		public void Refresh(DBTablo v)
		{
			this.Id = v.Id;
			this.Nev = v.Nev;
			this.IsBent = v.IsBent;
			this.Kartya.Refresh(v.Kartya);
			this.Zona.Refresh(v.Zona);
		}

		public DBTablo Copy()
		{
			DBTablo ret = new DBTablo();
			ret.Refresh(this);
			return ret;
		}

		#endregion

	}

}
