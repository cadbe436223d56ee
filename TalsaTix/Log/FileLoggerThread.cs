/*
 * Buffers formatted log lines in memory and lets a background thread flush them into a file of
 * fixed, preallocated length. AddLog appends to the StringBuilder in the shared LogInfo under its
 * Lock. The thread started by the constructor takes and clears that text under the same lock, then
 * writes it at the offset stored as an Int64 in the file's first 8 bytes. When that offset reaches
 * FileSize, the file is rotated and a new one created. Stop clears IsActive, and the thread makes
 * one last pass before exiting.
 */
using System;
using System.IO;
using TalsaTix.Collections;
using System.Text;
using System.Globalization;
using System.Threading;

namespace TalsaTix.Log
{
    public class FileLoggerThread : ILogger
    {
        /// <summary>
        /// Code page 1250 is used for the bytes whenever the constructor gets a null encoding.
        /// </summary>
        private static Encoding _DefaultEncoding = System.Text.Encoding.GetEncoding(1250);

        private Encoding _Encoding;
        private string _FileName;

        private Thread _Thread;
        public Thread Thread { get { return _Thread; } }

        public int FileSize { get; set; }

        public int FileCount { get; set; }

        /// <summary>
        /// Seconds added to the current time after each flush to set LogInfo.NextWrite.
        /// </summary>
        private int FileWriteMaxTime { get; set; }

        /// <summary>
        /// Character count compared with the buffered text length when deciding whether to hold a
        /// flush back.
        /// </summary>
        private int FileWriteMaxSize { get; set; }

        private object _LockIsActive;
        private bool _IsActive;
        public bool IsActive
        {
            get
            {
                lock (_LockIsActive)
                {
                    return _IsActive;
                }
            }
            set
            {
                lock (_LockIsActive)
                {
                    _IsActive = value;
                }
            }
        }

        public FileLoggerThread(string FileName)
            : this(FileName, 1024 * 1024, 10, null)
        {
        }

        public FileLoggerThread(string FileName, int FileSize)
            : this(FileName, FileSize, 10, null)
        {
        }

        public FileLoggerThread(string FileName, int FileSize, int FileCount)
            : this(FileName, FileSize, FileCount, null)
        {
        }

        public FileLoggerThread(string FileName, int FileSize, Encoding encoding)
            : this(FileName, FileSize, 10, encoding)
        {
        }

        /// <summary>
        /// Through this chain the defaults are 1048576-byte files, 10 files, a 2-second interval
        /// and a 1024-character threshold.
        /// </summary>
        public FileLoggerThread(string FileName, int FileSize, int FileCount, Encoding encoding)
            : this(FileName, FileSize, FileCount, encoding, 2, 1024)
        {
        }

        private LogInfo _LogInfo = new LogInfo();

        /// <summary>
        /// Per-file state shared by AddLog and the writer thread. Text is the pending output,
        /// NextWrite and ErrorCnt steer flushing, and Lock guards Text between the two threads.
        /// </summary>
        public class LogInfo
        {
            public string FileName;
            public DateTime NextWrite;
            public System.Text.StringBuilder Text;
            public int ErrorCnt;
            public object Lock;
        }

        public FileLoggerThread(string fileName, int fileSize, int fileCount, Encoding encoding, int fileWriteMaxTime, int fileWriteMaxSize)
        {
            FileWriteMaxSize = fileWriteMaxSize;
            FileWriteMaxTime = fileWriteMaxTime;
            FileSize = fileSize;
            FileCount = fileCount;
            _FileName = fileName;
            _Encoding = encoding;
            Prefix = "";
            Suffix = "";
            IsEnabled = true;

            _LogInfo = new LogInfo();
            _LogInfo.FileName = _FileName;
            _LogInfo.NextWrite = DateTime.Now;
            _LogInfo.Lock = new object();
            _LogInfo.Text = new StringBuilder();

            // The lock object must exist before Start, which sets IsActive through the locking
            // property.
            _LockIsActive = new object();
            Start();
        }

        public void Start()
        {
            IsActive = true;
            _Thread = new Thread(ThreadProcess);
            _Thread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
            _Thread.IsBackground = true;
            _Thread.Name = "File Logger Thread";
            _Thread.Start();
        }

        public void Stop()
        {
            IsActive = false;
        }

        /// <summary>
        /// Returns only after Stop, since the thread loops until it sees IsActive false.
        /// </summary>
        public void Join()
        {
            _Thread.Join();
        }

