/*
 * Contracts for WPF controls: a chart view, a function control and a parameter registration
 * control. The chart view exposes the X and Y ranges of a main chart and of a preview chart, the
 * grids, canvases, labels and lines it draws into, and its source and converted point lists.
 * Drawing, clearing and position display are separate calls. A function control carries a
 * read-only id and a settable user. A parameter registration control accepts parameters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using System.Windows.Input;
using TalsaTix.Devices;
using TalsaTix.Log;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Callers can dispose a chart view through this interface because it extends IDisposable.
    /// </summary>
    public interface IChartView : IDisposable
    {
        Double MinX { get; set; }
        Double MaxX { get; set; }
        /// <summary>
        /// The preview chart has its own X range, separate from MinX and MaxX.
        /// </summary>
        Double MinXPreview { get; set; }
        Double MaxXPreview { get; set; }
        bool IsMinMaxYValue { get; set; }
        Double MinYValue { get; set; }
        Double MaxYValue { get; set; }
        /// <summary>
        /// The preview Y range is kept apart from MinYValue and MaxYValue.
        /// </summary>
        Double MinYValuePreview { get; set; }
        Double MaxYValuePreview { get; set; }
        Double YLabelHeight { get; set; }
        bool IsReducePoints { get; set; }
        ChartViewType ChartViewType { get; set; }
        ILogger Logger { get; set; }
        bool IsSelected { get; set; }
        bool IsValueMode { get; set; }
        bool IsXLinesVisible { get; set; }
        bool IsYLinesVisible { get; set; }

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
        string YTitle { get; set; }
        Canvas ActualPositionCanvas { get; set; }
        Canvas ActualPositionXLabelCanvas { get; set; }
        Canvas ActualPositionYLabelCanvas { get; set; }
        Label ActualPositionXLabel { get; set; }
        Label ActualPositionYLabel { get; set; }
        Line ActualPositionXLine { get; set; }
        Line ActualPositionYLine { get; set; }

        List<Point> ChartData { get;  set; }
        List<Point> PreviewChartData { get; set; }
        /// <summary>
        /// The converted lists sit beside ChartData and PreviewChartData, so each chart keeps both
        /// its source points and its converted points.
        /// </summary>
        List<Point> ConvertedChartData { get; set; }
        List<Point> ConvertedPreviewChartData { get; set; }
        List<IComparable> ChartDataKeys { get; set; }

        Visibility Visibility { get; set; }

        /// <summary>
        /// The main chart and the preview chart are drawn by separate calls, matching their
        /// separate data lists and canvases.
        /// </summary>
        void DrawChart();
        void DrawPreviewChart();
        void Clear();
        /// <summary>
        /// Receives the mouse event itself, so an implementer can read the pointer position from
        /// it; the ActualPosition canvases, labels and lines are the elements declared for this
        /// display.
        /// </summary>
        void ShowActualPosition(MouseEventArgs e);
    }
    public interface IFunctionControl
    {
        /// <summary>
        /// Only a getter is declared, so code using the interface cannot change the id; User is
        /// settable.
        /// </summary>
        int FunctionId { get; }
        DBFelhasznalo User { get; set; }
    }


    public interface IParameterRegistrationControl
    {
        void AddParameters(IParameters parameters, AParameter parameter);
    }
}
