/*
 * Decodes the zone controller's full status reply. It has seven fixed header values, then status,
 * analog and software values for 64 measuring modules, with each module block followed by a
 * matching display value. FromBytes reads the fields in wire order after a null and length check,
 * and ToBytes writes them back in the same order. Refresh copies every value, including Adat,
 * element by element into this instance's own arrays, and Copy pairs a new instance with Refresh.
 * ZonaVezerloStatusBasePacket.RefreshFromFullStatusPacket consumes the decoded arrays.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloFullStatusPacket : EntityBase, ILog, IPacket
    {
        #region FIELDS

        public static int MM_COUNT = 64;

        /// <summary>
        /// The fixed fields take 17 bytes before the arrays, plus 1 for DisplayState, 2 for
        /// DisplayAnalog and 1 for DisplaySzoftver, which makes 21. With 64 modules the total is 21
        /// + 64 + 128 + 64 = 277.
        /// </summary>
        public static int MinSize = 21 + MM_COUNT + 2 * MM_COUNT + MM_COUNT;
        public static int Size = 21 + MM_COUNT + 2 * MM_COUNT + MM_COUNT;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// These values are public fields, not properties, because Packets.ReadFromReader takes
        /// them by ref, and C# allows ref only for variables and fields.
        /// </summary>
        public short TempTCN75Avg;

        public ushort DioIn;

        public ushort DioOut;

        public ushort Mode;

        public byte MMCount;

        public uint MMGlobalCounter;

        public uint MMGlobalError;

        /// <summary>
        /// A mérőmodulok státusza
        /// </summary>
        public byte[] MMStatus;

        /// <summary>
        /// Kijelző státusza
        /// </summary>
        public byte DisplayState;

        public ushort[] MMAnalog;

        public ushort DisplayAnalog;

        public byte[] MMSzoftver;

        public byte DisplaySzoftver;

        #endregion

        #region CTOR

        public ZonaVezerloFullStatusPacket()
        {
            // The arrays are sized here, and every loop in the class walks their Length, so their
            // size fixes how many bytes are read, written and copied.
            this.MMStatus = new byte[MM_COUNT];
            this.MMAnalog = new ushort[MM_COUNT];
            this.MMSzoftver = new byte[MM_COUNT];
            this.Adat = new byte[0];
        }

        #endregion

        #region INTERFACE

        #region ILog

        public byte[] Adat { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// The loops run over this instance's array lengths, so sbp's arrays must be at least as
        /// long, or IndexOutOfRangeException is thrown. Adat is copied into a new array, so the two
        /// packets do not share it. A null sbp.Adat throws NullReferenceException.
        /// </summary>
        public virtual void Refresh(ZonaVezerloFullStatusPacket sbp)
        {
            this.TempTCN75Avg = sbp.TempTCN75Avg;
            this.DioIn = sbp.DioIn;
            this.DioOut = sbp.DioOut;
            this.Mode = sbp.Mode;
            this.MMCount = sbp.MMCount;
            this.MMGlobalCounter = sbp.MMGlobalCounter;
            this.MMGlobalError = sbp.MMGlobalError;
            for (int i = 0; i < this.MMStatus.Length; i++)
            {
                this.MMStatus[i] = sbp.MMStatus[i];
            }
            this.DisplayState = sbp.DisplayState;
            for (int i = 0; i < this.MMAnalog.Length; i++)
            {
                this.MMAnalog[i] = sbp.MMAnalog[i];
            }
            this.DisplayAnalog = sbp.DisplayAnalog;
            for (int i = 0; i < this.MMSzoftver.Length; i++)
            {
                this.MMSzoftver[i] = sbp.MMSzoftver[i];
            }
            this.DisplaySzoftver = sbp.DisplaySzoftver;
            this.Adat = new byte[sbp.Adat.Length];
            for (int i = 0; i < this.Adat.Length; i++)
            {
                this.Adat[i] = sbp.Adat[i];
            }
        }

        public virtual ZonaVezerloFullStatusPacket Copy()
        {
            ZonaVezerloFullStatusPacket a = new ZonaVezerloFullStatusPacket();
            a.Refresh(this);
            return a;
        }

        private void _setErrorString()
        {
        }

       
        #region IPacket Members

        public virtual int GetSize()
        {
            return ZonaVezerloFullStatusPacket.Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return ZonaVezerloFullStatusPacket.MinSize;
        }

        public virtual byte[] ToBytes()
        {
            // The fields add up to exactly Size, so with the capacity set to Size, GetBuffer
            // returns a 277-byte array.
            using (MemoryStream memStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                writer.Write(TempTCN75Avg);
                writer.Write(DioIn);
                writer.Write(DioOut);
                writer.Write(Mode);
                writer.Write(MMCount);
                writer.Write(MMGlobalCounter);
                writer.Write(MMGlobalError);
                // Offsets with 64 modules: MMStatus 17-80, DisplayState 81, MMAnalog 82-209,
                // DisplayAnalog 210-211, MMSzoftver 212-275, DisplaySzoftver 276.
                for (int i = 0; i < MMStatus.Length; i++)
                {
                    writer.Write(MMStatus[i]);
                }
                writer.Write(DisplayState);
                for (int i = 0; i < MMAnalog.Length; i++)
                {
                    writer.Write(MMAnalog[i]);
                }
                writer.Write(DisplayAnalog);
                for (int i = 0; i < MMSzoftver.Length; i++)
                {
                    writer.Write(MMSzoftver[i]);
                }
                writer.Write(DisplaySzoftver);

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
                Packets.ReadFromReader(reader, ref this.TempTCN75Avg);
                Packets.ReadFromReader(reader, ref this.DioIn);
                Packets.ReadFromReader(reader, ref this.DioOut);
                Packets.ReadFromReader(reader, ref this.Mode);
                Packets.ReadFromReader(reader, ref this.MMCount);
                Packets.ReadFromReader(reader, ref this.MMGlobalCounter);
                Packets.ReadFromReader(reader, ref this.MMGlobalError);
                // Array elements are read straight into the existing arrays. Bytes beyond offset
                // 276 are ignored.
                for (int i = 0; i < this.MMStatus.Length; i++)
                {
                    this.MMStatus[i] = reader.ReadByte();
                }
                Packets.ReadFromReader(reader, ref this.DisplayState);
                for (int i = 0; i < this.MMAnalog.Length; i++)
                {
                    this.MMAnalog[i] = reader.ReadUInt16();
                }
                Packets.ReadFromReader(reader, ref this.DisplayAnalog);
                for (int i = 0; i < this.MMSzoftver.Length; i++)
                {
                    this.MMSzoftver[i] = reader.ReadByte();
                }
                Packets.ReadFromReader(reader, ref this.DisplaySzoftver);
            }

            // Adat keeps the caller's array itself; Refresh copies it later.
            this.Adat = data;
        }
        #endregion
    }
}
