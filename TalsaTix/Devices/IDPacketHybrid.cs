/*
 * Holds a device identification record: serial number, hardware version bytes, software version,
 * build, bootloader flag, project version and a production timestamp, and converts it to and from
 * bytes. FromBytes chooses one of two byte layouts by the length of the input, fills the raw
 * fields, then builds the display strings HardwareString, SoftwareString, ProjectString and
 * DatumIdoString that ToString joins. ToBytes writes only the shorter layout. The MicroDateTime
 * created in the constructor is reused on every parse.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices {
    public class IDPacketHybrid : IPacket {
        /// <summary>
        /// Minimum accepted input length, returned by both GetSize and GetSizeFromBytes; inputs of
        /// BaseSize + 3 (21) bytes or more select the longer layout in FromBytes.
        /// </summary>
        public const int BaseSize = 18;

        private uint _gyariSzam;
        private uint _build;
        private ushort _projectVersion;
        private byte[] _hardwareVersion;
        private byte _softwareVersion;
        private bool _bootloaderMode;
        private MicroDateTime _uDatumIdo;
        private DateTime _datumIdo;

        private string _hardwareString;
        private string _projectString;
        private string _softwareString;
        private string _datumIdoString;



        public IDPacketHybrid() {
            GyariSzam = 0;
            ProjectVersion = 0;
            // The long-layout branch of FromBytes writes elements 0, 1 and 2 of this array by ref,
            // so a 3-byte array must exist before the first parse.
            HardwareVersion = new byte[3];
            SoftwareVersion = 0;
            Build = 0;
            BootloaderMode = false;
            // FromBytes hands this instance to Packets.ReadFromReader without ref, so the reader
            // can only update this object, and DatumIdo is then computed from it.
            UDatumIdo = new MicroDateTime();
            DatumIdo = DateTime.MinValue;
            DatumIdoString = "";
            HardwareString = "";
            SoftwareString = "";
            ProjectString = "";
        }


        public uint GyariSzam {
            get { return _gyariSzam; }
            set {
                if (value != _gyariSzam) {
                    _gyariSzam = value;
                }
            }
        }

        public byte[] HardwareVersion {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }


        public Byte SoftwareVersion {
            get { return _softwareVersion; }
            set { _softwareVersion = value; }
        }


        public bool BootloaderMode {
            get { return _bootloaderMode; }
            set { _bootloaderMode = value; }
        }


        public uint Build {
            get { return _build; }
            set { _build = value; }
        }


        public ushort ProjectVersion {
            get { return _projectVersion; }
            set { _projectVersion = value; }
        }



        public MicroDateTime UDatumIdo {
            get { return _uDatumIdo; }
            set {
                if (value != _uDatumIdo) {
                    _uDatumIdo = value;
                }
            }
        }

        public DateTime DatumIdo {
            get { return _datumIdo; }
            set {
                if (value != _datumIdo) {
                    _datumIdo = value;
                }
            }
        }


        public string HardwareString {
            get { return _hardwareString; }
            set {
                if (value != _hardwareString) {
                    _hardwareString = value;
                }
            }
        }

        public string ProjectString {
            get { return _projectString; }
            set {
                if (value != _projectString) {
                    _projectString = value;
                }
            }
        }


        public string SoftwareString {
            get { return _softwareString; }
            set {
                if (value != _softwareString) {
                    _softwareString = value;
                }
            }
        }

        public string DatumIdoString {
            get { return _datumIdoString; }
            set {
                if (value != _datumIdoString) {
                    _datumIdoString = value;
                }
            }
        }



        /// <summary>
        /// Uses the derived strings, which are only rebuilt by FromBytes, so assigning Build or
        /// HardwareVersion directly does not change this text until the next parse.
        /// </summary>
        public override string ToString() {
            return string.Format("Hardver: {0}, Gyári szám: {1}, Szoftver: {2}, Gyártási idő: {3} Projekt: {4}", HardwareString, GyariSzam, SoftwareString, DatumIdoString, ProjectString);
        }


        public int GetSize() {
            return BaseSize;
        }

        public int GetSizeFromBytes() {
            return BaseSize;
        }


        /// <summary>
        /// Writes the serial (4 bytes), the hardware version array, the software version, the build
        /// (4 bytes) and the MicroDateTime bytes in that order, little-endian by BinaryWriter. This
        /// matches the short layout FromBytes reads, with no project version and no separate
        /// bootloader bit.
        /// </summary>
        public byte[] ToBytes() {

            using (MemoryStream stream = new MemoryStream(GetSize())) {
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



        public void FromBytes(byte[] data) {
            if (data == null) {
                #region ArgumentNullException -StackTrace : System.Environment.GetStackTrace()
                throw (new System.ArgumentNullException("A 'data' értéke null."));
                #endregion
            }

            // Anything shorter than BaseSize is rejected before either layout is tried.
            if (data.Length < GetSizeFromBytes()) {
                #region PacketException -StackTrace : System.Environment.GetStackTrace()
                throw (new PacketException("A 'data' mérete túl kicsi."));
                #endregion
            }

            // Length alone chooses the layout: 21 bytes or more means the layout that starts with
            // a project version, 18 to 20 bytes the short layout in the else branch.
            if (data.Length >= BaseSize + 3) {

                using (MemoryStream stream = new MemoryStream(data)) {
                    // Scratch byte that receives the byte after the first hardware byte and the
                    // byte after the third, both discarded.
                    byte p = 0;
                    BinaryReader reader = new BinaryReader(stream);

                    Packets.ReadFromReader(reader, ref _projectVersion);
                    // Zero-pads the project number to at least three digits, e.g. 7 becomes
                    // "CS007".
                    ProjectString = $"CS{_projectVersion:D3}";
                    Packets.ReadFromReader(reader, ref _hardwareVersion[0]);
                    Packets.ReadFromReader(reader, ref p);
                    Packets.ReadFromReader(reader, ref _hardwareVersion[1]);
                    Packets.ReadFromReader(reader, ref _hardwareVersion[2]);
                    Packets.ReadFromReader(reader, ref p);
                    HardwareString = $"{_hardwareVersion[0]}_{_hardwareVersion[1]}_{_hardwareVersion[2]}";
                    Packets.ReadFromReader(reader, ref _gyariSzam);
                    Packets.ReadFromReader(reader, ref _softwareVersion);
                    Packets.ReadFromReader(reader, ref _build);
                    Packets.ReadFromReader(reader, UDatumIdo);
                    // The top bit of the 32-bit build word carries the bootloader flag and is
                    // cleared afterwards. For example, a raw build of 0x80000005 gives
                    // BootloaderMode true and Build 5, so SoftwareString ends in ".5".
                    _bootloaderMode = (_build & 0x80000000U) == 0x80000000U;
                    _build &= 0x7FFFFFFF;
                    HardwareString = $"{_hardwareVersion[0]}_{_hardwareVersion[1]}_{_hardwareVersion[2]}";

                    SoftwareString = $"{SoftwareVersion}.{Build}";
                    DatumIdo = UDatumIdo.ToDateTime();
                    DatumIdoString = DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");

                }
            } else {
                using (MemoryStream stream = new MemoryStream(data)) {
                    BinaryReader reader = new BinaryReader(stream);

                    Packets.ReadFromReader(reader, ref _gyariSzam);
                    Packets.ReadFromReader(reader, ref _hardwareVersion);
                    HardwareString = $"{_hardwareVersion[0]}_{_hardwareVersion[1]}_{_hardwareVersion[2]}";
                    Packets.ReadFromReader(reader, ref _softwareVersion);
                    Packets.ReadFromReader(reader, ref _build);
                    Packets.ReadFromReader(reader, UDatumIdo);
                    HardwareString = $"{_hardwareVersion[0]}_{_hardwareVersion[1]}_{_hardwareVersion[2]}";

                    SoftwareString = $"{SoftwareVersion}.{Build}";
                    DatumIdo = UDatumIdo.ToDateTime();
                    DatumIdoString = DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");

                    // The short layout has no project field, so the project version is reset to 0
                    // and shown as "?". BootloaderMode is not touched on this path and keeps its
                    // previous value.
                    _projectVersion = 0;
                    ProjectString = "?";
                }
            }
        }
    }
}
