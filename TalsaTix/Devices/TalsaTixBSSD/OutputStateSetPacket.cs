/*
 * Represents an output-set packet of three bytes: a one-byte output number followed by a 16-bit
 * timing value. ToBytes and FromBytes use the same layout, so values set through the two-argument
 * constructor survive a write and read back. FromBytes also keeps the array it parsed in Adat.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class OutputStateSetPacket : IPacket, ISpecPacket, ILog
    {
        #region Fields

        /// <summary>
        /// One byte output number followed by a two-byte timing value.
        /// </summary>
        public const int BaseSize = 3;

        private byte _outputNumber;
        private UInt16 _outputTiming;
        #endregion Fields

        #region Constructors

        public OutputStateSetPacket() { }
        public OutputStateSetPacket(byte outputNumber, UInt16 outputTiming)
            : this()
        {
            this.OutputNumber = outputNumber;
            this.OutputTiming = outputTiming;
        }
        #endregion Constructors



        public byte OutputNumber
        {
            get
            {
                return this._outputNumber;
            }
            set
            {
                this._outputNumber = value;
            }
        }

        public UInt16 OutputTiming
        {
            get
            {
                return this._outputTiming;
            }
            set
            {
                this._outputTiming = value;
            }
        }

        /// <summary>
        /// Holds the array last passed to FromBytes, including any bytes past the first three. It
        /// stays null until FromBytes or a caller sets it, and ToBytes does not use it.
        /// </summary>
        public byte[] Adat { get; set; }

        #region IPacket Members

        public int GetSize()
        {
            return OutputStateSetPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return OutputStateSetPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            // The capacity equals BaseSize, so GetBuffer returns an array of exactly three bytes.
            // BinaryWriter stores the timing little-endian: output 2 with timing 500 gives 02 F4
            // 01.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                br.Write(this.OutputNumber);
                // Written in the same order FromBytes reads: number first, then timing.
                br.Write(this.OutputTiming);

                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Arrays shorter than three bytes are rejected before any field changes. Longer arrays
            // are accepted, and their extra bytes are not read.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref this._outputNumber);
                Packets.ReadFromReader(br, ref this._outputTiming);
            }
            // Adat is only replaced once both fields were read.
            this.Adat = data;
        }

        #endregion IPacket Members
    }
}
