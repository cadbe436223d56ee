/*
 * Holds one battery-level sample, a percentage with its timestamp, filled from a data row. The
 * DataRow constructor reads only the standard percentage and timestamp columns, so Id and the
 * device-specific percentage setters must be called separately by the caller. The weather-station
 * setters turn a raw voltage reading into a percentage by clamping it to a fixed band and scaling
 * it linearly.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using System;
    using System.Data;

    public class DBKimutatasAkku : EntityBase
    {
        public uint Id { get; set; }
        public ushort AkkuSzintSzazalek { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        public DBKimutatasAkku()
        { }
        public DBKimutatasAkku(DataRow dr)
            : this()
        {
            SetAkkuSzintSzazalekFromRow(dr);
            SetDatumIdoFromRow(dr);
        }


        public void SetIdFromRow(DataRow dr)
        {
            // An empty or unparseable ID value makes uint.Parse throw.
            Id = uint.Parse(dr["ID"].ToString());
        }
        public void SetAkkuSzintSzazalekFromRow(DataRow dr)
        {
            AkkuSzintSzazalek = DataRowValue.GetRowValue<ushort>(dr, "AKKU_SZINT_SZAZALEK", 0);
        }

        public void SetKullancs2AkkuSzintSzazalekFromRow(DataRow dr)
        {
            AkkuSzintSzazalek = DataRowValue.GetRowValue<ushort>(dr, "ADAT17", 0);
        }


        public void SetTalsaTixWeatherStationBazisAkkuSzintSzazalekFromRow(DataRow dr)
        {
            // The helper is given NaN as its fallback, so a fallback result can be told apart from
            // a real zero reading.
            double Raw = DataRowValue.GetRowValue<float>(dr, DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev, float.NaN);

            if (double.IsNaN(Raw))
                Raw = 12000;

            if (Raw > 14000)
                Raw = 14000;
            if (Raw < 12000)
                Raw = 12000;

            Raw -= 12000;
            // The band is 2000 wide and 2000 / 20 = 100, so the result runs from 0 to 100; for
            // example, 13000 gives 1000 / 20 = 50.
            Raw /= 20;
            AkkuSzintSzazalek = (ushort)Raw;
        }
        public void SetTalsaTixWeatherStationNagyNodeAkkuSzintSzazalekFromRow(DataRow dr)
        {
            double Raw = DataRowValue.GetRowValue<float>(dr, DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev, float.NaN);

            if (double.IsNaN(Raw))
                Raw = 3580;

            if (Raw > 4100)
                Raw = 4100;
            if (Raw < 3580)
                Raw = 3580;

            Raw -= 3580;
            // The band is 520 wide and 520 / 5.2 = 100; for example, 3840 gives 260 / 5.2 = 50,
            // and the cast drops any fraction.
            Raw /= 5.2;
            AkkuSzintSzazalek = (ushort)Raw;
        }


        public void SetDatumIdoFromRow(DataRow dr)
        {
            // An empty or unparseable DATUM_IDO value makes DateTime.Parse throw.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
    }
}
