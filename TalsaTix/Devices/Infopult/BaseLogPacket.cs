/*
 * Represents one record of a device log: a type byte and a one-byte second offset, followed by a
 * type-specific body held in ILog. The four-argument constructor picks the body class from the
 * type and, for status records, from the software version, and stores the base date. FromBytes
 * then reads the two header bytes, adds the offsets to that base date and passes the reader on to
 * the chosen body. Records built with the parameterless constructor have no body, so they read and
 * write only the two header bytes.
 */
using System;
using System.IO;

using TalsaTix.Communications;
using TalsaTix.HelperLibrary;

namespace TalsaTix.Devices.Infopult
{
    public class BaseLogPacket : IPacket
    {
        #region Publikus konstansok

        /// <summary>
        /// Minimum méret
        /// </summary>
        public const int BaseSize = 2;

        /// <summary>
        /// Software versions below this value select InfopultFullStatusPacket for status records;
        /// for example version 4 gives the first class and version 5 gives
        /// InfopultFullStatusPacket2.
        /// </summary>
        public const byte SZOFTVER_VERZIO_HATAR_1 = 5;
        #endregion

        public byte LogTipus;

        public byte SecOffset;

        /// <summary>
        /// Offset in seconds built up from earlier records; it is added to SecOffset when the
        /// record time is computed.
        /// </summary>
        public int SecOffsetExt = 0;

        #region Privát tagváltozók
        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;
        #endregion

        #region ctor
        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt, byte szoftverVerzio)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;
            // A type not listed here leaves ILog null, so the record is read and written as the
            // two header bytes only.
            switch (LogTipus)
            {
                case (byte)Enum_LOG_TIPUS.DEBUG:
                    ILog = new DebugPacket();
                    break;
                case (byte)Enum_LOG_TIPUS.NEW_DB_FILE:
                case (byte)Enum_LOG_TIPUS.RESET_NORMAL:
                case (byte)Enum_LOG_TIPUS.RESET_ELSO:
                    ILog = new PacketResetLog();
                    break;
                case (byte)Enum_LOG_TIPUS.DATUM_IDO:
                    ILog = new PacketDatumIdo();
                    break;
                case (byte)Enum_LOG_TIPUS.INFO_STATUS:
                    if (szoftverVerzio < SZOFTVER_VERZIO_HATAR_1)
                        ILog = new InfopultFullStatusPacket();
                    else
                        ILog = new InfopultFullStatusPacket2();
                    break;
                case (byte)Enum_LOG_TIPUS.KARTYA_BEOLVASAS:
                case (byte)Enum_LOG_TIPUS.KARTYA_ELFOGADAS:
                    ILog = new PacketKartya();
                    break;
                case (byte)Enum_LOG_TIPUS.MENU_VALASZTAS:
                    ILog = new PacketMenuSelect();
                    break;
            } // switch

            // Base date; FromBytes shifts it by the offsets, so it must be set before reading.
            _dtDatumIdo = dt;
        }
        #endregion

        /// <summary>
        /// Log
        /// </summary>
        public ILog ILog { get; set; }

        #region IPacket interfész tagjai

        public byte[] Adat { get; private set; }


        #endregion

        #region Public property-k

        /// <summary>
        /// Sorszám
        /// </summary>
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
        /// Naplo log adatbázis Id
        /// </summary>
        public uint NaploLogFileRekordId { get; set; }
        #endregion

        #region Public metódusok és property-k

        public override string ToString()
        {
            return String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString( "yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : "");
        }
        #endregion

        #region IPacket interfész tagjai


        /// <summary>
        /// Body size plus the two header bytes; a record without a body is 2 bytes.
        /// </summary>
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
                BinaryWriter bw = new BinaryWriter(ms);

                // Only the type and the one-byte offset are written; the shifted date is not
                // stored, because reading rebuilds it from the base date.
                bw.Write(LogTipus);

                bw.Write(SecOffset);

                if (ILog != null)
                    bw.Write(ILog.ToBytes());

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Only the two header bytes are required here; the body's own length is left to the
            // body read.
            if (data.Length < BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The type byte read here overwrites LogTipus but does not change the body the
                // constructor already chose for ILog.
                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);

                // The shift works on the current value, so calling FromBytes twice on one instance
                // adds the offsets twice. Example: base 10:00:00, SecOffsetExt 300 and SecOffset
                // 12 give 10:05:12.
                DTDatumIdo = DTDatumIdo.AddSeconds( SecOffset + SecOffsetExt);

                // Built after the shift, so ToString shows the shifted time.
                UDatumIdo = new MicroDateTime(DTDatumIdo);

                // Logtípus alapján kell meghatározni
                if (ILog != null)
                    Packets.ReadFromReader(br, ILog);
            }
        }

        #endregion
    } // class
} // namespace
