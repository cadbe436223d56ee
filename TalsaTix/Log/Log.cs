/*
 * Provides ILogger sinks that send a message line to a rotating log file, a set of per-device
 * files, a ListBox, a TextBox, every logger in a list, or nowhere. The threaded sinks split the
 * work: AddLog formats on the caller's thread and appends under a lock to a shared buffer, and a
 * background thread started by the constructor later drains that buffer to disk or to the UI. The
 * UI sinks post each control change through the SynchronizationContext captured at construction,
 * so they must be built on the UI thread. Filtering sinks drop a message unless IsEnabled is set
 * and LevelHighLimit contains its level.
 */
#region using

using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.IO;
using System.Text;
using System.ComponentModel.Design;
using System.Net.Sockets;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Xml.Serialization;

using TalsaTix;

using Newtonsoft.Json;

using TalsaTix.Collections;
using System.Windows.Forms;
using System.Media;
#endregion

namespace TalsaTix.Log
{
    /// <summary>
    /// Buffers formatted lines in one LogInfo and lets a background thread append them to a single
    /// file, rotating it into numbered backups once it grows past FileSize bytes. Construction
    /// starts the thread; Stop ends it after a last flush, and Join waits for that flush to finish.
    /// </summary>
    public class FileLoggerThreadSimple : ILogger
    {
        /// <summary>
        /// Code page 1250, used whenever the constructor received a null encoding.
        /// </summary>
        private static Encoding _DefaultEncoding = Encoding.GetEncoding(1250);
        private Encoding _Encoding;
        private String _FileName;

	private System.Threading.Thread _Thread;

	/// <summary>
	/// Exposes the current writer thread; each Start call replaces it with a new one.
	/// </summary>
	public System.Threading.Thread Thread {get { return _Thread;} }
	/// <summary>
	/// FileSize is the byte length past which the file is rotated before the next append; FileCount
	/// bounds how many files ShiftLogFile keeps.
	/// </summary>
	public int FileSize {get;set;}
	public int FileCount {get; set;}
	/// <summary>
	/// FileWriteMaxTime is the number of seconds between timed flushes, and FileWriteMaxSize is the
	/// buffered character count that triggers an early flush.
	/// </summary>
	private int FileWriteMaxTime {get; set;}
	private int FileWriteMaxSize {get; set;}
	/// <summary>
	/// Guards _IsActive, which the writer thread polls on every pass and Stop clears from another
	/// thread.
	/// </summary>
	private object _LockIsActive;
	private bool _IsActive;
	public bool IsActive
	{
		get {lock (_LockIsActive) return _IsActive;}
		set {lock (_LockIsActive) _IsActive = value;}
	}


        /// <summary>
        /// Defaults are a 1048576-byte rotation size and 10 files. The chain ends in the
        /// six-argument constructor with a 2-second flush interval and a 1024-character flush size.
        /// </summary>
        public FileLoggerThreadSimple(String FileName) : this(FileName, 1024*1024, 10) { }
        public FileLoggerThreadSimple(String FileName, int FileSize) : this(FileName, FileSize, 10) { }
        public FileLoggerThreadSimple(String FileName, int FileSize, int FileCount) : this(FileName, FileSize, FileCount, null) { }
        public FileLoggerThreadSimple(String FileName, int FileSize, Encoding encoding) : this(FileName, FileSize, 10, encoding) { }
	public FileLoggerThreadSimple(String FileName, int FileSize, int FileCount, Encoding encoding) : this(FileName, FileSize, FileCount, encoding, 2, 1024) { }

	/// <summary>
	/// Per-file buffer state. Text collects formatted lines, NextWrite is the earliest time a timed
	/// flush may happen, and ErrorCnt counts consecutive failed flushes. Lock serializes access to
	/// Text between AddLog callers and the writer thread.
	/// </summary>
	public class LogInfo
	{
		public String FileName;
		public DateTime NextWrite;
		public System.Text.StringBuilder Text;
		public int ErrorCnt;
		public object Lock;
	}

	private LogInfo _LogInfo = new LogInfo();
        public FileLoggerThreadSimple(String fileName, int fileSize, int fileCount, Encoding encoding, int fileWriteMaxTime, int fileWriteMaxSize)
        {
		this.FileWriteMaxSize = fileWriteMaxSize;
		this.FileWriteMaxTime = fileWriteMaxTime;
            

		this.FileSize = fileSize;
            this.FileCount = fileCount;
            this._FileName = fileName;
            this._Encoding = encoding;
            this.Prefix = "";
            this.Suffix = "";
            this.IsEnabled = true;

		// NextWrite starts at the current time, so the first non-empty buffer is flushed on the
		// next pass without waiting out the interval.
		_LogInfo = new LogInfo();
		_LogInfo.FileName = _FileName;
		_LogInfo.NextWrite = DateTime.Now;
		_LogInfo.Lock = new object();
		_LogInfo.Text = new System.Text.StringBuilder();
		// The lock object must exist before Start runs, because Start sets IsActive, which locks
		// on it.
		_LockIsActive = new object();
		Start();
        }

	public void Start()
	{
		IsActive = true;
		_Thread = new System.Threading.Thread(ThreadProcess);
		// This culture affects only formatting done on the writer thread; AddLog builds its lines
		// on the caller's thread with that thread's culture.
		_Thread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
		// A background thread does not keep the process alive, so buffered text that has not been
		// flushed is lost at exit unless Stop and Join run first.
		_Thread.IsBackground =  true;
		_Thread.Name = "File Logger Thread";
		_Thread.Start();
	}

