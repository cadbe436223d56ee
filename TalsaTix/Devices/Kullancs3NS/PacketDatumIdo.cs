/*
 * The body that BaseLogPacket creates for log type 0x07: a single 6-byte MicroDateTime. FromBytes
 * reads into the existing DatumIdo object rather than replacing it. ToBytes writes that object's
 * bytes.
 */
using System;
using System.IO;
using Newtonsoft.Json.Converters;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class PacketDatumIdo : IPacket, ILog
    {
        public const int SIZE = 6;
        private MicroDateTime _datumIdo;

        #region Constructors

        public PacketDatumIdo()
        {
            // Needed because FromBytes fills this instance in place; setting DatumIdo to null
            // would make later reads fail.
            _datumIdo = new MicroDateTime();
        }

        #endregion

        #region Properties

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        #endregion

        #region Methods

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(_datumIdo.ToBytes());

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memoryStream = new MemoryStream(data))
            {
                var binaryReader = new BinaryReader(memoryStream);

                Packets.ReadFromReader(binaryReader, _datumIdo);
            }
            // Adat is set only after the read has finished without throwing.
            Adat = data;
        }

        #endregion
        public byte[] Adat { get; set; }

    }
}
