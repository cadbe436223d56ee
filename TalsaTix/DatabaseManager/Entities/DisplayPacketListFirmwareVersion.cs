/*
 * Serializes a list of uint firmware versions in the same layout as the device id list: a ushort
 * count, then four bytes per entry in list order. FromBytes reads the count through
 * Packets.ReadFromReader and appends that many values to the existing list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketListFirmwareVersion : IPacket
    {
        private List<uint> _listFirmwareVersion;

		public DisplayPacketListFirmwareVersion()
		{
			_listFirmwareVersion = new List<uint>();
		}

		public DisplayPacketListFirmwareVersion(List<uint> list)
		{
            _listFirmwareVersion = list;
		}

        public List<uint> ListFirmwareVersion
		{
			get
			{
				return _listFirmwareVersion;
			}
			set
			{
                _listFirmwareVersion = value;
			}
		}

		#region IPacket Members

		public int GetSize()
		{
			// Example: five versions give 5 * 4 + 2 = 22 bytes.
			return (_listFirmwareVersion.Count * 4) + 2;
		}

		public int GetSizeFromBytes()
		{
			return (_listFirmwareVersion.Count * 4) + 2;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				var writer = new BinaryWriter(ms);

				// Cast to ushort so the prefix takes two bytes, which matches the + 2 in GetSize.
				writer.Write((ushort)_listFirmwareVersion.Count);
                for (int i = 0; i < _listFirmwareVersion.Count; i++)
				{
					writer.Write(_listFirmwareVersion[i]);
				}

				writer.Flush();
				return ms.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			else if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			{
				var reader = new BinaryReader(ms);
				ushort count = 0;

				Packets.ReadFromReader(reader, ref count);
				for (int i = 0; i < count; i++)
				{
                    // Added to whatever the list already holds instead of replacing it.
                    _listFirmwareVersion.Add(reader.ReadUInt32());
				}
			}
		}

		#endregion
    }
}
