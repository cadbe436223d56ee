/*
 * Wraps a 6-byte device timestamp held as a MicroDateTime. ToBytes writes that object's own bytes.
 * FromBytes fills the existing object from the input and then keeps the whole input in Adat. The
 * log record class reads DatumIdo from this packet for log type 7 and converts it to local time.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketDatumIdo
         : IPacket
        , ILog
    {
        public const int SIZE = 6;
        #region Member
        private MicroDateTime _datumIdo;
        #endregion
        #region Constructors
        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
        }
        #endregion
        #region Properties
        public MicroDateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }
            set
            {
                _datumIdo = value;
            }
        }
        public byte[] Adat { get; set; }
        #endregion
        #region IPacket Member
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The result is 6 bytes long only if MicroDateTime.ToBytes yields exactly SIZE
                // bytes, since GetBuffer returns the full internal array.
                bw.Write(_datumIdo.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, _datumIdo);
            }
            // Adat is set only after a successful read, so a throwing parse leaves the previous
            // Adat in place.
            Adat = data;
        }
        #endregion
    }
}
