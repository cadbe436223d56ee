/*
 * Holds one user's login session: login and logout times, their display strings, an online flag
 * and the session length. The time setters keep the strings and IsOnline in step, while
 * RefreshBenttartozkodasiIdo must be called to fill IsOnlineString and the duration fields.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBFelhasznaloBejelentkezes : EntityBase
    {
        private DateTime _dtBejelentkezes;
        private DateTime _dtKijelentkezes;

        public DBFelhasznaloBejelentkezes()
        {
            Felhasznalo = new DBFelhasznalo();

            DTBejelentkezes = DateTime.MinValue;
            DTKijelentkezes = DateTime.MinValue;

            Idotartam = new TimeSpan();
            IdotartamString = "";
            IsOnlineString = "";
        }

        public int Id { get; set; }
        public DBFelhasznalo Felhasznalo { get; set; }
        /// <summary>
        /// DateTime.MinValue stands for an unset time and gives an empty string. IsOnline is true
        /// only while login is later than logout, so a login with no logout yet counts as online.
        /// </summary>
        public DateTime DTBejelentkezes
        {
            get { return _dtBejelentkezes; }
            set
            {
                if (value == DateTime.MinValue)
                    DTBejelentkezesString = "";
                else
                    DTBejelentkezesString = value.ToString("yyyy.MM.dd HH:mm:ss");

                _dtBejelentkezes = value;

                if (_dtBejelentkezes > _dtKijelentkezes)
                    IsOnline = true;
                else
                    IsOnline = false;
            }
        }
        public string DTBejelentkezesString { get; set; }
        
        public DateTime DTKijelentkezes
        {
            get { return _dtKijelentkezes; }
            set
            {
                if (value == DateTime.MinValue)
                    DTKijelentkezesString = "";
                else
                    DTKijelentkezesString = value.ToString("yyyy.MM.dd HH:mm:ss");

                _dtKijelentkezes = value;

                if (DTBejelentkezes > _dtKijelentkezes)
                    IsOnline = true;
                else
                    IsOnline = false;
            }
        }
        public string DTKijelentkezesString { get; set; }

        public bool IsOnline { get; set; }
        public string IsOnlineString { get; set; }

        public TimeSpan Idotartam { get; set; }
        public string IdotartamString { get; set; }

        /// <summary>
        /// True only for a finished session: both times set and logout strictly after login.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (DTBejelentkezes != DateTime.MinValue && 
                    DTKijelentkezes != DateTime.MinValue && 
                    DTKijelentkezes > DTBejelentkezes)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// When login is later than logout the session is open and the duration is cleared;
        /// otherwise the duration is logout minus login, shown as days.hours:minutes:seconds, so 1
        /// day 2 h 3 min 4 s gives 01.02:03:04. Equal times, two unset ones included, take this
        /// branch with a zero duration.
        /// </summary>
        public void RefreshBenttartozkodasiIdo()
        {
            if (DTBejelentkezes > DTKijelentkezes)
            {
                IsOnline = true;
                IsOnlineString = "Igen";

                Idotartam = new TimeSpan();
                IdotartamString = "";
            }
            else
            {
                IsOnline = false;
                IsOnlineString = "Nem";

                Idotartam = DTKijelentkezes - DTBejelentkezes;
                IdotartamString = string.Format("{0:00}.{1:00}:{2:00}:{3:00}", Idotartam.Days, Idotartam.Hours, Idotartam.Minutes, Idotartam.Seconds);
            }
        }
    }
}
