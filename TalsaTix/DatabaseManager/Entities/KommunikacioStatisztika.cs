/*
 * Keeps three uint packet counters, KuldottCsomagok, FogadottJoCsomagok and FogadottRosszCsomagok,
 * as notifying properties and as a fixed 12-byte binary form. Each Inc method bumps its own
 * counter under its own lock, so different counters never contend. The setters, Refresh and
 * FromBytes take no lock. ToBytes and FromBytes use the same counter order as the properties are
 * declared.
 */
using System;
using TalsaTix.Classes;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;

namespace TalsaTix.DatabaseManager.Entities
{
    public class KommunikacioStatisztika : EntityBase,IPacket
    {
        private uint _kuldottCsomagok;
        private uint _fogadottJoCsomagok;
        private uint _fogadottRosszCsomagok;
        /// <summary>
        /// One lock object per counter, used only by the matching Inc method.
        /// </summary>
        private object _lockKuldottCsomagok;
        private object _lockFogadottJoCsomagok;
        private object _lockFogadottRosszCsomagok;

        /// <summary>
        /// Three uint counters of 4 bytes each: 3 × 4 = 12.
        /// </summary>
        public const int SIZE=12;
        public KommunikacioStatisztika()
        {
            _lockKuldottCsomagok = new object();
            _lockFogadottJoCsomagok = new object();
            _lockFogadottRosszCsomagok = new object();
        }

        public uint KuldottCsomagok { get { return _kuldottCsomagok; } set { if (_kuldottCsomagok != value) { _kuldottCsomagok = value; OnPropertyChanged("KuldottCsomagok"); } } }
        public uint FogadottJoCsomagok { get { return _fogadottJoCsomagok; } set { if (_fogadottJoCsomagok != value) { _fogadottJoCsomagok = value; OnPropertyChanged("FogadottJoCsomagok"); } } }
        public uint FogadottRosszCsomagok { get { return _fogadottRosszCsomagok; } set { if (_fogadottRosszCsomagok != value) { _fogadottRosszCsomagok = value; OnPropertyChanged("FogadottRosszCsomagok"); } } }


        /// <summary>
        /// Increments the backing field directly, so no PropertyChanged is raised. In the default
        /// unchecked context, uint.MaxValue wraps to 0.
        /// </summary>
        public void IncKuldottCsomagok()
        {
            lock (_lockKuldottCsomagok)
            {
                _kuldottCsomagok++;
            }

        }
        public void IncFogadottJoCsomagok()
        {
            lock (_lockFogadottJoCsomagok)
            {
                _fogadottJoCsomagok++;
            }

        }
        public void IncFogadottRosszCsomagok()
        {
            lock (_lockFogadottRosszCsomagok)
            {
                _fogadottRosszCsomagok++;
            }
        }

        /// <summary>
        /// Copies through the setters, so only counters whose values differ raise PropertyChanged.
        /// </summary>
        public void Refresh(KommunikacioStatisztika cs)
        {
            KuldottCsomagok = cs.KuldottCsomagok;
            FogadottJoCsomagok = cs.FogadottJoCsomagok;
            FogadottRosszCsomagok=cs.FogadottRosszCsomagok;
        }

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream writer = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(writer);
                w.Write(KuldottCsomagok);
                w.Write(FogadottJoCsomagok);
                w.Write(FogadottRosszCsomagok);
                w.Flush();
                // The capacity is SIZE and exactly 12 bytes are written, so the internal array
                // returned here holds just the three counters.
                return writer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Only a minimum length is checked, so longer input passes.
            if (data.Length < GetSizeFromBytes()) throw new ArgumentException("A 'data' mérete túl kicsi.");
            using (MemoryStream writer = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(writer);
                // Reads straight into the fields by ref, bypassing setters and locks, so no
                // PropertyChanged is raised.
                Packets.ReadFromReader(r, ref _kuldottCsomagok);
                Packets.ReadFromReader(r, ref _fogadottJoCsomagok);
                Packets.ReadFromReader(r, ref _fogadottRosszCsomagok);
            }
        }

    }
}
