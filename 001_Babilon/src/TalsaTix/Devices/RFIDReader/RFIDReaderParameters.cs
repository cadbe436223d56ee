/*
 * Holds an RFID reader's configuration parameters in a dictionary keyed by each parameter's
 * DBName, and turns them into and out of a byte packet. The default constructor registers five
 * parameters. Copy and the copy constructor clone every parameter and rebuild
 * ListAzonosErtekuParameterek so it points at the clones. ToBytes writes the 2-byte version and
 * then every parameter in dictionary enumeration order. FromBytes reads the version and then only
 * the first five parameters in that same order, so both sides depend on the order in which the
 * parameters were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TalsaTix.Devices.RFIDReader
{
    public class RFIDReaderParameters : AParameters
    {
        /// <summary>
        /// The counters in GetSizeFromBytes and FromBytes start at 1 and stop when they reach this
        /// value, so those loops handle at most five parameters, which is the number the default
        /// constructor adds.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 6;

        /// <summary>
        /// Each Add throws ArgumentException on a duplicate DBName. The second constructor argument
        /// runs from 1 to 5 in insertion order, and the function parameter also gets a five-entry
        /// list for its ComboBox.
        /// </summary>
        public RFIDReaderParameters()
        {
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            this.DictParameters = new Dictionary<string, AParameter>();

            //0
            AParameter p = new ParameterNumber(RFIDReaderParameterName.SorosPortSebesseg.ToString(), 1, "115200", ParameterType.UInt32, "Soros porti sebesség", "Soros porti sebesség", TalsaTix.WPF.Controls.VisualType.NumBox, true  );
            DictParameters.Add(p.DBName, p);
            //1
            p = new ParameterRFIDFunkcio(RFIDReaderParameterName.EszkozFunkcio.ToString(), 2, "0", ParameterType.Byte, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető", TalsaTix.WPF.Controls.VisualType.ComboBox, false, new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            DictParameters.Add(p.DBName, p);
            //2
            p = new ParameterNumber(RFIDReaderParameterName.ReleIdo.ToString(), 3, "10", ParameterType.Byte, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", TalsaTix.WPF.Controls.VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);
            //3
            p = new ParameterNumber(RFIDReaderParameterName.FileLezarasHatarido.ToString(), 4, "60", ParameterType.Byte, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", TalsaTix.WPF.Controls.VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);
            //4
            p = new ParameterNumber(RFIDReaderParameterName.RekordDarabszam.ToString(), 5, "1", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", TalsaTix.WPF.Controls.VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Makes a deep copy of the source. List entries are looked up by DBName in the new
        /// dictionary, so both collections share the clones and none point back to the source; a
        /// list entry whose DBName is missing throws KeyNotFoundException.
        /// </summary>
        public RFIDReaderParameters(RFIDReaderParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter parameter in p.DictParameters.Values)
                DictParameters.Add(parameter.DBName, parameter.Copy());

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter parameter in p.ListAzonosErtekuParameterek)
                ListAzonosErtekuParameterek.Add(DictParameters[parameter.DBName]);
        }

        /// <summary>
        /// The five parameters built by the default constructor are thrown away when the dictionary
        /// is replaced; unlike the copy constructor, Verzio is carried over here.
        /// </summary>
        public override IParameters Copy()
        {
            RFIDReaderParameters tmp = new RFIDReaderParameters();
            tmp.DictParameters = new Dictionary<string, AParameter>();

            foreach (AParameter p in DictParameters.Values)
                tmp.DictParameters.Add(p.DBName, p.Copy());

            tmp.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter parameter in ListAzonosErtekuParameterek)
                tmp.ListAzonosErtekuParameterek.Add(tmp.DictParameters[parameter.DBName]);

            tmp.Verzio = Verzio;
            return tmp;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter p in DictParameters.Values)
                sb.Append(String.Format("P: {0} ", p.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Looks parameters up by the enum value's name. Get throws KeyNotFoundException for a name
        /// that was never registered, and set adds or replaces.
        /// </summary>
        public AParameter this[RFIDReaderParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        public override int GetSize()
        {
            // The 2 bytes count the version, matching the ReadUInt16 in FromBytes; each parameter
            // then adds its own GetSize.
            int size = 2; //VerziÃ³
            foreach (AParameter p in DictParameters.Values)
                size += p.GetSize();
            return size;
        }

        public override int GetSizeFromBytes()
        {
            // Same sum as GetSize, but it stops after five parameters, which gives the minimum
            // packet length that FromBytes accepts.
            int size = 2; //VerziÃ³
            int i = 1;
            foreach (AParameter p in DictParameters.Values)
            {
                if (i == MIN_PARAMETER_COUNT) break;
                size += p.GetSize();
                i++;
            }
            return size;
        }

        public override byte[] ToBytes()
        {
            // The stream's capacity is preset to GetSize. GetBuffer returns the stream's internal
            // array rather than a trimmed copy, so its length equals that capacity whenever the
            // writes fit within it.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter binaryWriter = new BinaryWriter(ms);

                //VerziÃ³
                binaryWriter.Write(this.Verzio);
                foreach (AParameter p in DictParameters.Values)
                    binaryWriter.Write(p.ToBytes());

                binaryWriter.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Rejects data shorter than GetSizeFromBytes, then reads the fields in the order ToBytes
        /// wrote them; bytes after the fifth parameter are left unread.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data.Length < size) throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader binaryReader = new BinaryReader(stream);
                Verzio = binaryReader.ReadUInt16();
                int i = 1;
                foreach (AParameter p in DictParameters.Values)
                {
                    if (i == MIN_PARAMETER_COUNT) break;
                    // Each parameter takes exactly its GetSizeFromBytes bytes from the stream, so
                    // a wrong size shifts every parameter after it.
                    p.FromBytes(binaryReader.ReadBytes(p.GetSizeFromBytes()));
                    i++;
                }
            }
        }
    }
}
