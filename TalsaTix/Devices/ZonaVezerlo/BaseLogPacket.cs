/*
 * Holds one log entry, encoded as a type byte and a seconds-offset byte followed by an optional
 * payload object whose class depends on the type. The typed constructor picks the payload and
 * stores a base time. FromBytes must come after it, since it reads the two bytes, moves that base
 * time forward and fills only a payload already chosen. A second format for storage writes the
 * type, Sorszam, the time bytes and the payload; when that format is read back, a payload is built
 * only for type 20.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
	public class BaseLogPacket : IPacket
	{
		/// <summary>
		/// Alap méret.
		/// </summary>
		public const int BaseSize = 2;

        /// <summary>
        /// Leaves ILog null, so FromBytes on an object made this way reads just the two base bytes.
        /// </summary>
        public BaseLogPacket()
        {
			UDatumIdo = new MicroDateTime();
        }
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : this()
        {
            LogTipus = type;
            this.SecOffsetExt = secOffsetExt;

            // Type codes not listed here leave ILog null, and the entry is then only BaseSize
            // bytes long.
            switch (LogTipus)
            {
                case 9:
                    ILog = new DebugPacket();
                    break;
                case 19:
                    ILog = new DebugExtendedPacket();
                    break;
                case 1:
                case 2:
                    ILog = new PacketResetLog();
                    break;
                case 30:
                case 32:
                    ILog = new PacketStructureVersion();
                    break;
            }

            _dtDatumIdo = dt;
        }
		/// <summary>
		/// Napló csomag.
		/// </summary>
		public ILog ILog { get; set; }

		public byte[] Adat
		{
			get;
			private set;
		}
        
        uint _sorszam;
		/// <summary>
		/// sorszam ciklal.
		/// </summary>
		public uint Sorszam {
			get { return _sorszam; }
			set { _sorszam = value; }
		}

        DateTime _dtDatumIdo;
        /// <summary>
		/// A bázis csomag dátum = HeadLog.Datetime értéke. 
		/// </summary>
		public DateTime DTDatumIdo { get { return _dtDatumIdo; } set { _dtDatumIdo = value; } }

		MicroDateTime _uDatumIdo;
		
		/// <summary>
		/// A bázis csomag dátuma.
		/// </summary>
		public MicroDateTime UDatumIdo { get { return _uDatumIdo; } set { _uDatumIdo = value; } }

		/// <summary>
		/// A napló file-nak a ** rekordjának a lsz-a.
		/// </summary>
		public uint NaploLogFileRekordId { get; set; }

        public byte LogTipus;

		public byte SecOffset;

        public int SecOffsetExt = 0;

		/// <summary>
		/// Nyomtatásbarát formára alakítja a csomagot.
		/// </summary>
		/// <returns><see cref="string" />.</returns>
		public override string ToString()
		{
			return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",LogTipus,Sorszam,UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"),ILog != null ? ILog.ToString() : string.Empty);
		}
		/// <summary>
		/// The result is the two base bytes plus the payload size; for example, a 4-byte reset
		/// payload gives 6.
		/// </summary>
		public int GetSize()
        {
            if(ILog != null)
			    return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

		/// <summary>
		/// A bemenő byte adatok mérete.
		/// </summary>
		/// <returns><see cref="int" />.</returns>
		public int GetSizeFromBytes()
		{
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
		}
		
		/// <summary>
		/// Összeállítja a byte adatsort a <see cref=
		/// "BaseLogPacket" /> csomagból.
		/// </summary>
		/// <returns><see cref="T:System.Byte[]" />.</returns>
		public byte[] ToBytes()
		{
			// The capacity is only a starting size, and the stream grows if more bytes are
			// written.
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);

				bw.Write(LogTipus);
				bw.Write(SecOffset);
				if(ILog != null)
					bw.Write(ILog.ToBytes());
				bw.Flush();
				
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Bejövő byte adat feldolgozása
		/// </summary>
		/// <param name="data">Bejövő byte vektor. Nem lehet null és beteltt feltételezi a teljes csomagot.</param>
		public void FromBytes(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if(data.Length < BaseSize)
				throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

			using(MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				// The type byte read here replaces LogTipus but does not change the ILog chosen in
				// the constructor.
				Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);
                // This adds to the current DTDatumIdo, so each call moves it forward again; with a
                // base of 10:00:00, SecOffset 5 and SecOffsetExt 60, the result is 10:01:05.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                if (ILog != null)
				{
					Packets.ReadFromReader(br, ILog);
				}
			}
		}

		/// <summary>
		/// With a payload, 9 is added to the payload and base sizes; without one, only BaseSize is
		/// returned.
		/// </summary>
		public int GetSizeForDatabase()
		{
			if(ILog != null)
				return ILog.GetSize() + BaseSize + 9;
			else
				return BaseSize;
		}
		
		public byte[] ToBytesForDatabase()
		{
			using (MemoryStream ms = new MemoryStream(GetSizeForDatabase()))
			{
				BinaryWriter bw = new BinaryWriter(ms);

				bw.Write(LogTipus);
				bw.Write(Sorszam);
				bw.Write(UDatumIdo.ToBytes());
				bw.Write(ILog.ToBytes());
				bw.Flush();
				
				return ms.GetBuffer();
			}
		}

		public void FromBytesForDatabase(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// The minimum length comes from the ILog currently set, so it is only BaseSize unless
			// a payload was assigned before this call.
			if(data.Length < GetSizeForDatabase())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using(MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				Packets.ReadFromReader(br, ref LogTipus);
				Packets.ReadFromReader(br, ref _sorszam);
				Packets.ReadFromReader(br, UDatumIdo);
				// Only type 20 gets a payload in this format; other types leave ILog as it was.
				if(LogTipus == 20)
				{
					ILog = new ZonaVezerloStatusBasePacket();
					Packets.ReadFromReader(br, ILog);
				}
			}
		}

    }
}
