/*
 * Puts the command and device-id header from DisplayBasePacket in front of a raw byte array. The
 * constructor that takes data stores the array length as the device id and keeps its own copy of
 * the bytes. ToBytes writes the header and then the array. FromBytes hands the first five bytes to
 * the header and keeps everything after them as the new array. Each size is the array length plus
 * the five header bytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayBasePacketWithDataArray : DisplayBasePacket
    {
        private byte[] _Data;

        public DisplayBasePacketWithDataArray(byte command)
            : base(command)
        {
            // An empty array lets the size methods and ToBytes work before any data is assigned.
            _Data = new byte[0];
        }

        public DisplayBasePacketWithDataArray(DisplayCommand command)
            : base(command)
        {
            _Data = new byte[0];
        }

        /// <summary>
        /// Passes data.Length as the device id, so a 10-byte array produces a header whose id field
        /// is 10.
        /// </summary>
        public DisplayBasePacketWithDataArray(DisplayCommand command, byte[] data)
            : base(command, (uint)data.Length)
        {
            _Data = new byte[data.Length];
            // Copies the bytes instead of keeping the caller's array, so later changes to the
            // argument do not alter this packet.
            Buffer.BlockCopy(data, 0, _Data, 0, _Data.Length);
        }

        /// <summary>
        /// Az adatot tartalmazó tömbre mutató hivatkozás.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _Data;
            }
            // Stores the given reference directly, without copying.
            set
            {
                _Data = value;
            }
        }

        /// <summary>
        /// A csomag mérete, byte-okban.
        /// </summary>
        public override int GetSize()
        {
            return _Data.Length + base.GetSize();
        }

        /// <summary>
        /// A csomag mérete, byte-okban. A bájtos adatból vett információ alapján.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            // Depends on the array held now, so a newly built packet with an empty array accepts
            // any input of at least five bytes.
            return _Data.Length + base.GetSizeFromBytes();
        }

        /// <summary>
        /// Különböző rendszerek közötti létrehozáshoz szükséges bájt sorozat.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(base.ToBytes());
                writer.Write(_Data);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Különböző rendszerek közötti létrehozáshoz szükséges bájt sorozatból visszaállítás.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);
                base.FromBytes(reader.ReadBytes(base.GetSizeFromBytes()));
                _Data = new byte[data.Length - base.GetSizeFromBytes()];
                // Example: a 12-byte input leaves a 7-byte array holding input bytes 5 through 11.
                _Data = reader.ReadBytes(data.Length - base.GetSizeFromBytes());
            }
        }
    }
}