        private void ThreadProcess()
        {
            bool isActive = true;
            bool changeFile = false;
            string myFileName = string.Empty;
            byte[] currentSize = new byte[8];
            long writeOffset = 0;

            DateTime date = DateTime.Now;
            int cnt = 0;

            LogInfo myLogInfo = _LogInfo;

            while (isActive)
            {
                try
                {
                    // Copying the flag into a local lets the current pass finish after Stop. That
                    // pass skips both the sleep and the hold-back check, so buffered text gets one
                    // last flush attempt before the loop ends.
                    if (!IsActive)
                        isActive = false;

                    if (isActive)
                        Thread.Sleep(5);

                    // The comparison time is refreshed only when the counter runs out, which is
                    // once every 21 passes.
                    if (cnt-- == 0)
                    {
                        date = DateTime.Now;
                        cnt = 20;
                    }

                    try
                    {
                        // A pass writes nothing when the buffer is empty. It also holds back while
                        // NextWrite is later than date and the buffer exceeds FileWriteMaxSize
                        // characters. With the defaults, 500 buffered characters are flushed at
                        // once, while 2000 wait until 2 seconds after the last flush.
                        if (myLogInfo.Text.Length == 0)
                        {
                            continue;
                        }
                        else if (myLogInfo.NextWrite > date && myLogInfo.Text.Length > FileWriteMaxSize && isActive)
                        {
                            continue;
                        }
                        myFileName = myLogInfo.FileName;
                        if (File.Exists(myFileName))
                        {
                            changeFile = false;
                            using (FileStream fs = File.Open(myFileName, FileMode.Open))
                            {
                                // The header holds the offset just past the written data, in
                                // BitConverter's machine byte order.
                                fs.Read(currentSize, 0, 8);
                                writeOffset = BitConverter.ToInt64(currentSize, 0);
                                if (writeOffset < FileSize)
                                {
                                    byte[] byteToWrite;
                                    // Taking and clearing the text in one locked step keeps lines
                                    // that AddLog appends during the file write for the next pass.
                                    lock (myLogInfo.Lock)
                                    {
                                        byteToWrite = _Encoding == null ? _DefaultEncoding.GetBytes(myLogInfo.Text.ToString()) : _Encoding.GetBytes(myLogInfo.Text.ToString());
                                        myLogInfo.NextWrite = DateTime.Now.AddSeconds(FileWriteMaxTime);
                                        myLogInfo.Text.Length = 0;
                                    }
                                    fs.Seek(-8, System.IO.SeekOrigin.Current);
                                    writeOffset += byteToWrite.Length;
                                    fs.Write(BitConverter.GetBytes(writeOffset), 0, 8);
                                    // After the header write the position is 8, so seeking by the
                                    // old offset minus 8 lands on the old end of the data.
                                    // Example: offset 10 and 30 new bytes store 40, the seek moves
                                    // by 2 to position 10, and the bytes fill 10 to 39. Writes
                                    // aren't clipped at FileSize, so the next pass may see offset
                                    // >= FileSize and rotate.
                                    fs.Seek(writeOffset - byteToWrite.Length - 8, System.IO.SeekOrigin.Current);
                                    fs.Write(byteToWrite, 0, byteToWrite.Length);
                                    myLogInfo.ErrorCnt = 0;
                                }
                                else
                                    changeFile = true;
                            }

                            // Rotation runs after the using block so the stream is closed before
                            // the file is renamed. The buffered text stays and goes to the new
                            // file on a later pass.
                            if (changeFile)
                            {
                                ShiftLogFile(myFileName);
                                CreateFile(myFileName);
                            }
                        }
                        else
                        {
                            // A missing file is only created on this pass; the text waits for the
                            // next one.
                            CreateFile(myFileName);
                        }
                    }
                    catch
                    {
                        try
                        {
                            if (myLogInfo != null && myLogInfo.Text != null)
                            {
                                myLogInfo.ErrorCnt++;
                                // A successful write resets ErrorCnt, so the buffer is discarded
                                // on the sixth failure in a row.
                                if (myLogInfo.ErrorCnt > 5)
                                {
                                    myLogInfo.Text.Length = 0;
                                }
                            }
                        }
                        catch
                        {
                            
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lays out a new file: 8 header bytes, CR LF, then zeros up to FileSize. The header is set
        /// to 10, the position after those bytes, so the first flush starts right after the line
        /// break. File.Create truncates any existing file of that name.
        /// </summary>
        private void CreateFile(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
            {
                byte[] position = new byte[8 + 2];
                position[8] = 13;
                position[9] = 10;

                fs.Write(position, 0, 10);

                long pos = fs.Position;

                fs.Seek(0, SeekOrigin.Begin);

                fs.Write(BitConverter.GetBytes(pos), 0, 8);
                fs.SetLength(FileSize);
            }
        }

        /// <summary>
        /// Rotation is driven by the stored offset, not by file length, since the preallocated file
        /// is always at least FileSize long. Copies move up one number starting from the highest,
        /// those numbered FileCount - 1 or above are deleted, and the live file becomes "~01".
        /// </summary>
        private void ShiftLogFile(string fileName)
        {
            string extension = System.IO.Path.GetExtension(fileName);
            string path = fileName;
            int i = 1;
            while (File.Exists(path + "~" + i.ToString("00")))
                i++;

            for (int j = i - 1; j > 0; j--)
            {
                if (j < FileCount - 1)
                    File.Move(path + "~" + j.ToString("00"), path + "~" + (j + 1).ToString("00"));
                else
                    File.Delete(path + "~" + j.ToString("00"));
            }
            File.Move(path, path + "~01");
        }

        public void AddLog(string Text)
        {
            AddLog("", LogLevel.Information, Text);
        }

        public void AddLog(LogLevel Level, string Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLog("", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, string TextFormat, params object[] args)
        {
            AddLog("", Level, string.Format(TextFormat, args));
        }

        public void AddLog(string category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }

        public void AddLog(string category, LogLevel Level, string TextFormat, params object[] args)
        {
            AddLog(category, Level, string.Format(TextFormat, args));
        }

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public bool IsEnabled { get; set; }

        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }

        private static string LogLevelToString(LogLevel l)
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
        public void AddLog(string category, LogLevel Level, string Text)
        {
            if (!IsEnabled)
                return;
            // ErrorForDeveloper passes whatever LevelHighLimit holds; every other level must be in
            // the list.
            if (!LevelHighLimit.Contains(Level) && !(Level == LogLevel.ErrorForDeveloper))
                return;

            try
            {
                lock (_LogInfo.Lock)
                {
                    // The timestamp is taken at call time with milliseconds, giving lines like
                    // "[yyyy.MM.dd HH:mm:ss.fff](Warning) Net: >text<" followed by CR LF.
                    _LogInfo.Text.AppendFormat("[{0}]({5}) {1}: {2}{3}{4}\r\n", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff"), category, Prefix, Text, Suffix, LogLevelToString(Level));
                }
            }
            catch { }
        }
    }
}
