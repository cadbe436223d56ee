/*
 * Packs and unpacks an extended identification packet: first the nested ID packet's bytes, then a
 * ushort MaxNaploIndex, then a UInt32 ParancsTablaRekordId, written and read little-endian by
 * BinaryWriter and BinaryReader. ToBytes and FromBytes must keep the same field order. The fixed 6
 * in both size methods is the 2 + 4 bytes of those two trailing fields.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
  {
  /// <summary>
  /// Azonosítási csomag.
  /// </summary>
  public class IDExtendedPacket : IPacket
    {
    /// <summary>
    /// Bytes that follow the nested ID packet: 2 for the ushort plus 4 for the UInt32.
    /// </summary>
    public const int BaseSize = 6;
    private IDPacketNew _idPacket;
    private ushort _maxNaploIndex;
    private UInt32 _parancsTablaRekordId;

    /// <summary>
    /// Létrehozza az azonosítási csomag egy példányát.
    /// </summary>
    public IDExtendedPacket()
      {
      _idPacket = new IDPacketNew();
      }

    public IDPacketNew IDPacket
      {
      get
        {
        return _idPacket;
        }
      }


    public ushort MaxNaploIndex
      {
      get
        {
        return _maxNaploIndex;
        }
      set
        {
        _maxNaploIndex = value;
        }
      }

    public UInt32 ParancsTablaRekordId
      {
      get
        {
        return _parancsTablaRekordId;
        }
      set
        {
        _parancsTablaRekordId = value;
        }
      }


    #region IPacket Members

    /// <summary>
    /// Adds 6 to the nested packet's size, so a nested size of 10 gives 16.
    /// </summary>
    public int GetSize()
      {
      int size = 6;
      size += IDPacket.GetSize();
      return size;
      }

    /// <summary>
    /// Gives the same figure as GetSize, so the shortest input FromBytes accepts is the full
    /// serialized length.
    /// </summary>
    public int GetSizeFromBytes()
      {
      int size = 6;
      size += IDPacket.GetSize();
      return size;
      }

    public byte[] ToBytes()
      {
      // GetBuffer below returns the stream's whole internal buffer, so its length is the capacity
      // set here unless more bytes are written.
      using (MemoryStream stream = new MemoryStream(GetSize()))
        {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(this.IDPacket.ToBytes());
        writer.Write(MaxNaploIndex);
        writer.Write(ParancsTablaRekordId);

        writer.Flush();
        return stream.GetBuffer();
        }
      }

    public void FromBytes(byte[] data)
      {
      if (data == null)
        throw new ArgumentNullException
            ("A 'data' értéke null.");
      // Rejects input shorter than the nested packet plus 6 bytes. Longer input is not rejected.
      if (data.Length < GetSizeFromBytes())
        throw new PacketException
            ("A 'data' mérete túl kicsi.");

      using (MemoryStream stream = new MemoryStream(data))
        {
        BinaryReader reader = new BinaryReader(stream);
        // Reads the fields back in the order ToBytes wrote them. The nested packet is filled in
        // place and the two trailing values by reference.
        Packets.ReadFromReader(reader, _idPacket);
        Packets.ReadFromReader(reader, ref _maxNaploIndex);
        Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
        }
      }

    #endregion
    }
  }
