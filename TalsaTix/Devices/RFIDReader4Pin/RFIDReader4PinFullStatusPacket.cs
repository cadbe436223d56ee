/*
 * Models the device's three-byte raw status: an alarm byte, an error byte and a state byte, in
 * that order on the wire. FromBytes parses them, unpacks the error and state bytes into boolean
 * fields and keeps the received array in Adat. ToBytes writes the three bytes back in the same
 * order. The display status class takes its raw values from the Riasztas, Error and Allapot
 * fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    // RFIDReader4Pin_ErolvasoEgyedi_Modbus_Csomagleiras_v2.5.pdf --> 7 pdf
    // A státusz csomag tartalma
    public class RFIDReader4PinFullStatusPacket : EntityBase, ILog, IPacket
    {
        /// <summary>
        /// Both are 3, one byte per field; FromBytes rejects shorter arrays and ignores any bytes
        /// after the third.
        /// </summary>
        public static int MinSize = 3;
        public static int Size = 3;

        /// <summary>
        /// Holds the array last passed to FromBytes, as the same reference, set only after parsing
        /// succeeds.
        /// </summary>
        public byte[] Adat { get; set; }
        // 1. csomag
        public byte Riasztas;
        public byte Error;
        public byte Allapot;

        // Riasztás = 1. csomag (bitenként tarolva) + Hiba = 2. csomag (bitenként tarolva) + Állapot = 3. csomag  (bitenként tarolva) 
        //                 1: RTC hiba
        //                 2: Flash hiba
        public bool IsRTCHiba;
        public bool IsFlashHiba;

        // Eszköz állapot = 3. csomag (bitenként tarolva)
        //                 1: Led1
        //                 2: Led2
        //                 4: Sounder
        //                 8: Rele
        //                16: In1
        //                32: In2
        //                64: Out1
        //               128: Out2
        public bool IsLed1;
        public bool IsLed2;
        public bool IsZummer;
        public bool IsRele;
        public bool IsIn1;
        public bool IsIn2;
        public bool IsOut1;
        public bool IsOut2;

        // konstruktorok

        public RFIDReader4PinFullStatusPacket()
        {
        }

        #region Bitmezök számolása

        // bitmezők
        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Bits 0 and 1 of Error, e.g. Error = 3 sets both flags.
            IsRTCHiba = ((Error & 1) > 0);
            IsFlashHiba = ((Error & 2) > 0);
        }

        private void _refreshAllapot()
        {
            // E.g. Allapot = 0x81 sets IsLed1 and IsOut2 and clears the other six flags.
            IsLed1 = ((Allapot & 1) > 0);
            IsLed2 = ((Allapot & 2) > 0);
            IsZummer = ((Allapot & 4) > 0);
            IsRele = ((Allapot & 8) > 0);
            IsIn1 = ((Allapot & 16) > 0);
            IsIn2 = ((Allapot & 32) > 0);
            IsOut1 = ((Allapot & 64) > 0);
            IsOut2 = ((Allapot & 128) > 0);
        }

        #endregion Bitmezök számolása

        // Ki kell listázni a mezőket
        public string ToStringAll()
        {
            // Prints hex without padding, e.g. Allapot 10 appears as "A".
            return string.Format("Riasztás[hex]: {0:X}; Hiba[hex]: {1:X}; Állapot[hex]: {2:X}; ", Riasztas, Error, Allapot);
        }

        // Teljes méret, ami lefoglalódik
        public virtual byte[] ToBytes()
        {
            // Capacity is 3 and exactly three bytes are written, so GetBuffer returns a three-byte
            // array.
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                bw.Write(Riasztas);
                bw.Write(Error);
                bw.Write(Allapot);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public virtual int GetSize()
        {
            return Size;
        }

        // Kiolvasott csomagból a valós méret
        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        // Belerakás csomagból
        public virtual void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");
            // Memory stream beolvasása
            using (MemoryStream memStream = new MemoryStream(data))
            {
                // Memory streamből reader létrehozása
                BinaryReader reader = new BinaryReader(memStream);
                // Read order must match ToBytes: alarm, error, state.
                Packets.ReadFromReader(reader, ref Riasztas);
                Packets.ReadFromReader(reader, ref Error);
                Packets.ReadFromReader(reader, ref Allapot);

                // bitmezők számolása
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();
            }
            // Csomag tárolása
            Adat = data;
        }

    }
}
