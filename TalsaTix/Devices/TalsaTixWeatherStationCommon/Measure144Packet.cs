/*
 * Extends the 143 record with four extra word fields appended after the humidity field. FromBytes
 * repeats the parent's read sequence and then reads _data2 to _data5, after which the inherited
 * builders rebuild the masks and add no bits for these four fields. Data2 to Data5 therefore
 * convert their raw words by a fixed division and do not consult the masks.
 */
using System;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public class Measure144Packet : Measure143Packet
    {
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _data2;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _data3;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _data4;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _data5;


        public Measure144Packet(BaseLogPacket blp) : base(blp)
        {
        }


        /// <summary>
        /// The parent's 23 bytes plus four 2-byte words: 23 + 8 = 31, which matches the sixteen
        /// reads in FromBytes.
        /// </summary>
        public static int MinSize = 2 + 2 + 2 + 2 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2 + 2 + 2 + 2 + 2;  // 31
        public static int Size = MinSize;  // 31

        #region Conversions

        public override float Data2
        {
            get
            {
                // Divides the raw word by 1000 in double precision and then narrows it to float;
                // for example, a raw 1234 yields 1.234.
                return (Single)(_data2 / 1000.0);  // scalingfactor = 1000
            }
        }

        public override float Data3
        {
            get
            {
                // Same fixed scaling as Data2; a raw 500 gives 0.5.
                return (Single)(_data3 / 1000.0);  // scalingfactor = 1000
            }
        }

        public override float Data4
        {
            get
            {
                // Same scaling; a raw 20000 gives 20.
                return (Single)(_data4 / 1000.0);  // scalingfactor = 1000
            }
        }

        public override float Data5
        {
            get
            {
                // Same scaling; a raw 0 gives 0.
                return (Single)(_data5 / 1000.0);  // scalingfactor = 1000
            }
        }

        #endregion


        #region IPacket Members

        /// <summary>
        /// Writes the same entries, in the same format, as the parent's ToStringAll.
        /// </summary>
        public override string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("_szenzorAllapot: {0} ", SzenzorAllapot);
            sb.AppendFormat("_szenzorHiba: {0} ", SzenzorHiba);
            sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
            sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
            sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
            sb.AppendFormat("_analogLWSW1Temp: {0} ", _analogLWSW1Temp);

            return sb.ToString();
        }

        public override Int32 GetSize()
        {
            return Measure144Packet.Size;
        }
        public override Int32 GetSizeFromBytes()
        {
            return Measure144Packet.MinSize;
        }

        /// <summary>
        /// Repeats the parent's twelve reads in the same order, so the first 23 bytes decode
        /// exactly as in Measure143Packet, and the four new words follow.
        /// </summary>
        public override void FromBytes(Byte[] data)
        {
            Int32 size = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The 31-byte minimum is enforced before any field is read.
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
                // These four reads must stay last to match the MinSize layout.
                Packets.ReadFromReader(reader, ref this._data2);
                Packets.ReadFromReader(reader, ref this._data3);
                Packets.ReadFromReader(reader, ref this._data4);
                Packets.ReadFromReader(reader, ref this._data5);

                // Resolves to Measure143Packet's builder, since this type does not override it.
                _szenzorAllapot = this._calculateSzenzorAllapot();
                _szenzorHiba = this._calculateSzenzorHiba();
            }
            // Set only after a successful parse.
            this.Adat = data;
        }

        #endregion
    }
}
