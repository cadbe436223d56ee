/*
 * Builds framed packets from a 3-byte header of command, address and packet id, optionally
 * followed by a nested IPacket or a raw byte array. Serialization concatenates the header bytes
 * and the payload bytes. Parsing splits the input, feeding the first 3 bytes to
 * BasePacket.FromBytes and the remainder to the payload. The framed types override the size
 * methods so that GetSize covers both header and payload.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices
{
	public class BasePacket : IBasePacket, IPacket
	{
		private byte _Command;
		private byte _Address;
		private byte _PacketID;

		public BasePacket() { _Command = 0; _Address = 0; _PacketID = 0; }
		/// <summary>
		/// Fields not given here keep their default value of 0.
		/// </summary>
		public BasePacket(byte command) { _Command = command; }
		public BasePacket(byte command, byte address) { _Command = command; _Address = address; }
		public BasePacket(byte command, byte address, byte packetID) { _Command = command; _Address = address; _PacketID = packetID; }
		/// <summary>
		/// Takes the header from the first three bytes and ignores anything after them. Fewer than
		/// 3 bytes throws PacketException.
		/// </summary>
		public BasePacket(byte[] packet)
		{
			if (packet.Length < 3)
				throw new PacketException("A csomag mérete minimum 3 bájt.");
			
			_Command = packet[0];
			_Address = packet[1];
      _PacketID = packet[2];
		}

    public byte Command
    {
			get { return _Command; }
			set { _Command = value; }
    }
    public byte Address
    {
			get { return _Address; }
			set { _Address = value; }
    }
    public byte PacketID
    {
			get { return _PacketID; }
			set { _PacketID = value; }
    }

		public virtual int GetSize() { return 3; }
		public virtual int GetSizeFromBytes() { return 3; }

    /// <summary>
    /// Writes 3 bytes in the order command, address, packet id, matching the read order in
    /// FromBytes. Subclasses prepend these bytes to their payload.
    /// </summary>
    public virtual byte[] ToBytes()
    {
			using (MemoryStream stream = new MemoryStream(3))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(_Command);
				writer.Write(_Address);
				writer.Write(_PacketID);
				writer.Flush();
				return stream.GetBuffer();
			}
		}
    /// <summary>
    /// Here a null input raises PacketException rather than ArgumentNullException. Only the first
    /// three bytes are read.
    /// </summary>
    public virtual void FromBytes(byte[] data)
    {
			if (data == null)
				throw new PacketException("A 'data' értéke null.");
			if (data.Length < 3)
				throw new PacketException(String.Format("A 'data' mérete túl kicsi. Szükséges hossz: {0},  Data Hossza: {1} Data: {2}", 3, data.Length, Packets.ByteDump(data)));

			using(MemoryStream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
				_Command = reader.ReadByte();
				_Address = reader.ReadByte();
				_PacketID = reader.ReadByte();
			}

    }
	}

	public class BasePacketWithData : BasePacket
	{
		private IPacket _Data;
    
		/// <summary>
		/// Leaves the header at zeros, through the parameterless base constructor.
		/// </summary>
		public BasePacketWithData(IPacket data)
		{
			_Data = data;
		}
		public BasePacketWithData(byte command, IPacket data) : base(command)
		{
			_Data = data;
		}
		public BasePacketWithData(byte command, byte address, IPacket data) 
			: base(command, address)
		{
			_Data = data;
		}
		public BasePacketWithData(byte command, byte address, byte packetID, IPacket data) 
			: base(command, address, packetID)
		{
			_Data = data;
		}

		public IPacket Data
		{
			get { return _Data; }
			set { _Data = value; }
		}

		public override int GetSize() { return _Data.GetSize() + base.GetSize(); }
		public override int GetSizeFromBytes() 
		{ 
      return _Data.GetSize() + base.GetSize(); 
    }

		public override byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(base.ToBytes());
				writer.Write(_Data.ToBytes());
				writer.Flush();
				return stream.GetBuffer();
			}
		}
    /// <summary>
    /// The payload must already be set, because its minimum size and its FromBytes drive parsing.
    /// With a PacketDeviceAddress payload, the input needs 3 + 8 = 11 bytes: the first 3 go to the
    /// header and the rest to the payload, including any extra bytes.
    /// </summary>
    public override void FromBytes(byte[] data)
    {
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < _Data.GetSizeFromBytes() + base.GetSizeFromBytes())
				throw new PacketException(String.Format("A 'data' mérete túl kicsi. Szükséges hossz: {0},  Data Hossza: {1} Data: {2}", GetSize(), data.Length, Packets.ByteDump(data)));

			using (MemoryStream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
				base.FromBytes(reader.ReadBytes(base.GetSizeFromBytes()));
				_Data.FromBytes(reader.ReadBytes(data.Length - base.GetSizeFromBytes()));
			}
		}
	}

	public class BasePacketWithDataArray : BasePacket
	{
    private byte[] _Adatok;

    public BasePacketWithDataArray()
    {
      _Adatok = new byte[1];
    }
    public BasePacketWithDataArray(byte command, byte address, params byte[] adatok)
      : base(command, address)
    {
      _Adatok = adatok;
    }
    public BasePacketWithDataArray(byte command, params byte[] adatok)
      : base(command)
    {
      _Adatok = adatok;
    }
    /// <summary>
    /// Splits a raw packet: a 5-byte csomag gives the header plus 2 bytes of Adatok, and exactly 3
    /// bytes gives an empty Adatok.
    /// </summary>
    public BasePacketWithDataArray(byte[] csomag)
      : base(csomag)
    {
      _Adatok = new byte[csomag.Length - base.GetSize()];
      Buffer.BlockCopy(csomag, base.GetSize(), _Adatok, 0, _Adatok.Length);
    }

    public byte[] Adatok
    {
      get { return _Adatok; }
      set { _Adatok = value; }
    }

    public override int GetSize() { return _Adatok.Length + base.GetSize(); }
    public override int GetSizeFromBytes() { return _Adatok.Length + base.GetSize(); }
    /// <summary>
    /// Writes the header bytes and then Adatok with no length prefix. The data length is known only
    /// from the total packet length.
    /// </summary>
    public override byte[] ToBytes()
    {
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(base.ToBytes());
				writer.Write(_Adatok);
				writer.Flush();
				return stream.GetBuffer();
			}
		}
    /// <summary>
    /// The minimum length is the current Adatok length plus 3, so a packet from the parameterless
    /// constructor, which has 1 byte of Adatok, needs 4 bytes. Adatok is then replaced by
    /// everything after the header, so its length follows the input.
    /// </summary>
    public override void FromBytes(byte[] data)
    {
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < _Adatok.Length + base.GetSizeFromBytes())
				throw new PacketException(String.Format("A 'data' mérete túl kicsi. Szükséges hossz: {0},  Data Hossza: {1} Data: {2}", GetSize(), data.Length, Packets.ByteDump(data)));

			using (MemoryStream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
        base.FromBytes(reader.ReadBytes(base.GetSizeFromBytes()));
        _Adatok = new byte[data.Length - base.GetSizeFromBytes()];
        _Adatok = reader.ReadBytes(data.Length - base.GetSizeFromBytes());
			}
		}
	}
}
