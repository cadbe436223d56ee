/*
 * Wraps a device MicroDateTime as a log payload. FromBytes checks that the input is at least SIZE
 * bytes long, lets the helper read the time from the stream and then keeps the raw input in Adat.
 * ToBytes writes the time's own byte form.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketDatumIdo: IPacket, ILog
    {
        #region Constants

        /// <summary>
        /// The payload is 6 bytes, and GetSize and GetSizeFromBytes both return this value. The
        /// length check in FromBytes relies on it matching the MicroDateTime encoding.
        /// </summary>
        public const int SIZE = 2 + 4;

        #endregion // Constants

        #region Fields

        private MicroDateTime _datumIdo;
        #endregion // Fields

        #region Constructor

        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        public byte[] Adat { get; set; }

        #endregion // Properties

        #region Overrides

        #region IPacket Members

        public Int32 GetSize()
        {
            return PacketDatumIdo.SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketDatumIdo.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_datumIdo.ToBytes());
                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            Int32 size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // Passed without ref, so _datumIdo keeps pointing at the same object while the
                // helper reads it.
                Packets.ReadFromReader(reader, _datumIdo);
            }
            // Set only after the read succeeds, so a failed read leaves the previous Adat in
            // place.
            Adat = data;
        }

        #endregion

        #endregion // Overrides

        #endregion // Methods
    }
}