	/// <summary>
	/// Only clears the flag; the writer thread notices it on its next pass.
	/// </summary>
	public void Stop()
	{
		IsActive = false;
	}

	public void Join()
	{
		_Thread.Join();
	}

	/// <summary>
	/// Polls every 5 ms. The flush is skipped while the buffer is empty, or while the timer has not
	/// expired and the buffer is below FileWriteMaxSize. Otherwise the method rotates the file if
	/// needed, snapshots the text under the lock, appends it and then removes the written prefix. A
	/// continue jumps straight back to the while test.
	/// </summary>
	private void ThreadProcess()
	{
		bool isrun = true;
		String Filename = String.Empty;
		LogInfo l = _LogInfo;
		String Text = String.Empty;
		DateTime Now = DateTime.Now;
		int _nw = 0;

		while(isrun)
		{
			try
			{
				// The pass that sees IsActive false skips the sleep. Because isrun is now false,
				// the timer and size check below no longer holds the text back, so what is
				// buffered is written before the loop ends.
				if (!IsActive) isrun = false;
				if (isrun) System.Threading.Thread.Sleep(5);
				// The clock value is cached. _nw counts down from 20 and the post-decrement test
				// fires when it was 0, so Now is re-read once every 21 passes, about every 105 ms
				// of sleep, and NextWrite is compared against a time that old.
				if (_nw-- == 0 )
				{
					Now = DateTime.Now;
					_nw = 20;
				}
				try
				{
					{
						// ha üres vagy nem járt le az idő akor nem foglalkozunk vele
						if (l.Text.Length == 0) continue;
						// Example with the defaults: 300 characters buffered 1 s after the last
						// flush stay buffered; at 1024 characters, or once 2 s have passed, they
						// are written.
						if (l.NextWrite > Now && l.Text.Length < FileWriteMaxSize && isrun) continue;

						Filename = l.FileName;

						// ha nagyobb akor csörögtetjük
						FileInfo f = new FileInfo(Filename);
						// Rotation happens before the append, so the current batch starts the
						// fresh file. The test uses the file's length before writing, so a file
						// can exceed FileSize by one batch.
						if (f.Exists && f.Length > FileSize) ShiftLogFile(Filename);

						// lockolunk
						lock(l.Lock)	{	
							// The text is copied in one locked step and removed only after it is
							// written. Lines added after that go into the next flush and are not lost.
							Text = l.Text.ToString();
							// következő írás
							l.NextWrite = DateTime.Now.AddSeconds(this.FileWriteMaxTime);
						}
					}

					// File.AppendAllText creates the file when it does not exist, which covers the
					// first write and the first write after a rotation.
					if (_Encoding == null)
						System.IO.File.AppendAllText(Filename, Text, _DefaultEncoding);
					else
						System.IO.File.AppendAllText(Filename, Text, _Encoding);
                            // Removing exactly the written length keeps lines that AddLog appended
                            // during the disk write for the next flush; Math.Min keeps the range
                            // within the buffer.
                            lock (l.Lock) l.Text.Remove(0, Math.Min(Text.Length, l.Text.Length));
                            // A successful write resets the consecutive failure count.
                            l.ErrorCnt = 0;


				}
				catch
				{
					try
					{
						if (l != null && l.Text != null)
						{
							// The post-increment compares the old value, so the buffer is
							// discarded on the seventh consecutive failure (old count 6 > 5). The
							// count is not reset then, so each later failure discards again until
							// a write succeeds.
							if (l.ErrorCnt++ > 5) l.Text.Length = 0;
						}
					}
					catch
					{ }
				}
			}
			catch 
			{}
		}
	}

	/// <summary>
	/// Renames the current file to name~01 after shifting the existing backups up by one. The scan
	/// stops at the first missing number, and a backup numbered FileCount-1 or higher is deleted
	/// instead of moved. With FileCount 10 and backups ~01 to ~09, ~09 is deleted, ~08 down to ~01
	/// become ~09 down to ~02, and the file becomes ~01.
	/// </summary>
	private void ShiftLogFile(String fileName)
	{
		// fájin kiterjeszése
		String ext = Path.GetExtension(fileName);

		String Filename2 = fileName;
		// ha ugyanabban a percben tölt meg akkor csak sorsorban jó a Lognak
		int i = 1;
		while(System.IO.File.Exists(Filename2 + "~" + i.ToString("00"))) i++;
		// fájlok átrakása
		for (int j = i-1; j > 0; j--)
		{
			if (j < this.FileCount-1)
				System.IO.File.Move(Filename2 + "~" + j.ToString("00"), Filename2 + "~" + (j+1).ToString("00"));
			else
				System.IO.File.Delete(Filename2 + "~" + j.ToString("00"));
		}
		// The suffix follows the full name, extension included, so x.log rotates to x.log~01.
		System.IO.File.Move(Filename2, Filename2 + "~" + "01");
	}


        ///
        ///  üzenetek bedobása
        /// 
        #region üzenetek bedobása

        public void AddLog(String Text)
        {
            // Overloads without a category pass an empty one. The object overloads call ToString
            // and the format overloads run String.Format on the caller's thread, before any
            // filtering, so a null object or a bad format string throws to the caller.
            AddLog("",LogLevel.Information, Text);
        }

        public void AddLog(LogLevel Level, String Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLog("", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog("", Level, String.Format(TextFormat, args));
        }

        public void AddLog(String category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }

        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog(category, Level, String.Format(TextFormat, args));
        }

