/*
 * Wire layout of an ID block extended with two fields: the IDPacketNew bytes first, then
 * MaxNaploIndex (2 bytes) and ParancsTablaRekordId (4 bytes). The size is the ID block size plus
 * 6. FromBytes reads the parts in the same order ToBytes writes them, passing the existing
 * IDPacket instance to the reader.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public class IDExtendedPacket : IPacket {
        /// <summary>
        /// Bytes after the ID block: 2 for MaxNaploIndex plus 4 for ParancsTablaRekordId.
        /// </summary>
        public const int BaseSize = 6;

        public IDPacketNew IDPacket;
        public UInt16 MaxNaploIndex;
        public UInt32 ParancsTablaRekordId;

        public IDExtendedPacket()
        {
            IDPacket = new IDPacketNew();
        }

        public int GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(IDPacket.ToBytes());

                writer.Write(MaxNaploIndex);

                writer.Write(ParancsTablaRekordId);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // The minimum grows with the ID block. For example, if IDPacket.GetSize() is 10, at
            // least 16 bytes are needed.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, IDPacket);

                Packets.ReadFromReader(reader, ref MaxNaploIndex);

                Packets.ReadFromReader(reader, ref ParancsTablaRekordId);
            }
        }
    }
}
