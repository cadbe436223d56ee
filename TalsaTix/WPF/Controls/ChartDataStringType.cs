/*
 * Pairs a numeric key with a display string, so points can be ordered by number but labelled with
 * text; ToString returns the label.
 */
using System;

namespace TalsaTix.WPF.Controls
{
    public class ChartDataStringType : IComparable
    {
        private double _key;
        private string _keyString;

        public ChartDataStringType()
        {
            _key = 0.0;
            _keyString = "0.0";
        }

        public ChartDataStringType(double key)
        {
            _key = key;
            _keyString = key.ToString();
        }

        public ChartDataStringType(double key, string keyString)
        {
            _key = key;
            _keyString = keyString;
        }

        /// <summary>
        /// The int key is stored as a double, so 3 and 3.0 compare equal.
        /// </summary>
        public ChartDataStringType(int key, string keyString)
        {
            _key = key;
            _keyString = keyString;
        }

        public double Key { get { return _key; } }

        public string KeyString
        {
            get { return _keyString; }
        }

        public override string ToString()
        {
            return KeyString;
        }

        /// <summary>
        /// Orders by Key alone and ignores KeyString. Null, or any object that is not a
        /// ChartDataStringType, compares as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            ChartDataStringType compare = obj as ChartDataStringType;
            if (compare == null)
                return 0;
            else if (this.Key < compare.Key)
                return -1;
            else if (this.Key > compare.Key)
                return 1;
            else
                return 0;
        }
    }
}
