/*
 * Wraps one device log record: a 5-byte header (type, seconds offset, payload length) followed by
 * a payload object held in ILog. The two-argument constructor stores the type and calls the
 * abstract _createILog, and _createILog<T> is the helper that picks, by LogTipus, which payload
 * class fills ILog. FromBytes then parses the header, moves DTDatumIdo forward by the header
 * offset plus SecOffsetExt, and hands RekordLength payload bytes to the chosen ILog. ToBytes
 * writes the same header and payload back, and GetSize adds the header and payload sizes.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public abstract class BaseLogPacket : IPacket {
        /// <summary>
        /// Header length in bytes: 2 + 2 + 1 = 5. FromBytes rejects shorter input, and GetSize adds
        /// this to the payload size.
        /// </summary>
        public const int BaseSize = 2 +   /* SecOffset */
                                    2 +   /* RekordLength */
                                    1;    /* LogTipus */

        /// <summary>
        /// Parsed payload. It is null after the parameterless constructor; in that case FromBytes
        /// still reads the payload bytes but parses nothing, and GetSize returns only BaseSize.
        /// </summary>
        public ILog ILog { get; set; }

        /// <summary>
        /// The whole raw record passed to the last FromBytes call, header included.
        /// </summary>
        public byte[] Adat { get; private set; }

        private UInt32 _sorszam;
        public UInt32 Sorszam {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        private DateTime _dtDatumIdo;
        public DateTime DTDatumIdo {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        private MicroDateTime _uDatumIdo;
        public MicroDateTime UDatumIdo {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        public UInt32 NaploLogFileRekordId { get; set; }

        public byte LogTipus;

        public UInt16 SecOffset;

        public UInt16 RekordLength;

        /// <summary>
        /// Extra seconds that FromBytes adds together with the header's SecOffset when it computes
        /// the record time.
        /// </summary>
        public int SecOffsetExt = 0;

        /// <summary>
        /// Leaves LogTipus at 0 and ILog null; only UDatumIdo is initialised.
        /// </summary>
        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Order matters. LogTipus is set before _createILog so that the payload class is picked
        /// from it. dt is stored only afterwards, so DTDatumIdo is still default(DateTime) while
        /// the payload objects are being created.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt):
            this()
        {
            LogTipus = type;

            SecOffsetExt = secOffsetExt;

            _createILog();

            _dtDatumIdo = dt;
          }


        /// <summary>
        /// Requires ILog to be non-null, because its ToString is called unconditionally.
        /// </summary>
        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                                    LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"),
                                    ILog.ToString());
        }


        /// <summary>
        /// Called from the two-argument constructor. An override therefore runs before the subclass
        /// constructor body and can rely only on LogTipus and SecOffsetExt.
        /// </summary>
        protected abstract void _createILog();

        /// <summary>
        /// Chooses the ILog implementation by LogTipus. The battery-change, measure-reset and
        /// power-reference types listed together share the generic T, which Activator creates with
        /// its parameterless constructor. T must also implement ILog, otherwise the cast throws
        /// InvalidCastException. The Measure packet classes receive this packet as a constructor
        /// argument.
        /// </summary>
        protected void _createILog<T>()
            where T : IFullStatusPacket
        {
            switch (LogTipus) {
                case (byte)LogType.TestModeDebug:
                    ILog = new DebugPacket();
                    break;

                case (byte)LogType.SystemReset:      /* 1  01H Rendszer indítás. Reset volt. A láb 0-2 naplózás. */
                case (byte)LogType.SystemWarmStart:  /* 2  01H Rendszer indítás. Meleg start. */
                case (byte)LogType.SystemColdStart:  /* 3  01H Rendszer indítás. Hideg start. */
                    ILog = new PacketResetLog();
                    break;

                case (byte)LogType.TimeSetting:      /* 7  06H Naplóba bejegyzés az aktuális dátumról és időpontról.*/
                    ILog = new PacketDatumIdo();
                    break;

                case (byte)LogType.SecOffsetPacket:  /* 10  02H Napló szekcíó korrekciója a naplóba beavatkozó művelet után. */
                    ILog = new SecOffsetPacket();
                    break;

                case (byte)LogType.NodeFile:
                    ILog = new NodeFilePacket();
                    break;

                case (byte)LogType.BatteryChangeBegin:
                case (byte)LogType.BatteryChangeEnd:
                case (byte)LogType.MeasureResetBatteryError:
                case (byte)LogType.MeasureResetMallInit:
                case (byte)LogType.MeasureResetMallOverload:
                case (byte)LogType.MeasureResetCommandNotFound:
                case (byte)LogType.MeasureResetFromPC:
                case (byte)LogType.MeasureResetCommandTimeout_BACKWARD:
                case (byte)LogType.MeasureResetWatchdogIsCleaned:
                case (byte)LogType.MeasureResetUnknonwLog:
                case (byte)LogType.MeasureResetNodeFileVersion:
                case (byte)LogType.MeasureResetUnknown:
                case (byte)LogType.MeasurePowerReferenceNotFound:
                case (byte)LogType.MeasurePowerReferenceTimeout:
                case (byte)LogType.MeasureResetOther:

                    ILog = (ILog)Activator.CreateInstance<T>();

                    break;

                case (byte)LogType.MeasureWriteFlashTimeout:   /* 130 82H Aa webállomás működése során a memória írás nem jött be az adott idő alatt, ezért a rendszer RESET-et hajtott végre. */
                    ILog = new Measure130Packet(this);
                    break;

                case (byte)LogType.MeasureCommandTimeout:      /* 131 83H Az ellenőrző szálon belül lévő munka szál nem válaszolt interrupt-on. */
                    ILog = new Measure131Packet(this);
                    break;

                case (byte)LogType.MeasureMessageTimeout:       /* 132 84H Az Ellenőrző szálnak követelmény üzenet nem jött Webállomástól. Interrupt hibát okozott, ezt a Webállomás visszaigazolta. */
                    ILog = new Measure132Packet(this);
                    break;

                case (byte)LogType.MeasureWaitQueueTimeout:  /* 133 85H Watchdog Wait Queue Timeout */
                    ILog = new Measure133Packet(this);
                    break;

                case (byte)LogType.TestModePowerOn:  /* 141 8DH Tesztmód bekapcsolás. */
                    ILog = new Measure141Packet(this);
                    break;

                case (byte)LogType.TestModePowerOff:   /* 142 8EH Tesztmód kikapcsolás. */
                    ILog = new Measure142Packet(this);
                    break;

                case (byte)LogType.ResistorMeasureStationPowerOn: /* 143 8FH Ellenállás mérés bekapcsolás. Eltelt idő a legutóbbi mérés óta. */
                    ILog = new Measure143Packet(this);
                    break;
                
                case (byte)LogType.ResistorMeasureStationPowerOff: /* 144 90H Ellenállás mérő kikapcsolása, space fogyasztás 5k alá esett. */
                    ILog = new Measure144Packet(this);
                    break;

                case (byte)LogType.BeginLoadBalance:       /* 145 91H Elindul a terhelés kiegyenlítő folyamat. */
                    ILog = new Measure145Packet(this);
                    break;

                case (byte)LogType.EndLoadBalance:       /* 146 92H Lezárul a terhelés kiegyenlítő folyamat. */
                    ILog = new Measure146Packet(this);
                    break;

                case (byte)LogType.FullStatus:
                    ILog = new Measure147Packet(this);
                    break;

                case (byte)LogType.TestModeDebugNode:       /* 103 67H Tesztmód Debug node */
                    ILog = new NodeDebug();
                    break;

                case (byte)LogType.Frost:       /* 104 68H Tesztmód Fagysenzor */
                    ILog = new NodeFrost();
                    break;
                // Unrecognised types get DebugPacket, which accepts a payload of any length once
                // FromBytes sizes it with Init.
                default:    /* Butaságból ismeretlen logokba átkerült csomagok. */
                    ILog = new DebugPacket();
                    break;
            }
        }

        /// <summary>
        /// Header plus payload size. For example, a PacketResetLog payload gives 8 + 5 = 13.
        /// </summary>
        public int GetSize() {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;

            return BaseSize;
        }

        /// <summary>
        /// Same as GetSize: the payload's own size decides the result, not RekordLength.
        /// </summary>
        public int GetSizeFromBytes() {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;

            return BaseSize;
        }

        /// <summary>
        /// Writes the header in the order LogTipus, SecOffset, RekordLength (1 + 2 + 2 bytes,
        /// little-endian), then the payload bytes. RekordLength is written as stored and is not
        /// recomputed from the payload.
        /// </summary>
        public byte[] ToBytes() {
            using (MemoryStream stream = new MemoryStream(GetSize())) {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(LogTipus);

                writer.Write(SecOffset);

                writer.Write(RekordLength);

                if (ILog != null)
                    writer.Write(ILog.ToBytes());

                writer.Flush();
                // GetBuffer returns the stream's internal array, whose capacity came from
                // GetSize(). The result has no trailing bytes only while GetSize() equals the
                // number of bytes written.
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Must follow construction with a type, because the payload parser is chosen there. It
        /// should run once per instance, since the time shift is added to the current DTDatumIdo.
        /// </summary>
        public void FromBytes(byte[] data) {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < BaseSize)
                throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref LogTipus);
                Packets.ReadFromReader(reader, ref SecOffset);
                Packets.ReadFromReader(reader, ref RekordLength);

                // Example: dt 12:00:00, SecOffsetExt 60 and SecOffset 30 give 12:01:30. The
                // addition is relative, so a second FromBytes call would shift the time again.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);

                UDatumIdo = new MicroDateTime(DTDatumIdo);

                // ReadBytes returns fewer bytes if the data ends early, so temp.Length can be
                // smaller than RekordLength. The payload's own FromBytes length check then decides
                // what happens.
                byte[] temp = reader.ReadBytes(RekordLength);

                // DebugPacket and NodeFilePacket are sized with Init from the number of bytes
                // actually read, before parsing. Other payloads parse with their own size rules.
                if (ILog != null)
                {
                    if (ILog is DebugPacket)
                        (ILog as DebugPacket).Init(temp.Length);

                    if (ILog is NodeFilePacket)
                        (ILog as NodeFilePacket).Init(temp.Length);

                    ILog.FromBytes(temp);
                }
            }
        }
    }
}
