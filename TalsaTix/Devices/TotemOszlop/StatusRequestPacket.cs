/*
 * Builds the 14-byte status request sent to the device: serial number, output byte, LED blink time
 * and PWM, a six-character free-places text, and a closing zero byte. It is send-only, because
 * FromBytes throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.TotemOszlop
{
    public class StatusRequestPacket : IPacket
    {
        /// <summary>
        /// 14 = 4 (GyariSzam) + 1 + 1 + 1 (Out, LedVillogasIdeje, LedPWM) + 6 (free-places text,
        /// when GetBytesFromString gives one byte per character) + 1 (trailing zero).
        /// </summary>
        public const int Size = 14;
       
        private uint _gyariSzam;
        private byte _out;
        private byte _ledVillogasIdeje;
        private byte _ledPWM;
        private uint _fileIndex;

        public uint GyariSzam { get { return _gyariSzam; } set { _gyariSzam = value; } }
        public byte Out { get { return _out; } set { _out = value; } }
        public byte LedVillogasIdeje { get { return _ledVillogasIdeje; } set { _ledVillogasIdeje = value; } }
        public byte LedPWM { get { return _ledPWM; } set { _ledPWM = value; } }
        public uint FileIndex { get { return _fileIndex; } set { _fileIndex = value; } }

        public StatusRequestPacket()
        { }

        public bool IsUzemenKivul;
        /// <summary>
        /// Printelés formátum #02:::
        /// </summary>
        public byte[] GetSzabadHelyekSzamaString()
        {
            // An out-of-service device gets colons in place of the count, which keeps the same
            // six-character width as the numeric form.
            if (IsUzemenKivul)
                return Packets.GetBytesFromString("#02:::");

            // The count is clamped to 0..999 so the three-digit format always yields exactly three
            // digits: 1234 gives "#02999", -5 gives "#02000", and 7 gives "#02007".
            var i = this.SzabadHelyekSzama;
            if (i < 0)
                i = 0;
            else if (i > 999)
                i = 999;

            string s = String.Format("#02{0:000}", i);
            return Packets.GetBytesFromString(s);
        }

        public int SzabadHelyekSzama { get; set; }

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(this.GyariSzam);
                writer.Write(this.Out);
                writer.Write(this.LedVillogasIdeje);
                writer.Write(this.LedPWM);
                writer.Write(GetSzabadHelyekSzamaString());
                writer.Write((byte)0);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
