namespace TalsaTix.Devices.GsmAtjelzo
{
	using System;
	using TalsaTix.Communications;
	using System.IO;

	/// <summary>
	/// Szerver -> Gateway válasz csomag, ami kiegészíti az idézés alapcsomagot és megadja a konfigurációs paraméterek változási számát.
	/// </summary>
	public class PacketIDExtended : IDPacketNew, IPacket
	{
		/// <summary>
		/// Bytes added after the base packet: 2 for MaxNaploIndex and 4 for ParancsTablaRekordId.
		/// </summary>
		private const int Size = 6;

		/// <summary>
		/// A tabletnek a max napló index mutatója ( mitől lettről olvasni... )
		/// </summary>
		public UInt16 MaxNaploIndex;

		public uint ParancsTablaRekordId;

		public PacketIDExtended()
			: base()
		{

		}

		#region IPacket Members

		byte[] IPacket.ToBytes()
		{
			return ToBytes();
		}

		void IPacket.FromBytes(byte[] data)
		{
			FromBytes(data);
		}

		#endregion

		#region IPacket Members

		public int GetSize()
		{
			// A fixed 28 bytes: the base packet plus the 6 extra bytes.
			return 28;
		}

		public int GetSizeFromBytes()
		{
			return 28;
		}

		public byte[] ToBytes()
		{
			throw new NotImplementedException();
		}

		#endregion

		public override string ToString()
		{
			return base.ToString() + string.Format(" MaxNaploIndex:{0}, ParancsTablaRekordId:{1}", MaxNaploIndex, ParancsTablaRekordId);
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			// The base is given its own copy. The extra fields are then read after skipping
			// base.GetSize() bytes, so the base size must be fixed.
			base.FromBytes((byte[])data.Clone());

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);
				tReader.ReadBytes(base.GetSize());

