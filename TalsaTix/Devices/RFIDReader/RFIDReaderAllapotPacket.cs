/*
 * Status record of an RFID reader: a fixed 14-byte block holding read and write indices, an
 * unsynchronised log count, a cycle time and a MicroDateTime, followed by a nested
 * RFIDReaderStatusBasePacket body. Its properties raise change notifications only when a value
 * actually changes. Refresh copies another instance's values into this one through those setters,
 * and Copy builds a separate instance. ToBytes and FromBytes use the same field order, FromBytes
 * hands every byte after the fixed block to the status body, and sizes include StatusBasePacket's
 * size.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Az RFID olvasófej status csomagjának visszaalakítója. 14 byte-os.
    /// </summary>
    public class RFIDReaderAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// This is the fixed part before the status body. The four UInt16 fields take 8 of these
        /// bytes, and the remaining 6 are counted for DatumIdo.
        /// </summary>
        public const int BaseSize = 14;

        private ushort _readIndex;
        private ushort _writeIndex;
        private ushort _szinkronizalatlanNaplokSzama;
        private ushort _ciklusIdo;
        private MicroDateTime _datumIdo;

        /// <summary>
        /// The packet starts with an empty status body and DTDatumIdo at DateTime.MinValue, so
        /// GetSize already works before any data is read.
        /// </summary>
        public RFIDReaderAllapotPacket()
        {
            StatusBasePacket = new RFIDReaderStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = DateTime.MinValue;
        }

        public RFIDReaderAllapotPacket(RFIDReaderStatusBasePacket sp)
            : this()
        {
            StatusBasePacket = sp;
        }

        /// <summary>
        /// The date comes from the text of column datum_ido via DateTime.Parse, which throws if
        /// that text is not a date. The status body is built from the same row.
        /// </summary>
        public RFIDReaderAllapotPacket(DataRow dr)
            : this()
        {
            DTDatumIdo = DateTime.Parse(dr["datum_ido"].ToString());
            DatumIdo = new MicroDateTime(DTDatumIdo);
            StatusBasePacket = new RFIDReaderStatusBasePacket(dr);
        }

        public UInt16 ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                // Setters compare first, so assigning an equal value raises no OnPropertyChanged.
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }

        public UInt16 WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                if (_writeIndex != value)
                {
                    _writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }

        public UInt16 SzinkronizalatlanNaplokSzama
        {
            get
            {
                return _szinkronizalatlanNaplokSzama;
            }
            set
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    _szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        public UInt16 CiklusIdo
        {
            get
            {
                return _ciklusIdo;
            }
            set
            {
                if (_ciklusIdo != value)
                {
                    _ciklusIdo = value;
                    OnPropertyChanged("CiklusIdo");
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        /// <summary>
        /// Az átadott objektum alapján frissíti az adatokat.
        /// </summary>
        /// <param name="iap">A státuszcsomag.</param>
        public override void Refresh(AAllapotPacket iap)
        {
            // The argument is cast with as and its fields are pushed through the setters, so only
            // fields that differ send notifications. DatumIdo goes through Copy() rather than
            // being shared by reference.
            RFIDReaderAllapotPacket rdp = iap as RFIDReaderAllapotPacket;
            ReadIndex = rdp.ReadIndex;
            WriteIndex = rdp.WriteIndex;
            SzinkronizalatlanNaplokSzama = rdp.SzinkronizalatlanNaplokSzama;
            CiklusIdo = rdp.CiklusIdo;
            DatumIdo = rdp.DatumIdo.Copy();
            DTDatumIdo = rdp.DTDatumIdo;
            StatusBasePacket.Refresh(rdp.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            RFIDReaderAllapotPacket pap = new RFIDReaderAllapotPacket();
            // DatumIdo is rebuilt from DTDatumIdo, not from the source DatumIdo. DTDatumIdo is
            // then taken back from the new MicroDateTime, so both date fields of the copy come
            // from one value.
            pap.DatumIdo = new MicroDateTime(DTDatumIdo);
            pap.DTDatumIdo = pap.DatumIdo.ToDateTime();
            pap.ReadIndex = ReadIndex;
            pap.WriteIndex = WriteIndex;
            pap.SzinkronizalatlanNaplokSzama = SzinkronizalatlanNaplokSzama;
            pap.CiklusIdo = CiklusIdo;
            pap.StatusBasePacket = StatusBasePacket.Copy();

            return pap;
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public override int GetSize()
        {
            return StatusBasePacket.GetSize() + BaseSize;
        }

        /// <summary>
        /// Az adatcsomag hossza a Length értéke alapján.
        /// Akkor hasznos, ha a FromBytes metódus 'data' tömbméretét akarjuk kiszámolni.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public override int GetSizeFromBytes()
        {
            // With the default status body this is 7 + 14 = 21 bytes, the least FromBytes accepts.
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);
                bw.Write(CiklusIdo);
                bw.Write(DatumIdo.ToBytes());
                bw.Write(StatusBasePacket.ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Fields are read straight into the backing fields, bypassing the setters, so
                // decoding raises no change notifications.
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                // _datumIdo is filled in place, and DTDatumIdo is then derived from it.
                Packets.ReadFromReader(br, _datumIdo);
                DTDatumIdo = _datumIdo.ToDateTime();
                // Everything after the fixed 14 bytes goes to the status body. A 21-byte packet
                // passes 7 bytes, and a longer one passes the extra bytes too.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
            }
        }
    }
}
