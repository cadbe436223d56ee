/*
 * Represents one log record as a two-byte header (type byte, then a seconds offset) followed by an
 * optional body object chosen from the type. The constructor picks the body type and stores a base
 * time. FromBytes reads the header, moves that base time forward by SecOffset plus SecOffsetExt,
 * and then lets the body read the remaining bytes from the same reader. ToBytes writes the header
 * and then the body. GetSize adds the body's size to the two header bytes. LogFileWithFileId
 * creates these in sequence from its record data and passes in the header time and a running
 * offset.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Ez az osztály csak linkeli/hivatkozik a rekordokra a logFile-ban.
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Header length: one LogTipus byte plus one SecOffset byte.
        /// </summary>
        public const int BaseSize = 2;
        public byte LogTipus;       // 1byte
        public byte SecOffset;      // 1byte
        private uint _sorszam;

        //extra proeprties
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;   // DTDatumIdo ->  MicroDateTime(DTDatumIdo);

        /// <summary>
        /// Extra seconds added on top of SecOffset when FromBytes computes the record time;
        /// LogFileWithFileId passes its running total here.
        /// </summary>
        public int SecOffsetExt = 0;

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
            
        }

        /// <summary>
        /// Codes 4, 5, 6, 8 and any code not listed leave ILog null, so the record is only the two
        /// header bytes. For example, type 0x66 gets a PacketKartya body and GetSize returns 8 + 2
        /// = 10.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;

            switch (LogTipus)
            {
                case 9:
                    ILog = new DebugPacket();
                    break;
                case 0x01:          // Inicializálás DB alap meghívás
                case 0x02:          // Inicializálás nullával
                case 0x03:          // Inicializálás felhasználóival
                    ILog = new PacketResetLog();
                    break;
                case 0x07:
                    ILog = new PacketDatumIdo();
                    break;
                case 0x14:          // Kullancs3NSSatusPacket
                    ILog = new Kullancs3NSFullStatusPacket();
                    break;
                case 0x66:
                    ILog = new PacketKartya();
                    break;
                case 0x04:          // Leállás CloseAppication-ban
                case 0x05:          // Normál indulás
                case 0x06:          // Watchdog -os indulás
                case 0x08:          // Inicializálás fejlesztői
                    break;
            }
            // This is the base time that FromBytes adds offsets to, so it must be set before
            // reading.
            _dtDatumIdo = dt;

        }

        public ILog ILog { get; set; }
        public byte[] Adat { get; private set; }
        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }
        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        /// <summary>
        /// Melyik rekordból készület ref/FId
        /// </summary>
        public uint NaploLogFileRekordId { get; set; }

        public override string ToString()
        {
            return String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : "");
        }

        public int GetSize()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        /// <summary>
        /// Gives the same result as GetSize; the size follows from the body type, not from any
        /// bytes read.
        /// </summary>
        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public byte[] ToBytes()
        {
            // The capacity is preset to GetSize, so the returned buffer matches the record length
            // as long as the body writes exactly its own size.
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(LogTipus);
                brOut.Write(SecOffset);
                if(ILog != null)
                    brOut.Write(ILog.ToBytes());
                
                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Only the header length is checked here; reading the body depends on the rest of the
            // data.
            if (data.Length < BaseSize) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);
                Packets.ReadFromReader(brIn, ref LogTipus);
                Packets.ReadFromReader(brIn, ref SecOffset);
                // Worked example: base 12:00:00, SecOffset 5 and SecOffsetExt 30 give 12:00:35.
                // The offset is added to the current value, so each call to FromBytes shifts the
                // time again.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);   // Dátum + utolsó log dátum + secoffset 
                // Keeps UDatumIdo in step with the shifted time; ToString prints this value.
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                if (ILog != null)
                    Packets.ReadFromReader(brIn, ILog);
            }
        }
    }
}
