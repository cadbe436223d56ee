/*
 * Holds the RFID reader's settings as named parameters keyed by their database name, and turns
 * them into a byte packet and back. The default constructor fills in five parameters with default
 * values. The copy paths duplicate every parameter and point the same-value list at the new
 * copies. A packet is a 16-bit version followed by each parameter's bytes, in the order the
 * dictionary enumerates its values, so the order of these entries defines the packet layout.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;

namespace TalsaTix.Devices.RFIDReader
{
	public class RFIDReaderParameters : AParameters
	{
		/// <summary>
		/// Loops stop when their 1-based counter reaches this value, so only positions 1 to 5 are
		/// sized and read.
		/// </summary>
		private const int MIN_PARAMETER_COUNT = 6;
		
        //Konstruktor RFIDReaderParameters-hez
		public RFIDReaderParameters()
		{
			// Starts empty, so no default parameter is marked as sharing a value with another.
			ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            AParameter p;

            // ToBytes and FromBytes walk the dictionary values in enumeration order, so the byte
            // layout depends on how these entries are enumerated.
            p = new ParameterNumber(RFIDReaderParameterName.SorosPortSebesseg.ToString(), 1, "115200", ParameterType.UInt32, "Soros porti sebesség", "Soros porti sebesség", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);
            
            p = new ParameterRFIDFunkcio(RFIDReaderParameterName.EszkozFunkcio.ToString(), 2, "0", ParameterType.Byte, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető", VisualType.ComboBox, false, new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReaderParameterName.ReleIdo.ToString(), 3, "10", ParameterType.Byte, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReaderParameterName.FileLezarasHatarido.ToString(), 4, "60", ParameterType.Byte, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReaderParameterName.RekordDarabszam.ToString(), 5, "1", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);
		}
		
		/// <summary>
		/// Copies each parameter with its own Copy; unlike Copy(), this constructor does not carry
		/// over Verzio.
		/// </summary>
		public RFIDReaderParameters(RFIDReaderParameters p)
		{
			DictParameters = new Dictionary<string, AParameter>();         
            foreach (AParameter par in p.DictParameters.Values)
            {
                DictParameters.Add(par.DBName, par.Copy());                
            }    
           	ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter par in p.ListAzonosErtekuParameterek)
            {
                // Takes the new copy by name, so the list shares instances with this dictionary
                // and not with the source; a listed name missing from the dictionary throws.
                ListAzonosErtekuParameterek.Add(DictParameters[par.DBName]);               
            }			
		}

		public override IParameters Copy()
		{
            // The default parameters built by this constructor are thrown away when the dictionary
            // is replaced below; only the new instance and its Verzio are kept.
            RFIDReaderParameters pi = new RFIDReaderParameters(); 
            pi.Verzio = Verzio;
            pi.DictParameters = new Dictionary<string, AParameter>();     
            foreach (AParameter par in DictParameters.Values)
            {
                pi.DictParameters.Add(par.DBName, par.Copy());                
            }
            pi.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter par in ListAzonosErtekuParameterek)
            {
                pi.ListAzonosErtekuParameterek.Add(pi.DictParameters[par.DBName]);               
            }
            return pi;
		}
		
		public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter p in DictParameters.Values)
            {
                sb.Append(String.Format("P: {0} ", p.ToString()));
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Get throws KeyNotFoundException for a name that was never added; set adds the entry or
        /// replaces it.
        /// </summary>
        public AParameter this[RFIDReaderParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

		// Paraméter byte-okban való mérete. Minden updatenél nőhet, új paraméter, vagy adatszerkezet változás esetén
		public override int GetSize()
		{
			// Starts at 2 bytes for the version, which FromBytes reads back as a UInt16.
			int size = 2;
			foreach (AParameter p in DictParameters.Values)
			{
				size += p.GetSize();
			}
			return size; 
		}
		
		// Azon paraméterek mérete, melyek minden protokollban szerepelnek. Ez változatlan marad a verziók során
		public override int GetSizeFromBytes()
		{
			int size = 2;
			int i = 1;
			foreach (AParameter p in DictParameters.Values)
			{
				// Sums positions 1 to 5 and breaks before the sixth, so with the five default
				// parameters the result equals GetSize.
				if (i == MIN_PARAMETER_COUNT) break;
				size += p.GetSize();
				++i;
			}
			return size; 
		}

		public override byte[] ToBytes()
		{
			// The stream is pre-sized to GetSize, and GetBuffer returns its internal array without
			// copying it.
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write(Verzio);
				foreach (AParameter p in DictParameters.Values)
				{
					bw.Write(p.ToBytes()); 
				}
				
				bw.Flush();
        		return ms.GetBuffer();        		
			}
		}
			
		public override void FromBytes(byte[] data)
		{
			int size = GetSizeFromBytes();
			// Rejects packets shorter than the version plus the first five parameters; bytes
			// beyond that are ignored.
			if (data.Length < size) throw new Exception("A csomag mérete túl kicsi.");
			using (Stream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
				Verzio = reader.ReadUInt16();
				
				int i = 1;
				foreach (AParameter param in DictParameters.Values)
				{
					if (i == MIN_PARAMETER_COUNT) break;
					// Each parameter consumes its own GetSizeFromBytes count, so reads advance
					// through the stream in the same order the parameters were written.
					param.FromBytes(reader.ReadBytes(param.GetSizeFromBytes()));
					++i;
				}
				
			}
		}
	}
}
