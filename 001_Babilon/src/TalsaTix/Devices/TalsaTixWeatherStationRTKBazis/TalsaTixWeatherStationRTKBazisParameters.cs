/*
 * Defines this device's twelve settings, their defaults and ranges, and their binary form. A
 * static constructor fills the label lists used by the list-based radio settings, and the default
 * constructor then builds every parameter, keyed in DictParameters by its enum name. ToBytes and
 * FromBytes write or read a two-byte version and then walk enum values 1 to 12 through the
 * indexer, so each of those values must name a key built here. Copy and the copy constructor clone
 * every parameter and repoint ListAzonosErtekuParameterek at the clones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class TalsaTixWeatherStationRTKBazisParameters : AParameters
    {
        /// <summary>
        /// Label lists shared by every instance and filled once by the static constructor, before
        /// any instance is built.
        /// </summary>
        private static List<string> _listLoraChannel = new List<string>();
        private static List<string> _listLoraBandwidth = new List<string>();
        private static List<string> _listLoraSpreadfactor = new List<string>();
        private static List<string> _listLoraCodingrate = new List<string>();
        
        /// <summary>
        /// Number of parameters that ToBytes and FromBytes transfer, as enum values 1 to 12.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 12;

        static TalsaTixWeatherStationRTKBazisParameters()
        {
            #region Távirányító

            // One entry per whole megahertz from 868 up to 915, giving 48 channel labels.
            for (int i = 868; i < 916; i++)
            {
                _listLoraChannel.Add(string.Format("{0}MHz", i));
            }

            // Ten bandwidth labels, then seven spreadfactor and four codingrate labels; each list
            // is handed as built to its parameter's constructor, so the parameter receives the
            // entries in exactly this order.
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

            _listLoraCodingrate.Add(string.Format("{0}", "4/5"));
            _listLoraCodingrate.Add(string.Format("{0}", "4/6"));
            _listLoraCodingrate.Add(string.Format("{0}", "4/7"));
            _listLoraCodingrate.Add(string.Format("{0}", "4/8"));

            #endregion
        }

		/// <summary>
		/// Builds all twelve parameters with their defaults, and ListAzonosErtekuParameterek starts
		/// empty here. Each DictParameters.Add throws ArgumentException on a repeated DBName, so
		/// each enum name can be used only once.
		/// </summary>
		public TalsaTixWeatherStationRTKBazisParameters():base()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

			AParameter p;

            #region Távirányító

            // Rádió
            p = new ParameterByteNumberWithOffset((TalsaTixWeatherStationRTKBazisParameterName.LORA_CHANNEL).ToString(), 1, "0", "Rádió csatorna",
              "", true, _listLoraChannel)
            { Offset = 1 };
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LORA_POWER).ToString(), 2, "20", ParameterType.Byte, "Rádió kimenő adóteljesítmény [dBm]:",
              "", VisualType.NumBox, true,
              0, 20);
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterByteNumberWithOffset((TalsaTixWeatherStationRTKBazisParameterName.LORA_BANDWIDTH).ToString(), 3, "8", "Rádió sávszélesség",
              "", true, _listLoraBandwidth)
            { Offset = 0 };
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterByteNumberWithOffset((TalsaTixWeatherStationRTKBazisParameterName.LORA_SPREADFACTOR).ToString(), 4, "1", "Rádió spreadfactor",
              "", true, _listLoraSpreadfactor)
            { Offset = 6 };
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            // LORA_LNABOOST is a numeric Byte but is shown through a combo box with the labels Off
            // and On instead of a number box.
            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LORA_LNABOOST).ToString(), 5, "1", ParameterType.Byte, "Rádió LnaBoost", "",
              VisualType.ComboBox, true,
              new List<string>() { "Off", "On" });
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterByteNumberWithOffset((TalsaTixWeatherStationRTKBazisParameterName.LORA_CODINGRATE).ToString(), 6, "0", "Rádió codingrate",
              "", true, _listLoraCodingrate)
            { Offset = 1 };
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LORA_TIMEOUT).ToString(), 7, "3000", ParameterType.UInt16, "Rádió buffer várakozási idő [ms]:",
               "Max ennyi ms várakozás a buffer-ra ha tele van.", VisualType.NumBox, true,
               0, UInt16.MaxValue);
            p.ParameterGroup = 8;
            DictParameters.Add(p.DBName, p);

            #endregion Távirányító

            #region Log Folder

            // Of the numeric settings, only LOG_MAX_COUNT (1 to 250) and LOG_CLOSE_PERIOD_TIME
            // (from 10) have a lower bound above zero.
            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LOG_MAX_COUNT).ToString(), 8, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true,
                1,
                250);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LOG_CLOSE_PERIOD_TIME).ToString(), 9, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true,
                10,
                UInt16.MaxValue);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.LOG_STATUSZ_PERIOD_TIME).ToString(), 10, "300", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true,
                0,
                UInt16.MaxValue);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            #endregion Log Folder

            #region Távirányító Folder

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_STATE_TIME).ToString(), 11, "10", ParameterType.UInt16, "Rádió kommunikáció állapot ideje [másodperc]", "", VisualType.NumBox, true,
              0,
              UInt16.MaxValue);
            p.ParameterGroup = 5;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber((TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_PERIOD_TIME).ToString(), 12, "60", ParameterType.UInt16, "Rádió kommunikáció periódus ideje [másodperc]", "", VisualType.NumBox, true,
              0,
              UInt16.MaxValue);
            p.ParameterGroup = 5;
            DictParameters.Add(p.DBName, p);

            #endregion Távirányító
        }
		
        /// <summary>
        /// Deep copy: every parameter is cloned with its own Copy, then the list is rebuilt from
        /// the clones by DBName, so the list and the dictionary share the same new objects. A list
        /// entry whose DBName is missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        public TalsaTixWeatherStationRTKBazisParameters(TalsaTixWeatherStationRTKBazisParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();

            foreach (var parameter in p.DictParameters.Values)
            {
                DictParameters.Add(parameter.DBName, parameter.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var parameter in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[parameter.DBName]);
            }
        }

        /// <summary>
        /// Looks up by the enum's name. Reading an absent name throws KeyNotFoundException, while
        /// setting replaces or adds the dictionary entry without touching
        /// ListAzonosErtekuParameterek.
        /// </summary>
        public AParameter this[TalsaTixWeatherStationRTKBazisParameterName dpn]
        {
            get
            {
                var param = DictParameters[dpn.ToString()];
                return param;
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        public override IParameters Copy()
        {
            // The new instance first builds its own defaults, which the fresh dictionary below
            // then discards in favour of clones of this instance's parameters.
            TalsaTixWeatherStationRTKBazisParameters parameters = new TalsaTixWeatherStationRTKBazisParameters();
            parameters.DictParameters = new Dictionary<string, AParameter>();

            foreach (var parameter in DictParameters.Values)
            {
                parameters.DictParameters.Add(parameter.DBName, parameter.Copy());
            }

            parameters.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var parameter in ListAzonosErtekuParameterek)
            {
                parameters.ListAzonosErtekuParameterek.Add(parameters.DictParameters[parameter.DBName]);
            }

            return parameters;

        }

        /// <summary>
        /// Two bytes for the version plus every parameter's own size. If each Byte parameter
        /// reports 1 and each UInt16 parameter reports 2, the twelve here give 2 + 7 + 10 = 19.
        /// </summary>
        public override int GetSize()
        {
            int size = 2;

            foreach (var parameter in DictParameters.Values)
            {
                size += parameter.GetSize();
            }

            return size;
        }

        /// <summary>
        /// Adds only the first twelve values the dictionary enumerates, the same count that ToBytes
        /// and FromBytes handle; with exactly twelve parameters it equals GetSize.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int size = 2;
            int i = 1;

            foreach (var parameter in DictParameters.Values)
            {
                size += parameter.GetSize();

                if (i == 12)
                {
                    return size;
                }

                i++;
            }

            return size;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Written first; FromBytes reads it back with ReadUInt16, and GetSize counts two
                // bytes for it.
                bw.Write(Verzio);

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    // The loop counter is cast to the enum, so parameters reach the wire in enum
                    // value order 1 to 12, not in dictionary order.
                    var parameter = this[(TalsaTixWeatherStationRTKBazisParameterName)(byte)i];
                    bw.Write(parameter.ToBytes());
                }

                bw.Flush();

                // Whole internal buffer of the stream, whose capacity is GetSize(); it matches the
                // bytes written when every parameter's ToBytes length equals its GetSize.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
			int size = GetSizeFromBytes();
			// A null array fails here with NullReferenceException, and bytes beyond the twelve
			// parameters are left unread.
			if (data.Length < size)
				throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, size));
        
			using (Stream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                Verzio = br.ReadUInt16();

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    var parameter = this[(TalsaTixWeatherStationRTKBazisParameterName)(byte)i];
                    // Each parameter gets exactly as many bytes as its current GetSize reports, so
                    // these sizes must match the sender's layout for the later parameters to line
                    // up.
                    parameter.FromBytes(br.ReadBytes(parameter.GetSize()));
                }                
            }
        }
    }
}
