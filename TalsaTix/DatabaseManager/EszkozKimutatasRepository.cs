/*
 * Reads report data for devices from the database and turns it into lists of report entities, with
 * one public method per report. Each report first checks the device id, or list of ids, against
 * the signed-in user's devices. It then picks table and columns by device type code and builds the
 * SQL text with string formatting. The rows are read through _dataProvider into a DataTable and
 * mapped by entity setters in a second switch that must mirror the first. Several reports merge
 * two or three reads and sort the result by time. Walked routes, power intervals and the
 * simplified trip log replay their rows in time order as small state machines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.Kullancs3NS;
using TalsaTix.Devices.Infopult;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// The class declares no fields of its own. Every shared piece it uses is inherited from
    /// ARepository: _dataProvider runs the SQL, _log writes timing and progress, _felhasznalo holds
    /// the visible devices, SELECT_MAX_COUNT caps each read, and the where-clause builders turn
    /// filters and id lists into conditions.
    /// </summary>
    public class EszkozKimutatasRepository : ARepository
    {

        /// <summary>
        /// Nothing is set up here beyond the base class, so an instance holds no per-report state
        /// and each report method builds everything it needs in local variables.
        /// </summary>
        public EszkozKimutatasRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }


        //EGYEBEK: --------------------------------------------------------------------------------

        private int _calculateDistance(DBKimutatasTapGPS dbn1, DBKimutatasTapGPS dbn2)
        {
            // Returns the value CalculateDistanceInMeter gives for the two latitude/longitude
            // pairs, cast to int. If that value has a fraction, the cast drops it, so 152.9
            // becomes 152. The trip builder adds up these truncated legs, so a long trip's total
            // can come out slightly below the sum of the exact distances.
            return (int)Functions.CalculateDistanceInMeter(dbn1.GPSSzelesseg, dbn1.GPSHosszusag, dbn2.GPSSzelesseg, dbn2.GPSHosszusag);
        }
        //KIMUTATÁSOK: --------------------------------------------------------------------------------

        public List<DBKimutatasUtvonal> EszkozKimutatasGPSSebesseg(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Speed samples for one device, oldest first. The type code picks the table: KULLANCS
            // and KULLANCS_BINARY share NAPLO_REKORD_KULLANCS filtered by eszkoz_id,
            // KULLANCS_BINARY_2 uses NAPLO_REKORD_KULLANCS2, and every other type reads its own
            // ESZKOZ_NAPLO_<id> table. The mapping switch below repeats the same grouping, because
            // each setter expects exactly the columns its branch selected.
            try
            {
                // Environment.TickCount counts milliseconds, so the difference logged just before
                // returning is the time spent on the query and the mapping. It is not logged when
                // the method returns early.
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasUtvonal> listResult = new List<DBKimutatasUtvonal>();

                _log.Debug("Eszköz GPS sebesség lekérdezése. eszközId:{0}", eszkozId);

                // A device outside the user's set gives an empty list, not an exception. A caller
                // therefore sees the same result as for a permitted device with no data in the
                // window.
                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        StringBuilder sb1 = new StringBuilder();
                        // FIRST caps the rows at SELECT_MAX_COUNT. Combined with the ascending
                        // order on datum_ido, the cap keeps the earliest rows, so a window holding
                        // too many rows is cut at its late end, not its early end.
                        sb1.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        // In the shared KULLANCS table only the UTVONAL_2, GPS_MERES and
                        // PERIODIKUS_UTVONAL_2 log types count as samples. Rows of any other log
                        // type in the window are left out. The enum members are cast to byte, so
                        // they appear in the SQL as plain numbers.
                        sb1.Append(string.Format(" from NAPLO_REKORD_KULLANCS t1 where t1.eszkoz_id = {0} and {1} and (t1.log_tipus = {2} or t1.log_tipus = {3} or t1.log_tipus = {4}) order by t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // ADAT22 is named literally here, and the mapping loop tests the same name
                        // for DBNull. If the column changes, both places must change together.
                        sb2.Append(string.Format(", t1.ADAT22 "));
                        // The KULLANCS2 log types are taken as an inclusive range, from
                        // KULLANCS_2_LOG_UTVONAL to KULLANCS_2_LOG_LAST, rather than as a list.
                        // Every code between those two values is therefore included.
                        sb2.Append(string.Format("from NAPLO_REKORD_KULLANCS2 t1 where t1.eszkoz_id = {0} and {1} and (t1.log_tipus >= {2}) AND (t1.log_tipus <= {3})  order by t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST));
                        s = sb2.ToString();
                        break;
                    default:
                        // Per-device tables carry the device id in their name, so no eszkoz_id
                        // condition is needed. For eszkozId 17 the query reads ESZKOZ_NAPLO_17.
                        string especLogDb = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb3 = new StringBuilder();
                        sb3.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb3.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        sb3.Append(string.Format(" from {0} t1 where {1} order by t1.datum_ido", especLogDb, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb3.ToString();
                        break;
                }

                // The whole result set is loaded into memory before any mapping. Any database
                // error here goes straight to the catch at the end of the method.
                DataTable dt = _dataProvider.ReadDataTable(s);

                    DBKimutatasUtvonal dbn;

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                dbn = new DBKimutatasUtvonal();
                                // KULLANCS rows are not checked for null speed. Every row read
                                // becomes an entry, unlike the KULLANCS_BINARY_2 branch below.
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetKullancsGPSSebessegFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // KULLANCS_BINARY_2 rows without the speed column are skipped
                                // instead of becoming empty entries.
                                if (!(dr["ADAT22"] is DBNull))
                                {
                                    dbn = new DBKimutatasUtvonal();
                                    dbn.SetDatumIdoFromRow(dr);
                                    dbn.SetKullancs2GPSSebessegFromRow(dr);
                                    listResult.Add(dbn);
                                }
                            }
                            break;
                        default:
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Other types use the generic speed setter, which reads the column
                                // named by DBEszkozNaploAdat.GPS_SEBESSEG, the same name the
                                // default query branch selected.
                                DBKimutatasUtvonal result = new DBKimutatasUtvonal();
                                result.SetDatumIdoFromRow(dr);
                                result.SetGPSSebessegFromRow(dr);
                                listResult.Add(result);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                // The caught exception, the method name and a message are passed to
                // _exceptionHandling, and the exception it returns is thrown to the caller.
                throw _exceptionHandling(e, "EszkozKimutatasGPSSebesseg", "Hiba az eszköz GPSSebesség lekérdezésekor");
            }
        }

        public List<DBKimutatasTap> EszkozKimutatasTap(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Power readings for one device, oldest first. There is no default branch: only the
            // listed types build a query. The column differs by type: tap for KULLANCS, adat0 for
            // KULLANCS2, the TAP column for EPCONTROL, and STATUSZ_BITEK for the station, control
            // mobil and patrol types. The setters of the latter group take their value from that
            // column.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasTap> listResult = new List<DBKimutatasTap>();

                _log.Debug("Eszköz Táp lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        // Same three log types as the speed report. A row with a null tap column
                        // is still read here and is dropped later, in the mapping loop.
                        s = string.Format("select first {0} t1.datum_ido, t1.tap " +
                        " from NAPLO_REKORD_KULLANCS t1 " +
                        " where t1.eszkoz_id = {1} and {2} and (t1.log_tipus = {3} or t1.log_tipus = {4} or t1.log_tipus = {5}) " +
                        " order by t1.datum_ido", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"),
                        (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2);
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        // adat0 is selected in lower case but read back as ADAT0. DataRow's lookup
                        // by name falls back to a case-insensitive match, so both spellings find
                        // the column.
                        s = string.Format("select first {0} t1.datum_ido, t1.adat0 " +
                        " from NAPLO_REKORD_KULLANCS2 t1 " +
                        " where t1.eszkoz_id = {1} and {2} and (t1.log_tipus >= {3}) AND (t1.log_tipus <= {4}) " +
                        " order by t1.datum_ido", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST);
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        string especLogDb1 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // EPCONTROL reads the TAP column from its own log table, and its rows are
                        // mapped by the DBKimutatasTap row constructor rather than by single
                        // setters.
                        s = String.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido",SELECT_MAX_COUNT,
                                       DBEszkozNaploAdat.TAP.OszlopNev, especLogDb1, _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                        string especLogDb2 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // START_FINISH_1 and MEROHELY_ALLOMAS_1 have no separate power column
                        // here. They select STATUSZ_BITEK, and SetKullancs3TapFromRow reads the
                        // power value from it.
                        s = String.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido", SELECT_MAX_COUNT, 
                                       DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev, especLogDb2, _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_14:
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_15:
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_16:
                        string especLogDb3 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // This SQL is the same as in the branch above. The types are kept apart
                        // only because the mapping switch uses a different setter,
                        // SetTalsaTixWeatherStationBazisTapFromRow, for them.
                        s = String.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido", SELECT_MAX_COUNT,
                                       DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev, especLogDb3, _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string especLogDb4 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // PATROL_1 also selects STATUSZ_BITEK. Its rows go through
                        // SetPatrolTapFromRow in the mapping switch.
                        s = String.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido", SELECT_MAX_COUNT,
                                       DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev, especLogDb4, _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                }

                // One read per call. The second switch only decides how the rows already in the
                // table are turned into entries.
                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // KULLANCS rows with a null tap are skipped, so the list can be
                                // shorter than the number of rows read.
                                if (!(dr["tap"] is DBNull))
                                {
                                    DBKimutatasTap dbn = new DBKimutatasTap();
                                    dbn.SetKullancsTapFromRow(dr);
                                    dbn.SetDatumIdoFromRow(dr);
                                    listResult.Add(dbn);
                                }
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // The same null test for the KULLANCS2 power column. Only rows
                                // with a value in ADAT0 become entries.
                                if (!(dr["ADAT0"] is DBNull))
                                {
                                    DBKimutatasTap dbn = new DBKimutatasTap();
                                    dbn.SetKullancs2TapFromRow(dr);
                                    dbn.SetDatumIdoFromRow(dr);
                                    listResult.Add(dbn);
                                }
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                            foreach (DataRow dr in dt.Rows)
                            {
                                // The row constructor reads the datum_ido and TAP columns itself,
                                // so no separate setters are called for EPCONTROL.
                                DBKimutatasTap result = new DBKimutatasTap(dr);
                                listResult.Add(result);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Station rows are not null-checked. Every row read becomes an
                                // entry with its time and the power value taken from
                                // STATUSZ_BITEK.
                                DBKimutatasTap dbn = new DBKimutatasTap();
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetKullancs3TapFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_14:
                        case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_15:
                        case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_16:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // The control mobil types share one setter for all three codes,
                                // applied to the STATUSZ_BITEK column.
                                DBKimutatasTap dbn = new DBKimutatasTap();
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetTalsaTixWeatherStationBazisTapFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Patrol rows are mapped like the station rows, but with the
                                // patrol-specific setter.
                                DBKimutatasTap dbn = new DBKimutatasTap();
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetPatrolTapFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                // This message is written only on the successful path. An exception skips it and
                // goes to the catch.
                _log.Debug("Eszköz Táp lekérdezése sikeres. eszközId:{0}", eszkozId);
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasTap", "Hiba az eszköz táp lekérdezésekor");
            }
        }

        /// <summary>
        /// Merges the regular log with the power-off events from the SPEC table. The final sort
        /// restores time order across both sources. Only START_FINISH_1 and PATROL_1 produce data.
        /// </summary>
        public List<DBKimutatasMozgas> EszkozKimutatasMozgas(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Two separate reads fill one list. The first takes the regular ESZKOZ_NAPLO_<id> rows
            // with their speed column. The second takes only the KIKAPCSOLAS rows from
            // ESZKOZ_NAPLO_SPEC_<id>. For any other device type both query strings stay empty,
            // neither read runs, and the list comes back empty.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasMozgas> listResult = new List<DBKimutatasMozgas>();

                _log.Debug("Eszköz mozgás lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string especLogDbExt = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // Log type, time and the GPS_SEBESSEG column are selected.
                        // SetKullancs3MozgasFromRow fills the movement value from that column in
                        // the mapping loop.
                        s = string.Format("select first {0} t1.log_tipus, t1.datum_ido " +
                            " , t1.{1} " +
                                " from {2} t1 " +
                                " where {3} order by t1.datum_ido", SELECT_MAX_COUNT, DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev, 
                                especLogDbExt, _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                }

                // The empty-string guard is what keeps types without a branch from sending any
                // query.
                if (!String.IsNullOrEmpty(s))
                {
                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasMozgas dbn = new DBKimutatasMozgas();
                                    dbn.SetDatumIdoFromRow(dr);
                                    // Movement rows get their time and movement value. The
                                    // power-off rows added later get their time and log type
                                    // instead.
                                    dbn.SetKullancs3MozgasFromRow(dr);
                                    listResult.Add(dbn);
                                }
                                break;
                        }
                }

                // s is cleared so that the second switch alone decides whether a SPEC read
                // happens. Without this, the first query would run again for a type with no SPEC
                // branch.
                s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        // The SPEC table is a separate per-device table, ESZKOZ_NAPLO_SPEC_<id>.
                        // The log_tipus condition keeps only the KIKAPCSOLAS rows from it.
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        s = String.Format("SELECT FIRST {0} t1.log_tipus, t1.datum_ido " +
                                   " FROM {1} t1 " +
                                   " WHERE {2} AND t1.log_tipus = {3} ORDER BY t1.datum_ido",
                                   SELECT_MAX_COUNT,
                                   especLogDb,
                                   _createDTWhereClause(filter, "datum_ido", "t1"),
                                   (byte)Enums.EszkozLogTipus.KIKAPCSOLAS);
                        break;

                }

                if (!String.IsNullOrEmpty(s))
                {

                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasMozgas dbn = new DBKimutatasMozgas();
                                    dbn.SetDatumIdoFromRow(dr);
                                    // Power-off rows carry only time and log type. No movement
                                    // value is set for them.
                                    dbn.SetLogTipusFromRow(dr);
                                    listResult.Add(dbn);
                                }
                                // Both reads are ordered separately, so the combined list must be
                                // re-sorted by time.
                                listResult.Sort(delegate(DBKimutatasMozgas a, DBKimutatasMozgas b)
                                {
                                    // DateTime.Compare sorts ascending. List.Sort is not stable,
                                    // so a movement row and a power-off row with the same
                                    // timestamp may end up in either order.
                                    return DateTime.Compare(a.DatumIdo, b.DatumIdo);
                                });
                                break;
                        }
                }

                _log.Debug("Eszköz mozgás lekérdezése sikeres. eszközId:{0}", eszkozId);
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasMozgas", "Hiba az eszköz mozgás lekérdezésekor");
            }
        }

        public List<DBKimutatasAkku> EszkozKimutatasAkku(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Battery readings. KULLANCS reads akku_szint_szazalek, KULLANCS2 reads adat17, and
            // the control mobil types read M_CR1000_BATTV from ESZKOZ_NAPLO_MERES_<id>. Every
            // other type reads AKKU_SZINT_SZAZALEK from its ESZKOZ_NAPLO_<id> table.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasAkku> listResult = new List<DBKimutatasAkku>();

                _log.Debug("Eszköz akkuszint lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        // The shared KULLANCS table is filtered by eszkoz_id and by the same three
                        // log types used by the speed and power reports.
                        s = string.Format("select first {0} t1.datum_ido, t1.akku_szint_szazalek " +
                        " from NAPLO_REKORD_KULLANCS t1 " +
                        " where t1.eszkoz_id = {1} and {2} and (t1.log_tipus = {3} or t1.log_tipus = {4} or t1.log_tipus = {5}) " +
                        " order by t1.datum_ido", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"),
                        (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2);
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        // KULLANCS2 uses the inclusive log type range. The ADAT17 column selected
                        // here is the one the mapping loop tests for null.
                        s = string.Format("select first {0} t1.datum_ido, t1.adat17 " +
                        " from NAPLO_REKORD_KULLANCS2 t1 " +
                        " where t1.eszkoz_id = {1} and {2} and (t1.log_tipus >= {3}) AND (t1.log_tipus <= {4}) " +
                        " order by t1.datum_ido", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST);
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_14:
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_15:
                    case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_16:
                        // The control mobil devices keep this value in a third per-device table,
                        // ESZKOZ_NAPLO_MERES_<id>, rather than in the regular log table.
                        string meresLogDb = String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId);
                        s = string.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido", SELECT_MAX_COUNT,
                                       DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev,
                                       meresLogDb,
                                       _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        // Types not listed above fall back to the regular log table and its
                        // AKKU_SZINT_SZAZALEK column. Their rows are mapped by the row constructor
                        // in the default mapping branch.
                        s = string.Format("select first {0} t1.datum_ido, t1.{1} " +
                                       " from {2} t1 " +
                                       " where {3} order by t1.datum_ido", SELECT_MAX_COUNT,
                                       DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev,
                                       especLogDb,
                                       _createDTWhereClause(filter, "datum_ido", "t1"));
                        break;
                }

                if (!String.IsNullOrEmpty(s))
                {
                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // The KULLANCS branch makes no null test before the row
                                    // constructor runs. Each row read becomes an entry.
                                    DBKimutatasAkku dbn = new DBKimutatasAkku(dr);
                                    listResult.Add(dbn);

                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // KULLANCS2 rows without a value in ADAT17 are skipped before
                                    // any setter runs.
                                    if (!(dr["ADAT17"] is DBNull))
                                    {
                                        DBKimutatasAkku dbn = new DBKimutatasAkku();
                                        dbn.SetDatumIdoFromRow(dr);
                                        dbn.SetKullancs2AkkuSzintSzazalekFromRow(dr);
                                        listResult.Add(dbn);
                                    }
                                }
                                break;
                            // CONTROL_MOBIL_16 shares its query with 14 and 15 but is converted by
                            // a different setter. That is why the mapping switch splits the group
                            // that the query switch keeps together.
                            case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_16:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // Rows whose M_CR1000_BATTV is null are left out. The column
                                    // is looked up by the same DBEszkozNaploAdat name the query
                                    // selected.
                                    if (!(dr[DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev] is DBNull))
                                    {
                                        DBKimutatasAkku dbn = new DBKimutatasAkku();
                                        dbn.SetDatumIdoFromRow(dr);
                                        dbn.SetTalsaTixWeatherStationBazisAkkuSzintSzazalekFromRow(dr);
                                        listResult.Add(dbn);
                                    }
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_14:
                            case (int)TalsaTix.Enums.EszkozTipusKod.CONTROL_MOBIL_15:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    if (!(dr[DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev] is DBNull))
                                    {
                                        DBKimutatasAkku dbn = new DBKimutatasAkku();
                                        dbn.SetDatumIdoFromRow(dr);
                                        // Codes 14 and 15 use the NagyNode setter, while code 16
                                        // above uses the Bazis setter. Both read the same column.
                                        dbn.SetTalsaTixWeatherStationNagyNodeAkkuSzintSzazalekFromRow(dr);
                                        listResult.Add(dbn);
                                    }
                                }
                                break;
                            default:
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // The default branch, like KULLANCS, maps through the
                                    // DBKimutatasAkku row constructor without a null test.
                                    DBKimutatasAkku result = new DBKimutatasAkku(dr);
                                    listResult.Add(result);
                                }
                                break;
                        }
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasAkku", "Hiba az eszköz akkuszint lekérdezésekor");
            }
        }

        public List<DBKimutatasElektromosAkku> EszkozKimutatasElektromosAkku(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Only KULLANCS and KULLANCS_BINARY have an elektromos_akku_feszultseg column. Every
            // other type leaves s empty, skips the read and returns an empty list.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasElektromosAkku> listResult = new List<DBKimutatasElektromosAkku>();

                _log.Debug("Eszköz akkuszint lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        // Same table, device filter and log types as the KULLANCS battery query,
                        // but with the electric battery column.
                        s = string.Format("select first {0} t1.datum_ido, t1.elektromos_akku_feszultseg " +
                        " from NAPLO_REKORD_KULLANCS t1 " +
                        " where t1.eszkoz_id = {1} and {2} and (t1.log_tipus = {3} or t1.log_tipus = {4} or t1.log_tipus = {5}) " +
                        " order by t1.datum_ido", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"),
                        (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2);
                        break;
                }

                if (!String.IsNullOrEmpty(s))
                {
                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // Rows are mapped by the DBKimutatasElektromosAkku row
                                    // constructor, with no null test.
                                    DBKimutatasElektromosAkku dbn = new DBKimutatasElektromosAkku(dr);
                                    listResult.Add(dbn);
                                }
                                break;
                        }
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasAkku", "Hiba az eszköz akkuszint lekérdezésekor");
            }
        }

        public List<DBKimutatasGSMTerero> EszkozKimutatasGSMTerero(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // GSM signal report. Each branch selects GSM_TERERO together with a different set of
            // status columns, and the mapping switch calls matching setters. KULLANCS uses three
            // flags, KULLANCS2 uses ADAT1, ADAT2, ADAT3 and ADAT15, the station and KULLANCS3
            // types use GSM_STATUSZ, and PATROL_1 uses STATUSZ_BITEK. Types with no branch send no
            // query.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasGSMTerero> listResult = new List<DBKimutatasGSMTerero>();

                _log.Debug("Eszköz GSM térerő lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        // string.Format with no arguments returns the literal text, so this is
                        // just the shared table name.
                        string maxRekordKullancsDb = string.Format("NAPLO_REKORD_KULLANCS");
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // The three flag columns and the strength column are selected by their
                        // DBEszkozNaploAdat names, and the KULLANCS setters in the mapping loop
                        // read them under those names.
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_BEKAPCSOLVA.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                        sb1.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2} " +
                            " and (t1.log_tipus = {3} or t1.log_tipus = {4} or t1.log_tipus = {5}) order by t1.datum_ido", 
                            maxRekordKullancsDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"),
                        (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        string maxRekordKullancs2Db = string.Format("NAPLO_REKORD_KULLANCS2");
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // The four ADAT columns must stay in step with the four-way null test and
                        // the four Kullancs2 setters in the mapping loop. All three places name
                        // the same set.
                        sb2.Append(string.Format(" , t1.ADAT1 "));
                        sb2.Append(string.Format(" , t1.ADAT2 "));
                        sb2.Append(string.Format(" , t1.ADAT3 "));
                        sb2.Append(string.Format(" , t1.ADAT15 "));
                        sb2.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2} " +
                            "and (t1.log_tipus >= {3}) AND (t1.log_tipus <= {4}) order by t1.datum_ido", 
                            maxRekordKullancs2Db, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST));
                        s = sb2.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        {
                            string especLogDb1 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                            StringBuilder sb3 = new StringBuilder();
                            sb3.Append(String.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_BEKAPCSOLVA.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                            sb3.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                                especLogDb1, _createDTWhereClause(filter, "datum_ido", "t1")));
                            s = sb3.ToString();
                        }
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    // These four types share one query on their own log table. In the mapping
                    // switch the same four codes appear again, in a different order, with one
                    // shared loop.
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS3:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS3NS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                        string especLogDb2 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb4 = new StringBuilder();
                        sb4.Append(String.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                        // Per-device tables need only the time condition. The device is already
                        // fixed by the table name.
                        sb4.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            especLogDb2, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb4.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string especLogDb3 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb5 = new StringBuilder();
                        sb5.Append(String.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // PATROL_1 has no GSM_STATUSZ column in this query. Its connection status
                        // is read from STATUSZ_BITEK by SetPatrolGSMStatuszFromRow.
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                        sb5.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            especLogDb3, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb5.ToString();
                        break;
                }

                if (!String.IsNullOrEmpty(s))
                {
                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasGSMTerero dbn = new DBKimutatasGSMTerero();
                                    dbn.SetDatumIdoFromRow(dr);
                                    // KULLANCS rows are not null-checked. The strength and the
                                    // three flags are each read by their own setter from the
                                    // columns selected in the first branch.
                                    dbn.SetGSMTereroFromRow(dr);
                                    dbn.SetKullancsGSMBekapcsolvaFromRow(dr);
                                    dbn.SetKullancsGSMKapcsolatAktivFromRow(dr);
                                    dbn.SetKullancsGPRSKapcsolatAktivFromRow(dr);
                                    listResult.Add(dbn);
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // A KULLANCS2 row is kept only when all four columns have
                                    // values, because each of the four setters below reads one of
                                    // them.
                                    if (!(dr["ADAT1"] is DBNull) && !(dr["ADAT2"] is DBNull) && !(dr["ADAT3"] is DBNull) && !(dr["ADAT15"] is DBNull))
                                    {
                                        DBKimutatasGSMTerero dbn = new DBKimutatasGSMTerero();
                                        dbn.SetDatumIdoFromRow(dr);
                                        dbn.SetKullancs2GSMTereroFromRow(dr);
                                        dbn.SetKullancs2GSMBekapcsolvaFromRow(dr); 
                                        dbn.SetKullancs2GSMKapcsolatAktivFromRow(dr);
                                        dbn.SetKullancs2GPRSKapcsolatAktivFromRow(dr);
                                        listResult.Add(dbn);
                                    }
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // EPCONTROL rows are mapped by the DBKimutatasGSMTerero row
                                    // constructor, which reads the four status columns itself.
                                    DBKimutatasGSMTerero result = new DBKimutatasGSMTerero(dr);
                                    listResult.Add(result);
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS3:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS3NS:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasGSMTerero dbn = new DBKimutatasGSMTerero();
                                    dbn.SetDatumIdoFromRow(dr);
                                    dbn.SetGSMTereroFromRow(dr);
                                    // Signal strength uses the shared setter. The status comes
                                    // from the GSM_STATUSZ column through the Kullancs3 setter,
                                    // for all four types of this group.
                                    dbn.SetKullancs3GSMStatuszFromRow(dr);
                                    listResult.Add(dbn);
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasGSMTerero dbn = new DBKimutatasGSMTerero();
                                    dbn.SetDatumIdoFromRow(dr);
                                    dbn.SetGSMTereroFromRow(dr);
                                    // Patrol rows combine the shared strength setter with the
                                    // patrol status setter on STATUSZ_BITEK.
                                    dbn.SetPatrolGSMStatuszFromRow(dr);
                                    listResult.Add(dbn);
                                }
                                break;
                        }
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasGSMTerero", "Hiba az eszköz GSM térerő lekérdezésekor");
            }
        }

        public List<DBKimutatasHomerseklet> EszkozKimutatasHomerseklet(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Temperature report. KULLANCS, KULLANCS_BINARY and START_FINISH_1 are the only types
            // with branches in both switches.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasHomerseklet> listResult = new List<DBKimutatasHomerseklet>();

                _log.Debug("Eszköz hőmérséklet lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        string maxRekordKullancsDb = string.Format("NAPLO_REKORD_KULLANCS");
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(string.Format("select first {0} t1.datum_ido, t1.homerseklet ", SELECT_MAX_COUNT));
                        sb1.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2} " +
                            "and (t1.log_tipus = {3} or t1.log_tipus = {4}) order by t1.datum_ido", maxRekordKullancsDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        string meresLogDb = String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId);
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(String.Format("select first {0} t1.datum_ido, t1.w1_homerseklet ", SELECT_MAX_COUNT));
                        // For START_FINISH_1 the value is w1_homerseklet in the MERES table. Null
                        // values are filtered in SQL, so the mapping loop needs no null test.
                        sb2.Append(String.Format(" from {0} t1 where {1} and (t1.w1_homerseklet is not null) order by t1.datum_ido",
                            meresLogDb, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb2.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // KULLANCS rows are mapped by the DBKimutatasHomerseklet row
                                // constructor from datum_ido and homerseklet.
                                DBKimutatasHomerseklet dbn = new DBKimutatasHomerseklet(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasHomerseklet dbn = new DBKimutatasHomerseklet();
                                dbn.SetDatumIdoFromRow(dr);
                                // START_FINISH_1 rows use the Kullancs3 temperature setter, which
                                // reads the w1_homerseklet column selected above.
                                dbn.SetKullancs3HomersekletFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasHomerseklet", "Hiba az eszköz hőmérséklet lekérdezésekor");
            }
        }

        public List<DBKimutatasSzintjel> EszkozKimutatasSzintjel1(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Level signal report, handled for START_FINISH_1 only. It reads szintjel_1 from
            // ESZKOZ_NAPLO_MERES_<id> and drops nulls in the query itself.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasSzintjel> listResult = new List<DBKimutatasSzintjel>();

                _log.Debug("Eszköz szintjel1 lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        string meresLogDb = String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId);
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(String.Format("select first {0} t1.datum_ido, t1.szintjel_1 ", SELECT_MAX_COUNT));
                        sb2.Append(String.Format(" from {0} t1 where {1} and (t1.szintjel_1 is not null) order by t1.datum_ido",
                            meresLogDb, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb2.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Every returned row has a non-null szintjel_1, because of the is
                                // not null condition in the query.
                                DBKimutatasSzintjel dbn = new DBKimutatasSzintjel();
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetSzintjelFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasSzintjel1", "Hiba az eszköz szintjel1 lekérdezésekor");
            }
        }
        
        /// <summary>
        /// Returns only samples with a valid GPS fix. For KULLANCS types, rows missing any GPS
        /// column are skipped before that check.
        /// </summary>
        public List<DBKimutatasUtvonal> EszkozKimutatasUtvonal(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Each device type has its own rule for which points count. KULLANCS and KULLANCS2
            // need every GPS column to be present. EPCONTROL relies on its row constructor.
            // START_FINISH_1, MEROHELY_ALLOMAS_1 and PATROL_1 take fix validity from
            // STATUSZ_BITEK. Only START_FINISH_1 and MEROHELY_ALLOMAS_1 carry power state over
            // from event rows.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasUtvonal> listResult = new List<DBKimutatasUtvonal>();

                _log.Debug("Eszköz útvonal lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        string maxRekordKullancsDb = string.Format("NAPLO_REKORD_KULLANCS");
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // TAP is selected together with the GPS columns so each point can carry a
                        // power flag, set by SetIsTapKullancsFromRow.
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sb1.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2} " +
                        " and (t1.log_tipus = {3} or t1.log_tipus = {4} or t1.log_tipus = {5})" +
                        " order by t1.datum_ido", maxRekordKullancsDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        string maxRekordKullancs2Db = string.Format("NAPLO_REKORD_KULLANCS2");
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        // ADAT0 and ADAT22 are the columns the power and speed reports use.
                        // ADAT21, ADAT24 and ADAT25 feed the validity and position setters below.
                        // All five are tested for null before mapping.
                        sb2.Append(string.Format(" , t1.ADAT0 "));
                        sb2.Append(string.Format(" , t1.ADAT21 "));
                        sb2.Append(string.Format(" , t1.ADAT22 "));
                        sb2.Append(string.Format(" , t1.ADAT24 "));
                        sb2.Append(string.Format(" , t1.ADAT25 "));
                        sb2.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2}" +
                        " and (t1.log_tipus >= {3}) and (t1.log_tipus <= {4}) " +
                        " order by t1.datum_ido", maxRekordKullancs2Db, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST));
                        s = sb2.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        {
                            string especLogDb1 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                            StringBuilder sb3 = new StringBuilder();
                            sb3.Append(String.Format("select first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                            // EPCONTROL selects the same five data columns as KULLANCS, but from
                            // its own table, and leaves them to the row constructor.
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                            sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                            sb3.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido", 
                                especLogDb1, _createDTWhereClause(filter, "datum_ido", "t1")));
                            s = sb3.ToString();
                        }
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                        string especLogDb2 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb4 = new StringBuilder();
                        // log_tipus is selected without the t1 prefix. It is read back as
                        // dr["log_tipus"] in the power replay for START_FINISH_1 and
                        // MEROHELY_ALLOMAS_1. PATROL_1 shares the query but does not read it.
                        sb4.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, log_tipus ", SELECT_MAX_COUNT));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        // This branch uses the raw filter bounds, not _createDTWhereClause. The
                        // timestamp's string form must therefore be accepted by the database.
                        sb4.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            especLogDb2, String.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo)));
                        s = sb4.ToString();
                        break;
                }

                if (!String.IsNullOrEmpty(s))
                {
                    // The rows arrive ordered by datum_ido. The carried power state below depends
                    // on that order.
                    DataTable dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // A KULLANCS row is skipped if any of the four GPS columns is
                                    // null. TAP is not part of this test.
                                    if (!(dr["GPS_VALOS"] is DBNull) && !(dr["GPS_SEBESSEG"] is DBNull) &&
                                        !(dr["GPS_SZELESSEG"] is DBNull) && !(dr["GPS_HOSSZUSAG"] is DBNull))
                                    {
                                        DBKimutatasUtvonal dbn = new DBKimutatasUtvonal();
                                        // The validity flag is set first, but the point is still
                                        // fully built before the IsGPSValos test decides whether
                                        // it is kept.
                                        dbn.SetIsGPSValosKullancsFromRow(dr);
                                        dbn.SetKullancsGPSSebessegFromRow(dr);
                                        dbn.SetGPSSzelessegKullancsFromRow(dr);
                                        dbn.SetGPSHosszusagKullancsFromRow(dr);
                                        dbn.SetDatumIdoFromRow(dr);
                                        dbn.SetIsTapKullancsFromRow(dr);
                                        if (dbn.IsGPSValos)
                                            listResult.Add(dbn);
                                    }
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    if (!(dr["ADAT0"] is DBNull) && !(dr["ADAT21"] is DBNull) &&
                                        !(dr["ADAT22"] is DBNull) && !(dr["ADAT24"] is DBNull) && !(dr["ADAT25"] is DBNull))
                                    {
                                        DBKimutatasUtvonal dbn = new DBKimutatasUtvonal();
                                        // KULLANCS2 points are built with the Kullancs2 setters,
                                        // which read the ADAT columns selected in the second query
                                        // branch.
                                        dbn.SetIsGPSValosKullancs2FromRow(dr);
                                        dbn.SetKullancs2GPSSebessegFromRow(dr);
                                        dbn.SetGPSSzelessegKullancs2FromRow(dr);
                                        dbn.SetGPSHosszusagKullancs2FromRow(dr);
                                        dbn.SetIsTapKullancs2FromRow(dr);
                                        dbn.SetDatumIdoFromRow(dr);
                                        if (dbn.IsGPSValos)
                                            listResult.Add(dbn);
                                    }
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // The DBKimutatasUtvonal row constructor fills IsGPSValos, and
                                    // only points it marks valid are kept.
                                    DBKimutatasUtvonal result = new DBKimutatasUtvonal(dr);
                                    if (result.IsGPSValos)
                                        listResult.Add(result);
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.MEROHELY_ALLOMAS_1:
                                // For START_FINISH_1 the power state is carried forward from
                                // power-on and power-off events in time order, starting as
                                // powered. Every later sample inherits the current state.
                                bool tap = true;
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    // log_tipus is parsed from its text form. A null value becomes
                                    // an empty string and makes int.Parse throw, which ends the
                                    // report in the catch below.
                                    int logTipus = int.Parse(dr["log_tipus"].ToString());
                                    switch (logTipus)
                                    {
                                        case (int)TalsaTix.Enums.EszkozLogTipus.TAP_BE:
                                            tap = true;
                                            break;
                                        case (int)TalsaTix.Enums.EszkozLogTipus.TAP_KI:
                                            tap = false;
                                            break;
                                    }
                                    DBKimutatasUtvonal dbn = new DBKimutatasUtvonal();
                                    dbn.SetDatumIdoFromRow(dr);
                                    // Validity comes from STATUSZ_BITEK through
                                    // SetIsTapGPSValosKullancs3FromRow. IsTap is assigned after
                                    // the setters, so the carried state is the power flag the
                                    // point keeps.
                                    dbn.SetIsTapGPSValosKullancs3FromRow(dr);
                                    dbn.SetGPSSebessegFromRow(dr);
                                    dbn.SetGPSSzelessegFromRow(dr);
                                    dbn.SetGPSHosszusagFromRow(dr);
                                    dbn.IsTap = tap;
                                    // Rows that change the power state are filtered by IsGPSValos
                                    // like any other row. They may update the state without adding
                                    // a point.
                                    if (dbn.IsGPSValos)
                                        listResult.Add(dbn);
                                }
                                break;
                            case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasUtvonal dbn = new DBKimutatasUtvonal();
                                    dbn.SetDatumIdoFromRow(dr);
                                    // PATROL_1 takes its power flag from its own status bits. No
                                    // state is carried from one row to the next.
                                    dbn.SetIsTapGPSValosPatrolFromRow(dr);
                                    dbn.SetGPSSebessegFromRow(dr);
                                    dbn.SetGPSSzelessegFromRow(dr);
                                    dbn.SetGPSHosszusagFromRow(dr);
                                    if (dbn.IsGPSValos)
                                        listResult.Add(dbn);
                                }
                                break;
                        }
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasUtvonal", "Hiba az eszköz útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// The first query finds the last connection that started before the window. It is included
        /// only if it is still online, or if it ended after the window start. This way a session
        /// spanning the window start is also shown.
        /// </summary>
        public List<DBCsatlakozas> EszkozKimutatasCsatlakozas(uint eszkozId, FilterDateTime filter)
        {
            // The result holds at most one session from before the window, followed by up to
            // SELECT_MAX_COUNT sessions that start inside it. The later sessions are ordered by
            // id.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBCsatlakozas> listResult = new List<DBCsatlakozas>();

                _log.Debug("Eszköz csatlakozásainak lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // 'FIRST 1' with descending order selects the latest earlier connection.
                string s = string.Format("SELECT FIRST 1 t1.id, t1.csatlakozas_datum_ido, t1.lecsatlakozas_datum_ido " +
                    " FROM csatlakozas t1 " +
                    " WHERE t1.eszkoz_id = {0} AND t1.csatlakozas_datum_ido < '{1}'" +
                    " ORDER BY t1.csatlakozas_datum_ido DESC", eszkozId, filter.MettolDatumIdo);
                DataTable dt = _dataProvider.ReadDataTable(s);
                // When no earlier session exists, nothing is added and the method moves on to
                // sessions inside the window.
                if (dt.Rows.Count > 0)
                {
                    System.Data.DataRow dr = dt.Rows[0];
                    DBCsatlakozas dbn = new DBCsatlakozas();
                    dbn.SetIdFromRow(dr);
                    dbn.SetDTCsatlakozasFromRow(dr);
                    dbn.SetDTLecsatlakozasFromRow(dr);
                    // Example: window from 08:00, last earlier session 07:30–08:10.
                    // DTLecsatlakozas 08:10 is after 08:00, so the session is listed. A session
                    // 07:30–07:50 is not listed. IsOnline admits a session that is still open,
                    // whatever its end value.
                    if (dbn.IsOnline || (dbn.DTLecsatlakozas > filter.MettolDatumIdo))
                        listResult.Add(dbn);
                }

                // The second query filters on csatlakozas_datum_ido, so it returns sessions that
                // start inside the window. They are ordered by id, not by time.
                s = string.Format("SELECT FIRST {0} t1.id, t1.csatlakozas_datum_ido, t1.lecsatlakozas_datum_ido " +
                    " FROM csatlakozas t1 " +
                    " WHERE t1.eszkoz_id = {1} AND {2}" +
                    " ORDER BY t1.id", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "csatlakozas_datum_ido", "t1"));
                dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBCsatlakozas dbn = new DBCsatlakozas();
                    // Each session gets its id and both timestamps. The device id is not set here,
                    // unlike in the multi-device report.
                    dbn.SetIdFromRow(dr);
                    dbn.SetDTCsatlakozasFromRow(dr);
                    dbn.SetDTLecsatlakozasFromRow(dr);
                    listResult.Add(dbn);
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);

                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasCsatlakozas", "Hiba az eszköz csatlakozásainak lekérdezésekor");
            }
        }


        public List<DBErtesites> EszkozKimutatasErtesites(uint eszkozId, FilterDateTime filter)
        {
            // Notifications for one device in the window, ordered by id. The join adds the device
            // name as eszkoz_nev.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBErtesites> listResult = new List<DBErtesites>();

                _log.Debug("Eszköz értesítéseinek lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // The inner join with eszkoz means a notification is listed only if its device row
                // exists.
                string s = string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.uzenet, t1.tipus, t1.datum_ido, t1.ertesites_datum_ido," +
                    " t2.nev AS eszkoz_nev" +
                    " FROM ertesites t1" +
                    " INNER JOIN eszkoz t2 ON (t1.eszkoz_id = t2.id)" +
                    "  WHERE t1.eszkoz_id = {1} AND {2}" +
                    " ORDER BY t1.id ", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBErtesites dbn = new DBErtesites();
                    dbn.SetIdFromRow(dr);
                    dbn.SetEszkozFromRow(dr);
                    dbn.SetTipusFromRow(dr);
                    dbn.SetUzenetFromRow(dr);
                    dbn.SetErtesitesDatumIdoFromRow(dr);
                    // RefreshUzenet is called only after every field has been filled from the row.
                    dbn.RefreshUzenet();
                    listResult.Add(dbn);
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);

                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasErtesites", "Hiba az eszköz értesítéseinek lekérdezésekor");
            }
        }

        /// <summary>
        /// The default branch uses inner joins, so it only returns reads of cards linked to a
        /// person and a group. The reader branches use left joins and also keep unknown cards.
        /// </summary>
        public List<DBKimutatasKartyaErkezett> EszkozKimutatasKartyaErkezett(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Card-arrival events with the card's person and group. RFIDREADER reads the shared
            // NAPLO_REKORD_RFIDREADER table and INFOPULT_06_00 the shared NR_MULTI_RFIDREADER
            // table, both filtered by eszkoz_id. Every other type reads its own SPEC table. All
            // three mapping branches apply the same setters.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasKartyaErkezett> listResult = new List<DBKimutatasKartyaErkezett>();

                _log.Debug("Eszköz kártya érkezett események lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.RFIDREADER:
                        string maxRekordRFIDReaderDb = string.Format("NAPLO_REKORD_RFIDREADER");
                        StringBuilder sb1 = new StringBuilder();
                        // Person and group columns are renamed to vendeg_id, vendeg_csoport_id and
                        // vendeg_csoport_nev, the names the setters in the mapping loop read.
                        sb1.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t3.id as vendeg_id, t3.nev, t4.nev AS eszkoz_nev, t5.id as vendeg_csoport_id, t5.nev as vendeg_csoport_nev ", SELECT_MAX_COUNT));
                        sb1.Append(string.Format(" , t1.kartya_szam, t1.kartya_szabvany "));
                        sb1.Append(string.Format(" FROM {0} t1" +
                        " LEFT JOIN KARTYA t2 ON (t1.kartya_szam = t2.szam and t1.kartya_szabvany = t2.szabvany and t2.d = 0)" +
                        " LEFT JOIN VENDEG t3 ON (t2.vendeg_id = t3.id and t3.d = 0) " +
                        " INNER JOIN ESZKOZ t4 ON (t1.eszkoz_id = t4.id) " +
                        " LEFT JOIN VENDEG_CSOPORT t5 ON (t3.vendeg_csoport_id = t5.id) " +
                        " WHERE t1.eszkoz_id = {1} AND {2} AND t1.log_tipus = {3} ORDER BY t1.datum_ido",
                        maxRekordRFIDReaderDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.INFOPULT_06_00:
                        string maxRekordRfidMultiDb = string.Format("NR_MULTI_RFIDREADER");
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t3.id as vendeg_id, t3.nev, t4.nev as eszkoz_nev, t5.id as vendeg_csoport_id, t5.nev as vendeg_csoport_nev ", SELECT_MAX_COUNT));
                        sb2.Append(string.Format(" , t1.kartya_szam, t1.kartya_szabvany "));
                        sb2.Append(string.Format(" FROM {0} t1" +
                        " LEFT JOIN KARTYA t2 ON (t1.kartya_szam = t2.szam and t1.kartya_szabvany = t2.szabvany and t2.d = 0)" +
                        " LEFT JOIN VENDEG t3 ON (t2.vendeg_id = t3.id and t3.d = 0) " +
                        " INNER JOIN ESZKOZ t4 ON (t1.eszkoz_id = t4.id) " +
                        " LEFT JOIN VENDEG_CSOPORT t5 ON (t3.vendeg_csoport_id = t5.id) " +
                        " WHERE t1.eszkoz_id = {1} AND {2} AND t1.log_tipus = {3} ORDER BY t1.datum_ido",
                        maxRekordRfidMultiDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb2.ToString();
                        break;
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb3 = new StringBuilder();
                        sb3.Append(String.Format("SELECT first {0} t1.id, t1.datum_ido, t3.id as vendeg_id, t3.nev, t4.nev as eszkoz_nev, t5.id as vendeg_csoport_id, t5.nev as vendeg_csoport_nev ", SELECT_MAX_COUNT));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        sb3.Append(String.Format(" FROM {0} t1" +
                        " INNER JOIN KARTYA t2 ON (t1.kartya_szam = t2.szam and t1.kartya_szabvany = t2.szabvany and t2.d = 0) " +
                        " INNER JOIN VENDEG t3 ON (t2.vendeg_id = t3.id and t3.d = 0) " +
                        " INNER JOIN ESZKOZ t4 ON ({3} = t4.id) " +
                        " INNER JOIN VENDEG_CSOPORT t5 ON (t3.vendeg_csoport_id = t5.id) " +
                        " WHERE {1} AND t1.log_tipus = {2} ORDER BY t1.datum_ido",
                        especLogDb, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT, eszkozId));
                        s = sb3.ToString();
                        break;
                }

                // Only reads of log type KARTYA_ERKEZETT are returned, in time order, capped at
                // SELECT_MAX_COUNT.
                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.RFIDREADER:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // The row constructor fills the card fields. The person, group and
                                // device name setters then read the joined columns, which are null
                                // for unknown cards in the two left-join branches.
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetVendegIdFromRow(dr);
                                dbn.SetVendegNevFromRow(dr);
                                dbn.SetVendegCsoportIdFromRow(dr);
                                dbn.SetVendegCsoportNevFromRow(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.INFOPULT_06_00:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetVendegIdFromRow(dr);
                                dbn.SetVendegNevFromRow(dr);
                                dbn.SetVendegCsoportIdFromRow(dr);
                                dbn.SetVendegCsoportNevFromRow(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        default:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetVendegIdFromRow(dr);
                                dbn.SetVendegNevFromRow(dr);
                                dbn.SetVendegCsoportIdFromRow(dr);
                                dbn.SetVendegCsoportNevFromRow(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKartyaErkezett", "Hiba az eszköz kártya érkezett események lekérdezésekor");
            }
        }

        /// <summary>
        /// Lists card reads whose card is not registered, found by a left join with a null id. For
        /// PATROL_1, cards that are checkpoints are also excluded.
        /// </summary>
        public List<DBKimutatasKartyaErkezett> EszkozKimutatasIsmeretlenKartyaErkezett(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Unknown-card reads. The shared reader tables and the per-device SPEC tables are
            // handled as in the card-arrival report, but only the device name is added to each
            // entry.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasKartyaErkezett> listResult = new List<DBKimutatasKartyaErkezett>();

                _log.Debug("Eszköz ismeretlen kártya lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.RFIDREADER:
                        string maxRekordRFIDReaderDb = string.Format("NAPLO_REKORD_RFIDREADER");
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t3.nev as eszkoz_nev ", SELECT_MAX_COUNT));
                        sb1.Append(string.Format(" , t1.kartya_szam, t1.kartya_szabvany "));
                        sb1.Append(string.Format(" FROM {0} t1" + 
                        " LEFT JOIN kartya t2 on (t1.kartya_szam = t2.szam AND t1.kartya_szabvany = t2.szabvany AND t2.d = 0) " +
                        " INNER JOIN eszkoz t3 ON (t1.eszkoz_id = t3.id) " +
                        " WHERE t1.eszkoz_id = {1} AND {2} AND t1.log_tipus = {3} AND t2.id is null" +
                        " ORDER BY t1.datum_ido",
                        maxRekordRFIDReaderDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.INFOPULT_06_00:
                        string maxRekordRfidMultiDb = string.Format("NR_MULTI_RFIDREADER");
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("SELECT first {0} t1.id, t1.datum_ido, t3.nev as eszkoz_nev ", SELECT_MAX_COUNT));
                        sb2.Append(string.Format(" , t1.kartya_szam, t1.kartya_szabvany "));
                        sb2.Append(string.Format(" FROM {0} t1" +
                        " LEFT JOIN kartya t2 on (t1.kartya_szam = t2.szam AND t1.kartya_szabvany = t2.szabvany AND t2.d = 0) " +
                        " INNER JOIN eszkoz t3 ON (t1.eszkoz_id = t3.id) " +
                        " WHERE t1.eszkoz_id = {1} AND {2} AND t1.log_tipus = {3} AND t2.id is null " +
                        " ORDER BY t1.datum_ido ",
                        maxRekordRfidMultiDb, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb2.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        // PATROL_1 reads its SPEC table. In the joins below, the device comes from
                        // the literal id, as in the default branch.
                        string espedLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb3 = new StringBuilder();
                        sb3.Append(String.Format("SELECT first {0} t1.id, t1.datum_ido, t3.nev as eszkoz_nev ", SELECT_MAX_COUNT));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        sb3.Append(String.Format(" FROM {0} t1" +
                        " LEFT JOIN kartya t2 on (t1.{1} = t2.szam AND t1.{2} = t2.szabvany AND t2.d = 0) " +
                        " INNER JOIN eszkoz t3 ON ({3} = t3.id)" +
                        " LEFT JOIN utvonal_csomopont_2 t4 ON (t1.kartya_szam = t4.szam AND t1.kartya_szabvany = t4.szabvany AND t4.d = 0) ",
                        espedLogDb, DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev, DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev, eszkozId));
                        sb3.Append(String.Format(" WHERE {0} AND t1.log_tipus = {1} AND t2.id is null AND t4.id is null ORDER BY t1.datum_ido",
                             _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb3.ToString();
                        break;
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb4 = new StringBuilder();
                        sb4.Append(String.Format("SELECT first {0} t1.id, t1.datum_ido, t3.nev as eszkoz_nev ", SELECT_MAX_COUNT));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb4.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        sb4.Append(String.Format(" FROM {0} t1" +
                        " LEFT JOIN kartya t2 on (t1.{1} = t2.szam AND t1.{2} = t2.szabvany AND t2.d = 0) " +
                        " INNER JOIN eszkoz t3 ON ({3} = t3.id)",
                        especLogDb, DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev, DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev, eszkozId));
                        // The default branch has only the card test, so for other device types a
                        // checkpoint card with no matching card row is still listed.
                        sb4.Append(String.Format(" WHERE {0} AND t1.log_tipus = {1} AND t2.id is null ORDER BY t1.datum_ido",
                            _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb4.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.RFIDREADER:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Entries carry the card data and the device name. No person or
                                // group setters run, because those columns are not selected.
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.INFOPULT_06_00:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        default:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasIsmeretlenKartyaErkezett", "Hiba az eszköz ismeretlen kártya lekérdezésekor");
            }
        }

        public List<DBKimutatasUtvonalCsomopont> EszkozKimutatasUtvonalCsomopont(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Checkpoint touches for one device: SPEC table rows of log type
            // UTVONAL_CSOMOPONT_ERINTVE or UTVONAL_CSOMOPONT_ERINTES_VEGE that match a checkpoint
            // with d = 0. Both switches have only a default branch, so the device type does not
            // change the query.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasUtvonalCsomopont> listResult = new List<DBKimutatasUtvonalCsomopont>();

                _log.Debug("Eszköz útvonal csomópontok érintésének lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb5 = new StringBuilder();
                        sb5.Append(String.Format("SELECT first {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb5.Append(String.Format(", t2.nev as utvonal_csomopont_nev, t2.szam as utvonal_csomopont_szam, " + 
                            " t2.szabvany as utvonal_csomopont_szabvany, t4.nev as eszkoz_nev "));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        // The inner join with UTVONAL_CSOMOPONT_2 drops any read that matches no
                        // checkpoint. The checkpoint name, number and standard are renamed for the
                        // row constructor.
                        sb5.Append(String.Format(" from {0} t1" +
                            " INNER JOIN UTVONAL_CSOMOPONT_2 t2 ON (t1.kartya_szam = t2.szam and t1.kartya_szabvany = t2.szabvany and t2.d = 0) " +
                            " INNER JOIN ESZKOZ t4 ON ({4} = t4.id) " +
                            "  WHERE {1} AND t1.log_tipus IN ({2}, {3})" +
                            " ORDER BY t1.datum_ido",
                            especLogDb, _createDTWhereClause(filter, "datum_ido", "t1"), (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTVE, (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTES_VEGE, eszkozId));
                        s = sb5.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                switch (eszkozTipus)
                {
                    default:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // The DBKimutatasUtvonalCsomopont row constructor reads all the
                                // renamed columns, so no setters follow.
                                DBKimutatasUtvonalCsomopont dbn = new DBKimutatasUtvonalCsomopont(dr);
                                listResult.Add(dbn);
                            }
                            break;
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasUtvonalCsomopont", "Hiba az eszköz kártya érkezett események lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns reads whose card is neither a registered card nor a checkpoint.
        /// </summary>
        public List<DBKimutatasKartyaErkezett> EszkozKimutatasIsmeretlenUtvonalCsomopont(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // The same query shape as the PATROL_1 branch of the unknown-card report, applied to
            // every device type.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasKartyaErkezett> listResult = new List<DBKimutatasKartyaErkezett>();

                _log.Debug("Eszköz ismeretlen útvonal csomópnt lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb5 = new StringBuilder();
                        sb5.Append(String.Format("SELECT first {0} t1.id, t1.datum_ido, t3.nev as eszkoz_nev ", SELECT_MAX_COUNT));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        sb5.Append(String.Format(" FROM {0} t1" +
                            " LEFT JOIN kartya t2 on (t1.{1} = t2.szam AND t1.{2} = t2.szabvany AND t2.d = 0) " +
                            " INNER JOIN eszkoz t3 ON ({3} = t3.id)" +
                            " LEFT JOIN utvonal_csomopont_2 t4 ON (t1.kartya_szam = t4.szam AND t1.kartya_szabvany = t4.szabvany AND t4.d = 0) ",
                            especLogDb, DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev, DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev, eszkozId));
                        sb5.Append(String.Format(" WHERE {0} AND t1.log_tipus = {1} AND t2.id is null AND t4.id is null ORDER BY t1.datum_ido",
                            _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT));
                        s = sb5.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        default:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Each entry carries card data and the device name, the same as
                                // the other unknown-card lists.
                                DBKimutatasKartyaErkezett dbn = new DBKimutatasKartyaErkezett(dr);
                                dbn.SetEszkozNevFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasIsmeretlenUtvonalCsomopont", "Hiba az eszköz ismeretlen útvonal csomópont lekérdezésekor");
            }
        }

        /// <summary>
        /// Rebuilds the routes walked from start, checkpoint and end log entries read in time
        /// order. A route starts at a checkpoint whose id is some route's start node. It is
        /// finished when the route's end node is touched, or when IsTeljesitve reports it complete.
        /// </summary>
        public List<DBKimutatasBejartUtvonal> EszkozKimutatasBejartUtvonal(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // State kept across rows: vendegId and vendegNev from the last start event with a
            // known person, result for the route currently open, and sorszam for the next sequence
            // number within that route.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasBejartUtvonal> listResult = new List<DBKimutatasBejartUtvonal>();
                _log.Debug("Eszköz bejárt útvonalak lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";
                switch (eszkozTipus)
                {
                    default:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb = new StringBuilder();
                        // The time filter is built for the alias naplo because it applies inside
                        // the derived table, before the joins. utvonal_id is set only when the
                        // touched checkpoint is the start node of a route with d = 0.
                        sb.Append(String.Format("SELECT first {0} t1.datum_ido, t1.log_tipus, t2.id as utvonal_csomopont_id, " +
                            "t2.nev as utvonal_csomopont_nev, " +
                        " t5.id AS vendeg_id, t5.nev AS vendeg_nev, " +
                        " t6.id AS utvonal_id", SELECT_MAX_COUNT));
                        sb.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        // The inner select orders the log before the joins, so the rows come back
                        // in the time order the state machine needs.
                        sb.Append(String.Format(" FROM (SELECT naplo.datum_ido, naplo.log_tipus, naplo.kartya_szam, naplo.kartya_szabvany " +
                            " FROM {0} naplo WHERE {1} AND naplo.log_tipus IN ({2}, {3}, {4}) ORDER BY naplo.datum_ido ASC) t1" +
                            " LEFT JOIN UTVONAL_CSOMOPONT_2 t2 ON (t1.kartya_szam = t2.szam and t1.kartya_szabvany = t2.szabvany and t2.d = 0) " +
                            " LEFT JOIN KARTYA t3 ON (t1.kartya_szam = t3.szam and t1.kartya_szabvany = t3.szabvany and t3.d = 0)" +
                        " LEFT JOIN VENDEG t5 ON (t3.vendeg_id = t5.id and t5.d = 0) " +
                        " LEFT JOIN UTVONAL_2 t6 ON (t6.start_utvonal_csomopont_id = t2.id and t6.d = 0) " +
                            " ORDER BY t1.datum_ido ASC",
                            especLogDb, _createDTWhereClause(filter, "datum_ido", "naplo"), (int)Enums.EszkozLogTipus.UTVONAL_INDUL, (int)Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTVE, (int)Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTES_VEGE));
                        s = sb.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        default:

                            // vendegId starts at 0 and vendegNev at an empty string. Routes opened
                            // before any start event with a known person carry these values.
                            int vendegId = 0;
                            string vendegNev = "";
                            DBKimutatasBejartUtvonal result = null;
                            int sorszam = 1;

                            // One route repository is created for the whole loop and used for both
                            // route lookups each time a route opens.
                            EszkozUtvonalRepository urep = new EszkozUtvonalRepository(_ri);
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // Column names are read in upper case here (LOG_TIPUS, VENDEG_ID),
                                // while the query used lower case. DataRow's name lookup falls
                                // back to a case-insensitive match.
                                int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
                                switch (logTipus)
                                {
                                    case (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_INDUL:
                                        // A new start event emits any unfinished route still open
                                        // and records the person from the card. That person is
                                        // attached to the routes that follow.
                                        if (result != null && result.Utvonal != null)
                                        {
                                            listResult.Add(result);
                                            result = null;
                                        }

                                        // If the start row has no known person, the previous
                                        // person's id and name are kept.
                                        if (dr["VENDEG_ID"] != DBNull.Value)
                                        {
                                            vendegId = int.Parse(dr["VENDEG_ID"].ToString());
                                            vendegNev = dr["VENDEG_NEV"].ToString();
                                        }
                                        break;
                                    case (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTVE:
                                        // An open route is added to the result before a new one
                                        // can start at this checkpoint. Only touching the route's
                                        // end node closes the route cleanly.
                                        if (result != null && result.Utvonal != null)
                                        {
                                            // If the read is not a checkpoint, its id and name
                                            // columns are null, and the open route is emitted as
                                            // it stands and cleared.
                                            if (dr["UTVONAL_CSOMOPONT_ID"] != DBNull.Value && dr["UTVONAL_CSOMOPONT_NEV"] != DBNull.Value)
                                            {
                                                DBEszkozUtvonalCsomopont utvonalCsomopont = new DBEszkozUtvonalCsomopont();
                                                utvonalCsomopont.Id = int.Parse(dr["UTVONAL_CSOMOPONT_ID"].ToString());
                                                utvonalCsomopont.Nev = dr["UTVONAL_CSOMOPONT_NEV"].ToString();
                                                // GetVegUtvonalCsomopont returns the route's end
                                                // node. A touch with the same id finishes the route.
                                                if (utvonalCsomopont.Id == result.Utvonal.GetVegUtvonalCsomopont().Id)
                                                {
                                                    // Post-increment gives the node the current number
                                                    // and then moves sorszam on. With start node 1 and
                                                    // two nodes added by touch-end rows, the end node
                                                    // gets 4.
                                                    utvonalCsomopont.Sorszam = sorszam++;
                                                    DateTime datumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
                                                    DBKimutatasErintettUtvonalCsomopont ec = new DBKimutatasErintettUtvonalCsomopont();
                                                    ec.UtvonalCsomopont = utvonalCsomopont;
                                                    // Every node of a route gets the same deadline:
                                                    // start time plus the route's Hatarido. A start at
                                                    // 10:00 with a Hatarido of two hours gives 12:00 for
                                                    // each node.
                                                    ec.Hatarido = result.DatumIdoKezdo + result.Utvonal.Hatarido;
                                                    ec.DatumIdo = datumIdo;
                                                    result.OCErintettUtvonalCsomopont.Add(ec);
                                                    result.DatumIdoVeg = datumIdo;
                                                    listResult.Add(result);
                                                    result = null;
                                                    // This break leaves the switch, so a checkpoint that
                                                    // closes a route is never also used to start a new
                                                    // one.
                                                    break;
                                                }
                                                else
                                                    listResult.Add(result);
                                            }
                                            else
                                                listResult.Add(result);
                                            result = null;
                                        }
                                        // A touched checkpoint that is the start node of a route
                                        // opens a new route. If the join matches several routes,
                                        // each row replaces the one before. The earlier route is
                                        // only emitted if a later row adds it.
                                        if (dr["UTVONAL_ID"] != DBNull.Value)
                                        {
                                            int utvonalId = int.Parse(dr["UTVONAL_ID"].ToString());
                                            // The id lookup comes first. If it returns null, no
                                            // route is opened and result stays as the block above
                                            // left it.
                                            DBEszkozUtvonal bUtvonal = urep.EszkozUtvonalLekerdezesIdAlapjan(utvonalId);
                                            if (bUtvonal != null)
                                            {
                                                result = new DBKimutatasBejartUtvonal();
                                                // sorszam restarts at 1, so the start node is always
                                                // numbered 1.
                                                sorszam = 1;
                                                // The route object from the id lookup is passed to
                                                // EszkozUtvonalLekerdezes, and the object it returns
                                                // is the one stored on result.
                                                bUtvonal = urep.EszkozUtvonalLekerdezes(bUtvonal);
                                                result.Utvonal = bUtvonal;
                                                result.VendegId = vendegId;
                                                result.VendegNev = vendegNev;
                                                DateTime datumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
                                                result.DatumIdoKezdo = datumIdo;
                                                DBEszkozUtvonalCsomopont startUtvonalCsomopont = new DBEszkozUtvonalCsomopont();
                                                // The start node id and name come from the same row.
                                                // That row matched UTVONAL_2 through the checkpoint,
                                                // so these values are expected to be present.
                                                startUtvonalCsomopont.Id = int.Parse(dr["UTVONAL_CSOMOPONT_ID"].ToString());
                                                startUtvonalCsomopont.Nev = dr["UTVONAL_CSOMOPONT_NEV"].ToString();
                                                startUtvonalCsomopont.Sorszam = sorszam++;
                                                DBKimutatasErintettUtvonalCsomopont r = new DBKimutatasErintettUtvonalCsomopont();
                                                r.UtvonalCsomopont = startUtvonalCsomopont;
                                                // The deadline is computed here for the start node,
                                                // the same way as for every later node.
                                                r.Hatarido = result.DatumIdoKezdo + result.Utvonal.Hatarido;
                                                r.DatumIdo = datumIdo;
                                                result.OCErintettUtvonalCsomopont.Add(r);
                                                // A route whose requirements are already met by its
                                                // start node alone is closed at once.
                                                if (result.IsTeljesitve)
                                                {
                                                    result.DatumIdoVeg = datumIdo;
                                                    listResult.Add(result);
                                                    result = null;
                                                }
                                            }
                                        }
                                        break;
                                    case (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTES_VEGE:
                                        // Touch-end rows only add nodes to an open route. With no
                                        // open route they are ignored, and unlike touch rows they
                                        // never close a route whose node does not match.
                                        if (result != null)
                                        {
                                            if (dr["UTVONAL_CSOMOPONT_ID"] != DBNull.Value && dr["UTVONAL_CSOMOPONT_NEV"] != DBNull.Value)
                                            {
                                                DBEszkozUtvonalCsomopont utvonalCsomopont = new DBEszkozUtvonalCsomopont();
                                                utvonalCsomopont.Id = int.Parse(dr["UTVONAL_CSOMOPONT_ID"].ToString());
                                                utvonalCsomopont.Nev = dr["UTVONAL_CSOMOPONT_NEV"].ToString();
                                                // The node takes the next sequence number even when
                                                // it is not part of the route's definition.
                                                utvonalCsomopont.Sorszam = sorszam++;
                                                DateTime datumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
                                                DBKimutatasErintettUtvonalCsomopont ec = new DBKimutatasErintettUtvonalCsomopont();
                                                ec.UtvonalCsomopont = utvonalCsomopont;
                                                ec.Hatarido = result.DatumIdoKezdo + result.Utvonal.Hatarido;
                                                ec.DatumIdo = datumIdo;
                                                result.OCErintettUtvonalCsomopont.Add(ec);
                                                // Any touch-end node can complete the route when
                                                // IsTeljesitve says so, not only the end node.
                                                if (result.IsTeljesitve)
                                                {
                                                    result.DatumIdoVeg = datumIdo;
                                                    listResult.Add(result);
                                                    result = null;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            // A route still open at the end of the data is reported unfinished.
                            if (result != null && result.Utvonal != null)
                                listResult.Add(result);
                            break;
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasBejartUtvonal", "Hiba az eszköz bejárt útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// Filters the walked routes to the given persons and routes. Both lists must be non-null,
        /// and both conditions must match.
        /// </summary>
        public List<DBKimutatasBejartUtvonal> EszkozKimutatasBejartUtvonalSzemelyhez(uint eszkozId, int eszkozTipus, 
            FilterDateTime filter, List<int> listVendeg, List<int> listUtvonal)
        {
            // The device check runs here and again inside EszkozKimutatasBejartUtvonal. The person
            // and route filter works in memory on the finished report, so the SELECT_MAX_COUNT cap
            // applies to log rows before any filtering.
            try
            {
                int tickCountStart = System.Environment.TickCount;
                List<DBKimutatasBejartUtvonal> listResult = new List<DBKimutatasBejartUtvonal>();
                _log.Debug("Eszköz bejárt útvonalak lekérdezése személyhez. eszközId:{0}", eszkozId);
                if (!_checkEszkozId(eszkozId))
                    return listResult;

                List<DBKimutatasBejartUtvonal> listOriginal = EszkozKimutatasBejartUtvonal(eszkozId, eszkozTipus, filter);
                foreach (DBKimutatasBejartUtvonal el in listOriginal)
                {
                    // Both lists are searched with Contains, once per route. An empty list matches
                    // nothing, so it excludes every route. This is unlike the command report,
                    // where an empty user list means any user.
                    if (listVendeg.Contains(el.VendegId) && listUtvonal.Contains(el.Utvonal.Id))
                        listResult.Add(el);
                }
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);

                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasBejartUtvonalSzemelyhez", "Hiba az eszköz bejárt útvonal személyhez lekérdezésekor");
            }
        }

        /// <summary>
        /// Builds power-on/off intervals from the merged SPEC and regular logs. Any other event
        /// after a power-on extends the interval end to that event's time. A power-on without a
        /// power-off, or one that is superseded by a later power-on, is still reported.
        /// </summary>
        public List<DBKimutatasBekapcsolva> EszkozKimutatasBekapcsolva(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Reads every log type from the SPEC table and then from the regular table, sorts the
            // merged list by time, and pairs power-on with power-off events. Only START_FINISH_1
            // and PATROL_1 build queries.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasBekapcsolva> listResult = new List<DBKimutatasBekapcsolva>();

                List<DBKimutatasMozgas> listMozgas = new List<DBKimutatasMozgas>();

                _log.Debug("Eszköz bekapcsolás események lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string especLogDbExt = String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                        StringBuilder sb1 = new StringBuilder();
                        // All log types are read. The pairing loop needs every event, not just
                        // power events, to move the provisional end time forward.
                        sb1.Append(String.Format("SELECT FIRST {0} t1.id, t1.log_tipus, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb1.Append(String.Format(" FROM {0} t1" + 
                            " WHERE {1} ORDER BY t1.datum_ido",
                            especLogDbExt, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb1.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasMozgas dbn = new DBKimutatasMozgas();
                                dbn.SetDatumIdoFromRow(dr);
                                dbn.SetLogTipusFromRow(dr);
                                listMozgas.Add(dbn);
                            }
                            break;
                    }

                // s is cleared so that the regular-table read happens only when the second switch
                // sets a query.
                s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string especLogDb = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(String.Format("SELECT FIRST {0} t1.id, t1.log_tipus, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb1.Append(String.Format(" FROM {0} t1" +
                            " WHERE {1} ORDER BY t1.datum_ido",
                            especLogDb, _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sb1.ToString();
                        break;
                }

                if (!String.IsNullOrEmpty(s))
                {
                    dt = _dataProvider.ReadDataTable(s);

                        switch (eszkozTipus)
                        {
                            case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                                foreach (System.Data.DataRow dr in dt.Rows)
                                {
                                    DBKimutatasMozgas dbn = new DBKimutatasMozgas();
                                    dbn.SetDatumIdoFromRow(dr);
                                    dbn.SetLogTipusFromRow(dr);
                                    listMozgas.Add(dbn);
                                }
                                break;
                        }
                }

                // The two logs are read separately, so the merged list must be sorted by time
                // before the intervals are paired.
                listMozgas.Sort(delegate(DBKimutatasMozgas a, DBKimutatasMozgas b)
                {
                    return DateTime.Compare(a.DatumIdo, b.DatumIdo);
                });

                DBKimutatasBekapcsolva resultBekapcsolas = null;

                foreach (DBKimutatasMozgas dbkm in listMozgas)
                {
                    // LogTipus is compared with each enum member cast to byte, matching how the
                    // setters store it.
                    switch (dbkm.LogTipus)
                    {
                        case (byte)TalsaTix.Enums.EszkozLogTipus.BEKAPCSOLAS:
                            // A second power-on before any power-off emits the earlier interval as
                            // it stands. Its off time is the last other event seen, or stays unset
                            // if there was none.
                            if (resultBekapcsolas != null)
                                listResult.Add(resultBekapcsolas);
                            resultBekapcsolas = new DBKimutatasBekapcsolva();
                            resultBekapcsolas.DatumIdoBekapcsolas = dbkm.DatumIdo;
                            break;
                        case (byte)TalsaTix.Enums.EszkozLogTipus.KIKAPCSOLAS:
                            // A power-off with no open interval is ignored, as are other events
                            // before the first power-on.
                            if (resultBekapcsolas != null)
                            {
                                resultBekapcsolas.DatumIdoKikapcsolas = dbkm.DatumIdo;
                                listResult.Add(resultBekapcsolas);
                                resultBekapcsolas = null;
                            }
                            break;
                        default:
                            // Every other event moves the provisional end forward. Example: on at
                            // 08:00, rows at 08:05 and 08:20, off at 09:00 gives 08:00–09:00.
                            // Without the off row, the interval ends at 08:20.
                            if (resultBekapcsolas != null)
                            {
                                resultBekapcsolas.DatumIdoKikapcsolas = dbkm.DatumIdo;
                            }
                            break;
                    }
                }

                // The interval still open at the end of the data is added with whatever
                // provisional end it has.
                if (resultBekapcsolas != null)
                    listResult.Add(resultBekapcsolas);
                

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasBekapcsolva", "Hiba az eszköz bekapcsolás események lekérdezésekor");
            }
        }

        /// <summary>
        /// Lists commands for the permitted devices in the window. An empty user list means
        /// commands from any user are included.
        /// </summary>
        public List<DBParancs> EszkozKimutatasParancs(List<uint> listEszkozId, List<int> listFelhasznaloId, FilterDateTime filter)
        {
            // Commands for several devices in the window, with device and user names, ordered by
            // id.
            try
            {
                int tickCountStart = System.Environment.TickCount;
                List<DBParancs> listResult = new List<DBParancs>();
                _log.Debug("Eszközök parancsainak lekérdezése.");

                // Devices the user may not see are removed. If none remain, the result is empty
                // and no query runs.
                listEszkozId = _checkEszkozIdList(listEszkozId);
                if (listEszkozId.Count == 0)
                    return listResult;

                StringBuilder sbSelect = new StringBuilder();
                // Both joins are inner, so a command is listed only if both its device row and its
                // user row exist.
                sbSelect.Append(String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t2.nev as eszkoz_nev, t1.kod, t1.parameterek, t1.valasz, t1.allapot, t1.allapot_datum_ido, t1.datum_ido, t1.d, " +
                    " t1.felhasznalo_id, t3.nev as felhasznalo_nev" +
                    " FROM parancs t1" +
                    " inner join eszkoz t2 on (t1.eszkoz_id = t2.id) " +
                    " inner join felhasznalo t3 on (t1.felhasznalo_id = t3.id) ",
                    SELECT_MAX_COUNT));

                // The time condition always comes first. Device and user conditions are appended
                // with and.
                sbSelect.Append(String.Format(" where {0} ", _createDTWhereClause(filter, "datum_ido", "t1")));

                if (listEszkozId.Count > 0)
                    sbSelect.Append(String.Format(" and {0} ", _createEntityListWhereClause(listEszkozId, "eszkoz_id", "t1")));
                // listFelhasznaloId must not be null, because its Count is read directly.
                if (listFelhasznaloId.Count > 0)
                    sbSelect.Append(String.Format(" and {0} ", _createEntityListWhereClause(listFelhasznaloId, "felhasznalo_id", "t1")));

                sbSelect.Append(" order by t1.id ");

                string s = sbSelect.ToString();
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBParancs parancs = new DBParancs();
                    parancs.SetIdFromRow(dr);
                    parancs.SetKodFromRow(dr);
                    parancs.SetEszkozFromRow(dr);
                    parancs.SetEszkozNevFromRow(dr);
                    parancs.SetFelhasznaloFromRow(dr);
                    parancs.SetDatumIdoFromRow(dr);
                    parancs.SetValaszFromRow(dr);
                    parancs.SetParameterekFromRow(dr);
                    parancs.SetAllapotFromRow(dr);
                    parancs.SetAllapotDatumIdoFromRow(dr);
                    // Every column selected is set on the entity, including the d value of the
                    // command row, so deleted and active commands are both listed.
                    parancs.SetDFromRow(dr);

                    listResult.Add(parancs);
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasParancs", "Hiba az eszköz parancsainak lekérdezésekor");
            }
        }

        public List<DBCsatlakozas> EszkozKimutatasOsszesitettCsatlakozas(List<uint> listEszkozId, FilterDateTime filter)
        {
            // Connection sessions for several permitted devices that start in the window, ordered
            // by id. Unlike the single-device report, no session from before the window is added.
            try
            {
                int tickCountStart = System.Environment.TickCount;
                List<DBCsatlakozas> listResult = new List<DBCsatlakozas>();
                _log.Debug("Eszközök csatlakozásainak lekérdezése.");

                listEszkozId = _checkEszkozIdList(listEszkozId);
                if (listEszkozId.Count == 0)
                    return listResult;

                StringBuilder sbSelect = new StringBuilder();
                sbSelect.Append(String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.csatlakozas_datum_ido, t1.lecsatlakozas_datum_ido " +
                    " FROM csatlakozas t1 ", SELECT_MAX_COUNT));
                // The filter is applied to csatlakozas_datum_ido, so the session start decides
                // membership in the window.
                sbSelect.Append(String.Format(" where {0} ", _createDTWhereClause(filter, "csatlakozas_datum_ido", "t1")));

                if (listEszkozId.Count > 0)
                    sbSelect.Append(String.Format(" and {0} ", _createEntityListWhereClause(listEszkozId, "eszkoz_id", "t1")));

                sbSelect.Append(" order by t1.id ");

                string s = sbSelect.ToString();
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBCsatlakozas dbn = new DBCsatlakozas();
                    // The device id is set on each entry, because this list mixes sessions from
                    // several devices.
                    dbn.SetEszkozIdFromRow(dr);
                    dbn.SetIdFromRow(dr);
                    dbn.SetDTCsatlakozasFromRow(dr);
                    dbn.SetDTLecsatlakozasFromRow(dr);
                    listResult.Add(dbn);
                }


                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);

                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasOsszesitettCsatlakozas", "Hiba az eszköz csatlakozások lekérdezésekor");
            }
        }

        /// <summary>
        /// Merges entries from both log file tables, naplo_file and naplo_file_2, for the permitted
        /// devices. dtOszlopNev selects which time column the filter applies to. The two sources
        /// are sorted together through the element type's own ordering.
        /// </summary>
        public List<DBNaploFile2> EszkozKimutatasNaploFile(List<uint> listEszkozId, FilterDateTime filter, string dtOszlopNev)
        {
            // listEszkozId must not be null, because its Count is read before anything else.
            try
            {
                List<DBNaploFile2> listResult = new List<DBNaploFile2>();
                // An empty input list returns before anything is logged or checked.
                if (listEszkozId.Count == 0)
                    return listResult;

                _log.Debug("Eszköz napló file lekérdezése");

                listEszkozId = _checkEszkozIdList(listEszkozId);
                if (listEszkozId.Count == 0)
                    return listResult;

                // Timing starts after the device checks, so the logged time covers the two reads,
                // the decoding and the sort.
                int tickCountStart = System.Environment.TickCount;

                _log.Info(string.Format("TÁBLA LEKÉRDEZÉS START"));

                // Both tables are filtered on the column named by dtOszlopNev, so that column must
                // exist in naplo_file and in naplo_file_2.
                string s = String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.sorszam, t1.fogadas_datum_ido, t1.datum_ido, t1.bejegyzesek_szama," +
                    " t1.adat_string, t1.read_index, t1.serult" +
                    " from naplo_file t1" +
                    "   WHERE {1} AND {2} ORDER BY t1.id ", 
                    SELECT_MAX_COUNT, _createEntityListWhereClause(listEszkozId, "eszkoz_id", "t1"), _createDTWhereClause(filter, dtOszlopNev, "t1"));
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBNaploFile dbn = new DBNaploFile(dr);
                    // Old-format rows are decoded from adat_string and then converted to
                    // DBNaploFile2, so both sources share one element type.
                    dbn.CreateAdatFromAdatString();

                    DBNaploFile2 dbn2 = new DBNaploFile2();
                    dbn2.RefreshFromNaploFile(dbn);
                    listResult.Add(dbn2);
                }

                s = String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.sorszam, t1.olvasasi_index, t1.datum_ido, t1.bejegyzesek_szama, t1.bejegyzesek_hossza, " +
                    " t1.szoftver_verzio, t1.crc_add, t1.crc_xor, t1.serult, t1.fogadas_datum_ido, t1.adat" +
                    " from naplo_file_2 t1" +
                    "   WHERE {1} AND {2} ORDER BY t1.id ",
                    SELECT_MAX_COUNT, _createEntityListWhereClause(listEszkozId, "eszkoz_id", "t1"), _createDTWhereClause(filter, dtOszlopNev, "t1"));
                dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBNaploFile2 dbn = new DBNaploFile2(dr);
                    // New-format rows are built directly as DBNaploFile2, with the adat text taken
                    // from the row.
                    dbn.SetAdatStringFromRow(dr);
                    listResult.Add(dbn);
                }

                // Each table's read has its own cap, so the merged list can hold up to twice
                // SELECT_MAX_COUNT entries before the sort.
                listResult.Sort();

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasNaploFile", "Hiba az eszköz napló file lekérdezésekor");
            }
        }

        /// <summary>
        /// Reads the per-device binary log table. The device type id is attached to every row. If
        /// the type lookup fails to parse, 0 is used.
        /// </summary>
        public List<DBNaploFile3> EszkozKimutatasNaploFile(uint eszkozId, FilterDateTime filter, string dtOszlopNev)
        {
            // procName serves both as the debug message and as the name passed to
            // _exceptionHandling.
            string procName = "EszkozKimutatasNaploFile";
            try
            {
                List<DBNaploFile3> listResult = new List<DBNaploFile3>();
                _log.Debug(procName);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // The type id is read once per call and attached to every row, so each
                // DBNaploFile3 carries the type of the device that produced it.
                string s = string.Format("SELECT t1.eszkoz_tipus_id FROM eszkoz t1 WHERE t1.id = {0}", eszkozId);
                string eszkozTipusIdAsString = _dataProvider.ReadOneData(s);
                int eszkozTipusId = 0;
                int.TryParse(eszkozTipusIdAsString, out eszkozTipusId);

                int tickCountStart = System.Environment.TickCount;

                string especBinaryDb = String.Format("eszkoz_naplo_file_{0}", eszkozId);
                // t1.* takes every column of the per-device file table. How those columns are read
                // is left to DBNaploFile3 and SetAdatStringFromRow.
                s = String.Format("SELECT FIRST {0} t1.* " +
                    " FROM {1} t1 " +
                    "   WHERE {2} ORDER BY t1.id ",
                    SELECT_MAX_COUNT, especBinaryDb, _createDTWhereClause(filter, dtOszlopNev, "t1"));
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBNaploFile3 dbn2 = new DBNaploFile3(dr);
                    dbn2.EszkozTipusId = eszkozTipusId;
                        dbn2.SetAdatStringFromRow(dr);
                        listResult.Add(dbn2);
                }

                // The rows already come ordered by id. The sort then applies DBNaploFile3's own
                // ordering.
                listResult.Sort();

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                // The message passed here is empty, unlike in the other reports.
                throw _exceptionHandling(e, procName, "");
            }
        }

        public List<DBNaploFileLyuk> EszkozKimutatasNaploFileLyuk(List<uint> listEszkozId)
        {
            // Lists naplo_file_lyuk rows with file_sorszam and device name for the permitted
            // devices, ordered by id. There is no time filter.
            try
            {
                int tickCountStart = System.Environment.TickCount;
                List<DBNaploFileLyuk> listResult = new List<DBNaploFileLyuk>();

                // The filtered ids go to a new variable, and the caller's list object is not
                // changed.
                List<uint> currListEszkozId = _checkEszkozIdList(listEszkozId);
                if (currListEszkozId.Count == 0)
                    return listResult;

                _log.Debug("Eszköz napló file lyuk lekérdezése");

                string s = String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.file_sorszam, t2.nev as eszkoz_nev" +
                    " FROM naplo_file_lyuk t1" +
                    "  INNER JOIN eszkoz t2 ON (t1.eszkoz_id = t2.id) " +
                    "   WHERE {1} ORDER BY t1.id ",
                    SELECT_MAX_COUNT, _createEntityListWhereClause(currListEszkozId, "eszkoz_id", "t1"));
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    DBNaploFileLyuk dbn = new DBNaploFileLyuk(dr);
                    dbn.SetEszkozFromRow(dr);
                    dbn.SetEszkozNevFromRow(dr);
                    listResult.Add(dbn);
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasNaploFileLyuk", "Hiba az eszköz napló file lyuk lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns power and GPS samples for the simplified route, including samples without a
        /// valid fix. The time bounds are inserted from the filter's string form, not through
        /// _createDTWhereClause.
        /// </summary>
        public List<DBKimutatasTapGPS> EszkozKimutatasEgyszerusitettUtvonal(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // Power and position points, one query per type. Validity is recorded on each point
            // but not used to drop it. KULLANCS2 rows missing one of their four columns are the
            // only rows skipped.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKimutatasTapGPS> listResult = new List<DBKimutatasTapGPS>();

                _log.Debug("EszkozKimutatasEgyszerusitettUtvonal lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                        string maxRekordKullancsDb = string.Format("NAPLO_REKORD_KULLANCS");
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb1.Append(string.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sb1.Append(string.Format(" FROM {0} t1 WHERE t1.eszkoz_id = {1} AND {2}" + 
                            " AND (t1.log_tipus = {3} OR t1.log_tipus = {4} OR t1.log_tipus = {5})" + 
                            " ORDER BY t1.datum_ido", maxRekordKullancsDb, eszkozId,
                        string.Format(" t1.datum_ido >= '{0}' AND t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo),
                        (byte)Enums.EszkozLogTipus.UTVONAL_2, (byte)Enums.EszkozLogTipus.GPS_MERES, (byte)Enums.EszkozLogTipus.PERIODIKUS_UTVONAL_2));
                        s = sb1.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                        string maxRekordKullancs2 = string.Format("NAPLO_REKORD_KULLANCS2");
                        StringBuilder sb2 = new StringBuilder();
                        sb2.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb2.Append(string.Format(" , t1.ADAT0 "));
                        sb2.Append(string.Format(" , t1.ADAT21 "));
                        // ADAT22 is not selected, so these points carry no speed.
                        sb2.Append(string.Format(" , t1.ADAT24 "));
                        sb2.Append(string.Format(" , t1.ADAT25 "));
                        sb2.Append(string.Format(" from {0} t1 where t1.eszkoz_id = {1} and {2}" +
                        " and (t1.log_tipus >= {3} and t1.log_tipus <= {4}) " +
                        " order by t1.datum_ido", maxRekordKullancs2, eszkozId, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo), (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_UTVONAL, (byte)Enums.EszkozLogTipus_2.KULLANCS_2_LOG_LAST));
                        s = sb2.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        string espedLogDb = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb3 = new StringBuilder();
                        sb3.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb3.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sb3.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            espedLogDb, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo)));
                        s = sb3.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        string espedLogDb2 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb5 = new StringBuilder();
                        // log_tipus is selected only for START_FINISH_1, which needs it to replay
                        // power events.
                        sb5.Append(String.Format("SELECT FIRST {0} t1.id, t1.log_tipus, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb5.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sb5.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            espedLogDb2, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo)));
                        s = sb5.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                        string espedLogDb3 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        StringBuilder sb6 = new StringBuilder();
                        // PATROL_1 reads no log type. Its power flag comes from STATUSZ_BITEK
                        // alone.
                        sb6.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido ", SELECT_MAX_COUNT));
                        sb6.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                        sb6.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sb6.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sb6.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            espedLogDb3, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo)));
                        s = sb6.ToString();
                        break;
                }

                DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS:
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasTapGPS dbn = new DBKimutatasTapGPS();
                                // KULLANCS rows are not null-checked and are kept whatever their
                                // validity.
                                dbn.SetIsTapKullancsFromRow(dr);
                                dbn.SetIsGPSValosKullancsFromRow(dr);
                                dbn.SetGPSSzelessegFromRow(dr);
                                dbn.SetGPSHosszusagFromRow(dr);
                                dbn.SetDatumIdoFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.KULLANCS_BINARY_2:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // The test covers exactly the four columns the second branch
                                // selected.
                                if (!(dr["ADAT0"] is DBNull) && !(dr["ADAT21"] is DBNull) &&
                                         !(dr["ADAT24"] is DBNull) && !(dr["ADAT25"] is DBNull))
                                {
                                    DBKimutatasTapGPS dbn = new DBKimutatasTapGPS();
                                    dbn.SetIsTapKullancs2FromRow(dr);
                                    dbn.SetIsGPSValosKullancs2FromRow(dr);
                                    dbn.SetGPSSzelessegKullancs2FromRow(dr);
                                    dbn.SetGPSHosszusagKullancs2FromRow(dr);
                                    dbn.SetDatumIdoFromRow(dr);
                                    listResult.Add(dbn);
                                }
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // EPCONTROL rows are mapped by the DBKimutatasTapGPS row
                                // constructor and all kept.
                                DBKimutatasTapGPS dbn = new DBKimutatasTapGPS(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            // The power state is carried across rows in time order, as in the
                            // route query. The data starts as powered.
                            bool tap = true;
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                int logTipus = int.Parse(dr["log_tipus"].ToString());
                                switch (logTipus)
                                {
                                    case (int)TalsaTix.Enums.EszkozLogTipus.TAP_BE:
                                        tap = true;
                                        break;
                                    case (int)TalsaTix.Enums.EszkozLogTipus.TAP_KI:
                                        tap = false;
                                        break;
                                }
                                DBKimutatasTapGPS dbn = new DBKimutatasTapGPS();
                                dbn.SetDatumIdoFromRow(dr);
                                // The setter sets validity from STATUSZ_BITEK. IsTap is then
                                // replaced by the carried state two lines below.
                                dbn.SetIsTapGPSValosKullancs3FromRow(dr);
                                dbn.SetGPSSzelessegFromRow(dr);
                                dbn.SetGPSHosszusagFromRow(dr);
                                dbn.IsTap = tap;
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.PATROL_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                DBKimutatasTapGPS dbn = new DBKimutatasTapGPS();
                                dbn.SetDatumIdoFromRow(dr);
                                // Patrol points take both power and validity from the patrol
                                // status setter.
                                dbn.SetIsTapGPSValosPatrolFromRow(dr);
                                dbn.SetGPSSzelessegFromRow(dr);
                                dbn.SetGPSHosszusagFromRow(dr);
                                listResult.Add(dbn);
                            }
                            break;
                    }

                // The count logged here is the number of points returned, after any skipped rows.
                _log.Debug("EszkozKimutatasEgyszerusitettUtvonal lekérdezése sikeres. eszközId:{0} , darab: {1}", eszkozId, listResult.Count);
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasEgyszerusitettUtvonal", "Hiba az eszköz egyszerűsített útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// Builds a simplified trip log for one device. Only EPCONTROL and START_FINISH_1 types
        /// produce entries. Any other type yields an empty list. tapKuszob is the gap in seconds
        /// that splits trips.
        /// </summary>
        public List<DBEgyszerusitettMenetlevelItem> EszkozKimutatasEgyszerusitettMenetlevel(uint eszkozId, FilterDateTime filter, int tapKuszob)
        {
            // Reads samples, and for START_FINISH_1 also power events, from the regular log. Card
            // and odometer-correction events come from the SPEC log. Everything is sorted by time,
            // the power state is replayed onto the samples, and the list is handed to
            // _createEgyszerusitettMenetlevelItem.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                // The working list is typed as IDatumIdo, so samples, power events, card reads and
                // corrections can share one list and one sort.
                List<IDatumIdo> listResult = new List<IDatumIdo>();

                _log.Debug("EszkozKimutatasEgyszerusitettMenetlevel lekérdezése. eszközId:{0}; tápküszöb: {1}", eszkozId, tapKuszob);

                // The early return builds its own empty list of the final item type, since
                // listResult has a different element type.
                if (!_checkEszkozId(eszkozId))
                    return new List<DBEgyszerusitettMenetlevelItem>();

                string s = "";
                StringBuilder sbSelect = new StringBuilder();

                // The device type is read from the database and not taken from the caller, because
                // the query layout depends on it.
                int eszkozTipus = new EszkozRepository(_ri).EszkozLekerdezes(eszkozId).EszkozTipus.Id;

                switch (eszkozTipus)
                {
                    case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        sbSelect = new StringBuilder();
                        sbSelect.Append(String.Format("SELECT FIRST {0} t1.id, t1.log_tipus, t1.datum_ido ", SELECT_MAX_COUNT));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.TAP.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        // EPCONTROL builds its window condition with _createDTWhereClause, while
                        // the START_FINISH_1 branch writes the bounds as quoted text.
                        sbSelect.Append(String.Format(" FROM {0} t1 WHERE {1} ORDER BY t1.datum_ido",
                            String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1")));
                        s = sbSelect.ToString();
                        break;
                    case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                        string espedLogDb2 = String.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                        sbSelect = new StringBuilder();
                        sbSelect.Append(String.Format("SELECT FIRST {0} t1.id, t1.log_tipus, t1.datum_ido ", SELECT_MAX_COUNT));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));
                        sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                        // The SPEC query below for the same device uses _createDTWhereClause, so
                        // the two reads of START_FINISH_1 build their windows in different ways.
                        sbSelect.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido",
                            espedLogDb2, string.Format(" t1.datum_ido >= '{0}' and t1.datum_ido <= '{1}'", filter.MettolDatumIdo, filter.MeddigDatumIdo)));
                        s = sbSelect.ToString();
                        break;
                }

                // For a type with no branch, s is empty, no read runs, and the trip builder
                // receives an empty list.
                if (!string.IsNullOrEmpty(s))
                {

                    DataTable dt = _dataProvider.ReadDataTable(s);

                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // EPCONTROL rows become samples through the row constructor. No
                                // power events are produced for this type.
                                DBKimutatasTapGPSKilometerora dbn = new DBKimutatasTapGPSKilometerora(dr);
                                listResult.Add(dbn);
                            }
                            break;
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                // For START_FINISH_1, power-on and power-off rows become log
                                // events, which set the power state below. All other rows become
                                // position and odometer samples.
                                int logTipus = int.Parse(dr["log_tipus"].ToString());
                                switch (logTipus)
                                {
                                    case (int)TalsaTix.Enums.EszkozLogTipus.TAP_BE:
                                        // TAP_BE and TAP_KI rows become separate event objects
                                        // with no position. The replay below reads their LogTipus.
                                        DBKimutatasLogEsemeny dbnELKD = new DBKimutatasLogEsemeny(dr);
                                        listResult.Add(dbnELKD);
                                        break;
                                    case (int)TalsaTix.Enums.EszkozLogTipus.TAP_KI:
                                        DBKimutatasLogEsemeny dbnELV = new DBKimutatasLogEsemeny(dr);
                                        listResult.Add(dbnELV);
                                        break;
                                    default:
                                        // Every other row becomes a sample with validity,
                                        // position, odometer, speed and time.
                                        DBKimutatasTapGPSKilometerora dbnT = new DBKimutatasTapGPSKilometerora();
                                        dbnT.SetIsTapGPSValosKullancs3FromRow(dr);
                                        dbnT.SetGPSSzelessegFromRow(dr);
                                        dbnT.SetGPSHosszusagFromRow(dr);
                                        dbnT.SetKilometerOraFromRow(dr);
                                        dbnT.SetGPSSebessegFromRow(dr);
                                        dbnT.SetDatumIdoFromRow(dr);
                                        listResult.Add(dbnT);
                                        break;
                                }
                            }
                            break;
                    }

                    // The SPEC read is set up for both types, and s is overwritten with this
                    // query.
                    switch (eszkozTipus)
                    {
                        case (int)TalsaTix.Enums.EszkozTipusKod.EPCONTROL:
                        case (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1:
                            sbSelect = new StringBuilder();
                            sbSelect.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t3.id AS vendeg_id, t3.nev AS vendeg_nev ", SELECT_MAX_COUNT));
                            sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                            sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                            sbSelect.Append(String.Format(" , t1.{0} ", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                            sbSelect.Append(String.Format(" FROM {0} t1 ", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId)));
                            // These joins have no d = 0 conditions, so cards and persons are
                            // matched whatever their d value.
                            sbSelect.Append(String.Format(" LEFT JOIN KARTYA t2 ON (t1.{0} = t2.szam AND t1.{1} = t2.szabvany)", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev, DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                            sbSelect.Append(String.Format(" LEFT JOIN vendeg t3 ON (t2.vendeg_id = t3.id)"));
                            // Card reads and odometer corrections are read from the SPEC table.
                            // They are then merged with the samples and sorted by time, which the
                            // trip builder relies on.
                            sbSelect.Append(String.Format(" WHERE {0} ORDER BY t1.datum_ido", String.Format(" {0} AND t1.log_tipus IN ({1}, {2})", _createDTWhereClause(filter, "datum_ido", "t1"), (byte)Enums.EszkozLogTipus.KARTYA_ERKEZETT, (int)Enums.EszkozLogTipus.KILOMETEROKORREKCIO)));
                            s = sbSelect.ToString();
                            break;
                    }

                    if (!string.IsNullOrEmpty(s))
                    {
                        // dt is reused. The samples from the first read are already in listResult.
                        dt = _dataProvider.ReadDataTable(s);
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            int logTipus = int.Parse(dr["log_tipus"].ToString());
                            switch (logTipus)
                            {
                                case (int)TalsaTix.Enums.EszkozLogTipus.KARTYA_ERKEZETT:
                                    DBKimutatasKartyaErkezett resultE = new DBKimutatasKartyaErkezett(dr);
                                    // SetVendegFromRow reads the vendeg_id and vendeg_nev columns
                                    // from the left join. The trip builder later uses this person
                                    // as the driver.
                                    resultE.SetVendegFromRow(dr);
                                    listResult.Add(resultE);
                                    break;
                                case (int)TalsaTix.Enums.EszkozLogTipus.KILOMETEROKORREKCIO:
                                    // The DBKimutatasKilometeroraKorrekcio row constructor reads
                                    // the correction values from the selected columns.
                                    DBKimutatasKilometeroraKorrekcio resultK = new DBKimutatasKilometeroraKorrekcio(dr);
                                    listResult.Add(resultK);
                                    break;
                            }
                        }
                        // The logged count covers all entries gathered so far: samples, events,
                        // card reads and corrections.
                        _log.Debug("EszkozKimutatasEgyszerusitettMenetlevel logok lekérdezése sikeres. eszközId:{0}, darab:{1}", eszkozId, listResult.Count);

                        // IDatumIdoComparer orders the mixed list. List.Sort is not stable, so
                        // entries with equal times have no guaranteed order.
                        listResult.Sort(new IDatumIdoComparer());
                    }
                }

                // Power state is replayed in time order. Once a power-off event has been seen,
                // samples are marked as unpowered until the next power-on event. The state starts
                // as powered.
                bool tap1 = true;
                // Example: samples at 10:00, TAP_KI at 10:05, a sample at 10:10, TAP_BE at 10:20,
                // a sample at 10:25. Only the 10:10 sample is set to unpowered.
                foreach (IDatumIdo idatum in listResult)
                {
                    // Only START_FINISH_1 produces log events, so for EPCONTROL this loop changes
                    // nothing.
                    if (idatum is DBKimutatasLogEsemeny)
                    {
                        if (((DBKimutatasLogEsemeny)idatum).LogTipus == (int)TalsaTix.Enums.EszkozLogTipus.TAP_KI)
                        {
                            tap1 = false;
                        }
                        else if (((DBKimutatasLogEsemeny)idatum).LogTipus == (int)TalsaTix.Enums.EszkozLogTipus.TAP_BE)
                        {
                            tap1 = true;
                        } 
                    }
                    else if (idatum is DBKimutatasTapGPSKilometerora)
                    {
                        // Only false is written. A sample that reports itself unpowered stays
                        // unpowered even after a power-on event.
                        if (tap1 == false)
                            (idatum as DBKimutatasTapGPSKilometerora).IsTap = tap1;
                    } 
                }

                // The trip builder needs the list in time order, which the sort above provides.
                List<DBEgyszerusitettMenetlevelItem> listItem =  _createEgyszerusitettMenetlevelItem(listResult, tapKuszob);
                _log.Debug("EszkozKimutatasEgyszerusitettMenetlevel lekérdezése sikeres. eszközId:{0}, darab:{1}", eszkozId, listItem.Count);
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listItem;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasEgyszerusitettMenetlevel", "Hiba az eszköz táp GPS kilóméteróra lekérdezésekor");
            }
        }

        /// <summary>
        /// Groups a time-ordered mix of GPS/odometer samples, card reads and odometer corrections
        /// into trip items. The input must already be sorted by time, because every gap test
        /// compares the previous powered sample with the current entry. A trip ends when more than
        /// tapKuszob seconds pass after the last powered sample. For example, with tapKuszob 300, a
        /// powered sample at 10:00:00 followed by any entry after 10:05:00 closes the trip.
        /// </summary>
        private List<DBEgyszerusitettMenetlevelItem> _createEgyszerusitettMenetlevelItem(List<IDatumIdo> listLog, int tapKuszob)
        {
            // Walks the list once. Trips open on powered samples and close on a time gap, on power
            // returning too late, on an odometer correction, or at the end of the data.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                _log.Debug("_createEgyszerusitettMenetlevelItem. tapkuszob:{0}", tapKuszob);

                List<DBEgyszerusitettMenetlevelItem> listResult = new List<DBEgyszerusitettMenetlevelItem>();
                DateTime currDate1 = DateTime.MinValue;
                Dictionary<uint, DateTime> dictDate = new Dictionary<uint, DateTime>();

                DBEgyszerusitettMenetlevelItem currItem = null;
                // prelastDBN is the last powered accepted sample. It is the base for every gap
                // test and gives the end position when a trip closes by gap.
                DBKimutatasTapGPSKilometerora prelastDBN = null;
                // prelastGPSValos buffers unpowered samples that arrive inside the threshold while
                // a trip is open.
                List<DBKimutatasTapGPSKilometerora> prelastGPSValos = new List<DBKimutatasTapGPSKilometerora>();
                // lastDBN is the last accepted sample, powered or not, and is the start point of
                // the next distance leg.
                DBKimutatasTapGPSKilometerora lastDBN = null;
                // sofor is the driver for the next trip that is kept. It starts as an empty
                // DBVendeg and is replaced by card reads.
                DBVendeg sofor = new DBVendeg();

                foreach (IDatumIdo idi in listLog)
                {
                    // This gap check runs for every entry, not only GPS samples, so a late card
                    // read or correction can close the open trip before that entry is handled.
                    if (prelastDBN != null)
                    {
                        // The last powered sample plus the threshold is compared with the current
                        // time. If it is strictly earlier, the trip ends at the last powered
                        // position rather than at the current entry.
                        if (prelastDBN.DatumIdo.AddSeconds(tapKuszob) < idi.DatumIdo)
                        {
                            // With no open trip the gap test changes nothing, and prelastDBN keeps
                            // pointing at the old sample.
                            if (currItem != null)
                            {
                                currItem.VegSzelesseg = prelastDBN.GPSSzelesseg;
                                currItem.VegHosszusag = prelastDBN.GPSHosszusag;
                                // The end position and odometer reading are taken from the last
                                // powered sample, not from the entry that revealed the gap.
                                currItem.KilometeroraVegMeter = prelastDBN.Kilometerora;

                                // Trips with no distance are dropped, but the driver is reset only
                                // when the trip is kept. A card read before an empty trip
                                // therefore carries over to the next trip.
                                if (currItem.MegtettKilometer > 0)
                                {
                                    currItem.Sofor = sofor;
                                    listResult.Add(currItem);
                                    sofor = new DBVendeg();
                                }
                                currItem = null;
                                // Clearing the buffer drops unpowered samples that never got power
                                // back.
                                prelastGPSValos.Clear();
                            }
                        }
                    }

                    if (idi is DBKimutatasTapGPSKilometerora)
                    {

                        DBKimutatasTapGPSKilometerora dbn = idi as DBKimutatasTapGPSKilometerora;

                        // Samples with an invalid fix, or with a latitude or longitude that is
                        // zero or negative, are ignored entirely. They also do not update lastDBN,
                        // so distance is measured between accepted samples only.
                        if (dbn.IsGPSValos && dbn.GPSSzelesseg > 0 && dbn.GPSHosszusag > 0)
                        {
                            // Only powered samples can open or extend a trip. Unpowered ones are
                            // handled in the else branch.
                            if (dbn.IsTap)
                            {
                                // The first powered sample opens a trip. Its start and end
                                // position, time and odometer reading are all taken from this one
                                // sample.
                                if (currItem == null)
                                {
                                    currItem = new DBEgyszerusitettMenetlevelItem();
                                    currItem.DatumIdoKezdet = dbn.DatumIdo;
                                    currItem.DatumIdoVeg = dbn.DatumIdo;
                                    currItem.KezdetSzelesseg = dbn.GPSSzelesseg;
                                    currItem.KezdetHosszusag = dbn.GPSHosszusag;
                                    currItem.ListItem.Add(dbn);

                                    // Start and end odometer both begin at this sample's reading.
                                    // Later powered samples move only the end.
                                    currItem.KilometeroraKezdetMeter = dbn.Kilometerora;
                                    currItem.KilometeroraVegMeter = dbn.Kilometerora;
                                }
                                else
                                {
                                    // Unpowered samples are buffered while a trip is open. If
                                    // power returns within the threshold, they are merged into the
                                    // trip. Otherwise the old trip is closed and a new one starts.
                                    if (prelastGPSValos.Count > 0)
                                    {
                                        // prelastDBN still points at the last powered sample here.
                                        // Inside the loop it is advanced through the buffered
                                        // samples, so their distances are added as a chain.
                                        if (prelastDBN.DatumIdo.AddSeconds(tapKuszob) >= dbn.DatumIdo)
                                        {
                                            foreach (DBKimutatasTapGPSKilometerora loc in prelastGPSValos)
                                            {
                                                // Example: powered A, buffered B and C, then powered
                                                // D within the threshold. Legs A–B and B–C are added
                                                // here, and C–D is added below, since lastDBN is C.
                                                currItem.MegtettKilometerMeter += _calculateDistance(prelastDBN, loc);
                                                prelastDBN = loc;
                                                currItem.ListItem.Add(loc);
                                            }
                                            // The final leg is measured from lastDBN, which is the
                                            // last accepted sample, whether buffered or powered,
                                            // to the current one. This avoids counting the last
                                            // buffered leg twice.
                                            currItem.MegtettKilometerMeter += _calculateDistance(lastDBN, dbn);

                                            // The end time and odometer move to this sample. The
                                            // end position is not set on this path, but the close
                                            // paths set it from prelastDBN.
                                            currItem.DatumIdoVeg = dbn.DatumIdo;
                                            currItem.KilometeroraVegMeter = dbn.Kilometerora;
                                            currItem.ListItem.Add(dbn);
                                        }
                                        else
                                        {
                                            if (currItem.MegtettKilometer > 0)
                                            {
                                                currItem.Sofor = sofor;
                                                listResult.Add(currItem);
                                                sofor = new DBVendeg();
                                            }
                                            currItem = new DBEgyszerusitettMenetlevelItem();
                                            currItem.DatumIdoKezdet = dbn.DatumIdo;
                                            currItem.DatumIdoVeg = dbn.DatumIdo;
                                            currItem.KezdetSzelesseg = dbn.GPSSzelesseg;
                                            currItem.KezdetHosszusag = dbn.GPSHosszusag;
                                            currItem.ListItem.Add(dbn);

                                            currItem.KilometeroraKezdetMeter = dbn.Kilometerora;
                                            currItem.KilometeroraVegMeter = dbn.Kilometerora;
                                        }
                                        prelastGPSValos.Clear();
                                    }
                                    else
                                    {
                                        // With nothing buffered, the leg from lastDBN to this
                                        // sample is added. If they are 500 m apart,
                                        // MegtettKilometerMeter grows by 500.
                                        currItem.MegtettKilometerMeter += _calculateDistance(lastDBN, dbn);

                                        currItem.DatumIdoVeg = dbn.DatumIdo;
                                        currItem.VegSzelesseg = dbn.GPSSzelesseg;
                                        currItem.VegHosszusag = dbn.GPSHosszusag;
                                        currItem.KilometeroraVegMeter = dbn.Kilometerora;
                                        currItem.ListItem.Add(dbn);
                                    }
                                }
                                // Only powered samples become prelastDBN. Gap tests therefore
                                // measure from the last moment the device had power.
                                prelastDBN = dbn;
                            }
                            else
                            {
                                // An unpowered sample with no trip open is neither buffered nor
                                // counted. It only becomes lastDBN.
                                if (currItem != null)
                                {
                                    // prelastDBN cannot be null here, because a trip is only
                                    // opened by a powered sample, and that sample sets prelastDBN.
                                    if (prelastDBN.DatumIdo.AddSeconds(tapKuszob) < dbn.DatumIdo)
                                    {
                                        currItem.VegSzelesseg = prelastDBN.GPSSzelesseg;
                                        currItem.VegHosszusag = prelastDBN.GPSHosszusag;
                                        currItem.KilometeroraVegMeter = prelastDBN.Kilometerora;

                                        if (currItem.MegtettKilometer > 0)
                                        {
                                            currItem.Sofor = sofor;
                                            listResult.Add(currItem);
                                            sofor = new DBVendeg();
                                        }
                                        currItem = null;
                                        prelastGPSValos.Clear();
                                    }
                                    else
                                    {
                                        // An unpowered sample within the threshold is held back.
                                        // It is added to the trip only if power returns in time.
                                        prelastGPSValos.Add(dbn);
                                    }
                                }
                            }
                            // lastDBN is updated for every accepted sample, so the next leg always
                            // starts at the most recent accepted point.
                            lastDBN = dbn;
                        }
                    }
                    else if (idi is DBKimutatasKartyaErkezett)
                    {
                        DBKimutatasKartyaErkezett dbn = idi as DBKimutatasKartyaErkezett;
                        // A card read sets the driver for the trip that is open or next to be
                        // kept. A later read replaces an earlier one.
                        sofor = dbn.Vendeg;
                    }
                    else if (idi is DBKimutatasKilometeroraKorrekcio)
                    {
                        DBKimutatasKilometeroraKorrekcio dbn = idi as DBKimutatasKilometeroraKorrekcio;
                        // An odometer correction always closes the open trip, whatever the time
                        // gap. Unlike the other close paths, the driver is not reset here.
                        if (currItem != null)
                        {
                            // The end position is left as set while the trip was open. The trip is
                            // kept only if it has distance.
                            if (currItem.MegtettKilometer > 0)
                            {
                                currItem.Sofor = sofor;
                                listResult.Add(currItem);
                            }

                            currItem = null;
                            prelastGPSValos.Clear();
                        }

                        // The correction becomes its own item, carrying the correction values as
                        // start and end odometer readings. It is added even though its distance is
                        // zero.
                        DBEgyszerusitettMenetlevelItem item = new DBEgyszerusitettMenetlevelItem();
                        // This relies on a new item already holding a Sofor object. The fixed name
                        // marks the row as a correction.
                        item.Sofor.Nev = "KILÓMÉTER KORREKCIÓ";
                        item.DatumIdoKezdet = dbn.DatumIdo;
                        item.DatumIdoVeg = dbn.DatumIdo;
                        // The casts to int drop any fraction of the correction readings.
                        item.KilometeroraKezdetMeter = (int)dbn.KezdoKilometerora;
                        item.KilometeroraVegMeter = (int)dbn.VegKilometerora;
                        listResult.Add(item);
                    }
                }


                // The trip still open at the end is closed. The end position comes from the last
                // powered sample, so any buffered unpowered samples are discarded.
                if (currItem != null)
                {
                    // An open trip always had a powered sample, so prelastDBN is set. The end
                    // odometer stays at the last value set while the trip was open.
                    currItem.VegSzelesseg = prelastDBN.GPSSzelesseg;
                    currItem.VegHosszusag = prelastDBN.GPSHosszusag;
                    currItem.Sofor = sofor;

                    // Sofor is assigned before the distance test. If the trip is dropped, its
                    // driver is discarded with it.
                    if (currItem.MegtettKilometer > 0)
                        listResult.Add(currItem);

                    currItem = null;
                }

                _log.Debug("_createEgyszerusitettMenetlevelItem sikeres. tapkuszob:{0}, darab:{1}", tapKuszob, listResult.Count);
                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "_createEgyszerusitettMenetlevelItem", "Hiba az egyszerűsített menetlevél elemek készítésekor");
            }
        }

        public List<DBFogadottSMS> EszkozKimutatasFogadottSMS(uint eszkozId, FilterDateTime filter)
        {
            // Received SMS for one device in the window. The left join names the device whose
            // phone number matches the sender, so messages from other numbers have a null
            // eszkoz_nev.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBFogadottSMS> listResult = new List<DBFogadottSMS>();

                _log.Debug("Eszköz Fogadott SMS lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                StringBuilder sbSelect = new StringBuilder();
                sbSelect.Append(String.Format("SELECT FIRST {0}" +
                    " t1.id, t1.telefonszam, t1.sms_uzenet, t1.datum_ido, t2.nev as eszkoz_nev" +
                    " from FOGADOTT_SMS t1 " +
                    " left join eszkoz t2 on (t1.telefonszam = t2.telefonszam) " +
                    " where t1.eszkoz_id = {1} and {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1")));

                s = sbSelect.ToString();


                DataTable dt = _dataProvider.ReadDataTable(s);

                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        // The DBFogadottSMS row constructor reads all selected columns, including
                        // the joined device name.
                        DBFogadottSMS result = new DBFogadottSMS(dr);
                        listResult.Add(result);
                    }

                _log.Debug("Eszköz Fogadott SMS lekérdezése sikeres. Darab:{0}", listResult.Count);

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasFogadottSMS", "Hiba az eszköz fogadott sms lekérdezésekor");
            }
        }

        /// <summary>
        /// Merges SMS messages sent to devices, messages sent to users, and received messages.
        /// Direction 1 means sent and 2 means received. The merged list is then sorted with
        /// DBKuldottFogadottSMSComparer.
        /// </summary>
        public List<DBKuldottFogadottSMS> EszkozKimutatasKuldottFogadottSMS(uint eszkozId, FilterDateTime filter)
        {
            // Three reads feed one list: SMS sent to devices, SMS sent to users, and received SMS.
            // Each is capped by SELECT_MAX_COUNT on its own.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKuldottFogadottSMS> listResult = new List<DBKuldottFogadottSMS>();

                _log.Debug("Eszköz Küldött / Fogadott SMS lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                // Messages sent to devices are joined on cel_eszkoz_id, so each entry carries the
                // target device's name and phone number.
                s = string.Format("SELECT FIRST {0} t1.id, t1.sms_uzenet, t1.datum_ido, t2.nev as eszkoz_nev, t2.telefonszam  " +
                    "from KULDOTT_SMS_ESZKOZ t1 " +
                    " inner join eszkoz t2 on (t1.cel_eszkoz_id = t2.id) " +
                    "  where t1.eszkoz_id = {1} and {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));

                DataTable dt = _dataProvider.ReadDataTable(s);
                
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        DBKuldottFogadottSMS result = new DBKuldottFogadottSMS(dr);
                        result.SMSIrany = 1; //küldött
                        listResult.Add(result);
                    }

                // Messages sent to users are joined on felhasznalo_id. The renamed felhasznalo_nev
                // column lets the same row constructor read them.
                s = string.Format("SELECT FIRST {0} t1.id, t1.felhasznalo_id, t1.sms_uzenet, t1.datum_ido, t2.nev as felhasznalo_nev, t2.telefonszam " +
                    " from KULDOTT_SMS_FELHASZNALO t1 " +
                    " inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id) " +
                    "  where t1.eszkoz_id = {1} and {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));

                dt = _dataProvider.ReadDataTable(s);

                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        DBKuldottFogadottSMS result = new DBKuldottFogadottSMS(dr);
                        result.SMSIrany = 1; //küldött
                        listResult.Add(result);
                    }

                // Received messages use the same phone-number left join as the received SMS
                // report.
                s = string.Format("SELECT FIRST {0} t1.id, t1.telefonszam, t1.sms_uzenet, t1.datum_ido, t2.nev as eszkoz_nev " + 
                    " from FOGADOTT_SMS t1 " +
                      " left join eszkoz t2 on (t1.telefonszam = t2.telefonszam) " +
                    "  where t1.eszkoz_id = {1} and {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));

                dt = _dataProvider.ReadDataTable(s);

                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        DBKuldottFogadottSMS result = new DBKuldottFogadottSMS(dr);
                        result.SMSIrany = 2; //fogadott
                        listResult.Add(result);
                    }

                // The merged list can reach three times SELECT_MAX_COUNT before the comparer
                // orders it.
                listResult.Sort(new DBKuldottFogadottSMSComparer());

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKuldottFogadottSMS", "Hiba az eszköz Küldött / Fogadott sms lekérdezésekor");
            }
        }

        public List<DBKuldottSMSEszkoz> EszkozKimutatasKuldottSMSEszkoznek(uint eszkozId, FilterDateTime filter)
        {
            // SMS sent from this device to other devices in the window, with the target's name and
            // phone number.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKuldottSMSEszkoz> listResult = new List<DBKuldottSMSEszkoz>();

                _log.Debug("Eszköz Küldött SMS lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // The inner join keeps only messages whose target device row exists.
                string s = string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.eszkoz_id, t1.cel_eszkoz_id, t1.sms_uzenet, t1.datum_ido, t2.nev AS cel_eszkoz_nev, t2.telefonszam" +
                    " FROM KULDOTT_SMS_ESZKOZ t1" +
                    "  INNER JOIN eszkoz t2 ON (t1.cel_eszkoz_id = t2.id) " +
                    "   WHERE t1.eszkoz_id = {1} AND {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));


                DataTable dt = _dataProvider.ReadDataTable(s);

                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        DBKuldottSMSEszkoz result = new DBKuldottSMSEszkoz(dr);
                        listResult.Add(result);
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKuldottSMSEszkoznek", "Hiba az eszköz küldött sms lekérdezésekor");
            }
        }

        public List<DBKuldottSMSFelhasznalo> EszkozKimutatasKuldottSMSFelhasznalonak(uint eszkozId, FilterDateTime filter)
        {
            // SMS sent from this device to users in the window, with the user's name and phone
            // number.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<DBKuldottSMSFelhasznalo> listResult = new List<DBKuldottSMSFelhasznalo>();

                _log.Debug("Eszköz Küldött SMS lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // The inner join keeps only messages whose user row exists.
                string s = string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.felhasznalo_id, t1.sms_uzenet, t1.datum_ido, t2.nev AS felhasznalo_nev, t2.telefonszam" +
                    " FROM KULDOTT_SMS_FELHASZNALO t1" +
                    "  INNER JOIN felhasznalo t2 ON (t1.felhasznalo_id = t2.id) " +
                    "   WHERE t1.eszkoz_id = {1} AND {2} ",
                    SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));


                DataTable dt = _dataProvider.ReadDataTable(s);

                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        DBKuldottSMSFelhasznalo result = new DBKuldottSMSFelhasznalo(dr);
                        listResult.Add(result);
                    }

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKuldottSMSFelhasznalonak", "Hiba az eszköz küldött sms lekérdezésekor");
            }
        }

        /// <summary>
        /// Combines the regular and SPEC logs, selecting the columns listed for the KULLANCS3NS
        /// type. An empty log type list means all types are included. The result is sorted with
        /// IDBLogComparer across both tables.
        /// </summary>
        public List<Kullancs3NSDBNaploRekord> EszkozKimutatasKullancs3NSNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            // Two reads, regular and SPEC, each with the column list defined for KULLANCS3NS and
            // the same time and log type conditions.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<Kullancs3NSDBNaploRekord> listResult = new List<Kullancs3NSDBNaploRekord>();

                _log.Debug("Eszköz Kullancs3NS fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                // The Info message marks the start. The matching end message below carries the
                // elapsed milliseconds.
                _log.Info(string.Format("TÁBLA LEKÉRDEZÉS START",0));
                string s = "";

                string tipusWhere = "";
                // listLogTipus must not be null, because its Count is read directly.
                if (listLogTipus.Count > 0)
                    tipusWhere = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));


                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                // Column names are appended without the t1 prefix, in the order the Values
                // collection returns them.
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.KULLANCS3NS.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", adat.OszlopNev));
                }
                // tipusWhere begins with AND, so it can follow the time condition directly or be
                // empty.
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                    string.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));
                s = sb.ToString();
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // Regular rows are mapped by the row constructor. SPEC rows go through
                    // SetEszkozNaploSpecFromRow instead.
                    Kullancs3NSDBNaploRekord result = new Kullancs3NSDBNaploRekord(dr);
                    listResult.Add(result);

                }

                sb = new StringBuilder();
                sb.Append(string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.KULLANCS3NS.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", adat.OszlopNev));
                }
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                    string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));
                s = sb.ToString();
                dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    Kullancs3NSDBNaploRekord result = new Kullancs3NSDBNaploRekord();
                    result.SetEszkozNaploSpecFromRow(dr);
                    listResult.Add(result);

                }

                // Each read has its own cap, so the sorted list can hold up to twice
                // SELECT_MAX_COUNT entries.
                listResult.Sort(new IDBLogComparer());
                _log.Info(string.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}",System.Environment.TickCount - tickCountStart));

                

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKullancs3NSNaplo", "Hiba az EszkozKimutatasKullancs3NSNaplo eljárásban");
            }
        }

        /// <summary>
        /// Works the same way as the KULLANCS3NS log query, using the column lists for the INFOPULT
        /// type.
        /// </summary>
        public List<InfopultDBNaploRekord> EszkozKimutatasInfopultNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            // The same two-read shape as the KULLANCS3NS log, with column lists taken from
            // DBEszkozTipus.INFOPULT.
            try
            {
                int tickCountStart = System.Environment.TickCount;

                List<InfopultDBNaploRekord> listResult = new List<InfopultDBNaploRekord>();

                _log.Debug("Eszköz Infopult fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId))
                    return listResult;

                string s = "";

                string tipusWhere = "";
                // listLogTipus must not be null. An empty list adds no log type condition.
                if (listLogTipus.Count > 0)
                    tipusWhere = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));


                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.INFOPULT.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", adat.OszlopNev));
                }
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                    string.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));
                s = sb.ToString();
                DataTable dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // Regular rows use the row constructor, and SPEC rows use
                    // SetEszkozNaploSpecFromRow.
                    InfopultDBNaploRekord result = new InfopultDBNaploRekord(dr);
                    listResult.Add(result);

                }

                sb = new StringBuilder();
                sb.Append(string.Format("SELECT FIRST {0}" +
                    " t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.INFOPULT.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", adat.OszlopNev));
                }
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                    string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));
                s = sb.ToString();
                dt = _dataProvider.ReadDataTable(s);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    InfopultDBNaploRekord result = new InfopultDBNaploRekord();
                    result.SetEszkozNaploSpecFromRow(dr);
                    listResult.Add(result);

                }

                // IDBLogComparer orders entries from both tables into one sequence.
                listResult.Sort(new IDBLogComparer());

                _log.Debug("Ido: {0}", System.Environment.TickCount - tickCountStart);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasInfopultNaplo", "Hiba az EszkozKimutatasInfopultNaplo eljárásban");
            }
        }

        #region Ellenőrzések:
        /// <summary>
        /// A device is visible only if it is among the signed-in user's devices.
        /// </summary>
        private bool _checkEszkozId(uint eszkozId)
        {
            // Every single-device report calls this before its first query, and the list reports
            // call it through _checkEszkozIdList. A false result becomes an empty report, not an
            // error.
            return _felhasznalo.ODEszkozok.ContainsKey(eszkozId);
        }

        /// <summary>
        /// Keeps the permitted ids in their input order. Duplicates are kept.
        /// </summary>
        private List<uint> _checkEszkozIdList(List<uint> listEszkozId)
        {
            // Example: input [5, 9, 5] with only 5 permitted gives [5, 5]. A null input makes the
            // foreach throw inside the calling report's try.
            List<uint> listResult = new List<uint>();
            foreach (uint v in listEszkozId)
            {
                if (_checkEszkozId(v))
                    listResult.Add(v);
            }
            return listResult;
        }
        #endregion Ellenőrzések
    }
}
