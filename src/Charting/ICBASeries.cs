/*
 * Declares what a chart data series offers: adding x/y points and reading them back by index, the
 * point count and value bounds, line and marker styling, legend and visibility flags, and a link
 * to a nested sub-series.
 */
using System.Drawing;

namespace IXMENEX.Charting
{
    /// <summary>
    /// ICBASeries interface
    /// </summary>
    public interface ICBASeries
    {
        /// <summary>
        /// Points can be added one x/y pair at a time, or as parallel arrays of x and y values.
        /// </summary>
        void addXY(double x, double y);
        void addXY(double[] xVals, double[] yVals);
        double getX(int index);
        double getY(int index);
        int Length { get; }
        double MinX { get; }
        double MaxX { get; }
        double MinY { get; }
        double MaxY { get; }
        void SetIgnoreMaxY(double v);
        /* COLOR */
        Color Color { get; set; }
        /* Pattern */
        CBALinePattern Pattern { get; set; }
        CBASymbolStyle DataPointSymbolStyle { get; set; }
        bool InLegend { get; set; }
        bool IsVisible { get; set; }
        /// <summary>
        /// Display legend label
        /// </summary>
        string Label { get; set; }
        ICBASeries SubSeries { get; }
        bool IsSubSeries { get; }
        bool HasSubSeries { get; }
    }
}
