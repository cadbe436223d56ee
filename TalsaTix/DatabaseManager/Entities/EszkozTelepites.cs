/*
 * Holds one device's installation state with ApaNev, IsApa and a connection IP address, and gives
 * it a binary form through IPacket. Setters raise PropertyChanged only on a real change. Setting
 * Allapot or DTAllapot also refills its paired display string. AllapotValtozas stamps a new state
 * with the current time, and Refresh copies another instance. ToBytes and FromBytes keep one field
 * order: device Id, state byte, MicroDateTime timestamp, IP address text.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class EszkozTelepites : EntityBase, IPacket
    {
        private DBDevice _eszkoz;
        private string _apaNev;
        private bool _isApa;
        private EszkozTelepitesAllapot _allapot;
        private string _allapotString;
        private DateTime _dtAllapot;
        private string _dtAllapotString;
        private string _csatlakozasiIPCim;

        /// <summary>
        /// Reported by GetSize and GetSizeFromBytes. FromBytes rejects shorter input, and ToBytes
        /// uses this as the stream's starting capacity.
        /// </summary>
        public const int SIZE = 31;

        /// <summary>
        /// Setting DTAllapot here also fills DTAllapotString through its setter.
        /// </summary>
        public EszkozTelepites()
        {
            DTAllapot = DateTime.Now;
            CsatlakozasiIPCim = "";

        }
        /// <summary>
        /// This constructor does not set DTAllapot, so it stays DateTime.MinValue. DTAllapotString
        /// and AllapotString stay null until their setters run.
        /// </summary>
        public EszkozTelepites(DBDevice eszkoz)
        {
            Eszkoz = eszkoz;
            CsatlakozasiIPCim = "";
        }

        /// <summary>
        /// Any value outside the listed cases, including an undefined number cast to the enum,
        /// yields "Ismeretlen".
        /// </summary>
        public static string GetAllapotString(EszkozTelepitesAllapot allapot)
        {
            switch (allapot)
            {
                case EszkozTelepitesAllapot.Offline: return "Offline";
                case EszkozTelepitesAllapot.CimzesFolyamatban: return "Kapcsolatfelvétel folyamatban";
                case EszkozTelepitesAllapot.CimzesSikeres: return "Kapcsolatfelvétel sikeres";
                case EszkozTelepitesAllapot.CimzesSikertelen: return "Kapcsolatfelvétel sikertelen";
                case EszkozTelepitesAllapot.InicializalasFolyamatban: return "Inicializálás folyamatban";
                case EszkozTelepitesAllapot.InicializalasSikertelen: return "Inicializálás sikertelen";
                case EszkozTelepitesAllapot.Online: return "Online";
                default: return "Ismeretlen";
            }
        }


        public DBDevice Eszkoz { get { return _eszkoz; } set { if (_eszkoz != value) { _eszkoz = value; OnPropertyChanged("Eszkoz"); } } }
        public string ApaNev { get { return _apaNev; } set { if (_apaNev != value) { _apaNev = value; OnPropertyChanged("ApaNev"); } } }
        public bool IsApa { get { return _isApa; } set { if (_isApa != value) { _isApa = value; OnPropertyChanged("IsApa"); } } }
        /// <summary>
        /// AllapotString is reassigned before the equality check, so it follows every assignment
        /// even when Allapot itself does not change.
        /// </summary>
        public EszkozTelepitesAllapot Allapot { get { return _allapot; } set { AllapotString = GetAllapotString(value); if (_allapot != value) { _allapot = value; OnPropertyChanged("Allapot"); } } }
        public string AllapotString { get { return _allapotString; } set { if (_allapotString != value) { _allapotString = value; OnPropertyChanged("AllapotString"); } } }
        /// <summary>
        /// DateTime.MinValue gives an empty DTAllapotString, and any other value is formatted as
        /// yyyy.MM.dd HH:mm:ss. This happens before the change check.
        /// </summary>
        public DateTime DTAllapot { get { return _dtAllapot; } set { if (value != DateTime.MinValue) DTAllapotString = value.ToString("yyyy.MM.dd HH:mm:ss"); else DTAllapotString = ""; if (_dtAllapot != value) { _dtAllapot = value; OnPropertyChanged("DTAllapot"); } } }
        public string DTAllapotString { get { return _dtAllapotString; } set { if (_dtAllapotString != value) { _dtAllapotString = value; OnPropertyChanged("DTAllapotString"); } } }
        public string CsatlakozasiIPCim { get { return _csatlakozasiIPCim; } set { if (_csatlakozasiIPCim != value) { _csatlakozasiIPCim = value; OnPropertyChanged("CsatlakozasiIPCim"); } } }

        /// <summary>
        /// State first, then timestamp, so DTAllapot records the moment of this change.
        /// </summary>
        public void AllapotValtozas(EszkozTelepitesAllapot allapot)
        {
            Allapot = allapot;
            DTAllapot = DateTime.Now;
        }

        /// <summary>
        /// Eszkoz is refreshed in place, not replaced, so this instance's Eszkoz must already be
        /// non-null. The other fields go through their setters and notify only on change.
        /// </summary>
        public void Refresh(EszkozTelepites cs)
        {
            ApaNev = cs.ApaNev;
            IsApa = cs.IsApa;
            Eszkoz.Refresh(cs.Eszkoz);
            Allapot = cs.Allapot;
            DTAllapot = cs.DTAllapot;
            CsatlakozasiIPCim = cs.CsatlakozasiIPCim;
        }

        public int GetSize()
        {
            return SIZE;
        }
        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        /// <summary>
        /// Needs Eszkoz set, because its Id is the first value written.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream writer = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(writer);
                w.Write(_eszkoz.Id);
                w.Write((byte)Allapot);
                w.Write(new MicroDateTime(DTAllapot).ToBytes());
                // The IP text is handed to Packets.GetBytesFromString with a length of 20.
                w.Write(Packets.GetBytesFromString(CsatlakozasiIPCim, 20));
                w.Flush();
                // GetBuffer returns the stream's internal array, whose length is its capacity, not
                // a trimmed copy of the written bytes.
                return writer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new ArgumentException("A 'data' mérete túl kicsi.");
            using (MemoryStream writer = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(writer);
                // A new DBDevice with only Id filled replaces any existing Eszkoz.
                Eszkoz = new DBDevice();
                uint id = 0;
                Packets.ReadFromReader(r, ref id);
                Eszkoz.Id = id;
                byte value = 0;
                Packets.ReadFromReader(r, ref value);
                Allapot = (EszkozTelepitesAllapot)value;
                MicroDateTime dt = new MicroDateTime();
                Packets.ReadFromReader(r,dt);
                DTAllapot = dt.ToDateTime();
                // Whatever follows the 4-byte Id, the 1-byte state and the 7 bytes counted for the
                // timestamp becomes the IP string. For example, a 31-byte input gives 31 − 12 = 19
                // bytes.
                CsatlakozasiIPCim = Packets.GetStringFromBytes(r.ReadBytes(data.Length - (4+1+7)), 0);
            }
        }
    }
}
