/*
 * Pairs a DBTulajdonsag with a selection flag and moves the pair to and from XML. The element
 * constructor reads the ID, NEV and IS_SELECTED attributes, and SaveToXml writes the same three
 * back under a parent element.
 */
namespace TalsaTix.DatabaseManager.Entities {
	#region Using Directives

	using Classes;
	using TalsaTix.Xml;

	#endregion

	public class SettingsWindowTabloTulajdonsag : EntityBase {
		#region Private Fields

		private DBTulajdonsag _tulajdonsag;
		private bool _isSelected;

		#endregion

		#region Static Methods and Operators

		/// <summary>
		/// Builds a fresh default instance on every read, so a caller can change the result without
		/// affecting other callers.
		/// </summary>
		public static SettingsWindowTabloTulajdonsag Alap {
			get {
				var e = new SettingsWindowTabloTulajdonsag();
				e.Tulajdonsag = new DBTulajdonsag();
				e.IsSelected = false;
				return e;
			}
		}

		#endregion

		#region Constructors and Destructors

		public SettingsWindowTabloTulajdonsag() {
			Tulajdonsag = new DBTulajdonsag();
		}

		public SettingsWindowTabloTulajdonsag(XmlExtendedElement TABLO_TULAJDONSAG) : this() {
			// A missing ID defaults to "0", but a non-numeric value makes int.Parse throw. Only
			// the exact text "1" sets IsSelected.
			Tulajdonsag.Id = int.Parse(XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "ID", "0"));
			Tulajdonsag.Nev = XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "NEV", "");
			IsSelected = XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "IS_SELECTED", "0") == "1";
		}

		#endregion

		#region Public Properties

		public DBTulajdonsag Tulajdonsag {
			get { return _tulajdonsag; }
			set {
				if (_tulajdonsag == value) return;
				_tulajdonsag = value;
				OnPropertyChanged("Tulajdonsag");
			}
		}

		public bool IsSelected {
			get { return _isSelected; }
			set {
				if (_isSelected == value) return;
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		#endregion

		#region Public methods

		public void SaveToXml(XmlExtendedElement PARENT) {
			var t = (XmlExtendedElement) PARENT.AddNodeWithPath("TULAJDONSAG[new()]");

			t.AddNodeWithPath("@ID", Tulajdonsag.Id);
			t.AddNodeWithPath("@NEV", Tulajdonsag.Nev);
			// Written as 1 or 0 so that the constructor's comparison with "1" reads the flag back
			// unchanged.
			t.AddNodeWithPath("@IS_SELECTED", IsSelected ? 1 : 0);
		}

		public SettingsWindowTabloTulajdonsag Copy() {
			var e = new SettingsWindowTabloTulajdonsag();
			e.Tulajdonsag = Tulajdonsag.Copy();
			e.IsSelected = IsSelected;
			return e;
		}
		#endregion
	}
}
