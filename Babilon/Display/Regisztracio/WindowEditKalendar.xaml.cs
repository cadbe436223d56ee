/*
 * Calendar editor for working days. The constructor starts a background load of all Kalendar
 * entries into CalendarMunkanapHelper.ODKalendar. Each date the user clicks is passed to
 * CalendarMunkanapHelper.ChangeCalendarMunkanap, and the result is recorded per day. Save sends
 * the recorded entries to KalendarRepository on a background thread. Both background jobs use
 * delegate BeginInvoke and show a progress bar. Their callbacks marshal back through the
 * SynchronizationContext captured at construction to call EndInvoke and close the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Log;
using TalsaTix.DatabaseManager;
using Newtonsoft.Json;

namespace Babilon.Display.Regisztracio
{
  public partial class WindowEditKalendar
  {
		#region Windows
		
		private const string WINDOW_NAME = "Kalendár";

    public bool IsEditing { get { return _isEditing; } }
    private bool _isEditing;

    private EntityDBOperationResponse _r;
    private SynchronizationContext _context;
    /// <summary>
    /// Changed entries are keyed by the date without its time part, so repeated clicks on one day
    /// keep a single entry.
    /// </summary>
    private Dictionary<DateTime, DBKalendar> _listValtozottMunkanapok;
    private KalendarRepository _repoKalendar;
    #endregion

		#region Constructor

		private WindowEditKalendar()
		{
		  DesiredWidth = 620;
		  DesiredHeight = 537;
		  InitSize();
      // Captured on the thread that creates the window; the callbacks use it to get back onto that
      // thread.
      _context = SynchronizationContext.Current;
      Loaded += onLoaded;
		  _r = new EntityDBOperationResponse();
		  _r.SetCommunicationError();
		  _listValtozottMunkanapok = new Dictionary<DateTime, DBKalendar>();
      _repoKalendar = new KalendarRepository(new RepositoryInfo(DataSources.Instance.DataManager));
		}

    public WindowEditKalendar(bool isEditing) : this()
    {
      _isEditing = isEditing;
      // The load starts before InitializeComponent and runs alongside it; its result is stored in
      // CalendarMunkanapHelper, not in this window.
      LekerdezesAsync();
      InitializeComponent();

      if (IsEditing)
				Title = "Kalendár szerkesztése";

		}
		#endregion

		#region Functions


		#endregion

		#region Events

    private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;

			try
			{
				
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
				Close();
			}
		}

    private void save_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        try
        {
          // This call only starts the save; DialogResult below is set without waiting, and any
          // save error surfaces later in FrissitesCallbackMethod.
          FrissitesAsync(new List<DBKalendar>(_listValtozottMunkanapok.Values));

          Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentése. FelhasználóID: {1}", WINDOW_NAME, DataSources.Instance.Felhasznalo.Id));
          DialogResult = true;
        }
        catch (Exception ex)
        {
          e.Handled = false;
          Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
        }
      }
      catch (Exception ex)
      {
        e.Handled = false;
        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
      }
    }

    private void cancel_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
    #endregion

    #region Events

    private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        var calendar = sender as Calendar;
        var currentShownMonth = calendar.DisplayDate;
        var addedDates = e.AddedItems;

        if (addedDates.Count > 0)
        {
          foreach (DateTime selectedDate in addedDates)
          {
            // A null result records nothing; otherwise an existing entry for the same day is
            // updated through Refresh, and a new day is added.
            DBKalendar changedCalendar = CalendarMunkanapHelper.ChangeCalendarMunkanap(selectedDate);
            if (changedCalendar != null)
            {
              if (_listValtozottMunkanapok.ContainsKey(selectedDate.Date))
                _listValtozottMunkanapok[selectedDate.Date].Refresh(changedCalendar);
              else
                _listValtozottMunkanapok.Add(selectedDate.Date, changedCalendar);
            }
            // Moving the displayed month two months ahead and back leaves the view on the same
            // month while making the calendar redraw its days.
            calendar.DisplayDate = selectedDate.AddMonths(2);
            calendar.DisplayDate = currentShownMonth;
          }
        }
        // Clearing the selection lets the same date be clicked again; the resulting event has no
        // added dates, so the loop is skipped.
        calendar.SelectedDate = null;
      }
      catch (Exception ex)
      {
        Program.LogException(ex, "Calendar_SelectedDatesChanged", "");
      }
    }
    #endregion

    #region Save

    #region Frissites

    public delegate void AsyncFrissitesDelegate(List<DBKalendar> list);

    private void FrissitesAsync(List<DBKalendar> list)
    {
      AsyncFrissitesDelegate dlgt = _repoKalendar.KalendarFrissites;
      // BeginInvoke runs KalendarFrissites on a thread-pool thread and passes the delegate itself
      // as state, so the callback can call EndInvoke on it.
      dlgt.BeginInvoke(list, FrissitesCallbackMethod, dlgt);
      Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
    }

    private void FrissitesCallbackMethod(IAsyncResult ar)
    {
      var _dispatcherOperationCallback = new SendOrPostCallback(o =>
      {
        try
        {
          try
          {
            var acquiredLockResult = (IAsyncResult)o;
            var dlgt = (AsyncFrissitesDelegate)acquiredLockResult.AsyncState;
            // EndInvoke rethrows any exception from KalendarFrissites here, on the UI thread,
            // where it is logged and shown.
            dlgt.EndInvoke(acquiredLockResult);
          }
          catch (Exception ex)
          {
            Program.LogExceptionAndMessageBox(ex, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
          }

        }
        finally
        {
          // The progress bar opened in FrissitesAsync is closed whether or not the save failed.
          Program.CloseProgressBar();
        }
      });
      // Send blocks the worker thread until the lambda has run on the captured context.
      _context.Send(_dispatcherOperationCallback, ar);
    }

    #endregion
    #endregion

    #region Load

    #region Lekerdezes

    public delegate ObservableDictionary<DateTime, DBKalendar> AsyncLekerdezesDelegate();

    private void LekerdezesAsync()
    {
      AsyncLekerdezesDelegate dlgt = _repoKalendar.KalendarOsszesLekerdezes;
      dlgt.BeginInvoke(LekerdezesCallbackMethod, dlgt);
      Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
    }

    private void LekerdezesCallbackMethod(IAsyncResult ar)
    {
      var _dispatcherOperationCallback = new SendOrPostCallback(o =>
      {
        try
        {
          var acquiredLockResult = (IAsyncResult)o;
          var dlgt = (AsyncLekerdezesDelegate)acquiredLockResult.AsyncState;
          var dict = dlgt.EndInvoke(acquiredLockResult);

          // The loaded entries go to the static helper property, not to a field of this window; on
          // failure the property is left unchanged.
          CalendarMunkanapHelper.ODKalendar = dict;
        }
        catch (Exception ex)
        {
          Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
        }
        finally
        {
          Program.CloseProgressBar();
        }
      });
      _context.Send(_dispatcherOperationCallback, ar);
    }
    #endregion

    #endregion
  }
}
