/*
 * Contract for a disposable chart data store. Values enter as a single value, a key-value pair, a
 * key with a value, or an array. They leave as lists of WPF Points, either whole or by index and
 * count, and two events are declared for adds.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public interface IChartData: IDisposable
    {
        #region Properties

        Double MinValue { get; set; }
        Double MaxValue { get; set; }
        Int32 Count { get; }

        #endregion

        #region Events

        event ChartDataAddedEventHandler ChartDataAddedEvent;
        event ChartDataRangeAddedEventHandler ChartDataRangeAddedEvent;

        #endregion

        #region Public Methods

        void Add(IComparable item);
        void Add(KeyValuePair<IComparable, IComparable> item);
        void Add(IComparable key, IComparable item);
        void AddRange(IComparable[] items);
        void Clear();
        void RemoveFirstDatas(Int32 count);

        List<Point> GetData();
        List<Point> GetData(Int32 index, Int32 count);
        List<Point> GetData(Int64 index, Int64 count);
        /// <summary>
        /// This overload returns Int64 keys while the ranged overloads return IComparable, so
        /// callers receive different element types.
        /// </summary>
        List<Int64> GetDataKeys();
        List<IComparable> GetDataKeys(Int32 index, Int32 count);
        List<IComparable> GetDataKeys(Int64 index, Int64 count);
        Double GetMinValue(Int32 index, Int32 count); 
        Double GetMaxValue(Int32 index, Int32 count); 

        #endregion
    }
}
