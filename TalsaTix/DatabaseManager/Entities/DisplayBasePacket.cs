/*
 * Holds the five-byte header that display packets share: a one-byte command followed by a
 * four-byte unsigned device id. ToBytes writes the two fields with a BinaryWriter, and FromBytes
 * reads them back in the same order, so on the wire the command comes first and the device id
 * follows in little-endian order. Subclasses override the size and byte methods and call these
 * base versions to put the header in front of their own payload.
 */
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayBasePacket : IDisplayBasePacket, IPacket
    {
        /// <summary>
        /// Header length in bytes: one for the command plus four for the uint device id. GetSize
        /// and GetSizeFromBytes return this same value as the literal 5.
        /// </summary>
        public const int SIZE = 5;
        public const int STREAM_PACKET_SIZE = 32767;

        private byte _Command;
        private uint _deviceId;

        public DisplayBasePacket()
        {
            _Command = 0x00;
            _deviceId = 0;
        }

        /// <summary>
        /// The device id keeps its default of zero with this constructor.
        /// </summary>
        public DisplayBasePacket(byte command)
        {
            _Command = command;
        }

        public DisplayBasePacket(DisplayCommand command)
        {
            _Command = (byte)command;
        }

        public DisplayBasePacket(byte command, uint deviceId)
        {
            _Command = command;
            DeviceId = deviceId;
        }

        public DisplayBasePacket(DisplayCommand command, uint deviceId)
        {
            _Command = (byte)command;
            DeviceId = deviceId;
        }

        #region IDisplayBasePacket Members

        public byte Command
        {
            get
            {
                return _Command;
            }
            set
            {
                _Command = value;
            }
        }

        public uint DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                _deviceId = value;
            }
        }       

        /// <summary>
        /// Fixed at five whatever the field values are, because both header fields have fixed
        /// widths.
        /// </summary>
        public virtual int GetSize()
        {
            return 5;
        }

        public virtual int GetSizeFromBytes()
        {
            return 5;
        }

        public virtual byte[] ToBytes()
        {          
            // The capacity matches the header length, so the returned buffer holds exactly the
            // five written bytes.
            using (MemoryStream ms = new MemoryStream(5))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(_Command);
                writer.Write(_deviceId);
                
                writer.Flush();
                return ms.GetBuffer();
            }
        }
    
        /// <summary>
        /// Throws PacketException for null input or for fewer than five bytes.
        /// </summary>
        public virtual void FromBytes(byte[] data)
        {
            if (data == null)
                throw new PacketException("A 'data' értéke null.");
            else if (data.Length < 5)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);               

                // The read order mirrors ToBytes: first the command byte, then the four-byte id.
                _Command = reader.ReadByte();
                _deviceId = reader.ReadUInt32();                                                              
            }
        }
        #endregion
    }
}
