/*
 * Finds camera image folders and files on disk. A device folder is a subfolder of the camera
 * folder whose name, up to the first underscore, equals the device Id. Inside it, images are laid
 * out as a yyyyMMdd day folder, then a two-digit hour folder, then a file named
 * yyyy-MM-dd-HH-mm-ss.jpg. The search methods build these paths from a time and probe with
 * File.Exists. They return an empty string when nothing matches.
 */
using System;
using System.IO;

namespace TalsaTix.DatabaseManager.Entities
{
    public static class KameraKepKereses
    {
        /// <summary>
        /// Returns the first matching subfolder in the order Directory.GetDirectories gives them,
        /// or "" when none matches.
        /// </summary>
        public static string GetEszkozMappa(string kameraMappa, uint eszkozId)
        {
            string[] directories = Directory.GetDirectories(kameraMappa);

            string result = "";

            foreach (var item in directories)
            {
                DirectoryInfo di = new DirectoryInfo(item);

                string DirName = di.Name;

                string[] DirNameParts = DirName.Split('_');

                if (DirNameParts.Length > 0)
                {
                    // Only an exact match of the part before the first underscore counts: for Id
                    // 12, "12_x" and "12" match, but "120_x" does not.
                    if (DirNameParts[0] == eszkozId.ToString())
                    {
                        result = item;
                        break;
                    }
                }
            }

            return result;
        }

        public static string GetEszkozMappa(string kameraMappa, DBDevice eszkoz,string ip)
        {
            string[] directories = Directory.GetDirectories(kameraMappa);

            string result = "";

            foreach (var item in directories)
            {
                DirectoryInfo di = new DirectoryInfo(item);

                string DirName = di.Name;

                string[] DirNameParts = DirName.Split('_');

                if (DirNameParts.Length > 0)
                {
                    if (DirNameParts[0] == eszkoz.Id.ToString())
                    {
                        result = item;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                // When no folder exists, returns the path a new one would have, "Id_ip_Nev",
                // without creating it.
                result = Path.Combine(kameraMappa, string.Format("{0}_{1}_{2}", eszkoz.Id, ip, eszkoz.Nev));
            }

            return result;
        }

        public static string GetEszkozMappa(string kameraMappa, DBDevice eszkoz)
        {
            string[] directories = Directory.GetDirectories(kameraMappa);

            string result = "";

            foreach (var item in directories)
            {
                DirectoryInfo di = new DirectoryInfo(item);

                string DirName = di.Name;

                string[] DirNameParts = DirName.Split('_');

                if (DirNameParts.Length > 0)
                {
                    if (DirNameParts[0] == eszkoz.Id.ToString())
                    {
                        result = item;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                // Same fallback as the overload above, but the name is just "Id_Nev".
                result = Path.Combine(kameraMappa, string.Format("{0}_{1}", eszkoz.Id, eszkoz.Nev));
            }

            return result;
        }

        /// <summary>
        /// Probes one-second steps outward from the event time, alternating later and earlier. For
        /// interval 2 the probes are T, T+1, T-1 and T+2, so the search reaches interval seconds
        /// later but only interval-1 seconds earlier. If interval is zero or less, nothing is
        /// probed. On no match it returns "" and dt stays DateTime.MinValue.
        /// </summary>
        public static string Keres(DBTranzakcioEsemeny item, string mappa, int interval, out DateTime dt)
        {
            dt = DateTime.MinValue;
            DateTime KeresDatumIdo = item.DatumIdo;
            DateTime KeresDatumIdoPozitiv = KeresDatumIdo;
            DateTime KeresDatumIdoNegativ = KeresDatumIdo;


            bool Toggle = true;

            string result = "";

            for (int i = 0; i < (interval * 2); i++)
            {
                string KepFile = string.Format("{0}.jpg", KeresDatumIdo.ToString("yyyy-MM-dd-HH-mm-ss"));
                string tempFileName = mappa;
                // The day and hour folders are taken from each probe time, so a probe that crosses
                // an hour or midnight looks in the neighbouring folder.
                tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Date.ToString("yyyyMMdd"));
                tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Hour.ToString("00"));
                tempFileName = Path.Combine(tempFileName, KepFile);

                if (File.Exists(tempFileName))
                {
                    dt = KeresDatumIdo;
                    result = tempFileName;
                    break;
                }

                //Hozzáadjuk vagy kivonjuk változó időt.
                if (Toggle) { KeresDatumIdoPozitiv = KeresDatumIdoPozitiv.AddSeconds(1.0); KeresDatumIdo = KeresDatumIdoPozitiv; }
                else { KeresDatumIdoNegativ = KeresDatumIdoNegativ.AddSeconds(-1.0); KeresDatumIdo = KeresDatumIdoNegativ; }
                // Flipping after every probe is what makes the later and earlier directions
                // alternate.
                Toggle = !Toggle;
            }

            return result;
        }

        /// <summary>
        /// Checks only the exact second given, with no neighbouring times.
        /// </summary>
        public static string KeresIdoAlapjan(string mappa, DateTime dt)
        {
            DateTime KeresDatumIdo = dt;

            string result = "";

                string KepFile = string.Format("{0}.jpg", KeresDatumIdo.ToString("yyyy-MM-dd-HH-mm-ss"));
                string tempFileName = mappa;
                tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Date.ToString("yyyyMMdd"));
                tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Hour.ToString("00"));
                tempFileName = Path.Combine(tempFileName, KepFile);

                if (File.Exists(tempFileName))
                {
                    result = tempFileName;
                }

                return result;
        }

        public static string KeresTranzakcioEsemenyAlapjan(DBTranzakcioEsemeny item, string mappa)
        {
            DateTime KeresDatumIdo = item.DatumIdo;

            string result = "";
            // The file name is matched by a pattern: the transaction Id, an underscore, then a run
            // of '?' wildcards.
            string KepFile = string.Format("{0}_???????????????????.jpg", item.Id);
            string tempFileName = mappa;
            tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Date.ToString("yyyyMMdd"));
            tempFileName = Path.Combine(tempFileName, KeresDatumIdo.Hour.ToString("00"));


            if (Directory.Exists(tempFileName))
            {
                // Only the event's own hour folder is searched, and the first file GetFiles
                // returns is taken.
                string[] fajlok = Directory.GetFiles(tempFileName, KepFile);

                string filename = "";
                if (fajlok.Length > 0) filename = fajlok[0];
                if (File.Exists(filename))
                {
                    result = filename;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Expects the yyyyMMdd form used for the day folders: characters 0–3 are the year, 4–5 the
        /// month and 6–7 the day. The time part is midnight, and input shorter than 8 characters
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetDateTimeFromDayString(string yearmonthday)
        {
            string v = yearmonthday.Substring(0, 4);
            string h = yearmonthday.Substring(4, 2);
            string n = yearmonthday.Substring(6, 2);

            return new DateTime(int.Parse(v), int.Parse(h), int.Parse(n));
        }
                

    }

  
}
