/*
 * Holds a device status record made of a fixed header and a variable-size StatusBasePacket. The
 * header is Length, ReadIndex, WriteIndex, SzinkronizalatlanNaplokSzama, CiklusIdo and a
 * MicroDateTime. Setters raise a change notification only when the value differs, so Refresh and
 * Copy notify only for fields that actually change. An instance can be filled from raw bytes,
 * copied from another instance, or seeded from a StatusExtendedPacket. DTDatumIdo is kept as a
 * DateTime taken from DatumIdo and is recomputed after parsing.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	public class TalsaTixBSSDAllapotPacket : AAllapotPacket
	{
		/// <summary>
		/// Size of the fixed header. The size methods add the base packet's size to it, and
		/// FromBytes hands the base packet every byte after it.
		/// </summary>
		public const int BaseSize = 24;
		private ushort _length;
		private uint _readIndex;
		private uint _writeIndex;

		private uint _szinkronizalatlanNaplokSzama;
		private uint _ciklusIdo;
		private MicroDateTime _datumIdo;

		/// <summary>
		/// Creates an empty base packet and date so that Copy, Refresh and FromBytes have existing
		/// objects to fill in place.
		/// </summary>
		public TalsaTixBSSDAllapotPacket()
		{
			StatusBasePacket = new TalsaTixBSSDDisplayStatusBasePacket();
			_datumIdo = new MicroDateTime();
			DTDatumIdo = _datumIdo.ToDateTime();
			_length = BaseSize;
		}

		/// <summary>
		/// Unlike the default constructor, this one sets the DateTime through its backing field and
		/// leaves the base packet to RefreshFromStatusPacket.
		/// </summary>
		public TalsaTixBSSDAllapotPacket(StatusExtendedPacket sp)
		{
			_length = BaseSize;
			_datumIdo = new MicroDateTime();
			_dtDatumIdo = _datumIdo.ToDateTime();
			RefreshFromStatusPacket(sp);
		}

		public ushort Length
		{ 
			get { return _length; } 
			set 
			{
				if (_length != value) 
				{
					_length = value; 
					this.OnPropertyChanged("Length");
				}
			} 
		}

		public uint ReadIndex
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

		public uint WriteIndex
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

		public uint SzinkronizalatlanNaplokSzama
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
		/// Throws InvalidCastException if other is a different AAllapotPacket subtype. The date
		/// object is copied, not shared. The base packet is refreshed in place rather than
		/// replaced.
		/// </summary>
		public override void Refresh(AAllapotPacket other)
		{
			var talsaTixBSSDAllapotPacket = (TalsaTixBSSDAllapotPacket) other;

			this.Length = talsaTixBSSDAllapotPacket.Length;
			this.DatumIdo = talsaTixBSSDAllapotPacket.DatumIdo.Copy();
			this.DTDatumIdo = talsaTixBSSDAllapotPacket.DTDatumIdo;
			this.ReadIndex = talsaTixBSSDAllapotPacket.ReadIndex;
			this.WriteIndex = talsaTixBSSDAllapotPacket.WriteIndex;
			this.SzinkronizalatlanNaplokSzama = talsaTixBSSDAllapotPacket.SzinkronizalatlanNaplokSzama;
			this.CiklusIdo = talsaTixBSSDAllapotPacket.CiklusIdo;
			this.StatusBasePacket.Refresh(talsaTixBSSDAllapotPacket.StatusBasePacket);
		}

		/// <summary>
		/// Writes the index fields directly, so no ReadIndex or WriteIndex notifications fire.
		/// StatusBasePacket is replaced with a new object instead of being refreshed, and the other
		/// header fields keep their current values.
		/// </summary>
		public void RefreshFromStatusPacket(StatusExtendedPacket sp)
		{
			this._readIndex = sp.StatusPacket.ReadFileIndex;
			this._writeIndex = sp.StatusPacket.WriteFileIndex;
			this.StatusBasePacket = new TalsaTixBSSDDisplayStatusBasePacket(sp.FullStatusPacket);
		}

		#region IPacket memberek

		/// <summary>
		/// Starts from a default instance because Refresh updates StatusBasePacket in place and
		/// would throw on a null one. The date goes through Copy inside Refresh, so the new packet
		/// does not share its MicroDateTime with this one.
		/// </summary>
		public override AAllapotPacket Copy()
		{
			TalsaTixBSSDAllapotPacket packet = new TalsaTixBSSDAllapotPacket();
			packet.Refresh(this);
			return packet;
		}
		
		#region ISizedPacket memberek

		/// <summary>
		/// For example, a base packet reporting 40 bytes gives 40 + 24 = 64.
		/// </summary>
		public override int GetSize()
		{
			return StatusBasePacket.GetSize() + TalsaTixBSSDAllapotPacket.BaseSize;
		}

		public override int GetSizeFromBytes()
		{
            return StatusBasePacket.GetSizeFromBytes() + TalsaTixBSSDAllapotPacket.BaseSize;
		}
		#endregion

		/// <summary>
		/// Bájtmező készítése az AllapotPacket-ből.
		/// </summary>
		/// <returns>A bájtmező.</returns>
		public override byte[] ToBytes()
		{
			// The field order must match FromBytes. GetBuffer returns the whole backing array, so
			// the result's length follows the stream's capacity rather than the number of bytes
			// written.
			using (MemoryStream stream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(this.Length);
				writer.Write(this.ReadIndex);
				writer.Write(this.WriteIndex);
				writer.Write(this.SzinkronizalatlanNaplokSzama);
				writer.Write(this.CiklusIdo);
				writer.Write(this.DatumIdo.ToBytes());
                writer.Write(this.StatusBasePacket.ToBytes());
				
				writer.Flush();

				return stream.GetBuffer();
			}
		}

		/// <summary>
		/// Bájtmező alapján létrehozza az AllapotPacketet.
		/// </summary>
		/// <param name="data">A bájtmező.</param>
		public override void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// The minimum length depends on whichever StatusBasePacket is attached, so the same
			// data can pass with one base packet and fail with another.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, this.GetSizeFromBytes()));

			using (MemoryStream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
				Packets.ReadFromReader(reader, ref this._length);
				Packets.ReadFromReader(reader, ref this._readIndex);
				Packets.ReadFromReader(reader, ref this._writeIndex);
				Packets.ReadFromReader(reader, ref this._szinkronizalatlanNaplokSzama);
				Packets.ReadFromReader(reader, ref this._ciklusIdo);
				// Fills the existing date object in place.
				Packets.ReadFromReader(reader, this._datumIdo);
				// Everything after the fixed header goes to the base packet: for example, 100
				// bytes of data gives it 76. This relies on the reads above consuming exactly
				// BaseSize bytes.
				StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));
                // Recomputed only after the date bytes have been read into the existing object.
                this.DTDatumIdo = this._datumIdo.ToDateTime();
			}
		}

		#endregion
		
	}
}
