/*
 * Holds a payload of any length as raw bytes plus a hex string. Its size is the current length of
 * Uzenet, which is empty until Init sets it. Callers must therefore call Init with the payload
 * length before FromBytes, as BaseLogPacket and the DataRow constructor do. ToString shows the hex
 * text.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public class DebugPacket : ISpecPacket, ILog {

        private byte[] _uzenet;
        public byte[] Uzenet {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public String UzenetString { get; set; }

        public byte[] Adat { get; private set; }

        public DebugPacket()
        {
            _uzenet = new byte[0];

            UzenetString = "";

            Adat = new byte[0];
        }

        /// <summary>
        /// Decodes the hex ADAT_STRING column, sizes Uzenet to match, and parses it, so the whole
        /// stored payload becomes the message.
        /// </summary>
        public DebugPacket(DataRow dr):this()
        {
            byte[] bytes = Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString());
            Init(bytes.Length);
            FromBytes(bytes);
        }


        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

        /// <summary>
        /// Replaces Uzenet with a zeroed array of the given length. That length then drives GetSize
        /// and the FromBytes size check.
        /// </summary>
        public void Init(int length)
        {
            Uzenet = new byte[length];
        }

        public int GetSize()
        {
            return Uzenet.Length;
        }

        public int GetSizeFromBytes()
        {
            return Uzenet.Length;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Uzenet);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Data longer than Uzenet is accepted; only shorter data is rejected.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _uzenet);

                UzenetString = Packets.GetHexStringFromByteArray(_uzenet);
            }
        }
    }
}
