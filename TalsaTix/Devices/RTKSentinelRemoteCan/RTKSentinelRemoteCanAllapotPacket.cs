/*
 * Status snapshot made of a 24-byte fixed block (a length word, read and write indexes, an
 * unsynchronised count, a cycle value and a MicroDateTime) followed by a display status body held
 * in StatusBasePacket. FromBytes fills the fixed fields in order and passes the remaining bytes to
 * the body; ToBytes writes them back in the same order. Each setter raises change notification
 * only when the value differs. Refresh copies another snapshot through those setters, so anything
 * bound to this object sees only real changes. Copy builds a new instance and refreshes it from
 * this one.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class RTKSentinelRemoteCanAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Byte count of the fixed fields in front of the status body; GetSize adds it and
        /// FromBytes subtracts it around the body size.
        /// </summary>
        public const int BaseSize = 24;
        private ushort _length; // A RTKSentinelRemoteCanFullStatusPacket mérete.
        private uint _readIndex; // eeprom logfajl olvasi index
        private uint _writeIndex; // eeprom logfajl iras index
        private uint _szinkronizalatlanNaplokSzama; // (WriteIndex - SendIndex) - hozott a statussal

        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        /// <summary>
        /// DTDatumIdo is set from the default MicroDateTime so that the two times agree from the
        /// start.
        /// </summary>
        public RTKSentinelRemoteCanAllapotPacket()
        {
            StatusBasePacket = new RTKSentinelRemoteCanDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Takes the read and write indexes from the extended status and builds the body from its
        /// full status packet, stamped with the current local time; the other counters stay zero,
        /// and no notifications fire because fields are set directly.
        /// </summary>
        public RTKSentinelRemoteCanAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex; 
            StatusBasePacket = new RTKSentinelRemoteCanDisplayStatusBasePacket(DateTime.Now, sp.RTKSentinelRemoteCanFullStatusPacket);
        }

        public ushort Length
        {
            get { return _length; }
            set
            {
                // Assigning the same value again stays silent; the other setters follow the same
                // rule.
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged(nameof(Length));
                }
            }
        }

        /// <summary>
        /// EEPromban nyilvántartott napló file sorok
        /// 	Az első beolvasott napló fájl sor
        /// </summary>
        public uint ReadIndex
        {
            get { return _readIndex; }
            set
            {
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged(nameof(ReadIndex));
                }
            }
        }

        /// <summary>
        /// EEPromban nyilvántartott napló file sorok
        /// 	Az utolsó beolvasott napló fájl sor
        /// </summary>
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set
            {
                if (_writeIndex != value)
                {
                    _writeIndex = value;
                    OnPropertyChanged(nameof(WriteIndex));
                }
            }
        }

        /// <summary>
        /// A be nem tolt de a szerveren letárolható LOG file sorok
        /// </summary>
        public uint SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    _szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged(nameof(SzinkronizalatlanNaplokSzama));
                }
            }
        }

        public uint CiklusIdo
        {
            get { return _ciklusIdo; }
            set
            {
                if (_ciklusIdo != value)
                {
                    _ciklusIdo = value;
                    OnPropertyChanged(nameof(CiklusIdo));
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged(nameof(DatumIdo));
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if another AAllapotPacket subtype is passed in.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            RTKSentinelRemoteCanAllapotPacket allp = (RTKSentinelRemoteCanAllapotPacket)a;

            Length = allp.Length;
            DatumIdo = allp.DatumIdo.Copy();
            DTDatumIdo = allp.DTDatumIdo;
            ReadIndex = allp.ReadIndex;
            WriteIndex = allp.WriteIndex;
            SzinkronizalatlanNaplokSzama = allp.SzinkronizalatlanNaplokSzama;
            CiklusIdo = allp.CiklusIdo;
            // The body is refreshed in place, so this instance keeps its own StatusBasePacket
            // object.
            StatusBasePacket.Refresh(allp.StatusBasePacket);
        }

        /// <summary>
        /// Copy relies on the parameterless constructor creating a StatusBasePacket, because
        /// Refresh updates that body rather than replacing it.
        /// </summary>
        public override AAllapotPacket Copy()
        {
            RTKSentinelRemoteCanAllapotPacket a = new RTKSentinelRemoteCanAllapotPacket();
            a.Refresh(this);
            return a;
        }

        public override int GetSize()
        {
            // The total size is the body size plus the 24 fixed bytes.
            return (StatusBasePacket.GetSize() + BaseSize);
        }

        public override int GetSizeFromBytes()
        {
            return (StatusBasePacket.GetSizeFromBytes() + BaseSize);
        }

        public override byte[] ToBytes()
        {
            using (var stream = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(stream);

                // This write order must match the read order in FromBytes; changing one needs the
                // same change in the other.
                writer.Write(Length);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(SzinkronizalatlanNaplokSzama);
                writer.Write(CiklusIdo);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());
                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            // The minimum length is 24 plus whatever the body's own GetSizeFromBytes requires.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException($"A 'data' mérete túl kicsi. hossz: {data.Length}, szükséges hossz: {GetSizeFromBytes()}");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                // The stored Length is overwritten with the received value; it does not control
                // how many bytes are read.
                Packets.ReadFromReader(reader, ref this._length);
                Packets.ReadFromReader(reader, ref this._readIndex);
                Packets.ReadFromReader(reader, ref this._writeIndex);
                Packets.ReadFromReader(reader, ref this._szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref this._ciklusIdo);
                // Fields are read straight into the backing fields, and the time into the existing
                // MicroDateTime object, so the setters and their notifications are bypassed.
                Packets.ReadFromReader(reader, this._datumIdo);

                // Everything after the first 24 bytes goes to the body; for example, 40 input
                // bytes pass 16 bytes to StatusBasePacket.FromBytes.
                StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));
                // DTDatumIdo is set last, from the time that was just read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
