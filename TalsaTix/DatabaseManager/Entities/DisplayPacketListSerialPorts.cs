/*
 * Serializes a list of serial port names as a ushort count followed, for each name, by a one-byte
 * length and the bytes from Packets.GetBytesFromString. GetSize adds the count prefix plus, for
 * each name, one length byte and its character count. FromBytes reads the count, then for each
 * entry a length byte and that many bytes, and appends the decoded names to the existing list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketListSerialPorts : IPacket
    {
        private List<string> _listSerialPorts;

		/// <summary>
		/// The size of the ushort count prefix.
		/// </summary>
		public const int BASE_SIZE = 2;

        public DisplayPacketListSerialPorts()
		{
            _listSerialPorts = new List<string>();
		}

        public DisplayPacketListSerialPorts(List<string> list)
		{
            _listSerialPorts = list;
		}

        public List<string> ListSerialPorts
		{
			get
			{
                return _listSerialPorts;
			}
			set
			{
                _listSerialPorts = value;
			}
		}

		#region IPacket Members

		public int GetSize()
		{
            // Example: names of 4 and 5 characters give 2 + (1 + 4) + (1 + 5) = 13.
            int result = BASE_SIZE;

            for (int i = 0; i < _listSerialPorts.Count; i++)
            {
                result++;
                result += _listSerialPorts[i].Length;                
            }

            return result;
		}

		public int GetSizeFromBytes()
		{
			// Only the count prefix is required in advance, because the lengths of the names are
			// not known until they are read.
			return BASE_SIZE;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				var writer = new BinaryWriter(ms);

                writer.Write((ushort)_listSerialPorts.Count);                
                for (int i = 0; i < _listSerialPorts.Count; i++)
                {                    
                    // The length is cast to a byte, so it covers names of up to 255 characters.
                    writer.Write((byte)_listSerialPorts[i].Length);
                    writer.Write(Packets.GetBytesFromString(_listSerialPorts[i]));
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
                byte size = 0;

                for (int i = 0; i < count; i++)
				{                    
                    Packets.ReadFromReader(reader, ref size);

                    // The length byte just read decides how many bytes make up this name.
                    byte[] serialPort = reader.ReadBytes(size);

                    _listSerialPorts.Add(Packets.GetStringFromBytes(serialPort, 0));
				}
			}
		}

		#endregion
    }
}
