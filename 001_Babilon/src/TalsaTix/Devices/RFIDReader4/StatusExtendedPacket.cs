/*
 * Combines a 26-byte StatusPacket and an RFIDReader4FullStatusPacket into one packet, with the
 * status part first. ToBytes concatenates the serialized bytes of both parts. FromBytes splits the
 * input at offset 26: it gives the first 26 bytes to the status part and all remaining bytes to
 * the full-status part, overwriting both inner objects in place.
 */
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4
{
	public class StatusExtendedPacket : IPacket
	{
		#region Constants
		/// <summary>
		/// A static field rather than a constant, computed from the full-status packet's Size when
		/// this type is initialised.
		/// </summary>
		public static int Size = 26 + RFIDReader4FullStatusPacket.Size;
		#endregion

        #region Private Members
        private StatusPacket _statusPacket;
		private RFIDReader4FullStatusPacket _RFIDReader4FullStatusPacket;
		#endregion

		#region Constructors
		public StatusExtendedPacket() : base()
		{
			this.StatusPacket = new StatusPacket();
			this.RFIDReader4FullStatusPacket = new RFIDReader4FullStatusPacket();
		}
		#endregion

		#region Public Properties
		public StatusPacket StatusPacket
		{
			get { return this._statusPacket; }
			set { this._statusPacket = value; }
		}
		public RFIDReader4FullStatusPacket RFIDReader4FullStatusPacket
		{
			get { return this._RFIDReader4FullStatusPacket; }
			set { this._RFIDReader4FullStatusPacket = value; }
		}
		#endregion

		#region Public Methods
		#region IPacket Members
		public int GetSize()
		{
			return Size;
		}
		public int GetSizeFromBytes()
		{
			return Size;
		}
		public byte[] ToBytes()
		{
			using (MemoryStream dataStream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(dataStream);
				writer.Write(this.StatusPacket.ToBytes());
				writer.Write(this.RFIDReader4FullStatusPacket.ToBytes());
				writer.Flush();
				return dataStream.GetBuffer();
			}
		}
		public void FromBytes(byte[] data)
		{
			int size = GetSizeFromBytes();
			if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
			if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream dataStream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(dataStream);
				
				this._statusPacket.FromBytes(reader.ReadBytes(26));
				// Passes every byte after offset 26, not just the full-status size, so any
				// trailing bytes also reach the inner parser.
				this._RFIDReader4FullStatusPacket.FromBytes(reader.ReadBytes(data.Length - 26));

			}
		}
		#endregion
		#endregion
	}
}
