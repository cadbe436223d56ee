/*
 * Schedules the creation of derived weather aggregates for one weather-station device at a time.
 * It registers monthly start dates, fills 10-minute and hourly entities from raw log records,
 * fills daily entities from hourly ones, and fills monthly entities from daily ones. Each public
 * method takes a next-run time by ref and does nothing until that time has passed. When it runs,
 * it handles at most one pending entity and writes a new next-run time in every branch, including
 * its catch. The newest log-file time sets the cutoff for finished periods; DateTime.MinValue
 * means that time is not known yet. Repositories are created fresh on each run, and the only
 * shared state is the static lock used by registration.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Every method is static and gets the device, the data manager and the schedule time from its
    /// caller, so nothing here keeps per-device state. The lock object below is process-wide and
    /// only the registration helper takes it, so registrations for all devices run one after
    /// another.
    /// </summary>
    public static class MeteorologiaSzarmaztatottAdatKeszito
    {
        /// <summary>
        /// Yeah, i know. It is an anti pattern. But i want to save my work and do in this way.
        /// </summary>
        static object lockSzarmaztatottAdatRegisztracio = new object();

        /// <summary>
        /// Makes sure a monthly start record exists up to the month of the newest log file. With no
        /// monthly record yet, it registers one from the device's date. Otherwise it registers the
        /// month after the latest one whenever the log file has moved into a later month.
        /// </summary>
        public static void SzarmaztatottAdatGeneralasLogic(ref DateTime _dtSzarmaztatottAdatGeneralasLogic, DBDevice dbDevice, DM dm, DateTime _dtUtolsoNaploFile)
        {
            // Time gate shared by all public methods: if the scheduled time is still in the
            // future, the call returns at once and leaves the ref value unchanged.
            if (_dtSzarmaztatottAdatGeneralasLogic < DateTime.Now)
            {
                try
                {
                    MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));

                    // A MinValue result from this query is treated below as meaning no monthly
                    // record exists for this device yet.
                    DateTime HaviUtolsoKezdoDatumIdo = repository.MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes(dbDevice.Id);


                    dm.LogInformation(string.Format("_szarmaztatottAdatGeneralasLogic HaviUtolsoKezdoDatumIdo: {0}", HaviUtolsoKezdoDatumIdo.ToString()));
                    dm.LogInformation(string.Format("_szarmaztatottAdatGeneralasLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));


                    //ha az adatbazisban nem talat semmi kezdo datumot akkor letrehozzuk azt mint a device datumIdot
                    if (HaviUtolsoKezdoDatumIdo == DateTime.MinValue)
                    {
                        // With no monthly record yet, the first one starts at the device's own
                        // date. If the passed device object has no date, the device row is read
                        // again by id and that stored date is used instead.
                        if (dbDevice.DatumIdo == DateTime.MinValue)
                        {
                            //biztos ami biztos
                            DBDevice dBDeviceGetDatumIdo = new TalsaTix.DatabaseManager.EszkozRepository(new RepositoryInfo(dm)).EszkozLekerdezes(dbDevice.Id);
                            // The helper logs and swallows its own exceptions, so a failed
                            // registration never reaches the catch below. The schedule still moves
                            // on, and the next run finds no monthly record again and repeats this
                            // branch.
                            _szarmaztatottAdatRegisztracio(dBDeviceGetDatumIdo.DatumIdo, dbDevice, dm);
                        }
                        else
                        {
                            _szarmaztatottAdatRegisztracio(dbDevice.DatumIdo, dbDevice, dm);
                        }
                        //ha ma kezdodott el az es is akkor elobb elkezdjuk a napi, oras adatok gyarasat.
                        if (_dtUtolsoNaploFile != DateTime.MinValue && _dtUtolsoNaploFile.Month != dbDevice.DatumIdo.Month)
                        {
                            // Reached when the newest log file is known and its month differs from
                            // the month of the passed device's date. The 60-second retry lets the
                            // next run, which then finds the month just registered, go on to add
                            // the following months. Otherwise the next check is an hour away.
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60);
                        }
                        else
                        {
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddHours(1);
                        }
                    }
                    else
                    {
                        //ha az utolso naplo allomany kesobbi honapban van mint az utolso havi kezdo datumido
                        //akkor letrehozzuk a kovetkezo honap kezdo datumidejet
                        if (_dtUtolsoNaploFile > HaviUtolsoKezdoDatumIdo &&
                           (_dtUtolsoNaploFile.Month != HaviUtolsoKezdoDatumIdo.Month ||
                           _dtUtolsoNaploFile.Year != HaviUtolsoKezdoDatumIdo.Year)
                            )
                        {
                            // Taken when the newest log file is later than the latest monthly
                            // start and falls in another month or year. Only one month is added
                            // per run: with the latest start in month 3 and the log in month 6,
                            // runs about a minute apart register months 4, 5 and 6. After that the
                            // month and year match and this branch is no longer taken.
                            _szarmaztatottAdatRegisztracio(HaviUtolsoKezdoDatumIdo.AddMonths(1), dbDevice, dm);
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60);
                        }
                        else
                        {
                            //ha nem volt meg utolso datumido a naplo file-okrol akkor hamarosan ujra probalkozunk
                            if (_dtUtolsoNaploFile == DateTime.MinValue)
                            {
                                // Here the log time is MinValue, since MinValue never passes the
                                // greater-than test above, so the check is retried in 10 seconds.
                                // With a known log time and the monthly records up to date, the
                                // next check moves to 00:30 of the following day. For example, a
                                // run at 14:20 takes today's date part, adds one day and 30
                                // minutes, and next fires at 00:30 tomorrow.
                                _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(10);
                            }
                            else
                            {
                                //ha megvolt ez a szam akkor legyen holnapi idopont a generalas
                                _dtSzarmaztatottAdatGeneralasLogic = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(1).AddMinutes(30);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one from the monthly query, is logged, and the next
                    // attempt is pushed an hour out so a lasting error is not retried every poll.
                    dm.LogException(ex, "_szarmaztatottAdatGeneralasLogic", "");
                    _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddMinutes(60);
                }
            }
        }

        /// <summary>
        /// Writes one monthly start record for the device while holding the static lock, so no two
        /// callers register at the same moment. Errors are logged and not rethrown, so callers get
        /// no sign of whether the write succeeded.
        /// </summary>
        static void _szarmaztatottAdatRegisztracio(DateTime kezdoDatumIdo, DBDevice dbDevice, DM dm)
        {
            lock (lockSzarmaztatottAdatRegisztracio)
            {
                try
                {
                    MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));
                    dm.LogInformation(string.Format("_szarmaztatottAdatRegisztracio DatumIdo: {0}", kezdoDatumIdo.ToString()));
                    repository.MeteorologiaSzarmaztatottAdatRegisztracio(dbDevice.Id, kezdoDatumIdo);
                    // This success line is logged only if the repository call above returned
                    // without throwing.
                    dm.LogInformation(string.Format("_szarmaztatottAdatRegisztracio sikeres"));
                }
                catch (Exception ex)
                {
                    dm.LogException(ex, "_szarmaztatottAdatRegisztracio", "");
                }
            }
        }

        /// <summary>
        /// Builds one pending hourly aggregate per run from the raw log records of that hour. The
        /// repository is asked for a pending hourly entity, with a cutoff one hour before the
        /// newest log-file time.
        /// </summary>
        public static void SzarmaztatottAdatKeszitesOraiLogic(ref DateTime dtSzarmaztatottAdatKeszitesOraiLogic, DBDevice dbDevice, DM dm, DateTime dtUtolsoNaploFile)
        {
            if (dtSzarmaztatottAdatKeszitesOraiLogic < DateTime.Now)
            {
                try
                {
                    // Without a known log-file time there is no cutoff to use, so the else branch
                    // below retries in 30 seconds.
                    if (dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        // The derived-data repository supplies and saves the pending entity; the
                        // log-record repository supplies the raw measurements for its span.
                        MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));
                        TalsaTixWeatherStationCommonNaploRepository runtimeMeresekRepository = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(dm));

                        dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic _dtUtolsoNaploFile: {0}", dtUtolsoNaploFile.ToString()));

                        //Egy 1 oraval azelotti ora nem legeneralt mirol generaljon.
                        DBMeteorologiaSzarmaztatottAdatOrai dbMeteorologiaSzarmaztatottAdatOrai = repository.MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes(dbDevice.Id, dtUtolsoNaploFile.AddHours(-1));

                        if (dbMeteorologiaSzarmaztatottAdatOrai != null)
                        {
                            // The raw records between the entity's start and end times are read
                            // from the log-record table, with null passed as the last argument.
                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic entity: {0}", dbMeteorologiaSzarmaztatottAdatOrai.ToStringAll()));

                            //Ez nem kifuttatott meres, hanem runtimeMeresek tablabol szedjuk ki hogy tuduk azokat az optimalizalt localban tarolni. Vekony kliensekre nem fog mukodni ez.
                            List<DBNaploMeresRekord> listMeres = runtimeMeresekRepository.MeresLekerdezes(
                                dbDevice.Id,
                                dbMeteorologiaSzarmaztatottAdatOrai.KezdoDatumIdo,
                                dbMeteorologiaSzarmaztatottAdatOrai.VegDatumIdo,
                                null);

                            // The aggregate is filled from the records before its state is set. An
                            // empty list still leads to a save, with state 3 instead of 2.
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatOraiLetrehozas(dbMeteorologiaSzarmaztatottAdatOrai, listMeres.ToList<IMeteorologiaMeres>());

                            if (listMeres.Count == 0)
                                dbMeteorologiaSzarmaztatottAdatOrai.Allapot = 3;//nem gond, nincs meres, ezért legyen hiba mentes
                            else
                                dbMeteorologiaSzarmaztatottAdatOrai.Allapot = 2;//OK

                            repository.MeteorologiaSzarmaztatottAdatOraiGeneralva(dbMeteorologiaSzarmaztatottAdatOrai);

                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic sikeres: {0}", dbMeteorologiaSzarmaztatottAdatOrai.ToStringAll()));
                            // Only 5 seconds after a saved hour, so a backlog of pending hours is
                            // worked off one entity per run.
                            dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddSeconds(5);
                        }
                        else
                        {
                            //ha az utolso naplo file datuma es a jelenlegi datum ugyan abban az oraban van akkor vagyunk az adott oraban
                            if (dtUtolsoNaploFile.Hour == DateTime.Now.Hour)
                            {
                                //beleteszunk 2 perc gondolkodasi idot a szenzornak is es ilyenkor van device 
                                //informations recordhba. ez a 2 perc arra is van, hogy egy ora lejartakor ne
                                //gondolkodjon itten hanem ha netan regen frissult a napi file akkor frissitse le a nap utolso orajat is
                                dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1).AddMinutes(-DateTime.Now.Minute).AddMinutes(2);
                            }
                            else
                            {
                                // No pending hour was found. If the newest log file is from the
                                // current clock hour, the next check moves to 2 minutes past the
                                // next full hour, keeping the seconds. For example, 14:37:25 plus
                                // one hour is 15:37:25, minus 37 minutes is 15:00:25, plus 2
                                // minutes is 15:02:25. Otherwise the check repeats in a minute.
                                dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddMinutes(1);
                            }

                        }
                    }
                    else
                    {
                        dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddSeconds(30);
                    }
                }
                catch (Exception ex)
                {
                    dm.LogException(ex, "_szarmaztatottAdatKeszitesOraiLogic", "");
                    // A logged failure pauses the hourly work for an hour.
                    dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1);
                }
            }
        }

        /// <summary>
        /// Combines the hourly aggregates of one pending day into its daily aggregate. The pending
        /// day is looked up with a cutoff one day before the newest log-file time. The hourly
        /// entities are read from the day's start to one minute before its end, so the range stops
        /// short of the day's end time.
        /// </summary>
        public static void SzarmaztatottAdatKeszitesNapiLogic(ref DateTime dtSzarmaztatottAdatKeszitesNapiLogic, DBDevice dbDevice, DM dm, DateTime dtUtolsoNaploFile)
        {
            if (dtSzarmaztatottAdatKeszitesNapiLogic < DateTime.Now)
            {
                try
                {
                    if (dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));

                        dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic _dtUtolsoNaploFile: {0}", dtUtolsoNaploFile.ToString()));

                        //Egy 1 napi azelotti nap nem legeneralt mirol generaljon.
                        DBMeteorologiaSzarmaztatottAdatNapi dbMeteorologiaSzarmaztatottAdat = repository.MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes(dbDevice.Id, dtUtolsoNaploFile.AddDays(-1));

                        if (dbMeteorologiaSzarmaztatottAdat != null)
                        {
                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic entity: {0}", dbMeteorologiaSzarmaztatottAdat.ToStringAll()));

                            List<DBMeteorologiaSzarmaztatottAdatOrai> listMeteorologiaSzarmaztatottAdat = repository.MeteorologiaSzarmaztatottAdatOraiLekerdezes(
                               dbDevice.Id, new FilterDateTime(dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo, dbMeteorologiaSzarmaztatottAdat.VegDatumIdo.AddMinutes(-1))
                            );

                            // The daily values are computed here even when the count check below
                            // then declines to save them.
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatNapiLetrehozas(dbMeteorologiaSzarmaztatottAdat, listMeteorologiaSzarmaztatottAdat.Cast<ADBMeteorologiaSzarmaztatottAdat>().ToList());

                            // Fewer than 24 hourly entities means some hours are not done yet, so
                            // the day is neither marked nor saved and is checked again in an hour.
                            // With 24 or more, it gets state 2 and is saved, and the next pending
                            // day is tried after 20 seconds.
                            if (listMeteorologiaSzarmaztatottAdat.Count < 24)
                            {
                                //hozzafuzzuk mert lehet hogy elrakte nulla sorral akkor is amikor nem volt befele meres
                                dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic Nincs legenerálva az összes órai származtatott adat az adott napra! count: {0}", listMeteorologiaSzarmaztatottAdat.Count));
                                dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(1);
                            }
                            else
                            {
                                dbMeteorologiaSzarmaztatottAdat.Allapot = 2;
                                repository.MeteorologiaSzarmaztatottAdatNapiGeneralva(dbMeteorologiaSzarmaztatottAdat);

                                dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic sikeres: {0}", dbMeteorologiaSzarmaztatottAdat.ToStringAll()));
                                dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddSeconds(20);
                            }
                        }
                        else
                        {
                            // With no pending day, the next check is in 12 hours; a failure in the
                            // catch below waits the same 12 hours.
                            dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12);
                        }
                    }
                    else
                    {
                        dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddSeconds(30);
                    }
                }
                catch (Exception ex)
                {
                    dm.LogException(ex, "_szarmaztatottAdatKeszitesNapiLogic", "");
                    dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12);
                }
            }
        }

        /// <summary>
        /// Combines the daily aggregates of one pending month into its monthly aggregate, the same
        /// way the daily step combines hours. It uses a cutoff one month before the newest log-file
        /// time and reads daily entities up to one minute before the month's end. It saves with
        /// state 2 only when enough days are present.
        /// </summary>
        public static void SzarmaztatottAdatKeszitesHaviLogic(ref DateTime dtSzarmaztatottAdatKeszitesHaviLogic, DBDevice dbDevice, DM dm, DateTime dtUtolsoNaploFile)
        {
            if (dtSzarmaztatottAdatKeszitesHaviLogic < DateTime.Now)
            {
                try
                {
                    if (dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));

                        dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic _dtUtolsoNaploFile: {0}", dtUtolsoNaploFile.ToString()));

                        //Egy 1 havi azelotti honap nem legeneralt mirol generaljon.
                        DBMeteorologiaSzarmaztatottAdatHavi dbMeteorologiaSzarmaztatottAdat = repository.MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes(dbDevice.Id, dtUtolsoNaploFile.AddMonths(-1));

                        if (dbMeteorologiaSzarmaztatottAdat != null)
                        {
                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic entity: {0}", dbMeteorologiaSzarmaztatottAdat.ToStringAll()));

                            List<DBMeteorologiaSzarmaztatottAdatNapi> listMeteorologiaSzarmaztatottAdat = repository.MeteorologiaSzarmaztatottAdatNapiLekerdezes(
                                dbDevice.Id, new FilterDateTime(dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo, dbMeteorologiaSzarmaztatottAdat.VegDatumIdo.AddMinutes(-1))
                             );

                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatHaviLetrehozas(dbMeteorologiaSzarmaztatottAdat, listMeteorologiaSzarmaztatottAdat.Cast<ADBMeteorologiaSzarmaztatottAdat>().ToList());

                            // The required day count is the length of the entity's calendar month,
                            // taken from its start date, with leap years included.
                            int napokSzama = DateTime.DaysInMonth(dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo.Year, dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo.Month);
                            //ha kezdoeszkoz installalas datumanak a honapjaban vagyunk akkor a nulla napos adatokat nem szamolja bele
                            if (dbDevice.DatumIdo.Year == dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo.Year
                                && dbDevice.DatumIdo.Month == dbMeteorologiaSzarmaztatottAdat.KezdoDatumIdo.Month
                                )
                            {
                                // In the month of the device's date, the days before that date
                                // cannot have data, so they are not required. For example, in a
                                // 30-day month with the device date on day 10, 30 - 10 + 1 = 21
                                // daily entities are needed, counting day 10 itself.
                                napokSzama = napokSzama - dbDevice.DatumIdo.Day + 1;
                            }

                            // With too few days nothing is saved and the month is checked again
                            // after 12 hours. Otherwise state 2 is saved and the next pending
                            // month is tried after 20 seconds.
                            if (listMeteorologiaSzarmaztatottAdat.Count < napokSzama)
                            {
                                //hozzafuzzuk mert lehet hogy elrakte nulla sorral akkor is amikor nem volt befele meres
                                dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic Nincs legenerálva az összes napi származtatott adat az adott hónapra! count: {0}", listMeteorologiaSzarmaztatottAdat.Count));
                                dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                            }
                            else
                            {
                                dbMeteorologiaSzarmaztatottAdat.Allapot = 2;
                                repository.MeteorologiaSzarmaztatottAdatHaviGeneralva(dbMeteorologiaSzarmaztatottAdat);

                                dm.LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic sikeres: {0}", dbMeteorologiaSzarmaztatottAdat.ToStringAll()));
                                dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddSeconds(20);
                            }
                        }
                        else
                        {
                            dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                        }
                    }
                    else
                    {
                        dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddSeconds(30);
                    }
                }
                catch (Exception ex)
                {
                    dm.LogException(ex, "_szarmaztatottAdatKeszitesHaviLogic", "");
                    dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                }
            }
        }

        /// <summary>
        /// Builds one pending 10-minute aggregate from raw log records and also computes its
        /// sensor-error mask. The pending entity is looked up with a cutoff ten minutes before the
        /// newest log-file time. It returns null when the time gate is not passed, the log time is
        /// unknown, or nothing is pending.
        /// </summary>
        public static DBMeteorologiaSzarmaztatottAdat10Perc SzarmaztatottAdatKeszites10PercLogic(ref DateTime dtSzarmaztatottAdatKeszites10PercLogic, DBDevice dbDevice, DM dm, DateTime dtUtolsoNaploFile)
        {
            // Declared outside the try so the method can return whatever was fetched, whichever
            // branch ran.
            DBMeteorologiaSzarmaztatottAdat10Perc dbMeteorologiaSzarmaztatottAdat10Perc = null;

            if (dtSzarmaztatottAdatKeszites10PercLogic < DateTime.Now)
            {
                try
                {
                    if (dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        MeteorologiaSzarmaztatottAdatRepository repository = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(dm));
                        TalsaTixWeatherStationCommonNaploRepository naploMeresRepositories = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(dm));

                        dm.LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic _dtUtolsoNaploFile: {0}", dtUtolsoNaploFile.ToString()));

                        //Egy 10 perccel azelotti idoszak nem legeneralt mirol generaljon.
                        dbMeteorologiaSzarmaztatottAdat10Perc = repository.MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes(dbDevice.Id, dtUtolsoNaploFile.AddMinutes(-10));

                        if (dbMeteorologiaSzarmaztatottAdat10Perc != null)
                        {
                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic entity: {0}", dbMeteorologiaSzarmaztatottAdat10Perc.ToStringAll()));

                            //Itt csak azert szedjuk ki a szenzor azonositokat, hogy a szenzor_hiba szumma erteket kitöltsük.
                            //Ez nem kifuttatott meres, hanem runtimeMeresek tablabol szedjuk ki hogy tuduk azokat az optimalizalt localban tarolni. Vekony kliensekre nem fog mukodni ez.
                            List<DBNaploMeresRekord> listMeres = naploMeresRepositories.MeresLekerdezes(
                                dbDevice.Id,
                                dbMeteorologiaSzarmaztatottAdat10Perc.KezdoDatumIdo,
                                dbMeteorologiaSzarmaztatottAdat10Perc.VegDatumIdo,
                                null);

                            // The aggregate must be filled before _calculateSzenzorHiba runs,
                            // because that check reads the entity's minimum, maximum, average and
                            // sum fields.
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdat10PercLetrehozas(dbMeteorologiaSzarmaztatottAdat10Perc, listMeres.ToList<IMeteorologiaMeres>());

                            if (listMeres.Count == 0)
                                dbMeteorologiaSzarmaztatottAdat10Perc.Allapot = 3;//nem gond, nincs meres, ezért legyen hiba mentes
                            else
                                dbMeteorologiaSzarmaztatottAdat10Perc.Allapot = 2;//OK

                            // With an empty record list this returns at once and leaves HibaPC as
                            // it was.
                            _calculateSzenzorHiba(dbMeteorologiaSzarmaztatottAdat10Perc, listMeres);

                            repository.MeteorologiaSzarmaztatottAdat10PercGeneralva(dbMeteorologiaSzarmaztatottAdat10Perc);

                            dm.LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic sikeres: {0}", dbMeteorologiaSzarmaztatottAdat10Perc.ToStringAll()));
                            // A 5-second pause after a save works off a backlog. With nothing
                            // pending the next look is in 5 minutes, and after a failure in 10.
                            dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddSeconds(5);
                        }
                        else
                        {
                            dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(5);
                        }
                    }
                    else
                    {
                        dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddSeconds(30);
                    }
                }
                catch (Exception ex)
                {
                    dm.LogException(ex, "_szarmaztatottAdatKeszites10PercLogic", "");
                    dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(10);
                }
            }

            return dbMeteorologiaSzarmaztatottAdat10Perc;
        }

        /// <summary>
        /// Sets e.HibaPC to a bit mask of suspect sensors for one 10-minute span. A sensor's bit is
        /// set if any record carried that sensor's error bit. It is also set if any record carried
        /// the sensor's status bit and one of these holds: the aggregate is outside a fixed range,
        /// more than half the records are NaN for that channel, or (for some channels) the minimum
        /// and maximum are too far apart.
        /// </summary>
        static void _calculateSzenzorHiba(DBMeteorologiaSzarmaztatottAdat10Perc e, List<DBNaploMeresRekord> listMeres)
        {
            if (listMeres.Count == 0)
            {
                return;
            }

            // hibaPC collects HibaSzenzor bits, while szenzorAllapot and szenzorHiba OR together
            // the status and error bits seen in any record.
            long hibaPC = 0;
            short szenzorAllapot = 0;
            short szenzorHiba = 0;

            // One NaN counter per measured channel, counted over all records of the span.
            int hibaAirTC = 0;
            int hibaRain_mm = 0;
            int hibaWindDir = 0;
            int hibaWS_ms = 0;
            int hibaRH = 0;
            int hibaSlrW = 0;
            int hibaT107_C = 0;
            int hibaVW_1 = 0;
            int hibaVW_2 = 0;
            int hibaVW_3 = 0;
            int hibaLWMWet = 0;
            // Raw sum of LWmW over the records, checked for a negative total alongside the
            // entity's own leaf-wetness sum.
            float levelnedvessegSum = 0;

            foreach (DBNaploMeresRekord item in listMeres)
            {
                szenzorAllapot |= item.SzenzorAllapot;
                szenzorHiba |= item.SzenzorHiba;

                // A NaN value counts as a missing reading for that channel.
                if (float.IsNaN(item.AirTC))
                    hibaAirTC++;
                if (float.IsNaN(item.Rain_mm))
                    hibaRain_mm++;
                if (float.IsNaN(item.WindDir))
                    hibaWindDir++;
                if (float.IsNaN(item.WS_ms))
                    hibaWS_ms++;
                if (float.IsNaN(item.RH))
                    hibaRH++;
                if (float.IsNaN(item.SlrW))
                    hibaSlrW++;
                if (float.IsNaN(item.T107_C))
                    hibaT107_C++;
                if (float.IsNaN(item.VW_1))
                    hibaVW_1++;
                if (float.IsNaN(item.VW_2))
                    hibaVW_2++;
                if (float.IsNaN(item.VW_3))
                    hibaVW_3++;
                if (float.IsNaN(item.LWMWet))
                    hibaLWMWet++;
                // A single NaN in LWmW makes this whole sum NaN, and a NaN sum fails the
                // less-than-zero test below.
                levelnedvessegSum += item.LWmW;
            }

            // Integer half of the record count is the NaN limit, and a channel is suspect only
            // when its NaN count is strictly greater. With 7 records the limit is 3, so 4 NaN
            // readings are needed; with 1 record the limit is 0, so one NaN is enough.
            int vizsgalombizDarab = listMeres.Count / 2;

            // Air temperature is suspect below -30 or above 100, or when the minimum and maximum
            // differ by more than 20. For example, a minimum of -5 and a maximum of 18 differ by
            // 23, which sets the bit if the status bit was seen.
            if ((szenzorHiba & (short)SzenzorAllapotBit.AirTStatus) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.AirTStatus) > 0
                 && (e.HomersekletMinimum < -30 || e.HomersekletMaximum > 100 || hibaAirTC > vizsgalombizDarab || Math.Abs(e.HomersekletMinimum - e.HomersekletMaximum) > 20)))
                hibaPC |= (long)HibaSzenzor.AirTStatus;
            // A rain sum for the span outside 0 to 100 counts as suspect.
            if ((szenzorHiba & (short)SzenzorAllapotBit.Rain) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.Rain) > 0
                 && (e.CsapadekSum < 0 || e.CsapadekSum > 100 || hibaRain_mm > vizsgalombizDarab)))
                hibaPC |= (long)HibaSzenzor.Rain;
            // A wind-direction average outside 0 to 360 counts as suspect.
            if ((szenzorHiba & (short)SzenzorAllapotBit.WindDir) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.WindDir) > 0
                 && (e.SzeliranyAtlag < 0 || e.SzeliranyAtlag > 360 || hibaWindDir > vizsgalombizDarab)))
                hibaPC |= (long)HibaSzenzor.WindDir;
            // A wind-speed average outside 0 to 50 counts as suspect, and this one check sets two
            // HibaSzenzor bits.
            if ((szenzorHiba & (short)SzenzorAllapotBit.WindSpeed) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.WindSpeed) > 0
                 && (e.SzelsebessegAtlag < 0 || e.SzelsebessegAtlag > 50 || hibaWS_ms > vizsgalombizDarab)))
            {
                hibaPC |= (long)HibaSzenzor.WS_ms;
                hibaPC |= (long)HibaSzenzor.WindSpeed;
            }

            // A relative-humidity average outside 0 to 100 counts as suspect.
            if ((szenzorHiba & (short)SzenzorAllapotBit.AirTHygroStatus) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.AirTHygroStatus) > 0
                 && (e.ParatartalomAtlag < 0 || e.ParatartalomAtlag > 100 || hibaRH > vizsgalombizDarab)))
                hibaPC |= (long)HibaSzenzor.AirTHygroStatus;
            // An irradiance average outside 0 to 2000 counts as suspect.
            if ((szenzorHiba & (short)SzenzorAllapotBit.SlrW) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.SlrW) > 0
                 && (e.BesugarzasAtlag < 0 || e.BesugarzasAtlag > 2000 || hibaSlrW > vizsgalombizDarab)))
                hibaPC |= (long)HibaSzenzor.SlrW;
            // Soil temperature uses the same -30, 100 and 20-degree spread limits as air
            // temperature, with its own NaN counter.
            if ((szenzorHiba & (short)SzenzorAllapotBit.SoilTStatus) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.SoilTStatus) > 0
                 && (e.TalajhomersekletMinimum < -30 || e.TalajhomersekletMaximum > 100 || hibaT107_C > vizsgalombizDarab || Math.Abs(e.TalajhomersekletMinimum - e.TalajhomersekletMaximum) > 20)))
                hibaPC |= (long)HibaSzenzor.SoilTStatus;
            // Each soil-moisture channel must stay within 0 to 1, with at most 0.5 between its
            // minimum and maximum. VW_2 and VW_3 below repeat this check with their own fields and
            // counters.
            if ((szenzorHiba & (short)SzenzorAllapotBit.VW_1) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.VW_1) > 0
                 && (e.Talajnedvesseg1Minimum < 0 || e.Talajnedvesseg1Maximum > 1 || hibaVW_1 > vizsgalombizDarab || Math.Abs(e.Talajnedvesseg1Minimum - e.Talajnedvesseg1Maximum) > 0.5))
            )
                hibaPC |= (long)HibaSzenzor.VW_1;
            if ((szenzorHiba & (short)SzenzorAllapotBit.VW_2) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.VW_2) > 0
                 && (e.Talajnedvesseg2Minimum < 0 || e.Talajnedvesseg2Maximum > 1 || hibaVW_2 > vizsgalombizDarab || Math.Abs(e.Talajnedvesseg2Minimum - e.Talajnedvesseg2Maximum) > 0.5))
            )
                hibaPC |= (long)HibaSzenzor.VW_2;
            if ((szenzorHiba & (short)SzenzorAllapotBit.VW_3) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.VW_3) > 0
                 && (e.Talajnedvesseg3Minimum < 0 || e.Talajnedvesseg3Maximum > 1 || hibaVW_3 > vizsgalombizDarab || Math.Abs(e.Talajnedvesseg3Minimum - e.Talajnedvesseg3Maximum) > 0.5))
            )
                hibaPC |= (long)HibaSzenzor.VW_3;
            // Leaf wetness has no upper limit; it is suspect when either sum is negative or LWMWet
            // is NaN in more than half of the records.
            if ((szenzorHiba & (short)SzenzorAllapotBit.LWm) > 0
                || ((szenzorAllapot & (short)SzenzorAllapotBit.LWm) > 0
                 && (e.LevelnedvessegSum < 0 || levelnedvessegSum < 0 || hibaLWMWet > vizsgalombizDarab)))
                hibaPC |= (long)(HibaSzenzor.LWMStatus);

            // Replaces any earlier mask on the entity rather than adding to it; the caller saves
            // the entity afterwards.
            e.HibaPC = hibaPC;
        }

    }
}
