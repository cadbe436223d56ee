/*
 * Serves as the device-status part of the weather-station status packet, but carries no data. Its
 * byte operations produce and accept empty content. FromBytes checks its input, then calls the
 * state helpers and finally _setErrorString, which leaves ErrorString empty because nothing is
 * appended to the builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    /// <summary>
    /// Status part with no fields: size 0, never reports an error, error code 0.
    /// </summary>
    public class CALNETIAMeteorologiaDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// With both sizes 0, any non-null array passes the size check in FromBytes.
        /// </summary>
        public static int MinSize = 0;

        /// <summary>
        /// GetSize reports this value, so the status packet adds nothing to its 24-byte header when
        /// sizing its output.
        /// </summary>
        public static int Size = 0;

        #region Constructors

        public CALNETIAMeteorologiaDisplayStatusBasePacket()
        {
        }

        #endregion Constructors

        #region Methods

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
        public override AStatusBasePacket Copy()
        {
           // Copy depends on Refresh to carry state over. Refresh copies nothing, so the new
           // instance has only its constructor defaults.
           AStatusBasePacket dstatusbp = new CALNETIAMeteorologiaDisplayStatusBasePacket();
            dstatusbp.Refresh(this);
            return dstatusbp;
        }

        public override bool IsError
        {
            get
            {
                // The result stays false whatever FromBytes received, consistent with GetError
                // returning 0.
                return false;
            }
        }

        public override uint GetError()
        {
            return 0x00;
        }

        private void _setErrorString()
        {
            StringBuilder szoveg = new StringBuilder();
            ErrorString = szoveg.ToString();

            // Strips the trailing separator from a comma-joined list; while the builder is empty,
            // nothing is removed.
            if (ErrorString.Length > 0)//ha van "," szeparált hiban utolso karakter el lesz tavolitva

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

        #region BytesOps

        public override byte[] ToBytes()
        {
            // The capacity is GetSize() = 0 and nothing is written, so GetBuffer returns a
            // zero-length array.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");


            // The reader consumes no bytes, so any bytes passed in are ignored.
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // _setErrorString runs last, so ErrorString is rebuilt after the state and error
                // helpers have run.
                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();
                _setErrorString();
            }
        }

        #endregion BytesOps
        #endregion Methods
    }
}
