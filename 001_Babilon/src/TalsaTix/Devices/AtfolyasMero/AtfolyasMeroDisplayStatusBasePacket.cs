/*
 * Represents the device's status part as a 4-byte error value. ToBytes writes Error, and FromBytes
 * reads it with a length-checked helper. Refresh and Copy move Error and ErrorString between
 * instances, and a DataRow constructor parses the hex text stored in the ADAT_STRING column.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Communications.Device;
using System.Data;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class AtfolyasMeroDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// MinSize and Size are equal, so this part has no optional bytes and its minimum and full
        /// lengths are both 4.
        /// </summary>
        public const int MinSize = 4;
        public const int Size = 4;

        public AtfolyasMeroDisplayStatusBasePacket()
        {
            ErrorString = "";
        }
        /// <summary>
        /// Takes a full-structure packet but reads nothing from it, so the result is the same as
        /// the default constructor.
        /// </summary>
        public AtfolyasMeroDisplayStatusBasePacket(AtfolyasMeroFullStrukturaPacket k2fsp)
            : this()
        {
        }
        public AtfolyasMeroDisplayStatusBasePacket(DataRow dr)
            : this()
        {
            // The column text is turned into bytes by Packets.GetByteArrayFromHexText and parsed
            // as usual, so a value that decodes to fewer than 4 bytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Overrides

        public override string ToString()
        {
            // Only ErrorString appears in the text; the numeric Error is not shown.
            return string.Format("Hiba {0}; ", ErrorString);
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException if the argument is another AStatusBasePacket
            // subtype.
            AtfolyasMeroDisplayStatusBasePacket aamdsbp = (AtfolyasMeroDisplayStatusBasePacket)s;

            Error = aamdsbp.Error;
            ErrorString = aamdsbp.ErrorString;
        }

        public override AStatusBasePacket Copy()
        {
            AtfolyasMeroDisplayStatusBasePacket aamdsbp = new AtfolyasMeroDisplayStatusBasePacket();
            // The copy gets both Error and ErrorString through Refresh.
            aamdsbp.Refresh(this);
            return aamdsbp;
        }

        public override uint GetError()
        {
            return Error;
        }

        private void _setErrorString()
        {
        }

        #endregion

        #region IPacket Members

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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Error);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reads into the _error field through out, so the Error property setter is not
                // used.
                Packets.ReadFromReaderCheckLength(br, out _error);
                _setErrorString();
            }
        }
        #endregion
    }
}
