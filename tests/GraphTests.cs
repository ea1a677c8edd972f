/*
 * Checks the Graph control by drawing it to bitmaps and by reading axis and scrollbar state.
 * NewGraph builds a 230×200 graph with a Linen plot background and a red first plot, and
 * SetReadings feeds it hourly values from a fixed start with left-axis autoscale on. The drawing
 * tests take the bounding box of Linen pixels as the plot area and look for red or green pixels
 * inside it. The rest build axes and scrollbars directly and read their MinValue, MaxValue and
 * tick labels.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Dratalin.GI;
using Xunit;

namespace SDRComm.Tests
{
	public class GraphTests
	{
		/// <summary>
		/// A fixed start makes the expected X range exact in ticks.
		/// </summary>
		static readonly DateTime Start = new DateTime(2024, 3, 5, 0, 0, 0);

		// The graph as GraphDlg.InitializeComponent and OnFormLoad set it up
		static Graph NewGraph()
		{
			Font f = new Font("Arial", 8F, FontStyle.Regular);
			// The initial 10-minute range; SetReadings replaces it with the readings' dates.
			DateTime d0 = new DateTime(2005, 4, 4, 11, 28, 23), d1 = d0.AddMinutes(10);
			Graph gr = new Graph();
			gr.Border = new Border(BorderStyle.Fixed3D, Color.Black, Color.LightGray, 1);
			gr.Legend = new Legend(false, f, Color.Black, Color.Empty, LegendPlacement.Top, LegendSymbol.Lines);
			gr.MajorGrid = new Grid(false, true, Color.Gray);
			gr.MinorGrid = new Grid(false, true, Color.Gray);
			gr.PlotBackgroundColor = Color.Linen;
			// Only the first plot gets data, since SetReadings gives YValues a single row.
			gr.Plots = new Plot[] {
				new Plot(Color.Red, true, PlotType.Line, "Label 1", 0, Symbol.NoSymbol, null, 1, 0, 10, Color.Red, Color.Red, false, false),
				new Plot(Color.RoyalBlue, true, PlotType.Line, "Label 2", 0, Symbol.NoSymbol, null, 1, 0, 10, Color.Red, Color.Red, false, false) };
			gr.Size = new Size(230, 200);
			gr.Title = new Title(true, "Stage (ft)", f, Color.Black);
			gr.XAxis = new XAxis(d0.Ticks, d1.Ticks, d0, d1, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 1, "", "MM/dd HH:mm", LabelFormat.DateTime, AxisType.Normal, true, false);
			gr.XAxisScrollbar = new AxisScrollbar(ScrollMode.Both, 0, 10);
			gr.YLeftAxis = new YAxis(0, 10, d0, d1, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 1, "", "h:mm:ss", LabelFormat.Default, AxisType.Normal, true, AxisPlacement.Left);
			gr.YLeftAxisScrollbar = new AxisScrollbar(ScrollMode.HorizontalAndHughEdges, 0, 10);
			gr.YRightAxis = new YAxis(0, 10, d0, d1, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 1, "", "h:mm:ss", LabelFormat.Default, AxisType.Normal, false, AxisPlacement.Right);
			gr.YRightAxisScrollbar = new AxisScrollbar(ScrollMode.Both, 0, 10);
			gr.XAxis.MajorTickCount = 1;
			return gr;
		}

		// Hourly readings, set as GraphDlg.BuildGraph sets them
		static void SetReadings(Graph gr, params double[] readings)
		{
			DateTime[] x = new DateTime[readings.Length];
			// One row (the first plot) with a column per reading.
			double[,] y = new double[1, readings.Length];
			for (int i = 0; i < readings.Length; i++)
			{
				x[i] = Start.AddHours(i);
				y[0, i] = readings[i];
			}
			gr.ZoomNormal();
			gr.XDateValues = x;
			gr.YValues = y;
			// With autoscale on, the left axis takes the readings' minimum and maximum, e.g. 3 and
			// 7 for 4.5, 3, 7, 5.
			gr.YLeftAxisAutoScale = true;
		}

		[Fact]
		public void DrawsRisingReadingsInThePlotColourInsideThePlotArea()
		{
			Graph gr = NewGraph();
			SetReadings(gr, 1, 2, 4, 3, 5, 6, 8, 7, 9);
			Bitmap bmp = new Bitmap(230, 200);
			gr.DrawToBitmap(bmp, new Rectangle(0, 0, 230, 200));

			// The plot area is where the plot background colour shows
			int l = 230, t = 200, r = 0, b = 0;
			for (int x = 0; x < 230; x++)
				for (int y = 0; y < 200; y++)
					if (bmp.GetPixel(x, y).ToArgb() == Color.Linen.ToArgb())
					{
						l = Math.Min(l, x); r = Math.Max(r, x); t = Math.Min(t, y); b = Math.Max(b, y);
					}
			// The plot area must be wider than 100 px and taller than 80 px.
			Assert.True(r - l > 100 && b - t > 80, "plot area " + l + "," + t + "-" + r + "," + b);

			int reds = 0, firstX = -1, firstY = 0, lastX = 0, lastY = 0;
			for (int x = l; x <= r; x++)
				for (int y = t; y <= b; y++)
				{
					Color c = bmp.GetPixel(x, y);
					// Any strongly red pixel counts, not only exact Color.Red.
					if (c.R > 200 && c.G < 100 && c.B < 100)
					{
						reds++;
						// The scan goes column by column from the left and top to bottom in each,
						// so firstX is the leftmost red column and firstY its topmost red pixel.
						if (firstX < 0) { firstX = x; firstY = y; }
						lastX = x; lastY = y;
					}
				}
			Assert.True(reds > 100, "red pixels: " + reds);
			// It spans the plot and rises from the lowest reading to the highest
			Assert.True(firstX - l < 5 && r - lastX < 5, "line from " + firstX + " to " + lastX);
			// Y grows downward, so readings rising from 1 to 9 start lower than they end, by over
			// three-quarters of the plot height.
			Assert.True(firstY - lastY > (b - t) * 3 / 4, "line from y " + firstY + " to " + lastY);
		}

		/// <summary>
		/// Counts exact ARGB matches only.
		/// </summary>
		static int CountPixels(Bitmap bmp, Color c)
		{
			int n = 0;
			for (int x = 0; x < bmp.Width; x++)
				for (int y = 0; y < bmp.Height; y++)
					if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb())
						n++;
			return n;
		}

		[Fact]
		public void SymbolsTakeThePlotColourAfterItChanges()
		{
			Graph gr = NewGraph();
			gr.Plots[0].PlotType = PlotType.Symbols;
			gr.Plots[0].Symbol = Symbol.Square;
			SetReadings(gr, 1, 5, 3, 7, 9);
			Bitmap bmp = new Bitmap(230, 200);
			gr.DrawToBitmap(bmp, new Rectangle(0, 0, 230, 200));

			// The colour changes after a first draw; the second draw must use the new colour.
			gr.Plots[0].Color = Color.Green;
			bmp = new Bitmap(230, 200);
			gr.DrawToBitmap(bmp, new Rectangle(0, 0, 230, 200));
			Assert.True(CountPixels(bmp, Color.Green) > 40, "green pixels: " + CountPixels(bmp, Color.Green));
		}

		[Fact]
		public void AutoScaleSetsTheLeftAxisToTheDataElseKeepsTheCallersRange()
		{
			Graph gr = NewGraph();
			SetReadings(gr, 4.5, 3, 7, 5);
			Assert.Equal(3, gr.YLeftAxis.MinValue);
			Assert.Equal(7, gr.YLeftAxis.MaxValue);

			// With autoscale off, new values (20, 30) leave the range set by the caller.
			gr.YLeftAxisAutoScale = false;
			gr.YLeftAxis.MinValue = -1;
			gr.YLeftAxis.MaxValue = 1;
			gr.YValues = new double[,] { { 20, 30 } };
			Assert.Equal(-1, gr.YLeftAxis.MinValue);
			Assert.Equal(1, gr.YLeftAxis.MaxValue);
		}

		[Fact]
		public void ZoomOutWidensTheDatesAndZoomNormalRestoresTheirExtent()
		{
			Graph gr = NewGraph();
			SetReadings(gr, 1, 2, 3, 4, 5);
			// Five hourly readings span 4 h; zooming out adds half the span on each side, to 2 h
			// before the first and 6 h after it, and ZoomNormal returns to the readings' extent.
			double first = Start.Ticks, last = Start.AddHours(4).Ticks;
			Assert.Equal(first, gr.XAxis.MinValue);
			Assert.Equal(last, gr.XAxis.MaxValue);

			gr.ZoomOut();
			Assert.Equal(first - (last - first) / 2, gr.XAxis.MinValue);
			Assert.Equal(last + (last - first) / 2, gr.XAxis.MaxValue);

			gr.ZoomNormal();
			Assert.Equal(first, gr.XAxis.MinValue);
			Assert.Equal(last, gr.XAxis.MaxValue);
		}

		static string[] Labels(Axis a)
		{
			// Each label is read through a cast to TickLabel.
			string[] s = new string[a.Labels.Count];
			for (int i = 0; i < s.Length; i++)
				s[i] = ((TickLabel)a.Labels[i]).Label;
			return s;
		}

		[Fact]
		public void AxisLabelsAreNumbersAtTheirPrecisionOrFormattedDates()
		{
			Font f = new Font("Arial", 8F);
			DateTime d0 = new DateTime(2024, 3, 5, 10, 0, 0);
			YAxis y = new YAxis(0, 10, d0, d0, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 1, "", "", LabelFormat.Default, AxisType.Normal, true, AxisPlacement.Left);
			// A 0 to 10 axis gives labels 0 to 10 in steps of 2, formatted with one decimal.
			Assert.Equal(new[] { 0.0, 2, 4, 6, 8, 10 }.Select(v => v.ToString("f1")), Labels(y));

			XAxis x = new XAxis(0, 10, d0, d0.AddHours(1), 1, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 1, "", "HH:mm", LabelFormat.DateTime, AxisType.Normal, true, false);
			// One hour from 10:00 with format HH:mm gives 10:00, 10:30 and 11:00.
			Assert.Equal(new[] { "10:00", "10:30", "11:00" }, Labels(x));
		}

		[Fact]
		public void LogAxisWidensItsRangeToPowersOfTen()
		{
			Font f = new Font("Arial", 8F);
			YAxis y = new YAxis(3, 500, DateTime.Now, DateTime.Now, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 0, "", "", LabelFormat.Default, AxisType.Log, true, AxisPlacement.Left);
			// A log axis from 3 to 500 widens to 1 and 1000, labelled at each power of ten.
			Assert.Equal(1, y.MinValue);
			Assert.Equal(1000, y.MaxValue);
			Assert.Equal(new[] { "1", "10", "100", "1000" }, Labels(y));

			// A minimum that is no power of ten goes down to the one below it, not up to the next
			YAxis five = new YAxis(5, 500, DateTime.Now, DateTime.Now, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 0, "", "", LabelFormat.Default, AxisType.Normal, true, AxisPlacement.Left);
			// Switching to Log after construction widens the range too: 5 goes down to 1, and 0.5
			// and 50 become 0.1 and 100.
			five.AxisType = AxisType.Log;
			Assert.Equal(1, five.MinValue);
			Assert.Equal(new[] { "1", "10", "100", "1000" }, Labels(five));
			YAxis half = new YAxis(0.5, 50, DateTime.Now, DateTime.Now, 4, 4, Color.Red, Color.Black, Color.Black, Color.Black, f, f, 0, "", "", LabelFormat.Default, AxisType.Normal, true, AxisPlacement.Left);
			half.AxisType = AxisType.Log;
			Assert.Equal(0.1, half.MinValue);
			Assert.Equal(100, half.MaxValue);
		}

		[Fact]
		public void ScrollbarKeepsItsMinimumBelowItsMaximum()
		{
			AxisScrollbar sb = new AxisScrollbar(ScrollMode.Both, 0, 10);
			// With a range of 0 to 10, a minimum of 12 becomes 9, one below the maximum.
			sb.MinValue = 12;
			Assert.Equal(9, sb.MinValue);
			// A maximum of 5, below the minimum of 9, leaves the maximum at 10.
			sb.MaxValue = 5;
			Assert.Equal(10, sb.MaxValue);
			sb.MaxValue = 20;
			// Once the maximum is 20, a minimum of 15 is kept.
			sb.MinValue = 15;
			Assert.Equal(15, sb.MinValue);
		}
	}
}
