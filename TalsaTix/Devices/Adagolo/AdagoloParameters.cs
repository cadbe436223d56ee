/*
 * Defines the dosing device's nine configurable parameters. Each is a ParameterNumber stored in
 * DictParameters under its name, with a code from 0x01 to 0x09, a default, a type and a range. The
 * indexer reaches them by AdagoloParameterName, and ToBytes and FromBytes walk them in code order
 * after a version field. FromBytes requires the first seven parameters and reads the last two with
 * ReadFromReaderCheckLength, and GetSizeFromBytes sizes the minimum buffer to match. Copy and the
 * copying constructor rebuild the dictionary from AParameter.Copy results and point
 * ListAzonosErtekuParameterek at the new copies.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.Adagolo
{
    using Classes;
    using Communications;

    /// <summary>
    /// Adagoló paraméterei
    /// </summary> 
    public class AdagoloParameters : AParameters
    {
        /// <summary>
        /// Number of parameters a buffer must contain. GetSizeFromBytes stops summing after this
        /// many, and the first loop in FromBytes reads codes 0x01 to 0x07.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 7;

        #region Publikus tulajdonságok

        /// <summary>
        /// Ennek a példánynak a egy paraméterének értéke egy adott AdagoloParameterName-et megadva
        /// </summary>
        /// <param name="dpn">A kért paraméter</param>
        /// <returns>A kért paraméter értéke</returns>
        public AParameter this[AdagoloParameterName dpn]
        {
            // Looks up by the enum name, so each parameter must be stored under a DBName equal to
            // that name. A missing name throws KeyNotFoundException on get, while the setter adds
            // or replaces the entry.
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        #endregion Publikus tulajdonságok

        #region Publikus Metódusok

        #region Konstruktorok

        /// <summary>
        /// Default konstruktor az Adagolo paraméterek példányosítására
        /// </summary> 
        public AdagoloParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();

            // Entries are added in code order. GetSizeFromBytes relies on this when it takes the
            // first seven enumerated values as the required ones.
            AParameter p = new ParameterNumber(
                AdagoloParameterName.MM_ID_0.ToString(),
                0x01,
                @"4294967295",
                ParameterType.UInt32,
                @"Mérő modul 1 gyári száma",
                @"Mérő modul 1 gyári száma",
                VisualType.NumBox, true, 1, 4294967295L);

            // Dictionary.Add throws ArgumentException if two parameters share a DBName.
            DictParameters.Add(p.DBName, p); 
            
            p = new ParameterNumber(
                AdagoloParameterName.MM_ID_1.ToString(),
                0x02,
                @"4294967295",
                ParameterType.UInt32,
                @"Mérő modul 2 gyári száma",
                @"Mérő modul 2 gyári száma",
                VisualType.NumBox, true, 1, 4294967295L);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.DIV_RATE.ToString(),
                0x03,
                @"10000",
                ParameterType.UInt16,
                @"Osztási arány, ennyit keverünk 1 Liter üzemanyaghoz",
                @"",
                VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(p.DBName, p);
                       
            p = new ParameterNumber(
                AdagoloParameterName.FUELING_PER_TIME.ToString(),
                0x04,
                @"60",
                ParameterType.UInt16,
                @"Ennyi másodpercnek kell eltelnie két tankolás között",
                @"",
                VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.TIMER_CLK.ToString(),
                0x05,
                @"4",
                ParameterType.Byte,
                @"TMR1 Clock Source (4 = 62.6 Khz)",
                @"",
                VisualType.NumBox, true, 0, 255);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.TIMER_VALUE.ToString(),
                0x06,
                @"39286",
                ParameterType.UInt16,
                @"TMR1 Induló értéke",
                @"A két timer értékbő beállítható a szivattyú step értéke",
                VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.FUELING_MIN_TIME.ToString(),
                0x07,
                @"10",
                ParameterType.UInt16,
                @"Ennyi ideig tartania kell a tankolásnak [sec]",
                @"",
                VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.MM_ID_2.ToString(),
                0x08,
                @"4294967295",
                ParameterType.UInt32,
                @"Mérő modul 3 gyári száma",
                @"Mérő modul 3 gyári száma",
                VisualType.NumBox, true, 1, 4294967295L);

            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(
                AdagoloParameterName.FUELING_MIN_FREQ.ToString(),
                0x09,
                @"100",
                ParameterType.UInt16,
                @" Minimum frekvencia (fordulatszám) tankoláskor",
                @"",
                VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Létrehozza paraméter példányt a kapott paraméter proto másolásával
        /// </summary>
        /// <param name="p">Másolandó példány</param>
        public AdagoloParameters(AdagoloParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter a in p.DictParameters.Values)
            {
                DictParameters.Add(a.DBName, a.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter a in p.ListAzonosErtekuParameterek)
            {
                // Each entry is looked up by name in the new dictionary, so the list refers to the
                // copies rather than to the source's parameter objects.
                ListAzonosErtekuParameterek.Add(DictParameters[a.DBName]);
            }
        }

        #endregion Konstruktorok 

        public override IParameters Copy()
        {
            // Starts from a default instance, whose freshly built parameters are then replaced by
            // copies of this instance's.
            AdagoloParameters result = new AdagoloParameters();

            result.Verzio = Verzio;

            result.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter a in DictParameters.Values)
            {
                result.DictParameters.Add(a.DBName, a.Copy());
            }

            result.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter a in ListAzonosErtekuParameterek)
            {
                result.ListAzonosErtekuParameterek.Add(result.DictParameters[a.DBName]);
            }

            return result;
        }

        public override int GetSize()
        {
            // Full serialized size: the 2-byte version plus each parameter's own size, matching
            // what ToBytes writes.
            Int32 retval = 2; //Verzió 2 byte
            foreach (AParameter ap in DictParameters.Values)
            {
                retval += ap.GetSize();
            }

            return retval;
        }

        public override int GetSizeFromBytes()
        {
            Int32 retval = 2; //Verzió 2 byte
            int i = 1;
            foreach (AParameter ap in DictParameters.Values)
            {
                retval += ap.GetSize();

                // Stops after adding the seventh parameter, so the minimum covers the version and
                // the parameters that FromBytes reads unconditionally.
                if (i == MIN_PARAMETER_COUNT)
                {
                    break;
                }

                i++;
            }
            
            return retval;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Verzio);
                // Writes in code order rather than dictionary order. The cast relies on
                // AdagoloParameterName values equalling the codes 0x01 to 0x09 set in the
                // constructor.
                for (int i = 0x01; i <= 0x09; i++)
                {
                    AParameter ap = this[(AdagoloParameterName)(byte)i];

                    bw.Write(ap.ToBytes());
                }

                bw.Flush();
                // GetBuffer returns the stream's whole underlying array, sized by GetSize() as
                // long as the writes fit.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int sizeFromBytes = GetSizeFromBytes();

            // A null data throws at this Length access, before anything is read.
            if (data.Length < sizeFromBytes)
                throw new PacketException(string.Format(@"A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}",
                                                        data.Length, sizeFromBytes));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The version is read as a UInt16, matching the 2 bytes counted by both size
                // methods.
                Verzio = br.ReadUInt16();

                for (int i = 0x01; i <= 0x07; i++)
                {
                    AParameter ap = this[(AdagoloParameterName)(byte)i];
                    // Each parameter consumes exactly its own GetSize() bytes, so each must know
                    // its width before parsing.
                    ap.FromBytes(br.ReadBytes(ap.GetSize()));
                }

                AParameter temp;

                // The two parameters beyond the required seven are read through
                // ReadFromReaderCheckLength, directly from the reader.
                temp = this[AdagoloParameterName.MM_ID_2];
                Packets.ReadFromReaderCheckLength(br, temp);

                temp = this[AdagoloParameterName.FUELING_MIN_FREQ];
                Packets.ReadFromReaderCheckLength(br, temp);
            }
        }

        #endregion Publikus Metódusok
    }
}
