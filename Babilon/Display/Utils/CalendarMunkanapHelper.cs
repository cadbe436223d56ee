using System;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Utils
{
    /// <summary>
    /// Work-day calendar of the calendar window: ODKalendar holds the days stored in the database
    /// (those that differ from the plain Monday-Friday rule).
    /// </summary>
    public static class CalendarMunkanapHelper
    {
        public static ObservableDictionary<DateTime, DBKalendar> ODKalendar = new ObservableDictionary<DateTime, DBKalendar>();

        /// <summary>
        /// A day is a work day as stored, else Monday to Friday.
        /// </summary>
        public static bool IsMunkanap(DateTime datum)
        {
            if (ODKalendar != null && ODKalendar.ContainsKey(datum.Date))
                return ODKalendar[datum.Date].IsMunkanap;
            return datum.DayOfWeek != DayOfWeek.Saturday && datum.DayOfWeek != DayOfWeek.Sunday;
        }

        /// <summary>
        /// Toggles the day between work day and day off and gives back its entry to save; null
        /// while the calendar is not loaded.
        /// </summary>
        public static DBKalendar ChangeCalendarMunkanap(DateTime datum)
        {
            if (ODKalendar == null) return null;
            DateTime nap = datum.Date;
            bool isMunkanap = !IsMunkanap(nap);
            if (!ODKalendar.ContainsKey(nap))
                ODKalendar.Add(nap, new DBKalendar() { Datum = nap });
            ODKalendar[nap].IsMunkanap = isMunkanap;
            ODKalendar[nap].DatumIdo = DateTime.Now;
            return ODKalendar[nap];
        }
    }
}
