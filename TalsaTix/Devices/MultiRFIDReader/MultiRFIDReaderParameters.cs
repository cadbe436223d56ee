/*
 * Describes the multi RFID reader's configuration as a set of typed parameters and converts it to
 * and from a byte packet. Two ParameterNumber subclasses keep a combo-box index in _value but
 * exchange a different device code on the wire, one as a 16-bit value and one as a single byte.
 * MultiRFIDReaderParameters builds twelve parameters with defaults, ranges and labels, keyed in
 * DictParameters by the text of their MultiRFIDReaderParameterName. ToBytes writes Verzio followed
 * by each parameter in the order DictParameters.Values yields them. FromBytes reads Verzio and
 * then the first nine parameters in a counted loop, and hands the last three by name to
 * Packets.ReadFromReaderCheckLength. Both copy paths clone every parameter and point
 * ListAzonosErtekuParameterek at the clones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// The index in _value runs 0 to 4, while the device code runs 0, 1, 2, 4, 8, so ToBytes and
    /// FromBytes have to remain exact inverses of each other.
    /// </summary>
    public class ParameterMultiRFIDFunkcio : ParameterNumber
    {
        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
                                         string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }

        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
                                         string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        {
        }

        /// <summary>
        /// Copy uses this constructor so that the combo item list is carried over to the clone.
        /// </summary>
        public ParameterMultiRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName,
                                         string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }

        public override AParameter Copy()
        {
            // Range, converter, group and enabled state are not taken by any constructor, so they
            // are set after construction.
            return new ParameterMultiRFIDFunkcio(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled,
            };
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(stream);
                // The index is narrowed to 16 bits before the switch.
                ushort tmpVal = (ushort)_value;
                ushort newVal = 0;
                // Indexes 3 and 4 become codes 4 and 8. An index outside 0 to 4 matches no case,
                // so newVal stays 0.
                switch (tmpVal)
                {
                    case 0: //Ismeretlen
                        {	
                            newVal = 0;
                            break;
                        }
                    case 1: // Beléptető
                        {
                            newVal = 1;
                            break;
                        }
                    case 2: // Kiléptető
                        {
                            newVal = 2;
                            break;
                        }
                    case 3: // Passage
                        {
                            newVal = 4;
                            break;
                        }
                    case 4: // Payment
                        {
                            newVal = 8;
                            break;
                        }
                }
                // BinaryWriter writes the ushort little-endian, so index 4 becomes the bytes 08
                // 00.
                binWriter.Write(newVal);
                binWriter.Flush();
                // GetBuffer returns the stream's backing array, created with GetSize() bytes of
                // capacity. Its length equals the capacity unless more than that was written.
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Input shorter than GetSize() is rejected. Extra trailing bytes are ignored, since
            // only the first two are read.
            if (data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader bw = new BinaryReader(stream);
                // Reads the first two bytes little-endian, so 04 00 gives 4.
                ushort tmpVal = bw.ReadUInt16();
                // This reverses the ToBytes mapping: code 4 gives index 3 and code 8 gives index
                // 4. Any other code, such as 3 or 16, falls to index 0.
                switch (tmpVal)
                {
                    case 0: //Ismeretlen
                        {
                            _value = 0;
                            break;
                        }
                    case 1: // Beléptető
                        {
                            _value = 1;
                            break;
                        }
                    case 2: // Kiléptető
                        {
                            _value = 2;
                            break;
                        }
                    case 4: // Passage
                        {
                            _value = 3;
                            break;
                        }
                    case 8: // Payment
                        {
                            _value = 4;
                            break;
                        }
                    default :
                        {
                            _value = 0;
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same scheme as ParameterMultiRFIDFunkcio, but over a single byte: indexes 0 to 3
    /// are sent as codes 0, 1, 2 and 6.
    /// </summary>
    public class ParameterMultiRFIDSzinkronizalas : ParameterNumber
    {
        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt,
                                                string labelName, string tooltip, VisualType dt, bool IsVisible,
                                                long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }

        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt,
                                                string labelName,
                                                string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        {
        }
        public ParameterMultiRFIDSzinkronizalas(string name, byte index, string value, ParameterType pt,
                                                string labelName, string tooltip, VisualType dt, bool IsVisible,
                                                List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }

        public override AParameter Copy()
        {
            return new ParameterMultiRFIDSzinkronizalas(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled
            };
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(stream);
                // Only the low byte of the index is kept, so in the default unchecked context an
                // index of 256 becomes 0.
                byte tmpVal = (byte)_value;
                byte newVal = 0;
                // Only index 3 changes value, becoming code 6. An index above 3 matches no case,
                // so newVal stays 0.
                switch (tmpVal)
                {
                    case 0: // Kikapcsolva
                        {
                            newVal = 0;
                            break;
                        }
                    case 1: // Master eszköz 1
                        {
                            newVal = 1;
                            break;
                        }
                    case 2: // Slave eszköz 1
                        {
                            newVal = 2;
                            break;
                        }
                    case 3: // Slave eszköz 2
                        {
                            newVal = 6;
                            break;
                        }
                }
                // Exactly one byte is written.
                binWriter.Write(newVal);
                binWriter.Flush();
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader bw = new BinaryReader(stream);
                // Only the first byte of data is read.
                byte tmpVal = bw.ReadByte();
                // Code 6 maps back to index 3. Every code other than 0, 1, 2 and 6 becomes index
                // 0, the first combo entry.
                switch (tmpVal)
                {
                    case 0: // Kikapcsolva
                        {
                            _value = 0;
                            break;
                        }
                    case 1: // Master eszköz 1
                        {
                            _value = 1;
                            break;
                        }
                    case 2: // Slave eszköz 1
                        {
                            _value = 2;
                            break;
                        }
                    case 6: // Slave eszköz 2
                        {
                            _value = 3;
                            break;
                        }
                    default:
                        {
                            _value = 0;
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Serializes as a two-byte version header followed by each parameter's bytes, with no
    /// separators between them.
    /// </summary>
    public class MultiRFIDReaderParameters : AParameters
    {
        /// <summary>
        /// This constant is both the Index of the Uzemmod parameter and the cutoff in
        /// GetSizeFromBytes and FromBytes. Those loops stop after nine entries have been processed.
        /// </summary>
        const int MIN_PARAMETER_COUNT = 10;


        /// <summary>
        /// Builds the full default set. The sequence of Add calls here is the order the rest of the
        /// class depends on when it walks DictParameters.Values and counts the first nine entries.
        /// A duplicate DBName would make Add throw ArgumentException.
        /// </summary>
        public MultiRFIDReaderParameters()
        {
            // Starts empty, and this constructor adds nothing to it.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            // Each parameter gets a DBName, an Index from 1 to 12, a default value string, a wire
            // type, a label, a tooltip, a control type, a visibility flag, and either a min/max
            // range or a list of combo items.
            AParameter p1 = new ParameterNumber(MultiRFIDReaderParameterName.RekordDarabszam.ToString(), 1, "2",
                                                ParameterType.Byte, "Napló rekordok darabszáma [darab]",
                                                "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true,
                                                1, 254);
            DictParameters.Add(p1.DBName, p1);
            AParameter p2 = new ParameterNumber(MultiRFIDReaderParameterName.FileLezarasHatarido.ToString(), 2, "60",
                                                ParameterType.UInt16, "Napló file lezárásának időkorlátja [másodperc]",
                                                "Egy nyitott napló file ennyi idő eltlével kerül lezárásra",
                                                VisualType.NumBox, true, 1, 254);
            DictParameters.Add(p2.DBName, p2);

            AParameter p3 = new ParameterNumber(MultiRFIDReaderParameterName.LedVillogasPeriodusIdeje.ToString(), 3, "5",
                                                ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "",
                                                VisualType.NumBox, true, 1, 10);
            DictParameters.Add(p3.DBName, p3);
            AParameter p4 = new ParameterNumber(MultiRFIDReaderParameterName.KartyaMegtartasIdeje.ToString(), 4, "10",
                                                ParameterType.UInt16,
                                                "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "",
                                                VisualType.NumBox, true, 10, 100);
            DictParameters.Add(p4.DBName, p4);


            // Uses the custom class so that the five-item combo index is translated to device
            // codes. It is created with IsVisible set to false.
            AParameter p5 = new ParameterMultiRFIDFunkcio(MultiRFIDReaderParameterName.EszkozFunkcio.ToString(), 5, "0",
                                                ParameterType.UInt16, "Eszköz funkció",
                                                "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető",
                                                VisualType.ComboBox, false, new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            DictParameters.Add(p5.DBName, p5);

            // ReleIdo is added sixth with Index 6, ahead of p6 and p7, so the variable numbers do
            // not match the Index values.
            AParameter p9 = new ParameterNumber(MultiRFIDReaderParameterName.ReleIdo.ToString(), 6, "10",
                                                ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]",
                                                "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(p9.DBName, p9);
            AParameter p6 = new ParameterNumber(MultiRFIDReaderParameterName.ZummerIdejeOk.ToString(), 7, "2", ParameterType.UInt16,
                                                "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "",
                                                VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p6.DBName, p6);
            AParameter p7 = new ParameterNumber(MultiRFIDReaderParameterName.ZummerIdejeHiba.ToString(), 8, "5", ParameterType.UInt16,
                                                "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "",
                                                VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p7.DBName, p7);
            // This is the ninth Add, and the last entry FromBytes reads inside its counted loop.
            AParameter p8 = new ParameterNumber(MultiRFIDReaderParameterName.SorosPortSebesseg.ToString(), 9, "7", ParameterType.Byte,
                                                "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true,
                                                new List<string>()
                                                {
                                                    "1200",
                                                    "2400",
                                                    "4800",
                                                    "9600",
                                                    "19200",
                                                    "38400",
                                                    "57600",
                                                    "115200"
                                                });
            DictParameters.Add(p8.DBName, p8);
            // Index comes from MIN_PARAMETER_COUNT, which is 10. This is the first of the three
            // entries FromBytes reads after its loop.
            AParameter p10 = new ParameterNumber(MultiRFIDReaderParameterName.Uzemmod.ToString(), MIN_PARAMETER_COUNT, "2", ParameterType.Byte,
                                                 "Üzemmód",
                                                 "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés",
                                                 VisualType.ComboBox, true, new List<string>()
                                                                                {
                                                                                    "Normál üzemmód",
                                                                                    "Automatikus küldés",
                                                                                    "Autonóm üzemmód"
                                                                                });
            DictParameters.Add(p10.DBName, p10);
            // Uses the custom class so that its four items are sent as codes 0, 1, 2 and 6.
            AParameter p11 = new ParameterMultiRFIDSzinkronizalas(MultiRFIDReaderParameterName.Szinkronizalas.ToString(), 11, "0",
                                                ParameterType.Byte, "Szinkronizálás",
                                                "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave",
                                                VisualType.ComboBox, true, new List<string>() { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            DictParameters.Add(p11.DBName, p11);

            // This is the last of the three entries FromBytes reads by name after its loop.
            AParameter p12 = new ParameterNumber(MultiRFIDReaderParameterName.ReleInvertalas.ToString(), 12, "0",
                                                 ParameterType.Byte, "Relé invertálás", "",
                                                 VisualType.ComboBox, true, new List<string>() { "Nem", "Igen", "" });
            DictParameters.Add(p12.DBName, p12);

        }

        /// <summary>
        /// Makes a deep copy: each parameter is cloned with Copy(), then
        /// ListAzonosErtekuParameterek is rebuilt from the clones by DBName, so the list and the
        /// dictionary share the same new objects. A list entry whose DBName is missing from the
        /// source dictionary throws KeyNotFoundException.
        /// </summary>
        public MultiRFIDReaderParameters(MultiRFIDReaderParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var param in p.DictParameters.Values)
            {
                DictParameters.Add(param.DBName, param.Copy());
            }
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var s in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[s.DBName]);
            }
        }

        public override IParameters Copy()
        {
            // The default constructor builds a full default set first. The next line discards it,
            // so the copy holds only clones of this instance's entries.
            MultiRFIDReaderParameters p = new MultiRFIDReaderParameters();
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (var param in DictParameters.Values)
            {
                p.DictParameters.Add(param.DBName, param.Copy());
            }
            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter s in ListAzonosErtekuParameterek)
            {
                // Looks up the clone rather than the original, so the copy's list points at its
                // own parameters and not at this instance's.
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[s.DBName]);
            }
            return p;
        }

        /// <summary>
        /// Joins each parameter's text as "P: value ", with a trailing space, in dictionary order.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder data = new System.Text.StringBuilder();
            foreach (var param in DictParameters.Values)
            {
                data.Append(string.Format("P: {0} ", param.ToString()));
            }
            return data.ToString();
        }

        /// <summary>
        /// Keys by the enum name's text, which matches the DBName keys the constructor used. The
        /// getter throws KeyNotFoundException for a missing name, and the setter adds or replaces
        /// the entry under that key.
        /// </summary>
        public AParameter this[MultiRFIDReaderParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }


        /// <summary>
        /// Adds two bytes for the version header to every parameter's GetSize, matching what
        /// ToBytes writes.
        /// </summary>
        public override int GetSize()
        {
            int cnt = 2;
            foreach (var param in DictParameters.Values)
            {
                cnt += param.GetSize();
            }
            return cnt;
        }

        /// <summary>
        /// Counts the header plus only the first nine parameters. count starts at 1 and the loop
        /// breaks on reaching 10, so the tenth entry onward is left out (Uzemmod, Szinkronizalas
        /// and ReleInvertalas in the default set).
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int cnt = 2;
            int count = 1;
            foreach (var param in DictParameters.Values)
            {
                if (count == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                cnt += param.GetSize();
                count++;
            }
            return cnt;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(stream);
                // The version comes first, ahead of the parameters.
                binWriter.Write(Verzio);
                foreach (var param in DictParameters.Values)
                {
                    // Write(byte[]) adds no length prefix, so FromBytes has to know each
                    // parameter's size to find where the next one starts.
                    binWriter.Write(param.ToBytes());
                }
                binWriter.Flush();
                // The returned array is the backing buffer with GetSize() capacity. Its length
                // matches the written bytes when each parameter's ToBytes returns exactly its
                // GetSize() bytes.
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // The length check covers only the header and the first nine parameters, so a packet
            // that ends right after the ninth parameter still passes.
            int size = GetSizeFromBytes();
            if (data.Length < size) throw new Exception("A csomag mérete túl kicsi.");
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader bw = new BinaryReader(stream);
                // The version read from the packet replaces Verzio.
                Verzio = bw.ReadUInt16();
                int count = 1;
                foreach (var param in DictParameters.Values)
                {
                    if (count == MIN_PARAMETER_COUNT)
                    {
                        break;
                    }
                    // ReadBytes returns a shorter array if the stream ends early, and the
                    // parameter's own FromBytes decides what happens next. The two custom classes
                    // above throw when given fewer than GetSize() bytes.
                    param.FromBytes(bw.ReadBytes(param.GetSizeFromBytes()));
                    count++;
                }

                // The last three entries are read by name, in the fixed order Uzemmod,
                // Szinkronizalas, ReleInvertalas. Each goes through
                // Packets.ReadFromReaderCheckLength with the shared reader, continuing from where
                // the loop stopped.
                AParameter param2 = this[MultiRFIDReaderParameterName.Uzemmod];
                Packets.ReadFromReaderCheckLength(bw, param2);

                param2 = this[MultiRFIDReaderParameterName.Szinkronizalas];
                Packets.ReadFromReaderCheckLength(bw, param2);

                param2 = this[MultiRFIDReaderParameterName.ReleInvertalas];
                Packets.ReadFromReaderCheckLength(bw, param2);


            }
        }
    }
}
