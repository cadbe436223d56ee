/*
 * Decodes and encodes the 5-byte common status block. The block holds a battery byte whose top bit
 * flags external power, then a GSM status byte packing signal strength and three flags, then
 * speed, acceleration and error code. FromBytes keeps the input array in Adat, splits the two
 * packed bytes into separate properties and reads the rest into backing fields. ToBytes writes
 * only the five raw bytes. An instance can also be built from a DataRow whose ADAT column holds
 * those bytes.
 */
using System;
using System.Data;
using TalsaTix.Communications;
using System.IO;

namespace Babilon.Szerver.SMSSender
{
    /// <summary>
    /// PacketStatusBase class represents the common status packet of a hardware.
    /// </summary>
    public class PacketStatusBase : IPacket
    {
        public const int BaseSize = 5;

        /// <summary>
        /// This is a public field rather than a property, which lets FromBytes pass it by ref. It
        /// holds the raw byte that ToBytes writes.
        /// </summary>
        public byte AkkumulatorSzintSzazalekTap;

        private byte _gsmStatusz;
        private byte _sebesseg;
        private byte _gyorsulas;
        private byte _error;

        public PacketStatusBase()
        {
        }

        public PacketStatusBase(DataRow dr) : this()
        {
            // The ADAT value is cast straight to byte[], so a DBNull or non-byte value throws
            // InvalidCastException.
            this.FromBytes((byte[])dr["ADAT"]);
        }

        #region Properties

        /// <summary>
        /// Akkumulátor szint százaléka.
        /// </summary>
        public byte AkkumulatorSzintSzazalek { get; set; }

        /// <summary>
        /// Külső táp-e?
        /// </summary>
        public byte Tap { get; set; }

        #region GSM nyilvánosak
        public byte GSMStatusz { get { return _gsmStatusz; } set { _gsmStatusz = value; } }

        /// <summary>
        /// GSM - Térerő.
        /// </summary>
        public byte GSMTerero { get; set; }

        /// <summary>
        /// GSM - PowerOn.
        /// </summary>
        public byte GSMPowerOn { get; set; }

        /// <summary>
        /// GSM - Kapcsolat él-e?
        /// </summary>
        public byte GSMConnectionActive { get; set; }

        /// <summary>
        /// GSM - GPRS kapcsolat él-e?
        /// </summary>
        public byte GPRSConnectionActive { get; set; }
        #endregion

        /// <summary>
        /// Sebesség.
        /// </summary>
        public byte Sebesseg { get { return _sebesseg; } set { _sebesseg = value; } }

        /// <summary>
        /// Gyorsulás.
        /// </summary>
        public byte Gyorsulas { get { return _gyorsulas; } set { _gyorsulas = value; } }

        /// <summary>
        /// Hibakód.
        /// </summary>
        public byte Error { get { return _error; } set { _error = value; } }

        /// <summary>
        /// A csomag bájtjai.
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket Members

        /// <summary>
        /// Fogadáshoz szükséges méret.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// Fogadás visszafejtéséhez szükséges méret.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Státuszcsomag bájtjainak generálása.
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // Only the raw bytes are written, so changing AkkumulatorSzintSzazalek, Tap or the
                // GSM sub-properties has no effect on the output.
                writer.Write(this.AkkumulatorSzintSzazalekTap);
                writer.Write(this.GSMStatusz);
                writer.Write(this.Sebesseg);
                writer.Write(this.Gyorsulas);
                writer.Write(this.Error);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Státuszcsomag bájtokból történő visszafejtése.
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Keeps a reference to the caller's array itself, not a copy.
            this.Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref this.AkkumulatorSzintSzazalekTap);
                // A legmagasabb helyiérték a bit-tapsignal
                this.AkkumulatorSzintSzazalek = AkkumulatorSzintSzazalekTap >= 128 ? (byte)(AkkumulatorSzintSzazalekTap - 128) : AkkumulatorSzintSzazalekTap;
                // For example, raw 200 gives a percentage of 72 and Tap 1, while raw 64 gives 64
                // and Tap 0.
                this.Tap = ((AkkumulatorSzintSzazalekTap & 128) > 0) ? (byte)1 : (byte)0;

                Packets.ReadFromReader(reader, ref _gsmStatusz);
                // For example, status 229 (binary 11100101) gives signal 5, PowerOn 32, connection
                // 64 and GPRS 128. The flags keep the masked bit's value rather than 1, so test
                // them against zero.
                this.GSMTerero = (byte)(GSMStatusz & 31);
                this.GSMPowerOn = (byte)(GSMStatusz & 32);
                this.GSMConnectionActive = (byte)(GSMStatusz & 64);
                this.GPRSConnectionActive = (byte)(GSMStatusz & 128);
                // Speed, acceleration and error follow as single raw bytes in that order.
                Packets.ReadFromReader(reader, ref _sebesseg);
                Packets.ReadFromReader(reader, ref _gyorsulas);
                Packets.ReadFromReader(reader, ref _error);
            }
        }
        #endregion
    }
}
