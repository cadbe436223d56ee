//Generated Packet
//Generating date: 2012-02-16
using System;
using System.Linq;
using TalsaTix.Communications;
using TalsaTix.Classes;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// Fixed 17-byte status layout: 2 + 2 + 4 + 4 + 4 + 1.
	/// </summary>
	public class StatusPacket : IPacket
	{
		public const int Size = 17;

		private ushort _paramsVersion;
		/// <summary>
		/// Paramétereket leíró verzió szám.
		/// </summary>
		public ushort ParamsVersion { get { return _paramsVersion; } set { _paramsVersion = value; } }

		private ushort _dyndataVer;
		/// <summary>
		/// Dinamikus adatok verzió száma.
		/// </summary>
		public ushort DyndataVer { get { return _dyndataVer; } set { _dyndataVer = value; } }

		private uint _writeFileIndex;
		/// <summary>
		/// A fileindex aktuális értéke. A sikeres file írással a szerver ~ a
		///     segédprogram növeli.
		/// </summary>
		public uint WriteFileIndex { get { return _writeFileIndex; } set { _writeFileIndex = value; } }

		private uint _readFileIndex;
		/// <summary>
		/// Utoljára elolvasott fileindex. File feldolgozása után növeli a szerver ~ a
		///     segéprogram. (Erről egy pollban tájékozódnak.)
		/// </summary>
		public uint ReadFileIndex { get { return _readFileIndex; } set { _readFileIndex = value; } }

		private uint _resetCount;
		/// <summary>
		/// Reset számláló. Minden RESET-re növekszik. Felhasználó nem reseteli.
		/// </summary>
		public uint ResetCount { get { return _resetCount; } set { _resetCount = value; } }

		private byte _zummerState;
		/// <summary>
		/// Zümmer állapot
		/// </summary>
		public byte ZummerState { get { return _zummerState; } set { _zummerState = value; } }

        public StatusPacket()
        {
        }

		/// <summary>
		/// Returns the size of the current instance in bytes
		/// </summary>
		public int GetSize()
		{
			return Size;
		}

		/// <summary>
		/// Returns the size from a raw array in bytes
		/// </summary>
		public int GetSizeFromBytes()
		{
			return Size;
		}

		/// <summary>
		/// Converts the packet into a raw array representation
		/// </summary>
		/// <returns>The raw array value of the current instance</returns>
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			using (BinaryWriter writer = new BinaryWriter(ms))
			{
				writer.Write((UInt16)this.ParamsVersion);
				writer.Write((UInt16)this.DyndataVer);
				writer.Write((UInt32)this.WriteFileIndex);
				writer.Write((UInt32)this.ReadFileIndex);
				writer.Write((UInt32)this.ResetCount);
				writer.Write((Byte)this.ZummerState);

				writer.Flush();
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Retrieve the packet value from a raw array
		/// </summary>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public void FromBytes(byte[] data)
		{
			var size = this.GetSizeFromBytes();
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(ms))
			{
				Packets.ReadFromReader(reader, ref _paramsVersion);
				Packets.ReadFromReader(reader, ref _dyndataVer);
				Packets.ReadFromReader(reader, ref _writeFileIndex);
				Packets.ReadFromReader(reader, ref _readFileIndex);
				Packets.ReadFromReader(reader, ref _resetCount);
				Packets.ReadFromReader(reader, ref _zummerState);
			}
		}
	}

	public class StatusExtendedPacket : IPacket
	{
        /// <summary>
        /// A static field, not a const, because its value depends on the other packet's Size.
        /// </summary>
        public static int Size = StatusPacket.Size + TalsaTixBSSDFullStatusPacket.Size;

		private StatusPacket _statusPacket;
		private TalsaTixBSSDFullStatusPacket _TalsaTixBSSDFullStatusPacket;

        public StatusPacket StatusPacket
        {
            get
            {
                return _statusPacket;
            }
            set
            {
                _statusPacket = value;
            }
        }

        public TalsaTixBSSDFullStatusPacket FullStatusPacket
        {
            get
            {
                return _TalsaTixBSSDFullStatusPacket;
            }
            set
            {
                _TalsaTixBSSDFullStatusPacket = value;
            }
        }

        public StatusExtendedPacket()
        {
            this.StatusPacket = new StatusPacket();
            this.FullStatusPacket = new TalsaTixBSSDFullStatusPacket();
        }

		/// <summary>
		/// Returns the size of the current instance in bytes
		/// </summary>
		public int GetSize()
		{
			return Size;
		}

		/// <summary>
		/// Returns the size from a raw array in bytes
		/// </summary>
		public int GetSizeFromBytes()
		{
			return Size;
		}

		/// <summary>
		/// Converts the packet into a raw array representation
		/// </summary>
		/// <returns>The raw array value of the current instance</returns>
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			using (BinaryWriter writer = new BinaryWriter(ms))
			{
                writer.Write(this.StatusPacket.ToBytes());
                writer.Write(this.FullStatusPacket.ToBytes());

				writer.Flush();
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Retrieve the packet value from a raw array
		/// </summary>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public void FromBytes(byte[] data)
		{
			var size = this.GetSizeFromBytes();
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(ms))
			{
                // The status part is read first, with exactly 17 bytes. The full-status part gets
                // all the remaining bytes, including any beyond Size.
                this._statusPacket.FromBytes(reader.ReadBytes(StatusPacket.Size));
                this._TalsaTixBSSDFullStatusPacket.FromBytes(reader.ReadBytes(data.Length - StatusPacket.Size));
			}
		}
	}
}
