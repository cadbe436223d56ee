/*
 * Holds a device's identification data (serial, hardware and software version, build number and
 * date-time) and converts it to and from a fixed 18-byte binary packet. ToBytes writes the fields
 * in a set order. FromBytes reads them back in the same order straight into the backing fields and
 * derives HardwareString from the three hardware bytes. The constructor creates the three-byte
 * HardwareVersion array and the MicroDateTime object that FromBytes later fills.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;

namespace Babilon.Szerver.SMSSender
{
    public class PacketID : IPacket
    {
        /// <summary>
        /// Csomag alap mérete.
        /// </summary>
        public const int BaseSize = 18;

        /// <summary>
        /// Az eszköz gyári száma.
        /// </summary>
        uint _deviceId;

        /// <summary>
        /// Az eszköz hardver verziója.
        /// </summary>
        byte[] _hardwareVersion;

        /// <summary>
        /// Az eszköz szoftver verziója.
        /// </summary>
        byte _softwareVersion;

        /// <summary>
        /// Az eszköz szoftverének buildszáma.
        /// </summary>
        uint _build;

        /// <summary>
        /// Az eszköz dátum-ideje.
        /// </summary>
        MicroDateTime _datumIdo;

        /// <summary>
        /// Filled by FromBytes from the hardware bytes. ToBytes ignores it, and the constructor
        /// leaves it null.
        /// </summary>
        string _hardwareString;

        /// <summary>
        /// ID csomag konstruktora.
        /// </summary>
        public PacketID()
        {
            this.DeviceId = 0;
            // ToBytes writes this array whole with no length prefix, so it must stay three bytes
            // long to keep the fixed fields at 4 + 3 + 1 + 4 = 12 bytes.
            this.HardwareVersion = new byte[3];
            this.SoftwareVersion = 0;
            this.Build = 0;
            this.DatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Az eszköz gyári száma.
        /// </summary>
        public uint DeviceId
        {
            get { return _deviceId; }
            set { if (value != this._deviceId) { _deviceId = value; } }
        }

        /// <summary>
        /// Az eszköz hardver verziója.
        /// </summary>
        public byte[] HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }

        /// <summary>
        /// Az eszköz szoftver verziója.
        /// </summary>
        public byte SoftwareVersion
        {
            get { return _softwareVersion; }
            set { _softwareVersion = value; }
        }

        /// <summary>
        /// Az eszköz szoftverének buildszáma.
        /// </summary>
        public uint Build
        {
            get { return _build; }
            set { _build = value; }
        }

        /// <summary>
        /// Az eszköz dátum-ideje.
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { if (!object.ReferenceEquals(value, this._datumIdo)) { _datumIdo = value; } }
        }

        /// <summary>
        /// Az eszköz hardver verziója formázott szöveg formájában.
        /// </summary>
        public string HardwareString
        {
            get { return _hardwareString; }
            set { if (value != _hardwareString) { _hardwareString = value; } }
        }

        public string DatumIdoString
        {
            // The pattern gives year.month.day followed by a 24-hour time (HH).
            get { return DatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        #region IPacket made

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
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // This order is the wire layout: serial (4 bytes, little-endian), hardware version
                // (3), software version (1), build (4), then the converted date-time. FromBytes
                // must read in the same order.
                writer.Write(this.DeviceId);
                writer.Write(this.HardwareVersion);
                writer.Write(this.SoftwareVersion);
                writer.Write(this.Build);
                writer.Write(PacketConverter.ToBytes(this.DatumIdo));
                writer.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only a minimum length is checked. A longer buffer is accepted, and any bytes past
            // the fields are left unread.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _deviceId);
                Packets.ReadFromReader(reader, ref _hardwareVersion);
                // For example, hardware bytes 1, 4, 2 give "1.4.2". This indexes three elements,
                // so the array read above must hold at least three.
                this.HardwareString = string.Format("{0}.{1}.{2}", _hardwareVersion[0], _hardwareVersion[1], _hardwareVersion[2]);
                Packets.ReadFromReader(reader, ref _softwareVersion);
                Packets.ReadFromReader(reader, ref _build);
                // DatumIdo is passed as an object reference and filled in place, so it must
                // already exist, which the constructor ensures.
                Packets.ReadFromReader(reader, DatumIdo);
            }
        }

        #endregion
    }
}
