/*
 * Serialises a state record as a fixed 30-byte block followed by the bytes of a nested status
 * part, and parses it back in the same field order. The constructor installs an
 * AtfolyasMeroDisplayStatusBasePacket as StatusBasePacket, so sizes and the split in FromBytes
 * depend on that part. Property setters raise PropertyChanged only when a value really changes.
 * Refresh and RefreshFromStatus go through these setters, while FromBytes writes the backing
 * fields directly and raises no change events. DTDatumIdo is a DateTime kept beside the
 * MicroDateTime and is recomputed after parsing.
 */
using TalsaTix.Communications;
using TalsaTix.Classes;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
	/// <summary>
	/// Átfolyásmérő Státusz packet.
	/// Ezt rakja be  a DBTorzsbe a DBRegisztráció
	/// Ezt küldi el újra egyenként a protokoll aszinkon táblából.
	/// Státuszt elemeit állítja ezzel a kliens a monitoor packetnok [IServerProtokol]
	/// </summary>
	public class AtfolyasMeroAllapotPacket : AAllapotPacket
	{
		/// <summary>
		/// Length of the fixed fields before the status part: 2+2+4+4 bytes, the date, then 4+4+4
		/// bytes. That is 24 bytes plus the date, which leaves 6 bytes for the date's encoding.
		/// </summary>
		public const int BaseSize = 30;
		private ushort _readIndex;
		private ushort _writeIndex;
		private int _szinkronizalatlanNaplokSzama;
		private uint _ciklusIdo;

		private MicroDateTime _datumIdo;
		private UInt32 _fileIndex;
		private UInt32 _rekordIndex;

		private UInt32 _adatbazisFileIndex;


		#region konstruktor
		public AtfolyasMeroAllapotPacket() : base()
		{
			// This concrete status part fixes the tail layout: with its 4-byte size the whole
			// packet is 34 bytes.
			StatusBasePacket = new AtfolyasMeroDisplayStatusBasePacket();
			_datumIdo = new MicroDateTime();
			// Keeps DTDatumIdo consistent with the newly created date object.
			DTDatumIdo = _datumIdo.ToDateTime();
		}
		#endregion

		#region properties
		public ushort ReadIndex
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

		public ushort WriteIndex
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

		public Int32 SzinkronizalatlanNaplokSzama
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

		public uint CiklusIdo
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
				if (_datumIdo != value)
				{
					_datumIdo = value;
					OnPropertyChanged("DatumIdo");
				}
			}
		}

		/// <summary>
		/// A kigyüjtendő lognak a fájlindexe
		/// </summary>
		public UInt32 FileIndex
		{
			get { return _fileIndex; }
			set
			{
				if (_fileIndex != value)
				{
					_fileIndex = value;
					OnPropertyChanged("FileIndex");
				}
			}
		}

		/// <summary>
		/// A kigyüjtendő lognak a rekordindexe
		/// </summary>
		public UInt32 RekordIndex
		{
			get { return _rekordIndex; }
			set
			{
				if (_rekordIndex != value)
				{
					_rekordIndex = value;
					OnPropertyChanged("RekordIndex");
				}
			}
		}

		public UInt32 AdatbazisFileIndex
		{
			get { return _adatbazisFileIndex; }
			set
			{
				if (_adatbazisFileIndex != value)
				{
					_adatbazisFileIndex = value;
					OnPropertyChanged("AdatbazisFileIndex");
				}
			}
		}


		#endregion

		#region metodusok

		public override void Refresh(AAllapotPacket a)
		{
			// The cast throws InvalidCastException if a is another AAllapotPacket subtype. All
			// values go through setters, so listeners are notified only for fields that differ.
			AtfolyasMeroAllapotPacket tmp = ((AtfolyasMeroAllapotPacket)a);
			DatumIdo = tmp.DatumIdo.Copy();
			// DTDatumIdo is taken as stored in the source, not recomputed from DatumIdo.
			DTDatumIdo = tmp.DTDatumIdo;
			ReadIndex = tmp.ReadIndex;
			WriteIndex = tmp.WriteIndex;
			FileIndex = tmp.FileIndex;
			RekordIndex = tmp.RekordIndex;
			AdatbazisFileIndex = tmp.AdatbazisFileIndex;
			SzinkronizalatlanNaplokSzama = tmp.SzinkronizalatlanNaplokSzama;
			CiklusIdo = tmp.CiklusIdo;
			// The status part is refreshed in place, so this packet keeps its own StatusBasePacket
			// instance.
			StatusBasePacket.Refresh(tmp.StatusBasePacket);
		}

		/// <summary>
		/// Ki lett gyüjtve a display kimeneti naplóba.
		/// </summary>
		public void RefreshFromStatus(StatusPacket sp)
		{
			// Only the four index fields come from the StatusPacket; the date, counters, cycle
			// time and status part keep their values.
			ReadIndex = sp.ReadIndex;
			WriteIndex = sp.WriteIndex;
			FileIndex = sp.FileIndex;
			RekordIndex = sp.RecordIndex;
		}

		public override AAllapotPacket Copy()
		{
			// Builds a fresh instance and lets Refresh fill it, so Copy picks up whatever Refresh
			// copies.
			AtfolyasMeroAllapotPacket ret = new AtfolyasMeroAllapotPacket();
			ret.Refresh(this);
			return ret;
		}
		#endregion

		#region IPacket Members

		public override int GetSize()
		{
			return StatusBasePacket.GetSize() + BaseSize;
		}

		public override int GetSizeFromBytes()
		{
			return StatusBasePacket.GetSizeFromBytes() + BaseSize;
		}

		public override byte[] ToBytes()
		{
			// The write order here must match the read order in FromBytes. The stream is pre-sized
			// to GetSize(), and GetBuffer returns the stream's internal array.
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);

				writer.Write(ReadIndex);
				writer.Write(WriteIndex);
				writer.Write(SzinkronizalatlanNaplokSzama);
				writer.Write(CiklusIdo);
				writer.Write(DatumIdo.ToBytes());
				writer.Write(FileIndex);
				writer.Write(RekordIndex);
				writer.Write(AdatbazisFileIndex);
				writer.Write(StatusBasePacket.ToBytes());

				writer.Flush();

				return packet.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// The minimum is 30 plus the status part's own minimum, which is 34 with the display
			// status part.
			if(data.Length < GetSizeFromBytes())
				throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}",data.Length, GetSizeFromBytes()));

			using(MemoryStream packet = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(packet);

				// Values go straight into the backing fields through ref, so no PropertyChanged
				// events fire while parsing.
				Packets.ReadFromReader(reader, ref _readIndex);
				Packets.ReadFromReader(reader, ref _writeIndex);
				Packets.ReadFromReader(reader, ref _szinkronizalatlanNaplokSzama);
				Packets.ReadFromReader(reader, ref _ciklusIdo);

				// The date is read into the existing MicroDateTime object, so that object must not
				// be null.
				Packets.ReadFromReader(reader, _datumIdo);

				Packets.ReadFromReader(reader, ref _fileIndex);
				Packets.ReadFromReader(reader, ref _rekordIndex);
				Packets.ReadFromReader(reader, ref _adatbazisFileIndex);
				// Everything after the first 30 bytes goes to the status part; a 34-byte array
				// hands it 4 bytes. This relies on the fixed fields being exactly BaseSize long.
				StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));

				// Recomputed only after the date has been parsed, so it reflects the new value.
				DTDatumIdo = _datumIdo.ToDateTime();
			}
		}

		#endregion
	}
}
