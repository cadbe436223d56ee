/*
 * Bundles what is known about one device into one object: its database record (DBDevice),
 * connection record (DBCsatlakozas), a version number and a status packet whose concrete type
 * Parser.GetEszkozAllapotPacket picks from the device type id. The bundle serializes to one binary
 * packet laid out as a 4-byte version, then the device, connection and status packet bytes in that
 * order. FromBytes reads the first three parts, then uses the device type it has just read to
 * create the matching status packet before filling it. Every constructor builds a status packet
 * for the current device type, so the device must be in place before the packet. Static predicates
 * map device type ids to capabilities, and some of them also consult the Kullancs3 template named
 * in the status packet.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs3;
using System;
using System.IO;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DeviceInformation: EntityBase,IPacket
    {
        /// <summary>
        /// Starts from a blank device whose type id is set to 1 so that a status packet type can be
        /// chosen. The chaining constructors run this first and then replace the device and the
        /// packet.
        /// </summary>
        public DeviceInformation()
        {
            _dbDevice = new DBDevice();
            DBDevice.EszkozTipus.Id = 1;
            _dbCsatlakozas = new DBCsatlakozas();
            _allapotPacket = Parser.GetEszkozAllapotPacket(_dbDevice.EszkozTipus.Id);
        }

        /// <summary>
        /// Runs the default constructor first, so a fresh DBCsatlakozas is created, then swaps in
        /// dbDevice and rebuilds the status packet for its type.
        /// </summary>
        public DeviceInformation(DBDevice dbDevice):this()
        {
            _dbDevice = dbDevice;
            _allapotPacket = Parser.GetEszkozAllapotPacket(_dbDevice.EszkozTipus.Id);

        }

        public DeviceInformation(DBDevice dbDevice, AAllapotPacket allapotPacket):this()
        {
            _dbDevice = dbDevice;
            _allapotPacket = allapotPacket;
            _allapotPacket = Parser.GetEszkozAllapotPacket(_dbDevice.EszkozTipus.Id);

        }

        /// <summary>
        /// Copies device and connection through their Copy methods but does not chain to the
        /// default constructor. The status packet is a new one built for the copied device type,
        /// not a copy of di's (Copy() copies the packet too). Verzio and IsValtozatlan are not
        /// carried over here.
        /// </summary>
        public DeviceInformation(DeviceInformation di)
        {
            _dbDevice = di.DBDevice.Copy();
            _dbCsatlakozas = di.DBCsatlakozas.Copy();
            _allapotPacket = Parser.GetEszkozAllapotPacket(_dbDevice.EszkozTipus.Id);
        }



        private uint _verzio;

        /// <summary>
        /// Written first in the binary form, as a 4-byte unsigned value; it raises no change
        /// notification.
        /// </summary>
        public uint Verzio
        {
            get { return _verzio; }
            set
            {
                _verzio = value;
            }
        }

        /// <summary>
        /// Plain field outside the binary layout; only Copy and Refresh carry it between instances.
        /// </summary>
        public bool IsValtozatlan;

        private DBDevice _dbDevice;

        public DBDevice DBDevice
        {
            get { return _dbDevice; }
            set
            {
                if (_dbDevice != value)
                {
                    _dbDevice = value;
                    OnPropertyChanged("DBDevice");
                }
            }
        }

        private DBCsatlakozas _dbCsatlakozas;

        public DBCsatlakozas DBCsatlakozas
        {
            get { return _dbCsatlakozas; }
            set
            {
                if (_dbCsatlakozas != value)
                {
                    _dbCsatlakozas = value;
                    OnPropertyChanged("DBCsatlakozas");
                }
            }
        }

        private AAllapotPacket _allapotPacket;

        public AAllapotPacket AllapotPacket
        {
            get { return _allapotPacket; }
            set
            {
                if (_allapotPacket != value)
                {
                    _allapotPacket = value;
                    OnPropertyChanged("AllapotPacket");
                }
            }
        }


        /// <summary>
        /// Moves data in both directions. First it pushes this instance's name, structure count,
        /// phone number, note and copies of its data and mode lists into di's device. Then it takes
        /// di's version and unchanged flag, and refreshes its own device, connection and status
        /// packet from di. Because the push happens before DBDevice.Refresh(di.DBDevice), whatever
        /// that call copies for those fields is this instance's own values.
        /// </summary>
        public void Refresh(DeviceInformation di)
        {
            di.DBDevice.Nev = this.DBDevice.Nev;
            di.DBDevice.StructureCount = this.DBDevice.StructureCount;
            di.DBDevice.Telefonszam = this.DBDevice.Telefonszam;
            di.DBDevice.Megjegyzes = this.DBDevice.Megjegyzes;
            di.DBDevice.DataList = this.DBDevice.DataList.Copy();
            di.DBDevice.ModeList = this.DBDevice.ModeList.Copy();

            IsValtozatlan = di.IsValtozatlan;

            Verzio = di.Verzio;


            DBDevice.Refresh(di.DBDevice);


            // The elapsed-time value is pushed into di before this.DBCsatlakozas.Refresh reads
            // from di, so this instance's value, not di's, goes into the refresh.
            di.DBCsatlakozas.TSUtolsoNaplotolElteltIdo = this.DBCsatlakozas.TSUtolsoNaplotolElteltIdo;
            this.DBCsatlakozas.Refresh(di.DBCsatlakozas);
            AllapotPacket.Refresh(di.AllapotPacket);
        }

        /// <summary>
        /// Builds the result through the constructor that takes a copied device, then replaces its
        /// freshly built connection and status packet with copies of this instance's and carries
        /// over Verzio and IsValtozatlan.
        /// </summary>
        public DeviceInformation Copy()
        {
            DeviceInformation di = new DeviceInformation(DBDevice.Copy());
            di.Verzio = Verzio;
            di.IsValtozatlan = IsValtozatlan;

            di.DBCsatlakozas = DBCsatlakozas.Copy();

            di.AllapotPacket = AllapotPacket.Copy();

            return di;
        }

        public override string ToString()
        {
            return DBDevice.Id.ToString();
        }

        #region IPacket Members

        /// <summary>
        /// Full serialized size: 4 bytes for the uint version plus the three parts' own sizes.
        /// Parts of 120, 40 and 30 bytes give 194.
        /// </summary>
        public int GetSize()
        {
            int result = 4;

            result += _dbDevice.GetSize();
            result += _dbCsatlakozas.GetSize();
            result += _allapotPacket.GetSize();

            return result;
        }

        /// <summary>
        /// Size of the fixed part that FromBytes must find before it reads the status packet. The
        /// packet is left out because its type is known only once the device has been read.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int result = 4;

            result += _dbDevice.GetSizeFromBytes();
            result += _dbCsatlakozas.GetSizeFromBytes();

            return result;
        }

        /// <summary>
        /// Writes version, device, connection and packet bytes in the same order FromBytes reads
        /// them, into a stream created with GetSize() as its initial capacity.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] result;
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                bw.Write(_dbDevice.ToBytes());
                bw.Write(_dbCsatlakozas.ToBytes());
                bw.Write(AllapotPacket.ToBytes());
                bw.Flush();
                result = ms.GetBuffer();
            }

            return result;
        }

        /// <summary>
        /// Rejects null data or data shorter than the fixed part. The status packet is rebuilt for
        /// the device type just read, and it is filled only when enough bytes follow; otherwise it
        /// keeps the state Parser gave it. With a 160-byte fixed part and a packet needing 30, a
        /// 190-byte buffer fills the packet from the 30 remaining bytes, while a 175-byte buffer
        /// leaves it unfilled.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            int inf = GetSizeFromBytes();
            if (data.Length < inf) throw new ArgumentException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _verzio);
                Packets.ReadFromReader(br, DBDevice);
                Packets.ReadFromReader(br, DBCsatlakozas);
                // Assigned to the field directly, so no AllapotPacket change notification is
                // raised.
                _allapotPacket = Parser.GetEszkozAllapotPacket(DBDevice.EszkozTipus.Id);

                if (data.Length >= inf + _allapotPacket.GetSizeFromBytes())
                {
                    AllapotPacket.FromBytes(br.ReadBytes((int)data.Length - (int)inf));
                }

            }
        }
        #endregion

        #region Static függvények

        /// <summary>
        /// True for type ids 2, 4, 13, 17, 25, 54, 72 and 145, false for every other id. IsITap
        /// accepts the same ids plus 73.
        /// </summary>
        public static bool IsIAkku(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 4:
                case 13:
                case 17:
                case 25:
                case 54:
                case 72:
                case 145:
                return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Eszköz elektromos akku
        /// </summary>
        /// <param name="eszkozTipus">Eszközt tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz elektromos akku
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIElektromosAkku(int eszkozTipus)
        {
            // Only 145 qualifies, and it is also accepted by IsIAkku and IsITap.
            switch (eszkozTipus)
            {
                case 145:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Tap-os adat eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz tap
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsITap(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 4:
                case 13:
                case 17:
                case 25:
                case 54:
                case 72:
                case 73:
                case 145:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Meteorológiai adat eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz meteo
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIMeteorologia(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 46:
                case 54:
                case 71:
                case 72:
                case 73:
                case 96:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mozgásérzékelő eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz mozgásérzékelő
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIMozgas(int eszkozTipus)
        {
            // IsIBekapcsolva accepts exactly the same two ids, 13 and 25.
            switch (eszkozTipus)
            {
                case 13:
                case 25:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Bekapcsolható eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz kapcsolható
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIBekapcsolva(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 13://tetra nyomkövető
                case 25://kullancs 3
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// GPS adatot tudó eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz gps-ben gazdag
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIGPS(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 4:
                case 13:
                case 17:
                case 25:
                case 54:
                case 71:
                case 72:
                case 73:
                case 145:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// GSM adatot tudó eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz gsm-ben gazdag
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIGSM(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 4:
                case 12:
                case 13:
                case 17:
                case 25:
                case 26:
                case 46:
                case 54:
                case 73:
                case 145:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Types 2 and 145 always qualify. For 25 the answer depends on whether the Kullancs3
        /// template named by the status packet lists M_W1_HOMERSEKLET among its measurements. That
        /// branch requires AllapotPacket.StatusBasePacket to be a Kullancs3DisplayStatusBasePacket
        /// whose Template is a key of DictKullancs3Template.
        /// </summary>
        public static bool IsIHomerseklet(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 2://tap
                case 145://akku
                    return true;
                case 25://kullancs 3
                    if (Kullancs3Template.DictKullancs3Template[(di.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template].ListEszkozNaploAdatMeres.Contains(DBEszkozNaploAdat.M_W1_HOMERSEKLET))
                    {
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only type 25 can qualify, and only when its template's measurement list contains
        /// M_SZINTJEL1; the same template precondition as in IsIHomerseklet applies.
        /// </summary>
        public static bool IsISzintjel1(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 25://kullancs 3
                    if (Kullancs3Template.DictKullancs3Template[(di.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template].ListEszkozNaploAdatMeres.Contains(DBEszkozNaploAdat.M_SZINTJEL1))
                    {
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Variant that uses the type id only: 2 and 145 are true, and 25 is false because no
        /// template is consulted.
        /// </summary>
        public static bool IsIHomerseklet(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Kártya belépetést tudó eszköz
        /// </summary>
        /// <param name="di">Eszköz információ</param>
        /// <returns>
        /// <value>true</value> ha eszköz tudja kártya belépetés
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIKartyaErkezett(DeviceInformation di)
        {
            // Differs from IsIIsmeretlenKartyaErkezett only by also accepting 24. For 25 the
            // template's special data list must contain KARTYA_SZAM, under the same status packet
            // precondition as IsIHomerseklet.
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 1://cardkey
                case 9://cardkey plus
                case 13://TETRA nyomkövető
                case 17://GPS nyomkövető
                case 24://Csengő
                case 30://BlueCard
                case 34://BlueCam
                case 35://BlueCard Ki
                case 36://Fordulatszám
                case 37://Benzinszint
                case 38://Baseline
                case 39:
                case 63:
                case 88://Belépetető
                case 89://BlueLevelPhoto
                case 90://BlueGalaxy 104
                case 91://BlueGalaxy 103
                case 92://Bluegalaxy 102
                case 93://BlueGalaxy 102 + CR80
                    return true;
                case 25://kullancs 3
                    if (Kullancs3Template.DictKullancs3Template[(di.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template].ListEszkozNaploAdatSpec.Contains(DBEszkozNaploAdat.KARTYA_SZAM))
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Ismetlen kártya belépetést tudó eszköz
        /// </summary>
        /// <param name="di">Eszköz információ</param>
        /// <returns>
        /// <value>true</value> ha eszköz tudja ismetlen kártya belépetés
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIIsmeretlenKartyaErkezett(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 1://cardkey
                case 9://cardkey plus
                case 13://TETRA nyomkövető
                case 17://GPS nyomkövető
                case 30://BlueCard
                case 34://BlueCam
                case 35://BlueCard Ki
                case 36://Fordulatszám
                case 37://Benzinszint
                case 38://Baseline
                case 39:
                case 63:
                case 88://Belépetető
                case 89://BlueLevelPhoto
                case 90://BlueGalaxy 104
                case 91://BlueGalaxy 103
                case 92://Bluegalaxy 102
                case 93://BlueGalaxy 102 + CR80
                    return true;
                case 25://kullancs 3
                    if (Kullancs3Template.DictKullancs3Template[(di.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template].ListEszkozNaploAdatSpec.Contains(DBEszkozNaploAdat.KARTYA_SZAM))
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }
                
        /// <summary>
        /// Belépetést tudó eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz belépetést tudó
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIBelepteto(int eszkozTipus)
        {
            // The fixed card-reader list of IsIKartyaErkezett without 13, 17 and 24, and without
            // the template-dependent 25.
            switch (eszkozTipus)
            {

                case 1://cardkey
                case 9://cardkey plus
                case 30://BlueCard
                case 34://BlueCam
                case 35://BlueCard Ki
                case 36://Fordulatszám
                case 37://Benzinszint
                case 38://Baseline
                case 39:
                case 63:
                case 88://Belépetető
                case 89://BlueLevelPhoto
                case 90://BlueGalaxy 104
                case 91://BlueGalaxy 103
                case 92://Bluegalaxy 102
                case 93://BlueGalaxy 102 + CR80
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Jármű működését tudó eszköz
        /// </summary>
        /// <param name="eszkozTipus">Eszköz tipus</param>
        /// <returns>
        /// <value>true</value> ha eszköz járművi működés
        /// <value>false</value> ellenkező esetben
        /// </returns>
        public static bool IsIJarmu(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 13://TETRA nyomkövető
                case 17://GPS nyomkövető
                case 25://kullancs 3
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsIUtvonalCsomopont(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 13:
                return true;
                default:
                return false;
            }
        }

        /// <summary>
        /// Ids 1, 2, 4, 6, 9 and 145 return true. The listed ids 3, 5, 7 and 8 break out of the
        /// switch and, like every unlisted id, return false.
        /// </summary>
        public static bool IsINaploFile(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 1://cardkey
                case 2://tap
                case 4://akku
                case 6://bluecard
                case 9://cardkey plus
                case 145://elektromos akku
                    return true;
                case 3://bluecam
                case 5://bluecard Ki
                case 7://fordulatszam
                case 8://benzinszint
                    break;
            }
            return false;
        }

        /// <summary>
        /// Defaults the other way round from IsINaploFile. The listed ids 0 to 9, 11, 22 and 145
        /// return false, while 10 and 12 to 21 break out and fall through to true along with every
        /// unlisted id, so 30 gives true and 145 gives false. Both methods return false for 3, 5, 7
        /// and 8, but disagree on 1, 2, 4, 6, 9 and 145.
        /// </summary>
        public static bool IsINaploFile2(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 0://FileServer
                case 1://cardkey
                case 2://tap
                case 3://bluecam
                case 4://akku
                case 5://bluecard Ki
                case 6://bluecard
                case 7://fordulatszám
                case 8://benzinszint
                case 9://cardkey plus
                case 11:
                case 22:
                case 145://elektromos akku
                    return false;

                case 10://belepteto
                case 12://tetra
                case 13://nyomkovető
                case 14://baseline
                case 15:
                case 16://bizalom
                case 17://gpsnyomkovető
                case 18:
                case 19://kullancs
                case 20:
                case 21://kullancs-3
                    break;
            }
            return true;
        }

        #endregion
    }
}
