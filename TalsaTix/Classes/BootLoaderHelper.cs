/*
 * Finds firmware files named <fileName>.<version>.<extension> in a directory and loads their
 * bytes. The version is the second dot-separated field of the name, read by
 * GetFirmwareFileVersion, which the search, sort and comparison methods all rely on. The data
 * loaders remove a 16-byte header when a file starts with the ASCII text HEXENC, whose bytes come
 * from GetBytesFromString. The directory searches return -1 when the directory is missing or
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TalsaTix.Classes
{
    public static class BootLoaderHelper
    {
        /// <summary>
        /// Csak a legnagyobb verzó kod
        /// </summary>
        public static int GetLatestFirmwareVersion(string fileName, string firmwareDirectory, string firmwareExtension)
        {
            DirectoryInfo di = new DirectoryInfo(firmwareDirectory);
            if (!di.Exists)
                return -1;
            //Fájlok listázása
            List<FileInfo> files = new List<FileInfo>(di.GetFiles(string.Format("{0}.*.{1}", fileName, firmwareExtension.TrimStart(new char[] { '.' } ))));
            if (files.Count == 0)
                return -1;
            // Sorts by version, highest first, by subtracting versions, so versions 3, 12 and 7
            // sort as 12, 7, 3 and 12 is returned. The search pattern trims a leading dot from the
            // extension, so ".hex" and "hex" both give "name.*.hex".
            files.Sort(delegate(FileInfo f1, FileInfo f2)
            {
                return GetFirmwareFileVersion(f2) - GetFirmwareFileVersion(f1);
            });
           
            FileInfo newestFile = files[0];
            
            return GetFirmwareFileVersion(newestFile);
        }

        public static int GetSelectedFirmwareVersion(string fileName, string firmwareDirectory, string firmwareExtension, FileInfo firmwareFile)
        {
            DirectoryInfo di = new DirectoryInfo(firmwareDirectory);
            if (!di.Exists)
                return -1;
            
            List<FileInfo> files = new List<FileInfo>(di.GetFiles(string.Format("{0}.*.{1}", fileName, firmwareExtension.TrimStart(new char[] { '.' }))));
            if (files.Count == 0)
                return -1;

            foreach (FileInfo f in files)
            {
                // Only names are compared, so a firmwareFile from another folder counts as
                // selected when a file with the same name is in firmwareDirectory. Its version is
                // then read from firmwareFile itself.
                if(f.Name == firmwareFile.Name)
                    return GetFirmwareFileVersion(firmwareFile);
            }
            
            return -1;

        }

        public static int GetFirmwareFileVersion(FileInfo fi)
        {
            // "ctrl.12.hex" gives 12. A name with fewer than three parts gives 0, and so does a
            // second field that is not a number, because TryParse leaves ver at 0.
            string[] fileNameParts = fi.Name.Split(new char[] { '.' });
            if (fileNameParts.Length < 3)
                return 0;

            int ver = 0;
            int.TryParse(fileNameParts[1], out ver);
            
            return ver;            
        }

        public static int FirmwareComparison(FileInfo a, FileInfo b)
        {
            // Gives descending order for List.Sort: a negative result puts a, the higher version,
            // first.
            return GetFirmwareFileVersion(b) - GetFirmwareFileVersion(a);
        }

        public static byte[] GetFirmwareData(byte verzio, string fileName, string firmareDirectory, string firmwareExtension)
        {
            FileInfo fi;
            // GetFirmware returns verzio on a match, so a request for version 0 also fails the < 1
            // test and returns null. Because verzio is a byte, only versions 0 to 255 can be
            // requested.
            if (GetFirmware(verzio, fileName, firmareDirectory, firmwareExtension.TrimStart(new char[] { '.' }), out fi) < 1)
                return null;
            byte[] content = File.ReadAllBytes(fi.FullName);

            byte[] hexEnc = GetBytesFromString("HEXENC");
            
            // The file needs at least six bytes for this check. Any mismatch returns the file
            // unchanged, while a HEXENC header causes the first 16 bytes to be dropped.
            for (int i = 0; i < hexEnc.Length; i++ )
                if (content[i] != hexEnc[i])
                    return content;

            byte[] newContent = new byte[content.Length - 16];
            Buffer.BlockCopy(content, 16, newContent, 0, newContent.Length);
            content = newContent;


            return content;
        }

        public static byte[] GetSelectedFirmwareData(byte verzio, string fileName, string firmareDirectory, string firmwareExtension, FileInfo fi)
        {            
            byte[] content = File.ReadAllBytes(fi.FullName);

            byte[] hexEnc = GetBytesFromString("HEXENC");

            for(int i = 0; i < hexEnc.Length; i++)
                if (content[i] != hexEnc[i])
                    return content;

            byte[] newContent = new byte[content.Length - 16];
            Buffer.BlockCopy(content, 16, newContent, 0, newContent.Length);
            content = newContent;


            return content;
        }

        public static int GetFirmware(byte verzio, string fileName, string firmareDirectory, string firmwareExtension, out FileInfo fi)
        {
            fi = null;

            DirectoryInfo di = new DirectoryInfo(firmareDirectory);
            if (!di.Exists)
                return -1;
            //Fájlok listázása
            List<FileInfo> files = new List<FileInfo>(di.GetFiles(string.Format("{0}.*.{1}", fileName, firmwareExtension.TrimStart(new char[] { '.' }))));
            if (files.Count == 0)
                return -1;

            foreach (FileInfo f in files)
            {
                try
                {
                    // The first file in GetFiles order whose version matches is returned:
                    // "x.5.hex" and "x.05.hex" both parse to 5, and whichever is listed first
                    // wins.
                    if (GetFirmwareFileVersion(f) == verzio)
                    {
                        fi = f;
                        return verzio;
                    }
                }
                catch { }
            }

            return -1;
        }
        
        public static ushort GetProjectVersionFromFileName(FileInfo fi)
        {
            if (fi == null)
                return 0;

            string fileName = fi.Name;


            if (string.IsNullOrEmpty(fileName))
                return 0;

            //Ahhoz, hogy saját projekt legyen, a CSxxx.xxx.xxx.xxxxxx.CSbin fájlformátumúnak kell lennie
            //Első mező a CSxxx, xxx a projekt száma
            if (!fileName.ToUpperInvariant().StartsWith("CS"))
                return 0;

            string baseName = Path.GetFileNameWithoutExtension(fileName);
            if (string.IsNullOrEmpty(fileName))
                return 0;

            // "CS123.001.002.000001.CSbin" loses its extension, is split on '.' and '_', and
            // "CS123" becomes 123. Replace is case-sensitive, so "cs123..." passes the StartsWith
            // check but fails to parse and gives 0. A number above 65535 also gives 0.
            string[] fileNameParts = baseName.Split(new char[] { '.', '_' });

            ushort result = 0;
            ushort.TryParse(fileNameParts[0].Replace("CS", ""), out result);

            return result;
        }

        public static string GetHardwareStringFromFileName(string fileName)
        {
            return string.Empty;
        }

        public static byte[] GetBytesFromString(string s)
        {
            char[] cArr;
            byte[] byteArr;
            int strLength = s.Length;
            byteArr = new byte[strLength];
            cArr = s.ToCharArray();

            int i;
            int dataArrLength;

            for (i = 0; i < byteArr.Length; i++)
            {
                byteArr[i] = 0;
            }

            dataArrLength = strLength;

            if (cArr.Length < strLength)
                dataArrLength = cArr.Length;

            for (i = 0; i < dataArrLength; i++)
            {
                byte[] tmpByteArr;
                // Keeps byte 0 of the char's BitConverter bytes, which is the low byte on
                // little-endian hosts, so each character of "HEXENC" becomes its one-byte ASCII
                // code.
                tmpByteArr = BitConverter.GetBytes(cArr[i]);
                byteArr[i] = tmpByteArr[0];
            }

            return byteArr;
        }

    }
}
