/*
 * This file builds a row with two labelled DatePicker controls in code and keeps one
 * FilterDateTime object in step with them. Each Select* method goes through _select, which sets
 * both pickers and then calls RefreshDateTimeFilter. The FilterDateTime instance is created once
 * in the constructor and kept. Each later range is handed to it through Refresh, so anything
 * holding a reference to it keeps reading the same object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Date range picker of the reports: from-date and to-date, whole days (00:00:00 to 23:59:59).
    /// The Select* methods set a range; RefreshDateTimeFilter copies the picked dates into
    /// FilterDateTime, which the report queries read.
    /// </summary>
    public class MyDateTimeSelector : UserControl
    {
        private DatePicker _dpMettol;
        private DatePicker _dpMeddig;

        public MyDateTimeSelector()
        {
            // This line must run before SelectDefault. That call reaches RefreshDateTimeFilter,
            // which would otherwise dereference a null FilterDateTime.
            FilterDateTime = new FilterDateTime();
            _dpMettol = new DatePicker() { Margin = new Thickness(3, 0, 3, 0) };
            _dpMeddig = new DatePicker() { Margin = new Thickness(3, 0, 3, 0) };
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(new Label() { Content = "Mettől:" });
            sp.Children.Add(_dpMettol);
            sp.Children.Add(new Label() { Content = "Meddig:" });
            sp.Children.Add(_dpMeddig);
            Content = sp;
            // The control starts with today selected, so FilterDateTime holds a valid range before
            // any user action.
            SelectDefault();
        }

        public FilterDateTime FilterDateTime { get; private set; }

        public void RefreshDateTimeFilter()
        {
            // An empty from-picker falls back to today.
            DateTime mettol = _dpMettol.SelectedDate ?? DateTime.Today;
            // An empty to-picker falls back to the from-date, which gives a single-day range.
            DateTime meddig = _dpMeddig.SelectedDate ?? mettol;
            FilterDateTime.Refresh(new FilterDateTime(mettol, new TimeSpan(0, 0, 0), meddig, new TimeSpan(23, 59, 59)));
        }

        private void _select(DateTime mettol, DateTime meddig)
        {
            // .Date drops the time of day, so the pickers hold midnight values only. The day span
            // comes from the fixed times in RefreshDateTimeFilter.
            _dpMettol.SelectedDate = mettol.Date;
            _dpMeddig.SelectedDate = meddig.Date;
            RefreshDateTimeFilter();
        }

        public void SelectDefault()
        {
            SelectToday();
        }

        public void SelectToday()
        {
            _select(DateTime.Today, DateTime.Today);
        }

        public void SelectYesterday()
        {
            _select(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
        }

        /// <summary>
        /// The week starts on Monday.
        /// </summary>
        public void SelectThisWeek()
        {
            // DayOfWeek counts Sunday as 0 and Saturday as 6. Adding 6 and taking the result mod 7
            // counts Monday as 0 and Sunday as 6. For example, on a Wednesday (3) the result is
            // (3+6)%7=2, so the code goes back 2 days. On a Sunday (0) it goes back 6 days.
            DateTime hetfo = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            _select(hetfo, hetfo.AddDays(6));
        }

        public void SelectLastWeek()
        {
            // This uses the same Monday offset as SelectThisWeek. The extra -7 steps back to the
            // Monday of the previous week.
            DateTime hetfo = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7) - 7);
            _select(hetfo, hetfo.AddDays(6));
        }

        public void SelectThisMonth()
        {
            DateTime elso = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // The code goes to the first day of the next month and then back one day. This finds
            // the last day of any month length. For December, AddMonths rolls over into January of
            // the next year.
            _select(elso, elso.AddMonths(1).AddDays(-1));
        }
    }
}
