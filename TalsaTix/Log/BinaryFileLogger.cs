/*
 * Appends raw byte blocks to a size-rotated file from a background thread. AddLog puts data on a
 * SynchronizedQueue. The thread started by the constructor peeks each entry, appends it, and
 * dequeues it only after the write succeeds, so a failed entry stays at the head and is retried.
 * Stop clears the IsActive flag that the thread polls.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using TalsaTix.Collections;

namespace TalsaTix.Log
{
    public class BinaryFileLogger
    {
        private string FileName;

        private Thread _Thread;

        private SynchronizedQueue<byte[]> _LogQueue;

        private object _LockIsActive;

        private bool _IsActive;

        private UInt32 _fileCount;
        private UInt32 _fileSize;

        public BinaryFileLogger(string FileName, UInt32 fileCount = 50, UInt32 fileSize = 1024*1024, UInt32 maxQueueCount = 10000)
        {
            this.FileName = FileName;
            _fileCount = fileCount;
            _fileSize = fileSize;

            _LockIsActive = new object();
            _IsActive = true;

            _LogQueue = new SynchronizedQueue<byte[]>(true, maxQueueCount, true);

            _Thread = new Thread(threadProcess);
            _Thread.IsBackground = true;
            _Thread.Name = "Binary File Logger Thread";
            _Thread.Start();
        }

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

        /// <summary>
        /// If Enqueue throws SynchronizedQueueException, one entry is removed from the head of the
        /// queue and data itself is not queued.
        /// </summary>
        public void AddLog(byte[] data)
        {
            try
            {
                _LogQueue.Enqueue(data);
            }
            catch (SynchronizedQueueException e)
            {
                e.ToString();
                _LogQueue.Dequeue();
            }
        }

        public void Stop()
        {
            IsActive = false;
        }

        private void threadProcess()
        {
            byte[] Data;
            FileStream fs;
            BinaryWriter br;
            DateTime LastDateTime = DateTime.Now;
            
            // The inner loop doesn't check IsActive, so Stop takes effect only after the queue has
            // been emptied.
            while (IsActive)
            {
                try
                {
                    while(_LogQueue.Count > 0)
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(FileName);
                            // Rotation triggers only when the existing file is already longer than
                            // _fileSize, so one write can push it past the limit before the next
                            // check moves it away.
                            if (fi.Exists && fi.Length > _fileSize)
                                ShiftLogFile();

                            Data = _LogQueue.Peek();
                            fs = new FileStream(FileName, FileMode.Append);
                            br = new BinaryWriter(fs);
                            br.Write(Data);
                            br.Close();
                            fs.Close();
                            _LogQueue.Dequeue();
                        }
                        catch
                        {
                            // A failed rotation, open or write leaves the entry queued and pauses
                            // one second before trying the same entry again.
                            Thread.Sleep(1000);
                        }
                        Thread.Sleep(1);
                    }
                    Thread.Sleep(10);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Finds the first missing "~NN" suffix. It then shifts each copy up one number, starting
        /// from the highest so that no rename lands on an existing file, and deletes copies
        /// numbered _fileCount - 1 or above. Finally it renames the live file to "~01". Example
        /// with _fileCount 3 and ~01, ~02 present: ~02 is deleted, ~01 becomes ~02, and the file
        /// becomes ~01.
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
                if (j < _fileCount - 1)
                    File.Move(path + "~" + j.ToString("00"), path + "~" + (j + 1).ToString("00"));
                else
                    File.Delete(path + "~" + j.ToString("00"));
            }
            File.Move(path, path + "~01");
        }

    }
}
