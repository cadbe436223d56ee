/*
 * The body that BaseLogPacket creates for log type 0x66: one 8-byte little-endian value stored in
 * Kartya. FromBytes reads it and splits it into KartyaSzam, the low 32 bits, and KartyaSzabvany,
 * the top byte. ToBytes writes back only Kartya, so changing the two derived properties does not
 * change the output.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using Newtonsoft.Json.Converters;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class PacketKartya : IPacket, ILog
    {
        public const int SIZE = 8;
        private ulong _kartya;
        private uint _kartyaSzam;
        private ushort _kartyaSzabvany;

        #region Properties

        public ulong Kartya
        {
            get { return _kartya; }
            set { _kartya = value; }
        }

        public uint KartyaSzam
        {
            get { return _kartyaSzam; }
            set
            {
                // Assigns only when the value differs; the stored result is the same either way.
                if (_kartyaSzam != value)
                {
                    _kartyaSzam = value;
                }
            }
        }

        public ushort KartyaSzabvany
        {
            get { return _kartyaSzabvany; }
            set
            {
                if (_kartyaSzabvany != value)
                {
                    _kartyaSzabvany = value;
                }
            }
        }


        #endregion

        #region Methods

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
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(_kartya);

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memoryStream = new MemoryStream(data))
            {
                var binaryReader = new BinaryReader(memoryStream);
                Packets.ReadFromReader(binaryReader, ref _kartya);
                // Example: Kartya 0x0200000012345678 gives KartyaSzam 0x12345678.
                KartyaSzam = (uint)(_kartya & 0xFFFFFFFF);
                // Keeps only the top byte; bits 32–55 end up in neither derived field.
                var felsoBajt = _kartya & 0xFF00000000000000;
                // On a little-endian machine, index 7 of GetBytes is the most significant byte,
                // giving 2 in the example above.
                KartyaSzabvany = BitConverter.GetBytes(felsoBajt)[7];

            }
            Adat = data;
        }

        #endregion
        public byte[] Adat { get; set; }

    }
}
