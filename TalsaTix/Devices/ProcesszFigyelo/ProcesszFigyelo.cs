/*
 * Represents a monitored-process device in two forms: a binary status packet that lists process
 * records, and the parameter set that configures up to ten process slots.
 * ProcesszFigyeloStatusBasePacket reads bytes as a count byte followed by that many fixed-width
 * ProcesszItem records. The bytes come either directly or from a DataRow's hex text. While each
 * ProcesszItem is read, its Status and StatusToolTip are worked out by comparing measured CPU and
 * memory usage against its limits. ProcesszFigyeloParameters stores its settings in a dictionary
 * keyed by DBName, and GetProcesszItemDictFromParameters turns the named slots into items with IDs
 * 1 to 10. Copy and Refresh build deep copies by copying values through the change-notifying
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalsaTix.Devices;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using System.Timers;
using TalsaTix.Classes;


namespace TalsaTix.Devices.ProcesszFigyelo
{
    // státusz csomag felépítése: processz darabszám -> darabszám * ProcesszItem
    public class ProcesszFigyeloStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// This is only the leading count byte. It is also the minimum length FromBytes accepts, so
        /// a single zero byte parses into an empty dictionary.
        /// </summary>
        public const int BASE_SIZE = sizeof(byte); // processz db.

        /// <summary>
        /// FromBytes and Refresh clear and refill this dictionary in place rather than assigning a
        /// new one.
        /// </summary>
        private ObservableDictionary<byte, ProcesszItem> _dictProcesszItem; // key: processz ID

        /// <summary>
        /// The dictionary is created here, so FromBytes and Refresh can call Clear on it without a
        /// null check.
        /// </summary>
        public ProcesszFigyeloStatusBasePacket()
        {
            DictProcesszItem = new ObservableDictionary<byte, ProcesszItem>();
            ErrorString = "";
        }

        /// <summary>
        /// Chaining to this() matters: FromBytes clears DictProcesszItem, which would still be null
        /// without the default constructor.
        /// </summary>
        public ProcesszFigyeloStatusBasePacket(DataRow dr)
            :this()
        {
            // The ADAT_STRING column holds the packet as text, which GetByteArrayFromHexText turns
            // into bytes for FromBytes.
            FromBytes(dr["ADAT_STRING"].ToString().GetByteArrayFromHexText());
        }

        /// <summary>
        /// The setter raises "DictProcesszItem" only when a different dictionary instance is
        /// assigned. Refresh and FromBytes keep the same instance, so they do not raise it.
        /// </summary>
        public ObservableDictionary<byte, ProcesszItem> DictProcesszItem
        {
            get { return _dictProcesszItem; }
            set
            {
                if (_dictProcesszItem != value)
                {
                    _dictProcesszItem = value;
                    OnPropertyChanged("DictProcesszItem");
                }
            }
        }

        public override string ToString()
        {
            // The status packet has no text form: this always yields an empty string.
            return String.Format("");
        }

        /// <summary>
        /// Replaces this packet's items with copies of the other packet's items. Only the process
        /// items are transferred.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            // Any other AStatusBasePacket type fails this cast with InvalidCastException.
            ProcesszFigyeloStatusBasePacket pfsbp = (ProcesszFigyeloStatusBasePacket)s;
            // Passing this packet itself would clear the source before the loop, leaving the
            // dictionary empty. Copy avoids that by refreshing a fresh object.
            DictProcesszItem.Clear();
            // Each entry is added as pi.Copy(), so the two packets never share item objects that
            // one of them could later change.
            foreach (ProcesszItem pfi in pfsbp.DictProcesszItem.Values)
                DictProcesszItem.Add(pfi.Id, pfi.Copy());
        }

        /// <summary>
        /// Produces a deep copy: a new empty packet pulls copies of every item through Refresh.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            ProcesszFigyeloStatusBasePacket pfsbp = new ProcesszFigyeloStatusBasePacket();
            pfsbp.Refresh(this);
            return pfsbp;
        }

        public override uint GetError()
        {
            // Returns the inherited Error value unchanged.
            return Error;
        }

        /// <summary>
        /// For example, three items give 1 + 3 × 76 = 229 bytes. ToBytes uses this as the stream
        /// capacity.
        /// </summary>
        public override int GetSize()
        {
            // Each item writes ProcesszItem.BASE_SIZE + ProcesszItem.NEV_SIZE (76) bytes, name
            // included.
            return BASE_SIZE + DictProcesszItem.Count * (ProcesszItem.BASE_SIZE + ProcesszItem.NEV_SIZE);
        }

        /// <summary>
        /// Only the count byte is required up front, because the number of items is not known until
        /// that byte is read.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// Layout is the item count as one byte, then each item's record in the dictionary's
        /// enumeration order.
        /// </summary>
        public override Byte[] ToBytes()
        {
            // The capacity is preset to GetSize(), so the stream does not need to grow when every
            // item writes its expected 76 bytes.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The count goes out as a single byte, so the value written is the item count
                // modulo 256.
                bw.Write((byte)DictProcesszItem.Count); // processz darabszám
                foreach (ProcesszItem pi in DictProcesszItem.Values)
                {
                    bw.Write(pi.ToBytes());
                }
                bw.Flush();
                // GetBuffer hands back the stream's internal array. Its length equals the preset
                // capacity as long as the bytes written fit within it.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from a count byte followed by that many item records read from
        /// one reader in sequence.
        /// </summary>
        public override void FromBytes(Byte[] data)
        {
            // A null array is rejected with ArgumentNullException before any reading starts.
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");
            // Only the count byte is guaranteed by this check. The item records depend on the
            // remaining data being long enough.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte db = new byte();
                // This byte sets how many records the loop reads; zero leaves the dictionary empty
                // after the Clear below.
                br.ReadFromReader(ref db); // processz darabszám
                // Clearing first means a reused packet keeps no items from earlier data.
                DictProcesszItem.Clear();
                for (int i = 0; i < db; i++)
                {
                    // Each record goes into a new ProcesszItem, so items held by earlier copies
                    // are not touched.
                    ProcesszItem pi = new ProcesszItem();
                    br.ReadFromReader(pi);
                    // The key is the ID read from the record itself, not the loop position.
                    DictProcesszItem.Add(pi.Id, pi);
                }
            }
        }
    }

    /// <summary>
    /// One monitored process: its configured limits, its measured usage, and a Status with tooltip
    /// derived when bytes are read. As a packet it is a fixed 76-byte record.
    /// </summary>
    public class ProcesszItem : EntityBase, IPacket
    {
        private byte _id; // ID
        private string _nev; // processz név
        /// <summary>
        /// The three notification flags are set only by constructor or Refresh. ToBytes and
        /// FromBytes never carry them.
        /// </summary>
        private bool _isErtesites; // SDK-n keresztül küldjön e üzenetet a processz sajátosságaival kapcsolatban
        private bool _isCPUErtesites; // SDK-n keresztül küldjön e üzenetet, hogy a processz túllépte a CPU-ra engedélyezett határt
        private bool _isMemoriaErtesites; // SDK-n keresztül küldjön e üzenetet, hogy a processz túllépte a memóriára engedélyezett határt
        private byte _cpuHatar; // engedélyezett CPU használat [%]
        private uint _memoriaHatar; // engedélyezett memória felhasználás [MB]
        /// <summary>
        /// The usage values and the running flag come from the device bytes.
        /// GetProcesszItemDictFromParameters leaves them at zero and false.
        /// </summary>
        private byte _cpuHasznalat; // CPU használat [%]
        private uint _memoriaHasznalat; // memória felhasználás [MB]
        private bool _isRunning; // a processz fut-e
        /// <summary>
        /// The tooltip and Status are not part of the byte record. FromBytes computes both after
        /// each read, and Refresh copies them.
        /// </summary>
        private string _statusToolTip; // ToolTip, ami megadja, hogy miért van hibás az adott processz
        private ProcesszStatus _status; // processz statusa


        /// <summary>
        /// This adds up to 1 + 1 + 4 + 1 + 4 + 1 = 12 bytes. ToBytes writes the fields in a
        /// different order (CPU limit, CPU usage, then the two memory values), but the total is the
        /// same.
        /// </summary>
        public const int BASE_SIZE = 
            sizeof(byte) + // ID
            sizeof(byte) + // CPU határ
            sizeof(uint) + // Memória határ
            sizeof(byte) + // CPU használat
            sizeof(uint) + // Memória használat
            sizeof(byte); // isRunning

        /// <summary>
        /// The name occupies a fixed 64 bytes in every record. This matches the 64-character
        /// maximum of the PROCESSZ_n_NEV parameters.
        /// </summary>
        public const int NEV_SIZE = 64;

        /// <summary>
        /// Empty strings rather than null let ToBytes encode the name and let comparisons on the
        /// tooltip work before any data arrives.
        /// </summary>
        public ProcesszItem()
        {
            Nev = "";
            StatusToolTip = "";
        }

        /// <summary>
        /// Builds a configured item only: the notification flags, usage, running flag and Status
        /// keep their defaults.
        /// </summary>
        public ProcesszItem(byte id, string nev, byte cpuHatar, uint memoriaHatar)
            :this()
        {
            Id = id;
            Nev = nev;
            CPUHatar = cpuHatar;
            MemoriaHatar = memoriaHatar;
        }

        /// <summary>
        /// Same as the four-argument form, but it also sets the three notification flags.
        /// </summary>
        public ProcesszItem(byte id, string nev, byte cpuHatar, uint memoriaHatar, bool ertesites, bool isCPUErtesites, bool isMemoriaErtesites)
            :this()
        {
            Id = id;
            Nev = nev;
            CPUHatar = cpuHatar;
            MemoriaHatar = memoriaHatar;
            IsErtesites = ertesites;
            IsCPUErtesites = isCPUErtesites;
            IsMemoriaErtesites = isMemoriaErtesites;
        }

        

        /// <summary>
        /// Processz ID
        /// </summary>
        public byte Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// Processz neve
        /// </summary>
        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }
        /// <summary>
        /// Küldjön-e a Babilon.Server értesítést bizonyos events-ről? ez a processzre vonatkozó leíró flag
        /// </summary>
        public bool IsErtesites
        {
            get { return _isErtesites; }
            set
            {
                if (_isErtesites != value)
                {
                    _isErtesites = value;
                    OnPropertyChanged("IsErtesites");
                }
            }
        }
        /// <summary>
        /// Küldjön-e a Babilon.Server értesítést, hogy bizonyos event [processor limit reached] bekövetkezett-e? Ez csak akkor aktuális, ha IsErtesites = true! 
        /// </summary>
        public bool IsCPUErtesites
        {
            get { return _isCPUErtesites; }
            set
            {
                if (_isCPUErtesites != value)
                {
                    _isCPUErtesites = value;
                    OnPropertyChanged("IsCPUErtesites");
                }
            }
        }
        /// <summary>
        /// Küldjön e a Babilon.Server értesítést, hogy bizonyos event [memory limit reached] bekövetkezett-e? Ez csak akkor aktuális, ha IsErtesites = true!
        /// </summary>
        public bool IsMemoriaErtesites
        {
            get { return _isMemoriaErtesites; }
            set
            {
                if (_isMemoriaErtesites != value)
                {
                    _isMemoriaErtesites = value;
                    OnPropertyChanged("IsMemoriaErtesites");
                }
            }
        }
        /// <summary>
        /// Processzor CPU limitje [%]
        /// </summary>
        public byte CPUHatar
        {
            get { return _cpuHatar; }
            set
            {
                if (_cpuHatar != value)
                {
                    _cpuHatar = value;
                    OnPropertyChanged("CPUHatar");
                }
            }
        }
        /// <summary>
        /// Processzor memória határa [MB]
        /// </summary>
        public UInt32 MemoriaHatar
        {
            get { return _memoriaHatar; }
            set
            {
                if (_memoriaHatar != value)
                {
                    _memoriaHatar = value;
                    OnPropertyChanged("MemoriaHatar");
                }
            }
        }
        /// <summary>
        /// Processz használat
        /// </summary>
        public byte CPUHasznalat
        {
            get { return _cpuHasznalat; }
            set
            {
                if (_cpuHasznalat != value)
                {
                    _cpuHasznalat = value;
                    OnPropertyChanged("CPUHasznalat");
                }
            }
        }
        /// <summary>
        /// Processz memória használat
        /// </summary>
        public UInt32 MemoriaHasznalat
        {
            get { return _memoriaHasznalat; }
            set
            {
                if (_memoriaHasznalat != value)
                {
                    _memoriaHasznalat = value;
                    OnPropertyChanged("MemoriaHasznalat");
                }
            }
        }
        /// <summary>
        /// Processz fut-e?
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }
        public string StatusToolTip
        {
            get { return _statusToolTip; }
            set
            {
                if (_statusToolTip != value)
                {
                    _statusToolTip = value;
                    OnPropertyChanged("StatusToolTip");
                }
            }
        }
        public ProcesszStatus Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }


        /// <summary>
        /// Builds items from the ten parameter slots. A slot yields an item only when its name
        /// parameter is non-empty, and its ID is the slot number. With only slots 1 and 3 named,
        /// the result holds keys 1 and 3, with no key 2.
        /// </summary>
        public static ObservableDictionary<byte, ProcesszItem> GetProcesszItemDictFromParameters(ProcesszFigyeloParameters p)
        {
            ObservableDictionary<byte, ProcesszItem> dict = new ObservableDictionary<byte, ProcesszItem>();

            // A null or empty name switches the slot off, whatever its CPU and memory limits say.
            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_1_NEV].Value))
            {
                string nev1 = p[ProcesszFigyeloParameterName.PROCESSZ_1_NEV].Value;
                // The parameter is cast to ParameterNumber and its value narrowed to byte. The CPU
                // parameters are declared with the range 0 to 100.
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_1_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_1_MEMORIA_HATAR]).GetValue();
                // The ID is fixed by the slot position, so IDs stay 1 to 10 and cannot repeat
                // within one call.
                byte id1 = 1;
                dict.Add(id1, new ProcesszItem(id1, nev1, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_2_NEV].Value))
            {
                string nev2 = p[ProcesszFigyeloParameterName.PROCESSZ_2_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_2_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_2_MEMORIA_HATAR]).GetValue();
                byte id2 = 2;
                dict.Add(id2, new ProcesszItem(id2, nev2, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_3_NEV].Value))
            {
                string nev3 = p[ProcesszFigyeloParameterName.PROCESSZ_3_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_3_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_3_MEMORIA_HATAR]).GetValue();
                byte id3 = 3;
                dict.Add(id3, new ProcesszItem(id3, nev3, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_4_NEV].Value))
            {
                string nev4 = p[ProcesszFigyeloParameterName.PROCESSZ_4_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_4_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_4_MEMORIA_HATAR]).GetValue();
                byte id4 = 4;
                dict.Add(id4, new ProcesszItem(id4, nev4, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_5_NEV].Value))
            {
                string nev5 = p[ProcesszFigyeloParameterName.PROCESSZ_5_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_5_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_5_MEMORIA_HATAR]).GetValue();
                byte id5 = 5;
                dict.Add(id5, new ProcesszItem(id5, nev5, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_6_NEV].Value))
            {
                string nev6 = p[ProcesszFigyeloParameterName.PROCESSZ_6_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_6_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_6_MEMORIA_HATAR]).GetValue();
                byte id6 = 6;
                dict.Add(id6, new ProcesszItem(id6, nev6, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_7_NEV].Value))
            {
                string nev7 = p[ProcesszFigyeloParameterName.PROCESSZ_7_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_7_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_7_MEMORIA_HATAR]).GetValue();
                byte id7 = 7;
                dict.Add(id7, new ProcesszItem(id7, nev7, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_8_NEV].Value))
            {
                string nev8 = p[ProcesszFigyeloParameterName.PROCESSZ_8_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_8_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_8_MEMORIA_HATAR]).GetValue();
                byte id8 = 8;
                dict.Add(id8, new ProcesszItem(id8, nev8, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_9_NEV].Value))
            {
                string nev9 = p[ProcesszFigyeloParameterName.PROCESSZ_9_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_9_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_9_MEMORIA_HATAR]).GetValue();
                byte id9 = 9;
                dict.Add(id9, new ProcesszItem(id9, nev9, cpuHatar, memoriaHatar));
            }

            if (!String.IsNullOrEmpty(p[ProcesszFigyeloParameterName.PROCESSZ_10_NEV].Value))
            {
                string nev10 = p[ProcesszFigyeloParameterName.PROCESSZ_10_NEV].Value;
                byte cpuHatar = (byte)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_10_CPU_HATAR]).GetValue();
                uint memoriaHatar = (uint)((ParameterNumber)p[ProcesszFigyeloParameterName.PROCESSZ_10_MEMORIA_HATAR]).GetValue();
                byte id10 = 10;
                dict.Add(id10, new ProcesszItem(id10, nev10, cpuHatar, memoriaHatar));
            }

            // Every returned item has zero usage and IsRunning false until status data refreshes
            // it.
            return dict;
        }

        /// <summary>
        /// Copies every property through its setter, so PropertyChanged fires only for values that
        /// actually differ from the current ones.
        /// </summary>
        public void Refresh(ProcesszItem pi)
        {
            Id = pi.Id;
            Nev = pi.Nev;
            CPUHatar = pi.CPUHatar;
            MemoriaHatar = pi.MemoriaHatar;
            CPUHasznalat = pi.CPUHasznalat;
            MemoriaHasznalat = pi.MemoriaHasznalat;
            IsErtesites = pi.IsErtesites;
            IsCPUErtesites = pi.IsCPUErtesites;
            IsMemoriaErtesites = pi.IsMemoriaErtesites;
            IsRunning = pi.IsRunning;
            // Status and tooltip are copied as they are, not re-derived from the usage and limits.
            Status = pi.Status;
            StatusToolTip = pi.StatusToolTip;
        }

        /// <summary>
        /// Builds an independent item with the same values by refreshing a new instance from this
        /// one.
        /// </summary>
        public ProcesszItem Copy()
        {
            ProcesszItem pi = new ProcesszItem();
            pi.Refresh(this);
            return pi;
        }

        public int GetSize()
        {
            // This is 12 + 64 = 76 bytes, the full record including the name.
            return BASE_SIZE + NEV_SIZE;
        }

        public int GetSizeFromBytes()
        {
            // This is 12 bytes, the record without the name field. FromBytes uses it as its
            // minimum length.
            return BASE_SIZE;
        }

        /// <summary>
        /// Record order: ID, 64-byte name, CPU limit, CPU usage, memory limit, memory usage,
        /// running byte. FromBytes reads the same order.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Id);

                // The name is requested at exactly NEV_SIZE bytes, so every record has the same
                // width regardless of name length.
                byte[] Nev_buf = Packets.GetBytesFromString(Nev, NEV_SIZE);
                bw.Write(Nev_buf);

                bw.Write(CPUHatar);
                bw.Write(CPUHasznalat);
                // BinaryWriter writes the uint values as four little-endian bytes each.
                bw.Write(MemoriaHatar);
                bw.Write(MemoriaHasznalat);
                // The bool is written as an explicit byte 1 or 0 to match the single-byte field
                // that FromBytes reads.
                bw.Write(IsRunning ? Convert.ToByte(1) : Convert.ToByte(0));    

                bw.Flush();
                // GetBuffer returns the internal array, so its length matches GetSize() only when
                // exactly that many bytes were written.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads a record in ToBytes order, then derives Status and StatusToolTip from the limits
        /// and usage just read.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            // Null data is rejected before any reading starts.
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Passing the backing fields by ref bypasses the setters. ID, limits and usage
                // change without PropertyChanged, while Nev, IsRunning, Status and the tooltip
                // notify.
                br.ReadFromReader(ref _id);
                byte[] nev_buf = new byte[NEV_SIZE];
                br.ReadFromReader(ref nev_buf);
                // The name bytes pass through Packets.GetStringFromBytes before being stored
                // through the notifying Nev setter.
                Nev = Packets.GetStringFromBytes(nev_buf);
                br.ReadFromReader(ref _cpuHatar);
                br.ReadFromReader(ref _cpuHasznalat);
                br.ReadFromReader(ref _memoriaHatar);
                br.ReadFromReader(ref _memoriaHasznalat);
                byte isRunning = new byte();
                br.ReadFromReader(ref isRunning);
                // Any non-zero byte counts as running, not just 1.
                IsRunning = isRunning > 0 ? true : false;

                StringBuilder sb = new StringBuilder();

                // The checks run in order, and each failing one appends a line and overwrites
                // Status. The last failure wins: memory over CPU over not running. A stopped
                // process that is also over its memory limit gets MemoriaHiba, with both lines in
                // the tooltip.
                if (!IsRunning)
                {
                    sb.AppendLine("A processz nem fut");
                    Status = ProcesszStatus.NotRunning;
                }
                // A limit of 0 turns the check off. With CPUHatar 80, usage 95 fails but usage 80
                // passes, because the comparison is strictly greater.
                if ((CPUHatar > 0) && (CPUHasznalat > CPUHatar))
                {
                    sb.AppendLine("A processz CPU használata meghaladta a határértéket");
                    Status = ProcesszStatus.CPUHiba;
                }
                // The memory check works like the CPU check, comparing MB values against
                // MemoriaHatar, with 0 meaning no limit.
                if ((MemoriaHatar > 0) && (MemoriaHasznalat > MemoriaHatar))
                {
                    sb.AppendLine("A processz memória használata meghaladta a határértéket");
                    Status = ProcesszStatus.MemoriaHiba;
                }
                StatusToolTip = sb.ToString();
                // With no failures the tooltip gets the OK text and Status becomes Ok, so every
                // path sets Status. Otherwise the last two characters are cut off: the "\r\n" that
                // AppendLine leaves after the final line when Environment.NewLine is that pair.
                if (String.IsNullOrEmpty(StatusToolTip))
                {
                    StatusToolTip = "A processz megfelelően fut";
                    Status = ProcesszStatus.Ok;
                }
                else
                    StatusToolTip = StatusToolTip.Remove(StatusToolTip.Length - 2, 2); // remove 2 utolsó enter
            }
        }
    }


    /// <summary>
    /// The device's configurable settings are kept in a dictionary keyed by DBName. They are
    /// serialized after a version value in the dictionary's enumeration order.
    /// </summary>
    public class ProcesszFigyeloParameters : AParameters
    {
        private const int MIN_PARAMETER_COUNT = 25;

        public ProcesszFigyeloParameters()
        {
            // The default set starts with an empty list of equal-valued parameters; the copy paths
            // rebuild it.
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();

            // Three interval parameters with defaults of 10, 10 and 120 seconds. The third sets
            // how long an error must persist before a notification is generated, per its
            // description.
            AParameter a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_ELLENORZESI_IDOKOZ.ToString(), 1, "10", ParameterType.UInt32, @"Processz ellenőrzési időköz [másodperc]", "", VisualType.NumBox, true);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.ALLAPOT_ATKULDESI_IDOKOZ.ToString(), 2, "10", ParameterType.UInt32, @"Állapot átküldései időköz [másodperc]", "", VisualType.NumBox, true);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.HIBA_FENNALLASS_HATARIDO.ToString(), 3, "120", ParameterType.UInt32, @"Hiba fennállás határidő [másodperc]", "Ha ennyi másodpercig áll fenn folyamatosan egy hiba, akkor generál a rendszer értesítést róla", VisualType.NumBox, true);
            DictParameters.Add(a.DBName, a);
            // The three notification parameters share ParameterGroup 2.
            a = new ParameterErtesites(ProcesszFigyeloParameterName.PROCESSZ_ERTESITES_NEM_FUT.ToString(), 4, "0", "Értesítés küldése ha a processz nem fut", "", true, new List<int>() { 342, 343 });
            a.ParameterGroup = 2;
            DictParameters.Add(a.DBName, a);
            a = new ParameterErtesites(ProcesszFigyeloParameterName.PROCESSZ_CPU_HATAR_ERTESITES.ToString(), 5, "0", "Értesítés küldése CPU határ átlépés esetén", "", true, new List<int>() { 344, 345 });
            a.ParameterGroup = 2;
            DictParameters.Add(a.DBName, a);
            a = new ParameterErtesites(ProcesszFigyeloParameterName.PROCESSZ_MEMORIA_HATAR_ERTESITES.ToString(), 6, "0", "Értesítés küldése memória határ átlépés esetén", "", true, new List<int>() { 346, 347 });
            a.ParameterGroup = 2;
            DictParameters.Add(a.DBName, a);

            // Each of the ten slots adds a name (at most 64 characters), a CPU limit (Byte, 0 to
            // 100) and a memory limit (UInt32, full range). That brings the total to 36
            // parameters. GetProcesszItemDictFromParameters reads these three per slot.
            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_1_NEV.ToString(), 10, "", "1. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_1_CPU_HATAR.ToString(), 11, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_1_MEMORIA_HATAR.ToString(), 13, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_2_NEV.ToString(), 16, "", "2. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_2_CPU_HATAR.ToString(), 17, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_2_MEMORIA_HATAR.ToString(), 19, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_3_NEV.ToString(), 22, "", "3. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_3_CPU_HATAR.ToString(), 23, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_3_MEMORIA_HATAR.ToString(), 25, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_4_NEV.ToString(), 28, "", "4. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_4_CPU_HATAR.ToString(), 29, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_4_MEMORIA_HATAR.ToString(), 31, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_5_NEV.ToString(), 34, "", "5. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_5_CPU_HATAR.ToString(), 35, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_5_MEMORIA_HATAR.ToString(), 37, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_6_NEV.ToString(), 40, "", "6. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_6_CPU_HATAR.ToString(), 41, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_6_MEMORIA_HATAR.ToString(), 43, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_7_NEV.ToString(), 46, "", "7. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_7_CPU_HATAR.ToString(), 47, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_7_MEMORIA_HATAR.ToString(), 49, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_8_NEV.ToString(), 52, "", "8. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_8_CPU_HATAR.ToString(), 53, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_8_MEMORIA_HATAR.ToString(), 55, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_9_NEV.ToString(), 58, "", "9. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_9_CPU_HATAR.ToString(), 59, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_9_MEMORIA_HATAR.ToString(), 61, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);

            a = new ParameterString(ProcesszFigyeloParameterName.PROCESSZ_10_NEV.ToString(), 64, "", "10. Processz neve", "", VisualType.TextBox, true, 64);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_10_CPU_HATAR.ToString(), 65, "0", ParameterType.Byte, "Processzor használat határértéke [%]", "", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(ProcesszFigyeloParameterName.PROCESSZ_10_MEMORIA_HATAR.ToString(), 67, "0", ParameterType.UInt32, "Memória használat határértéke [MB]", "", VisualType.NumBox, true, 0, 4294967295);
            DictParameters.Add(a.DBName, a);
        }

        /// <summary>
        /// Deep-copies every parameter, then points the list of equal-valued parameters at the new
        /// copies rather than at the source's objects.
        /// </summary>
        public ProcesszFigyeloParameters(ProcesszFigyeloParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter pet in p.DictParameters.Values)
            {
                DictParameters.Add(pet.DBName, pet.Copy());
            }
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                // The lookup is by DBName. A list entry whose DBName is missing from the
                // dictionary throws KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
            }
        }

        /// <summary>
        /// The enum value's name is the dictionary key. Reading an absent name throws
        /// KeyNotFoundException, and setting one adds or replaces the entry.
        /// </summary>
        public AParameter this[ProcesszFigyeloParameterName dpn]
        {
            get
            {
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        #region AParameters Members

        /// <summary>
        /// The default constructor builds a full default set first, but its dictionary and list are
        /// then replaced by copies of this instance's parameters, rebuilt the same way as in the
        /// copy constructor.
        /// </summary>
        public override IParameters Copy()
        {
            ProcesszFigyeloParameters gp = new ProcesszFigyeloParameters();
            gp.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter pet in DictParameters.Values)
            {
                gp.DictParameters.Add(pet.DBName, pet.Copy());
            }
            gp.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in ListAzonosErtekuParameterek)
            {
                gp.ListAzonosErtekuParameterek.Add(gp.DictParameters[ap.DBName]);
            }

            return gp;
        }

        /// <summary>
        /// The size is 2 bytes for the version plus each parameter's own GetSize(), in the same
        /// order ToBytes writes them.
        /// </summary>
        public override int GetSize()
        {
            int meret = sizeof(UInt16); // verzió
            foreach (AParameter ap in DictParameters.Values)
            {
                meret += ap.GetSize();
            }
            return meret;
        }

        /// <summary>
        /// This returns the same total as GetSize(): FromBytes needs the complete parameter block
        /// before it reads anything.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int meret = sizeof(UInt16); // verzió
            int db = 1; // jelszó
            foreach (AParameter ap in DictParameters.Values)
            {
                meret += ap.GetSize();
                db++;
            }
            return meret;
        }

        /// <summary>
        /// The version goes first, then each parameter's bytes. The receiving side must hold the
        /// same parameters enumerated in the same order for FromBytes to line up.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // FromBytes reads this back as a UInt16, matching the two bytes GetSize counts for
                // it.
                bw.Write(Verzio);
                foreach (AParameter par in DictParameters.Values)
                    bw.Write(par.ToBytes());
                bw.Flush();
                // The internal buffer is returned, so its length equals GetSize() only when the
                // parameters write exactly their declared sizes.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the version, then hands each parameter exactly GetSize() bytes, in dictionary
        /// order, so each slice lines up with what ToBytes wrote.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int meret = GetSizeFromBytes();
            // The full length is checked first, so the ReadBytes calls below never run past the
            // end of the data.
            if (data.Length < meret)
                throw new Exception("A csomag mérete túl kicsi.");
            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);
                Verzio = br.ReadUInt16();
                foreach (AParameter par in DictParameters.Values)
                    par.FromBytes(br.ReadBytes(par.GetSize()));
            }
        }


        #endregion
    }
}
