/*
 * Converts between raw device byte frames and typed packet objects, and builds the configuration
 * frame sent back to the device. A status packet decodes a 48-byte frame into counters, error and
 * mode bit fields, barcode and colour readings, and turns the bit fields into comma-separated
 * text. A state packet reads a 14-byte header of indices, cycle time and timestamp, then hands the
 * remaining bytes to its status packet, so the header must be read first. Configuration data flows
 * from XML elements into per-side list packets, which ConfigurePacket joins into one frame in a
 * fixed left/right order that FromBytes reads back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.ComponentModel;

using TalsaTix.Communications;

namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo
{
	#region ALLEDEXUvegvizsgaloStatusBasePacket

	/// <summary>
	/// Property setters raise OnPropertyChanged only when the new value differs from the stored
	/// one, so assigning the same value again is silent.
	/// </summary>
	public class ALLEDEXUvegvizsgaloStatusBasePacket : AStatusBasePacket, ILog, IPacket
	{
		/// <summary>
		/// Frame size adds up as 4 (counter) + 2 (reset count) + 2 (error) + 32 (barcode) + 5
		/// single bytes + 2 (Feny) + 1 (Ajto) = 48, provided Barcode holds BARCODELENGTH bytes.
		/// </summary>
		public const int BaseSize = 48;
		public const int BARCODELENGTH = 32;

		private UInt32 _counter;
		private UInt16 _resetCnt;

		private byte[] _barcode;
		private byte _productType;
		private byte _mode;
		private byte _r;
		private byte _g;
		private byte _b;
		private UInt16 _feny;
		private byte _ajto;

		/// <summary>
		/// Text forms are filled only by FromBytes from _error, _mode and _barcode; setting Mode or
		/// Barcode through their properties leaves these strings unchanged.
		/// </summary>
		private string _barcodeString;
		private string _modeString;

		/// <summary>
		/// Barcode starts as a BARCODELENGTH-byte buffer, which FromBytes passes to the reader by
		/// reference, and the strings start empty so ListProperties never returns nulls.
		/// </summary>
		public ALLEDEXUvegvizsgaloStatusBasePacket()
		{
			Adat = new byte[0];
			Barcode = new byte[BARCODELENGTH];
			ErrorString = "";
			BarcodeString = "";
			ModeString = "";
		}

		/// <summary>
		/// The row's "ADAT" column must hold a byte array of at least 48 bytes; any other type
		/// fails the cast, and a shorter array raises PacketException in FromBytes.
		/// </summary>
		public ALLEDEXUvegvizsgaloStatusBasePacket(DataRow dr)
			: this()
		{
			FromBytes((byte[])dr["ADAT"]);
		}

		public UInt32 Counter
		{
			get { return _counter; }
			set
			{
				if (_counter != value)
				{
					_counter = value;
					OnPropertyChanged("Counter");
				}
			}
		}

		public UInt16 ResetCnt
		{
			get { return _resetCnt; }
			set
			{
				if (_resetCnt != value)
				{
					_resetCnt = value;
					OnPropertyChanged("ResetCnt");
				}
			}
		}


		public byte[] Barcode
		{
			get { return _barcode; }
			set
			{
				// The comparison is by reference, so editing bytes inside the current array raises
				// no notification, while assigning a new array with equal contents does.
				if (_barcode != value)
				{
					_barcode = value;
					OnPropertyChanged("Barcode");
				}
			}
		}


		public byte ProductType
		{
			get { return _productType; }
			set
			{
				if (_productType != value)
				{
					_productType = value;
					OnPropertyChanged("ProductType");
				}
			}
		}

		public byte Mode
		{
			get { return _mode; }
			set
			{
				if (_mode != value)
				{
					_mode = value;
					OnPropertyChanged("Mode");
				}
			}
		}

		public byte R
		{
			get { return _r; }
			set
			{
				if (_r != value)
				{
					_r = value;
					OnPropertyChanged("R");
				}
			}
		}

		public byte G
		{
			get { return _g; }
			set
			{
				if (_g != value)
				{
					_g = value;
					OnPropertyChanged("G");
				}
			}
		}

		public byte B
		{
			get { return _b; }
			set
			{
				if (_b != value)
				{
					_b = value;
					OnPropertyChanged("B");
				}
			}
		}

		public UInt16 Feny
		{
			get { return _feny; }
			set
			{
				if (_feny != value)
				{
					_feny = value;
					OnPropertyChanged("Feny");
				}
			}
		}

		public byte Ajto
		{
			get { return _ajto; }
			set
			{
				if (_ajto != value)
				{
					_ajto = value;
					OnPropertyChanged("Ajto");
				}
			}
		}

		public string BarcodeString
		{
			get { return _barcodeString; }
			set
			{
				if (_barcodeString != value)
				{
					_barcodeString = value;
					OnPropertyChanged("BarcodeString");
				}
			}
		}

		public string ModeString
		{
			get { return _modeString; }
			set
			{
				if (_modeString != value)
				{
					_modeString = value;
					OnPropertyChanged("ModeString");
				}
			}
		}

		/// <summary>
		/// Holds the same array reference last passed to FromBytes, not a copy.
		/// </summary>
		public byte[] Adat { get; private set; }

		#region overriden methods

		/// <summary>
		/// isbp must be this packet type, because the as cast yields null for any other type. Only
		/// Error, Counter, ResetCnt and ErrorString are carried over.
		/// </summary>
		public override void Refresh(AStatusBasePacket isbp)
		{
			ALLEDEXUvegvizsgaloStatusBasePacket sbp = isbp as ALLEDEXUvegvizsgaloStatusBasePacket;

			Error = sbp.Error;
			Counter = sbp.Counter;
			ResetCnt = sbp.ResetCnt;
			ErrorString = sbp.ErrorString;
		}

		/// <summary>
		/// The copy holds only what Refresh transfers; barcode, mode, colour, light and door fields
		/// keep the constructor defaults.
		/// </summary>
		public override AStatusBasePacket Copy()
		{
			ALLEDEXUvegvizsgaloStatusBasePacket t = new ALLEDEXUvegvizsgaloStatusBasePacket();
			t.Refresh(this);
			return t;
		}

		public override UInt32 GetError()
		{
			return Error;
		}

		/// <summary>
		/// The list carries no names, so its order is the only key to each value.
		/// </summary>
		public List<string> ListProperties()
		{
			List<string> lst = new List<string>();
			lst.Add(ProductType.ToString());
			lst.Add(Counter.ToString());
			lst.Add(ResetCnt.ToString());
			lst.Add(ErrorString);
			lst.Add(BarcodeString);
			lst.Add(Mode.ToString());
			lst.Add(ModeString);
			lst.Add(R.ToString());
			lst.Add(G.ToString());
			lst.Add(B.ToString());
			lst.Add(Feny.ToString());
			lst.Add(Ajto.ToString());

			return lst;
		}

		public override int GetSize()
		{
			return BaseSize;
		}

		/// <summary>
		/// FromBytes uses this as the minimum input length.
		/// </summary>
		public override int GetSizeFromBytes()
		{
			return BaseSize;
		}

		/// <summary>
		/// Only counter, reset count and error are written, 8 bytes in all. GetBuffer returns the
		/// stream's internal array, whose length is the 48-byte capacity reserved from GetSize, so
		/// the remaining 40 bytes stay zero.
		/// </summary>
		public override byte[] ToBytes()
		{
			using (MemoryStream mw = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mw);
				bw.Write(_counter);
				bw.Write(_resetCnt);
				// The cast keeps the low 16 bits, matching the two-byte error field that FromBytes
				// reads.
				bw.Write((UInt16)_error);

				bw.Flush();
				return mw.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// A short array is rejected before any field changes. Longer arrays are accepted, and
			// bytes past the 48th are ignored.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			// Adat is assigned before parsing, so it keeps the new array even if a later read
			// throws.
			Adat = data;

			using (MemoryStream mr = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mr);
				Packets.ReadFromReader(br, ref _counter);
				Packets.ReadFromReader(br, ref _resetCnt);
				// The value is stored straight into _error rather than through a property, so no
				// change notification is raised here for it.
				_error = br.ReadUInt16();

				Packets.ReadFromReader(br, ref _barcode);
				Packets.ReadFromReader(br, ref _productType);
				Packets.ReadFromReader(br, ref _mode);
				Packets.ReadFromReader(br, ref _r);
				Packets.ReadFromReader(br, ref _g);
				Packets.ReadFromReader(br, ref _b);
				Packets.ReadFromReader(br, ref _feny);
				Packets.ReadFromReader(br, ref _ajto);

				/*
				 Error  
				0x0001 Üveg pozíció hiba
				0x0002 Mindkét oldalon legalább 1 érzékelő jelez
				0x0004 Üvegszín beazonosítása sikertelen
				0x0008 Keretléc beazonosítása sikertelen
				0x0010 Beazonosított üvegszínhez és keretléchez nem tartozik termék
				0x0020 Nyomtató hiba
				0x0100 A cimkét nem ragasztották fel a megadott időkorlát alatt
				0x0200 A cimkét nem ragasztották fel a megadott időkorlát alatt
				0x0400 A cimke ragasztás alatt üveg pozíciós hiba
				0x1000 Paraméter memória megsérült
				0x2000 NVram memória megsérült
				0x4000 MMC memória megsérült, vagy nincs kártya behelyezve
			 */
				StringBuilder sb = new StringBuilder();
				// Each set bit appends its text followed by a comma. For example, _error 0x0005
				// has bits 0x0001 and 0x0004 set, which appends two texts in bit order.
				if ((_error & 0x0001) > 0) sb.Append("Üveg pozíció hiba,");
				if ((_error & 0x0002) > 0) sb.Append("Mindkét oldalon legalább 1 érzékelő jelez,");
				if ((_error & 0x0004) > 0) sb.Append("Üvegszín beazonosítása sikertelen,");
				if ((_error & 0x0008) > 0) sb.Append("Keretléc beazonosítása sikertelen,");
				if ((_error & 0x0010) > 0) sb.Append("Beazonosított üvegszínhez és keretléchez nem tartozik termék,");
				if ((_error & 0x0020) > 0) sb.Append("Nyomtató hiba,");
				if ((_error & 0x0100) > 0) sb.Append("A cimkét nem ragasztották fel a megadott időkorlát alatt,");
				if ((_error & 0x0200) > 0) sb.Append("A cimkét nem ragasztották fel a megadott időkorlát alatt,");
				if ((_error & 0x0400) > 0) sb.Append("A cimke ragasztás alatt üveg pozíciós hiba,");
				if ((_error & 0x1000) > 0) sb.Append("Paraméter memória megsérült,");
				if ((_error & 0x2000) > 0) sb.Append("NVram memória megsérült,");
				if ((_error & 0x4000) > 0) sb.Append("MMC memória megsérült, vagy nincs kártya behelyezve,");

				ErrorString = sb.ToString();
				// Drops the trailing comma. An error of zero leaves the string empty, so Remove is
				// skipped.
				if (ErrorString.Length > 0) ErrorString = ErrorString.Remove(ErrorString.Length - 1);

				StringBuilder sb2 = new StringBuilder();
				// Bit 0x20 always picks one of two side texts, so ModeString always has at least
				// one entry. Bits 0x08 and 0x10 add nothing. For example, _mode 0x41 yields the
				// 0x01 text, the else-branch side text and the 0x40 text.
				if ((_mode & 0x01) > 0) sb2.Append("Aktiv - Zöld gomb megnyomva,");
				if ((_mode & 0x02) > 0) sb2.Append("Bejelentekzve - Vonalkód beszkennelve,");
				if ((_mode & 0x04) > 0) sb2.Append("Piros hiba nyugtázva,");
				if ((_mode & 0x20) > 0)	sb2.Append("Jobb oldali üveg érzékelve,");
				else sb2.Append("Bal oldali üveg érzékelve,");
				if ((_mode & 0x40) > 0)	sb2.Append("Termék detektálva,");
				if ((_mode & 0x80) > 0)	sb2.Append("Nyomtatás,");
				ModeString = sb2.ToString();
				if (ModeString.Length > 0)
					ModeString = ModeString.Remove(ModeString.Length - 1);

				// Barcode is decoded starting at offset 0 and refreshed on every FromBytes call.
				BarcodeString = Packets.GetStringFromBytes(Barcode, 0);

			}
		}

		#endregion
	}

	#endregion

	#region ALLEDEXUvegvizsgalo3003StatuAllapotPacket

	/// <summary>
	/// The frame is a 14-byte header followed directly by a status frame, so sizes and offsets are
	/// the header plus whatever the status packet reports.
	/// </summary>
	public class ALLEDEXUvegvizsgaloStatuAllapotPacket : AAllapotPacket
	{
		/// <summary>
		/// Four UInt16 values take 8 bytes, and the DatumIdo encoding fills the rest of the 14-byte
		/// header.
		/// </summary>
		public const int BaseSize = 14;

		private UInt16 _readIndex;
		private UInt16 _writeIndex;
		private UInt16 _szinkronizalatlanNaplokSzama;
		private UInt16 _ciklusIdo;
		private MicroDateTime _datumIdo;

		/// <summary>
		/// Each instance owns a fresh status packet and MicroDateTime. DTDatumIdo stays
		/// DateTime.MinValue until a timestamp is parsed.
		/// </summary>
		public ALLEDEXUvegvizsgaloStatuAllapotPacket()
		{
			StatusBasePacket = new ALLEDEXUvegvizsgaloStatusBasePacket();
			_datumIdo = new MicroDateTime();

			DTDatumIdo = DateTime.MinValue;
		}

		/// <summary>
		/// The given status packet is shared by reference, not copied, so later FromBytes calls
		/// update the caller's object.
		/// </summary>
		public ALLEDEXUvegvizsgaloStatuAllapotPacket(ALLEDEXUvegvizsgaloStatusBasePacket sp)
			: this()
		{
			StatusBasePacket = sp;
		}

		/// <summary>
		/// datum_ido is parsed from its text form with the current culture's rules. ReadIndex,
		/// WriteIndex, SzinkronizalatlanNaplokSzama and CiklusIdo stay 0 because the row supplies
		/// only the timestamp and ADAT.
		/// </summary>
		public ALLEDEXUvegvizsgaloStatuAllapotPacket(DataRow dr)
			: this()
		{
			// kiolvasas:
			DTDatumIdo = DateTime.Parse(dr["datum_ido"].ToString());
			DatumIdo = new MicroDateTime(DTDatumIdo);

			StatusBasePacket = new ALLEDEXUvegvizsgaloStatusBasePacket(dr);
		}

		public UInt16 ReadIndex
		{
			get { return _readIndex; }
			set
			{
				if (_readIndex != value)
				{
					_readIndex = value;
					OnPropertyChanged("ReadIndex");
				}
			}
		}

		public UInt16 WriteIndex
		{
			get { return _writeIndex; }
			set
			{
				if (_writeIndex != value)
				{
					_writeIndex = value;
					OnPropertyChanged("WriteIndex");
				}
			}
		}

		public UInt16 SzinkronizalatlanNaplokSzama
		{
			get { return _szinkronizalatlanNaplokSzama; }
			set
			{
				if (_szinkronizalatlanNaplokSzama != value)
				{
					_szinkronizalatlanNaplokSzama = value;
					OnPropertyChanged("SzinkronizalatlanNaplokSzama");
				}
			}
		}

		public UInt16 CiklusIdo
		{
			get { return _ciklusIdo; }
			set
			{
				if (_ciklusIdo != value)
				{
					_ciklusIdo = value;
					OnPropertyChanged("CiklusIdo");
				}
			}
		}

		public MicroDateTime DatumIdo
		{
			get { return _datumIdo; }
			set
			{
				// Compares references, so an equal timestamp held in a different instance still
				// counts as a change.
				if ((object)_datumIdo != (object)value)
				{
					_datumIdo = value;
					OnPropertyChanged("DatumIdo");
				}
			}
		}

		/// <summary>
		/// DatumIdo is copied so the two packets do not share one MicroDateTime. The status part is
		/// delegated and moves only the four fields that its own Refresh copies.
		/// </summary>
		public override void Refresh(AAllapotPacket iap)
		{
			ALLEDEXUvegvizsgaloStatuAllapotPacket sap = iap as ALLEDEXUvegvizsgaloStatuAllapotPacket;

			ReadIndex = sap.ReadIndex;
			WriteIndex = sap.WriteIndex;
			SzinkronizalatlanNaplokSzama = sap.SzinkronizalatlanNaplokSzama;
			CiklusIdo = sap.CiklusIdo;
			DatumIdo = sap.DatumIdo.Copy();
			DTDatumIdo = sap.DTDatumIdo;

			StatusBasePacket.Refresh(sap.StatusBasePacket);
		}

		public override AAllapotPacket Copy()
		{
			ALLEDEXUvegvizsgaloStatuAllapotPacket t = new ALLEDEXUvegvizsgaloStatuAllapotPacket();
			t.Refresh(this);
			return t;
		}

		/// <summary>
		/// With the 48-byte status packet this gives 48 + 14 = 62.
		/// </summary>
		public override int GetSize()
		{
			return StatusBasePacket.GetSize() + BaseSize;
		}

		public override int GetSizeFromBytes()
		{
			return StatusBasePacket.GetSizeFromBytes() + BaseSize;
		}

		/// <summary>
		/// Field order must mirror FromBytes: the four UInt16 values, then the timestamp bytes,
		/// then the status frame.
		/// </summary>
		public override byte[] ToBytes()
		{
			using (MemoryStream mw = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mw);
				bw.Write(ReadIndex);
				bw.Write(WriteIndex);
				bw.Write(SzinkronizalatlanNaplokSzama);
				bw.Write(CiklusIdo);
				bw.Write(DatumIdo.ToBytes());
				bw.Write(StatusBasePacket.ToBytes());

				bw.Flush();
				return mw.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// The minimum is 62 bytes with the current status packet, checked before any field is
			// read.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mr = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mr);
				Packets.ReadFromReader(br, ref _readIndex);
				Packets.ReadFromReader(br, ref _writeIndex);
				Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
				Packets.ReadFromReader(br, ref _ciklusIdo);
				// The timestamp is read through its IPacket form, then converted so DTDatumIdo
				// matches the newly read bytes.
				Packets.ReadFromReader(br, (IPacket)_datumIdo);
				DTDatumIdo = _datumIdo.ToDateTime();

				// Everything after the 14 header bytes goes to the status packet. For example, a
				// 62-byte input passes exactly 48 bytes, which meets its minimum.
				StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
			}
		}
	}

	#endregion
	
	/// <summary>
	/// The record is 22 bytes: ID, the packed Tipus byte, then two 10-byte text fields.
	/// </summary>
	public class UvegItem : IPacket
	{
		public byte ID;
		public string Oszlop1;
		public string Oszlop2;
		public string Oldal;
		public string Uvegszin;
		public string Diszlec;
		public string Stand;

		public byte[] StandBytes;

		public byte UvegszinId;
		public byte DiszlecId;

		public byte Tipus;
		public string Description;
		public byte[] DescriptionBytes;
		public bool IsLeft;

		/// <summary>
		/// Size is 1 (ID) + 1 (Tipus) + 10 (DescriptionBytes) + 10 (StandBytes) = 22.
		/// </summary>
		public const int BaseSize = 22; 

		/// <summary>
		/// Both byte arrays start as 10 zero bytes, so ToBytes emits 22 bytes even for an item not
		/// built from XML.
		/// </summary>
		public UvegItem()
		{
			ID = 0;
			Oszlop1 = "";
			Oszlop2 = "";
			Oldal = "";
			Uvegszin = "";
			Diszlec = "";
			Stand = "";
			Description = "";
			DescriptionBytes = new byte[10];//a protokoll alapján 
			StandBytes = new byte[10];//a protokoll alapján 
		}

		/// <summary>
		/// Attributes are read by position, not by name, so the element's attribute order must be
		/// ID, the two column texts, side, colour, strip, stand, colour id, strip id. byte.Parse
		/// throws for non-numeric text or values above 255.
		/// </summary>
		public UvegItem(TalsaTix.Xml.XmlExtendedElement xee) : this()
		{
			int i = 0;
			ID = byte.Parse(xee.Attributes[i++].Value.ToString());
			Oszlop1 = xee.Attributes[i++].Value.ToString();
			Oszlop2 = xee.Attributes[i++].Value.ToString();
			Oldal = xee.Attributes[i++].Value.ToString();
			Uvegszin = xee.Attributes[i++].Value.ToString();
			Diszlec = xee.Attributes[i++].Value.ToString();
			Stand = xee.Attributes[i++].Value.ToString();
			UvegszinId = byte.Parse(xee.Attributes[i++].Value.ToString());
			DiszlecId = byte.Parse(xee.Attributes[i++].Value.ToString());

			// The match ignores case and surrounding spaces. Any other side text leaves IsLeft
			// false.
			if(Oldal.ToLower().Trim() == "bal" || Oldal.ToLower().Trim() == "left")
				IsLeft = true;

			// The low nibble holds UvegszinId and the high nibble DiszlecId. For example, ids 3
			// and 2 give 0x20 | 0x03 = 0x23. Ids above 15 spill into the other nibble or lose bits
			// in the byte cast.
			Tipus = UvegszinId;
			byte h = (byte)(DiszlecId << 4);
			Tipus |= h;

			// Both column texts are joined with one space before conversion to the 10-byte wire
			// field.
			Description = string.Format("{0} {1}", Oszlop1, Oszlop2);
			DescriptionBytes  = Packets.GetBytesFromString(Description, 10);
			StandBytes = Packets.GetBytesFromString(Stand, 10);

		}

        public int GetSize()
        {
			return  BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Writes ID, Tipus, then both arrays as they are, so the output length depends on the
        /// arrays keeping 10 bytes each.
        /// </summary>
        public byte[] ToBytes()
        {
      		using (MemoryStream mw = new MemoryStream(GetSize()))
			{
                BinaryWriter bw = new BinaryWriter(mw);

				bw.Write(ID);
				bw.Write(Tipus);
				bw.Write(DescriptionBytes);
				bw.Write(StandBytes);

				bw.Flush();
				return mw.GetBuffer();
			}
		}

        public void FromBytes(byte[] data)
        {
        }
	}

	/// <summary>
	/// One light-range entry. The XML constructor leaves IsLeft false.
	/// </summary>
	public class UvegszinAdat
	{
		public Byte ID;
		public string Uvegszin;
		public ushort FenyMin;
		public ushort FenyMax;
		public bool IsLeft;
		/// <summary>
		/// Static fields are shared across all instances and are not touched by any code in this
		/// file.
		/// </summary>
		static public byte BalTures = 0;
		static public byte JobbTures = 0;

		public UvegszinAdat()
		{
			ID = 0;
			Uvegszin = "";
			IsLeft = false;
		}

		/// <summary>
		/// Attributes are positional: ID, name, minimum, then maximum. ushort.Parse throws outside
		/// 0..65535.
		/// </summary>
		public UvegszinAdat(TalsaTix.Xml.XmlExtendedElement xee)
			: this()
		{
			int i = 0;
			ID = byte.Parse(xee.Attributes[i++].Value.ToString());
			Uvegszin = xee.Attributes[i++].Value.ToString();
			FenyMin = ushort.Parse(xee.Attributes[i++].Value.ToString());
			FenyMax = ushort.Parse(xee.Attributes[i++].Value.ToString());
		}
	}

	/// <summary>
	/// One colour-range entry with per-channel minimum and maximum bytes.
	/// </summary>
	public class DiszlecAdat
	{
		public byte ID;
		public string Diszlec;
		public byte RMin;
		public byte GMin;
		public byte BMin;
		public byte RMax;
		public byte GMax;
		public byte BMax;
		public bool IsLeft;
		static public byte BalTures = 0;
		static public byte JobbTures = 0;

		public DiszlecAdat()
		{
			ID = 0;
			Diszlec = "";
		}

		/// <summary>
		/// Attributes are positional in the order ID, name, RMin, GMin, BMin, RMax, GMax, BMax.
		/// Each byte.Parse throws outside 0..255.
		/// </summary>
		public DiszlecAdat(TalsaTix.Xml.XmlExtendedElement xee)
			: this()
		{
			int i = 0;
			ID = byte.Parse(xee.Attributes[i++].Value.ToString());
			Diszlec = xee.Attributes[i++].Value.ToString();
			RMin = byte.Parse(xee.Attributes[i++].Value.ToString());
			GMin = byte.Parse(xee.Attributes[i++].Value.ToString());
			BMin = byte.Parse(xee.Attributes[i++].Value.ToString());
			RMax = byte.Parse(xee.Attributes[i++].Value.ToString());
			GMax = byte.Parse(xee.Attributes[i++].Value.ToString());
			BMax = byte.Parse(xee.Attributes[i++].Value.ToString());
		}
	}

	/// <summary>
	/// Carries one side's light ranges in fixed-size slots.
	/// </summary>
	public class UvegszinPacket : IPacket
	{
		public const byte BaseSize = 2;
		/// <summary>
		/// All 8 slots are always written, whatever Count says, so the frame length never changes.
		/// </summary>
		public const int ListSize = 8;
		public byte Count;
		public byte Tures;
		public List<UvegszinAdat> ListUvegszinAdat;

		/// <summary>
		/// The list is pre-filled so that constructors and FromBytes can assign by index.
		/// </summary>
		public UvegszinPacket()
		{
			ListUvegszinAdat = new List<UvegszinAdat>();
			for (int n = 0; n < ListSize; n++)
			{
				ListUvegszinAdat.Add(new UvegszinAdat());
			}
		}

		/// <summary>
		/// Entries fill the first slots and later slots keep defaults. More than 8 entries throw
		/// ArgumentOutOfRangeException from the list indexer.
		/// </summary>
		public UvegszinPacket(List<UvegszinAdat> listUvegszin, byte tures)
			: this()
		{
			for (int n = 0; n < listUvegszin.Count; n++)
			{
				ListUvegszinAdat[n] = listUvegszin[n];
			}
			Count = (byte)listUvegszin.Count; ;
			Tures = tures;
		}

		public int GetSize()
		{
			//0:darabszam(byte) + 1:Tures(byte) +8x4 = 2+32 = 34 byte
			return (BaseSize + ListSize * 4);
		}

		/// <summary>
		/// Only the 2 header bytes are required on input.
		/// </summary>
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream mw = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mw);

				// The header byte is twice the count; for example, Count 3 writes 6. The loop
				// writes two UInt16 values for all 8 slots, giving 2 + 32 = 34 bytes.
				bw.Write((byte)(Count * 2));
				bw.Write(Tures);
				for (int n = 0; n < ListUvegszinAdat.Count; n++)
				{
					bw.Write(ListUvegszinAdat[n].FenyMin);
					bw.Write(ListUvegszinAdat[n].FenyMax);
				}

				bw.Flush();
				return mw.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mr = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mr);

				Packets.ReadFromReader(br, ref Count);
				Packets.ReadFromReader(br, ref Tures);
				// Halving undoes the doubling, so 6 gives 3; an odd header such as 7 also gives 3
				// through integer division.
				Count = (byte)(Count / 2);
				for (int n = 0; n < Count; n++)
				{
					UInt16 i = 0;
					UInt16 j = 0;
					Packets.ReadFromReader(br, ref i);
					Packets.ReadFromReader(br, ref j);

					// Each read slot gets a new entry holding only the two limits, so name, ID and
					// IsLeft revert to defaults. Slots at or past Count keep whatever they held
					// before.
					ListUvegszinAdat[n] = new UvegszinAdat()
					{
						FenyMin = i,
						FenyMax = j
					};
				}
			}
		}
	}

	/// <summary>
	/// Same slot scheme as UvegszinPacket, with six one-byte limits per slot.
	/// </summary>
	public class DiszlecPacket : IPacket
	{
		public const byte BaseSize = 2;
		public const int ListSize = 8;
		public byte Count;
		public byte Tures;
		public List<DiszlecAdat> ListDiszlecAdat;

		public DiszlecPacket()
		{
			ListDiszlecAdat = new List<DiszlecAdat>();
			for (int n = 0; n < ListSize; n++)
			{
				ListDiszlecAdat.Add(new DiszlecAdat());
			}
		}

		/// <summary>
		/// More than 8 entries throw from the list indexer. Unused slots keep their defaults.
		/// </summary>
		public DiszlecPacket(List<DiszlecAdat> listDiszlecAdat, byte tures)
			: this()
		{
			Count = (byte)listDiszlecAdat.Count;
			for (int n = 0; n < listDiszlecAdat.Count; n++)
			{
				ListDiszlecAdat[n] = listDiszlecAdat[n];
			}
			Tures = tures;
		}

		public int GetSize()
		{
			//0:darabszam(byte) + 1:Tures(byte) +8x6 = 2+48 = 50 byte
			return (BaseSize + ListSize * 6);
		}

		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream mw = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mw);
				// The header doubles Count as in UvegszinPacket. Each of the 8 slots writes RMin,
				// GMin, BMin, RMax, GMax, BMax, giving 2 + 48 = 50 bytes.
				bw.Write((byte)(Count * 2));
				bw.Write(Tures);
				for (int n = 0; n < ListDiszlecAdat.Count; n++)
				{
					bw.Write(ListDiszlecAdat[n].RMin);
					bw.Write(ListDiszlecAdat[n].GMin);
					bw.Write(ListDiszlecAdat[n].BMin);
					bw.Write(ListDiszlecAdat[n].RMax);
					bw.Write(ListDiszlecAdat[n].GMax);
					bw.Write(ListDiszlecAdat[n].BMax);
				}

				bw.Flush();
				return mw.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mr = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mr);

				Packets.ReadFromReader(br, ref Count);
				Packets.ReadFromReader(br, ref Tures);
				// Halves the doubled header, truncating odd values, before reading that many
				// six-byte slots.
				Count = (byte)(Count / 2);
				for (int n = 0; n < Count; n++)
				{
					Byte a = 0;
					Byte b = 0;
					Byte c = 0;
					Byte d = 0;
					Byte e = 0;
					Byte f = 0;
					Packets.ReadFromReader(br, ref a);
					Packets.ReadFromReader(br, ref b);
					Packets.ReadFromReader(br, ref c);
					Packets.ReadFromReader(br, ref d);
					Packets.ReadFromReader(br, ref e);
					Packets.ReadFromReader(br, ref f);

					ListDiszlecAdat[n] = new DiszlecAdat()
					{
						RMin = a,
						GMin = b,
						BMin = c,
						RMax = d,
						GMax = e,
						BMax = f
					};
				}
			}
		}
	}

	/// <summary>
	/// The frame is the left and right light-range packets followed by the left and right
	/// colour-range packets.
	/// </summary>
	public class ConfigurePacket : IPacket
	{
		public UvegszinPacket UvegszinPacketBal;
		public UvegszinPacket UvegszinPacketJobb;

		public DiszlecPacket DiszlecPacketBal;
		public DiszlecPacket DiszlecPacketJobb;

		public ConfigurePacket()
		{
			UvegszinPacketBal = new UvegszinPacket();
			UvegszinPacketJobb = new UvegszinPacket();
			DiszlecPacketBal = new DiszlecPacket();
			DiszlecPacketJobb = new DiszlecPacket();
		}

		/// <summary>
		/// The given packets replace the defaults by reference, so the caller's objects are the
		/// ones serialized.
		/// </summary>
		public ConfigurePacket(UvegszinPacket uvegszinPacketBal, UvegszinPacket uvegszinPacketJobb, DiszlecPacket diszlecPacketBal, DiszlecPacket diszlecPacketJobb)
			: this()
		{
			UvegszinPacketBal = uvegszinPacketBal;
			UvegszinPacketJobb = uvegszinPacketJobb;
			DiszlecPacketBal = diszlecPacketBal;
			DiszlecPacketJobb = diszlecPacketJobb;
		}

		/// <summary>
		/// For each side it writes Tures as an attribute and then one child element per slot, all 8
		/// slots including unused defaults.
		/// </summary>
		public void SaveToXml(TalsaTix.Xml.XmlExtendedElement PARENT)
		{
			//=============UVEGSZIN==================
			TalsaTix.Xml.XmlExtendedElement uvegszinadatok = (TalsaTix.Xml.XmlExtendedElement)PARENT.AddNodeWithPath("UVEGSZIN_ADATOK");
			//BAL
			TalsaTix.Xml.XmlExtendedElement xeeUvegszinAdatokBal = (TalsaTix.Xml.XmlExtendedElement)uvegszinadatok.AddNodeWithPath("UVEGSZIN_ADAT_BAL");
			xeeUvegszinAdatokBal.AddNodeWithPath("@TURES", UvegszinPacketBal.Tures);

			for (int n = 0; n < UvegszinPacketBal.ListUvegszinAdat.Count; n++)
			{
				TalsaTix.Xml.XmlExtendedElement xee = (TalsaTix.Xml.XmlExtendedElement)xeeUvegszinAdatokBal.AddNodeWithPath("UVEGSZIN_ADAT[new()]");
				xee.AddNodeWithPath("@UVEGSZIN", UvegszinPacketBal.ListUvegszinAdat[n].Uvegszin);
				xee.AddNodeWithPath("@FENYMIN", UvegszinPacketBal.ListUvegszinAdat[n].FenyMin);
				xee.AddNodeWithPath("@FENYMAX", UvegszinPacketBal.ListUvegszinAdat[n].FenyMax);
			}
			//JOBB
			TalsaTix.Xml.XmlExtendedElement xeeUvegszinAdatokJobb = (TalsaTix.Xml.XmlExtendedElement)uvegszinadatok.AddNodeWithPath("UVEGSZIN_ADAT_JOBB");
			xeeUvegszinAdatokJobb.AddNodeWithPath("@TURES", UvegszinPacketJobb.Tures);

			for (int n = 0; n < UvegszinPacketJobb.ListUvegszinAdat.Count; n++)
			{
				TalsaTix.Xml.XmlExtendedElement xee = (TalsaTix.Xml.XmlExtendedElement)xeeUvegszinAdatokJobb.AddNodeWithPath("UVEGSZIN_ADAT[new()]");
				xee.AddNodeWithPath("@UVEGSZIN", UvegszinPacketJobb.ListUvegszinAdat[n].Uvegszin);
				xee.AddNodeWithPath("@FENYMIN", UvegszinPacketJobb.ListUvegszinAdat[n].FenyMin);
				xee.AddNodeWithPath("@FENYMAX", UvegszinPacketJobb.ListUvegszinAdat[n].FenyMax);
			}

			//=============DISZLEC==================
			TalsaTix.Xml.XmlExtendedElement diszlecadatok = (TalsaTix.Xml.XmlExtendedElement)PARENT.AddNodeWithPath("DISZLEC_ADATOK");
			//BAL
			TalsaTix.Xml.XmlExtendedElement xeeDiszlecAdatokBal = (TalsaTix.Xml.XmlExtendedElement)diszlecadatok.AddNodeWithPath("DISZLEC_ADATOK_BAL");
			xeeDiszlecAdatokBal.AddNodeWithPath("@TURES", DiszlecPacketBal.Tures);

			for (int n = 0; n < DiszlecPacketBal.ListDiszlecAdat.Count; n++)
			{
				TalsaTix.Xml.XmlExtendedElement xee = (TalsaTix.Xml.XmlExtendedElement)xeeDiszlecAdatokBal.AddNodeWithPath("DISZLEC_ADAT[new()]");
				xee.AddNodeWithPath("@UVEGSZIN", DiszlecPacketBal.ListDiszlecAdat[n].Diszlec);
				xee.AddNodeWithPath("@RMIN", DiszlecPacketBal.ListDiszlecAdat[n].RMin);
				xee.AddNodeWithPath("@GMIN", DiszlecPacketBal.ListDiszlecAdat[n].GMin);
				xee.AddNodeWithPath("@BMIN", DiszlecPacketBal.ListDiszlecAdat[n].BMin);
				xee.AddNodeWithPath("@RMAX", DiszlecPacketBal.ListDiszlecAdat[n].RMax);
				xee.AddNodeWithPath("@GMAX", DiszlecPacketBal.ListDiszlecAdat[n].GMax);
				xee.AddNodeWithPath("@BMAX", DiszlecPacketBal.ListDiszlecAdat[n].BMax);
			}

			//JOBB
			TalsaTix.Xml.XmlExtendedElement xeeDiszlecAdatokJobb = (TalsaTix.Xml.XmlExtendedElement)diszlecadatok.AddNodeWithPath("DISZLEC_ADATOK_JOBB");
			xeeDiszlecAdatokJobb.AddNodeWithPath("@TURES", DiszlecPacketJobb.Tures);

			for (int n = 0; n < DiszlecPacketJobb.ListDiszlecAdat.Count; n++)
			{
				TalsaTix.Xml.XmlExtendedElement xee = (TalsaTix.Xml.XmlExtendedElement)xeeDiszlecAdatokJobb.AddNodeWithPath("DISZLEC_ADAT[new()]");
				xee.AddNodeWithPath("@DISZLEC", DiszlecPacketJobb.ListDiszlecAdat[n].Diszlec);
				xee.AddNodeWithPath("@RMIN", DiszlecPacketJobb.ListDiszlecAdat[n].RMin);
				xee.AddNodeWithPath("@GMIN", DiszlecPacketJobb.ListDiszlecAdat[n].GMin);
				xee.AddNodeWithPath("@BMIN", DiszlecPacketJobb.ListDiszlecAdat[n].BMin);
				xee.AddNodeWithPath("@RMAX", DiszlecPacketJobb.ListDiszlecAdat[n].RMax);
				xee.AddNodeWithPath("@GMAX", DiszlecPacketJobb.ListDiszlecAdat[n].GMax);
				xee.AddNodeWithPath("@BMAX", DiszlecPacketJobb.ListDiszlecAdat[n].BMax);
			}
		}

		/// <summary>
		/// Size is 34 + 34 + 50 + 50 = 168 bytes.
		/// </summary>
		public int GetSize()
		{
			return (UvegszinPacketBal.GetSize() + UvegszinPacketJobb.GetSize() + DiszlecPacketBal.GetSize() + DiszlecPacketJobb.GetSize());
		}

		/// <summary>
		/// Because this returns 0, the length check in FromBytes accepts any non-null array.
		/// </summary>
		public int GetSizeFromBytes()
		{
			return 0;
		}

		/// <summary>
		/// The order here must match the slicing order in FromBytes.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream mw = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mw);

				bw.Write(UvegszinPacketBal.ToBytes());
				bw.Write(UvegszinPacketJobb.ToBytes());
				bw.Write(DiszlecPacketBal.ToBytes());
				bw.Write(DiszlecPacketJobb.ToBytes());

				bw.Flush();
				return mw.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mr = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mr);

				// Fixed slices of 34, 34, 50 and 50 bytes are cut in write order. ReadBytes
				// returns a shorter array once the input runs out, and each child then applies its
				// own 2-byte minimum.
				UvegszinPacketBal.FromBytes(br.ReadBytes(UvegszinPacket.BaseSize + UvegszinPacket.ListSize * 4));
				UvegszinPacketJobb.FromBytes(br.ReadBytes(UvegszinPacket.BaseSize + UvegszinPacket.ListSize * 4));
				DiszlecPacketBal.FromBytes(br.ReadBytes(DiszlecPacket.BaseSize + DiszlecPacket.ListSize * 6));
				DiszlecPacketJobb.FromBytes(br.ReadBytes(DiszlecPacket.BaseSize + DiszlecPacket.ListSize * 6));
			}
		}
	}
}
