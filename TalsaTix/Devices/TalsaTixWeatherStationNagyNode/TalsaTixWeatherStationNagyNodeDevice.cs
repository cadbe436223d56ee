/*
 * Stores one log file received from a node in the database and folds its entries into the
 * in-memory device state. NaploFileAdatbazisbaIrasa parses the buffer into a LogFileWithFileId and
 * registers the file by device id and sequence number. It does the rest only when that file is
 * new. It then unpacks the entries and, for each one, calls _naploRegisztracio to store a record
 * and _ertesitesRegisztracio to raise notifications. It also updates the
 * NodeSzarmaztatottAdatHelper in place, which holds the device row, its PC-side parameters, the
 * cached error code and the notification flags.
 */
using System;
using System.Collections.Generic;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager; 
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications; 
using TalsaTix.Interfaces;

using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class TalsaTixWeatherStationNagyNodeDevice
    {
        /// <summary>
        /// A NODE alap napló feltöltése.
        /// </summary>
        /// <param name="dm"></param>
        /// <param name="buffer"></param>
        /// <param name="nszah"></param>
        public static void NaploFileAdatbazisbaIrasa(DM dm, byte[] buffer, NodeSzarmaztatottAdatHelper nszah)
        {
            // Every exception thrown inside is logged in the catch below and not rethrown, so the
            // caller can't tell whether the file was stored.
            try
            {
                dm.LogDebug(string.Format("NaploFileAdatbazisbaIrasa: eszközId: {0}", nszah.DBDevice.Id));
                DBDevice dbeszk = nszah.DBDevice;

                //Összeállítjuk a Log file struktúránkat.
                LogFileWithFileId logFile = new LogFileWithFileId();
                // FromBytes fills the header fields, CRC, Serult and Adat that the DBNaploFile3
                // below is built from.
                logFile.FromBytes(buffer);

                //Beállítási repo
                BeallitasokPCRepository beallitasokPCRepo = new BeallitasokPCRepository(new RepositoryInfo(dm));

                //Naplófile logolását kezelő repo
                NaploRepository naploRepo = new NaploRepository(new RepositoryInfo(dm));

                DBNaploFile3 naploFileAdat3 = new DBNaploFile3(
                    (int)dbeszk.Id,
                    (long)logFile.LogFileHeader.FileIndex,
                    logFile.LogFileHeader.ReadFileIndex,
                    (short)logFile.LogFileHeader.LogFileCount,
                    (int)logFile.LogFileHeader.LogFileLength,
                    (short)logFile.LogFileHeader.SzoftverVerzio,
                    (short)logFile.CRC[0],
                    (short)logFile.CRC[1],
                    logFile.LogFileHeader.DTDatumIdo,
                    logFile.Serult,
                    0u,
                    logFile.Adat);

                // A file already registered for this device with the same Sorszam is skipped
                // whole: no records, notifications or state changes, only a debug line. This keeps
                // a re-sent file from being stored twice.
                if (!naploRepo.NaploFileLetezik(dbeszk.Id, naploFileAdat3.Sorszam))
                {
                    // The file is registered before its entries are unpacked, so if a later step
                    // throws, the file still counts as seen and a repeat of it is skipped by the
                    // check above.
                    naploRepo.NaploFileRegisztracio(naploFileAdat3);

                    //Szétbontjuk a file adatát a különböző BaseLog csomagokba
                    logFile.FileAdatKibontasWithFileId();

                    // Entries are handled in file order, so the status time and display values
                    // left on nszah come from the last entry that carries them.
                    foreach (BaseLogPacket blp in logFile.BaseLogArray)
                    {
                        _naploRegisztracio(logFile.LogFileHeader.SzoftverVerzio, blp, dm, dbeszk);
                        _ertesitesRegisztracio(blp, dm, dbeszk, nszah.ParametersPC, nszah.HibaItemList);

                        if (nszah != null)
                        {
                            // Each entry's timestamp overwrites the status packet's time, and
                            // DatumIdo is rebuilt from it so the two stay equal. DTUtolsoNaploFile
                            // gets the file header's time, not the entry's.
                            nszah.DeviceInformation.AllapotPacket.DTDatumIdo = blp.DTDatumIdo;
                            ((TalsaTixWeatherStationBazisAllapotPacket)nszah.DeviceInformation.AllapotPacket).DatumIdo = new MicroDateTime(nszah.DeviceInformation.AllapotPacket.DTDatumIdo);
                            nszah.DTUtolsoNaploFile = logFile.LogFileHeader.DTDatumIdo;

                            // A reset entry (log type 1) only increments the restart counter on
                            // the in-memory device row; this method doesn't write it to the
                            // database.
                            if (blp.LogTipus == 1) //reset log
                            {
                                nszah.DeviceInformation.DBDevice.UjraindulasokSzama++;
                            }
                            else if (blp.ILog is FullStatusPacket)
                            {
                                FullStatusPacket fullStatusPacket = blp.ILog as FullStatusPacket;
                                ((TalsaTixWeatherStationBazisDisplayStatusBasePacket)nszah.DeviceInformation.AllapotPacket.StatusBasePacket).RefreshFromFullStatusPacket(fullStatusPacket);
                                // Coordinates are taken only when the fix is valid, GPS is
                                // switched on and neither coordinate is zero, so a 0/0 reading
                                // never replaces a stored position.
                                if (fullStatusPacket.IsGPSValos && fullStatusPacket.IsGPSBekapcsolva
                        && fullStatusPacket.GPSHosszusagDouble != 0f && fullStatusPacket.GPSSzelessegDouble != 0)
                                {
                                    //Sem itt, sem máshol nem regisztráljuk kedvezőtlenebb eset kivételével
                                    //ha az állapot packet-en belüli GPS adatok számítottak jónak.
                                    if (Math.Abs(nszah.ParametersPC.GPSSzelesseg - fullStatusPacket.GPSSzelessegDouble) > 0.001)
                                    {
                                        nszah.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = fullStatusPacket.GPSSzelessegDouble.ToString();
                                        beallitasokPCRepo.BeallitasPCSet(dbeszk.Id, nszah.ParametersPC[ParameterNamePC.GPS_SZELESSEG]);
                                    }

                                    if (Math.Abs(nszah.ParametersPC.GPSHosszusag - fullStatusPacket.GPSHosszusagDouble) > 0.001)
                                    {
                                        nszah.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = fullStatusPacket.GPSHosszusagDouble.ToString();
                                        beallitasokPCRepo.BeallitasPCSet(dbeszk.Id, nszah.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG]);
                                    }

                                    ((TalsaTixWeatherStationBazisDisplayStatusBasePacket)nszah.DeviceInformation.AllapotPacket.StatusBasePacket).RefreshFromParametersPC(nszah.ParametersPC);
                                }
                                // The reported error is compared with the cached EszkozHibaPC and
                                // saved only when it differs, so a repeated error code causes no
                                // database write. The cache is updated afterwards, so the next
                                // entry compares against the new value.
                                int hiba = fullStatusPacket.Error;
                                dm.LogDebug(string.Format("NodeId: {0}; StátuszError: {1}, EszkozHibaPC: {2}", dbeszk.Id, hiba, nszah.EszkozHibaPC));
                                if (hiba != nszah.EszkozHibaPC)
                                {
                                    beallitasokPCRepo.BeallitasPCSet(dbeszk.Id, ParameterNamePC.ESZKOZ_HIBA.ToString(), hiba.ToString(), "", true);
                                    nszah.EszkozHibaPC = hiba;
                                }
                            }

                            // This check is separate from the chain above, so measurement entries
                            // refresh the display whatever their log type.
                            if (blp.ILog is IMeasurePacket)
                            {
                                ((TalsaTixWeatherStationBazisDisplayStatusBasePacket)nszah.DeviceInformation.AllapotPacket.StatusBasePacket).RefreshFromIMeasurePacket(blp.ILog as IMeasurePacket);
                            }

                            // Set for every entry handled, even ones that changed nothing, so any
                            // new file marks the device information as changed.
                            nszah.IsDeviceInformationChanged = true;
                        }
                    }

                    // Runs once per new file, after all entries. The in-memory row is updated too,
                    // so later files from the same version don't trigger another write.
                    if (logFile.LogFileHeader.SzoftverVerzio != dbeszk.Szoftver)//Szoftver verzió frissítés ha szükségdes
                    {
                        EszkozRepository eszkozRepo = new EszkozRepository(new RepositoryInfo(dm));
                        eszkozRepo.EszkozSzoftverFrissites(dbeszk, logFile.LogFileHeader.SzoftverVerzio);
                        dbeszk.Szoftver = logFile.LogFileHeader.SzoftverVerzio;
                    }
                }
                else
                    dm.LogDebug(string.Format("NaploFileAdatbazisbaIrasa: logfile létezik sorszám {0}", naploFileAdat3.Sorszam));
            }
            catch (Exception ex)
            {
                dm.LogException(ex, "NODE _naploFileAdatbazisbaIrasa", "Hiba a Node napló file adatbázisba írásakor!");
            }
        }

        /// <summary>
        /// Egy napló bejegyzés regisztrálása az adatbázisba.
        /// </summary>
        private static uint _naploRegisztracio(byte szoftverVerzio, BaseLogPacket blp, DM dm, DBDevice DBDevice)
        {
            // Stores one entry as a measurement, node status or spec record, tested in that order,
            // so an entry matching more than one kind is stored only as the first. It returns that
            // record's Id, or 0 when the payload is none of the three. A DEBUG_MSG entry is also
            // handled as a settings-change report.
            BeallitasokRepository bRepo = new BeallitasokRepository(new RepositoryInfo(dm));
            TalsaTixWeatherStationCommonNaploRepository nRepo = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(dm));
            uint nLogId = 0;

            //LogRekord regisztrálása

            //rekord feltöltése
            //rekord átalakulása DB-be való mentésre alkalmas szerkezetre
            //rekord elmentése
            if (blp.ILog is IMeasurePacket)
            {
                DBNaploMeresRekord radat = new DBNaploMeresRekord(
                    blp.DTDatumIdo,
                    LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus),
                    (blp.ILog as IMeasurePacket));
                // Wind speed is scaled by 1.6 for files from software versions below 10, e.g. 5.0
                // m/s becomes 8.0; NaN values are left as they are.
                if (szoftverVerzio < 10 && !float.IsNaN(radat.WS_ms))
                    radat.WS_ms *= 16.0f / 10.0f; //Korábbi hibás szoftverek régi fordítása esetén a szélsebesség 1,6-al volt kisebb

                nRepo.MeresRegisztracio(DBDevice.Id, radat);

                nLogId = radat.Id;
            }
            else if (blp.ILog is FullStatusPacket)
            {
                DBNaploRekordNode statuszRekord = new DBNaploRekordNode(
                    blp.DTDatumIdo,
                    LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus),
                    (blp.ILog as FullStatusPacket));
                nRepo.NodeNaploRegisztracio(DBDevice.Id, statuszRekord);
                nLogId = statuszRekord.Id;
            }
            else if (blp.ILog is ISpecPacket)
            {
                DBNaploRekordSpec specRekord = new DBNaploRekordSpec(
                    blp.DTDatumIdo,
                    LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus),
                    (blp.ILog as ISpecPacket)); ;
                nRepo.NaploSpecRegisztracio(DBDevice.Id, specRekord);
                nLogId = specRekord.Id;
            }

            // The first two bytes of the debug message are read as a settings version, and every
            // such message is recorded as a settings change whatever that version is.
            if (blp.LogTipus == (byte)LogType.Naplo.DEBUG_MSG)
            {
                DebugPacket debugLp = blp.ILog as DebugPacket;
                ushort version = BitConverter.ToUInt16(debugLp.Uzenet, 0);
                DBBeallitasValtozas dbbv = new DBBeallitasValtozas();
                dbbv.EszkozId = DBDevice.Id;
                dbbv.EsemenyDatumIdo = blp.DTDatumIdo;
                dbbv.BeallitasVerzio = version;
                dbbv.AdatString = debugLp.UzenetString;

                BeallitasValtozasRepository bvRepo = new BeallitasValtozasRepository(new RepositoryInfo(dm));
                bvRepo.BeallitasValtozasRegisztracio(dbbv);

                // A version of 0xFFFE marks a parameter dump: all parameters, including
                // SZENZOR_AKTIV, are written to the device's settings.
                if (version == 0xFFFE) //paraméterek
                {
                    TalsaTixWeatherStationNagyNodeParameters p = new TalsaTixWeatherStationNagyNodeParameters();
                    p.FromBytes(debugLp.Adat);
                    bRepo.BeallitasokSetAll(DBDevice.Id, p);
                    dm.LogInformation(string.Format("Paraméterek: {0}; ", p.SaveToXmlDocument().OuterXml));
                }

                // When the reported version equals the stored settings version, the parameters are
                // saved again without SZENZOR_AKTIV. The two checks are independent, so a 0xFFFE
                // report against a stored 0xFFFE runs both.
                ushort verzio = bRepo.BeallitasokVerzioLekerdezes(DBDevice.Id);
                if (version == verzio)
                {
                    try
                    {
                        TalsaTixWeatherStationNagyNodeParameters p = new TalsaTixWeatherStationNagyNodeParameters();
                        p.FromBytes(debugLp.Adat);
                        p.DictParameters.Remove(TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV.ToString());
                        bRepo.BeallitasokSetAll(DBDevice.Id, p);
                        dm.LogInformation(string.Format("Paraméterek: {0}; ", p.SaveToXmlDocument().OuterXml));
                        //Finish mellett módosított paraméterek vissza olvasása,
                        //   de a szenzoraktiv értékét nem olvajuk vissza, hogy ne szálljon el a szenzoraktiv érték váltásra várva.
                        bRepo.BeallitasokVerzioModositas(DBDevice.Id, verzio);
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged and swallowed, so the remaining entries of the
                        // file are still processed.
                        dm.LogException(ex, "PARAMS_CHANGED", "");
                    }
                }
            }
            return nLogId;
        }


        /// <summary>
        /// Értesítések generálása és regisztrálása az adatbázisba.
        /// </summary>
        /// <param name="blp"></param>
        /// <param name="dm"></param>
        /// <param name="DBDevice"></param>
        /// <param name="ppc"></param>
        /// <param name="hibaItemList"></param>
        private static void _ertesitesRegisztracio(BaseLogPacket blp, DM dm, DBDevice DBDevice, ParametersPC ppc, HibaItemList hibaItemList)
        {
            // Raises paired start and end notifications for the station and sensor-error events,
            // each gated by its alarm setting in ParametersPC. The start event's IsGenerated flag
            // acts as a latch: a start is stored only if not already raised, an end only if a
            // start was raised, and the end clears the flag. For example, ALLOMASRAJOTT,
            // ALLOMASRAJOTT, ALLOMASRAJONNAN yields one start and one end. Any other log type does
            // nothing.
            ErtesitesRepository eRepo = new ErtesitesRepository(new RepositoryInfo(dm));
            switch (blp.LogTipus)
            {
                case (byte)LogType.Naplo.INFO_ALLOMASRAJOTT:
                    {
                        if (ppc.IsAllomasDolesRiasztas)
                        {
                            if (!hibaItemList[ErrorType.LOGNET_ALLOMASRAJOTT_ID].IsGenerated)
                            {
                                string ertUzenet = LogType.GetErtesitesUzenet(ErrorType.LOGNET_ALLOMASRAJOTT_ID,
                                        DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                // The notification is stored with the entry's time and empty
                                // strings; the built text, stamped with the server's current time,
                                // goes only to the information log.
                                eRepo.ErtesitesRegisztracio(DBDevice.Id, ErrorType.LOGNET_ALLOMASRAJOTT_ID, blp.DTDatumIdo, "", "");
                                hibaItemList[ErrorType.LOGNET_ALLOMASRAJOTT_ID].IsGenerated = true;
                                dm.LogInformation(ertUzenet);
                            }
                        }
                    }
                    break;
                case (byte)LogType.Naplo.INFO_ALLOMASRAJONNAN:
                    {
                        if (ppc.IsAllomasDolesRiasztas)
                        {
                            // The end event reads and clears the start event's flag, since that
                            // one flag tracks whether the condition is open.
                            if (hibaItemList[ErrorType.LOGNET_ALLOMASRAJOTT_ID].IsGenerated)
                            {
                                string ertUzenet = LogType.GetErtesitesUzenet(ErrorType.LOGNET_ALLOMASRAJONNAN_ID,
                                   DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                eRepo.ErtesitesRegisztracio(DBDevice.Id, ErrorType.LOGNET_ALLOMASRAJONNAN_ID, blp.DTDatumIdo, "", "");
                                hibaItemList[ErrorType.LOGNET_ALLOMASRAJOTT_ID].IsGenerated = false;
                                dm.LogInformation(ertUzenet);
                            }
                        }
                    }
                    break;
                case (byte)LogType.Naplo.INFO_SZENZORHIBA:
                    {
                        if (ppc.IsSzenzorHibaRiasztas)
                        {
                            if (!hibaItemList[ErrorType.SZENZOR_SZENZORHIBA_ID].IsGenerated)
                            {
                                string ertUzenet = LogType.GetErtesitesUzenet(ErrorType.SZENZOR_SZENZORHIBA_ID,
                                        DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                eRepo.ErtesitesRegisztracio(DBDevice.Id, ErrorType.SZENZOR_SZENZORHIBA_ID, blp.DTDatumIdo, "", "");
                                hibaItemList[ErrorType.SZENZOR_SZENZORHIBA_ID].IsGenerated = true;
                                dm.LogInformation(ertUzenet);
                            }
                        }
                    }
                    break;
                case (byte)LogType.Naplo.INFO_SZENZORHIBA_VEGE:
                    {
                        if (ppc.IsSzenzorHibaRiasztas)
                        {
                            if (hibaItemList[ErrorType.SZENZOR_SZENZORHIBA_ID].IsGenerated)
                            {
                                string ertUzenet = LogType.GetErtesitesUzenet(ErrorType.SZENZOR_SZENZORHIBAVEGE_ID,
                                       DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                eRepo.ErtesitesRegisztracio(DBDevice.Id, ErrorType.SZENZOR_SZENZORHIBAVEGE_ID, blp.DTDatumIdo, "", "");
                                hibaItemList[ErrorType.SZENZOR_SZENZORHIBA_ID].IsGenerated = false;
                                dm.LogInformation(ertUzenet);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
