/*
 * Builds the application's chart on a shown 640×420 form, adds one red falling series with a
 * legend entry and a note pinned to one of its points, then checks the drawing two ways. The PNG
 * from getImage is scanned for strongly red pixels inside the legend's and the plot's bounds, and
 * the plot's label hit-testing is probed over a grid to show that the note label was drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXMENEX;
using IXMENEX.Charting;
using Xunit;
using C1Chart = C1.Win.C1Chart.C1Chart;

namespace VELVATIX.Tests
{
    // The test chart as FrmCBAPanel builds it: CBAChartBuilder's CBAC1Chart with its legend, on a shown form.
    public class ChartTests
    {
        /// <summary>
        /// Counts matching pixels inside r, clipped to the bitmap so a rectangle partly outside it
        /// (or with negative edges) never reaches GetPixel out of range; an empty or wholly outside
        /// rectangle gives 0.
        /// </summary>
        static int Count(Bitmap bmp, Rectangle r, Func<Color, bool> match)
        {
            int n = 0;
            for (int y = Math.Max(0, r.Top); y < Math.Min(bmp.Height, r.Bottom); y++)
                for (int x = Math.Max(0, r.Left); x < Math.Min(bmp.Width, r.Right); x++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void Chart_ShowsASeriesWithItsLegendEntryAndANoteOnAPoint()
        {
            // The shared logger is created only when no earlier test has set one, so an existing
            // logger is kept.
            if (Program.g_Logger == null)
                Program.g_Logger = new ErrorLogger();
            ICBAChart chart = CBAChartBuilder.buildChart();
            using (var form = new Form { ClientSize = new Size(640, 420) })
            {
                form.Controls.Add(chart.getControl());
                form.Show();
                var test = new TestInfo("Bench") { TypeData = new TestInfo.DischargeTestTypeData() };
                ICBASeries series = chart.addSeries(test);
                // Twenty points with x from 0 to 19 and y falling by 0.1 from 12.6 to 10.7, inside
                // the 10 to 13 Y range set below.
                series.addXY(Enumerable.Range(0, 20).Select(i => (double)i).ToArray(), Enumerable.Range(0, 20).Select(i => 12.6 - i * 0.1).ToArray());
                series.Color = Color.Red;
                series.Label = "Bench: 2 A";
                series.InLegend = true;
                chart.LegendIsVisible = true;
                chart.AxisX.setMinMax(0, 20);
                chart.AxisY.setMinMax(10, 13);
                var note = new NoteData(new Font(form.Font, FontStyle.Regular)) { Text = "knee here" };
                chart.addLabel(note, 0, 10);
                note.SeriesIndex = 0;
                note.PointIndex = 10;
                note.ConfigureLabel(true);
                note.ChartLabel.IsVisible = true;
                // Pumps pending paint and layout messages so the chart is drawn before its image
                // is taken.
                Application.DoEvents();

                using (var bmp = (Bitmap)chart.getImage(ImageFormat.Png))
                {
                    Control ctrl = chart.getControl();
                    var plot = ctrl.Controls.OfType<C1Chart>().Single(c => c.Name == "chtData");
                    var legend = ctrl.Controls.OfType<C1Chart>().Single(c => c != plot);
                    // The thresholds accept shades near Color.Red (255, 0, 0), such as antialiased
                    // edges, and reject other colours.
                    Func<Color, bool> red = c => c.R > 200 && c.G < 60 && c.B < 60;
                    Assert.True(legend.Visible && legend.Height > 0, "legend shown");
                    Assert.True(Count(bmp, legend.Bounds, red) > 10, "legend entry in the series colour");
                    Assert.True(Count(bmp, plot.Bounds, red) > 100, "series line on the plot");

                    plot.Refresh();
                    int index = -1, found = 0;
                    // Hit-tests every second pixel each way, so found counts grid points over a
                    // label; more than 20 needs a label covering about 80 pixels or more.
                    for (int y = 0; y < plot.Height; y += 2)
                        for (int x = 0; x < plot.Width; x += 2)
                            if (plot.ChartLabels.LabelFromCoord(x, y, ref index))
                                found++;
                    Assert.True(found > 20, "note label drawn on the plot");
                }
            }
        }
    }
}
