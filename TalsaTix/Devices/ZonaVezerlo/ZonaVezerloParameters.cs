/*
 * Holds the configuration of a zone controller device as a set of named parameters and converts it
 * to and from the device's binary packet. The default constructor registers every parameter with
 * its ordinal, default value, type, description and UI control. The rest of the class reaches the
 * parameters by enum name through the indexer. ToBytes and FromBytes walk them by ordinal: a
 * version field, ordinals 1 and 2, one byte packing the seven disable flags, then ordinals 10
 * upward. GetSize gives the full packet length, and GetSizeFromBytes gives the minimum length,
 * which leaves out the two trailing settings that FromBytes treats as optional.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace TalsaTix.Devices.ZonaVezerlo
{
    /// <summary>
    /// Keeps its parameters in DictParameters, keyed by DBName, and in ListAzonosErtekuParameterek;
    /// every constructor and copy path assigns both.
    /// </summary>
    public class ZonaVezerloParameters : AParameters
    {
        /// <summary>
        /// Ordinal of the last parameter a packet must carry (KIJELZO_UZEMMOD). FromBytes reads
        /// ordinals up to it unconditionally, and GetSizeFromBytes counts this many parameters for
        /// the minimum length. ToBytes writes two more, up to MIN_PARAMETER_COUNT + 2.
        /// </summary>
        const int MIN_PARAMETER_COUNT = 22;
        /// <summary>
        /// Subtracted from the summed parameter sizes because the seven DISABLE_* flags, although
        /// each is a separate Byte parameter here, go on the wire as one packed byte.
        /// </summary>
        public const int SIZE_DIFF = 6;

        /// <summary>
        /// Entries are added in ordinal order 1 to 24. GetSizeFromBytes relies on this order when
        /// it counts the first MIN_PARAMETER_COUNT entries of the dictionary. A repeated DBName
        /// would make Add throw.
        /// </summary>
        public ZonaVezerloParameters()
        {
            // Starts empty here. The copy paths rebuild it and require each listed parameter's
            // DBName to exist in DictParameters.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            AParameter p = new ParameterNumber(ZonaVezerloParameterName.LOG_MAX_COUNT.ToString(), 1, "20", ParameterType.Byte, "Napló események maximális száma 1 file-on belül [db]", "", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 2, "10", ParameterType.UInt16, "Napló file lezárásának határideje [másodperc]", "", VisualType.NumBox, true);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_GSENSOR.ToString(), 3, "0", ParameterType.Byte, "G szenzor kikapcsolása", "", VisualType.CheckBox, false);
            // All seven DISABLE_* flags share IndexOnDevice 3, matching ToBytes, which packs them
            // into a single byte: bit 0 for this flag up to bit 6 for DISABLE_RS485.
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_TEMP_W1.ToString(), 4, "0", ParameterType.Byte, "W1 Hőmérő kikapcsolása", "", VisualType.CheckBox, false);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_TEMP_TCN75.ToString(), 5, "1", ParameterType.Byte, "TCN 75 Hőmérő kikapcsolása", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_LED.ToString(), 6, "0", ParameterType.Byte, "Led kikapcsolása", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);
            
            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_GPS.ToString(), 7, "0", ParameterType.Byte, "GPS kikapcsolása", "", VisualType.CheckBox, false);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_SD.ToString(), 8, "1", ParameterType.Byte, "SD kártya kikapcsolása", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.DISABLE_RS485.ToString(), 9, "0", ParameterType.Byte, "RS485 kikapcsolása", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 3;
            DictParameters.Add(p.DBName, p);


            // From here on, each parameter gets its own IndexOnDevice, running from 4 to 18.
            p = new ParameterNumber(ZonaVezerloParameterName.STRUKTURA_INICIALIZALAS_IDO.ToString(), 10, "10", ParameterType.Byte, "Struktúra inicializálási idő [másodperc]", "Bekapcsolás után ennyi ideig nem gyűjti a struktúrákban beállított adatokat az eszköz", VisualType.NumBox, true, 1, 254);
            p.IndexOnDevice = 4;
            DictParameters.Add(p.DBName, p);
            
            p = new ParameterNumber(ZonaVezerloParameterName.MM_POLLING_TIME.ToString(), 11, "50", ParameterType.UInt16, "Mérő modul lekérdezési idő [millisecundum]", "", VisualType.NumBox, true, 10, 1000);
            p.IndexOnDevice = 5;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_POLLING_PAUSE_TIME.ToString(), 12, "200", ParameterType.UInt16, "Mérő modul lekérdezés várakozási idő [millisecundum]", "", VisualType.NumBox, true, 100, 10000);
            p.IndexOnDevice = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_MAX_ERROR_COUNT.ToString(), 13, "10", ParameterType.Byte, "Mérő modul kommunikációs hiba határérték [darab]", "Ha ennyiszer nem sikerül kommunikálni a mérő modullal, akkor hibásnak tekinti az eszköz", VisualType.NumBox, true, 1, 40);
            p.IndexOnDevice = 7;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_ANALOG_LEVEL.ToString(), 14, "600", ParameterType.UInt16, "Mérő modul analog felső küszöb szint", "", VisualType.NumBox, true, 0, 4096);
            p.IndexOnDevice = 8;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_LOG_DEBUG.ToString(), 15, "255", ParameterType.Byte, "Mérő modul adatainak loggolása", " ( 0 - Mérőmodulok száma, a fölött kikapcsolva) ", VisualType.NumBox, true, 0, 255);
            p.IndexOnDevice = 9;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_LOG_DEBUG_TIME.ToString(), 16, "0", ParameterType.Byte, "Mérő modul adatainak loggolási periódusa [másodperc]", "", VisualType.NumBox, true, 0, 255);
            p.IndexOnDevice = 10;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.UZEMEN_KIVUL.ToString(), 17, "0", ParameterType.Byte, "Eszköz üzemen kívül helyezése", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 11;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_LED_VILLOGAS_SEBESSEG.ToString(), 18, "5", ParameterType.Byte, "Mérő modul Led villogás sebessége [100 millisecundumonként]", "", VisualType.NumBox, true, 0, 50);
            p.IndexOnDevice = 12;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_ANALOG_LED_VILLOGAS_TURES.ToString(), 19, "50", ParameterType.Byte, "Mérő modul analóg tűrési értéke", "", VisualType.NumBox, true, 0, 255);
            p.IndexOnDevice = 13;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.MM_PWM_LIGHT.ToString(), 20, "254", ParameterType.Byte, "Mérő modul kimenetek PWM kitöltési tényező [1=0%, 254=100%]", "", VisualType.NumBox, true, 1, 254);
            p.IndexOnDevice = 14;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.KIJELZO_GYARI_SZAM.ToString(), 21, "10100", ParameterType.UInt32, "Kijelző gyári száma", "", VisualType.NumBox, true, 0, 4294967295);
            p.IndexOnDevice = 15;
            DictParameters.Add(p.DBName, p);

            // Takes MIN_PARAMETER_COUNT (22) as its ordinal, so this is the last parameter
            // FromBytes requires. The string list supplies the combo box entries.
            p = new ParameterNumber(ZonaVezerloParameterName.KIJELZO_UZEMMOD.ToString(), MIN_PARAMETER_COUNT, "0", ParameterType.Byte, "Kijelző üzemmód", "", VisualType.ComboBox, true, new List<string> { "Szabad Helyek", "Nyíl balra", "Nyíl jobbra", "Nyíl fel", "Nyíl le" });
            p.IndexOnDevice = 16;
            DictParameters.Add(p.DBName, p);

            // Ordinals 23 and 24 lie beyond MIN_PARAMETER_COUNT. ToBytes always writes them, but
            // FromBytes reads them only through ReadFromReaderCheckLength, and the minimum size
            // check ignores them.
            p = new ParameterNumber(ZonaVezerloParameterName.MM_ANALOG_FORCE_LEVEL.ToString(), 23, "20", ParameterType.UInt16, "Mérő modul analóg alsó küszöb szint", "Ha a mérő modulok analog szintje ez alá csökken, akkor foglalt jelzést ad", VisualType.NumBox, true, 0, 1024);
            p.IndexOnDevice = 17;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ZonaVezerloParameterName.TESZT_UZEM.ToString(), 24, "0", ParameterType.Byte, "Teszt üzem bekapcsolása", "", VisualType.CheckBox, true);
            p.IndexOnDevice = 18;
            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Deep copy: each parameter is cloned with Copy(). ListAzonosErtekuParameterek is then
        /// rebuilt from the new dictionary by DBName, so the copy's list points at its own
        /// parameter objects, not the source's. A listed DBName missing from the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        public ZonaVezerloParameters(ZonaVezerloParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter pp in p.DictParameters.Values)
            {
                DictParameters.Add(pp.DBName, pp.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter pp in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[pp.DBName]);
            }
        }

        public bool IsUzemenKivul
        {
            // True for any UZEMEN_KIVUL value above zero. The cast holds because the constructor
            // creates this entry as a ParameterNumber.
            get { return ((ParameterNumber)this[ZonaVezerloParameterName.UZEMEN_KIVUL]).GetValue()>0; }
         }
        

        /// <summary>
        /// Looks parameters up by the enum name's string, which is the DBName used as the
        /// dictionary key. Get throws KeyNotFoundException for a missing name; set adds or
        /// replaces. ToBytes and FromBytes reach it with an int cast to the enum, so their loops
        /// depend on the enum's numeric values matching the ordinals.
        /// </summary>
        public AParameter this[ZonaVezerloParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Performs the same deep copy as the copy constructor. The defaults built by new
        /// ZonaVezerloParameters() are discarded and replaced by clones, which are added in this
        /// object's enumeration order.
        /// </summary>
        public override IParameters Copy()
        {
            ZonaVezerloParameters p = new ZonaVezerloParameters();

            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter pp in this.DictParameters.Values)
            {
                p.DictParameters.Add(pp.DBName, pp.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter pp in this.ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[pp.DBName]);
            }

            return p;
        }

        public override int GetSize()
        {
            // Starts at 2 for the version field, which FromBytes reads back with ReadUInt16.
            int Length = 2;

            foreach (AParameter param in this.DictParameters.Values)
            {
                Length += param.GetSize();
            }

            // Removes the overcount of the packed disable flags, giving the length ToBytes writes.
            return Length - SIZE_DIFF;
        }

        /// <summary>
        /// Gives the minimum length FromBytes accepts: the version plus the first
        /// MIN_PARAMETER_COUNT parameters in dictionary order, less SIZE_DIFF. The optional
        /// ordinals 23 and 24 are left out.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int nLenght = 2;

            int index = 1;
            foreach (AParameter paramel in DictParameters.Values)
            {
                nLenght += paramel.GetSize();

                // The check runs after adding, so exactly 22 entries are counted; if there are
                // fewer entries, all of them are counted.
                if (index == MIN_PARAMETER_COUNT) break;
                index++;
            }

            return nLenght - SIZE_DIFF;
        }

        public override byte[] ToBytes()
        {
            // Capacity is preset from GetSize. GetBuffer returns the stream's internal buffer as
            // it stands, not a trimmed copy as ToArray would.
            using (MemoryStream s = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(s);

                w.Write(Verzio);

                // Ordinals 1 and 2 come before the flag byte, and each parameter writes its own
                // bytes.
                for (int i = 1; i < 3; i++)
                {
                    AParameter paramel = (AParameter)this[(ZonaVezerloParameterName)(byte)i];
                    w.Write(paramel.ToBytes());
                }

                // Packs the seven flags into one byte, bit 0 for the G sensor up to bit 6 for
                // RS485, so each value must be 0 or 1. With the defaults (TCN75 = 1, SD = 1), the
                // byte is 0x04 | 0x20 = 0x24.
                byte tiltasok = 0;
                tiltasok |= (byte)((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_GSENSOR]).GetValue();
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_TEMP_W1]).GetValue() << 1);
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_TEMP_TCN75]).GetValue() << 2);
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_LED]).GetValue() << 3);
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_GPS]).GetValue() << 4);
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_SD]).GetValue() << 5);
                tiltasok |= (byte)(((ParameterNumber)this[ZonaVezerloParameterName.DISABLE_RS485]).GetValue() << 6);
                w.Write(tiltasok);

                // Writes ordinals 10 through 24. Ordinals 3 to 9 are skipped because they already
                // went into the flag byte.
                for (int i = 10; i <= MIN_PARAMETER_COUNT+2; i++)
                {
                    AParameter paramel = (AParameter)this[(ZonaVezerloParameterName)(byte)i];
                    w.Write(paramel.ToBytes());
                }

                w.Flush();
                return s.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Only the mandatory part is checked. Data that is too short throws PacketException
            // before any field changes.
            int nExpectedSize = GetSizeFromBytes();
            if (data.Length < nExpectedSize)
                throw new TalsaTix.Communications.PacketException(string.Format("A csomag mérete túl kicsi. csaomg mérete: {0}, min méret: {1}", data.Length, nExpectedSize));

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(s);

                // Fields are assigned as they are read, so if a parameter's FromBytes throws
                // midway, the earlier parameters stay updated.
                this.Verzio = r.ReadUInt16();
                for (int i = 1; i < 3; i++)
                {
                    AParameter paramel = (AParameter)this[(ZonaVezerloParameterName)(byte)i];
                    paramel.FromBytes(r.ReadBytes(paramel.GetSize()));
                }

                // Unpacks the flag byte in the same bit order ToBytes uses and stores "1" or "0"
                // strings through Value. For example, 0x24 sets TCN75 and SD to "1" and the other
                // five to "0".
                byte tiltasok = r.ReadByte();
                this[ZonaVezerloParameterName.DISABLE_GSENSOR].Value = ((tiltasok & 0x01) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_TEMP_W1].Value = ((tiltasok & 0x02) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_TEMP_TCN75].Value = ((tiltasok & 0x04) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_LED].Value = ((tiltasok & 0x08) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_GPS].Value = ((tiltasok & 0x10) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_SD].Value = ((tiltasok & 0x20) > 0 ? "1" : "0");
                this[ZonaVezerloParameterName.DISABLE_RS485].Value = ((tiltasok & 0x40) > 0 ? "1" : "0");

                // Reads ordinals 10 through MIN_PARAMETER_COUNT, all covered by the size check.
                // The two optional ordinals follow, each read through ReadFromReaderCheckLength.
                for (int i = 10; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter paramel = (AParameter)this[(ZonaVezerloParameterName)(byte)i];
                    paramel.FromBytes(r.ReadBytes(paramel.GetSize()));
                }

                //Nem kötelező beállítás
                TalsaTix.Communications.Packets.ReadFromReaderCheckLength(r, (TalsaTix.Communications.IPacket)this[ZonaVezerloParameterName.MM_ANALOG_FORCE_LEVEL]);

                //Nem kötelező beállítás
                TalsaTix.Communications.Packets.ReadFromReaderCheckLength(r, (TalsaTix.Communications.IPacket)this[ZonaVezerloParameterName.TESZT_UZEM]);
            }
        }
    }
}
