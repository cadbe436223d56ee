/*
 * Holds an event record payload of two unsigned 32-bit values, 8 bytes on the wire, and derives a
 * scaled integer from the second through GetHomerseklet. It can be parsed from raw bytes or from a
 * DataRow whose ADAT_STRING column holds hex text.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    /// <summary>
    /// Event type record.
    /// </summary>
    public class LogRecord : ILog
    {
        public const Int32 BaseSize = 8;

        private UInt32 _adat1;
        private UInt32 _adat2;

        public LogRecord()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then decodes the hex text and parses it. Text
        /// that decodes to fewer than 8 bytes makes FromBytes throw PacketException.
        /// </summary>
        public LogRecord(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Properties

        public UInt32 Adat1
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

        public UInt32 Adat2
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

        #region Metódusok

        /// <summary>
        /// Returns Adat2 × 10 divided by oszto with integer division, boxed as an Int32; when oszto
        /// is 0 the division is skipped. Example: Adat2 253 with oszto 100 gives 2530 / 100 = 25,
        /// while oszto 0 gives 2530.
        /// </summary>
        public Object GetHomerseklet(UInt32 oszto)
        {
            if (oszto != 0)
                return (Int32)(Adat2 * 10 / oszto);
            else
                return (Int32)(Adat2 * 10);
        }

        #endregion

        public Byte[] Adat { get; private set; }

        public override string ToString()
        {
            return string.Format("Adat1: {0}; Adat2: {1}", Adat1, Adat2);
        }

        #region IPacket Members

        public System.Int32 GetSize()
        {
            return BaseSize;
        }

        public System.Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                // Adat1 comes before Adat2, each written little-endian, matching the read order in
                // FromBytes.
                bw.Write(this.Adat1);
                bw.Write(this.Adat2);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the full input array, even when it is longer than the 8 bytes read.
            this.Adat = data;

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, ref _adat1);
                Packets.ReadFromReader(br, ref _adat2);
            }
        }

        #endregion
    }
}
