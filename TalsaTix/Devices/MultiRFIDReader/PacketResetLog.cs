using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
	/// <summary>
	/// Reset log entry: its only payload is a 4-byte record id.
	/// </summary>
	public class PacketResetLog : ILog
	{
		#region Private fields

		public const int BaseSize = 4;

		private uint _rekordId;

		#endregion

		#region Constructors

		public PacketResetLog()
		{

		}
        public PacketResetLog(DataRow dr): this()
		{
			// Here the row stores the payload as a byte column, unlike the hex text used by
			// DebugPacket.
			FromBytes((byte[])dr["ADAT"]);
		}
		#endregion

		#region Properties

		/// <summary>
		/// GET, SET
		/// </summary>
		public uint RekordId
		{
			get { return _rekordId; }
			set { _rekordId = value; }
		}

		/// <summary>
		/// GET 
		/// </summary>
		public byte[] Adat { get; private set; }

		#endregion

		#region Implementation of IPacket

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
		public int GetSize()
		{
			return PacketResetLog.BaseSize;
		}

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
		public int GetSizeFromBytes()
		{
			return PacketResetLog.BaseSize;
		}

		/// <summary>
		/// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
		/// </summary>
		/// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
		public byte[] ToBytes()
		{
			using (MemoryStream memStream = new MemoryStream(GetSize()))
			{
				BinaryWriter bWriter = new BinaryWriter(memStream);

				// Writes 4 bytes, little-endian.
				bWriter.Write(RekordId);

				bWriter.Flush();
				return memStream.GetBuffer();
			}
		}

		/// <summary>
		/// A kártyaolvasótól kapott byte tömbből csinál csomagot
		/// </summary>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			Adat = data;

			using (MemoryStream memStream = new MemoryStream(data))
			{
				BinaryReader bReader = new BinaryReader(memStream);

				//0-3 Rekordid 4 byte
                Packets.ReadFromReader(bReader, ref _rekordId);
			}
		}

		#endregion
	}
}
