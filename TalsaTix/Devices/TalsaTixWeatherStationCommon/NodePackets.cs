using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Egyedi nóda konfiguráció
    /// </summary>
    public partial class NodeParamItem : IPacket
    {
        /// <summary>
        /// Méret.
        /// </summary>
        public const int Size = 14;

        private ushort _projectId;
        private uint _factoryId;
        private uint _fileIndex;
        private ushort _paramVersion;
        private ushort _sensorEnable;

        /// <remarks>
        /// Létrehoz egy példányt.
        /// </remarks>
        public NodeParamItem()
        {
        }

        /// <summary>
        /// Létrehoz egy példányt.
        /// </summary>
        public NodeParamItem(ushort projectId, uint factoryId, uint fileIndex, ushort paramVersion, ushort sensorEnable)
        {
            this._projectId = projectId;
            this._factoryId = factoryId;
            this._fileIndex = fileIndex;
            this._paramVersion = paramVersion;
            this._sensorEnable = sensorEnable;
        }

        /// <summary>
        /// Projekt azonosító
        /// </summary>
        public ushort ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }

        /// <summary>
        /// Gyártó azonosító
        /// </summary>
        public uint FactoryId
        {
            get { return _factoryId; }
            set { _factoryId = value; }
        }

        /// <summary>
        /// Fájl sorszám olvasás
        /// </summary>
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// Paraméter verzió.
        /// </summary>
        public ushort ParamVersion
        {
            get { return _paramVersion; }
            set { _paramVersion = value; }
        }

        public ushort SensorEnable
        {
            get { return _sensorEnable; }
            set { _sensorEnable = value; }
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(_projectId);
                writer.Write(_factoryId);
                writer.Write(_fileIndex);
                writer.Write(_paramVersion);
                writer.Write(_sensorEnable);

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Nóda paraméter konfigurációs csomag
    /// </summary>
    public partial class NodeParamPacket : IPacket
    {
        /// <summary>
        /// Nódák száma
        /// </summary>
        public const int NODE_COUNT = 10;

        /// <summary>
        /// Both lists always hold NODE_COUNT entries after construction; index i in one matches
        /// index i in the other.
        /// </summary>
        private List<NodeParamItem> _list;
        private List<ushort> _listSzenzorAktiv2;

        /// <remarks>
        /// Létrehoz egy példányt.
        /// </remarks>
        public NodeParamPacket()
        {
            _list = new List<NodeParamItem>();
            _listSzenzorAktiv2 = new List<ushort>();

            // Every slot is prefilled with a blank item and zero, so ToBytes always writes all 10
            // nodes even if fewer were added.
            for (int i = 0; i < NODE_COUNT; ++i)
            {
                _list.Add(new NodeParamItem());
                _listSzenzorAktiv2.Add(0);
            }
        }

        /// <summary>
        /// List
        /// </summary>
        public List<NodeParamItem> List
        {
            get { return _list; }
            set { _list = value; }
        }

        /// <summary>
        /// ListSzenzorAktiv2
        /// </summary>
        public List<ushort> ListSzenzorAktiv2
        {
            get { return _listSzenzorAktiv2; }
            set { _listSzenzorAktiv2 = value; }
        }

        /// <summary>
        /// NodeParamItem,SzenzorAktiv2 felvétele adott indexre
        /// </summary>
        public void Add(NodeParamItem npi, ushort szenzorAktiv2, byte index)
        {
            // Indexes at or beyond the list length are silently ignored instead of throwing.
            if (index < _list.Count)
            {
                _list[index] = npi;
                _listSzenzorAktiv2[index] = szenzorAktiv2;
            }
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            // 10 nodes times (14 + 2) bytes gives 160 bytes.
            return NODE_COUNT * (NodeParamItem.Size+ 2);
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return NODE_COUNT * (NodeParamItem.Size + 2);
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                // All node items come first, then all 2-byte second sensor masks as one block, not
                // interleaved per node.
                foreach (var v in _list)
                    writer.Write(v.ToBytes());

                foreach (var v in _listSzenzorAktiv2)
                    writer.Write(v);

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    #region node_file csomag

    /// <summary>
    /// Node file record: a 6-byte fixed part with project id and factory id, followed by a
    /// variable-length buffer.
    /// </summary>
    public class NodeFilePacket : ILog
    {
        /// <summary>
        /// Base méret.
        /// </summary>
        public const int BaseSize = 6;

        private ushort _projectId;
        private uint _factoryId;
        private byte[] _buffer;

        /// <remarks>
        /// Létrehoz egy példányt.
        /// </remarks>
        public NodeFilePacket()
        {
            _buffer = new byte[0];
        }

        /// <summary>
        /// Inicializálás adott hosszal.
        /// </summary>
        public void Init(int length)
        {
            // Replaces the buffer with a zeroed array of the given length.
            _buffer = new byte[length];
        }

        /// <summary>
        /// Projekt azonosító
        /// </summary>
        public ushort ProjectId
        {
            get { return _projectId; }
        }

        /// <summary>
        /// Gyártó azonosító
        /// </summary>
        public uint FactoryId
        {
            get { return _factoryId; }
        }

        /// <summary>
        /// Bájtok.
        /// </summary>
        public byte[] Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }

        public byte[] Adat { get; private set; }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(_projectId);
                writer.Write(_factoryId);
                // The buffer follows the 6 fixed bytes, so the total written length is 6 plus the
                // buffer length.
                writer.Write(_buffer);

                writer.Flush();
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _projectId);
                Packets.ReadFromReader(reader, ref _factoryId);

                // All remaining bytes after the 6-byte fixed part become the buffer; a 6-byte
                // input gives an empty buffer.
                _buffer = reader.ReadBytes(data.Length - BaseSize);
            }
        }
    }

    #endregion

    /// <summary>
    /// Nóda debug napló
    /// </summary>
    public class NodeDebug : ISpecPacket
    {
        /// <summary>
        /// Méret.
        /// </summary>
        public const int MinSize = 28;

        /// <summary>
        /// The parsed length can be 28 or 30 bytes: the last 2 bytes hold a second sensor mask that
        /// may be absent.
        /// </summary>
        public const int Size = 30;

        private byte _index;
        private ushort _projectId;
        private uint _factoryId;
        private uint _fileIndex;
        private ushort _paramVersion;
        private ushort _sensorEnable;
        private uint _curFileIndex;
        private uint _lastLogReadSec;
        private byte _lastLogReadResult;
        private uint _cmdRecordId;
        /// <summary>
        /// Stays zero when the received data is only 28 bytes long.
        /// </summary>
        private ushort _sensorEnable2=0;

        /// <summary>
        /// Létrehoz egy példányt.
        /// </summary>
        public NodeDebug()
        {
        }

        /// <summary>
        /// Index
        /// </summary>
        public byte Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Projekt azonosító
        /// </summary>
        public ushort ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }

        /// <summary>
        /// Gyártó azonosító
        /// </summary>
        public uint FactoryId
        {
            get { return _factoryId; }
            set { _factoryId = value; }
        }

        /// <summary>
        /// Fájl sorszám olvasás
        /// </summary>
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// Paraméter verzió
        /// </summary>
        public ushort ParamVersion
        {
            get { return _paramVersion; }
            set { _paramVersion = value; }
        }

        /// <summary>
        /// Szenzor állapot
        /// </summary>
        public ushort SensorEnable
        {
            get { return _sensorEnable; }
            set { _sensorEnable = value; }
        }

        /// <summary>
        /// Aktuális fájl sorszám
        /// </summary>
        public uint CurFileIndex
        {
            get { return _curFileIndex; }
            set { _curFileIndex = value; }
        }

        /// <summary>
        /// Utolsó nóda olvasási idő
        /// </summary>
        public uint LastLogReadSec
        {
            get { return _lastLogReadSec; }
            set { _lastLogReadSec = value; }
        }

        /// <summary>
        /// Utolsó nóda olvasási eredmény
        /// </summary>
        public byte LastLogReadResult
        {
            get { return _lastLogReadResult; }
            set { _lastLogReadResult = value; }
        }

        /// <summary>
        /// Command rekord azonosító
        /// </summary>
        public uint CmdRecordId
        {
            get { return _cmdRecordId; }
            set { _cmdRecordId = value; }
        }

        public ushort SensorEnable2
        {
            get { return _sensorEnable2; }
            set { _sensorEnable2 = value; }
        }

        public byte[] Adat { get; private set; }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            // Parsing accepts the shorter 28-byte form, which lacks the second sensor mask.
            return MinSize;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                // Layout: 1 + 2 + 4 + 4 + 2 + 2 + 4 + 4 + 1 + 4 + 2 = 30 bytes.
                writer.Write(_index);
                writer.Write(_projectId);
                writer.Write(_factoryId);
                writer.Write(_fileIndex);
                writer.Write(_paramVersion);
                writer.Write(_sensorEnable);
                writer.Write(_curFileIndex);
                writer.Write(_lastLogReadSec);
                writer.Write(_lastLogReadResult);
                writer.Write(_cmdRecordId);
                writer.Write(_sensorEnable2);

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _index);
                Packets.ReadFromReader(reader, ref _projectId);
                Packets.ReadFromReader(reader, ref _factoryId);
                Packets.ReadFromReader(reader, ref _fileIndex);
                Packets.ReadFromReader(reader, ref _paramVersion);
                Packets.ReadFromReader(reader, ref _sensorEnable);
                Packets.ReadFromReader(reader, ref _curFileIndex);
                Packets.ReadFromReader(reader, ref _lastLogReadSec);
                Packets.ReadFromReader(reader, ref _lastLogReadResult);
                Packets.ReadFromReader(reader, ref _cmdRecordId);
                // Read only if bytes remain, so both the 28- and 30-byte forms parse.
                Packets.ReadFromReaderCheckLength(reader, ref _sensorEnable2);
            }
        }
    }

    /// <summary>
    /// Nóda fagy napló
    /// </summary>
    public class NodeFrost : ISpecPacket
    {
        /// <summary>
        /// Méret.
        /// </summary>
        public const int Size = 19;

        /// <summary>
        /// Layout: 1 + 2 + 4 + 2 + 2 + 2 + 2 + 2 + 2 = 19 bytes, in field order for both reading
        /// and writing.
        /// </summary>
        private byte _index;
        private ushort _projectId;
        private uint _factoryId;
        private ushort _sensorEnable;
        /// <summary>
        /// The temperatures are signed so they can go below zero; the humidity values are unsigned.
        /// </summary>
        private short _shtTemp1;
        private ushort _shtRH1;
        private short _shtTemp2;
        private ushort _shtRH2;
        private ushort _frost;

        /// <summary>
        /// Létrehoz egy példányt.
        /// </summary>
        public NodeFrost()
        {
        }

        /// <summary>
        /// Index
        /// </summary>
        public byte Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Projekt azonosító
        /// </summary>
        public ushort ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }

        /// <summary>
        /// Gyártó azonosító
        /// </summary>
        public uint FactoryId
        {
            get { return _factoryId; }
            set { _factoryId = value; }
        }

        /// <summary>
        /// Szenzor állapot
        /// </summary>
        public ushort SensorEnable
        {
            get { return _sensorEnable; }
            set { _sensorEnable = value; }
        }

        /// <summary>
        /// ShtTemp1
        /// </summary>
        public short ShtTemp1
        {
            get { return _shtTemp1; }
            set { _shtTemp1 = value; }
        }

        /// <summary>
        /// ShtRH1
        /// </summary>
        public ushort ShtRH1
        {
            get { return _shtRH1; }
            set { _shtRH1 = value; }
        }

        /// <summary>
        /// ShtTemp2
        /// </summary>
        public short ShtTemp2
        {
            get { return _shtTemp2; }
            set { _shtTemp2 = value; }
        }

        /// <summary>
        /// ShtRH2
        /// </summary>
        public ushort ShtRH2
        {
            get { return _shtRH2; }
            set { _shtRH2 = value; }
        }

        /// <summary>
        /// Frost
        /// </summary>
        public ushort Frost
        {
            get { return _frost; }
            set { _frost = value; }
        }

        public byte[] Adat { get; private set; }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(_index);
                writer.Write(_projectId);
                writer.Write(_factoryId);
                writer.Write(_sensorEnable);
                writer.Write(_shtTemp1);
                writer.Write(_shtRH1);
                writer.Write(_shtTemp2);
                writer.Write(_shtRH2);
                writer.Write(_frost);

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _index);
                Packets.ReadFromReader(reader, ref _projectId);
                Packets.ReadFromReader(reader, ref _factoryId);
                Packets.ReadFromReader(reader, ref _sensorEnable);
                Packets.ReadFromReader(reader, ref _shtTemp1);
                Packets.ReadFromReader(reader, ref _shtRH1);
                Packets.ReadFromReader(reader, ref _shtTemp2);
                Packets.ReadFromReader(reader, ref _shtRH2);
                Packets.ReadFromReader(reader, ref _frost);
            }
        }
    }
}
