/*
 * Holds thirty unsigned version counters and moves them between three forms: rows of a DataTable,
 * a flat little-endian byte packet, and other instances. The DataTable constructor reads one
 * counter per row in a fixed row order. ToBytes and FromBytes use a different, fixed field order
 * that the two methods must share. The first twenty counters are always required. The last ten are
 * optional: missing rows leave them at 0, and FromBytes accepts packets that stop after the
 * required part. Refresh, Copy and Equals each cover all thirty counters, so a new counter has to
 * be added to every one of these places.
 */
using TalsaTix.Communications;
using TalsaTix.Classes;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
	/// <summary>
	/// Packet entity whose wire size grows from BaseSize up to Size as optional counters are added
	/// at the end.
	/// </summary>
	public class DBTablaVerzio : EntityBase, IPacket
	{
		/// <summary>
		/// Minimum packet length: 20 required uint counters of 4 bytes each, so 80 bytes (Csatorna
		/// through Hibalista in ToBytes order).
		/// </summary>
		public const int BaseSize = 4 * 20;
		/// <summary>
		/// Full packet length: all 30 uint counters of 4 bytes each, so 120 bytes. This must equal
		/// the number of Write calls times 4.
		/// </summary>
		public const int Size = 4 * 30;

		private uint _csatornaVerzio;
		private uint _eszkozVerzio;
		private uint _beallitasVerzio;
		private uint _kartyaCsoportVerzio;
		private uint _kartyaCsoportVerzioEszkoz;
		private uint _kartyaVerzio;
		private uint _kartyaVerzioEszkoz;
		private uint _kartyaIndexVerzioEszkoz;
		private uint _bentlevoVerzio;
		private uint _bentlevoVerzioEszkoz;
		private uint _programBeallitasVerzio;
		private uint _tulajdonsagVerzio;
		private uint _vendegCsoportVerzio;
		private uint _vendegVerzio;
		private uint _felhasznaloCsoportVerzio;
		private uint _felhasznaloVerzio;
		private uint _zonaVerzio;
		private uint _parancsVerzio;
		private uint _strukturaVerzio;
		private uint _hibalistaVerzio;
		private uint _meroModulVerzio;
		private uint _beallitasPCVerzio;
		private uint _teruletVerzio;
		private uint _ertesitesVerzio;
		private uint _felhasznaloErtesitesVerzio;
		private uint _utvonalCsomopontVerzio;
		private uint _utvonalVerzio;
		private uint _jarmuVerzio;
		private uint _cegVerzio;

		/// <summary>
		/// Last counter in both the row order and the byte order, so older sources that lack it
		/// still load with a value of 0.
		/// </summary>
		private uint _beallitasDinamikusVerzio;		

		public DBTablaVerzio() { }
		/// <summary>
		/// Consumes rows strictly by position, never by key. Rows 0 to 19 must exist, otherwise the
		/// DataRowCollection indexer throws. Rows 20 to 29 are read only while the table still has
		/// rows. For example, a 22-row table sets MeroModul and BeallitasPC and leaves the other
		/// eight optional counters at 0.
		/// </summary>
		public DBTablaVerzio(DataTable dt) : this()
		{
			int row = 0;

			// The row order here differs from the byte order in ToBytes and FromBytes. Row 3 is
			// FelhasznaloCsoport, but byte offset 12 is KartyaCsoport. Reordering one sequence
			// does not change the other.
			SetCsatornaVerzioFromRow(dt.Rows[row++]);
			SetEszkozVerzioFromRow(dt.Rows[row++]);
			SetBeallitasVerzioFromRow(dt.Rows[row++]);
			SetFelhasznaloCsoportVerzioFromRow(dt.Rows[row++]);
			SetFelhasznaloVerzioFromRow(dt.Rows[row++]);
			SetProgramBeallitasVerzioFromRow(dt.Rows[row++]);
			SetKartyaCsoportVerzioFromRow(dt.Rows[row++]);
			SetKartyaCsoportVerzioEszkozFromRow(dt.Rows[row++]);
			SetKartyaVerzioFromRow(dt.Rows[row++]);
			SetKartyaVerzioEszkozFromRow(dt.Rows[row++]);
			SetKartyaIndexVerzioEszkozFromRow(dt.Rows[row++]);
			SetBentlevoVerzioFromRow(dt.Rows[row++]);
			SetBentlevoVerzioEszkozFromRow(dt.Rows[row++]);
			SetTulajdonsagVerzioFromRow(dt.Rows[row++]);
			SetVendegCsoportVerzioFromRow(dt.Rows[row++]);
			SetVendegVerzioFromRow(dt.Rows[row++]);
			SetZonaVerzioFromRow(dt.Rows[row++]);
			SetParancsVerzioFromRow(dt.Rows[row++]);
			SetStrukturaVerzioFromRow(dt.Rows[row++]);

			// Last mandatory row (index 19). Every row after this one is guarded by a Count check.
			SetHibalistaVerzioFromRow(dt.Rows[row++]);

			// Each guard compares Count with the running index, so the optional rows are taken in
			// sequence and reading stops at the first missing one.
			if (dt.Rows.Count > row) SetMeroModulVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetBeallitasPCVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetTeruletVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetErtesitesVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetFelhsznaloErtesitesVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetUtvonalCsomopontVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetUtvonalVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetJarmuVerzioFromRow(dt.Rows[row++]);
			if (dt.Rows.Count > row) SetCegVerzioFromRow(dt.Rows[row++]);

			if (dt.Rows.Count > row) SetBeallitasDinamikusVerzioFromRow(dt.Rows[row++]);
		}

		/// <summary>
		/// The counter properties are plain get/set with no change notification, unlike the
		/// EntityBase properties in DBTablo.
		/// </summary>
		public uint CsatornaVerzio {
			get { return _csatornaVerzio; }
			set { _csatornaVerzio = value; }
		}

		public uint EszkozVerzio {
			get { return _eszkozVerzio; }
			set { _eszkozVerzio = value; }
		}

		public uint BeallitasVerzio {
			get { return _beallitasVerzio; }
			set { _beallitasVerzio = value; }
		}

		public uint KartyaCsoportVerzio {
			get { return _kartyaCsoportVerzio; }
			set { _kartyaCsoportVerzio = value; }
		}

		public uint KartyaCsoportVerzioEszkoz {
			get { return _kartyaCsoportVerzioEszkoz; }
			set { _kartyaCsoportVerzioEszkoz = value; }
		}

		public uint KartyaVerzio {
			get { return _kartyaVerzio; }
			set { _kartyaVerzio = value; }
		}

		public uint KartyaVerzioEszkoz {
			get { return _kartyaVerzioEszkoz; }
			set { _kartyaVerzioEszkoz = value; }
		}

		public uint KartyaIndexVerzioEszkoz {
			get { return _kartyaIndexVerzioEszkoz; }
			set { _kartyaIndexVerzioEszkoz = value; }
		}

		public uint BentlevoVerzio {
			get { return _bentlevoVerzio; }
			set { _bentlevoVerzio = value; }
		}

		public uint BentlevoVerzioEszkoz {
			get { return _bentlevoVerzioEszkoz; }
			set { _bentlevoVerzioEszkoz = value; }
		}

		public uint ProgramBeallitasVerzio {
			get { return _programBeallitasVerzio; }
			set { _programBeallitasVerzio = value; }
		}

		public uint TulajdonsagVerzio {
			get { return _tulajdonsagVerzio; }
			set { _tulajdonsagVerzio = value; }
		}

		public uint VendegCsoportVerzio {
			get { return _vendegCsoportVerzio; }
			set { _vendegCsoportVerzio = value; }
		}

		public uint VendegVerzio {
			get { return _vendegVerzio; }
			set { _vendegVerzio = value; }
		}

		public uint FelhasznaloCsoportVerzio {
			get { return _felhasznaloCsoportVerzio; }
			set { _felhasznaloCsoportVerzio = value; }
		}

		public uint FelhasznaloVerzio {
			get { return _felhasznaloVerzio; }
			set { _felhasznaloVerzio = value; }
		}

		public uint ZonaVerzio {
			get { return _zonaVerzio; }
			set { _zonaVerzio = value; }
		}

		public uint ParancsVerzio {
			get { return _parancsVerzio; }
			set { _parancsVerzio = value; }
		}

		public uint StrukturaVerzio {
			get { return _strukturaVerzio; }
			set { _strukturaVerzio = value; }
		}

		public uint HibalistaVerzio {
			get { return _hibalistaVerzio; }
			set { _hibalistaVerzio = value; }
		}

		public uint MeroModulVerzio {
			get { return _meroModulVerzio; }
			set { _meroModulVerzio = value; }
		}

		public uint BeallitasPCVerzio {
			get { return _beallitasPCVerzio; }
			set { _beallitasPCVerzio = value; }
		}

		public uint TeruletVerzio {
			get { return _teruletVerzio; }
			set { _teruletVerzio = value; }
		}

		public uint ErtesitesVerzio {
			get { return _ertesitesVerzio; }
			set { _ertesitesVerzio = value; }
		}

		public uint FelhasznaloErtesitesVerzio {
			get { return _felhasznaloErtesitesVerzio; }
			set { _felhasznaloErtesitesVerzio = value; }
		}

		public uint UtvonalCsomopontVerzio {
			get { return _utvonalCsomopontVerzio; }
			set { _utvonalCsomopontVerzio = value; }
		}

		public uint UtvonalVerzio {
			get { return _utvonalVerzio; }
			set { _utvonalVerzio = value; }
		}

		public uint JarmuVerzio {
			get { return _jarmuVerzio; }
			set { _jarmuVerzio = value; }
		}

		public uint CegVerzio {
			get { return _cegVerzio; }
			set { _cegVerzio = value; }
		}

		public uint BeallitasDinamikusVerzio {
			get { return _beallitasDinamikusVerzio; }
			set { _beallitasDinamikusVerzio = value; }
		}		

		/// <summary>
		/// Every Set...FromRow method reads the value from column index 2, not by column name. It
		/// parses the cell's ToString text with uint.Parse, so non-numeric text throws
		/// FormatException, and a negative value or one above uint.MaxValue throws
		/// OverflowException.
		/// </summary>
		public void SetCsatornaVerzioFromRow(DataRow dr)
		{
			CsatornaVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetEszkozVerzioFromRow(DataRow dr)
		{
			EszkozVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetBeallitasVerzioFromRow(DataRow dr)
		{
			BeallitasVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetKartyaCsoportVerzioFromRow(DataRow dr)
		{
			KartyaCsoportVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetKartyaCsoportVerzioEszkozFromRow(DataRow dr)
		{
			KartyaCsoportVerzioEszkoz = uint.Parse(dr[2].ToString());
		}

		public void SetKartyaVerzioFromRow(DataRow dr)
		{
			KartyaVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetKartyaVerzioEszkozFromRow(DataRow dr)
		{
			KartyaVerzioEszkoz = uint.Parse(dr[2].ToString());
		}

		public void SetKartyaIndexVerzioEszkozFromRow(DataRow dr)
		{
			KartyaIndexVerzioEszkoz = uint.Parse(dr[2].ToString());
		}

		public void SetBentlevoVerzioFromRow(DataRow dr)
		{
			BentlevoVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetBentlevoVerzioEszkozFromRow(DataRow dr)
		{
			BentlevoVerzioEszkoz = uint.Parse(dr[2].ToString());
		}

		public void SetProgramBeallitasVerzioFromRow(DataRow dr)
		{
			ProgramBeallitasVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetTulajdonsagVerzioFromRow(DataRow dr)
		{
			TulajdonsagVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetVendegCsoportVerzioFromRow(DataRow dr)
		{
			VendegCsoportVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetVendegVerzioFromRow(DataRow dr)
		{
			VendegVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetFelhasznaloCsoportVerzioFromRow(DataRow dr)
		{
			FelhasznaloCsoportVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetFelhasznaloVerzioFromRow(DataRow dr)
		{
			FelhasznaloVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetZonaVerzioFromRow(DataRow dr)
		{
			ZonaVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetParancsVerzioFromRow(DataRow dr)
		{
			ParancsVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetStrukturaVerzioFromRow(DataRow dr)
		{
			StrukturaVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetHibalistaVerzioFromRow(DataRow dr)
		{
			HibalistaVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetMeroModulVerzioFromRow(DataRow dr)
		{
			MeroModulVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetBeallitasPCVerzioFromRow(DataRow dr)
		{
			BeallitasPCVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetTeruletVerzioFromRow(DataRow dr)
		{
			TeruletVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetErtesitesVerzioFromRow(DataRow dr)
		{
			ErtesitesVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetFelhsznaloErtesitesVerzioFromRow(DataRow dr)
		{
			FelhasznaloErtesitesVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetUtvonalCsomopontVerzioFromRow(DataRow dr)
		{
			UtvonalCsomopontVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetUtvonalVerzioFromRow(DataRow dr)
		{
			UtvonalVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetJarmuVerzioFromRow(DataRow dr)
		{
			JarmuVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetCegVerzioFromRow(DataRow dr)
		{
			CegVerzio = uint.Parse(dr[2].ToString());
		}

		public void SetBeallitasDinamikusVerzioFromRow(DataRow dr)
		{
			BeallitasDinamikusVerzio = uint.Parse(dr[2].ToString());
		}		

		public override string ToString()
		{
			return "";
		}

		public string ToStringAll()
		{
			return "";
		}

		#region Segédfüggvények

		/// <summary>
		/// Copies all thirty counters from d into this instance through the property setters. A
		/// null d throws NullReferenceException.
		/// </summary>
		public void Refresh(DBTablaVerzio d)
		{
			CsatornaVerzio = d.CsatornaVerzio;
			EszkozVerzio = d.EszkozVerzio;
			BeallitasVerzio = d.BeallitasVerzio;
			KartyaCsoportVerzio = d.KartyaCsoportVerzio;
			KartyaCsoportVerzioEszkoz = d.KartyaCsoportVerzioEszkoz;
			KartyaVerzio = d.KartyaVerzio;
			KartyaVerzioEszkoz = d.KartyaVerzioEszkoz;
			KartyaIndexVerzioEszkoz = d.KartyaIndexVerzioEszkoz;
			BentlevoVerzio = d.BentlevoVerzio;
			BentlevoVerzioEszkoz = d.BentlevoVerzioEszkoz;
			ProgramBeallitasVerzio = d.ProgramBeallitasVerzio;
			TulajdonsagVerzio = d.TulajdonsagVerzio;
			VendegCsoportVerzio = d.VendegCsoportVerzio;
			VendegVerzio = d.VendegVerzio;
			FelhasznaloCsoportVerzio = d.FelhasznaloCsoportVerzio;
			FelhasznaloVerzio = d.FelhasznaloVerzio;
			ZonaVerzio = d.ZonaVerzio;
			ParancsVerzio = d.ParancsVerzio;
			StrukturaVerzio = d.StrukturaVerzio;
			HibalistaVerzio = d.HibalistaVerzio;
			MeroModulVerzio = d.MeroModulVerzio;
			BeallitasPCVerzio = d.BeallitasPCVerzio;
			TeruletVerzio = d.TeruletVerzio;
			ErtesitesVerzio = d.ErtesitesVerzio;
			FelhasznaloErtesitesVerzio = d.FelhasznaloErtesitesVerzio;
			UtvonalCsomopontVerzio = d.UtvonalCsomopontVerzio;
			UtvonalVerzio = d.UtvonalVerzio;
			JarmuVerzio = d.JarmuVerzio;
			CegVerzio = d.CegVerzio;
			BeallitasDinamikusVerzio = d.BeallitasDinamikusVerzio;
		}

		/// <summary>
		/// Builds a fresh instance and fills it with Refresh, so the copy holds exactly the fields
		/// that Refresh copies.
		/// </summary>
		public DBTablaVerzio Copy()
		{
			DBTablaVerzio ret = new DBTablaVerzio();
			ret.Refresh(this);
			return ret;
		}

		/// <summary>
		/// Value comparison over all thirty counters; any single difference returns false. This is
		/// an overload with a DBTablaVerzio parameter, so calls typed as object do not reach it. A
		/// null tv throws NullReferenceException.
		/// </summary>
		public bool Equals(DBTablaVerzio tv)
		{
			if (CsatornaVerzio != tv.CsatornaVerzio
				|| EszkozVerzio != tv.EszkozVerzio
				|| BeallitasVerzio != tv.BeallitasVerzio
				|| KartyaCsoportVerzio != tv.KartyaCsoportVerzio
				|| KartyaCsoportVerzioEszkoz != tv.KartyaCsoportVerzioEszkoz
				|| KartyaVerzio != tv.KartyaVerzio
				|| KartyaVerzioEszkoz != tv.KartyaVerzioEszkoz
				|| KartyaIndexVerzioEszkoz != tv.KartyaIndexVerzioEszkoz
				|| BentlevoVerzio != tv.BentlevoVerzio
				|| BentlevoVerzioEszkoz != tv.BentlevoVerzioEszkoz
				|| ProgramBeallitasVerzio != tv.ProgramBeallitasVerzio
				|| TulajdonsagVerzio != tv.TulajdonsagVerzio
				|| VendegCsoportVerzio != tv.VendegCsoportVerzio
				|| VendegVerzio != tv.VendegVerzio
				|| FelhasznaloCsoportVerzio != tv.FelhasznaloCsoportVerzio
				|| FelhasznaloVerzio != tv.FelhasznaloVerzio
				|| ZonaVerzio != tv.ZonaVerzio
				|| ParancsVerzio != tv.ParancsVerzio
				|| StrukturaVerzio != tv.StrukturaVerzio
				|| HibalistaVerzio != tv.HibalistaVerzio
				|| MeroModulVerzio != tv.MeroModulVerzio
				|| BeallitasPCVerzio != tv.BeallitasPCVerzio
				|| TeruletVerzio != tv.TeruletVerzio
				|| ErtesitesVerzio != tv.ErtesitesVerzio
				|| FelhasznaloErtesitesVerzio != tv.FelhasznaloErtesitesVerzio
				|| UtvonalCsomopontVerzio != tv.UtvonalCsomopontVerzio
				|| UtvonalVerzio != tv.UtvonalVerzio
				|| JarmuVerzio != tv.JarmuVerzio
				|| CegVerzio != tv.CegVerzio
				|| BeallitasDinamikusVerzio != tv.BeallitasDinamikusVerzio)
				return false;

			return true;
		}

		#endregion

		#region IPacket

		/// <summary>
		/// Used as the initial MemoryStream capacity in ToBytes, so serialization writes exactly
		/// Size bytes.
		/// </summary>
		public int GetSize()
		{
			return Size;
		}

		/// <summary>
		/// Minimum length that FromBytes accepts, not the full length. This allows shorter packets
		/// that carry only the required counters.
		/// </summary>
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		/// <summary>
		/// Serializes the counters as consecutive 4-byte little-endian uints, the BinaryWriter
		/// encoding. The write order must match the read order in FromBytes field for field.
		/// </summary>
		public byte[] ToBytes()
		{
			// The capacity equals the final length, 120 bytes. This matters because GetBuffer
			// below returns the whole internal buffer, not only the written part.
			using (System.IO.MemoryStream _memory = new System.IO.MemoryStream(GetSize())) {
				System.IO.BinaryWriter _write = new System.IO.BinaryWriter(_memory);

				// Byte offsets follow this order: CsatornaVerzio at 0, EszkozVerzio at 4, and so
				// on up to BeallitasDinamikusVerzio at 116.
				_write.Write(CsatornaVerzio);
				_write.Write(EszkozVerzio);
				_write.Write(BeallitasVerzio);
				_write.Write(KartyaCsoportVerzio);
				_write.Write(KartyaCsoportVerzioEszkoz);
				_write.Write(KartyaVerzio);
				_write.Write(KartyaVerzioEszkoz);
				_write.Write(KartyaIndexVerzioEszkoz);
				_write.Write(BentlevoVerzio);
				_write.Write(BentlevoVerzioEszkoz);
				_write.Write(ProgramBeallitasVerzio);
				_write.Write(TulajdonsagVerzio);
				_write.Write(VendegCsoportVerzio);
				_write.Write(VendegVerzio);
				_write.Write(FelhasznaloCsoportVerzio);
				_write.Write(FelhasznaloVerzio);
				_write.Write(ZonaVerzio);
				_write.Write(ParancsVerzio);
				_write.Write(StrukturaVerzio);
				_write.Write(HibalistaVerzio);
				_write.Write(MeroModulVerzio);
				_write.Write(BeallitasPCVerzio);
				_write.Write(TeruletVerzio);
				_write.Write(ErtesitesVerzio);
				_write.Write(FelhasznaloErtesitesVerzio);
				_write.Write(UtvonalCsomopontVerzio);
				_write.Write(UtvonalVerzio);
				_write.Write(JarmuVerzio);
				_write.Write(CegVerzio);
				_write.Write(BeallitasDinamikusVerzio);

				_write.Flush();
				// GetBuffer returns the stream's backing array. If more bytes were written than
				// Size, the stream would grow and the returned array would be longer than the
				// data, with trailing unused bytes.
				return _memory.GetBuffer();
			}
		}

		/// <summary>
		/// Loads counters from a packet written in ToBytes order, overwriting the backing fields
		/// directly. Packets shorter than BaseSize are rejected before anything is read, so a
		/// rejected call leaves the current values unchanged.
		/// </summary>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// A length of 80 passes, 79 throws. Lengths between 80 and 120 are let through to the
			// reader below.
			if (data.Length < GetSizeFromBytes())
				throw new ArgumentException("A 'data' mérete túl kicsi.");

			using (System.IO.MemoryStream _memory = new System.IO.MemoryStream(data)) {
				System.IO.BinaryReader _read = new System.IO.BinaryReader(_memory);

				// The backing fields are passed with ref because properties cannot be passed by
				// reference. As a result, these reads bypass the property setters.
				Communications.Packets.ReadFromReader(_read, ref _csatornaVerzio);
				Communications.Packets.ReadFromReader(_read, ref _eszkozVerzio);
				Communications.Packets.ReadFromReader(_read, ref _beallitasVerzio);
				Communications.Packets.ReadFromReader(_read, ref _kartyaCsoportVerzio);
				Communications.Packets.ReadFromReader(_read, ref _kartyaCsoportVerzioEszkoz);
				Communications.Packets.ReadFromReader(_read, ref _kartyaVerzio);
				Communications.Packets.ReadFromReader(_read, ref _kartyaVerzioEszkoz);
				Communications.Packets.ReadFromReader(_read, ref _kartyaIndexVerzioEszkoz);
				Communications.Packets.ReadFromReader(_read, ref _bentlevoVerzio);
				Communications.Packets.ReadFromReader(_read, ref _bentlevoVerzioEszkoz);
				Communications.Packets.ReadFromReader(_read, ref _programBeallitasVerzio);
				Communications.Packets.ReadFromReader(_read, ref _tulajdonsagVerzio);
				Communications.Packets.ReadFromReader(_read, ref _vendegCsoportVerzio);
				Communications.Packets.ReadFromReader(_read, ref _vendegVerzio);
				Communications.Packets.ReadFromReader(_read, ref _felhasznaloCsoportVerzio);
				Communications.Packets.ReadFromReader(_read, ref _felhasznaloVerzio);
				Communications.Packets.ReadFromReader(_read, ref _zonaVerzio);
				Communications.Packets.ReadFromReader(_read, ref _parancsVerzio);
				Communications.Packets.ReadFromReader(_read, ref _strukturaVerzio);

				Communications.Packets.ReadFromReader(_read, ref _hibalistaVerzio);

				// The ten optional counters lie beyond the 80 bytes that the length check
				// guarantees, and they are read with ReadFromReaderCheckLength instead of
				// ReadFromReader.
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _meroModulVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _beallitasPCVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _teruletVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _ertesitesVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _felhasznaloErtesitesVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _utvonalCsomopontVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _utvonalVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _jarmuVerzio);
				Communications.Packets.ReadFromReaderCheckLength(_read, ref _cegVerzio);

				Communications.Packets.ReadFromReaderCheckLength(_read, ref _beallitasDinamikusVerzio);				
			}
		}
		#endregion
	}
}
