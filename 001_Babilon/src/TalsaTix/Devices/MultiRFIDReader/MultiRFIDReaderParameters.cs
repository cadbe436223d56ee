using TalsaTix.Communications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Funkcio paraméter típus
    /// </summary>
    public class ParameterMultiRFIDFunkcio : ParameterNumber
    {

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        /// <param name="minValue">Adatbeviteli objektum minimum értéke</param>
        /// <param name="maxValue">Adatbeviteli objektum maximum értéke</param>

        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
           string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue) : base(name, index, value, pt, labelName,
                tooltip, dt, IsVisible, minValue, maxValue)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
            string tooltip, VisualType dt, bool IsVisible) : base(name, index, value, pt, labelName,
                 tooltip, dt, IsVisible)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        /// <param name="comboboxItems">Lista, ha comboboxon jelenítjük meg</param>
        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
           string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems) : base(name, index, value, pt, labelName,
                 tooltip, dt, IsVisible, comboboxItems)
        {
        }

        /// <summary>
        /// Paraméter másolása
        /// </summary>
        /// <returns></returns>
        public override AParameter Copy()
        {
            // The copy passes ComboBoxItems to the list-taking constructor, so MinValue and
            // MaxValue are set afterwards, because that constructor does not receive them.
            return new ParameterMultiRFIDFunkcio(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems) {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled,
            };
        }

        /// <summary>
        /// Objektum byte[]-á alakítása
        /// </summary>
        /// <returns>Byte tömb</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The stored value is a combo index from 0 to 4. The device expects 0, 1, 2, 4 or
                // 8, so index 3 becomes 4 and index 4 becomes 8.
                ushort val = (ushort)_value;
                ushort kuldendo = 0;
                // An index outside 0..4 has no case here, so kuldendo stays 0 and the reader
                // receives 0.
                switch (val)
                {
                    case 0:
                        kuldendo = 0;
                        break;
                    case 1:
                        kuldendo = 1;
                        break;
                    case 2:
                        kuldendo = 2;
                        break;
                    case 3:
                        kuldendo = 4;
                        break;
                    case 4:
                        kuldendo = 8;
                        break;
                }
                // The result is always two bytes, because kuldendo is a ushort. This must agree
                // with the UInt16 parameter type and with ReadUInt16 in FromBytes.
                bw.Write(kuldendo);

                bw.Flush();
                // GetBuffer returns the stream's whole internal array, not just the written bytes.
                // It has the expected length only because the capacity was set to GetSize().
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Objektum kiolvasása a bájtokból
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            // Only a short buffer is rejected. Bytes beyond the first value are ignored.
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);
                ushort val = br.ReadUInt16();
                // This is the reverse of the mapping in ToBytes: device values 4 and 8 become
                // indexes 3 and 4.
                switch (val)
                {
                    case 0:
                        _value = 0;
                        break;
                    case 1:
                        _value = 1;
                        break;
                    case 2:
                        _value = 2;
                        break;
                    case 4:
                        _value = 3;
                        break;
                    case 8:
                        _value = 4;
                        break;
                    // An unknown device value falls back to index 0, the first combo entry,
                    // instead of throwing.
                    default:
                        _value = 0;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Szinkronozás paraméter típus
    /// </summary>
    public class ParameterMultiRFIDSzinkronizalas : ParameterNumber
    {

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        /// <param name="minValue">Adatbeviteli objektum minimum értéke</param>
        /// <param name="maxValue">Adatbeviteli objektum maximum értéke</param>
        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName,
          string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue) : base(name, index, value, pt, labelName,
               tooltip, dt, IsVisible, minValue, maxValue)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName,
            string tooltip, VisualType dt, bool IsVisible) : base(name, index, value, pt, labelName,
                 tooltip, dt, IsVisible)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name">Ez a név kerül be az adatbázisba</param>
        /// <param name="index">Index, eszközön ennyi lesz az azonosítója</param>
        /// <param name="value">A paraméter értéke string formátumban </param>
        /// <param name="pt">Paraméter típusa</param>
        /// <param name="labelName">Datagridben megjelenő paraméter név</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="dt">Melyik objektum fogja megjeleníteni a megadott értéket</param>
        /// <param name="IsVisible">Megjelenjen a datagridben vagy sem</param>
        /// <param name="comboboxItems">Lista, ha comboboxon jelenítjük meg</param>
        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName,
           string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems) : base(name, index, value, pt, labelName,
                 tooltip, dt, IsVisible, comboboxItems)
        {
        }

        /// <summary>
        /// Paraméter másolása
        /// </summary>
        /// <returns></returns>
        public override AParameter Copy()
        {
            return new ParameterMultiRFIDSzinkronizalas(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems) {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled
            };
        }

        /// <summary>
        /// Objektum byte[]-á alakítása
        /// </summary>
        /// <returns>Byte tömb</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The value is a single byte to match the Byte parameter type. Indexes 0..3 map to
                // device values 0, 1, 2 and 6, so index 3 becomes 6.
                byte val = (byte)_value;
                byte kuldendo = 0;
                // Any other index has no case, so the reader receives 0.
                switch (val)
                {
                    case 0:
                        kuldendo = 0;
                        break;
                    case 1:
                        kuldendo = 1;
                        break;
                    case 2:
                        kuldendo = 2;
                        break;
                    case 3:
                        kuldendo = 6;
                        break;
                }
                bw.Write(kuldendo);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Objektum kiolvasása a bájtokból
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);
                byte val = br.ReadByte();
                // This is the reverse of the ToBytes mapping, so device value 6 becomes index 3.
                // Any unknown value becomes index 0.
                switch (val)
                {
                    case 0:
                        _value = 0;
                        break;
                    case 1:
                        _value = 1;
                        break;
                    case 2:
                        _value = 2;
                        break;
                    case 6:
                        _value = 3;
                        break;
                    default:
                        _value = 0;
                        break;
                }
            }
        }
    }
    

    /// <summary>
    /// Multi RFID konfigurációs paraméterek
    /// </summary>
    public class MultiRFIDReaderParameters : AParameters
    {
        /// <summary>
        /// Ennyi paramétert kell beolvasnia a készüléknek ha bejelölte a csak alapértékek küldése opciót
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 10;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MultiRFIDReaderParameters()
        {
            // The Add calls below fix the packet order through the order of dictionary values.
            // Each parameter's position must match its index and the reader's layout.
            ListAzonosErtekuParameterek = new List<AParameter>();
            //A paraméterek betöltése egy dictionary-ba
            DictParameters = new Dictionary<string, AParameter>();

            AParameter p;

            p = new ParameterNumber(MultiRFIDReaderParameterName.RekordDarabszam.ToString(), 1, "2", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.FileLezarasHatarido.ToString(), 2, "60", ParameterType.UInt16, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.LedVillogasPeriodusIdeje.ToString(), 3, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.KartyaMegtartasIdeje.ToString(), 4, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            DictParameters.Add(p.DBName, p);
            p = new ParameterMultiRFIDFunkcio(MultiRFIDReaderParameterName.EszkozFunkcio.ToString(), 5, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető", VisualType.ComboBox, false, new List<string>() { "Ismeretlen","Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.ReleIdo.ToString(), 6, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.ZummerIdejeOk.ToString(), 7, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.ZummerIdejeHiba.ToString(), 8, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(MultiRFIDReaderParameterName.SorosPortSebesseg.ToString(), 9, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true, new List<string>() { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            DictParameters.Add(p.DBName, p);
            // Uzemmod's index equals MIN_PARAMETER_COUNT, so it is the first parameter that the
            // size and read loops below skip, and it is read separately.
            p = new ParameterNumber(MultiRFIDReaderParameterName.Uzemmod.ToString(), (byte)MIN_PARAMETER_COUNT, "2", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true, new List<string>() { "Normál üzemmód", "Automatikus küldés", "Autonóm üzemmód" });
            DictParameters.Add(p.DBName, p);
            // Szinkronizalas is its own type because its combo index must be translated to a
            // device value (0, 1, 2, 6) instead of being sent as is.
            p = new ParameterMultiRFIDSzinkronizalas(MultiRFIDReaderParameterName.Szinkronizalas.ToString(), 11, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true, new List<string>() { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            DictParameters.Add(p.DBName, p);
            // Parameters added after this one are also ignored by the fixed reads in FromBytes
            // unless they are handled there too.
            p = new ParameterNumber(MultiRFIDReaderParameterName.ReleInvertalas.ToString(), 12, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true, new List<string>() { "Nem", "Igen", "" });
            DictParameters.Add(p.DBName, p);            
        }

        /// <summary>
        /// Paraméterek másolása
        /// </summary>
        /// <param name="p"></param>
        public MultiRFIDReaderParameters(MultiRFIDReaderParameters p)
        {
            // Each parameter is copied, so editing the new set does not change the source.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var item in p.DictParameters.Values)
            {
                DictParameters.Add(item.DBName, item.Copy());
            }

            // The list is rebuilt from the new dictionary, so it points at the copied parameters
            // and not at the originals. It therefore needs every DBName in the list to exist in
            // the dictionary.
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
            }
        }

        /// <summary>
        /// Paraméterek másolása
        /// </summary>
        /// <returns>Klónozott paraméter objektum</returns>
        public override IParameters Copy()
        {
            // The default constructor builds a full default set, and the lines below then replace
            // it completely.
            MultiRFIDReaderParameters p = new MultiRFIDReaderParameters();

            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (var item in DictParameters.Values)
            {
                p.DictParameters.Add(item.DBName, item.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in this.ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[item.DBName]);
            }
           

            return p;
        }

        /// <summary>
        /// Stringgé alakítás
        /// </summary>
        /// <returns>A paraméterek stringként</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in DictParameters.Values)
            {
                sb.Append(String.Format("P: {0} ", item.ToString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Paraméterhez való hozzáférés
        /// </summary>
        /// <param name="dpn">Paraméter neve</param>
        /// <returns>Paraméter</returns>
        public AParameter this[MultiRFIDReaderParameterName dpn]
        {
            get
            {
                // A missing name throws KeyNotFoundException.
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }
      
        /// <summary>
        /// Paraméterek byte-ba csomagoláshoz szükséges méret
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            /* MIKROKONTROLLER FELÉ KÜLDÉS MÉRETE */

            int result = 2; //verzió azonosítás hossza

            // Every parameter is counted. The first two bytes are the version written by ToBytes.
            foreach (var item in DictParameters.Values)
            {
                result += item.GetSize();
            }

            return result;
        }

        /// <summary>
        /// A paraméterek byte-okból csomagolásakor a megkapott byte buffer méretének megállapítása
        /// Azért van külön ez a metódus hogy a batch paraméterekhez ne kelljen így is a teljeset küldeni
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            /* MIKROKONTROLLERTŐL BEOLVASÁS MÉRETE */

            int result = 2; //verzió azonosítás hossza

            // The loop counter starts at 1, so it stops before the tenth value. Only the first
            // nine parameters, indexes 1..9, are counted as the minimum read size.
            int i = 1;
            foreach (var item in DictParameters.Values)
            {
                if (i == MIN_PARAMETER_COUNT)
                    break;
                result += item.GetSize();

                i++;
            }

            return result;
        }

        /// <summary>
        /// Paraméterek bájtokból csomagolása
        /// </summary>
        /// <returns>Csomagolt bájtok</returns>
        public override byte[] ToBytes()
        {
            /* MIKROKONTROLLER FELÉ KÜLDÉS MÉRETE */

            int PacketSize = GetSize(); // csomag összeállítása
            using (MemoryStream ms = new MemoryStream(PacketSize))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The version comes first. Its two bytes are the 2 already counted in GetSize.
                bw.Write(Verzio);

                foreach (var item in DictParameters.Values)
                {
                    // Each parameter is written in dictionary order with no tags, so the order of
                    // the constructor's Add calls is the wire format.
                    bw.Write(item.ToBytes());
                }


                bw.Flush();

                // The returned array is the stream's internal buffer, which is exactly GetSize()
                // long because it was preallocated.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Bájtok paraméterekké alakítása
        /// </summary>
        /// <param name="data">A kiolvasott paraméterek bájtokként</param>
        public override void FromBytes(byte[] data)
        {
            //Mikrokontrollertől méret betöltése
            int iMicroPacketSize = GetSizeFromBytes();

            //Ha kisebb, mintha nem jó
            if (data.Length < iMicroPacketSize)
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);

                Verzio = br.ReadUInt16();

                // Only the first nine parameters are read in the loop. The remaining ones may be
                // absent in shorter packets.
                int i = 1;
                foreach (var item in DictParameters.Values)
                {
                    if (i == MIN_PARAMETER_COUNT)
                        break;
                    item.FromBytes(br.ReadBytes(item.GetSizeFromBytes()));

                    i++;
                }

                AParameter ap = this[MultiRFIDReaderParameterName.Uzemmod];                
                // The trailing optional parameters are read by name, in this order, so the order
                // must match the order the reader sends them in.
                Packets.ReadFromReaderCheckLength(br, ap);

                ap = this[MultiRFIDReaderParameterName.Szinkronizalas];
                Packets.ReadFromReaderCheckLength(br, ap);

                ap = this[MultiRFIDReaderParameterName.ReleInvertalas];
                Packets.ReadFromReaderCheckLength(br, ap);
            }
        }
    }
}
