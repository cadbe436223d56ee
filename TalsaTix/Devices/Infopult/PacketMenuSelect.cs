/*
 * Decodes a two-byte menu selection, the menu byte followed by the key byte, and keeps the raw
 * input in Adat. InfopultDBNaploRekord splits Menu into two nibbles for log code 81.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Infopult
{
    public class PacketMenuSelect : IPacket, ILog
    {
        #region Const
        public const Int32 SIZE = 2;
        #endregion

        #region Változók
        /// <summary>
        /// Packed menu byte whose low and high nibbles are read separately by the log record, so
        /// 0x32 becomes Menu1 2 and Menu2 3.
        /// </summary>
        private Byte _menu;
        private Byte _key;
        #endregion

        #region Konstruktor
        public PacketMenuSelect()
        {

        }
        #endregion

        #region Tulajdonságok
        public Byte Menu
        {
            get { return _menu; }
            set { _menu = value; }
        }
        public Byte Key
        {
            get { return _key; }
            set { _key = value; }
        }
        #endregion
        #region ILog
        public Byte[] Adat { get; set; }
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            return PacketMenuSelect.SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketMenuSelect.SIZE;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Field order here must match the read order in FromBytes: menu first, key second.
                bw.Write(_menu);
                bw.Write(_key);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Bytes past the first two are not decoded but are still kept in Adat, since the whole
        /// array is stored.
        /// </summary>
        public void FromBytes(Byte[] data)
        {
            Int32 estimatedSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < estimatedSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _menu);
                Packets.ReadFromReader(br, ref _key);
            }
            Adat = data;
        }
        #endregion
    }
}
