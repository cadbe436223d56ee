/*
 * Contract for a disposable WPF chart view. It exposes a main x range and y range, each with a
 * separate preview pair, and display switches such as point reduction, grid line visibility,
 * selection and value mode. It also exposes the WPF grids, canvases, labels and lines for the
 * chart, its preview, the axis labels and title, and a pointer position marker. Point data comes
 * as raw and converted lists for both the main and preview plots, plus a list of keys. Four
 * methods are declared: DrawChart, DrawPreviewChart, Clear and ShowActualPosition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TalsaTix.Log;

namespace TalsaTix.WPF.Controls
{
    public interface IChartView : IDisposable
    {
        #region Properties

        Double MinX { get; set; }
        Double MaxX { get; set; }
        Double MinXPreview { get; set; }
        Double MaxXPreview { get; set; }

        Boolean IsMinMaxYValue { get; set; }
        Double MinYValue { get; set; }
        Double MaxYValue { get; set; }
        Double MinYValuePreview { get; set; }
        Double MaxYValuePreview { get; set; }

        Double YLabelHeight { get; set; }
        Boolean IsReducePoints { get; set; }
        ChartViewType ChartViewType { get; set; }
        ILogger Logger { get; set; }
        Boolean IsSelected { get; set; }
        Boolean IsValueMode { get; set; }
        Boolean IsXLinesVisible { get; set; }
        Boolean IsYLinesVisible { get; set; }
        Brush Color { get; set; }

        Grid ChartGrid { get; set; }
        Grid ChartCanvasGrid { get; set; }
        Canvas ChartCanvas { get; set; }

        Grid ChartCanvasPreviewGrid { get; set; }
        Canvas ChartCanvasPreview { get; set; }

        Canvas XLinesCanvas { get; set; }
        Grid XLabelGrid { get; set; }
        Canvas XLabelCanvas { get; set; }
        Grid YLabelGrid { get; set; }
        Canvas YLabelCanvas { get; set; }
        Canvas YLinesCanvas { get; set; }
        Grid YTitleGrid { get; set; }
        Label YTitleLabel { get; set; }
        String YTitle { get; set; }

        Canvas ActualPositionCanvas { get; set; }
        Canvas ActualPositionXLabelCanvas { get; set; }
        Canvas ActualPositionYLabelCanvas { get; set; }
        Label ActualPositionXLabel { get; set; }
        Label ActualPositionYLabel { get; set; }
        Line ActualPositionXLine { get; set; }
        Line ActualPositionYLine { get; set; }

        /// <summary>
        /// Four separate point lists and a key list; nothing in the contract ties their lengths
        /// together.
        /// </summary>
        List<Point> ChartData { get; set; }
        List<Point> PreviewChartData { get; set; }
        List<Point> ConvertedChartData { get; set; }
        List<Point> ConvertedPreviewChartData { get; set; }
        List<IComparable> ChartDataKeys { get; set; }

        Visibility Visibility { get; set; }
        #endregion

        #region Methods

        void DrawChart();
        void DrawPreviewChart();
        void Clear();
        /// <summary>
        /// Takes the raw MouseEventArgs, so the implementation picks the element to measure the
        /// pointer position against.
        /// </summary>
        void ShowActualPosition(MouseEventArgs e);

        #endregion
    }
}
