/*
 * Combines a 10-byte StatusPacket with a following Kullancs3NSFullStatusPacket into one status
 * message. ToBytes joins the two inner encodings. FromBytes gives the first 10 input bytes to the
 * StatusPacket and all remaining bytes to the full status packet, so both inner instances are
 * filled in place. Both inner packets are created in the constructor, and the setters let callers
 * replace them.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Kullancs3NS státusz csomag.
    /// 
    /// [                          StatusPacket csomag ]                                                         :   10 bájt (1..10)
    /// [Full                 Status                 ]                                                         :   a 11. bájttól
    /// 
    /// </summary>
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// 10 is StatusPacket's length. The total is computed once, when the type is initialized,
        /// from the full status packet's Size.
        /// </summary>
        public static int Size = 10 + Kullancs3NSFullStatusPacket.Size;

        private StatusPacket _statusPacket;
        private Kullancs3NSFullStatusPacket _Kullancs3NSFullStatusPacket;

        #region Constructors

        public StatusExtendedPacket()
        {
            this.StatusPacket = new StatusPacket();
            this.Kullancs3NSFullStatusPacket = new Kullancs3NSFullStatusPacket();
        }

        #endregion

        #region Fields

        public StatusPacket StatusPacket { get { return this._statusPacket; } set { this._statusPacket = value; } }

        public Kullancs3NSFullStatusPacket Kullancs3NSFullStatusPacket { get { return this._Kullancs3NSFullStatusPacket; } set { this._Kullancs3NSFullStatusPacket = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return StatusExtendedPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                // Each inner packet serializes itself, and the results are written back to back in
                // layout order.
                w.Write(this.StatusPacket.ToBytes());
                w.Write(this.Kullancs3NSFullStatusPacket.ToBytes());
                w.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = this.GetSizeFromBytes();

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // The required minimum covers both parts, checked before anything is read.
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                // Exactly the 10-byte StatusPacket prefix is read.
                this._statusPacket.FromBytes(r.ReadBytes(10));
                // Everything after the prefix goes to the full status packet, including any bytes
                // beyond its Size.
                this._Kullancs3NSFullStatusPacket.FromBytes(r.ReadBytes(data.Length - 10));
            }
        }

        #endregion
    }
}
