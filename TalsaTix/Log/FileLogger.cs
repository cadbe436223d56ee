/*
 * Writes formatted text lines to a size-rotated file, one append per entry. AddLog filters by
 * IsEnabled and LevelHighLimit, then starts AddLogBase through a delegate's BeginInvoke so the
 * caller doesn't wait for the file. AddLogBase rotates the file once it exceeds FileSize, then
 * appends the line, trying up to ten times.
 */
using System;
using System.Text;
using TalsaTix.Collections;
using System.IO;

namespace TalsaTix.Log
{
    public class FileLogger : ILogger
    {
        private string FileName;

        /// <summary>
        /// Defaults are 1048576-byte files, 10 files in all, and no explicit encoding.
        /// </summary>
        public FileLogger(string FileName)
            : this(FileName, 1024 * 1024, 10, null)
        {
        }

        public FileLogger(string FileName, int FileSize)
            : this(FileName, FileSize, 10, null)
        {
        }

        public FileLogger(string FileName, int FileSize, int FileCount)
            : this(FileName, FileSize, FileCount, null)
        {
        }

        public FileLogger(string FileName, int FileSize, Encoding encoding)
            : this(FileName, FileSize, 10, encoding)
        {
        }

        public FileLogger(string FileName, int FileSize, int FileCount, Encoding encoding)
        {
            this.FileSize = FileSize;
            this.FileCount = FileCount;
            this.FileName = FileName;
            this.encoding = encoding;
            Prefix = "";
            Suffix = "";
            IsEnabled = true;
        }

        public int FileSize { get; set; }

        public int FileCount { get; set; }

        public Encoding encoding;

        /// <summary>
        /// Shifts the "~NN" copies up one number, starting from the highest, deletes those numbered
        /// FileCount - 1 or above, and moves the live file to "~01". With FileCount 10, at most ~01
        /// to ~09 remain beside the live file.
        /// </summary>
        private void ShiftLogFile()
        {
            string extension = System.IO.Path.GetExtension(FileName);
            string path = FileName;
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

        private delegate void AddLogDelegate(string category, LogLevel Level, string Text);

        private void AddLogBase(string category, LogLevel Level, string Text)
        {
            // The timestamp is taken when the asynchronous call runs, not when AddLog was called,
            // so lines from calls made close together can land out of order.
            Text = string.Format("[{0}]({5}) {1}: {2}{3}{4}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), category, Prefix, Text, Suffix, Level);

            int retry = 0;
            // Each failed rotation or append uses one try; after ten failures the entry is dropped
            // without notice.
            while (retry < 10)
            {
                try
                {
                    FileInfo fi = new FileInfo(FileName);
                    if (fi.Exists && fi.Length > FileSize)
                        ShiftLogFile();
                    // With no encoding given, File.AppendAllText writes UTF-8 without a byte order
                    // mark.
                    if (encoding == null)
                        File.AppendAllText(FileName, Text + "\r\n");
                    else
                        File.AppendAllText(FileName, Text + "\r\n", encoding);
                    return;
                }
                catch
                {
                    retry++;
                }
            }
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

        public void AddLog(string category, LogLevel Level, string Text)
        {
            if (!IsEnabled || !LevelHighLimit.Contains(Level))
                return;
            AddLogDelegate d = new AddLogDelegate(AddLogBase);
            // BeginInvoke runs AddLogBase on another thread, and the caller returns without
            // waiting for the write.
            d.BeginInvoke(category, Level, Text, null, null);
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
    }
}
