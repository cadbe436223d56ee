/*
 * Stores one point of a conversion table, an ADC reading paired with a liter value, as a 4-byte
 * record of two little-endian unsigned 16-bit numbers, ADC first. It serializes to and from that
 * record and also exposes the pair as CSV text, with a static header whose column order matches
 * ListProperties.
 */
using System;

using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.Adagolo
{
    public class LiterConvItem : IPacket, ICSV
    {
        public const int BaseSize = 4;
        private ushort _adc;
        private ushort _liter;

        #region Constructor
        public LiterConvItem()
        {
        }
        #endregion

        #region Properties
        public ushort ADC
        {
            get { return _adc; }
            set { _adc = value; }
        }

        public ushort Liter
        {
            get { return _liter; }
            set { _liter = value; }
        }
        #endregion

        #region ILog Members
        public byte[] Adat { get; private set; }
        #endregion

        #region IPacket Members
        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // BinaryWriter writes each ushort low byte first, so ADC 300 and Liter 12 become
                // 2C 01 0C 00.
                writer.Write(ADC);
                writer.Write(Liter);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // The raw input is kept before parsing, so Adat is set even if a read afterwards
            // throws.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The read order must match ToBytes: ADC, then Liter.
                Packets.ReadFromReader(reader, ref _adc);
                Packets.ReadFromReader(reader, ref _liter);
            }
        }
        #endregion

        #region ICSV Members

        /// <summary>
        /// Static so a header row can be produced without an item; its two names line up with
        /// ListProperties by position.
        /// </summary>
        public static List<string> ListHeader()
        {
            List<string> result = new List<string>();
            result.Add("AD");
            result.Add("Liter");
            return result;
        }

        public List<string> ListProperties()
        {
            List<string> result = new List<string>();
            result.Add(this.ADC.ToString());
            result.Add(this.Liter.ToString());
            return result;
        }
        #endregion
    }
}
