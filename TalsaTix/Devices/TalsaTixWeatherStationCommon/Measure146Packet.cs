/*
 * Extends the 143 record with one trailing frost word and exposes it as Frost. Parsing repeats the
 * parent's reads, adds _frost, and then rebuilds the masks with the inherited builders, which set
 * no bit for _frost. Frost therefore checks its raw marker codes directly instead of using the
 * masks.
 */
using System;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public class Measure146Packet : Measure143Packet
    {
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _frost;


        public Measure146Packet(BaseLogPacket blp) : base(blp)
        {
        }


        /// <summary>
        /// The parent's 23 bytes plus the 2-byte _frost word: 25.
        /// </summary>
        public static int MinSize = 2 + 2 + 2 + 2 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2 + 2;  // 25
        public static int Size = MinSize;  // 25

        #region Conversions

        /// <summary>
        /// Unlike Measure145Packet, availability depends only on _frost itself: 65535 or 65534
        /// gives null, and any other value goes to CalculateFrost, even when a temperature or
        /// humidity sensor is faulty.
        /// </summary>
        public override Nullable<int> Frost
        {
            get
            {
                if (_frost == 65535) return null;  // nem volt mérés
                if (_frost == 65534) return null;  // szenzorhiba

                return CalculateFrost(this._frost);
            }
        }

        #endregion


        #region IPacket Members

        public override Int32 GetSize()
        {
            return Measure146Packet.Size;
        }
        public override Int32 GetSizeFromBytes()
        {
            return Measure146Packet.MinSize;
        }

        /// <summary>
        /// Performs the same twelve reads as the parent, so the first 23 bytes decode identically,
        /// and _frost is read as the final word.
        /// </summary>
        public override void FromBytes(Byte[] data)
        {
            Int32 size = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The 25-byte minimum is checked before any field is overwritten.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);
                Packets.ReadFromReader(reader, ref this._ec5_1_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_2_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_3_Wet);
                Packets.ReadFromReader(reader, ref this._analogLWSW1Temp);
                Packets.ReadFromReader(reader, ref this._analogPirano);
                Packets.ReadFromReader(reader, ref this._analogVin);
                Packets.ReadFromReader(reader, ref this._analogWindDir);
                Packets.ReadFromReader(reader, ref this._impRain);
                Packets.ReadFromReader(reader, ref this._impWind);
                Packets.ReadFromReader(reader, ref this._bmePressure);
                Packets.ReadFromReader(reader, ref this._bmeTemp);
                Packets.ReadFromReader(reader, ref this._bmeRH);
                Packets.ReadFromReader(reader, ref this._frost);

                // Resolves to Measure143Packet's builders, which ignore _frost.
                _szenzorAllapot = this._calculateSzenzorAllapot();
                _szenzorHiba = this._calculateSzenzorHiba();
            }
            // Stored only after a successful parse.
            this.Adat = data;
        }

        #endregion
    }
}
