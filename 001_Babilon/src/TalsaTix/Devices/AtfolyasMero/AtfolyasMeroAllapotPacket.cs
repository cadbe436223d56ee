/*
 * Holds a device state snapshot with change notification: each property setter raises
 * OnPropertyChanged only when the value differs. The wire layout is a fixed 30-byte block of
 * counters, indexes and a MicroDateTime, followed by the bytes of the
 * AtfolyasMeroDisplayStatusBasePacket held in StatusBasePacket. Refresh copies another instance
 * field by field through the setters, Copy builds a new instance from it, and FromBytes parses the
 * block and then hands the rest to the status part. DTDatumIdo mirrors DatumIdo as a DateTime and
 * is set again after parsing and in Refresh.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Communications.Device;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class AtfolyasMeroAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// The numeric fields marked with their widths total 24 bytes (2+2+4+4+4+4+4). BaseSize
        /// also counts the MicroDateTime bytes written between them, but not the status part.
        /// </summary>
        public const int BaseSize = 30;

        private UInt16 _readIndex;                  //2
        private UInt16 _writeIndex;                 //2
        private int _szinkronizalatlanNaplokSzama;  //4
        private UInt32 _ciklusIdo;                  //4
        /// <summary>
        /// FromBytes passes this object to ReadFromReader without out or ref, so it is filled in
        /// place and must exist before any parse; the constructor creates it.
        /// </summary>
        private MicroDateTime _datumIdo;
        private UInt32 _fileIndex;                  //4
        private UInt32 _rekordIndex;                //4
        private UInt32 _adatbazisFileIndex;         //4

        public AtfolyasMeroAllapotPacket()
        {
            StatusBasePacket = new AtfolyasMeroDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            // DTDatumIdo starts from the default MicroDateTime, so it has a value even before any
            // packet is read.
            DTDatumIdo = _datumIdo.ToDateTime();
        }

        #region Properties

        public UInt16 ReadIndex
        {
            get { return _readIndex; }
            set
            {
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }

        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set
            {
                if (_writeIndex != value)
                {
                    _writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }

        public int SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    _szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        public UInt32 CiklusIdo
        {
            get { return _ciklusIdo; }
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
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set
            {
                if (_fileIndex != value)
                {
                    _fileIndex = value;
                    OnPropertyChanged("FileIndex");
                }
            }
        }

        public uint RekordIndex
        {
            get { return _rekordIndex; }
            set
            {
                if (_rekordIndex != value)
                {
                    _rekordIndex = value;
                    OnPropertyChanged("RekordIndex");
                }
            }
        }

        public UInt32 AdatbazisFileIndex
        {
            get { return _adatbazisFileIndex; }
            set
            {
                if (_adatbazisFileIndex != value)
                {
                    _adatbazisFileIndex = value;
                    OnPropertyChanged("AdatbazisFileIndex");
                }
            }
        }

        #endregion Properties

        #region IStructure Members

        public override void Refresh(AAllapotPacket a)
        {
            AtfolyasMeroAllapotPacket aamas = (AtfolyasMeroAllapotPacket)a;

            // Assigns the source's Copy() instead of sharing its object, because the source's
            // FromBytes refills its own _datumIdo in place and would otherwise change this
            // instance's date too.
            DatumIdo = aamas.DatumIdo.Copy();
            DTDatumIdo = aamas.DTDatumIdo;
            ReadIndex = aamas.ReadIndex;
            WriteIndex = aamas.WriteIndex;
            FileIndex = aamas.FileIndex;
            RekordIndex = aamas.RekordIndex;
            AdatbazisFileIndex = aamas.AdatbazisFileIndex;
            SzinkronizalatlanNaplokSzama = aamas.SzinkronizalatlanNaplokSzama;
            CiklusIdo = aamas.CiklusIdo;
            // The status part is refreshed on the existing StatusBasePacket object rather than
            // being replaced.
            StatusBasePacket.Refresh(aamas.StatusBasePacket);
        }
        /// <summary>
        /// A státusz csomagból az aktuális stáusz tulajdonságok beállítása
        /// </summary>
        /// <param name="sp">a státusz csomag</param>
        public void RefreshFromStatus(StatusPacket sp)
        {
            // Takes only the four index values; the counters, the date and the status part keep
            // their current values.
            ReadIndex = sp.ReadIndex;
            WriteIndex = sp.WriteIndex;
            FileIndex = sp.FileIndex;
            RekordIndex = sp.RecordIndex;
        }

        public override AAllapotPacket Copy()
        {
            // A fresh instance has its own status part and date object, and Refresh fills them
            // from this one.
            AtfolyasMeroAllapotPacket ret = new AtfolyasMeroAllapotPacket();
            ret.Refresh(this);
            return ret;
        }

        #endregion IStructure Members

        #region IPacket Members

        public override int GetSize()
        {
            // The total is the fixed 30 bytes plus the status part; with the
            // AtfolyasMeroDisplayStatusBasePacket created in the constructor this is 30 + 4 = 34.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The field order here must match the read order in FromBytes, with the status
                // part last.
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);
                bw.Write(CiklusIdo);
                bw.Write(DatumIdo.ToBytes());
                bw.Write(FileIndex);
                bw.Write(RekordIndex);
                bw.Write(AdatbazisFileIndex);
                bw.Write(StatusBasePacket.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
                
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum uses the status part's GetSizeFromBytes, so with the current part a
            // 34-byte array is the shortest one accepted.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Fields are read through out parameters, so the setters and their change
                // notifications are bypassed during a parse.
                Packets.ReadFromReader(br, out _readIndex);
                Packets.ReadFromReader(br, out _writeIndex);
                Packets.ReadFromReader(br, out _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, out _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                Packets.ReadFromReader(br, out _fileIndex);
                Packets.ReadFromReader(br, out _rekordIndex);
                Packets.ReadFromReader(br, out _adatbazisFileIndex);
                // The reader is now at offset 30, and everything after it goes to the status part;
                // for example, 34 bytes give it 4, and longer input gives it the extra bytes as
                // well.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));

                // Recomputed here because the in-place date read does not touch DTDatumIdo.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }


        #endregion IPacket Members
    }
}
