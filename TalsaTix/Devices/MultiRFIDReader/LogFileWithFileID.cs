using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// One log file from the reader: a 25-byte header, a 2-byte checksum, then LogFileCount
    /// entries.
    /// </summary>
    public class LogFileWithFileId : TalsaTix.Communications.IPacket
    {
        public const int Size = 2;


        #region Private fields

        /// <summary>
        /// GET, SET
        /// </summary>
        private LogFileHeaderWithFileId _logFileHeader;

        /// <summary>
        /// GET,SET
        /// </summary>
        private byte[] _crc;

        /// <summary>
        /// GET,SET
        /// </summary>
        private byte[] _rekordData;

        /// <summary>
        /// GET, SET
        /// </summary>
        private BaseLogPacket[] _baseLogArray;

        #endregion

        /// <summary>
        /// GET, SET
        /// </summary>
        public byte[] Adat;

        #region Constructors

        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            
            // Serult is 0 when the file is OK, 1 when it is empty and 2 on a checksum mismatch.
            this.Serult = 0;

            this.Adat = new byte[0];
        }

        #endregion

        #region Properties

        /// <summary>
        /// GET, SET
        /// </summary>
        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }

        /// <summary>
        /// GET, SEt
        /// </summary>
        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }

        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }
        
        /// <summary>
        /// GET, SET
        /// </summary>
        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// 0 - Ok
        /// 1 - Üres
        /// 2 - CRC hiba
        /// </summary>
        public byte Serult { get; set; }

		public uint RekordId { get; set; }

        #endregion

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(this.Adat);
        }

        #region IPacket members

        /// <summary>
        /// GET
        /// Egy csomag méretét ahogy intézünk vele
        /// Pl: 
        ///  Üres rekord esetén ez a csomag üres.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
			int logSize = 0;
			foreach(BaseLogPacket logPacket in BaseLogArray)
				logSize += logPacket.GetSize();

            // Example: two entries of 2 + 8 bytes each give 27 + 20 = 47.
            return 27 + logSize; //27 LogFileHeader szerkezetét adja (25 byte) +2 byte CRC
		}

        /// <summary>
        /// GET
        /// Egy csomag akkumulált mérete a szerverhez érve
        /// Pl.: Üres rekord méretét adja vissza.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
		{
			int logSize = 0;
			foreach(BaseLogPacket logPacket in BaseLogArray)
				logSize += logPacket.GetSize();

			return 27 + logSize; //27 LogFileHeader szerkezetét adja (25 byte) +2 byte CRC
		}

        /// <summary>
        /// GET
        /// Üzenetbe tehető logcsomag készítése. 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);

                bWriter.Write(LogFileHeader.ToBytes());
                bWriter.Write(CRC);

                foreach (BaseLogPacket logs in this.BaseLogArray)
                {
                    bWriter.Write(logs.ToBytes());
                }

                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        /// <summary>
        /// Csomag objektum készítése egy logból
        /// 
        /// Ha az LogFileHeader.WritIndex=0xffff akkor jött a terminál egy üres log rekordot
        /// a Serult értéke 1 a logCsomag üres lesz
        /// Ha a CRC hiba volt, akkor a logCsomag üres lesz.
        /// Egyébként meghívja a rekordHeaderre, majd a BaseLogArray feltöltésére a FromBytest.
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);

                // The header is read first, because its WriteIndex tells whether anything follows.
                Packets.ReadFromReader(bReader, LogFileHeader);
                //ha ures a csomag
                if (LogFileHeader.WriteIndex == LogFilesHandler.EMPTY_CODE)
                {
                    // An empty file stops here. No checksum is read and BaseLogArray stays as it
                    // was.
                    this.Serult = 1;
                    return;
                }

                Packets.ReadFromReader(bReader, ref _crc);
                // The declared body length must fit in what remains after the 25-byte header and 2
                // checksum bytes.
                if (LogFileHeader.LogFileLength > data.Length - LogFileHeader.GetSize() - 2)
                    throw new PacketException("A 'data' mérete túl kicsi.");
                _rekordData = new byte[LogFileHeader.LogFileLength];
                // The body starts at offset 27, directly after the header and the checksum.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, _rekordData, 0, LogFileHeader.LogFileLength);

                //CRC ellenőrzése
                if (!this._checkDataCRC()) return; //hibás a CRC

				if (this.Serult == 0)
				{
					int addSeconds = 0;

					BaseLogArray = new BaseLogPacket[LogFileHeader.LogFileCount];
					for (int i = 0; i < BaseLogArray.Length; i++)
					{
						// The entry count comes from the header, so running out of bytes early
						// throws instead of reading past the end.
						if (bReader.BaseStream.Position >= bReader.BaseStream.Length)
							throw new PacketException("A 'data' mérete túl kicsi.");
						byte iType = bReader.ReadByte();
						// The type byte is only peeked at. BaseLogPacket reads it again as part of
						// its own 2-byte header.
						bReader.BaseStream.Seek(-1, SeekOrigin.Current);

						BaseLogPacket log = new BaseLogPacket(iType, this.LogFileHeader.DTDatumIdo, addSeconds);
						Packets.ReadFromReader(bReader, log);
						BaseLogArray[i] = log;
						// A MULTIIDO entry moves the time base forward for every entry after it.
						// Its own time uses the sum from before it plus its SecOffset.
						if(iType==LogTypes.MULTIIDO)
						{
                            addSeconds += (int)log.SecOffset;
						}
						//ezekben lesz a tkenstatusVal, ilyen volt belépő
						if (iType == LogTypes.RESP_LE_H)
							LastStatusLog = log;
					}
				}
            }
        }

        #endregion

        #region Privat methods

        /// <summary>
		/// CRC adatok ellenőrzése
		/// </summary>
		private bool _checkDataCRC()
		{
			Byte crc1 = 0;
			Byte crc2 = 0;
			for (int i = 0; i < LogFileHeader.Adat.Length; i++)
			{
				crc1 += LogFileHeader.Adat[i];
				crc2 = (Byte)(crc2 ^ LogFileHeader.Adat[i]);
			}
			for (int i = 0; i < RekordData.Length; i++)
			{
				crc1 += RekordData[i];
				crc2 = (Byte)(crc2 ^ RekordData[i]);
			}
			if ((CRC[0] != crc1) || (CRC[1] != crc2))
			{
				Serult = 2;
				return false;
			}
			return true;
		}

        #endregion
    }
}
