/*
 * Represents a reset command. The constructor stores the record id, sets ResetString to "RESET"
 * and turns it into a 6-byte Reset array. ToBytes writes those 6 bytes followed by RecordId.
 * FromBytes reads the same two fields back in the same order after checking that at least 10 bytes
 * are present.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ResetPacket : IPacket
    {
        #region Constants
        /// <summary>
        /// 4 + 6 = 10 bytes: the 6-byte Reset marker, then the 4-byte RecordId.
        /// </summary>
        public const int BaseSize = sizeof(uint) + sizeof(byte) * 6;
        #endregion

        #region Attribútumok
        private byte[] _reset;

        private string _resetString;

        private uint _recordId;
        #endregion


        #region Konstruktor(ok)
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Must follow the ResetString assignment. Reset is a separate array, so changing
            // ResetString later does not change the bytes ToBytes sends.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }
        #endregion

        #region Property(k)
        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public string ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        #endregion


        #region Metódus(ok)

        #region IPacket interfész
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            // Delegates to GetSize, so both report 10.
            return GetSize();
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            // With capacity 10 and exactly 10 bytes written, GetBuffer yields a 10-byte array. A
            // Reset array of another length changes that.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Reset);
                // RecordId takes offsets 6–9, little-endian.
                bw.Write(RecordId);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 10 bytes throw PacketException. Longer input passes this check.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reads Reset before RecordId, matching ToBytes. ResetString is not updated here,
                // so after decoding it may no longer match Reset.
                Packets.ReadFromReader(br, ref    _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }
        #endregion

        #endregion
    }
}
