/*
 * Defines the small node's device parameter set: a fixed catalogue of 21 configurable parameters,
 * each stored in DictParameters under its enum name together with its display text, default,
 * limits, group and position number. The instance constructor builds the catalogue, while the copy
 * constructor and Copy make deep copies whose ListAzonosErtekuParameterek refer to the copied
 * parameters, not to the source ones. The indexer reaches a parameter through
 * TalsaTixWeatherStationKisNodeParameterName. ToBytes writes the version and then the parameters
 * for enum values 1 to 21. FromBytes reads the version and the first 20 at fixed sizes, then hands
 * the last one to a length-checked read, so GetSizeFromBytes gives the minimum length it accepts.
 */
using TalsaTix.Communications;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
    public class TalsaTixWeatherStationKisNodeParameters : AParameters
    {
        /// <summary>
        /// Option texts for the combo-style radio parameters. They are static, so every instance
        /// shares the same lists, filled once by the static constructor.
        /// </summary>
        private static List<String> _listLoraChannel;
        private static List<String> _listLoraBandwidth;
        private static List<String> _listLoraSpreadfactor;
        private static List<String> _listLoraCodingrate;
        
        /// <summary>
        /// Runs once before the type is first used, so the lists are complete before any instance
        /// constructor passes them to a parameter.
        /// </summary>
        static TalsaTixWeatherStationKisNodeParameters()//statikus konstruktor
        { 
            _listLoraChannel = new List<string>();
            _listLoraBandwidth = new List<string>();
            _listLoraSpreadfactor = new List<string>();
            _listLoraCodingrate = new List<string>();
		    // Adds one entry per whole MHz from 868 up to 915, so 48 entries, with 868MHz at list
		    // index 0.
		    for(var i=868;i<916;i++)
		    {
        		_listLoraChannel.Add(string.Format("{0}MHz",i));
		    }
    		// Ten bandwidth entries in ascending order; the LORA_BANDWIDTH parameter below has
    		// default "8" and Offset 0.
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
    		// Seven spreading-factor entries, doubling from 64 to 4096 chips per symbol.
    		_listLoraSpreadfactor.Add(string.Format("64  chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("128 chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("256 chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("512 chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("1024 chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("2048 chips/symbol"));
    		_listLoraSpreadfactor.Add(string.Format("4096 chips/symbol"));
    		// Four coding-rate entries, from 4/5 to 4/8.
    		_listLoraCodingrate.Add(string.Format("4/5"));
    		_listLoraCodingrate.Add(string.Format("4/6"));
    		_listLoraCodingrate.Add(string.Format("4/7"));
    		_listLoraCodingrate.Add(string.Format("4/8"));
        }

        /// <summary>
        /// Builds the full default catalogue. The second constructor argument of each parameter
        /// runs 1 to 21 in the order they are added, matching the enum values that ToBytes and
        /// FromBytes walk. Dictionary.Add throws if two parameters share a DBName.
        /// </summary>
        public TalsaTixWeatherStationKisNodeParameters()
        {
            // Created empty here and never filled by this constructor, so a fresh instance has no
            // linked same-valued parameters.
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            this.DictParameters = new Dictionary<string, AParameter>();
            //configure paraméterek:
            AParameter p;//sima konfigurálható paraméter

            // The channel list begins at 868MHz, and this parameter is given Offset 1 with default
            // "0". IsEnabled = false is set on every parameter in this constructor except the two
            // SZENZOR_AKTIV entries, which keep the default of their type.
            p = new ParameterByteNumberWithOffset(TalsaTixWeatherStationKisNodeParameterName.LORA_CHANNEL.ToString(), 1, "0","Rádió csatorna", "",true, TalsaTixWeatherStationKisNodeParameters._listLoraChannel) //tulajdonság beállítása
                {Offset = 1, IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p); //hozzáadása a listához

            // Byte-typed number box limited to 0–20 dBm, with 20 as the default.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LORA_POWER.ToString(), (byte)2, "20", ParameterType.Byte, "Rádió kimenő adóteljesítmény [dBm]:", "", VisualType.NumBox, true, 0, 20)
                {IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterByteNumberWithOffset(TalsaTixWeatherStationKisNodeParameterName.LORA_BANDWIDTH.ToString(), 3, "8","Rádió sávszélesség", "",true, TalsaTixWeatherStationKisNodeParameters._listLoraBandwidth) //tulajdonság beállítása
                {Offset = 0, IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterByteNumberWithOffset(TalsaTixWeatherStationKisNodeParameterName.LORA_SPREADFACTOR.ToString(), 4, "1","Rádió spreadfactor", "",true, TalsaTixWeatherStationKisNodeParameters._listLoraSpreadfactor) //tulajdonság beállítása
                {Offset = 6, IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            // Uses an inline two-entry Off/On list, not one of the static lists, and defaults to
            // "1".
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LORA_LNABOOST.ToString(), (byte)5, "1", ParameterType.Byte, "Rádió LnaBoost", "", VisualType.ComboBox,true
                , new List<string>() { "Off", "On" }) //tulajdonság beállítása
                {IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterByteNumberWithOffset(TalsaTixWeatherStationKisNodeParameterName.LORA_CODINGRATE.ToString(), 6, "0","Rádió codingrate", "",true, TalsaTixWeatherStationKisNodeParameters._listLoraCodingrate) //tulajdonság beállítása
                {Offset = 1, IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            // UInt16 values take the full 0 to UInt16.MaxValue range; the default is 3000 ms.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LORA_TIMEOUT.ToString(), (byte)7, "3000", ParameterType.UInt16, "Rádió buffer várakozási idő [ms]:", "Max ennyi ms várakozás a buffer-ra ha tele van.", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false }; //editálható-e
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            // Log settings go to group 6. The event count is held to 1–250, and the close period
            // has a lower limit of 10 seconds.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LOG_MAX_COUNT.ToString(), (byte)8, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)9, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)10, "300", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            // The description says 0 switches the tilt check off. Values are scaled in 0.063 g
            // steps, so the default 20 comes to about 1.26 g.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.GSZENZOR_ELDOLES_KUSZOB.ToString(), (byte)11, "20", ParameterType.Byte, "G szenzor eldőlés küszöbérték [0,063 g]", "0 = Kikapcsolva", VisualType.NumBox, true, 0, 255)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 7;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            // No limits or IsEnabled are passed here, so range and editability come from the
            // ParameterNumber defaults. The default 65535 sets all 16 bits of the UInt16.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV.ToString(), (byte)12, "65535", ParameterType.UInt16, "Szenzor aktív", "", VisualType.NumBox, true);
            p.ParameterGroup = 7;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.LEVELNEDVESSEG_KALIBRALAS.ToString(), (byte)13, "350", ParameterType.UInt16, "Levélnedvesség szenzornál melyik AD értéktől nedves", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 7;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.ESOSZENZOR_KALIBRALAS.ToString(), (byte)14, "25", ParameterType.Byte, "Esőszenzornál 107 ml folyadék hány impulzus", "", VisualType.NumBox, true, 0, 255)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 7;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_RADIO_STATE_TIME.ToString(), (byte)15, "10", ParameterType.UInt16, "Rádió kommunikáció állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_RADIO_PERIOD_TIME.ToString(), (byte)16, "600", ParameterType.UInt16, "Rádió kommunikáció periódus ideje [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_MERES_STATE_TIME.ToString(), (byte)17, "1", ParameterType.UInt16, "Mérés állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
            {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_MERES_PERIOD_TIME.ToString(), (byte)18, "60", ParameterType.UInt16, "Mérés periódus ideje [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_GPS_STATE_TIME.ToString(), (byte)19, "60", ParameterType.UInt16, "GPS állapot ideje [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához

            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), (byte)20, "90", ParameterType.UInt16, "GPS resetelési idő ha nem jön adat [másodperc]", "", VisualType.NumBox, true, 0, UInt16.MaxValue)
                {IsEnabled = false}; //editálható-e
            p.ParameterGroup = 5;
            this.DictParameters.Add(p.DBName, p);//hozzáadása a listához
            

            // Added last, at position 21. FromBytes reads it separately from the first 20, through
            // a length-checked read.
            p = new ParameterNumber(TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV_2.ToString(), (byte)21, "65535", ParameterType.UInt16, "Szenzor aktív 2", "", VisualType.NumBox, true); //tulajdonság beállítása
            p.ParameterGroup = 7;
            this.DictParameters.Add(p.DBName, p); //hozzáadása a listához

        }
        /// <summary>
        /// Osztály másoló konstruktora
        /// </summary>
        /// <param name="p"> a paraméter osztály mester példánya </param>
        public TalsaTixWeatherStationKisNodeParameters(TalsaTixWeatherStationKisNodeParameters p)
        {
            // Every source parameter is duplicated with its own Copy, so changing a value in the
            // copy leaves the source untouched.
            this.DictParameters = new Dictionary<string, AParameter>();
            //configure paraméterek másolása:
            foreach (TalsaTix.Devices.AParameter par in p.DictParameters.Values)
            {
                this.DictParameters.Add(par.DBName, par.Copy());
            }

            // The list is rebuilt from the new dictionary by DBName, so its entries are the same
            // objects as the copied dictionary values. A list entry whose DBName is missing from
            // the dictionary throws KeyNotFoundException.
            this.ListAzonosErtekuParameterek = new List<TalsaTix.Devices.AParameter>();
            //azonos értékű paraméterek listájának másolása: 
            foreach (TalsaTix.Devices.AParameter parAzonosErtekuPar in p.ListAzonosErtekuParameterek)
            {
                //megkeresi a hozzá tartozó másolatot és azt hozzáadja a listához
                this.ListAzonosErtekuParameterek.Add(this.DictParameters[parAzonosErtekuPar.DBName]);
            }
        }

        #region Publikus metódusok
        /// <summary>
        /// Paraméter visszaadása típus alapján
        /// </summary>
        /// <param name="dpn">Paraméter típus</param>
        /// <returns></returns>
        public AParameter this[TalsaTixWeatherStationKisNodeParameterName dpn]
        {
            // The enum value is turned into its name to form the key. A value that names no added
            // parameter throws KeyNotFoundException.
            get { return DictParameters[dpn.ToString()]; }
            set
            {
                // Replaces the parameter under that name, or adds it if the name is not yet
                // present.
                DictParameters[dpn.ToString()] = value;
            }
        }
        /// <summary>
        /// Interfész paraméter másolat készitése
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            // The new instance first gets the default catalogue from the parameterless
            // constructor. Its dictionary is then swapped for copies of the current values, so the
            // result carries this instance's values, not the defaults.
            TalsaTixWeatherStationKisNodeParameters copy = new TalsaTixWeatherStationKisNodeParameters();
            Dictionary<string, AParameter> dictCopy = new Dictionary<string, AParameter>();

            //a default értékek helyett a jelenlegi értékek másolása
            foreach (TalsaTix.Devices.AParameter par in this.DictParameters.Values)
            {
                dictCopy.Add(par.DBName, par.Copy());
            }
            // The whole dictionary is replaced rather than updated key by key, so parameters that
            // exist only in this instance are carried over as well.
            copy.DictParameters = dictCopy;

            // Same rebuild as in the copy constructor: the same-valued list must point at
            // parameters in copy.DictParameters, not at this instance's objects.
            copy.ListAzonosErtekuParameterek = new List<TalsaTix.Devices.AParameter>();

            //azonos értékű paraméterek listájának másolása:
            foreach (TalsaTix.Devices.AParameter parAzonosErtekuPar in this.ListAzonosErtekuParameterek)
            {
                //megkeresi a hozzá tartozó másolatot és azt hozzáadja a listához
                copy.ListAzonosErtekuParameterek.Add(copy.DictParameters[parAzonosErtekuPar.DBName]);
            }
            return copy;
        }
        /// <summary>
        /// Paraméter csomag méretének lekérdezése
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // Two bytes for the version, the same count FromBytes uses when it reads it with
            // ReadUInt16. Each parameter then adds its own GetSize.
            int size = 2;//verzió paraméter
            foreach (var v in this.DictParameters.Values)
            {
                size += v.GetSize();
            }
            return size;
        }
        /// <summary>
        /// A paraméter csomag minimális méretének lekérdezése (verzió és az első 20 paraméter)
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            // Sums the version and the first 20 values as the dictionary enumerates them. With
            // insertion order, that leaves out SZENZOR_AKTIV_2, the last one added.
            int size = 2;//verzió paraméter
            int cnt = 1;
            foreach (var v in this.DictParameters.Values)
            {

                size += v.GetSize(); 
                // cnt is 1 when the first parameter is added, so the loop stops right after the
                // 20th size is added. With fewer than 20 parameters, all of them are counted.
                if(cnt == 20)
                {
                    break;
                }
                cnt++;
            }

            return size;
        }
        /// <summary>
        /// Paraméter csomag tartalmának visszaadása bytos alakban
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The stream's capacity is preallocated to GetSize, which covers the version plus all
            // 21 parameters.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(this.GetSize()))
            {

                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this.Verzio);
                // Walks enum values 1 to 21 in order, so the byte layout follows the enum values
                // and not the dictionary's order. Each value must name a key present in
                // DictParameters.
                for (byte i = 1; i <= 21; i++)
                {
                    AParameter p = this[(TalsaTixWeatherStationKisNodeParameterName)i];
                    bw.Write(p.ToBytes());
                }

                bw.Flush();
                // GetBuffer returns the stream's internal array, whose length is its capacity, not
                // the count of bytes written. The bytes written must therefore equal GetSize for
                // the array to hold exactly the packet.
                return ms.GetBuffer();

            }
        }
        /// <summary>
        /// Paraméter csomag feltöltése bytokból
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            // Any packet shorter than the version plus the first 20 parameters is rejected with a
            // PacketException before reading begins. Longer packets pass this check, and any bytes
            // left after the reads below are not used.
            int reqiredSize = this.GetSizeFromBytes();
            if (data.Length < reqiredSize)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, reqiredSize));
            using (System.IO.Stream stream = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(stream);
                //A verzió be olvasása
                this.Verzio = br.ReadUInt16();
                // Each of the first 20 parameters takes exactly its own GetSize bytes in enum
                // order. The length check above guarantees these reads never run past the end of
                // the data.
                for (byte i = 1; i <= 20; i++)
                {
                    AParameter p = this[(TalsaTixWeatherStationKisNodeParameterName)i];
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                }
                // The 21st parameter is kept out of the minimum size check. Its read goes through
                // Packets.ReadFromReaderCheckLength instead of a fixed ReadBytes.
                AParameter szenzorAktiv2 = this[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV_2];
                Packets.ReadFromReaderCheckLength(br, szenzorAktiv2);
                
            }
        }
        #endregion
    }
}
