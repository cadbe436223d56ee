using System;
using System.Data;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.MultiRFIDReader
{
	/// <summary>
	/// A kártyaolvasó adatbázisában lévő kártya index táblából
	/// aktuálisan az alábbi adatokkal jön a kártyaolvasó válasza 
	/// </summary>
	public class PacketIndexTabla : TalsaTix.Communications.IPacket
	{
        /// <summary>
        /// At most 110 card ids go into one table. This also keeps the element count within the
        /// single byte that carries it.
        /// </summary>
        public const int INDEX_MAX_DARABSZAM = 110;
        /// <summary>
        /// 2 bytes table size + 1 byte count + 2 bytes index + 4 bytes version = 9.
        /// </summary>
        public const int BASE_SIZE = 9;	// tableSize + Darabszam + index + Verzio

		#region Private fields

		private UInt32 _verzio;
		private UInt16 _tableSize;
		private UInt16 _index;
		private List<PacketIndexTablaElement> _indexes;

		#endregion

		#region Constructors

		public PacketIndexTabla()
		{
			_indexes = new List<PacketIndexTablaElement>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// GET, SET
		/// </summary>
		public UInt32 Verzio
		{
			get { return _verzio; }
			set { _verzio = value; }
		}

		/// <summary>
		/// GET, SET
		/// </summary>
		public UInt16 TableSize
		{
			get { return _tableSize; }
			set { _tableSize = value; }
		}

		/// <summary>
		/// GET, SET
		/// </summary>
		public UInt16 Index
		{
			get { return _index; }
			set { _index = value; }
		}

		/// <summary>
		/// GET
		/// </summary>
		public Byte Darabszam
		{
			// The count cannot exceed INDEX_MAX_DARABSZAM, so the byte cast never wraps.
			get { return (Byte) _indexes.Count; }
		}

		#endregion

		#region Public methods

        public void AddIndex(UInt16 kartyaId)
        {
            AddIndex(new PacketIndexTablaElement(kartyaId));
        }

        public void AddIndex(PacketIndexTablaElement indexElement)
		{
            // Ids beyond the limit are dropped silently; the caller gets no signal.
            if (_indexes.Count >= PacketIndexTabla.INDEX_MAX_DARABSZAM)
            {
                return;
            }
			_indexes.Add(indexElement);
		}

		public void AddIndex(DataRow row)
		{
			// The value is read as text and parsed, so the column may hold any numeric type.
			UInt16 index = (UInt16) Int32.Parse(row["kartya_id"].ToString());
			AddIndex(index);
		}

		#endregion

		#region Implementation of IPacket

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
		public Int32 GetSize()
		{			
			// Example: 3 card ids give 9 + 3 * 2 = 15 bytes.
			return BASE_SIZE + 
                this.Darabszam * new PacketIndexTablaElement().GetSize();
		}

		/// <summary>
		/// GET
		/// </summary>
		/// <returns></returns>
        public Int32 GetSizeFromBytes()
        {
            return BASE_SIZE +
                this.Darabszam * new PacketIndexTablaElement().GetSizeFromBytes();
        }

		/// <summary>
		/// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
		/// </summary>
		/// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
		public Byte[] ToBytes()
		{
			using(MemoryStream memStream = new MemoryStream(GetSize()))
			{
				BinaryWriter bWriter = new BinaryWriter(memStream);

                // The field order is the wire layout and must not change.
                bWriter.Write(_tableSize);
                bWriter.Write(Darabszam);
				bWriter.Write(_index);
				bWriter.Write(_verzio);

				foreach(PacketIndexTablaElement item in _indexes)
				{
					bWriter.Write(item.ToBytes());
				}

                bWriter.Flush();
				return memStream.GetBuffer();
			}
		}

        /// <summary>
        /// This table is only ever sent to the reader; it is never parsed back.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
		}
		#endregion
	}	

}
