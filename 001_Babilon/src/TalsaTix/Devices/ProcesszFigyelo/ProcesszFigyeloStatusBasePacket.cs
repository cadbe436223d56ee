/*
 * Two packet classes serialize a process-monitor status snapshot: the outer packet writes a
 * MicroDateTime timestamp and then the inner status packet, whose body is a one-byte item count
 * followed by each ProcesszItem's own bytes. The outer FromBytes reads the timestamp first and
 * hands every remaining byte to the inner FromBytes, so both sides depend on this order. The outer
 * class also keeps DTDatumIdo, a DateTime mirror of the timestamp, which it sets again after
 * construction, loading and copying. Copy and Refresh on both classes give deep copies of the
 * items.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    #region Nem publikus osztályok

    /// <summary>
    /// Its size is the inner packet's size plus BaseSize, which counts the timestamp's share.
    /// </summary>
    public class ProcesszFigyeloAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// The new modifier hides the base class constant, so only code that reads it through this
        /// class sees 6.
        /// </summary>
        public new const int BaseSize = 6;

        private MicroDateTime _datumIdo;


        public ProcesszFigyeloAllapotPacket()
            : base() 
        {
            // Both parts are created here, and DTDatumIdo is derived from the fresh timestamp so
            // the mirror agrees with it from the start.
            StatusBasePacket = new ProcesszFigyeloStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
        }

        #region Publikus TAGOK
        /// <summary>
        /// Idő, amekor az állapot packet gyűjtése történt.
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // Assigning an equal value (by !=) raises no PropertyChanged.
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    this.OnPropertyChanged("DatumIdo");
                }
            }
        }
        #endregion Publikus TAGOK

        /// <summary>
        /// Copies another packet's state into this instance: a copy of its timestamp, its DateTime
        /// mirror, and its items through the inner Refresh. The cast throws InvalidCastException if
        /// a different AAllapotPacket subtype is passed.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            ProcesszFigyeloAllapotPacket s = (ProcesszFigyeloAllapotPacket)a;
            this.DatumIdo = s.DatumIdo.Copy();
            this.DTDatumIdo = s.DTDatumIdo;
            this.StatusBasePacket.Refresh(s.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            ProcesszFigyeloAllapotPacket p = new ProcesszFigyeloAllapotPacket();
            // The new timestamp is built from DTDatumIdo rather than from DatumIdo, so the copy
            // follows the DateTime mirror, which is then derived again from the new timestamp.
            p.DatumIdo = new MicroDateTime(this.DTDatumIdo);
            p.DTDatumIdo = p.DatumIdo.ToDateTime();
            p.StatusBasePacket = this.StatusBasePacket.Copy();
            return p;
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override int GetSize()
        {
            // Example: with 3 items the inner packet is 1 + 3×12 = 37 bytes, so this returns 43.
            return this.StatusBasePacket.GetSize() + ProcesszFigyeloAllapotPacket.BaseSize;
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            // The size check uses the base packet's minimum size, not the current item count.
            return this.StatusBasePacket.GetSizeFromBytes() + ProcesszFigyeloAllapotPacket.BaseSize;
        }


        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override byte[] ToBytes()
        {
            // The stream's capacity is preset to GetSize(). GetBuffer hands back the stream's own
            // backing array, not a trimmed copy.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Timestamp bytes come first, and FromBytes reads them back in this order.
                bw.Write(DatumIdo.ToBytes());
                bw.Write(StatusBasePacket.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Only the timestamp share and the count byte are checked here; the item bytes are not
            // checked up front.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reads into the _datumIdo field directly, bypassing the DatumIdo setter, so no
                // PropertyChanged is raised.
                Packets.ReadFromReader(br, (IPacket)_datumIdo);
                // Every byte after the timestamp goes to the inner packet. That remainder is
                // measured with DatumIdo.GetSize(), not with BaseSize.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - DatumIdo.GetSize()));
                // The mirror is set again so that DTDatumIdo matches the timestamp just read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }

    /// <summary>
    /// The inner payload is a one-byte count followed by the items, counted at 12 bytes each.
    /// </summary>
    public class ProcesszFigyeloStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// One byte for the item count. GetSizeFromBytes returns only this, because the number of
        /// items is unknown until the count has been read.
        /// </summary>
        public new const int BASE_SIZE = 1;
        private ObservableDictionary<byte, ProcesszItem> _dictProcesszItem;

        public ProcesszFigyeloStatusBasePacket()
            : base()
        {
            DictProcesszItem = new ObservableDictionary<byte, ProcesszItem>();
            ErrorString = "";
        }
        public ProcesszFigyeloStatusBasePacket(System.Data.DataRow dr) : this()
        {
            // The ADAT_STRING column holds the packet as hex text. It is turned into bytes and
            // parsed like a received packet.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public ObservableDictionary<byte, ProcesszItem> DictProcesszItem
        {
            get { return _dictProcesszItem; }
            set
            {
                if (_dictProcesszItem != value)
                {
                    _dictProcesszItem = value;
                    this.OnPropertyChanged("DictProcesszItem");
                }
            }
        }

        /// <summary>
        /// Object metódusainak felüldefiniálása.
        /// </summary>
        public override string ToString()
        {
            // Always returns an empty string.
            return String.Format("");
        }

        public override void Refresh(AStatusBasePacket s)
        {
            ProcesszFigyeloStatusBasePacket processzFigyeloStatusBasePacket = (ProcesszFigyeloStatusBasePacket)s;
            
            // Clearing first makes this a replace rather than a merge. Each item is copied, so the
            // two packets share no ProcesszItem instances.
            DictProcesszItem.Clear();
            foreach (ProcesszItem pi in processzFigyeloStatusBasePacket.DictProcesszItem.Values)
            {
                DictProcesszItem.Add(pi.Id, pi.Copy());
            }
        }

        public override AStatusBasePacket Copy()
        {
            ProcesszFigyeloStatusBasePacket processzFigyeloStatusBasePacket = new ProcesszFigyeloStatusBasePacket();
            // Refresh on a fresh instance yields a deep copy of the items.
            processzFigyeloStatusBasePacket.Refresh(this);
            return processzFigyeloStatusBasePacket;
        }

        public override UInt32 GetError()
        {
            return this.Error;
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override int GetSize()
        {
            // Example: 3 items give 1 + 3×12 = 37 bytes.
            return ProcesszFigyeloStatusBasePacket.BASE_SIZE + DictProcesszItem.Count * 12;
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return ProcesszFigyeloStatusBasePacket.BASE_SIZE;
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The count is written as a single byte, which can express 0 to 255.
                bw.Write((byte)DictProcesszItem.Count);
                foreach (ProcesszItem pi in DictProcesszItem.Values)
                {
                    bw.Write(pi.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// IPacket megvalósítása.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte count = 0;
                // Reads the count. Each item then reads its own bytes from the same reader in
                // sequence.
                Packets.ReadFromReader(br, ref count);
                // If reading an item throws, the dictionary keeps the items read before it.
                DictProcesszItem.Clear();
                for (int i = 0; i < count; i++)
                {
                    ProcesszItem pi = new ProcesszItem();
                    Packets.ReadFromReader(br, pi);
                    // Items are keyed by the Id read from the payload, not by their position.
                    DictProcesszItem.Add(pi.Id, pi);
                }
            }
        }

    }

    #endregion Nem publikus osztályok
}
