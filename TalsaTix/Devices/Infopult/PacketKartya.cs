/*
 * Decodes an 8-byte card record: one 64-bit value whose low 32 bits are the card number and whose
 * top byte is the card standard, with the raw input kept in Adat. InfopultDBNaploRekord reads
 * KartyaSzam and KartyaSzabvany from it for log codes 102 and 103.
 */
using System;
using System.Text;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Infopult
{
    public class PacketKartya : IPacket, ILog
    {
        #region Const
        public const Int32 SIZE = 8;
        #endregion

        #region Változók
        private UInt64 _kartya;
        private UInt32 _kartyaSzam;
        private UInt16 _kartyaSzabvany;
        #endregion

        #region Konstruktor
        public PacketKartya()
        {

        }
        #endregion

        #region Tulajdonságok
        public UInt64 Kartya
        {
            get { return _kartya; }
            set { _kartya = value; }
        }
        public UInt32 KartyaSzam
        {
            get { return _kartyaSzam; }
            set { if (_kartyaSzam != value) { _kartyaSzam = value;} }
        }
        public UInt16 KartyaSzabvany
        {
            get { return _kartyaSzabvany; }
            set { if (_kartyaSzabvany != value) { _kartyaSzabvany = value; } }
        }
        #endregion
        #region ILog
        public Byte[] Adat { get; set; } 
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            return PacketKartya.SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketKartya.SIZE;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Only the raw 64-bit value is written; KartyaSzam and KartyaSzabvany do not feed
                // back into it, so setting them alone leaves the output unchanged.
                bw.Write(_kartya);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            Int32 estimatedSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < estimatedSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _kartya);
                // Example: 0x0300000012345678 gives KartyaSzam 0x12345678. Bits 32 to 55 are kept
                // nowhere except in Kartya.
                KartyaSzam = (UInt32)(_kartya & 0x00000000ffffffff);
                UInt64 mask = 0xff00000000000000;
                // The mask leaves only bits 56 to 63. On little-endian platforms, index 7 of the
                // array from BitConverter is that top byte, so the example yields 3.
                Byte kartyaSzabvany = BitConverter.GetBytes(_kartya & mask)[7];
                KartyaSzabvany = kartyaSzabvany;
            }
            Adat = data;
        }
        #endregion


    }
}