        /// <summary>
        /// Prefix and Suffix wrap the message text in every line. IsEnabled turns logging off
        /// without stopping the writer thread.
        /// </summary>
        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// No constructor sets LevelHighLimit. AddLog reads it for every message that passes
        /// IsEnabled, so it must be assigned before the first enabled call.
        /// </summary>
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }

        /// <summary>
        /// Names are padded to five characters so the level column lines up; ErrorForDeveloper and
        /// unknown values are longer.
        /// </summary>
        private static String LogLevelToString(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Communication:
                    return "Comm ";
                case LogLevel.Debug:
                    return "Debug";
                case LogLevel.Error:
                    return "Error";
                case LogLevel.ErrorForDeveloper:
                    return "ErrorForDeveloper";
                case LogLevel.Information:
                    return "Info ";
                case LogLevel.SOS:
                    return "SOS  ";
                case LogLevel.Sql:
                    return "Sql  ";
                case LogLevel.Warning:
                    return "Warn ";
                default:
                    return "Ismeretlen";
            }
        }

        public void AddLog(String category, LogLevel Level, String Text)
        {
            if (!IsEnabled)
                return;

            // ErrorForDeveloper passes whatever LevelHighLimit holds; any other level is dropped
            // unless it is listed there.
            if (!LevelHighLimit.Contains(Level) && Level != LogLevel.ErrorForDeveloper)
                return;
            try
            {
                lock (_LogInfo.Lock)
                {
                    // Produces "[timestamp](Level) category: PrefixTextSuffix" plus CRLF. For
                    // example, level Warning, category "net", text "timeout" and empty affixes
                    // give "(Warn ) net: timeout" after the bracketed time, which is taken at call
                    // time, not at flush time.
                    _LogInfo.Text.AppendFormat("[{0}]({5}) {1}: {2}{3}{4}\r\n", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff"), category, this.Prefix, Text, this.Suffix, LogLevelToString(Level));
                }
            }
            catch { }
            
        }
        #endregion
    }

    /// <summary>
    ///  Adattartály a késöbbi razolásra
    /// </summary>
    public class ListBoxLogger : ILogger
    {
        /// <summary>
        /// Captured in the constructor from the constructing thread, and every ListBox change is
        /// posted to it. If the logger is built on a thread without a context, Context is null and
        /// the LineMaxCount assignment in the constructor throws.
        /// </summary>
        private System.Threading.SynchronizationContext Context;

        /// <summary>
        /// Maximális sorok
        /// </summary>
        private int _LineMaxCount;
        public Int32 LineMaxCount
        {
            get
            {
                return _LineMaxCount;
            }
            set
            {
                // The new limit applies at once to later AddLog calls, while the trim of existing
                // items runs later on the UI thread. Trimming stops at LineMaxCount-1 items, which
                // leaves room for one more: with a limit of 200 and 250 items, 51 are removed.
                _LineMaxCount = value;
                // bemásoljuk
                System.Threading.SendOrPostCallback a = o =>
                {
                    // ha kell volt akkor csökkentjük
                    while (listbox.Items.Count >= _LineMaxCount && listbox.Items.Count > 0)
                        listbox.Items.RemoveAt(0);
                };
                Context.Post(a, null);
            }
        }
        /// <summary>
        /// Ex a fájltartály
        /// </summary>
        private System.Windows.Forms.ListBox listbox;

        public ListBoxLogger(System.Windows.Forms.ListBox ListBox)
            : this(ListBox, 200)
        {
        }

        public ListBoxLogger(System.Windows.Forms.ListBox ListBox, Int32 LineMaxCount)
        {
            Context = System.Threading.SynchronizationContext.Current;
            listbox = ListBox;
            Prefix = "";
            Suffix = "";
            IsEnabled = true;

            // Assigning through the property setter also trims any items the ListBox already
            // holds.
            this.LineMaxCount = LineMaxCount;
        }
        #region üzenetek bedobása

        public void AddLog(LogLevel Level, String Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            // Resolves to the (category, level, object) overload, which calls ToString.
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog("", Level, TextFormat, args);
        }

        /// <summary>
        /// Szöveg bedobása a loggerbe,szinkronizálva
        /// </summary>
        /// <param name="category"></param>
        /// <param name="Level"></param>
        /// <param name="Text"></param>
        public void AddLog(String category, LogLevel Level, String Text)
        {
            // Unlike the file loggers, ErrorForDeveloper gets no exemption here: every level must
            // be listed in LevelHighLimit.
            if (!IsEnabled)
                return;

            if (!LevelHighLimit.Contains(Level))
                return;

            // Everything in the callback runs later on the UI thread, including DateTime.Now, so
            // the shown time is when the item is added, not when AddLog was called. Oldest items
            // are removed until fewer than LineMaxCount remain, then the line is added without a
            // level name, and exceptions are swallowed.
            System.Threading.SendOrPostCallback a = o =>
            {
                try
                {
                    // ha kell volt akkor csökkentjük
                    while (listbox.Items.Count >= LineMaxCount)
                        listbox.Items.RemoveAt(0);
                    // hozzáadjuk
                    listbox.Items.Add(String.Format("[{0}]{1}: {2}{3}{4}", DateTime.Now.ToString("HH:mm:ss"), category, this.Prefix, Text, this.Suffix));
                }
                catch { }
            };

            // Post returns without waiting for the UI thread, so AddLog can be called from any
            // thread.
            Context.Post(a, null);
        }
        public void AddLog(String category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }

        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog(category, Level, String.Format(TextFormat, args));
        }

        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
        #endregion
    }

    /// <summary>
    /// Collects lines in a private list under _LogInfo_Lock and lets a background thread hand each
    /// batch to the UI thread every 100 ms, so callers never touch the ListBox directly. Both the
    /// pending list and the ListBox are capped at _LineMaxCount lines.
    /// </summary>
    public class ListBoxLoggerThread : ILogger
    {
        private System.Threading.SynchronizationContext Context;
        private List<String> _Items = new List<String>();

	private System.Threading.Thread _Thread;

	public System.Threading.Thread Thread {get { return _Thread;} }
	/// <summary>
	/// Only the constructor sets this cap.
	/// </summary>
	private int _LineMaxCount {get;set;}
	/// <summary>
	/// Guards _Items between AddLog callers and the drain thread.
	/// </summary>
	private object _LogInfo_Lock;
	private object _LockIsActive;
	private bool _IsActive;
	public bool IsActive
	{
		get {lock (_LockIsActive) return _IsActive;}
		set {lock (_LockIsActive) _IsActive = value;}
	}

        /// <summary>
        /// Ex a fájltartály
        /// </summary>
        private System.Windows.Forms.ListBox listbox;

        public ListBoxLoggerThread(System.Windows.Forms.ListBox ListBox)
            : this(ListBox, 200)
        {
        }

        public ListBoxLoggerThread(System.Windows.Forms.ListBox ListBox, Int32 LineMaxCount)
        {
            // Must run on the UI thread, because every batch is posted to this context.
            Context = System.Threading.SynchronizationContext.Current;
            listbox = ListBox;
            Prefix = "";
            Suffix = "";
            IsEnabled = true;
            _LineMaxCount = LineMaxCount;
		// Both locks are created before Start, because the new thread and the IsActive setter use
		// them right away.
		_LockIsActive = new object();
		_LogInfo_Lock = new object();
		Start();
        }

	public void Start()
	{
		IsActive = true;
		_Thread = new System.Threading.Thread(ThreadProcess);
		_Thread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
		_Thread.IsBackground =  true;
		_Thread.Name = "Listbox Logger Thread";
		_Thread.Start();
	}

	public void Stop()
	{
		IsActive = false;
	}

	public void Join()
	{
		_Thread.Join();
	}

	/// <summary>
	/// Sleeps 100 ms, then moves all pending items into an array under the lock and posts them as
	/// one batch. The pass that first sees IsActive false skips the sleep and still posts what is
	/// pending.
	/// </summary>
	private void ThreadProcess()
	{
		bool isrun = true;
		String[] items = new String[0];
		while(isrun)
		{
			try
			{
				if (!IsActive) isrun = false;
				// várunk 0.1 secet
				if (isrun) System.Threading.Thread.Sleep(100);

				try
				{
					{
						// ha üres vagy nem járt le az idő akor nem foglalkozunk vele
						if (_Items.Count == 0) continue;

						// lockolunk
						lock(_LogInfo_Lock)
						{	
							// Copying and clearing in one locked step means each item is posted
							// exactly once, and AddLog can keep adding while the UI update runs.
							items = _Items.ToArray();
							_Items.Clear();
                                   						
						}
						// posted is declared inside the loop, so each callback keeps its own
						// batch. Capturing items instead would share one variable that a later
						// pass reassigns before the UI thread runs the callback.
						String[] posted = items;
						System.Threading.SendOrPostCallback a = o =>
							{
								try				
								{
									// BeginUpdate and EndUpdate hold off repainting while the
									// batch is added and trimmed.
									listbox.BeginUpdate();
									{
										listbox.Items.AddRange(posted);
										// Trims after adding, down to _LineMaxCount-1 items: with
										// a limit of 200, 150 items shown and a batch of 80, 31
										// are removed.
										if (listbox.Items.Count >= _LineMaxCount)
                                            while (listbox.Items.Count >= _LineMaxCount)
                                                listbox.Items.RemoveAt(0);
                                        // Setting the first visible index to the last item scrolls
                                        // to the newest line.
                                        listbox.TopIndex = listbox.Items.Count-1;
									}
									listbox.EndUpdate();
								}
								catch {}
							};
						Context.Post(a, null);
					}
				}
				catch
				{
				}
			}
			catch {}
		}

	}

	#region üzenetek bedobása
        public void AddLog(String Text)
        {
            AddLog("", LogLevel.Information, Text);
        }

        public void AddLog(LogLevel Level, String Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLog("", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog("", Level, String.Format(TextFormat, args));
        }

        public void AddLog(String category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }
        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog(category, Level, String.Format(TextFormat, args));
        }

        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }

        /// <summary>
        /// Uses the same five-character padding as FileLoggerThreadSimple.
        /// </summary>
        private static String LogLevelToString(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Communication:
                    return "Comm ";
                case LogLevel.Debug:
                    return "Debug";
                case LogLevel.Error:
                    return "Error";
                case LogLevel.ErrorForDeveloper:
                    return "ErrorForDeveloper";
                case LogLevel.Information:
                    return "Info ";
                case LogLevel.SOS:
                    return "SOS  ";
                case LogLevel.Sql:
                    return "Sql  ";
                case LogLevel.Warning:
                    return "Warn ";
                default:
                    return "Ismeretlen";
            }
        }

	/// <summary>
	/// The line is built here on the caller's thread, with the level name, a millisecond timestamp
	/// and a trailing CRLF that stays in the item. When the buffer already holds _LineMaxCount
	/// lines, the oldest pending one is dropped, so a burst between drains keeps only the latest
	/// lines.
	/// </summary>
	public void AddLog(String category, LogLevel Level, String Text)
	{
		if (!IsEnabled)
			return;

		if (!IsEnabled || !LevelHighLimit.Contains(Level))
			return;

		try				
		{
			lock(_LogInfo_Lock)
			{								
				// ha kell volt akkor csökkentjük
				if (_Items.Count >= _LineMaxCount)
                    _Items.RemoveAt(0);
				// hozzáadjuk
				_Items.Add(String.Format("[{0}]({5}) {1}: {2}{3}{4}\r\n", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff"), category, this.Prefix, Text, this.Suffix, LogLevelToString(Level)));
			}
		}
		catch {}
            
	}
        #endregion
	}


    /// <summary>
    /// Adattartály a késöbbi razolásra
    /// </summary>
    public class MultiFileLoggerThread : ILogger
    {

        /// <summary>
        /// Per-file buffer state as in FileLoggerThreadSimple; one instance exists for each
        /// registered device id.
        /// </summary>
        public class LogInfo
        {
            public String FileName;
            public DateTime NextWrite;
            public System.Text.StringBuilder Text;
            public int ErrorCnt;
            public object Lock;
        }

        private static Encoding _DefaultEncoding = Encoding.GetEncoding(1250);
        private Encoding _Encoding;
        private String _FileName;
        private System.Threading.Thread _Thread;
        /// <summary>
        /// Maps a device id to its buffer and file. The constructor registers id 0, which every
        /// AddLog overload uses; other ids are reached only through AddLogBase after Register.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<uint, LogInfo> _LogDictionary;
        /// <summary>
        /// Here FileSize is both the preallocated length of each new file and the limit on the used
        /// byte count stored in its header.
        /// </summary>
        private int FileSize { get; set; }
        private int FileCount { get; set; }
        private int FileWriteMaxTime { get; set; }
        private int FileWriteMaxSize { get; set; }
        private object _LockIsActive;
        private bool _IsActive;

        public bool IsActive
        {
            get
            {
                lock (_LockIsActive) return _IsActive;
            }
            set
            {
                lock (_LockIsActive) _IsActive = value;
            }
        }

        public MultiFileLoggerThread(String FileName) : this(FileName, 1048576, 10, null) { }
        public MultiFileLoggerThread(String FileName, int FileSize) : this(FileName, FileSize, 10, null) { }
        public MultiFileLoggerThread(String FileName, int FileSize, int FileCount) : this(FileName, FileSize, FileCount, null) { }
        public MultiFileLoggerThread(String FileName, int FileSize, Encoding encoding) : this(FileName, FileSize, 10, encoding) { }
        /// <summary>
        /// The default chain ends at a 10-second flush interval and a 1024-character flush size.
        /// </summary>
        public MultiFileLoggerThread(String FileName, int FileSize, int FileCount, Encoding encoding) : this(FileName, FileSize, FileCount, encoding, 10, 1024) { }
        
        public MultiFileLoggerThread(String fileName, int fileSize, int fileCount, Encoding encoding, int fileWriteMaxTime, int fileWriteMaxSize)
        {
            this.FileWriteMaxSize = fileWriteMaxSize;
            this.FileWriteMaxTime = fileWriteMaxTime;


            this.FileSize = fileSize;
            this.FileCount = fileCount;
            this._FileName = fileName;
            this._Encoding = encoding;
            this.Prefix = "";
            this.Suffix = "";
            this.IsEnabled = true;

            _LogDictionary = new System.Collections.Concurrent.ConcurrentDictionary<uint, LogInfo>();
            // Runs before _LockIsActive exists, which works because Register does not touch
            // IsActive.
            Register(0, fileName);

            _LockIsActive = new object();
            // Sets the field directly, bypassing the property's lock, before the thread starts.
            _IsActive = true;
            _Thread = new System.Threading.Thread(ThreadProcess);
            _Thread.IsBackground = true;
            _Thread.Name = "Multi File Logger Thread";
            _Thread.Start();
        }

        /// <summary>
        /// Only clears the flag. The pass that sees it skips the 5 ms sleeps and is the last one.
        /// </summary>
        public void Stop()
        {
            IsActive = false;
        }

        /// <summary>
        /// Each pass visits every registered buffer, sleeping 5 ms per buffer while active and 10
        /// ms after each buffer that is not skipped. Files keep the layout CreateFile makes: an
        /// 8-byte used-length counter, CRLF, then text. A missing file is only created in one pass
        /// and written in the next; a full file is rotated and recreated, and its text waits for
        /// the next pass.
        /// </summary>
        private void ThreadProcess()
        {
            bool isrun = true;
            bool doreset = false;
            String filenameOnlyPath = String.Empty;
            // Reused for reading the 8-byte used-length header.
            byte[] filesb = new byte[8];
            Int64 filesize = 0;
            DateTime now = DateTime.Now;
            int nw = 0;

            while (isrun)
            {
                try
                {
                    if (!IsActive) isrun = false;

                    byte[] towrite = null;

                    foreach (LogInfo l in _LogDictionary.Values)
                    {

                        if (IsActive) System.Threading.Thread.Sleep(5);
                        // The same countdown as in FileLoggerThreadSimple: the clock is re-read
                        // once every 21 buffer visits.
                        if (nw-- == 0)
                        {
                            now = DateTime.Now;
                            nw = 20;
                        }
                        try
                        {
                            {
                                // ha üres vagy nem járt le az idő akor nem foglalkozunk vele
                                if (l.Text.Length == 0) continue;
                                if (l.NextWrite > now && l.Text.Length > FileWriteMaxSize && isrun) continue;

                                filenameOnlyPath = l.FileName;




                                // ha nem létezik akkor létrehozzuk

                                if (File.Exists(filenameOnlyPath))
                                {
                                    doreset = false;

                                    // Opened at offset 0 so the header can be read first;
                                    // BitConverter reads the counter in the machine's byte order.
                                    FileStream fs = File.Open(filenameOnlyPath, FileMode.Open);
                                    try
                                    {
                                        fs.Read(filesb, 0, 8);
                                        // filesize is the used length including the 10-byte
                                        // header, not the file's length, which CreateFile fixed at
                                        // FileSize. It is checked before writing, so the last
                                        // batch can carry the used length past FileSize and grow
                                        // the file.
                                        filesize = BitConverter.ToInt64(filesb, 0);

                                        // ha belefér akkor kiiratjuk
                                        if (filesize < FileSize)
                                        {

                                            // lockolunk
                                            lock (l.Lock)
                                            {
                                                // The buffer is cleared in the same locked step as
                                                // the encode, so lines added during the disk write
                                                // go into the next batch.
                                                towrite = _Encoding == null ? _DefaultEncoding.GetBytes(l.Text.ToString()) : _Encoding.GetBytes(l.Text.ToString());

                                                // következő írás
                                                l.NextWrite = DateTime.Now.AddSeconds(this.FileWriteMaxTime);
                                                l.Text.Length = 0;
                                            }
                                            // Worked through: after the read the position is 8.
                                            // Seeking -8 returns to 0, the new counter is written,
                                            // and the position is 8 again; the next seek of old
                                            // length minus 8 then lands at the old used length.
                                            // For a new file the counter is 10, so a first
                                            // 100-byte batch goes to offset 10 and the counter
                                            // becomes 110.
                                            fs.Seek(-8, SeekOrigin.Current);
                                            filesize = filesize + towrite.Length;
                                            fs.Write(BitConverter.GetBytes(filesize), 0, 8);

                                            fs.Seek(filesize - towrite.Length - 8, SeekOrigin.Current);
                                            fs.Write(towrite, 0, towrite.Length);
                                            l.ErrorCnt = 0;
                                        }
                                        else
                                            doreset = true;

                                        fs.Close();
                                        towrite = null;
                                    }
                                    finally
                                    {
                                        if (fs != null)
                                            fs.Dispose();
                                    }
                                    // Runs after the finally block has disposed the stream, so the
                                    // file is closed when it is renamed and recreated.
                                    if (doreset)
                                    {
                                        ShiftLogFile(filenameOnlyPath);
                                        CreateFile(filenameOnlyPath);
                                    }
                                }
                                else
                                {
                                    CreateFile(filenameOnlyPath);
                                }
                            }
                            System.Threading.Thread.Sleep(10);
                        }
                        catch (Exception ex1)
                        {
                            ex1.ToString();
                            try
                            {
                                if (l != null && l.Text != null)
                                {
                                    // Here the counter is incremented before the test, so the
                                    // buffer is discarded on the sixth consecutive failure; a
                                    // successful write resets it.
                                    l.ErrorCnt++;
                                    if (l.ErrorCnt > 5)
                                    {
                                        l.Text.Length = 0;
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }


            }
        }

        /// <summary>
        /// Writes a 10-byte header, 8 counter bytes then CRLF, and stores the header length 10 as
        /// the initial used length. SetLength then sizes the file to FileSize, so the stored
        /// counter, not the file length, marks where the text ends.
        /// </summary>
        private void CreateFile(String fileName)
        {
            using (FileStream fs = File.Create(fileName))
            {

                // fejlécet bedobjuk
                byte[] header = new byte[10];
                header[8] = (byte)'\r';
                header[9] = (byte)'\n';
                fs.Write(header, 0, 10);
                long filesize = fs.Position;
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(BitConverter.GetBytes(filesize), 0, 8);
                fs.SetLength(FileSize);
                fs.Close();
            }
        }

        /// <summary>
        /// Uses the same numbering scheme as FileLoggerThreadSimple.ShiftLogFile, with backups from
        /// name~01 upward and at most FileCount-1 of them kept.
        /// </summary>
        private void ShiftLogFile(String fileName)
        {
            // fájin kiterjeszése
            String ext = Path.GetExtension(fileName);

            String Filename2 = fileName;
            // ha ugyanabban a percben tölt meg akkor csak sorsorban jó a Lognak
            int i = 1;
            while (System.IO.File.Exists(Filename2 + "~" + i.ToString("00"))) i++;
            // fájlok átrakása
            for (int j = i - 1; j > 0; j--)
            {
                if (j < this.FileCount - 1)
                    System.IO.File.Move(Filename2 + "~" + j.ToString("00"), Filename2 + "~" + (j + 1).ToString("00"));
                else
                    System.IO.File.Delete(Filename2 + "~" + j.ToString("00"));
            }
            System.IO.File.Move(Filename2, Filename2 + "~" + "01");
        }


        ///
        ///  üzenetek bedobása
        /// 
        #region üzenetek bedobása

        public void AddLog(String Text)
        {
            // Every AddLog overload writes to device id 0, the constructor's file.
            AddLogBase(0, "", LogLevel.Information, Text);
        }

        public void AddLog(LogLevel Level, String Text)
        {
            AddLogBase(0, "", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLogBase(0, "", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLogBase(0, "", Level, String.Format(TextFormat, args));
        }

        public void AddLog(String category, LogLevel Level, String Text)
        {
            AddLogBase(0, category, Level, Text);
        }

        public void AddLog(String category, LogLevel Level, object Text)
        {
            AddLogBase(0, category, Level, Text.ToString());
        }

        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLogBase(0, category, Level, String.Format(TextFormat, args));
        }
        /// <summary>
        /// prefix a logban
        /// </summary>
        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
        /// <summary>
        /// laggerek regisztarlasa
        /// </summary>
        public void Register(uint deviceId, String fileName)
        {
            try
            {
                lock (this)
                {
                    if (_LogDictionary.ContainsKey(deviceId))
                    {
                        return;
                    }
                    LogInfo _LogInfo = new LogInfo();

                    // The initial capacity is ten flush sizes, which is 10240 characters with the
                    // defaults.
                    _LogInfo.Text = new System.Text.StringBuilder(FileWriteMaxSize * 10);
                    if (deviceId != 0)
                    {
                        _LogInfo.FileName = Path.Combine(Path.GetDirectoryName(_FileName), String.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(_FileName), fileName, Path.GetExtension(_FileName)));
                    }
                    else
                    {
                        _LogInfo.FileName = _FileName;
                    }
                    _LogInfo.Lock = new object();
                    _LogDictionary.TryAdd(deviceId, _LogInfo);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns unpadded full names, unlike the single-file logger.
        /// </summary>
        private static String LogLevelToString(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Communication:
                    return "Communication";
                case LogLevel.Debug:
                    return "Debug";
                case LogLevel.Error:
                    return "Error";
                case LogLevel.ErrorForDeveloper:
                    return "ErrorForDeveloper";
                case LogLevel.Information:
                    return "Information";
                case LogLevel.SOS:
                    return "SOS";
                case LogLevel.Sql:
                    return "Sql";
                case LogLevel.Warning:
                    return "Warning";
                default:
                    return "Ismeretlen";
            }
        }

        /// <summary>
        /// Picks the buffer by deviceId. For an id never passed to Register, TryGetValue leaves
        /// _LogInfo null, the lock throws, and the catch drops the message.
        /// </summary>
        public void AddLogBase(uint deviceId, String category, LogLevel Level, String Text)
        {
            if (!IsEnabled)
                return;

            // ErrorForDeveloper passes even when LevelHighLimit does not list it.
            if (!LevelHighLimit.Contains(Level) && Level!=LogLevel.ErrorForDeveloper)
                return;
            try
            {
                LogInfo _LogInfo;
                _LogDictionary.TryGetValue(deviceId, out _LogInfo);
                lock (_LogInfo.Lock)
                {
                    _LogInfo.Text.AppendFormat("[{0}]({5}) {1}: {2}{3}{4}\r\n", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff"), category, this.Prefix, Text, this.Suffix, LogLevelToString(Level));
                }
            }
            catch { }

        }
        #endregion
    }

    /// <summary>
    ///  Adattartály a késöbbi razolásra
    /// </summary>
    public class MultiLogger : List<ILogger>, ILogger
    {
        #region üzenetek bedobása

        /// <summary>
        /// Forwards each call with the same arguments to every contained logger in list order. An
        /// empty list does nothing, and an exception from one logger ends the loop before the
        /// remaining ones.
        /// </summary>
        public void AddLog(LogLevel Level, String Text)
        {
            foreach (ILogger l in this)
                l.AddLog(Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            foreach (ILogger l in this)
                l.AddLog(Level, Text);
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            foreach (ILogger l in this)
                l.AddLog(Level, TextFormat, args);
        }

        public void AddLog(String category, LogLevel Level, String Text)
        {
            foreach (ILogger l in this)
                l.AddLog(category, Level, Text);
        }
        public void AddLog(String category, LogLevel Level, object Text)
        {
            foreach (ILogger l in this)
                l.AddLog(category, Level, Text);
        }
        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            foreach (ILogger l in this)
                l.AddLog(category, Level, TextFormat, args);
        }

        private String _Prefix;
        public String Prefix
        {
            get { return _Prefix; }
            set
            {
                _Prefix = value;
                // Setters push the value only to the loggers present now; loggers added later keep
                // their own values until the property is set again.
                foreach (ILogger l in this) l.Prefix = this.Prefix;
            }
        }

        private String _Suffix;
        public String Suffix
        {
            get { return _Suffix; }
            set
            {
                _Suffix = value;
                foreach (ILogger l in this) l.Suffix = this.Suffix;
            }
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set 
            {
                _IsEnabled = value;
                foreach (ILogger l in this) l.IsEnabled = this.IsEnabled;
            }
        }


        private SynchronizedList<LogLevel> _LevelHighLimit;
        public SynchronizedList<LogLevel> LevelHighLimit 
        {
            get
            {
                return _LevelHighLimit;
            }
            set
            {
                _LevelHighLimit = value;
                foreach (ILogger l in this) l.LevelHighLimit = this._LevelHighLimit;
            }
        }

        #endregion

        /// <summary>
        /// szalas lokesa restar-ol
        /// </summary>
        public void Restart()
        {
            // Start is called again only on members that are FileLoggerThread; other members are
            // not touched.
            foreach(ILogger l in this)
            {
                if (l is FileLoggerThread)
                {
                    (l as FileLoggerThread).Start();
                }
            }
        }
        public MultiLogger()
        {
            // These are set while the list is still empty, so nothing is propagated, and
            // LevelHighLimit stays null.
            this.IsEnabled = true;
            this.Prefix = "";
            this.Suffix = "";

        }
    }

    /// <summary>
    ///  Adattartály a késöbbi razolásra
    /// </summary>
    public class NullLogger : ILogger
    {
        #region üzenetek bedobása

        /// <summary>
        /// Every AddLog overload discards its input without reading IsEnabled or LevelHighLimit;
        /// the properties only store values.
        /// </summary>
        public void AddLog(LogLevel Level, String Text)
        {
        }

        public void AddLog(LogLevel Level, object Text)
        {
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
        }

        public void AddLog(String category, LogLevel Level, String Text)
        {
        }
        public void AddLog(String category, LogLevel Level, object Text)
        {
        }
        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
        }

        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
        #endregion

        public NullLogger()
        {
            IsEnabled = true;
            Prefix = "";
            Suffix = "";
        }
    }

    /// <summary>
    ///  Adattartály a késöbbi razolásra
    /// </summary>
    public class TextBoxLogger : ILogger
    {
        /// <summary>
        /// Captured at construction; the logger must be built on the UI thread for the same reason
        /// as ListBoxLogger.
        /// </summary>
        private System.Threading.SynchronizationContext Context;

        /// <summary>
        /// Maximális sorok
        /// </summary>
        private Int32 _LineMaxCount;
        public Int32 LineMaxCount
        {
            get
            {
                return _LineMaxCount;
            }
            set
            {
                // Counts two extra characters per removed line for the CRLF that AddLog appends,
                // and cuts the leading part of Text in one assignment. With a limit of 200 and 205
                // lines, 205-200+1 = 6 leading lines go, leaving room for the next line.
                _LineMaxCount = value;
                // bemásoljuk
                System.Threading.SendOrPostCallback a = o =>
                {
                    // ha kell volt akkor csökkentjük
                    if (TextBox.Lines.Length >= _LineMaxCount && TextBox.Lines.Length != 0)
                    {
                        Int32 lineToRemove = TextBox.Lines.Length - _LineMaxCount + 1;
                        Int32 chartoRemove = 0;
                        for (Int32 i = 0; i < lineToRemove; ++i)
                            chartoRemove += (TextBox.Lines[i].Length + 2);

                        TextBox.Text = TextBox.Text.Substring(chartoRemove);
                    }
                };
                Context.Post(a, null);
            }
        }
        /// <summary>
        /// Ex a fájltartály
        /// </summary>
        private System.Windows.Forms.TextBox TextBox;

        public TextBoxLogger(System.Windows.Forms.TextBox TextBox)
            : this(TextBox, 200)
        {
        }

        public TextBoxLogger(System.Windows.Forms.TextBox TextBox, Int32 LineMaxCount)
        {
            Context = System.Threading.SynchronizationContext.Current;
            this.TextBox = TextBox;
            Prefix = "";
            Suffix = "";
            IsEnabled = true;

            // Assigning through the setter trims any text already in the box to the limit.
            this.LineMaxCount = LineMaxCount;
        }
        #region üzenetek bedobása

        public void AddLog(LogLevel Level, String Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog("", Level, TextFormat, args);
        }

        /// <summary>
        /// Szöveg bedobása a loggerbe,szinkronizálva
        /// </summary>
        /// <param name="category"></param>
        /// <param name="Level"></param>
        /// <param name="Text"></param>
        public void AddLog(String category, LogLevel Level, String Text)
        {
            // ErrorForDeveloper gets no exemption here.
            if (!IsEnabled || !LevelHighLimit.Contains(Level))
                return;

            System.Threading.SendOrPostCallback a = o =>
                {
				bool _fi = false;
				try
				{
                                    // Trimming runs before each append, with the same line
                                    // arithmetic as the LineMaxCount setter.
                                    if (TextBox.Lines.Length >= _LineMaxCount && TextBox.Lines.Length != 0 && !_fi)
                                    {
                                        Int32 lineToRemove = TextBox.Lines.Length - _LineMaxCount + 1;
                                        Int32 chartoRemove = 0;
                                        for (Int32 i = 0; i < lineToRemove; ++i)
                                            chartoRemove += (TextBox.Lines[i].Length + 2);

                                        TextBox.Text = TextBox.Text.Substring(chartoRemove);

                                        _fi = true;
                                    }
                                    else _fi = true;

                                    // Placing the caret at the end and assigning SelectedText
                                    // inserts the line there without rebuilding all of Text. The
                                    // level appears by its enum name through String.Format, and
                                    // the whole-second timestamp is read when the callback runs on
                                    // the UI thread.
                                    TextBox.SelectionStart = TextBox.Text.Length;
                                    TextBox.SelectedText += String.Format("[{0}]({5}) {1}: {2}{3}{4}\r\n", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), category, this.Prefix, Text, this.Suffix, Level);
				}
				catch {}
				};

            // A Post that throws, for example with a null Context, drops the message without an
            // error.
            try
            {
                Context.Post(a, null);
            }
            catch
            {}
        }
        public void AddLog(String category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }

        public void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args)
        {
            AddLog(category, Level, String.Format(TextFormat, args));
        }

        public String Prefix { get; set; }
        public String Suffix { get; set; }
        public bool IsEnabled { get; set; }
        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
        #endregion
    }
}
