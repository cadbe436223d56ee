/*
 * Carries serial numbers and upper and lower analog thresholds for up to 64 measuring modules as
 * one 512-byte block. The layout goes column by column: all 64 serials at 4 bytes each, then all
 * 64 upper thresholds, then all 64 lower thresholds at 2 bytes each. ToBytes writes the block in
 * that order and FromBytes reads it in that order. The list constructor fills the slots from
 * database module records. Both methods walk the same three arrays, so the array lengths decide
 * how many values are written or read.
 */
using System;
using System.Collections.Generic;

using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.IO;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class MeroModulPacket : IPacket
    {
        #region Fields
        public static int MM_COUNT = 64;
        /// <summary>
        /// 64*4 + 64*2 + 64*2 = 512. The sum is taken once, when the type is initialized, so
        /// changing MM_COUNT afterwards does not change Size or MinSize.
        /// </summary>
        public static int Size = MM_COUNT * 4 + MM_COUNT * 2 + MM_COUNT * 2;
        public static int MinSize = MM_COUNT * 4 + MM_COUNT * 2 + MM_COUNT * 2;

        private UInt32[] _mmGyariSzam;
        private UInt16[] _mmAnalogKuszob;
        private UInt16[] _mmAnalogKuszobAlso;
        #endregion

        #region Properties
        public UInt32[] MMGyariSzam
        {
            get { return _mmGyariSzam; }
            set { this._mmGyariSzam = value; }
        }

        public UInt16[] MMAnalogKuszob
        {
            get { return _mmAnalogKuszob; }
            set { this._mmAnalogKuszob = value; }
        }

        public UInt16[] MMAnalogKuszobAlso
        {
            get { return _mmAnalogKuszobAlso; }
            set { this._mmAnalogKuszobAlso = value; }
        }
        #endregion

        #region Ctor
        public MeroModulPacket()
        {
            this.MMGyariSzam = new UInt32[MM_COUNT];
            this.MMAnalogKuszob = new UInt16[MM_COUNT];
            this.MMAnalogKuszobAlso = new UInt16[MM_COUNT];
            this.Adat = new byte[0];
        }

        /// <summary>
        /// Copies the first min(listMM.Count, 64) records into slots 0..n-1. With 3 records, slots
        /// 3 to 63 stay zero; with 70 records, the last 6 are dropped. A null list throws
        /// NullReferenceException at Count.
        /// </summary>
        public MeroModulPacket(List<DBMeroModul> listMM)
            : this()
        {
            int count = listMM.Count;
            if (MM_COUNT < count)
                count = MM_COUNT;
            for (int i = 0; i < count; i++)
            {
                this.MMGyariSzam[i] = listMM[i].GyariSzam;
                this.MMAnalogKuszob[i] = listMM[i].AnalogKuszob;
                this.MMAnalogKuszobAlso[i] = listMM[i].AnalogKuszobAlso;
            }
        }
        #endregion

        #region IPacket
        public byte[] Adat
        {
            get;
            set;
        }

        public virtual int GetSize()
        {
            return MeroModulPacket.Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MeroModulPacket.MinSize;
        }

        public virtual byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                // Each loop uses the array's current Length, so an array swapped in through a
                // property with a different length changes how many bytes are written.
                for (int i = 0; i < MMGyariSzam.Length; i++)
                {
                    writer.Write(MMGyariSzam[i]);
                }
                for (int i = 0; i < MMAnalogKuszob.Length; i++)
                {
                    writer.Write(MMAnalogKuszob[i]);
                }
                for (int i = 0; i < MMAnalogKuszobAlso.Length; i++)
                {
                    writer.Write(MMAnalogKuszobAlso[i]);
                }

                writer.Flush();
                return memStream.GetBuffer();
            }
        }

        public virtual void FromBytes(byte[] data)
        {
            int minSize = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memStream);
                // Serials occupy offsets 0-255, upper thresholds 256-383 and lower thresholds
                // 384-511. Any bytes after 511 are ignored.
                for (int i = 0; i < MMGyariSzam.Length; i++)
                {
                    MMGyariSzam[i] = reader.ReadUInt32();
                }
                for (int i = 0; i < MMAnalogKuszob.Length; i++)
                {
                    MMAnalogKuszob[i] = reader.ReadUInt16();
                }
                for (int i = 0; i < MMAnalogKuszobAlso.Length; i++)
                {
                    MMAnalogKuszobAlso[i] = reader.ReadUInt16();
                }
            }
            // Adat keeps the caller's array itself rather than a copy.
            this.Adat = data;
        }
        #endregion
    }
}
