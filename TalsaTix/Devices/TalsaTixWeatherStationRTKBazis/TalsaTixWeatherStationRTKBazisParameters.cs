/*
 * Describes the twelve configurable parameters of the RTK base and converts them to and from the
 * device's byte layout. The default constructor fills DictParameters, keyed by each parameter's
 * DBName, with defaults, limits and the option lists built once in the static constructor. ToBytes
 * and FromBytes use a two-byte Verzio followed by the parameters taken by enum value 1 to 12, so
 * the wire order follows that enum, not the dictionary. The copy constructor and Copy make deep
 * copies whose ListAzonosErtekuParameterek points into the new dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    /// <summary>
    /// RTK bázis paraméterek osztálya
    /// </summary>
    public class TalsaTixWeatherStationRTKBazisParameters : AParameters
    {
        /// <summary>
        /// Shared by every instance and filled once, by the static constructor, before first use.
        /// </summary>
        static List<string> _listLoraChannel;
        static List<string> _listLoraBandwidth;
        static List<string> _listLoraSpreadfactor;
        static List<string> _listLoraCodingrate;

        static TalsaTixWeatherStationRTKBazisParameters()
        {
            _listLoraChannel = new List<string>();

            _listLoraBandwidth = new List<string>();
            _listLoraSpreadfactor = new List<string>();
            _listLoraCodingrate = new List<string>();

            // Yields 48 channel labels, 868MHz through 915MHz, since the upper bound is exclusive.
            for (int i = 868; i < 916; i++)
            {
                _listLoraChannel.Add(string.Format("{0}MHz", i));
            }

            // Ten bandwidth labels, seven spread-factor labels and four coding-rate labels follow;
            // the radio parameters below are given these lists.
            _listLoraBandwidth.Add(string.Format("7.8KHz"));
            _listLoraBandwidth.Add(string.Format("10.4KHz"));
            _listLoraBandwidth.Add(string.Format("15.6KHz"));
            _listLoraBandwidth.Add(string.Format("20.8KHz"));
            _listLoraBandwidth.Add(string.Format("31.25KHz"));
            _listLoraBandwidth.Add(string.Format("41.7KHz"));
            _listLoraBandwidth.Add(string.Format("62.5KHz"));
            _listLoraBandwidth.Add(string.Format("125KHz"));
            _listLoraBandwidth.Add(string.Format("250KHz"));
            _listLoraBandwidth.Add(string.Format("500KHz"));

            _listLoraSpreadfactor.Add(string.Format("64  chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("128 chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("256 chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("512 chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("1024 chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("2048 chips/symbol"));
            _listLoraSpreadfactor.Add(string.Format("4096 chips/symbol"));

            _listLoraCodingrate.Add(string.Format("4/5"));
            _listLoraCodingrate.Add(string.Format("4/6"));
            _listLoraCodingrate.Add(string.Format("4/7"));
            _listLoraCodingrate.Add(string.Format("4/8"));
        }


        /// <summary>
        /// Új példány létrehozása.
        /// </summary>
        public TalsaTixWeatherStationRTKBazisParameters()
        {
            // This constructor leaves ListAzonosErtekuParameterek empty; only the copying paths
            // carry entries over.
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();
            AParameter param;

            // The second argument numbers the parameters 1 to 12 in the order added. The first
            // seven go in the RADIO group, the next three in LOGGER and the last two in BASE. Each
            // is stored under its DBName, so adding a second parameter with the same name throws
            // ArgumentException.
            param = new ParameterByteNumberWithOffset(TalsaTixWeatherStationRTKBazisParameterName.LORA_CHANNEL.ToString(), 1, 
                "0", "Rádió csatorna", "", true, _listLoraChannel) { Offset = 1 };
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            // Output power defaults to 20 and accepts 0 to 20.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LORA_POWER.ToString(), 2,
                "20", ParameterType.Byte, "Rádió kimenő adóteljesítmény [dBm]:", "", VisualType.NumBox, true, 0, 20);
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            param = new ParameterByteNumberWithOffset(TalsaTixWeatherStationRTKBazisParameterName.LORA_BANDWIDTH.ToString(), 3,
                "8", "Rádió sávszélesség", "", true, _listLoraBandwidth) { Offset = 0 };
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            param = new ParameterByteNumberWithOffset(TalsaTixWeatherStationRTKBazisParameterName.LORA_SPREADFACTOR.ToString(), 4,
                "1", "Rádió spreadfactor", "", true, _listLoraSpreadfactor) { Offset = 6 };
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            // LnaBoost is a byte chosen from Off and On, defaulting to 1.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LORA_LNABOOST.ToString(), 5,
                "1", ParameterType.Byte, "Rádió LnaBoost", "", VisualType.ComboBox, true, new List<string>() { "Off", "On" });
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            param = new ParameterByteNumberWithOffset(TalsaTixWeatherStationRTKBazisParameterName.LORA_CODINGRATE.ToString(), 6,
                "0", "Rádió codingrate", "", true, _listLoraCodingrate) { Offset = 1 };
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            // The timeout defaults to 3000 ms and may use the full UInt16 range, up to 65535.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LORA_TIMEOUT.ToString(), 7,
                "3000", ParameterType.UInt16, "Rádió buffer várakozási idő [ms]:", "Max ennyi ms várakozás a buffer-ra ha tele van.", VisualType.NumBox, true,
                0, UInt16.MaxValue);
            param.ParameterGroup = (byte)ParameterGroupName.RADIO;
            DictParameters.Add(param.DBName, param);

            // Events per log file range from 1 to 250, default 20.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LOG_MAX_COUNT.ToString(), 8,
                "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true,
                1, 250);
            param.ParameterGroup = (byte)ParameterGroupName.LOGGER;
            DictParameters.Add(param.DBName, param);

            // The close period can't go below 10 seconds; the default is 600.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 9,
                "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true,
                10, UInt16.MaxValue);
            param.ParameterGroup = (byte)ParameterGroupName.LOGGER;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 10,
                "300", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true,
                0, UInt16.MaxValue);
            param.ParameterGroup = (byte)ParameterGroupName.LOGGER;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_STATE_TIME.ToString(), 11,
                "10", ParameterType.UInt16, "Rádió kommunikáció állapot ideje [másodperc]", "", VisualType.NumBox, true,
                0, UInt16.MaxValue);
            param.ParameterGroup = (byte)ParameterGroupName.BASE;
            DictParameters.Add(param.DBName, param);

            // The last parameter's number is MIN_PARAMETER_COUNT itself, so it stays equal to the
            // count the serialisers loop to. A thirteenth parameter needs that constant raised and
            // an enum value 13 that names it.
            param = new ParameterNumber(TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_PERIOD_TIME.ToString(), MIN_PARAMETER_COUNT,
                "60", ParameterType.UInt16, "Rádió kommunikáció periódus ideje [másodperc]", "", VisualType.NumBox, true,
                0, UInt16.MaxValue);
            param.ParameterGroup = (byte)ParameterGroupName.BASE;
            DictParameters.Add(param.DBName, param);
        }

        /// <summary>
        /// Új példány létrehozása.
        /// </summary>
        /// <param name="p"></param>
        public TalsaTixWeatherStationRTKBazisParameters(TalsaTixWeatherStationRTKBazisParameters p)
        {
            // Each parameter is copied with Copy, so the new instance shares no AParameter objects
            // with p. The equal-value list is rebuilt by DBName so its entries are the copies, and
            // a listed name missing from the dictionary throws KeyNotFoundException.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in p.DictParameters.Values)
            {
                DictParameters.Add(param.DBName, param.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[param.DBName]);
            }
        }

        /// <summary>
        /// Looks up by the enum value's name; an unknown name throws KeyNotFoundException on get,
        /// while set adds or replaces the entry.
        /// </summary>
        public AParameter this[TalsaTixWeatherStationRTKBazisParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        #region IParameters Members

        public override IParameters Copy()
        {
            // The defaults built by the constructor are discarded and replaced by copies of this
            // instance's parameters.
            TalsaTixWeatherStationRTKBazisParameters p = new TalsaTixWeatherStationRTKBazisParameters();
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in DictParameters.Values)
            {
                p.DictParameters.Add(param.DBName, param.Copy());
            }
            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[param.DBName]);
            }
            return p;
        }

        public override int GetSize()
        {
            // Counts two bytes for Verzio plus each parameter's size. If the seven byte parameters
            // report 1 each and the five UInt16 ones 2 each, this gives 2 + 7 + 10 = 19.
            int size = 2;

            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
            }

            return size;
        }

        public override int GetSizeFromBytes()
        {
            int size = 2;

            // Sums only the first MIN_PARAMETER_COUNT parameters in dictionary order. With the
            // twelve the constructor adds, this equals GetSize, and extra parameters wouldn't
            // raise the minimum FromBytes demands.
            int i = 1;
            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
                if (i == MIN_PARAMETER_COUNT) { break; }
                i++;
            }

            return size;
        }

        /// <summary>
        /// Both the number of serialised parameters and the highest enum value the serialisers look
        /// up.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 12;

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Verzio goes first; FromBytes reads it back with ReadUInt16, and GetSize counts 2
                // bytes for it.
                bw.Write(Verzio);
                // The loop variable is cast to the enum, so enum values 1 to 12 must name
                // parameters present in the dictionary, or the indexer throws.
                for (byte i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter param = (AParameter)this[(TalsaTixWeatherStationRTKBazisParameterName)i];
                    bw.Write(param.ToBytes());
                }

                bw.Flush();
                // GetBuffer returns the stream's internal array, not a trimmed copy; its length
                // matches the written data when the bytes written equal the GetSize capacity
                // passed in above.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int minPacketSize = GetSizeFromBytes();
            // Input shorter than Verzio plus the twelve parameters throws PacketException naming
            // both sizes; longer input is accepted, and the extra bytes are not read.
            if (data.Length < minPacketSize)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minPacketSize));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Verzio = br.ReadUInt16();
                for (byte i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter param = (AParameter)this[(TalsaTixWeatherStationRTKBazisParameterName)i];
                    // Each parameter consumes exactly its own GetSize bytes, so the layout relies
                    // on every parameter's size being known before its bytes are read.
                    param.FromBytes(br.ReadBytes(param.GetSize()));
                }
            }
        }
        #endregion
    }
}
