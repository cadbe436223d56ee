/*
 * Represents one entry of a terminal log file. The entry is a type byte and a seconds-offset byte,
 * followed by a type-specific body held in ILog. The constructor picks the ILog implementation
 * from the type code and stores the base timestamp. FromBytes then reads the two base bytes, turns
 * the offset into an absolute time and lets ILog read the rest.
 * LogFileWithFileId.FileAdatKibontasWithFileId builds one instance per entry and passes the header
 * time and a running offset.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Seconds carried over from earlier time-sync entries in the same file, added to SecOffset
        /// when FromBytes computes the timestamp.
        /// </summary>
        public int SecOffsetExt = 0;

        /// <summary>
        /// The type byte plus the SecOffset byte; the ILog body, if any, follows these two bytes.
        /// </summary>
        public const int BaseSize = 2;
       
        public byte LogTipus;
        public byte SecOffset;
        public ILog ILog{get; set;}
        public byte[] Adat { get; private set; }
        private UInt32 _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;
        public UInt32 Sorszam { get { return _sorszam; } set { _sorszam = value; } }
        public DateTime DTDatumIdo { get { return _dtDatumIdo; } set { _dtDatumIdo = value; } }
        public MicroDateTime UDatumIdo { get { return _uDatumIdo; } set { _uDatumIdo = value; } }
        public UInt32 NaploLogFileRekordId { get; set; }//A melyik rekordból jött ez a log, a csatolt kapuval nem működik helyesen
        
        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime() ;
        }
        public BaseLogPacket(byte type,DateTime dt, int secOffsetExt)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;
            // The ILog kind is fixed here from the constructor's type, not from the type byte
            // FromBytes reads later. Types without a case, and instances made with the
            // parameterless constructor, keep ILog null and are only BaseSize bytes long.
            switch (LogTipus)
            {
                case 9://Debug
                    ILog = new DebugPacket();
                    break;
                case 1://ALVAS
                case 2://EBREDES
                case 3://RESET
                    ILog = new PacketResetLog();
                    break;
                case 7://IDŐSZINKRON
                    ILog = new PacketDatumIdo();
                    break;
                case 20://RFIDTerminalFullStatus
                    ILog = new RFIDTerminalFullStatusPacket();
                    break;
                case 100://ENTRY
                case 101://EXIT
                case 102://PAY
                case 110://szervíz
                case 120://rendkivül ki
                case 125://rendkivüli be
                    ILog = new PacketKartyaSzam();
                    break;
                case 80:
                    ILog = new PacketGomb();
                    break;
            }
            _dtDatumIdo = dt;
        }
      
        public override string ToString()
        {
            // ILog is null for any type not listed; the Log part is then left empty.
            return String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : String.Empty);
        }
        #region IPacket members
        public int GetSize()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }
        public int GetSizeFromBytes()
        {

            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(LogTipus);
                writer.Write(SecOffset);
                if(ILog != null)
                    writer.Write(ILog.ToBytes());

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < BaseSize) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref LogTipus);
                Packets.ReadFromReader(reader, ref SecOffset);

                // This adds to whatever DTDatumIdo already holds, so FromBytes should run once per
                // instance. Example: header time 12:00:00, SecOffsetExt 255 and SecOffset 10 give
                // 12:04:25. The result is also copied into UDatumIdo, which ToString prints.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);

                if (ILog != null)
                {
                    Packets.ReadFromReader(reader, ILog);
                }
            }
        }
        #endregion
    }
}