				tReader.ReadFromReader(ref MaxNaploIndex);
				tReader.ReadFromReader(ref ParancsTablaRekordId);
			}
		}

	}

	/// <summary>
	/// Szkrver -> Gateway válasz csomag, ami kiegészíti az idézés alapcsomagot és megadja az aktuális állapot csomagot is.
	/// </summary>
	public class PacketStatusExtended : IPacket
	{
		/// <summary>
		/// 10 bytes come first: ParamsVersion (2), WriteFileIndex (4) and ReadFileIndex (4). The
		/// status body follows.
		/// </summary>
		public int Size = 10 + LogEventStatusGSMAtjelzo.Size;

		/// <summary>
		/// A konfigurációs paraméterek számláló ( változási )
		/// </summary>
		public ushort ParamsVersion;

		/// <summary>
		/// Ez nem jó!!! Normális esetben a írás index!
		/// A logban aktuálisan foglalt fileok száma (most van 18 file) - ez alapján eldönthető a gateway indulásánál, hogy kell-e olvasni
		/// </summary>
		public uint WriteFileIndex;

		/// <summary>
		/// Az olvasási index, ebből látszik, hogy a gateway az első indulásánál, ezelőtt lévő adatokat meg kell-e küldje vagy sem
		/// </summary>
		public uint ReadFileIndex;

		/// <summary>
		/// Ez itt nem igazán jó, ez a logos status csomag, amivel nem volt tisztázott, hogy miként fog működni az ügyfélprogram
		/// </summary>
		private LogEventStatusGSMAtjelzo _GSMAtjelzoFullStatusPacket;

		public LogEventStatusGSMAtjelzo GSMAtjelzoFullStatusPacket
		{
			get { return _GSMAtjelzoFullStatusPacket; }
			set { _GSMAtjelzoFullStatusPacket = value; }
		}

		public PacketStatusExtended()
		{
			GSMAtjelzoFullStatusPacket = new LogEventStatusGSMAtjelzo();
		}

		#region IPacket Members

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
			throw new NotImplementedException();
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);

				tReader.ReadFromReader(ref ParamsVersion);
				tReader.ReadFromReader(ref WriteFileIndex);
				tReader.ReadFromReader(ref ReadFileIndex);

				// All remaining bytes go to the status body, including any beyond its own size.
				_GSMAtjelzoFullStatusPacket.FromBytes(tReader.ReadBytes(data.Length - 10));
			}
		}

		#endregion
	}

	/// <summary>
	/// Szerver -> Gateway kérés csomag, ami kiegészíti az idézés alapcsomagot, közvetlenül a reset után.
	/// </summary>
	public class PacketReset : IPacket
	{
		/// <summary>
		/// A 6-byte "RESET" field followed by a 4-byte record id.
		/// </summary>
		public const int Size = 6 + 4;

		public byte[] Reset;

		public uint RecordId;

		public PacketReset(uint RecordId)
		{
			this.RecordId = RecordId;

			// The text is padded or cut to a fixed 6 bytes so that RecordId always starts at
			// offset 6.
			this.Reset = Packets.GetBytesFromString("RESET", 6);
		}

		#region IPacket Members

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
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Reset);

				writer.Write(this.RecordId);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			throw new NotImplementedException();
		}

		#endregion

	}

	/// <summary>
	/// Szerver -> Gateway kérés csomag, ami visszaállítja a tablet összes paraméterét alapállapotúra, a "Default.def" fileban szereplő értékekre.
	/// </summary>
	public class PacketDefault : IPacket
	{
		/// <summary>
		/// An 8-byte "DEFAULT" field, then RecordId (4) and FileIndex (4).
		/// </summary>
		public const int Size = 16;

		public byte[] Default;

		public uint RecordId;

		public uint FileIndex;

		public PacketDefault(uint recordId, uint fileIndex)
		{
			this.Default = Packets.GetBytesFromString("DEFAULT", 8);

			this.RecordId = recordId;

			this.FileIndex = fileIndex;
		}

		public int GetSize()
		{
			return PacketDefault.Size;
		}

		public int GetSizeFromBytes()
		{
			return PacketDefault.Size;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Default);

				writer.Write(this.RecordId);

				writer.Write(this.FileIndex);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			throw new NotImplementedException();
		}

	}

	/// <summary>
	/// Szerver -> Gateway kérés csomag, ami inicializálja a tablet paramétereit.
	/// </summary>
	public class PacketInic : IPacket
	{
		/// <summary>
		/// A 5-byte "INIC" field, then RecordId (4) and FileIndex (4).
		/// </summary>
		public const int Size = 13;

		public byte[] Inic;

		public uint RecordId;

		public uint FileIndex;

		public PacketInic(uint recordId, uint fileIndex)
		{
			this.Inic = Packets.GetBytesFromString("INIC", 5);

			this.RecordId = recordId;

			this.FileIndex = fileIndex;
		}

		public int GetSize()
		{
			return PacketInic.Size;
		}

		public int GetSizeFromBytes()
		{
			return PacketInic.Size;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Inic);

				writer.Write(this.RecordId);

				writer.Write(this.FileIndex);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			throw new NotImplementedException();
		}

	}

	/// <summary>
	/// Szerver -> Gateway válasz csomag, ami olvasásra lévő naploadatokat helyez el.
	/// </summary>
	public class PacketLogRead : IPacket
	{
		/// <summary>
		/// Error (1 byte) plus WriteIndex (4). FileAdat is extra and not counted in Size.
		/// </summary>
		public const int Size = 5;

		/// <summary>
		/// Ha hiba történt a naplók logbol tablet vagy tablet logbol szerver másolásánál azt jelzi
		/// </summary>
		public byte Error;

		/// <summary>
		/// Ebből látszik, hogy hány db file van a logban (18, vagy ami éppen van). Ezt kell a tableteken mintául venni, 
		/// hogy mikor írjelnak felül a logba adatokat... Ha elér ennyi fájlt, akkor írjelnak felül a legrégibb adatokat tartalmazó fileok. (ReadIndex)
		/// </summary>
		public uint WriteIndex;




		/// <summary>
		/// FileAdat nélkül
		/// </summary>
		public byte[] Adat;

		/// <summary>
		/// csak a motherboard 4 db logfile-ját tartalmazza egy-egy 40 db logesemény kliknyi ( naplókiolvasás, conf módból, itt 4db.-os csomagokban,
		/// ha nincs log beolvasás, akkor nincs ilyen csomag...
		/// </summary>
		public byte[] FileAdat;

		public PacketLogRead()
		{
		}

		#region IPacket Members

		public int GetSize()
		{
			return Size;
		}

		public int GetSizeFromBytes()
		{
			return Size;
		}

		/// <summary>
		/// Writes only Error and WriteIndex. FileAdat is not sent.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Error);
				writer.Write(this.WriteIndex);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			this.Adat = data;

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);

				tReader.ReadFromReader(ref this.Error);
				tReader.ReadFromReader(ref this.WriteIndex);

				// Everything after the first 5 bytes is file data. It can be empty.
				this.FileAdat = tReader.ReadBytes(data.Length - 5);
			}
		}

		#endregion

	}

	/// <summary>
	/// Szkerver -> Gateway válasz csomag, ami kiegészíti az idézés alapcsomagot.
	/// Tartalmazza a szerver oldalról származó akutális UTC időt. Ezt a csomagot visszaolvasva a gateway belőle tudja beállítani az 
	/// idejét ( arra kerül a naplóbejegyzésbe ) is, ha a napló aktuális hibás dátumot tartalmazna. Erre csak azért van szükség, 
	/// hogy a tablet akkor se írjon hibás idejű naplóbejegyzést, ha a gateway késett volna az idejének beállításával.
	/// </summary>
	public class PacketDateTime : PacketOraPontositoSzerver
	{
		public PacketDateTime(DateTime date)
			: base(date)
		{
		}


	}

	/// <summary>
	/// Szerver -> Gateway kérés csomag, ami kiegészíti az idézés alapcsomagot. 
	/// Segítségével tudja beállítani a tablet 1-1 paraméterüket. Példa; 
	/// ha a felhasználó belép a gateway karbantartó menübe és ott változtat egy adtok a tablet szerveren idézés funckiója segítségével, 
	/// akkor ez a csomag eljut a szerverhez, amelyik ezt átadja a tabletnek.
	/// </summary>
	public class PacketParamSet : IPacket
	{
		/// <summary>
		/// The 2-byte index. The parameter bytes follow with no length prefix, so the receiver must
		/// know each parameter's size.
		/// </summary>
		public const int Size = 2;

		public ushort Index;

		public byte[] Data;

		public PacketParamSet()
		{
			this.Data = new byte[0];
		}

		public PacketParamSet(UInt16 index, byte[] data)
		{
			Index = index;
			// The data is copied so later changes to the caller's array do not change the packet.
			// Passing null throws here.
			Data = (byte[])data.Clone();
		}

		#region IPacket Members

		public int GetSize()
		{
			return Size + Data.Length;
		}

		public int GetSizeFromBytes()
		{
			return Size + Data.Length;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Index);

				writer.Write(this.Data);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			throw new NotImplementedException();
		}

		#endregion

	}


	/// <summary>
	/// Szerver -> Gateway válasz csomag, ami kiegészíti az idézés alapcsomagot.
	/// Indíthatnak vele ki GSM itt nem GPS. Rele az indexel a payload adja meg mennyi időig legyen bekapcsolva a relé.
	/// </summary>
	public class PacketControl : IPacket
	{
		/// <summary>
		/// Index (1 byte) plus Time (4 bytes, little-endian as BinaryWriter writes it).
		/// </summary>
		public const int Size = 5;

		public byte Index;

		public uint Time;

		public PacketControl()
		{
		}

		public PacketControl(byte index, uint time)
		{
			Index = index;
			Time = time;
		}


		#region IPacket Members

		public int GetSize()
		{
			return
				Size;
		}

		public int GetSizeFromBytes()
		{
			return
				Size;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.Index);

				writer.Write(this.Time);

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			throw new NotImplementedException();
		}

		#endregion

	}

	/// <summary>
	/// Ping csomag, Szerver - Gateway funciója, mely csak megerősíti a működését, mivel ettől bármilyen küldés történik.
	/// </summary>
	public class PacketPing : IPacket
	{
		public byte[] Data;

		public PacketPing()
		{
			this.Data = new byte[0];
		}

		/// <summary>
		/// Passing null throws in FromBytes when the array is cloned.
		/// </summary>
		public PacketPing(byte[] d)
		{
			FromBytes(d);
		}

		#region IPacket Members

		public int GetSize()
		{
			return Data.Length;
		}

		public int GetSizeFromBytes()
		{
			return Data.Length;
		}

		public byte[] ToBytes()
		{
			// Returns a copy so callers cannot change Data through the result.
			return (byte[])Data.Clone();
		}

		public void FromBytes(byte[] data)
		{
			Data = (byte[])data.Clone();
		}

		#endregion
	}

	/// <summary>
	/// Szerver -> Gateway válasz csomag, ami kiegészíti egy kizárólagos csomag(aktuálist státusz csomag) és hozzárendeli az aktuális verziószámát 
	/// a gateway tableten lévő konfigurációs paraméterek számlálójának.
	/// Ezt akkor használjuk amikor a tabletnek frissítenie kell magnak a a logot és a státuszt. Két esetben fordul elő. Csak akkor, amikor változott a szerveren a konfiruációs változók száma, 
	/// ilyenkor a status PacketReadLog(max 4db. logal) mellet visszaérkezik!!!
	/// </summary>
	public class PacketAsyncParamsChanged : IPacket
	{
		public const int Size = 2;

		/// <summary>
		/// A legutolsó konfigurációs paraméter verziószáma, ami gateway tableten változott.
		/// </summary>
		public ushort Verzio;



		public PacketAsyncParamsChanged()
		{
		}

		#region IPacket Members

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
			throw new NotImplementedException();
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);
				tReader.ReadFromReader(ref Verzio);
			}
		}

		#endregion
	}

	/// <summary>
	/// Szerver -> Gateway válasz csomag, ami kiegészíti egy kizárólagos csomag(aktuálist státusz csomag) és hozzárendeli az aktuális log fileindexet 
	/// a tableten lévő konfigurációs paraméterek számlálójának.
	/// Ezt akkor használjuk amikor a tabletnek frissítenie kell magnak a a logot és a státuszt. Két esetben fordul elő. Csak akkor, amikor logolni kell, 
	/// mert a szerveren a logírási indexnél magasabb logbejegyzés érkezett, azaz a tabletnek be kell olvasnia magának a logot az írási index alapján!!!
	/// ( mehet akár írási/olvásási index ) alapján....
	/// </summary>
	public class PacketAsyncIndexChanged : IPacket
	{
		public const int Size = 4;

		public UInt32 WriteIndex;



		public PacketAsyncIndexChanged()
		{
		}

		#region IPacket Members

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
			throw new NotImplementedException();
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);

				tReader.ReadFromReader(ref WriteIndex);
			}
		}

		#endregion
	}
}
