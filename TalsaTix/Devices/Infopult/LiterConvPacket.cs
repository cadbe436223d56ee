/*
 * Encodes a table that maps ADC readings to liter values. Each LiterConvItem is a 4-byte pair of
 * unsigned 16-bit values that can also be exported as a CSV row, and LiterConvPacket holds a list
 * of them behind a one-byte count. There are two encodings: in the device form the count byte is
 * the constant ListCount, and in the database form it is the list length, which the hex-string
 * constructor reads. CreateMul derives a slope for each segment from a list of calibration points
 * and appends the slopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TalsaTix.Communications;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// One table entry: an ADC reading and a liter value, 4 bytes in total.
    /// </summary>
    public class LiterConvItem : IPacket, ICSV
    {
        #region Publikus konstansok
        public const int BaseSize = 4;
        #endregion

        #region Privát tagváltozók
        private UInt16 _adc;
        private UInt16 _liter;
        #endregion

        #region Publikus konstruktorok

        public LiterConvItem()
        {
        }
        #endregion

        #region Property-k
        public UInt16 ADC
        {
            get { return _adc; }
            set { _adc = value; }
        }

        public UInt16 Liter
        {
            get { return _liter; }
            set { _liter = value; }
        }
        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket interfész tagjai


        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream( GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // BinaryWriter writes each UInt16 as two little-endian bytes, ADC first, so ADC
                // 300 and Liter 20 give 2C 01 14 00.
                bw.Write(ADC);
                bw.Write(Liter);

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes( byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 4 bytes throws PacketException, and LiterConvPacket relies on this to
            // detect a truncated item.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _adc);
                Packets.ReadFromReader(br, ref _liter);
            }
        }
        #endregion

        #region ICSV members

        /// <summary>
        /// CSV fejlécének beállítása
        /// </summary>
        public static List<string> ListHeader()
        {
            // Column names, in the same order in which ListProperties returns the values.
            List<String> headerList = new List<string>();
            headerList.Add("AD");
            headerList.Add("Liter");
            return headerList;
        }

        /// <summary>
        /// CSV sorrendben adja visza ezt objektet
        /// </summary>
        public List<string> ListProperties()
        {
            List<String> propList = new List<string>();
            propList.Add(ADC.ToString());
            propList.Add(Liter.ToString());

            return propList;
        }

        #endregion
    } // class

    /// <summary>
    /// List of LiterConvItem entries preceded by a one-byte item count.
    /// </summary>
    public class LiterConvPacket : IPacket
    {
        /// <summary>Méret</summary>
        public const int BaseSize = 1;

        /// <summary>Max lista elemszám</summary>
        public const byte ListCount = 50;

        #region Privát tagválozók
        private List<LiterConvItem> _list;
        #endregion

        #region Publikus konstruktorok

        public LiterConvPacket()
        {
            List = new List<LiterConvItem>();
        }

        /// <summary>
        /// Adatbázios konstruktor, hexStringet dekódolja fel
        /// </summary>
        /// <param name="hexString">Csomag hexString</param>
        public LiterConvPacket(string hexString)
            : this()
        {
            // A null or empty string leaves the list empty instead of failing.
            if (!string.IsNullOrEmpty(hexString))
            {
                byte[] data = Packets.GetByteArrayFromHexText(hexString);
                FromBytesDB(data);
            }
        }
        #endregion

        #region Property-k

        /// <summary>
        /// Liter convert lista
        /// </summary>
        public List<LiterConvItem> List
        {
            get { return _list; }
            set { _list = value; }
        }

        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }
        #endregion

        /// <summary>
        /// Each consecutive pair of points in l gives one entry: its ADC is the first point's ADC,
        /// and its Liter is the liter change times 100 divided by the ADC change. A list of n
        /// points appends n - 1 entries to List; zero or one point appends nothing.
        /// </summary>
        public void CreateMul(List<LiterConvItem> l)
        {
            for (int i = 0; i < l.Count - 1; i++)
            {
                LiterConvItem row0 = l[i];
                LiterConvItem row1 = l[i + 1];
                // Liter is widened to int before the multiplication, so 100 times the largest
                // UInt16 still fits.
                double liter = (row1.Liter * 100) - (row0.Liter * 100);
                double adc = (double)row1.ADC - (double)row0.ADC;
                double mul = 0;
                // Equal ADC values give a slope of 0 instead of a division by zero. Example:
                // points (100, 10) and (150, 20) give liter 1000, adc 50 and slope 20, stored as
                // entry (100, 20).
                if (adc != 0)
                    mul = (double)(liter / (double)adc);
                LiterConvItem literConvItem = new LiterConvItem();
                literConvItem.ADC = row0.ADC;
                // The cast drops any fraction, so 20.9 becomes 20; through int a negative slope
                // keeps its signed 16-bit form, so -20 goes as 0xFFEC.
                literConvItem.Liter = (UInt16)(int)mul;
                List.Add(literConvItem);
            }
        }

        #region IPacket interfész tagjai


        public int GetSize()
        {
            // Room for the full ListCount items: 1 + 50 × 4 = 201 bytes.
            return 1 + ListCount * LiterConvItem.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            // Only the count byte is required up front; each item checks its own 4 bytes while it
            // is read.
            return 1;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // In this form the count byte is always ListCount (50), whatever List.Count is;
                // the items written are the ones actually in List.
                bw.Write( ListCount);

                foreach (LiterConvItem litem in List)
                {
                    bw.Write(litem.ToBytes());
                }
                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte cnt = 0;
                // The first byte is the item count. Items are appended to List, so entries already
                // in the list are kept.
                Packets.ReadFromReader(br, ref cnt);

                for( int i = 0; i < cnt; i++ )
                {
                    LiterConvItem litem = new LiterConvItem();
                    // ReadBytes returns fewer bytes at the end of the data, and the item then
                    // throws PacketException; for example, a count of 3 with only 9 data bytes
                    // after it fails on the third item.
                    litem.FromBytes(br.ReadBytes( LiterConvItem.BaseSize));
                    List.Add( litem );
                }
            }
        }

        #endregion

        #region Adatbázis kezelő segéd metódusok

        /// <summary>
        /// Csomag méretét számolja ki db-hez
        /// </summary>
        /// <returns>Méret</returns>
        public int GetSizeDB()
        {
            // Sized from the actual list: 5 items give 1 + 5 × 4 = 21 bytes.
            return 1 + List.Count * LiterConvItem.BaseSize;
        }

        /// <summary>
        /// Csomag méretét számolja ki db-hez
        /// </summary>
        /// <returns>int méret</returns>
        public int GetSizeFromBytesDB()
        {
            return 1;
        }

        /// <summary>
        /// Csomag byte[] konvertálása db-hez
        /// </summary>
        /// <returns>byte[] 'data'</returns>
        public byte[] ToBytesDB()
        {
            using (MemoryStream ms = new MemoryStream(GetSizeDB()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The count is cast to a byte, so a list of more than 255 items wraps; 300 items
                // would be written as 44.
                bw.Write((byte)(List.Count));

                foreach (LiterConvItem litem in List)
                {
                    bw.Write(litem.ToBytes());
                }
                bw.Flush();

                return ms.GetBuffer();

            }
        }

        /// <summary>
        /// DB konstruktorhoz
        /// </summary>
        /// <param name="data"></param>
        public void FromBytesDB(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytesDB())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte cnt = 0;
                Packets.ReadFromReader(br, ref cnt);

                // Reads exactly like FromBytes and appends to List after any entries already
                // there.
                for (int i = 0; i < cnt; i++)
                {
                    LiterConvItem litem = new LiterConvItem();
                    litem.FromBytes(br.ReadBytes(LiterConvItem.BaseSize));
                    List.Add(litem);
                }
            }
        }
        #endregion
    } // class
} // namespace
