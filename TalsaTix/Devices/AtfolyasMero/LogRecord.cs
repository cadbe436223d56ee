/*
 * Generic eight-byte log body holding two unsigned 32-bit values. BaseLogPacket uses it for the
 * meter-specific codes from KIADO to IMPULZUSSZAM. It can also be rebuilt from a stored row's
 * ADAT_STRING, and GetHomerseklet reads a signed temperature from the low half of Adat2.
 */
using TalsaTix.Communications;
using TalsaTix.Database;
using System;
using System.Data;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Napló rekord két adatmezővel (Adat1, Adat2)
    /// </summary>
    public class LogRecord : ILog, IPacket
    {
        #region Constants
        /// <summary>
        /// Csomag mérete byte-okban.
        /// </summary>
        public const int BaseSize = 8;
        #endregion

        #region Properties
        #region Adat1, Adat2
        private uint _adat1;
        private uint _adat2;
        #endregion
        #endregion

        #region Constructor
        public LogRecord()
        {
        }

        /// <summary>
        /// ADAT_STRING is converted to bytes by Packets.GetByteArrayFromHexText and then parsed as
        /// received data, so it must hold at least 8 bytes.
        /// </summary>
        public LogRecord(DataRow dr):this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion
        #region Properties
        #region Adat1, Adat2
        public uint Adat1
        {
            get
            {
                return _adat1;
            }
            set
            {
                _adat1 = value;
            }
        }
        public uint Adat2
        {
            get
            {
                return _adat2;
            }
            set
            {
                _adat2 = value;
            }
        }
        #endregion

        /// <summary>
        /// Hőmérséklet számolása a start hőmérsékletéből
        /// </summary>
        /// <param name="oszto"></param>
        /// <returns></returns>
        public Object GetHomerseklet(uint oszto)
        {
            // Only the low 16 bits are used, read as signed, so for example Adat2 0x0000FFF6 gives
            // -10.
            short _homerseklet = (short)(this.Adat2 & 0xFFFF);
            // The value is multiplied by 10 before dividing, and the division truncates toward
            // zero. For example, -10 with oszto 4 gives -100 / 4 = -25. With oszto 0 the scaled
            // value is returned undivided. Both branches box an int.
            if (oszto != 0)
                return (int)(_homerseklet * 10 / oszto);
            else
                return _homerseklet * 10;
        }
        /// <summary>
        /// A napló rekord teljes bináris adata!!!
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }
        #endregion

        #region ILog
        public override string ToString()
        {
            return
                string.Format("Adat1: {0}; Adat2: {1}", 
                    Adat1, Adat2);
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return LogRecord.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return LogRecord.BaseSize;
        }

        /// <summary>
        /// Writes Adat1 then Adat2 as little-endian uints, which is the same order FromBytes reads
        /// them.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(LogRecord.BaseSize))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Adat1);
                writer.Write(Adat2);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Input shorter than 8 bytes throws. Extra bytes are ignored for the values but are kept
        /// in Adat.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _adat1);
                Packets.ReadFromReader(reader, ref _adat2);
            }
        }
        #endregion
    }
}
