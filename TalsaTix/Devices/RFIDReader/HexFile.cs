using System;
using System.Collections.Generic;

namespace TalsaTix.Classes
{
    /// <summary>
    /// An Intel HEX firmware image read line by line into HexRecords. ToArray gives the bytes from
    /// the lowest to the highest data address; gaps hold 0xFF, the value of erased flash.
    /// </summary>
    public class HexFile
    {
        private readonly List<HexRecord> _records = new List<HexRecord>();
        private readonly List<int> _addresses = new List<int>();

        /// <summary>
        /// Empty lines are skipped; reading stops at the end-of-file record. Extended segment and
        /// linear address records move the base of the data records after them.
        /// </summary>
        public void Load(string[] lines)
        {
            int baseAddress = 0;
            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                HexRecord r = new HexRecord(line.Trim());
                if (r.Type == RecordTypeField.EndOfFile) break;
                if (r.Type == RecordTypeField.ExtendedSegmentAddress)
                    baseAddress = ((r.Data[0] << 8) | r.Data[1]) << 4;
                else if (r.Type == RecordTypeField.ExtendedLinearAddress)
                    baseAddress = ((r.Data[0] << 8) | r.Data[1]) << 16;
                else if (r.Type == RecordTypeField.Data)
                {
                    _records.Add(r);
                    _addresses.Add(baseAddress + r.Address);
                }
            }
        }

        public byte[] ToArray()
        {
            if (_records.Count == 0) return new byte[0];
            int min = int.MaxValue, max = 0;
            for (int i = 0; i < _records.Count; i++)
            {
                min = Math.Min(min, _addresses[i]);
                max = Math.Max(max, _addresses[i] + _records[i].Data.Length);
            }
            byte[] image = new byte[max - min];
            for (int i = 0; i < image.Length; i++) image[i] = 0xFF;
            for (int i = 0; i < _records.Count; i++)
                Buffer.BlockCopy(_records[i].Data, 0, image, _addresses[i] - min, _records[i].Data.Length);
            return image;
        }
    }
}
