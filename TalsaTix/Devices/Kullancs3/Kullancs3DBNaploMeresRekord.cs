/*
 * Represents one measurement entry of a device log, filled either from a database row or from one
 * of two measurement packet types. The DataRow constructor calls one setter per column, and each
 * setter reads a named column into the matching property. The packet constructors copy values the
 * packet has already converted. Only the 128 packet carries the full set; the 129 packet supplies
 * just the W1 temperature and the Szintjel1 value. Records sort by DatumIdo through CompareTo.
 */
namespace TalsaTix.Devices.Kullancs3
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using TalsaTix.Interfaces;
    using System;
    using System.Data;


    public class Kullancs3DBNaploMeresRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        #region Constructors

        public Kullancs3DBNaploMeresRekord()
        {

        }

        /// <summary>
        /// Expects the columns ID, DATUM_IDO and LOG_TIPUS plus every measurement column. DATUM_IDO
        /// and LOG_TIPUS are parsed from text and throw on values that don't parse; the other
        /// columns go through DataRowValue.GetRowValue.
        /// </summary>
        public Kullancs3DBNaploMeresRekord(System.Data.DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);

            SetMozgasIntenzitasFromRow(dr);

            SetW1HomersekletFromRow(dr);

            SetAT30HomersekletFromRow(dr);

            SetSzintjel1FromRow(dr);

            SetAnalog1FromRow(dr);

            SetAnalog2FromRow(dr);
            SetAnalogFenyFromRow(dr);

            SetFrekvencia1FromRow(dr);

            SetFrekvencia2FromRow(dr);

            SetMultiInFromRow(dr);
        }

        /// <summary>
        /// Id, DatumIdo and LogTipus are not set here; they keep their default values unless the
        /// caller assigns them.
        /// </summary>
        public Kullancs3DBNaploMeresRekord(Kullancs3Measure128Packet meres)
        {
            MozgasIntenzitas = meres.GSzenzor;
            W1Homerseklet = meres.W1HomersekletKonvertalt;
            AT30Homerseklet = meres.At30Homerseklet;
            Szintjel1 = meres.Szintjel1Konvertalt;

            Analog1 = meres.AnalogMultiIn0;
            Analog2 = meres.AnalogMultiIn1;
            AnalogFeny = meres.AnalogFeny;

            Frekvencia1 = meres.FrekvenciaMultiIn0;
            Frekvencia2 = meres.FrekvenciaMultiIn1;

            MultiIn = meres.MultiIn;
        }

        /// <summary>
        /// Only two fields come from this packet type, so all other numeric measurement properties
        /// stay at zero.
        /// </summary>
        public Kullancs3DBNaploMeresRekord(Kullancs3Measure129Packet meres)
        {
            W1Homerseklet = meres.W1HomersekletKonvertalt;
            Szintjel1 = meres.Szintjel1Konvertalt;
        }

        #endregion Constructors


        #region Properties
        public uint Id
        {
            get;
            set;
        }

        public DateTime DatumIdo
        {
            get;
            set;
        }

        public string DatumIdoString => DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");

        public int LogTipus
        {
            get;
            set;
        }

        public string LogTipusString
        {
            get;
            set;
        }


        public byte MozgasIntenzitas
        {
            get;
            set;
        }

        public short W1Homerseklet
        {
            get;
            set;
        }
        public sbyte AT30Homerseklet
        {
            get;
            set;
        }

        public int Szintjel1
        {
            get;
            set;
        }

        /// <summary>
        /// Szintjel1 is stored in thousandths; for example, Szintjel1 = 12345 gives 12.345.
        /// </summary>
        public double Szintjel1Konvertalt => Szintjel1 / 1000.0;

        /// <summary>
        /// N3 always shows three decimals and uses the current culture's group and decimal
        /// separators; for example, 1234567 formats as 1,234.567 under en-US.
        /// </summary>
        public string Szintjel1String => Szintjel1Konvertalt.ToString("N3");

        public int Analog1
        {
            get;
            set;
        }

        public int Analog2
        {
            get;
            set;
        }

        public int AnalogFeny
        {
            get;
            set;
        }

        public int Frekvencia1
        {
            get;
            set;
        }

        public int Frekvencia2
        {
            get;
            set;
        }

        public short MultiIn
        {
            get;
            set;
        }
        #endregion

        #region Methods
        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue<uint>(dr, "ID",0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parsing goes through the column's string form, so the result depends on the current
            // culture's date format.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            int eszkozlogTipus = int.Parse(dr["LOG_TIPUS"].ToString());

            LogTipus = eszkozlogTipus;
        }

        public void SetMozgasIntenzitasFromRow(DataRow dr)
        {
            MozgasIntenzitas = DataRowValue.GetRowValue<byte>(dr, "MOZGAS_INTENZITAS", 0);
        }

        public void SetW1HomersekletFromRow(DataRow dr)
        {
            W1Homerseklet = DataRowValue.GetRowValue<short>(dr, "W1_HOMERSEKLET", 0);
        }

        public void SetAT30HomersekletFromRow(DataRow dr)
        {
            AT30Homerseklet = DataRowValue.GetRowValue<sbyte>(dr, "AT30_HOMERSEKLET", 0);
        }

        public void SetSzintjel1FromRow(DataRow dr)
        {
            Szintjel1 = DataRowValue.GetRowValue<Int32>(dr, "SZINTJEL_1", 0);
        }

        public void SetAnalog1FromRow(DataRow dr)
        {
            Analog1 = DataRowValue.GetRowValue<int>(dr, "ANALOG_1", 0);
        }

        public void SetAnalog2FromRow(DataRow dr)
        {
            Analog2 = DataRowValue.GetRowValue<int>(dr, "ANALOG_2", 0);
        }

        public void SetAnalogFenyFromRow(DataRow dr)
        {
            AnalogFeny = DataRowValue.GetRowValue<int>(dr, "ANALOG_FENY", 0);
        }

        public void SetFrekvencia1FromRow(DataRow dr)
        {
            Frekvencia1 = DataRowValue.GetRowValue<int>(dr, "FREKVENCIA_1", 0);
        }

        public void SetFrekvencia2FromRow(DataRow dr)
        {
            Frekvencia2 = DataRowValue.GetRowValue<int>(dr, "FREKVENCIA_2", 0);
        }

        public void SetMultiInFromRow(DataRow dr)
        {
            // MultiIn is read from the DIGITALIS_BEMENETEK column, whose name differs from the
            // property's.
            MultiIn = DataRowValue.GetRowValue<short>(dr, "DIGITALIS_BEMENETEK", 0);
        }

        public int CompareTo(object obj)
        {
            // obj must be a Kullancs3DBNaploMeresRekord; for null or any other type, the as cast
            // yields null and reading DatumIdo throws NullReferenceException.
            Kullancs3DBNaploMeresRekord rekord = obj as Kullancs3DBNaploMeresRekord;

            // Sorts ascending by DatumIdo: an earlier record returns -1, and equal timestamps
            // return 0.
            if (this.DatumIdo < rekord.DatumIdo)
                return -1;
            else if (this.DatumIdo == rekord.DatumIdo)
                return 0;
            else return 1;
        }
        #endregion Methods
    }
}
