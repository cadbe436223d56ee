/*
 * Draws time intervals as a day-by-hour chart: each row is one calendar day (or, in the
 * SavRow-based views, one entry of a row dictionary), the horizontal axis spans 24 hours across
 * the middle column, and each interval becomes a coloured Border placed by its start time and
 * sized by its length. InitSize fixes the column widths and the pixels-per-hour scale and redraws
 * the hour header, so it has to run before any Init overload that should use new sizes. Every Init
 * overload starts with Clear; the date-based ones then build the day rows and a date-to-row map
 * with _addDates, split intervals that cross midnight into per-day pieces, and add up per-day
 * durations and counts in two dictionaries that _createNapiOsszesites turns into the right-hand
 * summary column and a footer total. Clicks on interval borders, row labels, the canvas and the
 * help button are passed on as the control's own events, and SaveCanvas joins header, body and
 * footer into one PNG.
 */
using TalsaTix.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Babilon.Display.Controls
{
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.WPF.Controls;
    using System.Linq;
    using System.Windows.Input;

    public partial class UCSav : UserControl
    {
        /// <summary>
        /// Per-day total duration, keyed by midnight of the day. Filled one split segment at a time
        /// by _addNapiOsszesites, read by the _createNapiOsszesites variants, emptied by Clear.
        /// Because intervals are split at midnight before being added, no single day's value
        /// reaches 24 hours.
        /// </summary>
        private Dictionary<DateTime, TimeSpan> _napiOsszesites;
        /// <summary>
        /// Per-day count of intervals, keyed by midnight of the start day. A multi-day interval is
        /// counted once, on its first day only; _getSumNapiEsemeny adds the values for the footer.
        /// </summary>
        private Dictionary<DateTime, int> _napiEsemenyekSzama;

        /// <summary>
        /// Fill for the shaded rows of Saturdays and Sundays, used by _addDates and the SavRow row
        /// builders. It is a public static field, so a change affects every instance drawn
        /// afterwards.
        /// </summary>
        public static Color WeekEndColor = Color.FromArgb(255, 212, 223, 255);
        /// <summary>
        /// Pixels per hour on the time axis. InitSize recomputes it as the middle column width
        /// divided by 24, so with the default width of 858 it is 768 / 24 = 32; every x position
        /// and width of an interval border scales with it.
        /// </summary>
        private double HEADER_LABEL_WIDTH = 32;
        private double DATE_LABEL_FONT_SIZE = 15;
        private double COL_1_WIDTH = 40; // 40
        private double COL_2_WIDTH = 768; // 768
        private double COL_3_WIDTH = 50; // 50
        private const double VERTICAL_OFFSET = 0;
        /// <summary>
        /// Height of one day row in pixels. Row i starts at i * 20, borders sit 1 pixel below that
        /// and are 18 tall, so they fit inside the row.
        /// </summary>
        private double SAV_ROW_HEIGHT = 20; // 20

        /// <summary>
        /// Fixed width of the red marker for an invalid connection or login; the transaction
        /// variants use a tenth of an hour's width instead.
        /// </summary>
        private double BORDER_ERVENYTELEN_WIDTH = 10;
        private double BORDER_CORNER_RADIUS = 3;

        /// <summary>
        /// 86400 seconds, used to turn a time of day into a fraction of the middle column in the
        /// SavRow transaction views.
        /// </summary>
        private const double SECONDS_IN_DAY = 24 * 60 * 60;

        /// <summary>
        /// The named elements (canvas, canvasSummary, canvasHours, lNev, lSum, scHeader, bFooter,
        /// scFooter) come from the markup and exist only after InitializeComponent, so it has to
        /// run before anything below touches them.
        /// </summary>
        public UCSav()
        {
            InitializeComponent();

            _napiOsszesites = new Dictionary<DateTime, TimeSpan>();

            _napiEsemenyekSzama = new Dictionary<DateTime, int>();

            // Plain clicks on the canvas become CanvasClickEvent; border clicks set Handled, so
            // they do not reach this handler as well.
            canvas.MouseLeftButtonDown += canvas_MouseLeftButtonDown;

            // Applies the default 858-pixel layout and draws the hour labels, so the control is
            // usable even if the host never calls InitSize.
            InitSize();
        }

        /// <summary>
        /// Forwards the canvas as the sender, not the clicked child element.
        /// </summary>
        void canvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RaiseCanvasClickEvent(sender);
        }

        #region PROPERTIES
        /// <summary>
        /// Dependency property presumably bound in the markup to show or hide the save button;
        /// defaults to hidden.
        /// </summary>
        public bool IsSaveButtonVisible
        {
            get { return (bool)GetValue(IsSaveButtonVisibleProperty); }
            set { SetValue(IsSaveButtonVisibleProperty, value); }
        }

        public bool IsHelpButtonVisible
        {
            get { return (bool)GetValue(IsHelpButtonVisibleProperty); }
            set { SetValue(IsHelpButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Both visibility flags default to false.
        /// </summary>
        public static readonly DependencyProperty IsSaveButtonVisibleProperty = DependencyProperty.Register("IsSaveButtonVisible", typeof(bool), typeof(UCSav), new PropertyMetadata(false));
        public static readonly DependencyProperty IsHelpButtonVisibleProperty = DependencyProperty.Register("IsHelpButtonVisible", typeof(bool), typeof(UCSav), new PropertyMetadata(false));
        /// <summary>
        /// Both layout properties default to 850, but the constructor's InitSize call replaces them
        /// with 858 and 808 straight away.
        /// </summary>
        public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.Register("CanvasWidth", typeof(double), typeof(UCSav), new PropertyMetadata(850d));
        /// <summary>
        /// X position where the daily summary column starts: total width minus the third column,
        /// e.g. 858 - 50 = 808.
        /// </summary>
        public static readonly DependencyProperty NapiOsszesitoOffsetProperty = DependencyProperty.Register("NapiOsszesitoOffset", typeof(double), typeof(UCSav), new PropertyMetadata(850d));
        public double CanvasWidth
        {
            get { return (double)GetValue(CanvasWidthProperty); }
            set { SetValue(CanvasWidthProperty, value); }
        }

        public double NapiOsszesitoOffset
        {
            get { return (double)GetValue(NapiOsszesitoOffsetProperty); }
            set { SetValue(NapiOsszesitoOffsetProperty, value); }
        }

        #endregion

        #region EVENTS

        public delegate void HeaderLabelClickEventHandler(object sender);
        /// <summary>
        /// header label kattintásával kinyílik az új formon a sáv munkaidő vendég tranzakció kilistázása
        /// </summary>
        public event HeaderLabelClickEventHandler HeaderLabelClickEvent;

        /// <summary>
        /// The null check keeps raising safe when no handler is attached; the sender is the clicked
        /// label, whose DataContext carries the row object.
        /// </summary>
        private void RaiseHeaderLabelClickEvent(object sender)
        {
            if (HeaderLabelClickEvent != null)
                HeaderLabelClickEvent(sender);
        }

        /// <summary>
        /// Raised from b_MouseLeftButtonDown; the sender is the clicked Border, whose DataContext
        /// holds whatever the Init method attached (a transaction, or null).
        /// </summary>
        public delegate void BorderClickEventHandler(object sender);
        public event BorderClickEventHandler BorderClickEvent;

        private void RaiseBorderClickEventHandler(object sender)
        {
            if (BorderClickEvent != null)
                BorderClickEvent(sender);
        }

        /// <summary>
        /// Raised both from the constructor's MouseLeftButtonDown subscription and from
        /// canvas_PreviewMouseLeftButtonDown.
        /// </summary>
        public delegate void CanvasClickEventHandler(object sender);
        public event CanvasClickEventHandler CanvasClickEvent;

        private void RaiseCanvasClickEvent(object sender)
        {
            if (CanvasClickEvent != null)
                CanvasClickEvent(sender);
        }

        /// <summary>
        /// Raised by the help button handler with the control itself as sender.
        /// </summary>
        public delegate void HelpEventHandler(object sender);
        public event HelpEventHandler HelpEvent;

        private void RaiseHelpEvent(object sender)
        {
            if (HelpEvent != null)
                HelpEvent(sender);
        }

        #endregion

        #region Base methods

        /// <summary>
        /// Single-width layout: the left date column is fixed at 40 and the summary column at 50,
        /// and the middle gets the rest. For width 858: offset 808, middle 858 - 40 - 50 = 768,
        /// hour width (808 - 40) / 24 = 32.
        /// </summary>
        public void InitSize(double width = 858)
        {
            CanvasWidth = width;
            // The summary column begins 50 pixels from the right edge, matching COL_3_WIDTH below.
            NapiOsszesitoOffset = CanvasWidth - 50;
            COL_1_WIDTH = 40;
            COL_3_WIDTH = 50;
            // Middle column width; since NapiOsszesitoOffset - COL_1_WIDTH equals this value, the
            // hour width below is always this width divided by 24.
            COL_2_WIDTH = CanvasWidth - COL_1_WIDTH - COL_3_WIDTH;
            canvasSummary.Width = COL_3_WIDTH;

            // Pixels per hour; borders drawn afterwards use this value, so content drawn before a
            // resize keeps its old scale until the next Init.
            HEADER_LABEL_WIDTH = (NapiOsszesitoOffset - COL_1_WIDTH) / 24.0;
            DATE_LABEL_FONT_SIZE = 15;
            _initHeaderHours();
        }

        /// <summary>
        /// Three-column layout: the total width is the sum, and the hour width becomes col2Width /
        /// 24. For 60, 720, 60: width 840, offset 780, hour width 720 / 24 = 30.
        /// </summary>
        public void InitSize(double col1Width, double col2Width, double col3Width)
        {
            CanvasWidth = col1Width + col2Width + col3Width;
            NapiOsszesitoOffset = CanvasWidth - col3Width;
            COL_1_WIDTH = col1Width;
            COL_3_WIDTH = col3Width;
            COL_2_WIDTH = col2Width;
            canvasSummary.Width = COL_3_WIDTH;
            // (780 - 60) / 24 = 30 in the example above; the same formula as the single-width
            // overload.
            HEADER_LABEL_WIDTH = (NapiOsszesitoOffset - COL_1_WIDTH) / 24.0;
            DATE_LABEL_FONT_SIZE = 15;
            _initHeaderHours();
        }

        /// <summary>
        /// Resets everything an Init method draws or accumulates, so repeated Init calls do not
        /// stack rows or carry over totals.
        /// </summary>
        public void Clear()
        {
            canvasSummary.Children.Clear();
            // Keeps the canvas's first child and removes everything after it; this needs at least
            // that first child to be present, since a count of -1 is not accepted.
            canvas.Children.RemoveRange(1, canvas.Children.Count - 1);
            _napiOsszesites.Clear();
            _napiEsemenyekSzama.Clear();
            // Empty header and footer text until an Init method fills them; lSum's font size is
            // not reset here.
            SetName("");
            SetSum("");
        }

        /// <summary>
        /// Clears the header.
        /// </summary>
        public void ClearHeader()
        {
            // Removes the hour labels; used by InitSavMunkaido, whose horizontal axis is a share
            // of the longest duration rather than a time of day.
            canvasHours.Children.Clear();
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="title">The title.</param>
        public void SetName(string title)
        {
            lNev.Content = title;
        }

        /// <summary>
        /// Sets the sum.
        /// </summary>
        /// <param name="title">The title.</param>
        public void SetSum(string title)
        {
            lSum.Content = title;
        }

        /// <summary>
        /// Inits the header hours.
        /// </summary>
        private void _initHeaderHours()
        {
            // Draws 25 labels, 0 through 24, so both ends of the day are marked.
            canvasHours.Children.Clear();
            for (int i = 0; i < 25; i++)
            {
                Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
                l.Content = i.ToString();

                // Shifts the label left by roughly half its text width so the number sits over its
                // tick: 3 pixels for one digit, 6 for two.
                double offset = 3;
                if (i > 9)
                    offset = 6;
                // Label 12 with the default layout: 12 * 32 + 40 - 6 = 418.
                l.SetValue(Canvas.LeftProperty, i * HEADER_LABEL_WIDTH + COL_1_WIDTH - offset);
                canvasHours.Children.Add(l);
            }
        }

        /// <summary>
        /// Replaces the hour labels with a single label showing the scale maximum at the right end
        /// of the middle column, 15 pixels in from its edge.
        /// </summary>
        private void _initHeaderMaxValue(double maxValue)
        {
            canvasHours.Children.Clear();

            Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
            l.Content = maxValue.ToString("F0");

            l.SetValue(Canvas.LeftProperty, COL_2_WIDTH + COL_1_WIDTH - 15);
            canvasHours.Children.Add(l);
        }

        #endregion

        #region INIT
        /// <summary>
        /// Munkaidő
        /// </summary>
        /// <param name="munkaido"></param>
        public void Init(DBMunkaido munkaido)
        {
            // Clear runs first so an empty list still leaves a blank chart rather than the
            // previous one.
            Clear();

            if (munkaido.ListTranzakcio.Count == 0)
                return;

            // Rows run from the first transaction's start day to the last one's end day, so the
            // list must be in time order; a transaction whose day falls outside that span has no
            // row and the dictionary lookup below throws KeyNotFoundException.
            var dtKezdo = munkaido.ListTranzakcio[0].KezdoDatumIdo;
            var dtVeg = munkaido.ListTranzakcio[munkaido.ListTranzakcio.Count - 1].VegDatumIdo;

            // Midnight of the first day, the starting point for _addDates.
            var temp = new DateTime(dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, 0, 0, 0);

            SetName(String.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", munkaido.Vendeg.Nev, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            // Draws the day rows and returns the date-to-row-index map that every border call
            // below uses.
            var dict = _addDates(temp, dtVeg);

            List<DBTranzakcio> invalidDbTranzakcio = new List<DBTranzakcio>();

            // Each valid transaction adds one to its start day's count and one or more segments to
            // the drawing and the daily totals; transactions that do not end after they start are
            // kept aside and drawn afterwards as red markers.
            foreach (var t in munkaido.ListTranzakcio)
            {
                // An end equal to or before the start, including a missing end, counts as invalid.
                if (t.VegDatumIdo > t.KezdoDatumIdo)
                {
                    _addNapiEsemeny(t.KezdoDatumIdo);

                    // ugyanaz a napja
                    if (t.KezdoDatumIdo.Date == t.VegDatumIdo.Date)
                    {
                        // Single-day interval: one border and one addition to that day's total.
                        _addBorder(t.KezdoDatumIdo, t.VegDatumIdo, dict[t.KezdoDatumIdo.Date]);
                        _addNapiOsszesites(t.KezdoDatumIdo, t.VegDatumIdo);
                    }
                    else // a vége nem egy napra eső
                    {
                        // Cross-midnight interval: draw from the start to 23:59:59 of each day,
                        // jump to the next midnight, and repeat until the end falls on the current
                        // day. Example: 22:00 Monday to 02:00 Wednesday gives 22:00–23:59:59
                        // Monday, 00:00–23:59:59 Tuesday and 00:00–02:00 Wednesday.
                        var dtTemp = t.KezdoDatumIdo;
                        var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        // Each full-day segment stops at 23:59:59, so it contributes one second
                        // less than 24 hours (23:59:59) to the daily total.
                        while (dtLimit < t.VegDatumIdo)
                        {
                            _addBorder(dtTemp, dtLimit, dict[dtTemp.Date]);
                            _addNapiOsszesites(dtTemp, dtLimit);
                            // Rebuilding from year, month and day drops the time, so every segment
                            // after the first starts at midnight.
                            dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                            dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        }

                        // The closing segment runs from the last midnight to the real end time.
                        _addBorder(dtTemp, t.VegDatumIdo, dict[dtTemp.Date]);
                        _addNapiOsszesites(dtTemp, t.VegDatumIdo);
                    }
                }
                else
                {
                    invalidDbTranzakcio.Add(t);
                }
            }

            // az sqlben válogatni kellett, azért van itt 
            foreach (var t in invalidDbTranzakcio)
            {
                // Invalid markers are added after all valid borders, so they are drawn on top of
                // them; each is placed at its start time in the start day's row.
                _addBorderErvenytelenTranzakcio(t, dict[t.KezdoDatumIdo.Date]);
            }

            // Writes the per-day totals into the summary column and returns their sum for the
            // footer.
            var tempSum = _createNapiOsszesites(dict, "Tranzakciók");
            // TotalHours cast to int gives whole hours, so 27h 15m prints as 27 óra : 15 perc
            // rather than wrapping at 24.
            SetSum(string.Format("Tranzakciók száma: {0}  -  Benttartózkodási idő: {1}", _getSumNapiEsemeny(), string.Format("{0} óra : {1} perc", (int)(tempSum.TotalHours), tempSum.Minutes)));
        }

        /// <summary>
        /// Same drawing as the DBMunkaido overload, but the rows come from the filter's date range
        /// instead of the data, and each border gets its transaction as DataContext so
        /// BorderClickEvent handlers can reach it.
        /// </summary>
        public void InitTranzakcio(List<DBTranzakcio> list, FilterDateTime fdt)
        {
            Clear();

            if (list.Count == 0)
                return;

            // The row span is the filter range, so days without transactions still get an empty
            // row.
            var dtKezdo = fdt.MettolDatum;
            var dtVeg = fdt.MeddigDatum;

            // Date keeps the day and drops the time, the same as building midnight by hand in the
            // other overloads.
            var temp = dtKezdo.Date;

            SetName(string.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", list[0].Kartya.Vendeg.Nev, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            var dict = _addDates(temp, dtVeg);

            List<DBTranzakcio> invalidDbTranzakcio = new List<DBTranzakcio>();

            foreach (var t in list)
            {
                // A valid transaction that began before the filter start is clipped to the filter
                // start so it is drawn from the first row. This writes to the transaction object
                // itself, so the caller's list sees the clipped start afterwards.
                if (t.KezdoDatumIdo < fdt.MettolDatumIdo && t.IsValid)
                    t.KezdoDatumIdo = fdt.MettolDatumIdo;

                // Transactions are drawn only if they start at or after the filter start and end
                // no later than the filter end's day; others are dropped silently, neither drawn
                // nor counted.
                if (t.KezdoDatumIdo >= fdt.MettolDatumIdo && t.VegDatumIdo.Date <= fdt.MeddigDatumIdo)
                {
                    // Only transactions already inside the filter reach the invalid list, so their
                    // start day has a row.
                    if (t.VegDatumIdo > t.KezdoDatumIdo)
                    {
                        _addNapiEsemeny(t.KezdoDatumIdo);

                        // ugyanaz a napja
                        if (t.KezdoDatumIdo.Date == t.VegDatumIdo.Date)
                        {
                            var b = _addBorder(t.KezdoDatumIdo, t.VegDatumIdo, dict[t.KezdoDatumIdo.Date]);
                            // The transaction becomes the border's DataContext; it is the object
                            // BorderClickEvent subscribers get through the sender.
                            b.DataContext = t;
                            _addNapiOsszesites(t.KezdoDatumIdo, t.VegDatumIdo);
                        }
                        else // a vége nem egy napra eső
                        {
                            var dtTemp = t.KezdoDatumIdo;
                            var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                            while (dtLimit < t.VegDatumIdo)
                            {
                                var b = _addBorder(dtTemp, dtLimit, dict[dtTemp.Date]);
                                b.DataContext = t;
                                _addNapiOsszesites(dtTemp, dtLimit);
                                dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                                dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                            }

                            var b2 = _addBorder(dtTemp, t.VegDatumIdo, dict[dtTemp.Date]);
                            b2.DataContext = t;
                            _addNapiOsszesites(dtTemp, t.VegDatumIdo);
                        }
                    }
                    else
                    {
                        invalidDbTranzakcio.Add(t);
                    }
                }

            }

            // az sqlben válogatni kellett, azért van itt 
            foreach (var t in invalidDbTranzakcio)
            {
                // Same red markers as the DBMunkaido overload, drawn after the valid borders.
                _addBorderErvenytelenTranzakcio(t, dict[t.KezdoDatumIdo.Date]);
            }

            // Footer total is the sum of the clipped, drawn segments only.
            var tempSum = _createNapiOsszesites(dict, "Tranzakciók");
            SetSum(string.Format("Tranzakciók száma: {0}  -  Benttartózkodási idő: {1}", _getSumNapiEsemeny(), string.Format("{0} óra : {1} perc", (int)(tempSum.TotalHours), tempSum.Minutes)));
        }

        /// <summary>
        /// Vendégre szűrt jogcím szerinti tranzakciólista autóval megkölönböztetve
        /// </summary>
        /// <param name="list"></param>
        public void InitMozgasJogcim(List<DBTranzakcio> list)
        {
            // Like the DBMunkaido overload, the row span comes from the first start and the last
            // end, so the list must be in time order.
            Clear();

            if (list.Count == 0)
                return;

            // The guest name in the title is taken from the first transaction's card.
            var dtKezdo = list[0].KezdoDatumIdo;
            var dtVeg = list[list.Count - 1].VegDatumIdo;

            var temp = new DateTime(dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, 0, 0, 0);

            SetName(string.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", list[0].Kartya.Vendeg.Nev, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            var dict = _addDates(temp, dtVeg);

            List<DBTranzakcio> invalidDbTranzakcio = new List<DBTranzakcio>();

            foreach (var t in list)
            {
                if (t.VegDatumIdo > t.KezdoDatumIdo)
                {
                    _addNapiEsemeny(t.KezdoDatumIdo);

                    // ugyanaz a napja
                    if (t.KezdoDatumIdo.Date == t.VegDatumIdo.Date)
                    {
                        // State 4 is marked as a car movement; those intervals go through
                        // _addVirtualisBorder, which adds the exit reason to the tooltip, while
                        // the rest get a plain border with the transaction as DataContext. Both
                        // use the reason's brush and both count towards the totals.
                        if (t.TranzakcioAllapot == 4)// 4 = gépkocsi
                        {
                            // The transaction is passed as DataContext, so clicks on car intervals
                            // also reach BorderClickEvent with the data attached.
                            _addVirtualisBorder(t, t.KezdoDatumIdo, t.VegDatumIdo, dict[t.KezdoDatumIdo.Date], t.MozgasJogcimBrush, t.KilepesMozgasJogcimNev);
                        }
                        else
                        {
                            // Passing the brush overrides the default green, so each reason keeps
                            // its own colour.
                            var b = _addBorder(t.KezdoDatumIdo, t.VegDatumIdo, dict[t.KezdoDatumIdo.Date], t.MozgasJogcimBrush, t);
                        } 
                        _addNapiOsszesites(t.KezdoDatumIdo, t.VegDatumIdo);
                    }
                    else // a vége nem egy napra eső
                    {
                        var dtTemp = t.KezdoDatumIdo;
                        var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        while (dtLimit < t.VegDatumIdo)
                        {
                            if (t.TranzakcioAllapot == 4)
                            {
                                _addVirtualisBorder(t, dtTemp, dtLimit, dict[dtTemp.Date], t.MozgasJogcimBrush, t.KilepesMozgasJogcimNev);
                            }
                            else
                            {
                                var b = _addBorder(dtTemp, dtLimit, dict[dtTemp.Date], t.MozgasJogcimBrush, t);
                            }
                            _addNapiOsszesites(dtTemp, dtLimit);
                            dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                            dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        }

                        if (t.TranzakcioAllapot == 4)
                        {
                            _addVirtualisBorder(t, dtTemp, t.VegDatumIdo, dict[dtTemp.Date], t.MozgasJogcimBrush, t.KilepesMozgasJogcimNev);
                        }
                        else
                        {
                            var b2 = _addBorder(dtTemp, t.VegDatumIdo, dict[dtTemp.Date], t.MozgasJogcimBrush, t);
                        }
                        _addNapiOsszesites(dtTemp, t.VegDatumIdo);
                    }
                }
                else
                {
                    invalidDbTranzakcio.Add(t);
                }
            }

            // az sqlben válogatni kellett, azért van itt 
            foreach (var t in invalidDbTranzakcio)
            {
                // Passing Brushes.Red overrides the RedBrush resource the marker would otherwise
                // look up.
                _addBorderErvenytelenTranzakcio(t, dict[t.KezdoDatumIdo.Date], Brushes.Red);
            }

            var tempSum = _createNapiOsszesites(dict, "Tranzakciók");
            // Footer uses the label Idő rather than Benttartózkodási idő because these intervals
            // are movements, not stays inside.
            SetSum(string.Format("Tranzakciók száma: {0}  -  Idő: {1}", _getSumNapiEsemeny(), string.Format("{0} óra : {1} perc", (int)Math.Floor(tempSum.TotalHours), tempSum.Minutes)));
        }

        /// <summary>
        /// korrigált sáv vendég tranzakció lista display 
        /// </summary>
        /// <param name="s"></param>
        /// <param name="fdt"></param>
        /// <param name="ms"></param>
        public void InitSavVendegTranzakcioKorrigalt(SavKorrigaltMunkaido s, FilterDateTime fdt, DBMunkaidoSablon ms)
        {
            // Draws one row per SavRowKorrigaltMunkaido whose date falls inside the filter, with
            // the recorded transactions and the corrected times stacked in each row, and a footer
            // with both totals and the template name.
            Clear();

            // The title is set before the empty check, so an empty result still shows the guest
            // and the range.
            SetName(String.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", s.Vendeg.Nev, fdt.MettolDatum.Year, fdt.MettolDatum.Month, fdt.MettolDatum.Day, fdt.MeddigDatum.Year, fdt.MeddigDatum.Month, fdt.MeddigDatum.Day));

            // With no rows, the canvas keeps whatever height it had before.
            if (s.DictSavRow.Count == 0)
                return;

            // Height counts every entry in DictSavRow, including those the date filter below
            // skips, so the canvas can be taller than the rows drawn.
            canvas.Height = s.DictSavRow.Count * SAV_ROW_HEIGHT + VERTICAL_OFFSET;

            int i = 0;
            // The row index goes up only for entries that pass the filter, so drawn rows stay
            // packed at the top in the dictionary's order.
            foreach (var dict in s.DictSavRow.Values)
            {
                // Inclusive on both ends: entries dated exactly at the filter start or end are
                // drawn.
                if (dict.Datum >= fdt.MettolDatum && dict.Datum <= fdt.MeddigDatum)
                {
                    _addSavRowVendegTranzakciokKorrigalt(dict, i);
                    i++;
                }
            }

            // Both totals come from the SavKorrigaltMunkaido object itself, not from the rows
            // drawn above.
            var totalDate = s.GetSumIdotartam();
            var sb = new StringBuilder();
            sb.AppendLine(String.Format("Összes idő: {0}", String.Format("{0} óra : {1} perc", (int)Math.Floor(totalDate.TotalHours), totalDate.Minutes)));

            var totalDateKorrigalt = s.GetSumIdotartamKorrigalt();
            sb.AppendLine(String.Format("Korrigált munkaidő: {0} óra : {1} perc a {2} sablon alapján", (int)Math.Floor(totalDateKorrigalt.TotalHours), totalDateKorrigalt.Minutes, ms.Nev));
            SetSum(sb.ToString());
            // The footer has two lines here, hence the smaller font; Clear does not reset it, so
            // later Init calls on the same control keep size 12.
            lSum.FontSize = 12;
        }

        /// <summary>
        /// Draws one row per SavRowMunkaido as bars laid end to end, scaled against the longest
        /// total, so the row with the longest total fills the middle column.
        /// </summary>
        public void InitSavMunkaido(string title, SavMunkaido sm)
        {
            Clear();
            // Hour labels make no sense for a scale relative to the longest duration, so the
            // header is emptied.
            ClearHeader();

            if (sm.DictSavRow.Count == 0)
                return;

            // Here every entry is drawn, so the height matches the row count exactly.
            canvas.Height = sm.DictSavRow.Count * SAV_ROW_HEIGHT + VERTICAL_OFFSET;

            // The longest duration becomes the full width of the middle column; see
            // _addSavItemMunkaidoBorder.
            TimeSpan maxDate = sm.GetMaxIdotartam();
            double maxSeconds = (double)maxDate.TotalSeconds;

            SetName(title);

            int i = 0;
            // Rows are drawn in the dictionary's order with no date filter.
            foreach (var dict in sm.DictSavRow.Values)
            {
                _addSavRowMunkaido(dict, maxSeconds, i);
                i++;
            }
        }

        // sáv
        public void Init(List<DBCsatlakozas> list)
        {
            // Draws device connection periods; a missing time is stored as DateTime.MinValue, so
            // the row span falls back to the other end of the first or last entry.
            Clear();

            if (list.Count == 0)
                return;

            // If the first entry has no connect time, its disconnect time opens the span.
            var dtKezdo = list[0].DTCsatlakozas;
            if (list[0].DTCsatlakozas == DateTime.MinValue)
                dtKezdo = list[0].DTLecsatlakozas;

            // Likewise, a last entry with no disconnect time closes the span at its connect time.
            var dtVeg = list[list.Count - 1].DTLecsatlakozas;
            if (dtVeg == DateTime.MinValue)
                dtVeg = list[list.Count - 1].DTCsatlakozas;

            // If either end is still missing after the fallback, nothing is drawn; Clear has
            // already run, so the chart is blank and the title is not set.
            if (dtKezdo == DateTime.MinValue || dtVeg == DateTime.MinValue)
                return;

            var temp = new DateTime(dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, 0, 0, 0);

            SetName(String.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", list[0].Eszkoz.Nev, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            var dict = _addDates(temp, dtVeg);

            var invalid = new List<DBCsatlakozas>();

            foreach (var t in list)
            {
                // A period is drawn only with a real connect time and a disconnect strictly after
                // it; everything else becomes a red marker.
                if (t.DTLecsatlakozas > t.DTCsatlakozas && t.DTCsatlakozas != DateTime.MinValue)
                {
                    _addNapiEsemeny(t.DTCsatlakozas);

                    // ugyanaz a napja
                    if (t.DTCsatlakozas.Date == t.DTLecsatlakozas.Date)
                    {
                        _addBorderCsatlakozas(t.DTCsatlakozas, t.DTLecsatlakozas, dict[t.DTCsatlakozas.Date]);
                        _addNapiOsszesites(t.DTCsatlakozas, t.DTLecsatlakozas);
                    }
                    else // a vége nem egy napra eső
                    {
                        var dtTemp = t.DTCsatlakozas;
                        var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        while (dtLimit < t.DTLecsatlakozas)
                        {
                            _addBorderCsatlakozas(dtTemp, dtLimit, dict[dtTemp.Date]);
                            _addNapiOsszesites(dtTemp, dtLimit);
                            dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                            dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        }

                        _addBorderCsatlakozas(dtTemp, t.DTLecsatlakozas, dict[dtTemp.Date]);
                        _addNapiOsszesites(dtTemp, t.DTLecsatlakozas);
                    }
                }
                else
                {
                    invalid.Add(t);
                }
            }

            // An invalid entry is marked on its connect day if that day has a row, otherwise on
            // its disconnect day at the disconnect time; if neither day has a row, the entry is
            // skipped instead of throwing.
            foreach (var t in invalid)
            {
                int i = -1;
                var ido = t.DTCsatlakozas;
                // ContainsKey checks instead of the indexer, because an invalid entry's days may
                // lie outside the span.
                if (dict.ContainsKey(t.DTCsatlakozas.Date))
                    i = dict[t.DTCsatlakozas.Date];
                else if (dict.ContainsKey(t.DTLecsatlakozas.Date))
                {
                    i = dict[t.DTLecsatlakozas.Date];
                    ido = t.DTLecsatlakozas;
                }

                // -1 means neither day was found.
                if (i > -1)
                    _addBorderErvenytelen(ido, i, "csatlakozás", "lecsatlakozás");
            }

            // Becsatlakozások is the label put in each day's tooltip count line.
            var tempSum = _createNapiOsszesites(dict, "Becsatlakozások");
            SetSum(String.Format("Csatlakozások száma: {0}  -  Benttartózkodási idő: {1}", _getSumNapiEsemeny(), String.Format("{0} óra : {1} perc", (int)Math.Floor(tempSum.TotalHours), tempSum.Minutes)));
        }

        // irodai
        public void Init(List<DBFelhasznaloBejelentkezes> list)
        {
            // Same logic as the connection overload, applied to user login and logout times; a
            // missing time is DateTime.MinValue, and both the span fallback and the invalid-marker
            // placement follow the same rules.
            Clear();

            if (list.Count == 0)
                return;

            // Falls back to the logout time when the first login is missing.
            var dtKezdo = list[0].DTBejelentkezes;
            if (list[0].DTBejelentkezes == DateTime.MinValue)
                dtKezdo = list[0].DTKijelentkezes;

            var dtVeg = list[list.Count - 1].DTKijelentkezes;
            if (dtVeg == DateTime.MinValue)
                dtVeg = list[list.Count - 1].DTBejelentkezes;

            if (dtKezdo == DateTime.MinValue || dtVeg == DateTime.MinValue)
                return;

            var temp = new DateTime(dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, 0, 0, 0);

            SetName(string.Format("{0}  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", list[0].Felhasznalo.Nev, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            var dict = _addDates(temp, dtVeg);

            var invalid = new List<DBFelhasznaloBejelentkezes>();

            foreach (var t in list)
            {
                // Needs a real login and a logout after it; otherwise the entry becomes a red
                // marker.
                if (t.DTKijelentkezes > t.DTBejelentkezes && t.DTBejelentkezes != DateTime.MinValue)
                {
                    _addNapiEsemeny(t.DTBejelentkezes);

                    // ugyanaz a napja
                    if (t.DTBejelentkezes.Date == t.DTKijelentkezes.Date)
                    {
                        _addBorderBejelentkezes(t.DTBejelentkezes, t.DTKijelentkezes, dict[t.DTBejelentkezes.Date]);
                        _addNapiOsszesites(t.DTBejelentkezes, t.DTKijelentkezes);
                    }
                    else // a vége nem egy napra eső
                    {
                        var dtTemp = t.DTBejelentkezes;
                        var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        while (dtLimit < t.DTKijelentkezes)
                        {
                            _addBorderBejelentkezes(dtTemp, dtLimit, dict[dtTemp.Date]);
                            _addNapiOsszesites(dtTemp, dtLimit);
                            dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                            dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        }

                        _addBorderBejelentkezes(dtTemp, t.DTKijelentkezes, dict[dtTemp.Date]);
                        _addNapiOsszesites(dtTemp, t.DTKijelentkezes);
                    }
                }
                else
                {
                    invalid.Add(t);
                }
            }

            // Same placement as for connections: login day first, then logout day, skipped if
            // neither has a row.
            foreach (var t in invalid)
            {
                int i = -1;
                var ido = t.DTBejelentkezes;
                if (dict.ContainsKey(t.DTBejelentkezes.Date))
                    i = dict[t.DTBejelentkezes.Date];
                else if (dict.ContainsKey(t.DTKijelentkezes.Date))
                {
                    i = dict[t.DTKijelentkezes.Date];
                    ido = t.DTKijelentkezes;
                }

                if (i > -1)
                    _addBorderErvenytelen(ido, i, "bejelentkezés", "kijelentkezés");
            }

            var tempSum = _createNapiOsszesites(dict, "Bejelentkezések");
            SetSum(String.Format("Bejelentkezések száma: {0}  -  Benttartózkodási idő: {1}", _getSumNapiEsemeny(), String.Format("{0} óra : {1} perc", (int)Math.Floor(tempSum.TotalHours), tempSum.Minutes)));
        }

        /// <summary>
        /// Generic variant for SavItem intervals with caller-supplied title and footer words;
        /// intervals that do not end after they start are skipped without any marker.
        /// </summary>
        public void Init(List<SavItem> list, string header, string footer)
        {
            Clear();

            if (list.Count == 0)
                return;

            var dtKezdo = list[0].DatumIdoKezdo;
            var dtVeg = list[list.Count - 1].DatumIdoVeg;

            // Either bound left at MinValue stops drawing after Clear, leaving the chart empty and
            // untitled.
            if (dtKezdo == DateTime.MinValue || dtVeg == DateTime.MinValue)
                return;

            var temp = new DateTime(dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, 0, 0, 0);

            SetName(string.Format("{0}:  {1:0000}.{2:00}.{3:00} - {4:0000}.{5:00}.{6:00}", header, dtKezdo.Year, dtKezdo.Month, dtKezdo.Day, dtVeg.Year, dtVeg.Month, dtVeg.Day));

            var dict = _addDates(temp, dtVeg);

            foreach (var t in list)
            {
                // The empty else below means invalid items are neither drawn nor counted.
                if (t.DatumIdoVeg > t.DatumIdoKezdo)
                {
                    _addNapiEsemeny(t.DatumIdoKezdo);

                    // ugyanaz a napja
                    if (t.DatumIdoKezdo.Date == t.DatumIdoVeg.Date)
                    {
                        _addBorderSavItem(t.DatumIdoKezdo, t.DatumIdoVeg, dict[t.DatumIdoKezdo.Date]);
                        _addNapiOsszesites(t.DatumIdoKezdo, t.DatumIdoVeg);
                    }
                    else // a vége nem egy napra eső
                    {
                        var dtTemp = t.DatumIdoKezdo;
                        var dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        while (dtLimit < t.DatumIdoVeg)
                        {
                            _addBorderSavItem(dtTemp, dtLimit, dict[dtTemp.Date]);
                            _addNapiOsszesites(dtTemp, dtLimit);
                            dtTemp = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day).AddDays(1);
                            dtLimit = new DateTime(dtTemp.Year, dtTemp.Month, dtTemp.Day, 23, 59, 59);
                        }

                        _addBorderSavItem(dtTemp, t.DatumIdoVeg, dict[dtTemp.Date]);
                        _addNapiOsszesites(dtTemp, t.DatumIdoVeg);
                    }
                }
                else
                {
                }
            }

            // The message already carries the header text, so the tooltip line reads as "<header>
            // változások száma: n".
            var tempSum = _createNapiOsszesitesSavItem(dict, String.Format("{0} változások száma", header));
            SetSum(String.Format("{0} változások száma: {1}  -  {2} {3}", header, _getSumNapiEsemeny(), String.Format("{0} óra : {1} percet", (int)Math.Floor(tempSum.TotalHours), tempSum.Minutes), footer));
        }

        #endregion

        #region CANVAS SAVE
        /// <summary>
        /// Saves the canvas.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="dpi">The dpi.</param>
        /// 
        public void SaveCanvas(string filename, int dpi = 96)
        {
            // Header and footer are rendered at their laid-out size (ActualWidth, ActualHeight);
            // the body uses the canvas's Width and Height set by the Init methods, so rows
            // scrolled out of view are captured as well. The casts to int cut off fractional
            // pixels.
            var bmp = new RenderTargetBitmap((int)scHeader.ActualWidth, (int)scHeader.ActualHeight, dpi, dpi, PixelFormats.Pbgra32);
            bmp.Render(scHeader);

            // The Init methods set canvas.Height; its Width has to be set as well, because the
            // cast needs a real number.
            var bmp2 = new RenderTargetBitmap((int)canvas.Width, (int)canvas.Height, dpi, dpi, PixelFormats.Pbgra32);
            bmp2.Render(canvas);

            var bmp3 = new RenderTargetBitmap((int)bFooter.ActualWidth, (int)bFooter.ActualHeight, dpi, dpi, PixelFormats.Pbgra32);
            bmp3.Render(bFooter);

            // The three bitmaps go down as header, body, footer, in that order.
            SaveRTBAsPNG(bmp, bmp2, bmp3, filename);
        }

        /// <summary>
        /// Saves the RTB as PNG.
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        /// <param name="bmp2">The BMP2.</param>
        /// <param name="bmp3">The BMP3.</param>
        /// <param name="filename">The filename.</param>
        private void SaveRTBAsPNG(RenderTargetBitmap bmp, RenderTargetBitmap bmp2, RenderTargetBitmap bmp3, string filename)
        {
            // The intermediate PNGs go into the program folder under fixed names, so two saves
            // running at the same time would overwrite each other's files.
            string temp1 = Path.Combine(Program.ProgramPath, "temp1.png");
            string temp2 = Path.Combine(Program.ProgramPath, "temp2.png");
            string temp3 = Path.Combine(Program.ProgramPath, "temp3.png");

            // The finally block deletes the temporary files whether merging succeeds or throws.
            try
            {
                ImageProcessing.SaveRTBAsPNG(bmp, temp1);
                ImageProcessing.SaveRTBAsPNG(bmp2, temp2);
                ImageProcessing.SaveRTBAsPNG(bmp3, temp3);

                // The WPF bitmaps are reloaded from disk as System.Drawing bitmaps because
                // ImageProcessing.MergeTwoImages takes that type.
                System.Drawing.Bitmap nyomtatvany1 = new System.Drawing.Bitmap(temp1);
                System.Drawing.Bitmap nyomtatvany2 = new System.Drawing.Bitmap(temp2);
                System.Drawing.Bitmap nyomtatvany3 = new System.Drawing.Bitmap(temp3);

                // Header and body are merged first, then the footer is added to that result.
                System.Drawing.Bitmap merged1 = ImageProcessing.MergeTwoImages(nyomtatvany1, nyomtatvany2);
                System.Drawing.Bitmap merged2 = ImageProcessing.MergeTwoImages(merged1, nyomtatvany3);

                // Saved with the format System.Drawing picks for the file name; the dialog in Save
                // offers only .png.
                merged2.Save(filename);
                nyomtatvany1.Dispose();
                nyomtatvany2.Dispose();
                nyomtatvany3.Dispose();
                merged1.Dispose();
                merged2.Dispose();
            }
            finally
            {
                // Each file is checked first, so a failure before all three were written does not
                // turn into a second exception here.
                if (File.Exists(temp1))
                    File.Delete(temp1);

                if (File.Exists(temp2))
                    File.Delete(temp2);

                if (File.Exists(temp3))
                    File.Delete(temp3);
            }
        }

        #endregion

        /// <summary>
        /// Raises the same CanvasClickEvent as the constructor's handler, on the tunnelling preview
        /// event.
        /// </summary>
        private void canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RaiseCanvasClickEvent(sender);
        }

        #region addsavmethods
        /// <summary>
        /// Draws one SavRowMunkaido: a clickable name label in the left column, its items as bars
        /// placed end to end from the left edge of the middle column, and the row total in the
        /// summary column.
        /// </summary>
        private void _addSavRowMunkaido(SavRowMunkaido sr, double maxValue, int index)
        {
            // Running x offset as a duration; each bar starts where the previous one ended.
            TimeSpan leftOffset = new TimeSpan(0, 0, 0);

            AutoSizeTextBlock l = new AutoSizeTextBlock
                            {
                                Margin = new Thickness(0),
                                Padding = new Thickness(0),
                                ActWidth = COL_1_WIDTH,
                                ActHeight = SAV_ROW_HEIGHT,
                                MinFontSize = 7,
                                Foreground = Brushes.Black,
                                IsHorizontalAlignCenter = false,
                                FontFamily = new FontFamily("Calibri")
                            };

            // The name doubles as a string.Format format string here.
            l.Text = string.Format(sr.Vendeg.Nev);
            l.SetValue(Canvas.LeftProperty, 5.0);
            l.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);

            // The row is stored as DataContext so HeaderLabelClickEvent subscribers can read which
            // guest was clicked.
            l.DataContext = sr;
            l.Cursor = Cursors.Hand;
            l.PreviewMouseLeftButtonDown += l_PreviewMouseLeftButtonDown;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("Név: {0}", sr.Vendeg.Nev));
            sb.AppendLine("Rákattintva megtekinthető a személy mozgásai napi bontásban");
            l.ToolTip = sb.ToString();

            canvas.Children.Add(l);

            // Bars are laid out in the dictionary's value order; for example, with a 10-hour
            // maximum and a 768-pixel column, a 2.5-hour item is 192 wide and the next starts 192
            // further right.
            foreach (var si in sr.DistSavItem.Values)
            {
                _addSavItemMunkaidoBorder(leftOffset, si, maxValue, index);
                leftOffset += si.Idotartam;
            }

            // textblock a napi összegnek
            Label lDate = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };

            // TotalHours is floored, so totals over a day show as e.g. 27:05 instead of wrapping.
            var tempDate = sr.GetSumIdotartam();
            lDate.Content = String.Format("{0:00}:{1:00}", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes);
            lDate.SetValue(Canvas.LeftProperty, 5.0);
            lDate.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);

            sb = new StringBuilder();
            sb.AppendLine(String.Format("{0:00}óra {1:00}perc", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes));
            lDate.ToolTip = sb.ToString();

            canvasSummary.Children.Add(lDate);
        }

        /// <summary>
        /// Draws one SavRowVendegTranzakciok as a dated row: weekend shading, a date label, one
        /// border per item placed by time of day, and the row total in the summary column.
        /// </summary>
        private void _addSavRowVendegTranzakciok(SavRowVendegTranzakciok sr, int index)
        {
            // Weekend rows get a full-width shaded rectangle behind everything else added to the
            // row.
            if (sr.Datum.DayOfWeek == DayOfWeek.Saturday || sr.Datum.DayOfWeek == DayOfWeek.Sunday)
            {
                System.Windows.Shapes.Rectangle wr = new System.Windows.Shapes.Rectangle { Height = SAV_ROW_HEIGHT, Fill = new SolidColorBrush(WeekEndColor), Width = canvas.Width };
                wr.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                canvas.Children.Add(wr);
            }

            Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
            l.Content = String.Format(sr.DatumHonapNap);
            l.SetValue(Canvas.LeftProperty, 5.0);
            l.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);

            canvas.Children.Add(l);

            // Item positions come from each item's own start time, not from a running offset.
            foreach (var si in sr.ListSavItem)
            {
                _addSavItemVendegTranzakciokBorder(si, index);
            }

            Label lDate = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };

            var tempDate = sr.GetSumIdotartam();
            // Hours are not zero-padded here, unlike the korrigált row, so 7h 5m shows as 7:05.
            lDate.Content = String.Format("{0}:{1:00}", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes);
            lDate.SetValue(Canvas.LeftProperty, 5.0);
            lDate.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("{0}óra {1:00}perc", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes));
            lDate.ToolTip = sb.ToString();

            canvasSummary.Children.Add(lDate);
        }

        /// <summary>
        /// Corrected-worktime row: a 1-pixel grey separator on the row's top edge, the recorded
        /// transactions as taller bars in the upper part and the corrected intervals as thin bars
        /// below them, plus two small totals side by side in the summary column.
        /// </summary>
        private void _addSavRowVendegTranzakciokKorrigalt(SavRowKorrigaltMunkaido sr, int index)
        {

            if (sr.Datum.DayOfWeek == DayOfWeek.Saturday || sr.Datum.DayOfWeek == DayOfWeek.Sunday)
            {
                System.Windows.Shapes.Rectangle wr = new System.Windows.Shapes.Rectangle { Height = SAV_ROW_HEIGHT, Fill = new SolidColorBrush(WeekEndColor), Width = canvas.Width };
                wr.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                canvas.Children.Add(wr);
            }


            // The separator sits exactly on the row's top edge, one pixel tall.
            System.Windows.Shapes.Rectangle ds = new System.Windows.Shapes.Rectangle { Height = 1, Fill = Brushes.DarkGray, Width = canvas.Width };
            ds.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
            canvas.Children.Add(ds);

            Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
            l.Content = String.Format(sr.DatumHonapNap);
            l.SetValue(Canvas.LeftProperty, 5.0);
            l.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET);

            canvas.Children.Add(l);

            // munkaidőben lévő TRANZAKCIÓ-K
            foreach (var si in sr.ListSavItem)
            {
                // false draws these as the 12-pixel upper bars.
                _addSavItemVendegTranzakciokBorderKorrigalt(si, index, false);
            }

            // korrigált tranzakcionalapú munkaidő megjelenítése vagy az aktiváció
            foreach (var si in sr.ListSavItemKorrigalt)
            {
                // true draws these as the 6-pixel lower bars, so both sets stay visible when they
                // overlap in time.
                _addSavItemVendegTranzakciokBorderKorrigalt(si, index, true);
            }

            #region SUMMARY PART
            // Font size 9 and a 3-pixel top offset let two totals fit in the 50-pixel summary
            // column.
            Label lDate = new Label
                              {
                                  Margin = new Thickness(0),
                                  Padding = new Thickness(0),
                                  Height = SAV_ROW_HEIGHT,
                                  FontSize = 9
                              };

            var tempDate = sr.GetSumIdotartam();
            lDate.Content = String.Format("{0:00}:{1:00}", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes);
            lDate.SetValue(Canvas.LeftProperty, 3.0);
            StringBuilder sb = new StringBuilder();
            lDate.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 3);
            sb.Append(String.Format("{0:00}óra {1:00}perc", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes));


            lDate.ToolTip = sb.ToString();

            canvasSummary.Children.Add(lDate);

            lDate = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Height = SAV_ROW_HEIGHT,
                FontSize = 9
            };

            tempDate = sr.GetSumIdotartamKorrigalt();
            lDate.Content = String.Format("{0:00}:{1:00}", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes);
            // The corrected total sits at x 28, to the right of the raw total at x 3.
            lDate.SetValue(Canvas.LeftProperty, 28.0);
            sb = new StringBuilder();
            lDate.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 3);
            sb.Append(String.Format("Korrigált: {0:00}óra {1:00}perc", (int)Math.Floor(tempDate.TotalHours), tempDate.Minutes));

            lDate.ToolTip = sb.ToString();

            canvasSummary.Children.Add(lDate);

            #endregion
        }

        #endregion

        /// <summary>
        /// Clicks on a row's name label become HeaderLabelClickEvent with the label as sender.
        /// </summary>
        void l_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RaiseHeaderLabelClickEvent(sender);
        }


        /// <summary>
        /// Width and left position are shares of maxSeconds spread over the middle column, not
        /// hours of the day. With a 36000-second maximum and COL_2_WIDTH 768, a 9000-second item
        /// gets width 9000 / 36000 * 768 = 192.
        /// </summary>
        private void _addSavItemMunkaidoBorder(TimeSpan leftOffset, SavItemMunkaido si, double maxSeconds, int index)
        {
            if (si.Brush == null)
                si.Brush = (Brush)FindResource("GreenBrush");

            // A missing brush is replaced with the GreenBrush resource and written back into the
            // item, so later draws of the same item reuse it.
            double idotartamSeconds = si.Idotartam.TotalSeconds;
            double aranyTemp = idotartamSeconds / maxSeconds;
            double width = aranyTemp * COL_2_WIDTH;

            // The left position uses the same scale as the width, so bars placed end to end join
            // without gaps.
            double leftSeconds = leftOffset.TotalSeconds;
            double leftAranyTemp = leftSeconds / maxSeconds;
            double left = leftAranyTemp * COL_2_WIDTH;

            Border b = new Border
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Background = si.Brush,
                CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                Height = 18,
                Width = width,
                ToolTip = string.Format("Jogcím: {0:00}, Időtartam: {1:00}óra {2:00}perc", si.MozgasJogcimNev, (int)Math.Floor(si.Idotartam.TotalHours), si.Idotartam.Minutes)
            };

            b.SetValue(Canvas.LeftProperty, left + COL_1_WIDTH);
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Places a transaction by its time of day: left = seconds since midnight / 86400 *
        /// COL_2_WIDTH, e.g. 06:00 gives 0.25 * 768 = 192, plus the 40-pixel date column.
        /// </summary>
        private void _addSavItemVendegTranzakciokBorder(SavItemVendegTranzakciok si, int index)
        {
            if (si.Brush == null)
                si.Brush = (Brush)FindResource("GreenBrush");

            // An invalid transaction becomes a narrow red tick one tenth of an hour wide (3.2
            // pixels at the default scale) instead of a span; the red brush is also written back
            // into the item.
            double width = 0;
            if (!si.IsValid)
            {
                width = HEADER_LABEL_WIDTH * 0.1;
                si.Brush = Brushes.Red;
            }
            else
                width = _calculateWidth(si.KezdoDatumIdo, si.VegDatumIdo);
            
            // The same x as the _calculateOffset-based borders, because COL_2_WIDTH is 24 times
            // HEADER_LABEL_WIDTH after either InitSize.
            double idotartamSeconds = si.KezdoDatumIdo.TimeOfDay.TotalSeconds;
            double aranyTemp = idotartamSeconds / SECONDS_IN_DAY;
            double left = aranyTemp * COL_2_WIDTH;

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = si.Brush,
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = width,
                               ToolTip = String.Format(
                                   "Jogcím: {0:00}, Időtartam: {1:00}óra {2:00}perc\nKezdés: {3}\nVég:{4}",
                                   si.MozgasJogcimNev, (int)Math.Floor(si.Idotartam.TotalHours),
                                   si.Idotartam.Minutes, si.KezdoDatumIdoString, si.VegDatumIdoString)
                           };
            // For invalid items the detailed tooltip is replaced: a missing entry time means no
            // entry, anything else is reported as no exit.
            if (!si.IsValid)
            {
                if (si.Tranzakcio.BelepesDatumIdo == DateTime.MinValue)
                    b.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs belépés");
                else
                    b.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs kilépés");
            }
            // The transaction is attached so BorderClickEvent subscribers can open it.
            b.DataContext = si.Tranzakcio;
            b.MouseLeftButtonDown += b_MouseLeftButtonDown;

            b.SetValue(Canvas.LeftProperty, left + COL_1_WIDTH);
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Same placement and invalid handling as _addSavItemVendegTranzakciokBorder; isKorrigalt
        /// only picks which band of the row the bar uses.
        /// </summary>
        private void _addSavItemVendegTranzakciokBorderKorrigalt(SavItemVendegTranzakciok si, int index, bool isKorrigalt)
        {
            if (si.Brush == null)
                si.Brush = (Brush)FindResource("GreenBrush");

            double width = 0;
            if (!si.IsValid)
            {
                width = HEADER_LABEL_WIDTH * 0.1;
                si.Brush = Brushes.Red;
            }
            else
                width = _calculateWidth(si.KezdoDatumIdo, si.VegDatumIdo);
            
            double idotartamSeconds = si.KezdoDatumIdo.TimeOfDay.TotalSeconds;
            double aranyTemp = idotartamSeconds / SECONDS_IN_DAY;
            double left = aranyTemp * COL_2_WIDTH;

            // 18 / 3 = 6 pixels for corrected bars and 12 pixels for recorded ones.
            double height = 18;
            if (isKorrigalt)
                height /= 3;
            else
                height = (height / 3) * 2;

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = si.Brush,
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = height,
                               Width = width,
                               ToolTip = String.Format("Jogcím: {0:00}, Időtartam: {1:00}óra {2:00}perc\nKezdés: {3}\nVég:{4}", si.MozgasJogcimNev, (int)Math.Floor(si.Idotartam.TotalHours), si.Idotartam.Minutes, si.KezdoDatumIdoString, si.VegDatumIdoString)
                           };
            if (!si.IsValid)
            {
                if (si.Tranzakcio.BelepesDatumIdo == DateTime.MinValue)
                    b.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs belépés");
                else
                    b.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs kilépés");
            }
            b.DataContext = si.Tranzakcio;
            b.MouseLeftButtonDown += b_MouseLeftButtonDown;

            b.SetValue(Canvas.LeftProperty, left + COL_1_WIDTH);

            // Corrected bars start 13 pixels into the row, directly under the 12-pixel recorded
            // bars that start at 1, so together they fill pixels 1 to 19 of the 20-pixel row.
            if (isKorrigalt)
                b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0 + 12);
            else
                b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        #region addbasemethods
        // sáv itemek és munkaidő calc osszesitesnél egy kis triksz
        private TimeSpan _createNapiOsszesitesSavItem(Dictionary<DateTime, int> d, string toolTipMessage)
        {
            // Same as _createNapiOsszesites except for the tooltip wording: the first line says
            // Napi összesített időtartam and the count line uses the message as given, without
            // adding száma.
            TimeSpan total = new TimeSpan();

            // Reads the shared per-day totals filled by _addNapiOsszesites, not the dictionary
            // passed in; d only supplies each day's row index.
            foreach (KeyValuePair<DateTime, TimeSpan> item in _napiOsszesites)
            {
                Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
                // Hours is the hour component, not TotalHours; since each day's total stays under
                // 24 hours after the midnight split, the two agree.
                l.Content = String.Format("{0:00}:{1:00}", item.Value.Hours, item.Value.Minutes);

                string tooltip = String.Format("Napi összesített időtartam: {0:00}:{1:00}:{2:00}", item.Value.Hours, item.Value.Minutes, item.Value.Seconds);
                string tooltip2 = "";
                // Days with durations but no counted start have no count line, e.g. the later days
                // of a multi-day interval.
                if (_napiEsemenyekSzama.ContainsKey(item.Key.Date))
                    tooltip2 = String.Format("{0}: {1}", toolTipMessage, _napiEsemenyekSzama[item.Key.Date]);

                if (!string.IsNullOrEmpty(tooltip2))
                    tooltip = String.Format("{0}{1}{2}", tooltip, Environment.NewLine, tooltip2);
                
                l.ToolTip = tooltip;

                l.FontSize = 15;
                l.SetValue(Canvas.LeftProperty, 5.0);
                // The lookup by date needs every day with a total to have a row, which holds for
                // segments drawn by the Init methods.
                l.SetValue(Canvas.TopProperty, d[item.Key.Date] * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                canvasSummary.Children.Add(l);

                total += item.Value;
            }
            return total;
        }

        /// <summary>
        /// Turns each day's accumulated duration into a label in the summary column on that day's
        /// row, with a tooltip giving seconds and the day's count, and returns the grand total for
        /// the footer.
        /// </summary>
        private TimeSpan _createNapiOsszesites(Dictionary<DateTime, int> d, string toolTipMessage)
        {
            TimeSpan total = new TimeSpan();

            // Days without any drawn segment have no entry, so their summary cell stays empty.
            foreach (KeyValuePair<DateTime, TimeSpan> item in _napiOsszesites)
            {
                Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0) };
                // Shown as HH:MM; a day with 2h 30m reads 02:30.
                l.Content = String.Format("{0:00}:{1:00}", item.Value.Hours, item.Value.Minutes);

                string tooltip = String.Format("Benttartózkodási idő: {0:00}:{1:00}:{2:00}", item.Value.Hours, item.Value.Minutes, item.Value.Seconds);
                string tooltip2 = "";
                if (_napiEsemenyekSzama.ContainsKey(item.Key.Date))
                    tooltip2 = String.Format("{0} száma: {1}", toolTipMessage, _napiEsemenyekSzama[item.Key.Date]);

                if (!string.IsNullOrEmpty(tooltip2))
                    tooltip = String.Format("{0}{1}{2}", tooltip, Environment.NewLine, tooltip2);

                l.ToolTip = tooltip; 

                l.FontSize = 15;
                l.SetValue(Canvas.LeftProperty, 5.0);
                l.SetValue(Canvas.TopProperty, d[item.Key.Date] * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                canvasSummary.Children.Add(l);

                total += item.Value;
            }
            return total;
        }

        /// <summary>
        /// Adds one segment's length to its start day; the segment must not cross midnight, which
        /// the Init methods ensure by splitting.
        /// </summary>
        private void _addNapiOsszesites(DateTime dtKezd, DateTime dtVeg)
        {
            if (!_napiOsszesites.ContainsKey(dtKezd.Date))
                _napiOsszesites.Add(dtKezd.Date, dtVeg - dtKezd);
            else
                _napiOsszesites[dtKezd.Date] = _napiOsszesites[dtKezd.Date].Add(dtVeg - dtKezd);
        }

        /// <summary>
        /// Sum of all per-day counts, which equals the number of valid intervals drawn, since each
        /// is counted once on its start day.
        /// </summary>
        private int _getSumNapiEsemeny()
        {
            int sum = 0;

            foreach (var item in _napiEsemenyekSzama.Values)
            {
                sum += item;
            }

            return sum;
        }

        /// <summary>
        /// First occurrence of a day creates the key with 1; later ones add one.
        /// </summary>
        private void _addNapiEsemeny(DateTime dt)
        {
            if (!_napiEsemenyekSzama.ContainsKey(dt.Date))
                _napiEsemenyekSzama.Add(dt.Date, 1);
            else
                _napiEsemenyekSzama[dt.Date]++;
        }

        /// <summary>
        /// Sub-hour part of the x position: minutes and seconds as a fraction of an hour times the
        /// hour width. For 13:30:00, 1800 / 3600 * 32 = 16; the callers add the hour * 32 and the
        /// 40-pixel date column themselves, giving 416 + 40 + 16 = 472.
        /// </summary>
        private double _calculateOffset(DateTime dt)
        {
            double sec = dt.Minute * 60 + dt.Second;
            double hour = sec / (60 * 60);
            return hour * HEADER_LABEL_WIDTH;
        }

        /// <summary>
        /// Width from the difference of the times of day, so both ends must be on the same day; the
        /// Init methods split longer intervals first. For 08:00 to 12:30, 4.5 hours * 32 = 144
        /// pixels.
        /// </summary>
        private double _calculateWidth(DateTime dtKezd, DateTime dtVeg)
        {
            double sec = (dtVeg.TimeOfDay - dtKezd.TimeOfDay).TotalSeconds;
            double hour = sec / (60 * 60);
            return hour * HEADER_LABEL_WIDTH;
        }

        /// <summary>
        /// Draws one same-day segment as an 18-pixel green or given-colour border, wires its click
        /// to BorderClickEvent and returns it so callers can set DataContext afterwards.
        /// </summary>
        private Border _addBorder(DateTime dtKezd, DateTime dtVeg, int index, Brush brush = null, object dataContext = null)
        {
            TimeSpan tsOsszesen = dtVeg - dtKezd;
            if (brush == null)
                brush = (Brush)FindResource("GreenBrush");

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = brush,
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = _calculateWidth(dtKezd, dtVeg),
                               ToolTip =
                                   String.Format(
                                       "Benttartózkodási idő: {0:00}:{1:00}\nBelépés: {2}\nKilépés:{3}",
                                       tsOsszesen.Hours, tsOsszesen.Minutes, dtKezd.ToString("G"),
                                       dtVeg.ToString("G")) 
                           };
            b.DataContext = dataContext;
            b.MouseLeftButtonDown += b_MouseLeftButtonDown;

            // X = whole hours * hour width + date column + sub-hour offset from _calculateOffset.
            b.SetValue(Canvas.LeftProperty, dtKezd.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + _calculateOffset(dtKezd));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);

            return b;
        }

        /// <summary>
        /// Marking the event handled keeps it from bubbling up to the canvas's MouseLeftButtonDown
        /// handler, so a border click does not also raise CanvasClickEvent.
        /// </summary>
        private void b_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            RaiseBorderClickEventHandler(sender);
        }

        /// <summary>
        /// Like _addBorder but always with the caller's brush and a tooltip that adds a fourth
        /// line, which InitMozgasJogcim fills with the exit reason name.
        /// </summary>
        private void _addVirtualisBorder(object dataContext, DateTime dtKezd, DateTime dtVeg, int index, Brush brush, string row4)
        {
            TimeSpan tsOsszesen = dtVeg - dtKezd;

            Border b = new Border
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Background = brush,
                CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                Height = 18,
                Width = this._calculateWidth(dtKezd, dtVeg),
                ToolTip =
                    String.Format(
                        "Időtartam: {0:00}:{1:00}\nKezdés: {2}\nVég:{3}\nJogcím: {4}",
                        tsOsszesen.Hours, tsOsszesen.Minutes, dtKezd.ToString("G"),
                        dtVeg.ToString("G"), row4) 
            };
            b.DataContext = dataContext;
            b.MouseLeftButtonDown += b_MouseLeftButtonDown;

            b.SetValue(Canvas.LeftProperty, dtKezd.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + _calculateOffset(dtKezd));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Red tick at the transaction's start time, one tenth of an hour wide; it has no click
        /// handler and no DataContext, so clicking it does not raise BorderClickEvent.
        /// </summary>
        private void _addBorderErvenytelenTranzakcio(DBTranzakcio tr, int index, Brush brush = null)
        {
            if (brush == null)
                brush = (Brush)FindResource("RedBrush");

            Border bMouseLeftButtonDownSender = new Border
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Background = brush,
                    CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                    Height = 18,
                    Width = HEADER_LABEL_WIDTH * 0.1
                };

            if (tr.BelepesDatumIdo == DateTime.MinValue)
                bMouseLeftButtonDownSender.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs belépés");
            else
                bMouseLeftButtonDownSender.ToolTip = String.Format("Érvénytelen tranzakció!\nNincs kilépés");

            // Uses the same hour-plus-offset placement as the valid borders, so the tick sits
            // where the transaction started.
            bMouseLeftButtonDownSender.SetValue(Canvas.LeftProperty, tr.KezdoDatumIdo.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + this._calculateOffset(tr.KezdoDatumIdo));
            bMouseLeftButtonDownSender.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(bMouseLeftButtonDownSender);
        }

        /// <summary>
        /// Keeps the header and footer horizontally in line with the scrolled body by copying the
        /// sender's horizontal offset to both.
        /// </summary>
        private void sc_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer a = sender as ScrollViewer;
            scHeader.ScrollToHorizontalOffset(a.HorizontalOffset);
            scFooter.ScrollToHorizontalOffset(a.HorizontalOffset);
        }

        /// <summary>
        /// Creates one row per calendar day from temp up to and including dtVeg's day, draws its
        /// shading and date label, and returns date-to-row index. Example: Friday 00:00 to Monday
        /// 10:00 gives rows 0 to 3, with Saturday and Sunday shaded and a canvas height of 80.
        /// </summary>
        private Dictionary<DateTime, int> _addDates(DateTime temp, DateTime dtVeg)
        {
            int i = 0;
            Dictionary<DateTime, int> dict = new Dictionary<DateTime, int>();
            // temp is midnight, so the day of dtVeg is included even though dtVeg has a later
            // time; if dtVeg is before temp, no rows are made.
            for (; temp <= dtVeg; temp = temp.AddDays(1))
            {
                if (temp.DayOfWeek == DayOfWeek.Saturday || temp.DayOfWeek == DayOfWeek.Sunday)
                {
                    System.Windows.Shapes.Rectangle wr = new System.Windows.Shapes.Rectangle { Height = SAV_ROW_HEIGHT, Fill = new SolidColorBrush(WeekEndColor), Width = canvas.Width };
                    wr.SetValue(Canvas.TopProperty, i * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                    canvas.Children.Add(wr);
                }

                Label l = new Label { Margin = new Thickness(0), Padding = new Thickness(0), Width = COL_1_WIDTH };
                l.Content = String.Format("{0:00}.{1:00}", temp.Month, temp.Day);
                l.FontSize = DATE_LABEL_FONT_SIZE;
                l.SetValue(Canvas.TopProperty, i * SAV_ROW_HEIGHT + VERTICAL_OFFSET);
                canvas.Children.Add(l);

                // Keys are dates at midnight, matching the .Date lookups in the Init methods.
                dict.Add(temp.Date, i);
                i++;
            }

            // The canvas is sized to the row count so the scroll viewer can reach the last day.
            canvas.Height = i * SAV_ROW_HEIGHT + VERTICAL_OFFSET;
            return dict;
        }

        /// <summary>
        /// Green segment for a device connection period; unlike _addBorder it attaches no click
        /// handler or DataContext.
        /// </summary>
        private void _addBorderCsatlakozas(DateTime dtKezd, DateTime dtVeg, int index)
        {
            TimeSpan tsOsszesen = dtVeg - dtKezd;

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = (Brush) FindResource("GreenBrush"),
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = this._calculateWidth(dtKezd, dtVeg),
                               ToolTip =
                                   String.Format(
                                       "Benttartózkodási idő: {0:00}:{1:00}\nBecsatlakozás: {2}\nLecsatlakozás:{3}",
                                       tsOsszesen.Hours, tsOsszesen.Minutes, dtKezd.ToString("G"),
                                       dtVeg.ToString("G"))
                           };

            b.SetValue(Canvas.LeftProperty, dtKezd.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + this._calculateOffset(dtKezd));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Green segment for a generic SavItem interval, with start and end in the tooltip and no
        /// click handling.
        /// </summary>
        private void _addBorderSavItem(DateTime dtKezd, DateTime dtVeg, int index)
        {
            TimeSpan tsOsszesen = dtVeg - dtKezd;

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = (Brush) FindResource("GreenBrush"),
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = this._calculateWidth(dtKezd, dtVeg),
                               ToolTip =
                                   String.Format(
                                       "Időtartam: {0:00}:{1:00}\nKezdet: {2}\nVég:{3}",
                                       tsOsszesen.Hours, tsOsszesen.Minutes, dtKezd.ToString("G"),
                                       dtVeg.ToString("G"))
                           };

            b.SetValue(Canvas.LeftProperty, dtKezd.Hour*HEADER_LABEL_WIDTH + COL_1_WIDTH + this._calculateOffset(dtKezd));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Green segment for a user login period; the same shape as the connection border with
        /// login wording.
        /// </summary>
        private void _addBorderBejelentkezes(DateTime dtKezd, DateTime dtVeg, int index)
        {
            TimeSpan tsOsszesen = dtVeg - dtKezd;

            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = (Brush) FindResource("GreenBrush"),
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = this._calculateWidth(dtKezd, dtVeg),
                               ToolTip =
                                   String.Format(
                                       "Benttartózkodási idő: {0:00}:{1:00}\nBejelentkezés: {2}\nKijelentkezés:{3}",
                                       tsOsszesen.Hours, tsOsszesen.Minutes, dtKezd.ToString("G"),
                                       dtVeg.ToString("G")) 
                           };

            b.SetValue(Canvas.LeftProperty, dtKezd.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + this._calculateOffset(dtKezd));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        /// <summary>
        /// Fixed-width red marker for an invalid connection or login, placed at the given time; the
        /// tooltip reports a missing start when that time is MinValue and a missing end otherwise.
        /// </summary>
        private void _addBorderErvenytelen(DateTime start, int index, string beEsemeny, string kiEsemeny)
        {
            Border b = new Border
                           {
                               Margin = new Thickness(0),
                               Padding = new Thickness(0),
                               Background = (Brush) FindResource("RedBrush"),
                               CornerRadius = new CornerRadius(BORDER_CORNER_RADIUS),
                               Height = 18,
                               Width = BORDER_ERVENYTELEN_WIDTH
                           };
            // {0} appears twice in the first message, so the event word is used both in
            // Érvénytelen {0} and in Nincs {0}i dátum.
            if (start == DateTime.MinValue)
                b.ToolTip = String.Format("Érvénytelen {0}!\nNincs {0}i dátum", beEsemeny);
            else
                b.ToolTip = String.Format("Nincs {0}!", kiEsemeny);

            // A MinValue time gives hour, minute and second zero, so the marker sits at the row's
            // left edge.
            b.SetValue(Canvas.LeftProperty, start.Hour * HEADER_LABEL_WIDTH + COL_1_WIDTH + this._calculateOffset(start));
            b.SetValue(Canvas.TopProperty, index * SAV_ROW_HEIGHT + VERTICAL_OFFSET + 1.0);

            canvas.Children.Add(b);
        }

        #endregion
        /// <summary>
        /// The save button reuses the public Save, so hosts get the same dialog-driven save.
        /// </summary>
        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Asks for a PNG file name with a WinForms dialog and saves at 96 DPI; cancelling does
        /// nothing.
        /// </summary>
        public void Save()
        {
            try
            {
                // The WinForms dialog is created inside the try, so a failure to open it is
                // reported by the catch below too.
                System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "PNG images (.png)|*.png";
                System.Windows.Forms.DialogResult dr = saveFileDialog1.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    this.SaveCanvas(saveFileDialog1.FileName, 96);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in the dialog, rendering, merging or writing, is logged and
                // shown to the user instead of propagating.
                Program.LogExceptionAndMessageBox(ex, "bSave_Click", string.Format("Hiba a kép mentésekor!"));
            }
        }

        /// <summary>
        /// The help button only raises HelpEvent; what help is shown is up to the subscriber.
        /// </summary>
        private void bHelp_Click(object sender, RoutedEventArgs e)
        {
            RaiseHelpEvent(this);
        }
    }
}
