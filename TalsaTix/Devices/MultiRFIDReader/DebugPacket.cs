using System;
using System.IO;
using System.Data;
using TalsaTix.Communications;


namespace TalsaTix.Devices.MultiRFIDReader
{
	/// <summary>
	/// Raw 16-byte debug entry from the reader log, kept as bytes plus a space-separated text form.
	/// </summary>
	public class DebugPacket: ILog
	{
		#region Private fields

		private byte[] _uzenet;

		#endregion

		#region Constructors

		public DebugPacket()
		{
            // The buffer is preallocated at the fixed size that FromBytes reads into.
            _uzenet = new byte[BaseSize];
            UzenetString = "";
		}

		public DebugPacket(DataRow dr)
			: this()
		{
			// The stored row carries the payload as hex text, not as a byte column.
			FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
		}

		#endregion

		#region Properties

		/// <summary>
		/// GET, SET
		/// </summary>
		public byte[] Uzenet
		{
			get { return _uzenet; }
			set { _uzenet = value; }
		}

		/// <summary>
		/// GET, SET
		/// </summary>
		public string UzenetString { get; set; }

		/// <summary>
		/// GET 
		/// </summary>
		public byte[] Adat { get; private set; }

		public override string ToString()
		{
			return string.Format("Üzenet: {0}; ", this.UzenetString);
		}

		#endregion

		#region Implementation of IPacket

		public const int BaseSize = 16;

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
		public int GetSize()
		{
            return DebugPacket.BaseSize; 
		}

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
		public int GetSizeFromBytes()
		{
            return DebugPacket.BaseSize;
		}

		/// <summary>
		/// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
		/// </summary>
		/// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
		public Byte[] ToBytes()
		{
			using (MemoryStream memStream = new MemoryStream(GetSize()))
			{
				BinaryWriter bWriter = new BinaryWriter(memStream);

				bWriter.Write(Uzenet);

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
			// Input shorter than 16 bytes is rejected before anything is read.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			Adat = data;

			using (MemoryStream memStream = new MemoryStream(data))
			{
				BinaryReader bReader = new BinaryReader(memStream);

                Packets.ReadFromReader(bReader, ref _uzenet);
                // The text form is rebuilt from the freshly read bytes on every parse.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
			}
		}

		#endregion
	}
}
