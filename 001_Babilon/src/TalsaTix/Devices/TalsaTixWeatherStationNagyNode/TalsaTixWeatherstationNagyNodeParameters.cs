/*
 * Holds the configuration of the weather station node as 21 typed parameters keyed by their enum
 * name, and converts it to and from bytes. The instance constructor creates each parameter with
 * its default, label, limits and group. The static constructor fills the LoRa choice lists those
 * parameters display. ToBytes writes Verzio and then the parameters in enum order 1 to
 * SZENZOR_AKTIV_2. FromBytes reads Verzio as a UInt16, requires the first 20 parameters and reads
 * the last one separately. Copy and the copy constructor give copies whose
 * ListAzonosErtekuParameterek points into the new dictionary.
 */
using System.Collections.Generic;

using TalsaTix.Communications;
using TalsaTix.UI.Utilities;
using System.IO;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
      public class TalsaTixWeatherStationNagyNodeParameters : AParameters
      {
            /// <summary>
            /// Each parameter gets its enum name as DBName and dictionary key, and the second
            /// argument runs 1 to 21 in the order of adding. DictParameters.Add throws on a
            /// repeated DBName, so each name can appear only once. ListAzonosErtekuParameterek
            /// starts empty.
            /// </summary>
            public TalsaTixWeatherStationNagyNodeParameters()
            {
                  ListAzonosErtekuParameterek = new List<AParameter>();
                  DictParameters = new Dictionary<string, AParameter>();

                  // The as-cast cannot yield null because parameter was just created as
                  // ParameterByteNumberWithOffset. Offset is set after construction and differs
                  // per list: 1 for channel and coding rate, 0 for bandwidth, 6 for spread factor.
                  AParameter parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationNagyNodeParameterName.LORA_CHANNEL.ToString(), 1, "0", "Rádió csatorna", "", true, _listLoraChannel);
                  (parameter as ParameterByteNumberWithOffset).Offset = 1;
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LORA_POWER.ToString(), 2, "20", ParameterType.Byte, "Rádió kimenő adóteljesítmény [dBm]:", "", VisualType.NumBox, true, 0, 20);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationNagyNodeParameterName.LORA_BANDWIDTH.ToString(), 3, "8", "Rádió sávszélesség", "", true, _listLoraBandwidth);
                  (parameter as ParameterByteNumberWithOffset).Offset = 0;
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationNagyNodeParameterName.LORA_SPREADFACTOR.ToString(), 4, "1", "Rádió spreadfactor", "", true, _listLoraSpreadfactor);
                  (parameter as ParameterByteNumberWithOffset).Offset = 6;
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  // LnaBoost is a plain ParameterNumber shown as a two-item ComboBox, not an
                  // offset list parameter.
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LORA_LNABOOST.ToString(), 5, "1", ParameterType.Byte, "Rádió LnaBoost", "", VisualType.ComboBox, true, new List<string>() { "Off", "On" });
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationNagyNodeParameterName.LORA_CODINGRATE.ToString(), 6, "0", "Rádió codingrate", "", true, _listLoraCodingrate);
                  (parameter as ParameterByteNumberWithOffset).Offset = 1;
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LORA_TIMEOUT.ToString(), 7, "3000", ParameterType.UInt16, "Rádió buffer várakozási idő [ms]:", "Max ennyi ms várakozás a buffer-ra ha tele van.", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Lora;
                  DictParameters.Add(parameter.DBName, parameter);
                  // Unlike most entries, the lower limit here is 1, and LOG_CLOSE_PERIOD_TIME
                  // below has a lower limit of 10.
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LOG_MAX_COUNT.ToString(), 8, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Log;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 9, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Log;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 10, "300", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Log;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.GSZENZOR_ELDOLES_KUSZOB.ToString(), 11, "20", ParameterType.Byte, "G szenzor eldőlés küszöbérték [0,063 g]", "0 = Kikapcsolva", VisualType.NumBox, true, 0, 255);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Szenzor;
                  DictParameters.Add(parameter.DBName, parameter);
                  // SZENZOR_AKTIV and SZENZOR_AKTIV_2 are the only entries built without min/max
                  // arguments and without IsEnabled = false, so they keep ParameterNumber's
                  // defaults. Their default 65535 has all 16 bits set.
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV.ToString(), 12, "65535", ParameterType.UInt16, "Szenzor aktív", "", VisualType.NumBox, true);
                  parameter.ParameterGroup = (int)ParameterGroup.Szenzor;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.LEVELNEDVESSEG_KALIBRALAS.ToString(), 13, "350", ParameterType.UInt16, "Levélnedvesség szenzornál melyik AD értéktől nedves", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Szenzor;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.ESOSZENZOR_KALIBRALAS.ToString(), 14, "25", ParameterType.Byte, "Esőszenzornál 107 ml folyadék hány impulzus", "", VisualType.NumBox, true, 0, 255);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Szenzor;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_RADIO_STATE_TIME.ToString(), 15, "10", ParameterType.UInt16, "Rádió kommunikáció állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_RADIO_PERIOD_TIME.ToString(), 16, "600", ParameterType.UInt16, "Rádió kommunikáció periódus ideje [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_MERES_STATE_TIME.ToString(), 17, "1", ParameterType.UInt16, "Mérés állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_MERES_PERIOD_TIME.ToString(), 18, "60", ParameterType.UInt16, "Mérés periódus ideje [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_GPS_STATE_TIME.ToString(), 19, "60", ParameterType.UInt16, "GPS állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 20, "90", ParameterType.UInt16, "GPS resetelési idő ha nem jön adat [másodperc]", "", VisualType.NumBox, true, 0, 65535);
                  parameter.IsEnabled = false;
                  parameter.ParameterGroup = (int)ParameterGroup.Management;
                  DictParameters.Add(parameter.DBName, parameter);
                  // This is the last entry. ToBytes uses its enum value as the loop bound, and
                  // FromBytes reads it apart from the fixed 20.
                  parameter = new ParameterNumber(TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV_2.ToString(), 21, "65535", ParameterType.UInt16, "Szenzor aktív 2", "", VisualType.NumBox, true);
                  parameter.ParameterGroup = (int)ParameterGroup.Szenzor;
                  DictParameters.Add(parameter.DBName, parameter);
            }

            //Copy ctor
            public TalsaTixWeatherStationNagyNodeParameters(TalsaTixWeatherStationNagyNodeParameters p)
            {
                  // Copies only p's parameters and does not run the default constructor's list of
                  // 21. Each entry is the result of that parameter's Copy().
                  DictParameters = new Dictionary<string, AParameter>();
                  foreach (AParameter param in p.DictParameters.Values)
                  {
                        DictParameters.Add(param.DBName, param.Copy());
                  }

                  ListAzonosErtekuParameterek = new List<AParameter>();
                  // The list is rebuilt by DBName lookup in the new dictionary, so its entries are
                  // the same objects as the new dictionary's values, not p's. A list entry whose
                  // DBName is absent from p's dictionary throws KeyNotFoundException.
                  foreach (AParameter param in p.ListAzonosErtekuParameterek)
                  {
                        ListAzonosErtekuParameterek.Add(DictParameters[param.DBName]);
                  }
            }

            /// <summary>
            /// Looks up by the enum member's name. Getting an absent name throws
            /// KeyNotFoundException. Setting adds or replaces the dictionary entry but leaves
            /// ListAzonosErtekuParameterek untouched, so the list can keep the old object. A number
            /// cast to the enum with no matching member turns into its digits via ToString and is
            /// not found.
            /// </summary>
            public AParameter this[TalsaTixWeatherStationNagyNodeParameterName dpn]
            {
                  get
                  {
                        return DictParameters[dpn.ToString()];
                  }
                  set
                  {
                        DictParameters[dpn.ToString()] = value;
                  }
            }

            public override IParameters Copy()
            {
                  // The fresh instance builds all 21 defaults, which are discarded when
                  // DictParameters is replaced by copies of this instance's parameters. The list
                  // is then relinked to those copies, as in the copy constructor.
                  TalsaTixWeatherStationNagyNodeParameters param = new TalsaTixWeatherStationNagyNodeParameters();
                  param.DictParameters = new Dictionary<string, AParameter>();
                  foreach (AParameter pa in DictParameters.Values)
                  {
                        param.DictParameters.Add(pa.DBName, pa.Copy());
                  }
                  param.ListAzonosErtekuParameterek = new List<AParameter>();
                  foreach (AParameter pa in ListAzonosErtekuParameterek)
                  {
                        param.ListAzonosErtekuParameterek.Add(param.DictParameters[pa.DBName]);
                  }
                  return param;
            }

            public override int GetSize()
            {
                  // Two bytes for the version plus the size every parameter reports. Order does
                  // not matter because only the sum is used; with an empty dictionary the result
                  // is 2.
                  int size = 2;

                  foreach (AParameter ap in DictParameters.Values)
                  {
                        size += ap.GetSize();
                  }
                  return size;
            }

            /// <summary>
            /// Shared by all instances. The static constructor runs before the first instance
            /// constructor, so these lists are already filled when the parameters receive them.
            /// </summary>
            private static List<string> _listLoraChannel;
            private static List<string> _listLoraBandwidth;
            private static List<string> _listLoraSpreadfactor;
            private static List<string> _listLoraCodingrate;
            static TalsaTixWeatherStationNagyNodeParameters()
            {
                  _listLoraChannel = new List<string>();
                  _listLoraBandwidth = new List<string>();
                  _listLoraSpreadfactor = new List<string>();
                  _listLoraCodingrate = new List<string>();

                  // Adds 868 through 915 inclusive, 48 entries: index 0 is "868MHz" and index 47
                  // is "915MHz".
                  for (int i = 868; i < 916; i++)
                  {
                        _listLoraChannel.Add(string.Format("{0}MHz", i));
                  }
                  
                  // Ten bandwidth choices, from index 0 = 7.8KHz to index 9 = 500KHz, in insertion
                  // order.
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

                  // Seven spread factor choices. Each doubles the previous, from 64 to 4096
                  // chips/symbol.
                  _listLoraSpreadfactor.Add(string.Format("64  chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("128 chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("256 chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("512 chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("1024 chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("2048 chips/symbol"));
                  _listLoraSpreadfactor.Add(string.Format("4096 chips/symbol"));

                  // Four coding rates, index 0 = 4/5 through index 3 = 4/8.
                  _listLoraCodingrate.Add(string.Format("4/5"));
                  _listLoraCodingrate.Add(string.Format("4/6"));
                  _listLoraCodingrate.Add(string.Format("4/7"));
                  _listLoraCodingrate.Add(string.Format("4/8"));
            }

      #region Base functions

            /// <summary>
            /// Sums 2 and the sizes of the first MIN_PARAMETER_COUNT values the dictionary
            /// enumerates; pcounter stops the loop at the 20th. With 21 parameters, one is left out
            /// of the minimum. With fewer than 20, all are summed.
            /// </summary>
            public override int GetSizeFromBytes()
            {
                  int lengthMinimum = 2;
                  int pcounter = 1;
                  foreach (AParameter pa in DictParameters.Values)
                  {
                        lengthMinimum += pa.GetSize();
                        if (pcounter == MIN_PARAMETER_COUNT) break;
                        pcounter++;
                  }
                  return lengthMinimum;
            }

            /// <summary>
            /// Number of parameters FromBytes always reads, enum values 1 to 20. It must agree with
            /// GetSizeFromBytes so that the length check covers every fixed read.
            /// </summary>
            const int MIN_PARAMETER_COUNT = 20;
            /// <summary>
            /// Walks enum values 1 to SZENZOR_AKTIV_2 instead of the dictionary, so the wire order
            /// is the enum order whatever the insertion order. Every value in that range needs a
            /// dictionary entry, or the indexer throws.
            /// </summary>
            public override byte[] ToBytes()
            {
                  // Capacity is GetSize(). GetBuffer returns the stream's internal array, whose
                  // length equals that capacity as long as the writes stay within it.
                  using (MemoryStream ms = new MemoryStream(GetSize()))
                  {
                        BinaryWriter bw = new BinaryWriter(ms);
                        bw.Write(Verzio);
                        for (byte i = 1; i <= (byte)TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV_2; i++)
                        {
                              AParameter parameter = this[(TalsaTixWeatherStationNagyNodeParameterName)i];
                              bw.Write(parameter.ToBytes());
                        }
                        bw.Flush();
                        return ms.GetBuffer();
                  }
            }

            public override void FromBytes(byte[] data)
            {
                  // Input shorter than the minimum throws PacketException before anything is read.
                  // Example: if the 20 counted parameters total N bytes, N + 2 bytes pass and N +
                  // 1 are rejected.
                  int minsize = GetSizeFromBytes();
                  if (data.Length < minsize) throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minsize));
                  using (Stream inputStream = new MemoryStream(data))
                  {
                        BinaryReader br = new BinaryReader(inputStream);

                        // BinaryReader reads little-endian, so these are the first two bytes, low
                        // byte first; the size methods count them.
                        Verzio = br.ReadUInt16();

                        AParameter parameter;
                        // Each parameter takes exactly its GetSize() bytes in enum order, so a
                        // parameter whose size changes shifts every later one.
                        for (byte i = 1; i <= MIN_PARAMETER_COUNT; i++)
                        {
                              parameter = this[(TalsaTixWeatherStationNagyNodeParameterName)i];
                              parameter.FromBytes(br.ReadBytes(parameter.GetSize()));
                        }

                        // The 21st parameter is not counted in the minimum length and goes through
                        // Packets.ReadFromReaderCheckLength instead of a plain fixed-size read.
                        parameter = this[TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV_2];
                        Packets.ReadFromReaderCheckLength(br, parameter);
                  }
            }

      #endregion
      }
}
