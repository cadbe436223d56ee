#region Using

using System;
using TalsaTix.Classes;
using TalsaTix.Communications;

#endregion

namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Az egyszerű mérés csomag.
    /// </summary>
    public class WeatherStationMeasure130Packet : EntityBase, ILog, IPacket
    {
        #region Private tagváltozók

        private float _data1 = 0;      // PB_BattPower
        private float _data2 = 0;      // XBee_RSSI
        private uint _data3 = 0;      // Kihagyva (null adat)
        private uint _data4 = 0;      // Kihagyva (null adat)
        private uint _data5 = 0;      // Kihagyva (null adat)
        private float _battV = 0;      // Battery Voltage
        private float _pTemp_C = 0;    // Panel Temperature
        private float _airTC = 0;      // Air Temperature
        private float _rh = 0;         // Relative Humidity
        private float _slrW = 0;       // Solar Inst. Power
        private float _slrkj = 0;      // Solar Integrated Energy
        private float _t107_C = 0;     // TCase Temperature (soil temperature)
        private float _lwmW = 0;       // Leaf Wet Inst.
        private float _lwmDry = 0;     // Leaf Wet Drying 30sec
        private float _lwmCon = 0;     // Leaf Wet Constant.  30sec
        private float _lwmWet = 0;     // Leaf Wet Wetting 30sec
        private float _vw_1 = 0;       // Soil VWC 30 min
        private float _pa_uS_1 = 0;    // Soil Pa_uS 30 min
        private float _vw_2 = 0;       // Soil VWC 30 min
        private float _pa_uS_2 = 0;    // Soil Pa_uS 30 min
        private float _vw_3 = 0;       // Soil VWC 30 min
        private float _pa_uS_3 = 0;    // Soil Pa_uS 30 min
        private float _ws_ms = 0;      // WindSpeed
        private float _windDir = 0;    // Wind Direction
        private float _rain_mm = 0;    // RainTot (mm)
        private float _rTime_1 = 0;    // Raintime(1)
        private float _rTime_2 = 0;    // Raintime(2)
        private float _rTime_3 = 0;    // Raintime(3)
        private float _rTime_4 = 0;    // Raintime(4)
        private float _rTime_5 = 0;    // Raintime(5)
        private float _rTime_6 = 0;    // Raintime(6)
        private float _rTime_7 = 0;    // Raintime(7)
        private float _rTime_8 = 0;    // Raintime(8)
        private float _rTime_9 = 0;    // Raintime(9)
        private float _data35 = 0;     // IntTempP
        private byte[] _adat = null;   // Teljes byte csomag
        public const int ROUND = 6;    // Csomagkezelésnél a float értékeket kerekíteni kell

        #endregion

        #region Konstruktor függvények

        /// <summary>
        /// Construktor
        /// </summary>
        public WeatherStationMeasure130Packet()
        {
        }

        #endregion

        #region Public tagváltozók

        /// <summary>
        /// PB_BattPower
        /// </summary>
        public float Data1 { get { return _data1; } set { _data1 = value; } }

        /// <summary>
        /// XBee_RSSI
        /// </summary>
        public float Data2 { get { return _data2; } set { _data2 = value; } }

        /// <summary>
        /// Kihagyva
        /// </summary>
        public float Data3 { get { return (float)_data3; } }

        /// <summary>
        /// Kihagyva
        /// </summary>
        public float Data4 { get { return (float)_data4; } }

        /// <summary>
        /// Kihagyva
        /// </summary>
        public float Data5 { get { return (float)_data5; } }

        /// <summary>
        /// Battery Voltage
        /// </summary>
        public float BattV { get { return _battV; } set { _battV = value; } }

        /// <summary>
        /// Panel Temperature
        /// </summary>
        public float PTemp_C { get { return _pTemp_C; } set { _pTemp_C = value; } }

        /// <summary>
        /// Air Temperature
        /// </summary>
        public float AirTC { get { return _airTC; } set { _airTC = value; } }

        /// <summary>
        /// Relative Humidity
        /// </summary>
        public float RH { get { return _rh; } set { _rh = value; } }

        /// <summary>
        /// Solar Inst. Power
        /// </summary>
        public float SlrW { get { return _slrW; } set { _slrW = value; } }

        /// <summary>
        /// Solar Integrated Energy
        /// </summary>
        public float Slrkj { get { return _slrkj; } set { _slrkj = value; } }

        /// <summary>
        /// TCase Temperature (soil temperature)
        /// </summary>
        public float T107_C { get { return _t107_C; } set { _t107_C = value; } }

        /// <summary>
        /// Leaf Wet Inst.
        /// </summary>
        public float LWmW { get { return _lwmW; } set { _lwmW = value; } }

        /// <summary>
        /// Leaf Wet Drying 30sec
        /// </summary>
        public float LWMDry { get { return _lwmDry; } set { _lwmDry = value; } }

        /// <summary>
        /// Leaf Wet Constant.  30sec
        /// </summary>
        public float LWMCon { get { return _lwmCon; } set { _lwmCon = value; } }

        /// <summary>
        /// Leaf Wet Wetting 30sec
        /// </summary>
        public float LWMWet { get { return _lwmWet; } set { _lwmWet = value; } }

        /// <summary>
        /// Soil Water Content     (m³/m³), Avg 30 min
        /// </summary>
        public float VW_1 { get { return _vw_1; } set { _vw_1 = value; } }

        /// <summary>
        /// Soil Dielectric Conductivity (μS/cm), Avg 30 min
        /// </summary>
        public float PA_uS_1 { get { return _pa_uS_1; } set { _pa_uS_1 = value; } }

        /// <summary>
        /// Soil Water Content     (m³/m³) Avg 30 min
        /// </summary>
        public float VW_2 { get { return _vw_2; } set { _vw_2 = value; } }

        /// <summary>
        /// Soil Dielectric Conductivity (μS/cm),  Avg 30 min
        /// </summary>
        public float PA_uS_2 { get { return _pa_uS_2; } set { _pa_uS_2 = value; } }

        /// <summary>
        /// Soil Water Content     (m³/m³),  Avg 30 min
        /// </summary>
        public float VW_3 { get { return _vw_3; } set { _vw_3 = value; } }

        /// <summary>
        /// Soil Dielectric Conductivity (μS/cm),  Avg 30 min
        /// </summary>
        public float PA_uS_3 { get { return _pa_uS_3; } set { _pa_uS_3 = value; } }

        /// <summary>
        /// WindSpeed
        /// </summary>
        public float WS_ms { get { return _ws_ms; } set { _ws_ms = value; } }

        /// <summary>
        /// Wind Direction
        /// </summary>
        public float WindDir { get { return _windDir; } set { _windDir = value; } }

        /// <summary>
        /// RainTot (mm)
        /// </summary>
        public float Rain_mm { get { return _rain_mm; } set { _rain_mm = value; } }

        /// <summary>
        /// Raintime(1)
        /// </summary>
        public float RTime_1 { get { return _rTime_1; } set { _rTime_1 = value; } }

        /// <summary>
        /// Raintime(2)
        /// </summary>
        public float RTime_2 { get { return _rTime_2; } set { _rTime_2 = value; } }

        /// <summary>
        /// Raintime(3)
        /// </summary>
        public float RTime_3 { get { return _rTime_3; } set { _rTime_3 = value; } }

        /// <summary>
        /// Raintime(4)
        /// </summary>
        public float RTime_4 { get { return _rTime_4; } set { _rTime_4 = value; } }

        /// <summary>
        /// Raintime(5)
        /// </summary>
        public float RTime_5 { get { return _rTime_5; } set { _rTime_5 = value; } }

        /// <summary>
        /// Raintime(6)
        /// </summary>
        public float RTime_6 { get { return _rTime_6; } set { _rTime_6 = value; } }

        /// <summary>
        /// Raintime(7)
        /// </summary>
        public float RTime_7 { get { return _rTime_7; } set { _rTime_7 = value; } }

        /// <summary>
        /// Raintime(8)
        /// </summary>
        public float RTime_8 { get { return _rTime_8; } set { _rTime_8 = value; } }

        /// <summary>
        /// Raintime(9)
        /// </summary>
        public float RTime_9 { get { return _rTime_9; } set { _rTime_9 = value; } }

        /// <summary>
        /// IntTempP
        /// </summary>
        public float Data35 { get { return _data35; } set { _data35 = value; } }

        /// <summary>
        /// Teljes byte csomag.
        /// </summary>
        public byte[] Adat { get { return _adat; } set { _adat = value; } }

        /// <summary>
        /// A csomag minimális mérete.
        /// </summary>
        public static int MinSize = 140;

        /// <summary>
        /// A csomag mérete.
        /// </summary>
        public static int Size = 140;

        /// <summary>
        /// Return the size of packet
        /// </summary>
        /// <returns></returns>
        public virtual int GetSize()
        {
            // Size and MinSize are public static and mutable. Changing either one affects every
            // instance and every derived packet that does not override these methods.
            return Size;
        }

        /// <summary>
        /// Visszaadja, hogy hány bájtot kell a csomag bevitelénél legalább elfogadni.
        /// </summary>
        /// <returns></returns>
        public virtual int GetSizeFromBytes()
        {
            // FromBytes uses this value as the minimum accepted length. A derived packet that
            // appends fields can override it, and longer buffers are still accepted.
            return MinSize;
        }
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A csomag visszaalakítása.
        /// </summary>
        /// <param name="data">Byte tömb</param>
        public virtual void FromBytes(byte[] data)
        {
            // Everything below needs at least this many bytes. With the default of 140 that is 35
            // fields of 4 bytes each, read one after another.
            int n = GetSizeFromBytes();

            // Both checks run before any field changes, so a rejected buffer leaves the earlier
            // values and Adat untouched.
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < n) throw new PacketException("A 'data' mérete túl kicsi.");

            // Stream létrehozása
            using (System.IO.MemoryStream s = new System.IO.MemoryStream(data))
            {
                // Olvasó létrehozása
                System.IO.BinaryReader r = new System.IO.BinaryReader(s);

                // The read order is the wire layout and must follow the packet field by field.
                // Adding, removing or swapping a line shifts every later field and changes the
                // 140-byte total in Size and MinSize.
                Packets.ReadFromReader(r, ref _data1);
                Packets.ReadFromReader(r, ref _data2);
                // Data3 to Data5 are uint fields. They are read with the uint overload, so they
                // take their own slots but are never rounded or settable. Their properties only
                // cast them to float.
                Packets.ReadFromReader(r, ref _data3);
                Packets.ReadFromReader(r, ref _data4);
                Packets.ReadFromReader(r, ref _data5);
                Packets.ReadFromReader(r, ref _battV);
                Packets.ReadFromReader(r, ref _pTemp_C);
                Packets.ReadFromReader(r, ref _airTC);
                Packets.ReadFromReader(r, ref _rh);
                Packets.ReadFromReader(r, ref _slrW);
                Packets.ReadFromReader(r, ref _slrkj);
                Packets.ReadFromReader(r, ref _t107_C);
                Packets.ReadFromReader(r, ref _lwmW);
                Packets.ReadFromReader(r, ref _lwmDry);
                Packets.ReadFromReader(r, ref _lwmCon);
                Packets.ReadFromReader(r, ref _lwmWet);
                Packets.ReadFromReader(r, ref _vw_1);
                Packets.ReadFromReader(r, ref _pa_uS_1);
                Packets.ReadFromReader(r, ref _vw_2);
                Packets.ReadFromReader(r, ref _pa_uS_2);
                Packets.ReadFromReader(r, ref _vw_3);
                Packets.ReadFromReader(r, ref _pa_uS_3);
                Packets.ReadFromReader(r, ref _ws_ms);
                Packets.ReadFromReader(r, ref _windDir);
                Packets.ReadFromReader(r, ref _rain_mm);
                Packets.ReadFromReader(r, ref _rTime_1);
                Packets.ReadFromReader(r, ref _rTime_2);
                Packets.ReadFromReader(r, ref _rTime_3);
                Packets.ReadFromReader(r, ref _rTime_4);
                Packets.ReadFromReader(r, ref _rTime_5);
                Packets.ReadFromReader(r, ref _rTime_6);
                Packets.ReadFromReader(r, ref _rTime_7);
                Packets.ReadFromReader(r, ref _rTime_8);
                Packets.ReadFromReader(r, ref _rTime_9);
                Packets.ReadFromReader(r, ref _data35);

                // Rounding to ROUND (6) decimals drops float noise before the values are stored or
                // shown. For example, 12.3400001 becomes 12.34. The uint fields are skipped here
                // because they hold whole numbers.
                _data1 = (float)Math.Round(_data1, ROUND);
                _data2 = (float)Math.Round(_data2, ROUND);
                _battV = (float)Math.Round(_battV, ROUND);
                _pTemp_C = (float)Math.Round(_pTemp_C, ROUND);
                _airTC = (float)Math.Round(_airTC, ROUND);
                _rh = (float)Math.Round(_rh, ROUND);
                _slrW = (float)Math.Round(_slrW, ROUND);
                _slrkj = (float)Math.Round(_slrkj, ROUND);
                _t107_C = (float)Math.Round(_t107_C, ROUND);
                _lwmW = (float)Math.Round(_lwmW, ROUND);
                _lwmDry = (float)Math.Round(_lwmDry, ROUND);
                _lwmCon = (float)Math.Round(_lwmCon, ROUND);
                _lwmWet = (float)Math.Round(_lwmWet, ROUND);
                _vw_1 = (float)Math.Round(_vw_1, ROUND);
                _pa_uS_1 = (float)Math.Round(_pa_uS_1, ROUND);
                _vw_2 = (float)Math.Round(_vw_2, ROUND);
                _pa_uS_2 = (float)Math.Round(_pa_uS_2, ROUND);
                _vw_3 = (float)Math.Round(_vw_3, ROUND);
                _pa_uS_3 = (float)Math.Round(_pa_uS_3, ROUND);
                _ws_ms = (float)Math.Round(_ws_ms, ROUND);
                _windDir = (float)Math.Round(_windDir, ROUND);
                _rain_mm = (float)Math.Round(_rain_mm, ROUND);
                _rTime_1 = (float)Math.Round(_rTime_1, ROUND);
                _rTime_2 = (float)Math.Round(_rTime_2, ROUND);
                _rTime_3 = (float)Math.Round(_rTime_3, ROUND);
                _rTime_4 = (float)Math.Round(_rTime_4, ROUND);
                _rTime_5 = (float)Math.Round(_rTime_5, ROUND);
                _rTime_6 = (float)Math.Round(_rTime_6, ROUND);
                _rTime_7 = (float)Math.Round(_rTime_7, ROUND);
                _rTime_8 = (float)Math.Round(_rTime_8, ROUND);
                _rTime_9 = (float)Math.Round(_rTime_9, ROUND);
                _data35 = (float)Math.Round(_data35, ROUND);
            }
            // Végén elmentjük
            Adat = data;
        }

        #endregion
    }
}
