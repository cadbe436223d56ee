/*
 * Ten-minute derived-data row that adds the HIBAPC bit field to the shared columns read by the
 * base DataRow constructor. HibaPCHexString turns the set bits of that field into a
 * semicolon-separated list of Hungarian measurement names.
 */
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;


namespace TalsaTix.DatabaseManager.Entities {
    public class DBMeteorologiaSzarmaztatottAdat10Perc : ADBMeteorologiaSzarmaztatottAdat {
        

        /// <summary>
        /// The base constructor still runs, so EszkozNev is empty and every float value is NaN;
        /// HibaPC stays 0.
        /// </summary>
        public DBMeteorologiaSzarmaztatottAdat10Perc() {
        }

        public DBMeteorologiaSzarmaztatottAdat10Perc(DataRow dr) : base(dr) {
            // 0L is the fallback value passed for the column, and a HibaPC of 0 gives an empty
            // name list.
            HibaPC = DataRowValue.GetRowValue(dr, "HIBAPC", 0L);
        }

        /// <summary>
        /// Bitmezős kód, mely mutatja milyen hiány volt a mérések között.
        /// </summary>
        public long HibaPC { get; set; }

        /// <summary>
        /// A HibaPC alapján a hiányos mérések neveit adja vissza, pontosvesszővel elválasztva.
        /// </summary>
        public string HibaPCHexString {
            get {
                if (HibaPC == 0) return "";
                var sb = new MyStringBuilder();
                string separator = ";";
                // Only bits 0x0001 to 0x0800 are checked, lowest first, so names come out in bit
                // order. For example, HibaPC 0x0005 gives "Hőmérséklet;Szélirány".
                if ((HibaPC & 0x0001) > 0) sb.AppendFormat("Hőmérséklet{0}", separator);
                if ((HibaPC & 0x0002) > 0) sb.AppendFormat("Csapadék{0}", separator);
                if ((HibaPC & 0x0004) > 0) sb.AppendFormat("Szélirány{0}", separator);
                if ((HibaPC & 0x0008) > 0) sb.AppendFormat("Széllökés{0}", separator);
                if ((HibaPC & 0x0010) > 0) sb.AppendFormat("Szélerősség{0}", separator);
                if ((HibaPC & 0x0020) > 0) sb.AppendFormat("Páratartalom{0}", separator);
                if ((HibaPC & 0x0040) > 0) sb.AppendFormat("Besugárzás{0}", separator);
                if ((HibaPC & 0x0080) > 0) sb.AppendFormat("Talajhőmérséklet{0}", separator);
                if ((HibaPC & 0x0100) > 0) sb.AppendFormat("Talajnedvesség1{0}", separator);
                if ((HibaPC & 0x0200) > 0) sb.AppendFormat("Talajnedvesség2{0}", separator);
                if ((HibaPC & 0x0400) > 0) sb.AppendFormat("Talajnedvesség3{0}", separator);
                if ((HibaPC & 0x0800) > 0) sb.AppendFormat("Levélnedvesség{0}", separator);
                string tmp = sb.ToString();
                // Every name was appended with a trailing separator, so the last one is cut off;
                // if only higher bits were set, the empty string is returned as is.
                if (!string.IsNullOrEmpty(tmp)) tmp = tmp.Remove(tmp.Length - 1, 1);
                return tmp;
            }
        }
    }
}
