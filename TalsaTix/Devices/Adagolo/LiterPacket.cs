/*
 * Carries four one-byte settings and is used only to send them, since parsing from bytes is
 * rejected. ToBytes writes them as four consecutive bytes in the order MMLiter1, MMInput,
 * MMInputPol, MMFreq, matching BaseSize 4. Each value is written as is, in the range 0 to 255.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class LiterPacket : IPacket
    {
        public const int BaseSize = 4;
        private byte _mmLiter1;
        private byte _mmInput;
        private byte _mmInputPol;
        private byte _mmFreq;

        #region Constructor
        public LiterPacket()
        {
        }
        #endregion

        #region Properties
        public byte MMLiter1
        {
            get { return _mmLiter1; }
            set { _mmLiter1 = value; }
        }

        public byte MMInput
        {
            get { return _mmInput; }
            set { _mmInput = value; }
        }

        public byte MMInputPol
        {
            get { return _mmInputPol; }
            set { _mmInputPol = value; }
        }

        public byte MMFreq
        {
            get { return _mmFreq; }
            set { _mmFreq = value; }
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

                // The order of these writes is the wire order; changing it moves the values to
                // other positions in the packet.
                writer.Write(MMLiter1);
                writer.Write(MMInput);
                writer.Write(MMInputPol);
                writer.Write(MMFreq);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Throws for any input, including null.
            throw new NotSupportedException();
        }
        #endregion
    }
}
