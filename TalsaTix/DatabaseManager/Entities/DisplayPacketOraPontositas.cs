/*
 * Carries a date and time as a fixed six-byte payload built on MicroDateTime. ToBytes writes the
 * bytes returned by DatumIdo.ToBytes. FromBytes fills the existing _DatumIdo through
 * Packets.ReadFromReader. The UTC value is held as a property but is not part of the byte layout.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketOraPontositas : IPacket
    {
        private MicroDateTime _DatumIdo;
        private MicroDateTime _utcDatumIdo;

        public DisplayPacketOraPontositas()
        {
            _DatumIdo = new MicroDateTime();
            _utcDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Sets only the local value, so UTCDatumIdo stays null until it is assigned through its
        /// setter.
        /// </summary>
        public DisplayPacketOraPontositas(DateTime datumIdo)
        {
            _DatumIdo = new MicroDateTime(datumIdo);
        }

        public MicroDateTime DatumIdo
        {
            get
            {
                return _DatumIdo;
            }
            set
            {
                _DatumIdo = value;
            }
        }

        public MicroDateTime UTCDatumIdo
        {
            get
            {
                return _utcDatumIdo;
            }
            set
            {
                _utcDatumIdo = value;
            }
        }

        #region IPacket Members

        public int GetSize()
        {
            // Fixed at six bytes for both directions, whatever values are held.
            return 6;
        }

        public int GetSizeFromBytes()
        {
            return 6;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(_DatumIdo.ToBytes());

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

                // Hands the existing _DatumIdo instance over to be filled instead of assigning a
                // new one.
                Packets.ReadFromReader(reader, _DatumIdo);
            }
        }

        #endregion
    }    
}
