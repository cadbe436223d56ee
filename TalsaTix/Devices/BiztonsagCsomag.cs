/*
 * Defines fixed-layout binary packets for device addressing, clock setting and identification
 * records, each implementing IPacket through GetSize, GetSizeFromBytes, ToBytes and FromBytes.
 * ToBytes writes the fields in declaration order through a BinaryWriter into a MemoryStream whose
 * capacity is GetSize. The byte layout is therefore exactly the write order, with multi-byte
 * integers little-endian. FromBytes first rejects null input and input shorter than
 * GetSizeFromBytes, then reads the fields back in the same order through Packets.ReadFromReader.
 * The two ID packet types also derive display strings and a DateTime from the raw fields after
 * reading, and ToString reports those strings.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Carries a one-byte Address, a three-byte HardwareVersion and a UInt32 GyariSzam, all at
    /// fixed offsets.
    /// </summary>
    public class PacketDeviceAddress : IPacket
    {
        /// <summary>
        /// 1 + 3 + 4 = 8 bytes: Address at offset 0, the three HardwareVersion bytes at 1 to 3, and
        /// GyariSzam at 4 to 7.
        /// </summary>
        public const Int32 BaseSize = sizeof(Byte) + (sizeof(Byte) * 3) + sizeof(UInt32);

        private Byte _address;
        private Byte[] _hardwareVersion;
        private UInt32 _gyariSzam;

        /// <summary>
        /// Builds the packet from a database device record. The three version numbers are cast to
        /// Byte, so each must lie in 0 to 255 to come through unchanged.
        /// </summary>
        public PacketDeviceAddress(DatabaseManager.Entities.DBDevice device)
        {
            Address = device.Cim;
            HardwareVersion = new Byte[3];
            HardwareVersion[0] = (Byte)device.HardverFoVerzio;
            HardwareVersion[1] = (Byte)device.HardverAlVerzio;
            HardwareVersion[2] = (Byte)device.HardverAlAlVerzio;
            GyariSzam = device.GyariSzam;
        }

        /// <summary>
        /// Stores the given hardver array itself, so later changes to that array show up in
        /// ToBytes. ToBytes writes the array's full length, which lines up with BaseSize only when
        /// the array holds 3 bytes.
        /// </summary>
        public PacketDeviceAddress(Byte address, Byte[] hardver, UInt32 gyariSzam)
        {
            Address = address;
            HardwareVersion = hardver;
            GyariSzam = gyariSzam;
        }

        public Byte Address
        {
            get { return _address; }
            set
            {
                if (value != _address)
                {
                    _address = value;
                }
            }
        }

        public Byte[] HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }

        public UInt32 GyariSzam
        {
            get { return _gyariSzam; }
            set { _gyariSzam = value; }
        }

        /// <summary>
        /// Both sizes are the fixed BaseSize. FromBytes uses GetSizeFromBytes as the minimum input
        /// length, and ToBytes uses GetSize as the stream capacity.
        /// </summary>
        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// BinaryWriter.Write(Byte[]) adds no length prefix, and the UInt32 is written
        /// little-endian. GetBuffer returns the stream's underlying array rather than a trimmed
        /// copy, so the 8-byte result relies on the written fields filling exactly the capacity of
        /// GetSize().
        /// </summary>
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(stream);
                writer.Write(Address);
                writer.Write(HardwareVersion);
                writer.Write(GyariSzam);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Inputs shorter than 8 bytes are rejected before any field changes. A failed call
        /// therefore leaves the previous values intact.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var stream = new MemoryStream(data))
            {
                var reader = new BinaryReader(stream);

                // Each field is filled in place through ref, bypassing the property setters. The
                // read order must stay in step with the write order in ToBytes.
                Packets.ReadFromReader(reader, ref _address);
                Packets.ReadFromReader(reader, ref _hardwareVersion);
                Packets.ReadFromReader(reader, ref _gyariSzam);
            }
        }
    }

    /// <summary>
    /// Same framing as PacketDeviceAddress, but a UInt16 EszkozTipus takes the place of the three
    /// hardware version bytes.
    /// </summary>
    public class PacketDeviceAddressEszkozTipus : IPacket
    {
        /// <summary>
        /// 1 + 2 + 4 = 7 bytes: Address at offset 0, EszkozTipus at 1 and 2, and GyariSzam at 3 to
        /// 6.
        /// </summary>
        public const Int32 BaseSize = sizeof(Byte) + sizeof(UInt16) + sizeof(UInt32);

        private Byte _address;
        private UInt16 _eszkozTipus;
        private UInt32 _gyariSzam;

        public PacketDeviceAddressEszkozTipus(DatabaseManager.Entities.DBDevice device)
        {
            Address = device.Cim;
            // Takes the Id of the device's EszkozTipus, cast to UInt16. The Id must lie in 0 to
            // 65535 to come through unchanged.
            EszkozTipus = (UInt16)device.EszkozTipus.Id;
            GyariSzam = device.GyariSzam;
        }

        public PacketDeviceAddressEszkozTipus(Byte address, UInt16 eszkozTipus, UInt32 gyariSzam)
        {
            Address = address;
            EszkozTipus = eszkozTipus;
            GyariSzam = gyariSzam;
        }

        public Byte Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public UInt16 EszkozTipus
        {
            get { return _eszkozTipus; }
            set { _eszkozTipus = value; }
        }

        public UInt32 GyariSzam
        {
            get { return _gyariSzam; }
            set { _gyariSzam = value; }
        }

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Writes the 7 bytes in the order Address, EszkozTipus, GyariSzam, which matches the read
        /// order in FromBytes. The returned array is the stream's buffer, sized by GetSize.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(stream);
                writer.Write(Address);
                writer.Write(EszkozTipus);
                writer.Write(GyariSzam);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Needs at least 7 bytes. The fields are filled through ref in the same order ToBytes
        /// writes them.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var stream = new MemoryStream(data))
            {
                var reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _address);
                Packets.ReadFromReader(reader, ref _eszkozTipus);
                Packets.ReadFromReader(reader, ref _gyariSzam);
            }
        }
    }

    /// <summary>
    /// Send-only packet that carries a single MicroDateTime. FromBytes throws
    /// NotSupportedException, so this packet cannot be parsed from received data.
    /// </summary>
    public class PacketOraPontositoSzerver : IPacket
    {
        private MicroDateTime _DatumIdo;

        /// <summary>
        /// Starts from a default MicroDateTime. The other constructor wraps the given DateTime
        /// instead.
        /// </summary>
        public PacketOraPontositoSzerver()
        {
            _DatumIdo = new MicroDateTime();
        }

        public PacketOraPontositoSzerver(DateTime datumIdo)
        {
            _DatumIdo = new MicroDateTime(datumIdo);
        }

        public MicroDateTime DatumIdo
        {
            get { return _DatumIdo; }
            set { _DatumIdo = value; }
        }

        /// <summary>
        /// 6 bytes for the timestamp. The same 6 bytes are counted inside IDPacket.BaseSize (12 + 6
        /// = 18) and IDPacketNew.BaseSize (16 + 6 = 22).
        /// </summary>
        public int GetSize()
        {
            return 6;
        }

        public int GetSizeFromBytes()
        {
            return 6;
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the timestamp's own byte form. With a capacity of 6, the returned buffer is 6
        /// bytes when that form is exactly 6 bytes long.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_DatumIdo.ToBytes());

                writer.Flush();
                return stream.GetBuffer();
            }
        }
    }

    /// <summary>
    /// Holds GyariSzam, a three-byte HardwareVersion, a SoftwareVersion byte, a Build number and a
    /// MicroDateTime. It also holds a DateTime and three display strings that FromBytes derives
    /// from those fields.
    /// </summary>
    public class IDPacket : IPacket
    {
        /// <summary>
        /// 4 + 3 + 1 + 4 + 6 = 18 bytes: GyariSzam, the HardwareVersion bytes, SoftwareVersion,
        /// Build and the timestamp, in that wire order.
        /// </summary>
        public const Int32 BaseSize = 18;


        private UInt32 _gyariSzam;
        private Byte[] _hardwareVersion;
        private Byte _softwareVersion;
        private UInt32 _build;
        private MicroDateTime _uDatumIdo;
        /// <summary>
        /// _datumIdo and the three strings never go on the wire. FromBytes computes them from the
        /// raw fields.
        /// </summary>
        private DateTime _datumIdo;
        private String _hardwareString;
        private String _softwareString;
        private String _datumIdoString;

        /// <summary>
        /// Starts with zeros, a zeroed 3-byte version array, DateTime.MinValue and empty strings.
        /// ToString and ToBytes therefore work before any data has been read.
        /// </summary>
        public IDPacket()
        {
            GyariSzam = 0;
            HardwareVersion = new byte[3];
            SoftwareVersion = 0;
            Build = 0;
            UDatumIdo = new MicroDateTime();
            DatumIdo = DateTime.MinValue;
            DatumIdoString = "";
            HardwareString = "";
            SoftwareString = "";
        }

        public UInt32 GyariSzam
        {
            get { return _gyariSzam; }
            set
            {
                if (value != _gyariSzam)
                {
                    _gyariSzam = value;
                }
            }
        }

        public Byte[] HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }

        public Byte SoftwareVersion
        {
            get { return _softwareVersion; }
            set { _softwareVersion = value; }
        }

        public UInt32 Build
        {
            get { return _build; }
            set { _build = value; }
        }

        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set
            {
                if (value != _uDatumIdo)
                {
                    _uDatumIdo = value;
                }
            }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (value != _datumIdo)
                {
                    _datumIdo = value;
                }
            }
        }

        public String HardwareString
        {
            get { return _hardwareString; }
            set
            {
                if (value != _hardwareString)
                {
                    _hardwareString = value;
                }
            }
        }

        public String SoftwareString
        {
            get { return _softwareString; }
            set
            {
                if (value != _softwareString)
                {
                    _softwareString = value;
                }
            }
        }

        public String DatumIdoString
        {
            get { return _datumIdoString; }
            set
            {
                if (value != _datumIdoString)
                {
                    _datumIdoString = value;
                }
            }
        }

        /// <summary>
        /// Copies only GyariSzam from the newer layout. The version fields, timestamp and strings
        /// keep their current values.
        /// </summary>
        public void RefreshFromIDPacketNew(IDPacketNew iDPacketNew)
        {
            GyariSzam = iDPacketNew.GyariSzam;
        }

        public override string ToString()
        {
            return string.Format("Gyári szám: {0}, Hardver: {1}, Szoftver: {2}, Gyártási idő: {3}", GyariSzam, HardwareString, SoftwareString, DatumIdoString);
        }

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Writes only the wire fields. DatumIdo and the strings are not sent, so a round trip
        /// through FromBytes rebuilds them from these bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(GyariSzam);
                writer.Write(HardwareVersion);
                writer.Write(SoftwareVersion);
                writer.Write(Build);
                writer.Write(UDatumIdo.ToBytes());

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Needs at least 18 bytes. After the raw fields are read, the strings are rebuilt. For
        /// example, hardware bytes 1, 2 and 3 give "1_2_3", and SoftwareVersion 5 with Build 120
        /// gives "5.120".
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _gyariSzam);
                Packets.ReadFromReader(reader, ref _hardwareVersion);
                // Indexes 0 to 2, so the array read just before must hold at least three bytes.
                // Otherwise IndexOutOfRangeException is thrown.
                HardwareString = string.Format("{0}_{1}_{2}", _hardwareVersion[0], _hardwareVersion[1], _hardwareVersion[2]);
                Packets.ReadFromReader(reader, ref _softwareVersion);
                Packets.ReadFromReader(reader, ref _build);
                // The MicroDateTime instance created in the constructor is handed over without
                // ref. UDatumIdo is then converted from that instance below.
                Packets.ReadFromReader(reader, _uDatumIdo);
                HardwareString = string.Format("{0}_{1}_{2}", _hardwareVersion[0], _hardwareVersion[1], _hardwareVersion[2]);
                SoftwareString = string.Format("{0}.{1}", SoftwareVersion, Build);
                // DatumIdo is set through its setter, unlike the raw fields above, which are
                // written through ref. The string form uses a "yyyy.MM.dd HH:mm:ss" pattern.
                DatumIdo = UDatumIdo.ToDateTime();
                DatumIdoString = DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
    }

    /// <summary>
    /// Newer ID layout: EszkozTipus, PanelFoszam, PanelAlverzio1, PanelAlverzio2,
    /// PanelBeultetesVerzio, GyariSzam, SzoftverVerzio, Build and a MicroDateTime, plus the same
    /// kind of derived strings as IDPacket.
    /// </summary>
    public class IDPacketNew : IPacket
    {
        /// <summary>
        /// 2 + 2 + 1 + 1 + 1 + 4 + 1 + 4 + 6 = 22 bytes, in the order ToBytes writes the fields.
        /// </summary>
        public const Int32 BaseSize = 22;

        private UInt16 _eszkozTipus;
        private UInt16 _panelFoszam;
        private Byte _panelAlverzio1;
        private Byte _panelAlverzio2;
        private Byte _panelBeultetesVerzio;
        private UInt32 _gyariSzam;
        private Byte _szoftverVerzio;
        private UInt32 _build;
        private MicroDateTime _uDatumIdo;
        private DateTime _datumIdo;
        private String _hardverString;
        private String _szoftverString;
        private String _datumIdoString;

        /// <summary>
        /// The numeric fields keep their zero defaults. Only the timestamp, DatumIdo and the
        /// strings are set here, so ToString and ToBytes work before parsing.
        /// </summary>
        public IDPacketNew()
        {
            UDatumIdo = new MicroDateTime();
            DatumIdo = DateTime.MinValue;
            DatumIdoString = "";
            HardverString = "";
            SzoftverString = "";
        }

        public UInt16 EszkozTipus
        {
            get { return _eszkozTipus; }
            set { _eszkozTipus = value; }
        }

        public UInt16 PanelFoszam
        {
            get { return _panelFoszam; }
            set { _panelFoszam = value; }
        }

        public Byte PanelAlverzio1
        {
            get { return _panelAlverzio1; }
            set { _panelAlverzio1 = value; }
        }

        public Byte PanelAlverzio2
        {
            get { return _panelAlverzio2; }
            set { _panelAlverzio2 = value; }
        }

        public Byte PanelBeultetesVerzio
        {
            get { return _panelBeultetesVerzio; }
            set { _panelBeultetesVerzio = value; }
        }

        public UInt32 GyariSzam
        {
            get { return _gyariSzam; }
            set { _gyariSzam = value; }
        }

        public Byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        public UInt32 Build
        {
            get { return _build; }
            set { _build = value; }
        }

        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        public String HardverString
        {
            get { return _hardverString; }
            set { _hardverString = value; }
        }

        public String SzoftverString
        {
            get { return _szoftverString; }
            set { _szoftverString = value; }
        }

        public String DatumIdoString
        {
            get { return _datumIdoString; }
            set { _datumIdoString = value; }
        }

        public override string ToString()
        {
            return string.Format("Gyári szám: {0}, Hardver: {1}, Szoftver: {2}, Gyártási idő: {3}", GyariSzam, HardverString, SzoftverString, DatumIdoString);
        }

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Writes the wire fields in declaration order, with UInt16 and UInt32 values
        /// little-endian. HardverString, SzoftverString and DatumIdo are not sent.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(EszkozTipus);
                writer.Write(PanelFoszam);
                writer.Write(PanelAlverzio1);
                writer.Write(PanelAlverzio2);
                writer.Write(PanelBeultetesVerzio);
                writer.Write(GyariSzam);
                writer.Write(SzoftverVerzio);
                writer.Write(Build);
                writer.Write(UDatumIdo.ToBytes());

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Needs at least 22 bytes, and the read order must match the write order in ToBytes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _eszkozTipus);
                Packets.ReadFromReader(reader, ref _panelFoszam);
                Packets.ReadFromReader(reader, ref _panelAlverzio1);
                Packets.ReadFromReader(reader, ref _panelAlverzio2);
                Packets.ReadFromReader(reader, ref _panelBeultetesVerzio);
                Packets.ReadFromReader(reader, ref _gyariSzam);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);
                Packets.ReadFromReader(reader, ref _build);
                Packets.ReadFromReader(reader, _uDatumIdo);
                // Built from PanelFoszam and the two sub-versions only; EszkozTipus and
                // PanelBeultetesVerzio are left out. For example, PanelFoszam 12 with 3 and 0
                // gives "12_3_0".
                HardverString = string.Format("{0}_{1}_{2}", PanelFoszam, PanelAlverzio1, PanelAlverzio2);
                SzoftverString = string.Format("{0}.{1}", SzoftverVerzio, Build);
                // As in IDPacket, the timestamp filled in place above is converted to DatumIdo and
                // then formatted as "yyyy.MM.dd HH:mm:ss".
                DatumIdo = UDatumIdo.ToDateTime();
                DatumIdoString = DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
    }
}
