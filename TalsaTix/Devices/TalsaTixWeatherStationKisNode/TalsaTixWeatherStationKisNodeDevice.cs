using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
    public class TalsaTixWeatherStationKisNodeDevice
    {
        public static void NaploFileAdatbazisbaIrasa(DM dm, byte[] buffer, NodeSzarmaztatottAdatHelper nszah)
        {
            try
            {
                #region PF_lefut()
#if !IsClientAPP
                dm.LogDebug(string.Format("NaploFileAdatbazisbaIrasa: eszközId: {0}", nszah.DBDevice.Id));
                DBDevice DBDevice = nszah.DBDevice;
                LogFileWithFileId lf = new LogFileWithFileId();
                lf.FromBytes(buffer);
                var beallitasokPCRepository = new BeallitasokPCRepository(new RepositoryInfo(dm));

                NaploRepository naploRepository = new NaploRepository(new RepositoryInfo(dm));
                DBNaploFile3 DBNaploFile = new DBNaploFile3(
                    (int)DBDevice.Id,
                    (long)lf.LogFileHeader.FileIndex,
                    lf.LogFileHeader.ReadFileIndex,
                    (short)lf.LogFileHeader.LogFileCount,
                    (int)lf.LogFileHeader.LogFileLength,
                    (short)lf.LogFileHeader.SzoftverVerzio,
                    (short)lf.CRC[0],
                    (short)lf.CRC[1],
                    lf.LogFileHeader.DTDatumIdo,
                    lf.Serult,
                    0u,
                    lf.Adat);
                if (!naploRepository.NaploFileLetezik(DBDevice.Id, DBNaploFile.Sorszam))
                {
                    naploRepository.NaploFileRegisztracio(DBNaploFile);
                    lf.FileAdatKibontasWithFileId();
                    foreach (BaseLogPacket blp in lf.BaseLogArray)
                    {
                        if (blp.ILog is Measure141Packet)
                        {
                            UInt16 value = 0;
                            UInt16.TryParse(nszah.Parameters[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV.ToString()].Value, out value);
                            (blp.ILog as Measure141Packet).CalculateSzenzorAllapotHiba(value);
                        }
                        if (blp.ILog is Measure147Packet)
                        {
                            UInt16 szenzor_aktiv = 0;
                            UInt16.TryParse(nszah.Parameters[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV.ToString()].Value, out szenzor_aktiv);
                            UInt16 szenzor_aktiv_2 = 0;
                            UInt16.TryParse(nszah.Parameters[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV_2.ToString()].Value, out szenzor_aktiv_2);

                            AMeasurePacket measurePacket = blp.ILog as AMeasurePacket;
                            if (measurePacket != null)
                            {
                                dm.LogDebug(string.Format("LogTipus: {0} - {1}", blp.LogTipus, measurePacket.ToJson()));
                                dm.LogDebug(string.Format("sza: {0} sza2 {1}", szenzor_aktiv, szenzor_aktiv_2));
                            }
                        }

                        _naploRegisztracio(blp, dm, DBDevice);
                        _ertesitesRegisztracio(blp, dm, DBDevice, nszah.ParametersPC, nszah.HibaItemList);

                        if (nszah != null)
                        {
                            nszah.DeviceInformation.AllapotPacket.DTDatumIdo = blp.DTDatumIdo;
                            (nszah.DeviceInformation.AllapotPacket as TalsaTixWeatherStationBazisAllapotPacket).DatumIdo = new MicroDateTime(nszah.DeviceInformation.AllapotPacket.DTDatumIdo);


                            nszah.DTUtolsoNaploFile = lf.LogFileHeader.DTDatumIdo;
                            switch (blp.LogTipus)
                            {
                                case 1:
                                    //Újraindulás
                                    nszah.DeviceInformation.DBDevice.UjraindulasokSzama++;
                                    break;
                                default:
                                    if (blp.ILog is FullStatusPacket)
                                    {
                                        FullStatusPacket fsp = blp.ILog as FullStatusPacket;
                                        (nszah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromFullStatusPacket(fsp);

                                        //GPS koordináták
                                        if (fsp.IsGPSValos && fsp.IsGPSBekapcsolva && fsp.GPSHosszusagDouble != 0 && fsp.GPSSzelessegDouble != 0)
                                        {
                                            if (Math.Abs(nszah.ParametersPC.GPSSzelesseg - fsp.GPSSzelessegDouble) > 0.001)
                                            {
                                                nszah.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = fsp.GPSSzelessegDouble.ToString();
                                                beallitasokPCRepository.BeallitasPCSet(DBDevice.Id, nszah.ParametersPC[ParameterNamePC.GPS_SZELESSEG]);
                                            }
                                            if (Math.Abs(nszah.ParametersPC.GPSHosszusag - fsp.GPSHosszusagDouble) > 0.001)
                                            {
                                                nszah.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = fsp.GPSHosszusagDouble.ToString();
                                                beallitasokPCRepository.BeallitasPCSet(DBDevice.Id, nszah.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG]);
                                            }
                                            (nszah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromParametersPC(nszah.ParametersPC);
                                        }

                                        Int32 hiba = fsp.Error;
                                        dm.LogDebug(string.Format("NodeId: {0}; StátuszError: {1}, EszkozHibaPC: {2}", DBDevice.Id, hiba, nszah.EszkozHibaPC));
                                        if (hiba != nszah.EszkozHibaPC)
                                        {
                                            beallitasokPCRepository.BeallitasPCSet(DBDevice.Id, "ESZKOZ_HIBA", hiba.ToString(), "", true);
                                            nszah.EszkozHibaPC = hiba;
                                        }
                                    }
                                    break;
                            }
                            if (blp.ILog is IMeasurePacket)
                            {
                                (nszah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromIMeasurePacket(blp.ILog as IMeasurePacket);
                            }
                            nszah.IsDeviceInformationChanged = true;
                        }
                    }

                    if (lf.LogFileHeader.SzoftverVerzio != DBDevice.Szoftver)
                    {
                        EszkozRepository eszkozRepository = new EszkozRepository(new RepositoryInfo(dm));
                        eszkozRepository.EszkozSzoftverFrissites(DBDevice, lf.LogFileHeader.SzoftverVerzio);
                        DBDevice.Szoftver = lf.LogFileHeader.SzoftverVerzio;
                    }


                }
                else
                    dm.LogDebug(string.Format("NaploFileAdatbazisbaIrasa: logfile létezik sorszám {0}", DBNaploFile.Sorszam));
#endif
                #endregion
            }
            catch (Exception e)
            {
                dm.LogException(e, "NODE _naploFileAdatbazisbaIrasa", "Hiba a Node napló file adatbázisba írásakor!");
            }
        }

        private static UInt32 _naploRegisztracio(BaseLogPacket blp, DM dm, DBDevice DBDevice)
        {
            var beallitasokRepository = new BeallitasokRepository(new RepositoryInfo(dm));
            var naploRep = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(dm));
            UInt32 res = 0;
            if (blp.ILog is IMeasurePacket)
            {
                var logRekord = new DBNaploMeresRekord(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as IMeasurePacket);
                naploRep.MeresRegisztracio(DBDevice.Id, logRekord);
                res = logRekord.Id;
            }
            else if (blp.ILog is FullStatusPacket)
            {
                var logRekord = new DBNaploRekordNode(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as IFullStatusPacket);
                naploRep.NodeNaploRegisztracio(DBDevice.Id, logRekord);
                res = logRekord.Id;
            }
            else if (blp.ILog is ISpecPacket)
            {
                var logRekord = new DBNaploRekordSpec(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as ISpecPacket);
                naploRep.NaploSpecRegisztracio(DBDevice.Id, logRekord);
                res = logRekord.Id;
            }


            if (blp.LogTipus == 6)
            {
                var dp = blp.ILog as DebugPacket;
                UInt16 verzio = BitConverter.ToUInt16(dp.Uzenet, 0);

                var beallitasValtozas = new DBBeallitasValtozas();
                beallitasValtozas.EszkozId = DBDevice.Id;
                beallitasValtozas.EsemenyDatumIdo = blp.DTDatumIdo;
                beallitasValtozas.BeallitasVerzio = verzio;
                beallitasValtozas.AdatString = dp.UzenetString;
                new BeallitasValtozasRepository(new RepositoryInfo(dm)).BeallitasValtozasRegisztracio(beallitasValtozas);

                if (verzio == 0xFFFE)
                {
                    TalsaTixWeatherStationKisNodeParameters parameters = new TalsaTixWeatherStationKisNodeParameters();
                    parameters.FromBytes(dp.Adat);

                    beallitasokRepository.BeallitasokSetAll(DBDevice.Id, parameters);
                    dm.LogInformation(string.Format("Paraméterek: {0}; ", parameters.SaveToXmlDocument().OuterXml));
                }
                UInt16 value = beallitasokRepository.BeallitasokVerzioLekerdezes(DBDevice.Id);
                if (verzio == value)
                {
                    try
                    {
                        TalsaTixWeatherStationKisNodeParameters parameters = new TalsaTixWeatherStationKisNodeParameters();
                        parameters.FromBytes(dp.Adat);
                        //Szenzor_aktiv nem módosulhatott, ezért ezt ne inputon keresztül állítsuk és vegyük fel adatbázisba
                        parameters.DictParameters.Remove(TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV.ToString());

                        beallitasokRepository.BeallitasokSetAll(DBDevice.Id, parameters);
                        dm.LogInformation(string.Format("Paraméterek: {0}; ", parameters.SaveToXmlDocument().OuterXml));
                        beallitasokRepository.BeallitasokVerzioModositas(DBDevice.Id, value);
                    }
                    catch (Exception ex)
                    {
                        dm.LogException(ex, "PARAMS_CHANGED", "");
                    }
                }

            }
            return res;
        }

        private static void _ertesitesRegisztracio(BaseLogPacket blp, DM dm, DBDevice DBDevice, ParametersPC ppc, HibaItemList hibaItemList)
        {
            ErtesitesRepository repository = new ErtesitesRepository(new RepositoryInfo(dm));
            switch (blp.LogTipus)
            {
                case LogType.LIGHT1_START:
                    if (ppc.IsFenyerzekeloRiasztas)
                    {
                        if (!hibaItemList[EarszolEvent.FenyerzekeloValtozas].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.FenyerzekeloValtozas, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.FenyerzekeloValtozas, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.FenyerzekeloValtozas].IsGenerated = true;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
                case LogType.LIGHT1_STOP:
                    if (ppc.IsFenyerzekeloRiasztas)
                    {
                        if (hibaItemList[EarszolEvent.FenyerzekeloValtozas].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.FenyerzekeloNormal, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.FenyerzekeloNormal, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.FenyerzekeloValtozas].IsGenerated = false;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
                case LogType.ALARM_STATION_START:
                    if (ppc.IsAllomasDolesRiasztas)
                    {
                        if (!hibaItemList[EarszolEvent.AllomasDold].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.AllomasDold, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.AllomasDold, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.AllomasDold].IsGenerated = true;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
                case LogType.ALARM_STATION_STOP:
                    if (ppc.IsAllomasDolesRiasztas)
                    {
                        if (hibaItemList[EarszolEvent.AllomasDold].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.AllomasNormal, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.AllomasNormal, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.AllomasDold].IsGenerated = false;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
                case 70:
                    if (DBDevice.Szoftver > 13)
                        return;
                    if (ppc.IsSzenzorHibaRiasztas)
                    {
                        if (!hibaItemList[EarszolEvent.SenzorHiba].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.SenzorHiba, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.SenzorHiba, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.SenzorHiba].IsGenerated = true;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
                case 71:
                    if (DBDevice.Szoftver > 13)
                        return;
                    if (ppc.IsSzenzorHibaRiasztas)
                    {
                        if (hibaItemList[EarszolEvent.SenzorHiba].IsGenerated)
                        {
                            string msg = LogType.GetErtesitesUzenet(EarszolEvent.SenzorJohet, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            repository.ErtesitesRegisztracio(DBDevice.Id, EarszolEvent.SenzorJohet, blp.DTDatumIdo, "", "");
                            hibaItemList[EarszolEvent.SenzorHiba].IsGenerated = false;
                            dm.LogInformation(msg);
                        }
                    }
                    break;
            }
        }
    }
    public class LogFileWithFileId : TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            this.FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }

    public class BaseLogPacket : TalsaTix.Devices.TalsaTixWeatherStationCommon.BaseLogPacket
    {
        public BaseLogPacket(Byte type, DateTime dt, int secOffsetExt)
            : base(type, dt, secOffsetExt)
        {
        }

        protected override void _createILog()
        {
            this._createILog<FullStatusPacket>();
        }
    }

    public class StatusExtendedPacket : IPacket
    {
        public static int Size = 10 + FullStatusPacket.Size;
        private StatusPacket _statusPacket;
        private FullStatusPacket _fullStatusPacket;

        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            this.FullStatusPacket = new FullStatusPacket();
        }

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public FullStatusPacket FullStatusPacket
        {
            get { return _fullStatusPacket; }
            set { _fullStatusPacket = value; }
        }

        public Int32 GetSize()
        {
            return Size;
        }

        public Int32 GetSizeFromBytes()
        {
            return Size;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                var bw = new BinaryWriter(ms);

                bw.Write(this.StatusPacket.ToBytes());
                bw.Write(this.FullStatusPacket.ToBytes());

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            Int32 size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                this._statusPacket.FromBytes(br.ReadBytes(10));
                this._fullStatusPacket.FromBytes(br.ReadBytes(data.Length - 10));
            }
        }
    }


    public class FullStatusPacket : EntityBase, IFullStatusPacket
    {
        public static int MinSize = 18;

        public static int Size = 18;
        public const double KNOT_TO_KMH = 1.852;

        private Byte _riasztas;
        private Byte _c_error_1;
        private Byte _allapot;
        private SByte _loraPktRssi;
        private SByte _loraCurrentRssi;
        private SByte _loraSnr;
        private Byte _gpsSebesseg;
        private Byte _gpsMuholdakSzama;
        private UInt32 _gpsSzelesseg;
        private UInt32 _gpsHosszusag;
        private Byte _beaconLost;
        private Byte _radioOnTime;
        private Byte _c_error_2;
        private Byte _gpsSebessegKMH;
        private Double _gpsSzelessegDouble;
        private Double _gpsHosszusagDouble;

        public FullStatusPacket()
            : base()
        {

        }

        public Byte Riasztas
        {
            get { return _riasztas; }
            set { _riasztas = value; }
        }

        public Byte C_Error_1
        {
            get { return _c_error_1; }
            set { _c_error_1 = value; }
        }

        public Byte Allapot
        {
            get { return _allapot; }
            set { _allapot = value; }
        }

        public bool IsGPSValos { get { return ((Allapot & 0x01) > 0); } }
        public bool IsGPSBekapcsolva { get { return ((Allapot & 0x04) > 0); } }

        public SByte LoraPktRssi
        {
            get { return _loraPktRssi; }
            set { _loraPktRssi = value; }
        }

        public SByte LoraCurrentRssi
        {
            get { return _loraCurrentRssi; }
            set { _loraCurrentRssi = value; }
        }

        public SByte LoraSnr
        {
            get { return _loraSnr; }
            set { _loraSnr = value; }
        }

        public Byte GPSSebesseg
        {
            get { return _gpsSebesseg; }
            set { _gpsSebesseg = value; }
        }

        public Byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set { _gpsMuholdakSzama = value; }
        }

        public UInt32 GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
            set { _gpsSzelesseg = value; }
        }

        public UInt32 GPSHosszusag
        {
            get { return _gpsHosszusag; }
            set { _gpsHosszusag = value; }
        }

        public Byte BeaconLost
        {
            get { return _beaconLost; }
            set { _beaconLost = value; }
        }

        public Byte RadioOnTime
        {
            get { return _radioOnTime; }
            set { _radioOnTime = value; }
        }

        public Byte C_Error_2
        {
            get { return _c_error_2; }
            set { _c_error_2 = value; }
        }

        public Int16 Error
        {
            get
            {
                Int16 error = C_Error_1;
                return error;
            }
        }

        public Byte GSMStatusz
        {
            get
            {
                return 0;
            }
        }

        public Byte GSMTereroSzazalek
        {
            get
            {
                return 0;
            }
        }

        public Byte GPSSebessegKMH
        {
            get { return _gpsSebessegKMH; }
            set { _gpsSebessegKMH = value; }
        }

        public Double GPSSzelessegDouble
        {
            get { return _gpsSzelessegDouble; }
            set { _gpsSzelessegDouble = value; }
        }

        public Double GPSHosszusagDouble
        {
            get { return _gpsHosszusagDouble; }
            set { _gpsHosszusagDouble = value; }
        }

        public byte[] Adat { get; set; }

        public static double FokPerc(byte fok, uint fokperc)
        {
            string percstr = ((float)fokperc / 600000f).ToString("0.00000000", CultureInfo.InvariantCulture);
            return double.Parse(string.Format("{0}.{1}", fok.ToString(), percstr.Split(new char[] { '.' })[1]), CultureInfo.InvariantCulture);
        }
        public static double GPSKoordinata(byte[] val)
        {
            byte fok = val[3];
            byte[] buffer = new byte[4];
            System.Buffer.BlockCopy(val, 0, buffer, 0, 3);
            byte Ek = (byte)(buffer[2] & 0x80);
            buffer[2] &= 0x7F;
            uint fokperc = BitConverter.ToUInt32(buffer, 0);
            double ki = FokPerc(fok, fokperc);
            if (Ek == 0)
                ki *= -1;
            return ki;
        }
        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ",
                Riasztas, Error, Allapot);
        }

        public virtual Int32 GetSize()
        {
            return Size;
        }

        public virtual Int32 GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual Byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        public virtual void FromBytes(Byte[] data)
        {
            Int32 size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReader(br, ref _c_error_1);
                _c_error_1 &= 0x7F;
                Packets.ReadFromReader(br, ref _allapot);


                Packets.ReadFromReader(br, ref _loraPktRssi);
                Packets.ReadFromReader(br, ref _loraCurrentRssi);
                Packets.ReadFromReader(br, ref _loraSnr);
                Packets.ReadFromReader(br, ref _gpsSebesseg);
                GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);
                Packets.ReadFromReader(br, ref _gpsMuholdakSzama);
                byte[] buffer = br.ReadBytes(4);
                _gpsSzelesseg = BitConverter.ToUInt32(buffer, 0);
                _gpsSzelessegDouble = FullStatusPacket.GPSKoordinata(buffer);
                buffer = br.ReadBytes(4);
                _gpsHosszusag = BitConverter.ToUInt32(buffer, 0);
                _gpsHosszusagDouble = FullStatusPacket.GPSKoordinata(buffer);
                Packets.ReadFromReader(br, ref _beaconLost);
                Packets.ReadFromReader(br, ref _radioOnTime);
                Packets.ReadFromReaderCheckLength(br, ref _c_error_2);
            }

            Adat = data;
        }
    }
}
