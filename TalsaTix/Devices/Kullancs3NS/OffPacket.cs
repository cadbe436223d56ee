/*
 * Builds the 4-byte device shutdown command, whose only content is a constant derived from "OFF".
 * The constructor prepares the bytes, ToBytes writes them unchanged, and FromBytes reads the
 * constant field back from incoming data after checking its length.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    ///Eszköz kikapcsolása.
    /// 
    /// [               Összes mező                 ]                                                          :   4 bájt (1..4)
    /// [                 OFF konstans              ]                                                          :   4 bájt (1..4)
    /// </summary>
    public class OffPacket : IPacket
    {
        /// <summary>
        /// Equal to the width of the single constant field.
        /// </summary>
        public const int BaseSize = 4;

        private Byte[] _off;
        private string _offString;

        #region Constructors

        public OffPacket()
        {
            _offString = "OFF";
            // The string is turned into a 4-byte field to match the layout.
            this.Off = Packets.GetBytesFromString(_offString, 4);
        }

        #endregion

        #region Fields

        public byte[] Off { get { return this._off; } set { this._off = value; } }
        /// <summary>
        /// Setting OffString does not rebuild Off; only the constructor derives the bytes from the
        /// string.
        /// </summary>
        public string OffString { get { return this._offString; } set { this._offString = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return OffPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return OffPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                w.Write(this.Off);
                w.Flush();
                
                // The capacity was set to 4, so the returned internal buffer holds exactly the
                // written constant.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Inputs longer than 4 bytes are accepted; anything after the constant is not read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                Packets.ReadFromReader(r, ref this._off);
            }
        }

        #endregion
    }
}
