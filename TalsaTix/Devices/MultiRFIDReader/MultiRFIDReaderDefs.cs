/*
 * Defines fixed binary layouts exchanged with the MultiRFIDReader device. Each class implements
 * IPacket: GetSize gives the byte length, and ToBytes writes the fields with a little-endian
 * BinaryWriter, in a fixed order, into a MemoryStream preset to that size. Only the extended
 * identification, status and reset packets can be read back with FromBytes; the others throw
 * NotSupportedException there. The guest, card and card-group tables wrap a capped list of
 * fixed-size entries behind a 3-byte header made of the table size and the entry count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Diagnostics.Contracts;
using TalsaTix;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
  #region Idezárt

  /// <summary>
  /// Wraps an IDPacket followed by 12 bytes of its own: MaxNaploIndex (2) + ParancsTablaRekordId
  /// (4) + four single bytes + MaxDataLength (2) = 12, which is BaseSize.
  /// </summary>
  public class IDExtendedPacket : IPacket
  {
    public const int BaseSize = 12;

    /// <summary>
    /// Created once in the constructor and filled in place by FromBytes; the property has no
    /// setter.
    /// </summary>
    IDPacket _idPacket;
    public IDPacket IDPacket { get { return _idPacket; } }

    ushort _maxNaploIndex;
    uint _parancsTablaRekordId;
    byte _dataCount;
    byte _modeCount;
    byte _structureCount;
    byte _structureParameterCount;
    ushort _maxDataLength;

    public IDExtendedPacket()
    {
      _idPacket = new IDPacket();
    }

    public ushort MaxNaploIndex { get { return _maxNaploIndex; } set { _maxNaploIndex = value; } }
    public uint ParancsTablaRekordId { get { return _parancsTablaRekordId; } set { _parancsTablaRekordId = value; } }
    public byte DataCount { get { return _dataCount; } set { _dataCount = value; } }
    public byte ModeCount { get { return _modeCount; } set { _modeCount = value; } }
    public byte StructureCount { get { return _structureCount; } set { _structureCount = value; } }
    public byte StructureParameterCount { get { return _structureParameterCount; } set { _structureParameterCount = value; } }
    public ushort MaxDataLength { get { return _maxDataLength; } set { _maxDataLength = value; } }

    public int GetSize()
    {
      return BaseSize + IDPacket.GetSize();
    }

    /// <summary>
    /// Same value as GetSize. The IDPacket length comes from the existing instance, not from the
    /// incoming bytes.
    /// </summary>
    public int GetSizeFromBytes()
    {
      return BaseSize + IDPacket.GetSize();
    }

    /// <summary>
    /// The nested IDPacket goes first, then the 12 own bytes. FromBytes reads in exactly this
    /// order, so any change in field order must be made in both methods.
    /// </summary>
    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);
        wr.Write(IDPacket.ToBytes());
        wr.Write(MaxNaploIndex);
        wr.Write(ParancsTablaRekordId);
        wr.Write(DataCount);
        wr.Write(ModeCount);
        wr.Write(StructureCount);
        wr.Write(StructureParameterCount);
        wr.Write(MaxDataLength);

        wr.Flush();
        // GetBuffer returns the stream's whole internal array. Because the capacity was preset to
        // GetSize, its length matches the written bytes when the writes fill that size exactly;
        // writing more would grow the array.
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      if (data == null)
        throw new ArgumentNullException("A 'data' értéke null.");

      // Only a lower bound is checked, so bytes past the expected length are ignored.
      if (data.Length < GetSizeFromBytes())
        throw new PacketException("A 'data' mérete túl kicsi.");
      using (MemoryStream ms = new MemoryStream(data))
      {
        BinaryReader br = new BinaryReader(ms);

        // The IDPacket is read through the same reader, so afterwards the stream stands where
        // MaxNaploIndex starts.
        Packets.ReadFromReader(br, _idPacket);
        Packets.ReadFromReader(br, ref _maxNaploIndex);
        Packets.ReadFromReader(br, ref _parancsTablaRekordId);
        Packets.ReadFromReader(br, ref _dataCount);
        Packets.ReadFromReader(br, ref _modeCount);
        Packets.ReadFromReader(br, ref _structureCount);
        Packets.ReadFromReader(br, ref _structureParameterCount);
        Packets.ReadFromReader(br, ref _maxDataLength);
      }
    }

  }

  /// <summary>
  /// A 34-byte header followed by a MultiRFIDReaderStatusBasePacket: 2+4+2+2 bytes, then six uints
  /// (24 bytes), makes 34. Size and BaseSize hold the same value.
  /// </summary>
  public class StatusPacket : IPacket
  {
    public const int Size = 34;    
    public const int BaseSize = 34;

    ushort _paramsVersion;
    uint _structureVersion;
    ushort _readIndex;
    ushort _writeIndex;
    uint _recordIndex;
    uint _fileIndex;
    uint _bentlevoTablaVerzio;
    uint _kartyaTablaVerzio;
    uint _kartyaCsoportTablaVerzio;
    uint _kartyaIndexTablaVerzio;

    public StatusPacket()
    {
      StatusBasePacket = new MultiRFIDReaderStatusBasePacket();
    }

    public ushort ParamsVersion { get { return _paramsVersion; } set { _paramsVersion = value; } }
    public uint StructureVersion { get { return _structureVersion; } set { _structureVersion = value; } }
    public ushort ReadIndex { get { return _readIndex; } set { _readIndex = value; } }
    public ushort WriteIndex { get { return _writeIndex; } set { _writeIndex = value; } }
    public uint RecordIndex { get { return _recordIndex; } set { _recordIndex = value; } }
    public uint FileIndex { get { return _fileIndex; } set { _fileIndex = value; } }
    public uint BentlevoTablaVerzio { get { return _bentlevoTablaVerzio; } set { _bentlevoTablaVerzio = value; } }
    public uint KartyaTablaVerzio { get { return _kartyaTablaVerzio; } set { _kartyaTablaVerzio = value; } }
    public uint KartyaCsoportTablaVerzio { get { return _kartyaCsoportTablaVerzio; } set { _kartyaCsoportTablaVerzio = value; } }
    public uint KartyaIndexTablaVerzio { get { return _kartyaIndexTablaVerzio; } set { _kartyaIndexTablaVerzio = value; } }
    /// <summary>
    /// The constructor sets a new instance. GetSize depends on it, and FromBytes fills it.
    /// </summary>
    public MultiRFIDReaderStatusBasePacket StatusBasePacket { get; set; }


    public int GetSize()
    {
      return BaseSize + StatusBasePacket.GetSize();
    }

    /// <summary>
    /// The minimum accepted length uses the size of the current StatusBasePacket, not a length read
    /// from the data.
    /// </summary>
    public int GetSizeFromBytes()
    {
      return BaseSize + StatusBasePacket.GetSize();
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(ParamsVersion);
        wr.Write(StructureVersion);
        wr.Write(ReadIndex);
        wr.Write(WriteIndex);
        wr.Write(RecordIndex);
        wr.Write(FileIndex);
        wr.Write(BentlevoTablaVerzio);
        wr.Write(KartyaTablaVerzio);
        wr.Write(KartyaCsoportTablaVerzio);
        wr.Write(KartyaIndexTablaVerzio); 
        // The nested status block comes after the 34 header bytes. This is the reverse of
        // IDExtendedPacket, where the nested packet comes first.
        wr.Write(StatusBasePacket.ToBytes());

        wr.Flush();
        return ms.GetBuffer();
      }
    }


    public void FromBytes(byte[] data)
    {
      int size = GetSizeFromBytes();
      if (data == null)
        throw new ArgumentNullException("A 'data' értéke null.");

      if (data.Length < size)
        throw new PacketException("A 'data' mérete túl kicsi.");

      using (MemoryStream ms = new MemoryStream(data))
      {
        BinaryReader br = new BinaryReader(ms);

        Packets.ReadFromReader(br, ref _paramsVersion);
        Packets.ReadFromReader(br, ref _structureVersion);
        Packets.ReadFromReader(br, ref _readIndex);
        Packets.ReadFromReader(br, ref _writeIndex);
        Packets.ReadFromReader(br, ref _recordIndex);
        Packets.ReadFromReader(br, ref _fileIndex);
        Packets.ReadFromReader(br, ref _bentlevoTablaVerzio);
        Packets.ReadFromReader(br, ref _kartyaTablaVerzio);
        Packets.ReadFromReader(br, ref _kartyaCsoportTablaVerzio);
        Packets.ReadFromReader(br, ref _kartyaIndexTablaVerzio);

        // Everything past the 34 header bytes goes to the nested packet: for a 50-byte reply,
        // data.Length - Size = 16 bytes are passed on.
        StatusBasePacket.FromBytes(br.ReadBytes(data.Length - Size));
      }
    }   
  }

  /// <summary>
  /// BaseSize 10 counts the 6 bytes requested for the marker text plus the 4-byte RecordId.
  /// </summary>
  public class ResetPacket : IPacket
  {
    public const int BaseSize = 10;

    byte[] _reset;
    string _resetString;
    uint _recordId;

    

    /// <summary>
    /// ResetString only feeds the Reset bytes here and is not written itself. Changing it later
    /// leaves Reset unchanged.
    /// </summary>
    public ResetPacket(uint rekordID)
    {
      RecordId = rekordID;
      ResetString = "RESET";
      Reset = Packets.GetBytesFromString(ResetString, 6);

    }

    public byte[] Reset { get { return _reset; } set { _reset = value; } }
	public string ResetString { get { return _resetString; } set { _resetString = value; } }
	public uint RecordId { get { return _recordId; } set { _recordId = value; } }

    public int GetSize()
    {
      return BaseSize;
    }

    public int GetSizeFromBytes()
    {
      return BaseSize;
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);
        wr.Write(Reset);
        wr.Write(RecordId);
        wr.Flush();
        return ms.GetBuffer();
      }
    }


    /// <summary>
    /// Reads back into _reset and _recordId in write order; ResetString is not updated from the
    /// bytes.
    /// </summary>
    public void FromBytes(byte[] data)
    {
      if (data == null)
        throw new ArgumentNullException("A 'data' értéke null.");

      if (data.Length < GetSizeFromBytes())
        throw new PacketException("A 'data' mérete túl kicsi.");

      using (MemoryStream ms = new MemoryStream(data))
      {
        BinaryReader br = new BinaryReader(ms);
        Packets.ReadFromReader(br,ref _reset);
        Packets.ReadFromReader(br,ref _recordId);       
      }
    }   
  }

  /// <summary>
  /// Send-only 20-byte packet: 8 bytes requested for the marker text, then RecordId, RecordIndex
  /// and FileIndex as uints (8 + 3·4 = 20).
  /// </summary>
  public class PacketGyariAllapotWithFileId : IPacket
  {
    public const int SIZE = 20;

    byte[] _default;
    uint _recordId;
    uint _recordIndex;
    uint _fileIndex;

    /// <summary>
    /// The parameter order (rekordId, recordIndex, fileId) matches the order in which ToBytes
    /// writes the values after the marker.
    /// </summary>
    public PacketGyariAllapotWithFileId(uint rekordId, uint recordIndex, uint fileId)
    {
      RecordId = rekordId;
      _default = Packets.GetBytesFromString("DEFAULT", 8);
      RecordIndex = recordIndex;
      FileIndex = fileId;
    }

    public byte[] Default { get { return _default; } set { _default = value; } }
    public uint RecordId { get { return _recordId; } set { _recordId = value; } }
    public uint RecordIndex { get { return _recordIndex; } set { _recordIndex = value; } }
    public uint FileIndex { get { return _fileIndex; } set { _fileIndex = value; } }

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
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);
        wr.Write(_default);
        wr.Write(_recordId);
        wr.Write(_recordIndex);
        wr.Write(_fileIndex);

        wr.Flush();
        return ms.GetBuffer();
      }
    }


    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }

  }

  /// <summary>
  /// Send-only 13-byte packet: 5 marker bytes, then RecordIndex and FileIndex (5 + 4 + 4 = 13).
  /// </summary>
  public class PacketInicWithFileId : IPacket
  {
    public const int SIZE = 13;

    byte[] _inic;
    uint _recordIndex;
    uint _fileIndex;

    /// <summary>
    /// The argument order differs from the byte order: fileIndex comes first here but is written
    /// after RecordIndex.
    /// </summary>
    public PacketInicWithFileId(uint fileIndex, uint rekordIndex)
    {
      _inic = Packets.GetBytesFromString("INIC", 5);

      _fileIndex = fileIndex;
      _recordIndex = rekordIndex;
    }

    public byte[] Inic { get { return _inic; } set { _inic = value; } }
    public uint RecordIndex { get { return _recordIndex; } set { _recordIndex = value; } }
    public uint FileIndex { get { return _fileIndex; } set { _fileIndex = value; } }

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
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);
        wr.Write(_inic);
        wr.Write(_recordIndex);
        wr.Write(_fileIndex);

        wr.Flush();
        return ms.GetBuffer();
      }
    }


    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }

  }



  /// <summary>
  /// Send-only list of up to 14 PacketBentlevo entries after TableSize (2 bytes) and the entry
  /// count (1 byte). At the cap the payload is 3 + 14·16 = 227 bytes.
  /// </summary>
  public class PacketBentlevoTabla : IPacket
  {
    public const int BASE_SIZE = 3;
    public const int MAX_BENTLEVO_COUNT = 14;
    ushort _tableSize;

    List<PacketBentlevo> _vendegek;

    public PacketBentlevoTabla()
    {
      _vendegek = new List<PacketBentlevo>();
    }

    /// <summary>
    /// TableSize is written exactly as it is set and does not depend on Darabszam; nothing in this
    /// class sets it.
    /// </summary>
    public ushort TableSize { get { return _tableSize; } set { _tableSize = value; } }
    /// <summary>
    /// Taken from the list count. The byte cast cannot wrap, because the cap keeps the count at 14
    /// or below.
    /// </summary>
    public byte Darabszam { get { return (byte)_vendegek.Count; } }

    public void AddVendeg(ushort index, uint verzio, uint belepesi_ido, ushort kartya_id, uint osszeg)
    {
      AddVendeg(new PacketBentlevo(index, verzio, belepesi_ido, kartya_id, osszeg));
    }

    public void AddVendeg(PacketBentlevo vendeg)
    {
      // Entries past MAX_BENTLEVO_COUNT are dropped without any signal. Darabszam shows how many
      // were kept.
      if (_vendegek.Count >= MAX_BENTLEVO_COUNT)
        return;
      _vendegek.Add(vendeg);
    }

    /// <summary>
    /// Each column is parsed from its text, so a DBNull cell or a value out of range throws, for
    /// example an id above 65535 for the ushort. The belepesi_azonosito column becomes the third
    /// PacketBentlevo argument.
    /// </summary>
    public void AddVendeg(DataRow row)
    {
      ushort index = ushort.Parse(row["id"].ToString());
      uint verzio = uint.Parse(row["verzio"].ToString());
      uint belepesi_ido = uint.Parse(row["belepesi_azonosito"].ToString());
      ushort kartya_id = ushort.Parse(row["kartya_id"].ToString());
      uint osszeg = uint.Parse(row["osszeg"].ToString());

      AddVendeg(index, verzio, belepesi_ido, kartya_id, osszeg);
    }
    

    public int GetSize()
    {
      // A throwaway PacketBentlevo is used only for its fixed 16-byte size; for example, 5 guests
      // give 3 + 5·16 = 83 bytes.
      return BASE_SIZE + (Darabszam * new PacketBentlevo().GetSize());
    }

    public int GetSizeFromBytes()
    {
      return BASE_SIZE +  (Darabszam * new PacketBentlevo().GetSizeFromBytes());
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        // The header holds TableSize and then the count, which matches BASE_SIZE = 2 + 1.
        wr.Write(TableSize);
        wr.Write(Darabszam);

        foreach (var vendeg in _vendegek)
        {
          wr.Write(vendeg.ToBytes());
        }
        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }

  }

  /// <summary>
  /// One 16-byte guest entry: Index (2), Verzio (4), BelepesiAzonosito (4), KartyaId (2), Osszeg
  /// (4). The fields are set only through the constructor.
  /// </summary>
  public class PacketBentlevo : IPacket
  {
    public const int SIZE = 16;

    ushort _Index;
    uint _Verzio;
    uint _belepesiAzonosito;
    ushort _kartyaId;
    uint _osszeg;

    public PacketBentlevo()
    {
    }

    public PacketBentlevo(ushort index, uint verzio, uint belepesiAzonosito, ushort kartyaId, uint osszeg)
    {
      _Index = index;
      _Verzio = verzio;
      _belepesiAzonosito = belepesiAzonosito;
      _kartyaId = kartyaId;
      _osszeg = osszeg;
    }



    public ushort Index { get { return _Index; } }
    public uint Verzio { get { return _Verzio; } }
    public uint BelepesiAzonosito { get { return _belepesiAzonosito; } }
    public ushort KartyaId { get { return _kartyaId; } }
    public uint Osszeg { get { return _osszeg; } }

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
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(_Index);
        wr.Write(_Verzio);
        wr.Write(_belepesiAzonosito);
        wr.Write(_kartyaId);
        wr.Write(_osszeg);

        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Send-only card table with the same 3-byte header as the guest table, capped at 13 entries of
  /// 16 bytes, so at most 3 + 13·16 = 211 bytes.
  /// </summary>
  public class PacketKartyaTabla : IPacket
  {
    public const int MAX_KARTYA_DARAB = 13; // KARTYA_TABLA_DARAB_MAX 13
    public const int BASE_SIZE = 3;
    ushort _tableSize;

    List<PacketKartya> _kartyak;

    public PacketKartyaTabla()
    {
      _kartyak = new List<PacketKartya>();
    }

    public ushort TableSize { get { return _tableSize; } set { _tableSize = value; } }
    public byte Darabszam { get { return (byte)_kartyak.Count; } }
    
    public void AddCard(UInt16 id, UInt32 verzio, UInt64 kartyaSzam, UInt32 kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
    {
      AddCard(new PacketKartya(id,verzio,kartyaSzam,kartyaSzabvany,kartyaCsoportId,jog, deleted));
    }

    /// <summary>
    /// Cards past the cap of 13 are ignored without any signal, as in the guest table.
    /// </summary>
    public void AddCard(PacketKartya card)
    {
      if (_kartyak.Count >= MAX_KARTYA_DARAB)
        return;

      _kartyak.Add(card);
    }

    public void AddCard(DataRow row)
    {
      ushort id = ushort.Parse(row["id"].ToString());
      uint verzio = uint.Parse(row["verzio"].ToString());
      // The number is parsed as a signed Int64 and then reinterpreted as ulong, so a negative
      // value becomes a very large unsigned one (-1 becomes 18446744073709551615).
      ulong kartyaszam = (ulong) Int64.Parse(row["szam"].ToString());

      // A missing standard defaults to 0. The other columns have no DBNull check and throw on
      // empty text.
      uint kartyaSzabvany = 0;
      if ((row["szabvany"] is DBNull) == false)
       kartyaSzabvany = uint.Parse(row["szabvany"].ToString());

      byte kartyaCsoportId = byte.Parse(row["kartya_csoport_id"].ToString());
      byte jog = byte.Parse(row["jog"].ToString());
      // Column d becomes the deleted flag; any value above 0 makes PacketKartya write jog as 0.
      int deleted = int.Parse(row["d"].ToString());

      AddCard(id, verzio, kartyaszam, kartyaSzabvany, kartyaCsoportId, jog, deleted);
    }
    /// <summary>
    /// Returns the highest Verzio among the cards actually kept, not those dropped by the cap. An
    /// empty table returns 0.
    /// </summary>
    public UInt32 GetMaxVerzio()
    {
       uint maxVerzio = 0;
       foreach (PacketKartya pk in _kartyak)
       {
         if (pk.Verzio > maxVerzio) maxVerzio = pk.Verzio;
       }
       return maxVerzio;
    }
    



    public int GetSize()
    {
      return BASE_SIZE + (Darabszam * new PacketKartya().GetSize());
    }

    public int GetSizeFromBytes()
    {
      return BASE_SIZE + (Darabszam * new PacketKartya().GetSizeFromBytes());
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(TableSize);
        wr.Write(Darabszam);

        foreach (var kartya in _kartyak)
        {
          wr.Write(kartya.ToBytes());
        }
        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }

  }

  /// <summary>
  /// One 16-byte card entry: Index (2), Verzio (4), combined number and standard (8), group id (1),
  /// jog (1).
  /// </summary>
  public class PacketKartya : IPacket
  {
    public const int BASE_SIZE = 16;

    UInt16 _index;
    UInt32 _verzio;
    UInt64 _kartyaSzam;
    byte _KartyaCsoportId;
    byte _jog;

    public PacketKartya()
    {
    }

    /// <summary>
    /// The standard parameter is not stored on its own; it is folded into the top byte of
    /// _kartyaSzam.
    /// </summary>
    public PacketKartya(UInt16 id,UInt32 verzio,UInt64 kartyaSzam,UInt32 kartyaSzabvany,byte kartyaCsoportId,byte jog, int deleted)
    {
      _index = id;
      _verzio = verzio;
      _kartyaSzam = GetSzamEsTipus(kartyaSzam, kartyaSzabvany);
      _KartyaCsoportId = kartyaCsoportId;
      _jog = jog;
      // A deleted card keeps its entry but is written with jog 0.
      if (deleted > 0) _jog = 0;
    }

    public ushort Index { get { return _index; } }
    public uint Verzio { get { return _verzio; } set { _verzio = value; } }
    public ulong KartyaSzam { get { return _kartyaSzam; } }
    public byte KartyaCsoport { get { return _KartyaCsoportId; } }
    public byte Jog { get { return _jog; } }

    /// <summary>
    /// Moves the standard into bits 56–63 by multiplying with 2^56, then adds the number: standard
    /// 2 and number 0x1234 give 0x0200000000001234. The two stay apart only if the number fits in
    /// 56 bits and the standard in 8. A larger standard wraps around in the ulong multiplication,
    /// and a number with high bits set adds into the standard byte.
    /// </summary>
    public ulong GetSzamEsTipus(ulong szam, UInt32 szabvany)
    {
      ulong result = szabvany;
      result *= (ulong)Math.Pow(2, 56);
      return result + szam;
    }


    public int GetSize()
    {
      return BASE_SIZE;
    }

    public int GetSizeFromBytes()
    {
      return BASE_SIZE;
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(_index);
        wr.Write(_verzio);
        wr.Write(_kartyaSzam);
        wr.Write(_KartyaCsoportId);
        wr.Write(_jog);

        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Send-only card-group table with the same 3-byte header, holding up to 17 entries of 13 bytes,
  /// so at most 3 + 17·13 = 224 bytes.
  /// </summary>
  public class PacketKartyaCsoportTabla : IPacket
  {
    public const int MAX_KARTYA_CSOPORT_DARAB = 17; // KARTYA_CSOPORT_TABLA_DARAB_MAX = 17
    public const int BASE_SIZE = 3;
    ushort _tableSize;

    List<PacketKartyaCsoport> _kartyaCsoportok;

    public PacketKartyaCsoportTabla()
    {
      _kartyaCsoportok = new List<PacketKartyaCsoport>();
    }

    public ushort TableSize { get { return _tableSize; } set { _tableSize = value; } }
    public byte Darabszam { get { return (byte)_kartyaCsoportok.Count; } }

    public void AddKartyaCsoport(UInt16 id, UInt32 verzio, UInt32 dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
    {
      AddKartyaCsoport(new PacketKartyaCsoport (id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg));
    }

    public void AddKartyaCsoport(PacketKartyaCsoport kartyaCsoport)
    {
      // Groups past the cap of 17 are ignored without any signal.
      if (_kartyaCsoportok.Count  >= MAX_KARTYA_CSOPORT_DARAB)
        return;

      _kartyaCsoportok.Add(kartyaCsoport);
    }

    /// <summary>
    /// Columns are parsed from their text. NYITAS and ZARAS must fit in a byte (0–255), or
    /// byte.Parse throws. dij is passed before kartya_tipus_id to match the constructor's parameter
    /// order.
    /// </summary>
    public void AddKartyaCsoport(DataRow row)
    {
      ushort id = ushort.Parse(row["id"].ToString());
      uint verzio = uint.Parse(row["verzio"].ToString());
      byte kartyatipus_id = byte.Parse(row["kartya_tipus_id"].ToString());
      uint dij = uint.Parse(row["dij"].ToString());
      byte nyitvatartasKezdet = byte.Parse(row["NYITAS"].ToString());
      byte nyitvatartasVeg = byte.Parse(row["ZARAS"].ToString());

      AddKartyaCsoport(id, verzio, dij, kartyatipus_id, nyitvatartasKezdet, nyitvatartasVeg);
    }

    public int GetSize()
    {
      return BASE_SIZE + (Darabszam * new PacketKartyaCsoport().GetSize());
    }

    public int GetSizeFromBytes()
    {
      return BASE_SIZE + (Darabszam * new PacketKartyaCsoport().GetSizeFromBytes());
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(TableSize);
        wr.Write(Darabszam);

        foreach (var kartyaCsoport in _kartyaCsoportok)
        {
          wr.Write(kartyaCsoport.ToBytes());
        }
        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }

  }

  /// <summary>
  /// One 13-byte group entry: Index (2), Verzio (4), KartyaTipus (1), Dij (4), NyitvatartasKezdet
  /// (1), NyitvatartasVeg (1).
  /// </summary>
  public class PacketKartyaCsoport : IPacket
  {
    public const int BASE_SIZE = 13;

    UInt16 _index;
    UInt32 _verzio;
    byte _kartyaTipusId;
    UInt32 _dij;
    byte _nyitvatartasKezdet;
    byte _nyitvatartasVeg;

    public PacketKartyaCsoport()
    {
    }

    public PacketKartyaCsoport(UInt16 id, UInt32 verzio, UInt32 dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
    {
      _index = id;
      _verzio = verzio;
      _dij = dij;
      _kartyaTipusId = kartyaTipusId;
      _nyitvatartasKezdet = nyitvatartasKezdet;
      _nyitvatartasVeg = nyitvatartasVeg;
    }

    public UInt16 Index { get { return _index; } }
    public UInt32 Verzio { get { return _verzio; } set { _verzio = value; } }
    public byte KartyaTipus { get { return  _kartyaTipusId; } }
    public UInt32 Dij { get { return _dij; } }
    public byte NyitvatartasKezdet { get { return _nyitvatartasKezdet; } }
    public byte NyitvatartasVeg { get { return _nyitvatartasVeg; } }

    public int GetSize()
    {
      return BASE_SIZE;
    }

    public int GetSizeFromBytes()
    {
      return BASE_SIZE;
    }

    public byte[] ToBytes()
    {
      using (MemoryStream ms = new MemoryStream(GetSize()))
      {
        BinaryWriter wr = new BinaryWriter(ms);

        wr.Write(_index);
        wr.Write(_verzio);
        // The write order differs from the constructor's parameter order: KartyaTipus is written
        // before Dij, even though dij is the earlier argument.
        wr.Write(_kartyaTipusId);
        wr.Write(_dij);
        wr.Write(_nyitvatartasKezdet);
        wr.Write(_nyitvatartasVeg);

        wr.Flush();
        return ms.GetBuffer();
      }
    }

    public void FromBytes(byte[] data)
    {
      throw new NotSupportedException();
    }
  }
  #endregion
}
