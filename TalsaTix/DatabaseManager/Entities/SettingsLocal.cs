/*
 * Holds the machine-local settings as a dictionary of AParameter objects keyed by each parameter's
 * DBName, seeded with defaults for the card reader's serial port name and speed. Both indexers
 * read and write that same dictionary, and the copy constructor builds a separate dictionary from
 * the Copy results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaTix.Devices;
using System.Windows;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SettingsLocal : EntityBase
    {
        #region konstruktorok
        public SettingsLocal()
        {
            DictParameters = new Dictionary<string, AParameter>();

			// Keys come from SettingsLocalNev names via ToString, which is what lets the enum
			// indexer find them; Add throws if two parameters share a DBName.
			AParameter p = new ParameterString(SettingsLocalNev.KartyaOlvasoSorosPortNev.ToString(), (byte)1, "COM4", "Kártya olvasó soros port név:", "A számítógéphez csatlakoztatott kártya olvasó soros portjának a neve", VisualType.ComboBox, true, 10, new List<string>() ); DictParameters.Add(p.DBName, p);
			p = new ParameterNumber(SettingsLocalNev.KartyaOlvasoSorosPortSebesseg.ToString(), (byte)2, "19200", ParameterType.UInt32, "Kártya olvasó soros porti sebessége", "A számítógéphez csatlakoztatott kártya olvasó soros porti sebessége", VisualType.ComboBox, true, new List<string>() { "300", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" }); DictParameters.Add( p.DBName, p );
        }

        /// <summary>
        /// Verzio is not carried over and stays 0 in the new instance.
        /// </summary>
        public SettingsLocal(SettingsLocal p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in p.DictParameters.Values)
            {
                DictParameters.Add(ap.DBName, ap.Copy());
            }
        }
        #endregion

        public ushort Verzio
        {
            get;
            set;
        }

        public Dictionary<string, AParameter> DictParameters
        {
            get; private set;
        }
        /// <summary>
        /// Getting a missing key throws KeyNotFoundException; setting one adds it or replaces the
        /// existing entry.
        /// </summary>
        public AParameter this[string s]
        {
            get { return DictParameters[s]; }
            set { DictParameters[s] = value; }
        }

        public AParameter this[SettingsLocalNev dbpn]
        {
            get { return DictParameters[dbpn.ToString()]; }
            set { DictParameters[dbpn.ToString()] = value; }
        }

        public string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter p in DictParameters.Values)
            {
                sb.Append(string.Format("P: {0} ", p.ToString()));
            }
            return sb.ToString();
        }
    }
}
