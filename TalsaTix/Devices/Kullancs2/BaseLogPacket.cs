/*
 * Serializes one device log record in two layouts. The device layout is a type byte, a
 * seconds-offset byte and a body. The database layout is the type byte, Sorszam, the UDatumIdo
 * bytes and the body. The body is an ILog that the type-taking constructor picks from the type
 * code; on the database path the STATUS type replaces it. Reading the device layout adds the
 * offset to the DateTime given to that constructor. After the parameterless constructor, the
 * offset is added to DateTime.MinValue instead.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.IO;

    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Two bytes come before the body in the device layout, LogTipus and SecOffset, matching
        /// the literal 2 in GetSize.
        /// </summary>
        public const int BaseSize = 2;
        public byte LogTipus;
        /// <summary>
        /// Seconds added on top of SecOffset when decoding, so the total offset can go past the 255
        /// a single byte holds; only the second constructor sets it.
        /// </summary>
        public int SecOffsetExt = 0;
        public byte SecOffset;
        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Types not named in the switch leave ILog null. The record then has no body: GetSize
        /// returns 2 and FromBytes reads only the two leading bytes. dt is the base time that
        /// FromBytes shifts.
        /// </summary>
        public BaseLogPacket( byte type, DateTime dt, int secOffsetExt )
            : this()
        {
            this.LogTipus = type;
            SecOffsetExt = secOffsetExt;

            switch( LogTipus )
            {
                case Kullancs2LogType.DEBUG:
                    ILog = new DebugPacket();
                    break;
                case Kullancs2LogType.RESET:
                case Kullancs2LogType.FACTORY:
                    ILog = new PacketResetLog();
                    break;
                case Kullancs2LogType.STRUCTURE_VERSION:
                case Kullancs2LogType.STRUCTURE_VERSIO_CHANGED:
                    ILog = new PacketStructureVersion();
                    break;
            }

            this._dtDatumIdo = dt;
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
            get
            {
                return _dtDatumIdo;
            }
            set
            {
                _dtDatumIdo = value;
            }
        }
        
        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        /// <summary>
        /// A naplólog iratatás óta egyedi azonosítója a naplófájl rekordnak.
        /// </summary>
        public uint NaploLogFileRekordId { get; set; }

        public override string ToString()
        {
            return string.Format( "LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", this.LogTipus, this.Sorszam,
                this.UDatumIdo.ToDateTime().ToString( "yyyy.MM.dd HH:mm:ss" ), this.ILog );
        }

        /// <summary>
        /// Two leading bytes plus the body size; with a PacketStructureVersion body this is 2 + 4 =
        /// 6.
        /// </summary>
        public int GetSize()
        {
            if ( ILog != null )
                return ILog.GetSize() + 2;

            return 2;
        }

        public int GetSizeFromBytes()
        {
            if ( ILog != null )
            {
                return ILog.GetSize() + 2;
            }

            return 2;
        }

        public byte[] ToBytes()
        {
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                // Same order FromBytes reads: LogTipus, SecOffset, then the body only when one
                // exists.
                writer.Write( this.LogTipus );
                writer.Write( this.SecOffset );

                if ( ILog != null )
                    writer.Write( ILog.ToBytes() );

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes( byte[] data )
        {
            if ( data == null )
                throw new ArgumentNullException( "A 'data' értéke null." );

            if ( data.Length < 2 )
                throw new PacketException( "A 'data' mérete túl kicsi." );

            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                // The type byte read here overwrites LogTipus but does not pick a new ILog; the
                // body is read into whatever ILog the constructor chose.
                Packets.ReadFromReader( reader, ref this.LogTipus );
                Packets.ReadFromReader( reader, ref this.SecOffset );

                // Example: base time 12:00:00, SecOffset 30 and SecOffsetExt 256 give 12:04:46.
                // The offset is added to the current DTDatumIdo, so each further call moves the
                // time forward again.
                DTDatumIdo = DTDatumIdo.AddSeconds( SecOffset+SecOffsetExt );

                // UDatumIdo is rebuilt from the shifted time, and ToString and the database layout
                // read it from there.
                UDatumIdo = new MicroDateTime( DTDatumIdo );

                if ( ILog != null )
                {
                    Packets.ReadFromReader( reader, ILog );
                }
            }
        }

        /// <summary>
        /// Adds 11 bytes to the body size for the fields ToBytesForDatabase writes before the body;
        /// without a body it returns 2.
        /// </summary>
        public int GetSizeForDatabase()
        {
            if ( ILog != null )
                return ILog.GetSize() + 2 + 9;

            return 2;
        }

        public byte[] ToBytesForDatabase()
        {
            using ( var ms = new MemoryStream( this.GetSizeForDatabase() ) )
            {
                var writer = new BinaryWriter( ms );

                // Order that FromBytesForDatabase reads back: LogTipus, Sorszam as a 4-byte uint,
                // the UDatumIdo bytes, then the body.
                writer.Write( this.LogTipus );
                writer.Write( this.Sorszam );
                writer.Write( this.UDatumIdo.ToBytes() );
                writer.Write( ILog.ToBytes() );

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytesForDatabase( byte[] data )
        {
            if ( data == null )
                throw new ArgumentNullException( "A 'data' értéke null." );

            // The minimum depends on the ILog present before reading. With no ILog it is 2; with a
            // 4-byte body it is 4 + 2 + 9 = 15.
            if ( data.Length < GetSizeForDatabase() )
                throw new PacketException( "A 'data' mérete túl kicsi." );

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref this.LogTipus );
                Packets.ReadFromReader( reader, ref this._sorszam );
                // The stored UDatumIdo is read instead of being derived from an offset, so
                // SecOffset and DTDatumIdo play no part on this path.
                Packets.ReadFromReader( reader, this.UDatumIdo );

                // Only type 20 gets a new body on the database path. Every other type keeps whatever
                // ILog the constructor assigned, and its body bytes are read into it when present.
                if ( this.LogTipus == Kullancs2LogType.STATUS )
                {
                    this.ILog = new Kullancs2StatusBasePacket();
                    Packets.ReadFromReader( reader, this.ILog );
                }
                else if ( this.ILog != null )
                {
                    Packets.ReadFromReader( reader, this.ILog );
                }
            }
        }
    }
}
