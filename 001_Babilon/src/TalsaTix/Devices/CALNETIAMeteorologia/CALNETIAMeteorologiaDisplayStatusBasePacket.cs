/*
 * Serves as the nested status part of a CALNETIAMeteorologia status packet and carries no payload
 * of its own. Both of its sizes are 0, so ToBytes yields an empty array and FromBytes accepts any
 * non-null array. FromBytes runs the three refresh hooks and then rebuilds ErrorString. The error
 * accessors report no error.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    public class CALNETIAMeteorologiaDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// Both sizes are static and mutable, so they are shared by every instance. The outer
        /// status packet adds them to its 24-byte header.
        /// </summary>
        public static int MinSize = 0;
        public static int Size = 0;

        public CALNETIAMeteorologiaDisplayStatusBasePacket()
        {
        }

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
        }

        private void _refreshAllapot()
        {
        }

        public override void Refresh(AStatusBasePacket s)
        {
        }

        /// <summary>
        /// Copy relies on Refresh, which copies nothing here, so the result is a default instance.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            CALNETIAMeteorologiaDisplayStatusBasePacket p = new CALNETIAMeteorologiaDisplayStatusBasePacket();
            p.Refresh(this);
            return p;
        }

        public override bool IsError { get { return false; } }

        public override uint GetError()
        {
            return 0;
        }

        /// <summary>
        /// Builds ErrorString and drops its last character when the string is not empty. With
        /// nothing appended the string stays empty.
        /// </summary>
        private void _setErrorString()
        {
            StringBuilder sb = new StringBuilder();

            ErrorString = sb.ToString();
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        public override int GetSize()
        {
            return Size;
        }

        public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        public override byte[] ToBytes()
        {
            // A capacity-0 stream with nothing written gives an empty buffer.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            // With MinSize 0 this check never fails, so only null is rejected.
            if (data.Length < size)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The three refresh hooks run before _setErrorString, so the string is built after
                // them.
                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();
                _setErrorString();

            }
        }
    }
}
