/*
 * Stores a chart series as three parallel lists of keys, values and points, plus a sorted map from
 * long keys to list positions for key-range queries. Every Add path converts the value to double,
 * and a point's X is either the number of points already stored when it was added or, for a
 * DateTime key, the key's Ticks. Only Add(IComparable, IComparable) fills the key map, so
 * GetData(long, long) and GetDataKeys(long, long) see only those points, while the positional
 * overloads see all of them. Single adds raise ChartDataAddedEvent, and AddRange raises one
 * ChartDataRangeAddedEvent after storing every item.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace TalsaTix.WPF.Controls
{
    public class ChartDataAddedEventArgs : EventArgs
    {
        private double _Key;
        private double _Value;

        public double Key { get { return _Key; } }
        public double Value { get { return _Value; } }

        public ChartDataAddedEventArgs(double key, double value)
        {
            this._Key = key;
            this._Value = value;
        }
    }

    public class ChartDataRangeAddedEventArgs : EventArgs
    {
        private System.Windows.Point[] _Points;

        public System.Windows.Point[] Points { get { return _Points; } }

        public ChartDataRangeAddedEventArgs(System.Windows.Point[] points)
        {
            this._Points = points;
        }
    }

    public class ChartData : IChartData, IDisposable
    {
        /// <summary>
        /// GetEnumerator reads this dictionary and RemoveAt trims it, but no Add overload writes to
        /// it.
        /// </summary>
        private OrderedDictionary _DataSet;

        /// <summary>
        /// Parallel lists: position i in each list describes the same point, so every add and
        /// remove must change all three together. Keys hold the caller's key object, or the
        /// position as a boxed double for Add(IComparable) and AddRange.
        /// </summary>
        private List<IComparable> _dataSetKeys;
        private List<IComparable> _dataSetValues;
        private List<System.Windows.Point> _dataSetPoints;

        /// <summary>
        /// Maps a long key (DateTime ticks, or the point count at insertion for other keys) to the
        /// point's position in the lists. Because it is sorted, it enumerates in ascending key
        /// order.
        /// </summary>
        private SortedDictionary<long, int> _keyIndex;

        public double _MinValue;
        public double _MaxValue;


        public ChartData()
        {
            _DataSet = new OrderedDictionary();
            _MinValue = double.MaxValue;
            _MaxValue = double.MinValue;

            _dataSetKeys = new List<IComparable>();
            _dataSetValues = new List<IComparable>();
            _dataSetPoints = new List<System.Windows.Point>();
            _keyIndex = new SortedDictionary<long, int>();
        }

        public ChartData(OrderedDictionary dataSet)
        {
            _DataSet = dataSet;
            _MinValue = double.MaxValue;
            _MaxValue = double.MinValue;

            _dataSetKeys = new List<IComparable>();
            _dataSetValues = new List<IComparable>();
            _dataSetPoints = new List<System.Windows.Point>();
            _keyIndex = new SortedDictionary<long, int>();
        }

        public int Count { get { return _dataSetKeys.Count; } }
        public double MinValue { get { return _MinValue; } set { _MinValue = value; } }
        public double MaxValue { get { return _MaxValue; } set { _MaxValue = value; } }

        public event ChartDataAddedEventHandler ChartDataAddedEvent;
        private void RaiseChartDataAddedEvent(object sender, ChartDataAddedEventArgs e)
        {
            if (ChartDataAddedEvent != null)
                ChartDataAddedEvent(sender, e);
        }

        public event ChartDataRangeAddedEventHandler ChartDataRangeAddedEvent;
        private void RaiseChartDataRangeAddedEvent(object sender, ChartDataRangeAddedEventArgs e)
        {
            if (ChartDataRangeAddedEvent != null)
                ChartDataRangeAddedEvent(sender, e);
        }

        /// <summary>
        /// Leaves _DataSet and the MinValue/MaxValue overrides as they are and raises no event.
        /// </summary>
        public void Clear()
        {
            _dataSetKeys.Clear();
            _dataSetValues.Clear();
            _dataSetPoints.Clear();
            _keyIndex.Clear();
        }

        /// <summary>
        /// Shifts positions and the key index alike, dropping index entries of removed points.
        /// </summary>
        public void RemoveFirstDatas(int count)
        {
            _dataSetKeys.RemoveRange(0, count);
            _dataSetValues.RemoveRange(0, count);
            _dataSetPoints.RemoveRange(0, count);
            ShiftKeyIndex(0, count);
            int t = _dataSetPoints.Count;
        }

        /// <summary>
        /// Rebuilds the key map after positions start to start+count-1 are removed: entries that
        /// point into that range are dropped and later entries move down by count. Example: with
        /// positions 0 to 4, start 1 and count 2 keep the entries at 0, 3 and 4 and renumber them
        /// 0, 1 and 2.
        /// </summary>
        private void ShiftKeyIndex(int start, int count)
        {
            // ToList captures the kept entries before Clear, because the lazy Where would
            // otherwise read the map after it has been emptied.
            var kept = _keyIndex.Where(e => e.Value < start || e.Value >= start + count).ToList();
            _keyIndex.Clear();
            foreach (var e in kept)
                _keyIndex.Add(e.Key, e.Value < start ? e.Value : e.Value - count);
        }

        /// <summary>
        /// Enumerates the constructor's dictionary, not the stored points, so items added through
        /// the Add overloads are not visited.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _DataSet.GetEnumerator();
        }

        public void Add(System.IComparable item)
        {
            double key = _dataSetKeys.Count;

            double value = Convert.ToDouble(item);

            _dataSetKeys.Add(key);
            _dataSetValues.Add(value);
            _dataSetPoints.Add(new System.Windows.Point(key, value));

            RaiseChartDataAddedEvent(this, new ChartDataAddedEventArgs(key, value));
        }

        public void AddRange(System.IComparable[] items)
        {
            System.Windows.Point[] points = new System.Windows.Point[items.Length];

            // X continues from the current count: with 3 points stored, two new items get X 3 and
            // 4. Listeners get one range event after the loop, not one ChartDataAddedEvent per
            // item.
            int dataSetKeysIndex = _dataSetKeys.Count;
                
            for (int i = 0; i < items.Length; i++)
            {
                double addIndex = dataSetKeysIndex + i;
                double addValue = Convert.ToDouble(items[i]);

                _dataSetKeys.Add(addIndex);
                _dataSetValues.Add(addValue);
                _dataSetPoints.Add(new System.Windows.Point(addIndex, addValue));

                points[i] = new System.Windows.Point(addIndex, addValue);
            }

            RaiseChartDataRangeAddedEvent(this, new ChartDataRangeAddedEventArgs(points));
        }

        public void Add(KeyValuePair<IComparable, IComparable> item)
        {
            double key = 0;
            // Unlike Add(IComparable, IComparable), this overload neither checks for duplicate
            // keys nor updates the key map, so its points do not appear in the key-range queries.
            if (item.Key is DateTime)
            {
                key = ((DateTime)item.Key).Ticks;
            }
            else
                key = _dataSetKeys.Count;

            double value = Convert.ToDouble(item.Value);

            _dataSetKeys.Add(item.Key);
            _dataSetValues.Add(value);
            _dataSetPoints.Add(new System.Windows.Point(key, value));

            RaiseChartDataAddedEvent(this, new ChartDataAddedEventArgs(key, value));
        }

        public void Add(IComparable key, IComparable item)
        {
            long dataKey = 0;
            if (key is DateTime)
            {
                dataKey = ((DateTime)key).Ticks;
            }
            else
                dataKey = _dataSetKeys.Count;

            double dataValue = Convert.ToDouble(item);

            if (_keyIndex.ContainsKey(dataKey))
                return;

            _keyIndex.Add(dataKey, _dataSetKeys.Count);
            _dataSetKeys.Add(key);
            _dataSetValues.Add(dataValue);
            _dataSetPoints.Add(new System.Windows.Point((double)dataKey, dataValue));

            RaiseChartDataAddedEvent(this, new ChartDataAddedEventArgs(dataKey, dataValue));
        }

        public void RemoveAt(int index)
        {
            if (index < _DataSet.Count)
                _DataSet.RemoveAt(index);
            _dataSetKeys.RemoveAt(index);
            _dataSetValues.RemoveAt(index);
            _dataSetPoints.RemoveAt(index);
            ShiftKeyIndex(index, 1);
        }

        /// <summary>
        /// Returns the live list, not a copy: later adds and removes show through it, and any
        /// change the caller makes alters the stored points.
        /// </summary>
        public List<System.Windows.Point> GetData()
        {
            return _dataSetPoints;
        }

        /// <summary>
        /// Returns count + 1 points starting at index, or fewer when the end is reached; an index
        /// at or past the end gives an empty list. Example: with 10 points, (2, 3) gives positions
        /// 2 to 5 and (7, 5) gives positions 7 to 9. GetDataKeys(int, int) uses the same window.
        /// </summary>
        public List<System.Windows.Point> GetData(int index, int count)
        {
            List<System.Windows.Point> ret = new List<System.Windows.Point>();
            if (index < _dataSetPoints.Count)
            {
                if (index + count + 1 <= _dataSetKeys.Count)
                    ret = _dataSetPoints.GetRange(index, count+1);
                else
                    ret = _dataSetPoints.GetRange(index, _dataSetKeys.Count - index);
            }
            return ret;
        }

        public List<System.Windows.Point> GetData(long min, long max)
        {
            List<System.Windows.Point> _dataPoints = new List<System.Windows.Point>();

            if (_keyIndex.Count == 0)
                return _dataPoints;

            int minIndex;
            if (!_keyIndex.ContainsKey(min))
                minIndex = 0;
            else
                minIndex = _keyIndex[min];

            int maxIndex;
            if (!_keyIndex.ContainsKey(max))
                maxIndex = _keyIndex.Count - 1;
            else
                maxIndex = _keyIndex[max];

            int count = maxIndex - minIndex;

            // Both bounds are inclusive and need not be stored keys, and the sorted map returns
            // points in ascending key order. Example: keys 100, 200 and 300 with min 150 and max
            // 300 give the points for 200 and 300. An empty map returns an empty list.
            var range = _keyIndex.Where(e => e.Key >= min && !(e.Key > max));
            foreach (var item in range)
            {
                _dataPoints.Add(_dataSetPoints[item.Value]);
            }

            return _dataPoints;
        }

        public List<long> GetDataKeys()
        {
            return _keyIndex.Keys.ToList();
        }

        public List<IComparable> GetDataKeys(int index, int count)
        {
            List<IComparable> ret = new List<IComparable>();
            if (index < _dataSetKeys.Count)
            {
                if (index + count + 1 <= _dataSetKeys.Count)
                    ret = _dataSetKeys.GetRange(index, count+1);
                else
                    ret = _dataSetKeys.GetRange(index, _dataSetKeys.Count - index);
            }
            return ret;
        }

        public List<IComparable> GetDataKeys(long min, long max)
        {
            List<IComparable> _dataKeys = new List<IComparable>();

            if (_keyIndex.Count == 0)
                return _dataKeys;

            int minIndex;
            if (!_keyIndex.ContainsKey(min))
                minIndex = 0;
            else
                minIndex = _keyIndex[min];

            int maxIndex;
            if (!_keyIndex.ContainsKey(max))
                maxIndex = _keyIndex.Count - 1;
            else
                maxIndex = _keyIndex[max];

            int count = maxIndex - minIndex;

            // Uses the same filter as GetData(long, long) but returns the caller's original key
            // objects, such as the DateTime, instead of points.
            var range = _keyIndex.Where(e => e.Key >= min && !(e.Key > max));
            foreach (var item in range)
            {
                _dataKeys.Add(_dataSetKeys[item.Value]);
            }

            return _dataKeys;
        }

        /// <summary>
        /// A MinValue below double.MaxValue is returned for any range without scanning. Otherwise
        /// the values from index to index+count-1 are scanned, stopping at the end of the list, and
        /// an empty range returns double.MaxValue. The unboxing cast works because every Add path
        /// stores doubles.
        /// </summary>
        public double GetMinValue(int index, int count)
        {
            if (_MinValue < double.MaxValue)
                return _MinValue;
            double ret = double.MaxValue;
            for (int i = index; i < index + count; i++)
            {
                if (i < _dataSetValues.Count)
                {
                    double val = (double)_dataSetValues[i];

                    if (val < ret)
                        ret = val;
                }
                else
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirrors GetMinValue: a MaxValue that has been set is returned as is, and an empty range
        /// yields double.MinValue.
        /// </summary>
        public double GetMaxValue(int index, int count)
        {
            if (_MaxValue > double.MinValue)
                return _MaxValue;
            double ret = double.MinValue;
            for (int i = index; i < index + count; i++)
            {
                if (i < _dataSetValues.Count)
                {
                    double val = (double)_dataSetValues[i];

                    if (val > ret)
                        ret = val;
                }
                else
                {
                    break;
                }
            }
            return ret;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
