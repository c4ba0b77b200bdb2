/*
 * Returns a new Component1 CBAC1Chart, typed as ICBAChart.
 */
using IXMENEX.Charting;

namespace IXMENEX
{
    public static class CBAChartBuilder
    {
        public static ICBAChart buildChart()
        {
            return new IXMENEX.Charting.Component1.CBAC1Chart();
        }
    }
}
