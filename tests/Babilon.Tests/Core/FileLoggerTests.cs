/*
 * Checks that a MultiLogger feeding a FileLoggerThread writes to the file only entries whose level
 * is in LevelHighLimit, here Error and Information, so the Debug line never appears.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using TalsaTix.Collections;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Core
{
    public class FileLoggerTests
    {
        [Fact]
        public void File_logger_writes_lines_only_at_the_levels_it_is_set_to()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core-log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "Log.txt");

            // As the server sets up its program log.
            MultiLogger logger = new MultiLogger();
            FileLoggerThread flt = new FileLoggerThread(file, 64 * 1024, 10);
            logger.Add(flt);
            logger.LevelHighLimit = new SynchronizedList<LogLevel> { LogLevel.Error, LogLevel.Information };

            logger.AddLog("teszt", LogLevel.Debug, "debug sor");
            logger.AddLog("teszt", LogLevel.Information, "info sor");
            logger.AddLog("teszt", LogLevel.Error, "hiba sor");

            string text = "";
            DateTime end = DateTime.Now.AddSeconds(10);
            // The thread writes asynchronously, so the file is polled every 50 ms for up to 10
            // seconds until the last line appears. The file is opened with FileShare.ReadWrite
            // because the logger may still hold it, and it is decoded as code page 1250.
            while (DateTime.Now < end && !text.Contains("hiba sor"))
            {
                Thread.Sleep(50);
                if (File.Exists(file))
                {
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(1250)))
                        text = sr.ReadToEnd();
                }
            }
            // The thread is stopped and joined before the folder is deleted, so deletion happens
            // only after the thread has ended.
            flt.Stop();
            flt.Join();

            Assert.Contains("(Information) teszt: info sor", text);
            Assert.Contains("(Error) teszt: hiba sor", text);
            Assert.DoesNotContain("debug sor", text);
            Directory.Delete(dir, true);
        }
    }
}
