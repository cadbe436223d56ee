/*
 * Holds a status record made of a fixed header and a nested display status packet. The header
 * carries a length, read and write file indexes, two further counters and a MicroDateTime
 * timestamp, and the nested packet carries the variable part. The record can be built from a
 * StatusExtendedPacket, copied through Refresh, or written to and read from a little-endian byte
 * image in which the header comes first and the nested packet fills every byte after it.
 */
namespace TalsaTix.Devices.Kullancs3NS {
  using Communications;
  using static Communications.Packets;
  using System;
  using System.IO;

  public class Kullancs3NSAllapotPacket :AAllapotPacket {
    /// <summary>
    /// Size of the header that sits in front of the nested packet. FromBytes hands every byte past
    /// this offset to StatusBasePacket, so Length, the four uints (18 bytes) and the DatumIdo bytes
    /// must add up to exactly this value.
    /// </summary>
    public const int BaseSize = 24;
    private ushort _length;
    private uint _readIndex;
    private uint _writeIndex;
    private uint _szinkronizalatlanNaplokSzama;
    private uint _ciklusIdo;
    private MicroDateTime _datumIdo;

    public Kullancs3NSAllapotPacket() {
      StatusBasePacket = new Kullancs3NSDisplayStatusBasePacket();
      _datumIdo = new MicroDateTime();
      DTDatumIdo = _datumIdo.ToDateTime();
      _length = BaseSize;
    }

    /// <summary>
    /// Only the two file indexes and the nested status are taken from sp; the two counters stay 0
    /// and the timestamp starts as a fresh MicroDateTime.
    /// </summary>
    public Kullancs3NSAllapotPacket(StatusExtendedPacket sp) {
      _length = BaseSize;
      _datumIdo = new MicroDateTime();
      DTDatumIdo = _datumIdo.ToDateTime();
      _readIndex = sp.StatusPacket.ReadFileIndex;
      _writeIndex = sp.StatusPacket.WriteFileIndex;
      StatusBasePacket = new Kullancs3NSDisplayStatusBasePacket(sp.Kullancs3NSFullStatusPacket);
    }

    public ushort Length {
      get { return _length; }
      set {
        if (_length != value) {
          _length = value;
          OnPropertyChanged("Length");
        }
      }
    }

    public uint ReadIndex {
      get { return _readIndex; }
      set {
        if (_readIndex != value) {
          _readIndex = value;
          OnPropertyChanged("ReadIndex");
        }
      }
    }

    public uint WriteIndex {
      get { return _writeIndex; }
      set {
        if (_writeIndex != value) {
          _writeIndex = value;
          OnPropertyChanged("WriteIndex");
        }
      }
    }

    public uint SzinkronizalatlanNaplokSzama {
      get { return _szinkronizalatlanNaplokSzama; }
      set {
        if (_szinkronizalatlanNaplokSzama != value) {
          _szinkronizalatlanNaplokSzama = value;
          OnPropertyChanged("SzinkronizalatlanNaplokSzama");
        }
      }
    }

    public uint CiklusIdo {
      get { return _ciklusIdo; }
      set {
        if (_ciklusIdo != value) {
          _ciklusIdo = value;
          OnPropertyChanged("CiklusIdo");
        }
      }
    }

    public MicroDateTime DatumIdo {
      get { return _datumIdo; }
      set {
        if (_datumIdo != value) {
          _datumIdo = value;
          OnPropertyChanged("DatumIdo");
        }
      }
    }


    /// <summary>
    /// Throws InvalidCastException unless a is a Kullancs3NSAllapotPacket. DatumIdo is copied
    /// rather than shared, and the nested status is refreshed in place, so the existing
    /// StatusBasePacket instance is kept.
    /// </summary>
    public override void Refresh(AAllapotPacket a) {
      Kullancs3NSAllapotPacket t = (Kullancs3NSAllapotPacket)a;
      Length = t.Length;
      DatumIdo = t.DatumIdo.Copy();
      DTDatumIdo = t.DTDatumIdo;
      ReadIndex = t.ReadIndex;
      WriteIndex = t.WriteIndex;
      SzinkronizalatlanNaplokSzama = t.SzinkronizalatlanNaplokSzama;
      CiklusIdo = t.CiklusIdo;
      StatusBasePacket.Refresh(t.StatusBasePacket);
    }


    public override AAllapotPacket Copy() {
      Kullancs3NSAllapotPacket newA = new Kullancs3NSAllapotPacket();
      newA.Refresh(this);
      return newA;
    }

    public override int GetSize() {
      return StatusBasePacket.GetSize() + BaseSize;
    }

    /// <summary>
    /// Gives the shortest input FromBytes accepts: the header plus the nested packet's minimum,
    /// which is 24 + 33 = 57 with the display status packet.
    /// </summary>
    public override int GetSizeFromBytes() {
      return StatusBasePacket.GetSizeFromBytes() + BaseSize;
    }

    /// <summary>
    /// Length is written as stored and is not recomputed from the content that follows it.
    /// </summary>
    public override byte[] ToBytes() {
      using (MemoryStream ms = new MemoryStream(GetSize())) {
        BinaryWriter writer = new BinaryWriter(ms);
        writer.Write(Length);
        writer.Write(ReadIndex);
        writer.Write(WriteIndex);
        writer.Write(SzinkronizalatlanNaplokSzama);
        writer.Write(CiklusIdo);
        writer.Write(DatumIdo.ToBytes());
        writer.Write(StatusBasePacket.ToBytes());
        writer.Flush();
        return ms.GetBuffer();
      }
    }

    /// <summary>
    /// Reads the fields in the same order ToBytes writes them, straight into the backing fields, so
    /// none of these reads raises PropertyChanged. The nested packet receives every byte after the
    /// header; a 70-byte input passes it 46 bytes.
    /// </summary>
    public override void FromBytes(byte[] data) {
      if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
      if (data.Length < GetSizeFromBytes()) throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));
      using (MemoryStream ms = new MemoryStream(data)) {
        BinaryReader reader = new BinaryReader(ms);
        Packets.ReadFromReader(reader, ref _length);
        Packets.ReadFromReader(reader, ref _readIndex);
        Packets.ReadFromReader(reader, ref _writeIndex);
        Packets.ReadFromReader(reader, ref _szinkronizalatlanNaplokSzama);
        Packets.ReadFromReader(reader, ref _ciklusIdo);
        Packets.ReadFromReader(reader, _datumIdo);
        StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));
        DTDatumIdo = _datumIdo.ToDateTime();
      }
    }
  }
}
