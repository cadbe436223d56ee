/*
 * Carries one measuring module's serial number and its two analog thresholds as an 8-byte
 * little-endian record: 4 bytes of MMGyariSzam, then 2 bytes each of MMAnalogKuszob and
 * MMAnalogKuszobAlso. ToBytes writes the three properties in that order through BinaryWriter.
 * FromBytes checks that the input is not null and has at least 8 bytes, reads the values back in
 * the same order and keeps the input in Adat.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class MeroModulKuszobErtekPacket : IPacket
    {
        #region Fields
        /// <summary>
        /// Size and MinSize both equal 4 + 2 + 2. ToBytes relies on the written fields adding up to
        /// Size so that GetBuffer returns an array of exactly that length.
        /// </summary>
        public static int Size = 8;
        public static int MinSize = 8;

        private UInt32 _mmGyariSzam;
        private UInt16 _mmAnalogKuszob;
        private UInt16 _mmAnalogKuszobAlso;
        #endregion

        #region Properties
        public UInt32 MMGyariSzam
        {
            get { return _mmGyariSzam; }
            set { this._mmGyariSzam = value; }
        }

        public UInt16 MMAnalogKuszob
        {
            get { return _mmAnalogKuszob; }
            set { this._mmAnalogKuszob = value; }
        }

        public UInt16 MMAnalogKuszobAlso
        {
            get { return _mmAnalogKuszobAlso; }
            set { this._mmAnalogKuszobAlso = value; }
        }
        #endregion

        #region Ctor
        public MeroModulKuszobErtekPacket()
        {
            this.Adat = new byte[0];
        }
        #endregion

        #region IPacket
        public byte[] Adat
        {
            get;
            set;
        }

        public virtual int GetSize()
        {
            return MeroModulKuszobErtekPacket.Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MeroModulKuszobErtekPacket.MinSize;
        }

        public virtual byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                writer.Write(MMGyariSzam);
                writer.Write(MMAnalogKuszob);
                writer.Write(MMAnalogKuszobAlso);

                writer.Flush();
                return memStream.GetBuffer();
            }
        }

        public virtual void FromBytes(byte[] data)
        {
            int minSize = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memStream);
                // Bytes past the eighth are ignored, so a 10-byte array parses the same as its
                // first 8 bytes.
                MMGyariSzam = reader.ReadUInt32();
                MMAnalogKuszob = reader.ReadUInt16();
                MMAnalogKuszobAlso = reader.ReadUInt16();
            }
            // Adat holds the caller's array itself, not a copy, so later changes to that array
            // show through Adat.
            this.Adat = data;
        }
        #endregion
    }
}
