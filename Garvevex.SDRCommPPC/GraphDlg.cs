/*
 * Shows one logged series from the log entry collection passed in by the caller. When the form
 * loads, and whenever the series picker changes, BuildGraph filters the entries to one log type
 * and copies their times and readings into arrays for the first plot. It then sets the title and
 * unit and chooses a fixed or automatic Y range. A series with fewer than two points hides the
 * graph behind a notice, and the zoom buttons change only the view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garvevex.SDRComm;
using Dratalin.GI;

namespace Garvevex.SDRCommPPC
{
	public class GraphDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cbSeries;
		private System.Windows.Forms.Label labelSeries;
		private System.Windows.Forms.Button btnZoomOut;
		private System.Windows.Forms.Button btnZoomNormal;
		private Dratalin.GI.Graph gr;
		private System.Windows.Forms.Label labelEmptyGraph;
		/// <summary>
		/// Held by reference and rescanned on every rebuild, so the graph shows the collection's
		/// contents at the last series change.
		/// </summary>
		private LogEntryCollection logEntries;

		public GraphDlg(LogEntryCollection lec)
		{
			InitializeComponent();

      logEntries = lec;
		}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.gr = new Dratalin.GI.Graph();
      this.cbSeries = new System.Windows.Forms.ComboBox();
      this.labelSeries = new System.Windows.Forms.Label();
      this.btnZoomOut = new System.Windows.Forms.Button();
      this.btnZoomNormal = new System.Windows.Forms.Button();
      this.labelEmptyGraph = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // gr
      // 
      this.gr.BackgroundImage = null;
      this.gr.Border = new Dratalin.GI.Border(System.Windows.Forms.BorderStyle.Fixed3D, System.Drawing.Color.Black, System.Drawing.Color.LightGray, ((System.Int16)(1)));
      this.gr.Legend = new Dratalin.GI.Legend(false, new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), System.Drawing.Color.Black, System.Drawing.Color.Empty, Dratalin.GI.LegendPlacement.Top, Dratalin.GI.LegendSymbol.Lines);
      this.gr.Location = new System.Drawing.Point(4, 4);
      this.gr.MajorGrid = new Dratalin.GI.Grid(false, true, System.Drawing.Color.Gray);
      this.gr.MinorGrid = new Dratalin.GI.Grid(false, true, System.Drawing.Color.Gray);
      this.gr.Name = "gr";
      this.gr.PlotBackgroundColor = System.Drawing.Color.Linen;
      this.gr.PlotBackgroundImage = null;
      this.gr.Plots = new Dratalin.GI.Plot[] {
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Red, true, Dratalin.GI.PlotType.Line, "Label 1", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.RoyalBlue, true, Dratalin.GI.PlotType.Line, "Label 2", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Purple, true, Dratalin.GI.PlotType.Line, "Label 3", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Turquoise, true, Dratalin.GI.PlotType.Line, "Label 4", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Magenta, true, Dratalin.GI.PlotType.Line, "Label 5", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Aqua, true, Dratalin.GI.PlotType.Line, "Label 6", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.CadetBlue, true, Dratalin.GI.PlotType.Line, "Label 7", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.LightSlateGray, true, Dratalin.GI.PlotType.Line, "Label 8", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Orange, true, Dratalin.GI.PlotType.Line, "Label 9", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Black, true, Dratalin.GI.PlotType.Line, "Label 10", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.DarkKhaki, true, Dratalin.GI.PlotType.Line, "Label 11", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false),
                                                 new Dratalin.GI.Plot(System.Drawing.Color.Green, true, Dratalin.GI.PlotType.Line, "Label 12", 0, Dratalin.GI.Symbol.NoSymbol, null, 1, 0, 10, System.Drawing.Color.Red, System.Drawing.Color.Red, false, false)
                                               };
      this.gr.Size = new System.Drawing.Size(230, 200);
      this.gr.TabIndex = 5;
      this.gr.Title = new Dratalin.GI.Title(true, "", new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), System.Drawing.Color.Black);
      this.gr.XAxis = new Dratalin.GI.XAxis(632482109036941606, 632482115036941606, new System.DateTime(2005, 4, 4, 11, 28, 23, 694), new System.DateTime(2005, 4, 4, 11, 38, 23, 694), 4, 4, System.Drawing.Color.Red, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular), new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular), 1, "", "MM/dd HH:mm", Dratalin.GI.LabelFormat.DateTime, Dratalin.GI.AxisType.Normal, true, false);
      this.gr.XAxisScrollbar = new Dratalin.GI.AxisScrollbar(Dratalin.GI.ScrollMode.Both, 0, 10);
      this.gr.XLabels = null;
      this.gr.YLeftAxis = new Dratalin.GI.YAxis(0, 10, new System.DateTime(2005, 4, 4, 11, 28, 23, 694), new System.DateTime(2005, 4, 4, 11, 38, 23, 694), 4, 4, System.Drawing.Color.Red, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), 1, "", "h:mm:ss", Dratalin.GI.LabelFormat.Default, Dratalin.GI.AxisType.Normal, true, Dratalin.GI.AxisPlacement.Left);
      this.gr.YLeftAxisScrollbar = new Dratalin.GI.AxisScrollbar(Dratalin.GI.ScrollMode.HorizontalAndHughEdges, 0, 10);
      this.gr.YRightAxis = new Dratalin.GI.YAxis(0, 10, new System.DateTime(2005, 4, 4, 11, 28, 23, 694), new System.DateTime(2005, 4, 4, 11, 38, 23, 694), 4, 4, System.Drawing.Color.Red, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular), 1, "", "h:mm:ss", Dratalin.GI.LabelFormat.Default, Dratalin.GI.AxisType.Normal, false, Dratalin.GI.AxisPlacement.Right);
      this.gr.YRightAxisScrollbar = new Dratalin.GI.AxisScrollbar(Dratalin.GI.ScrollMode.Both, 0, 10);
      // 
      // cbSeries
      // 
      this.cbSeries.Items.Add("Stage");
      this.cbSeries.Items.Add("Daily Stage");
      this.cbSeries.Items.Add("Discharge");
      this.cbSeries.Items.Add("Volume");
      this.cbSeries.Items.Add("Battery Voltage");
      this.cbSeries.Location = new System.Drawing.Point(76, 208);
      this.cbSeries.Name = "cbSeries";
      this.cbSeries.Size = new System.Drawing.Size(136, 22);
      this.cbSeries.TabIndex = 4;
      this.cbSeries.SelectedIndexChanged += new System.EventHandler(this.OnSeriesChange);
      // 
      // labelSeries
      // 
      this.labelSeries.Location = new System.Drawing.Point(28, 212);
      this.labelSeries.Name = "labelSeries";
      this.labelSeries.Size = new System.Drawing.Size(44, 20);
      this.labelSeries.Text = "Series:";
      this.labelSeries.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // btnZoomOut
      // 
      this.btnZoomOut.Location = new System.Drawing.Point(24, 240);
      this.btnZoomOut.Name = "btnZoomOut";
      this.btnZoomOut.Size = new System.Drawing.Size(92, 22);
      this.btnZoomOut.TabIndex = 2;
      this.btnZoomOut.Text = "Zoom Out";
      this.btnZoomOut.Click += new System.EventHandler(this.OnBtnZoomOut);
      // 
      // btnZoomNormal
      // 
      this.btnZoomNormal.Location = new System.Drawing.Point(124, 240);
      this.btnZoomNormal.Name = "btnZoomNormal";
      this.btnZoomNormal.Size = new System.Drawing.Size(92, 22);
      this.btnZoomNormal.TabIndex = 1;
      this.btnZoomNormal.Text = "Zoom Normal";
      this.btnZoomNormal.Click += new System.EventHandler(this.OnBtnZoomNormal);
      // 
      // labelEmptyGraph
      // 
      this.labelEmptyGraph.Location = new System.Drawing.Point(10, 80);
      this.labelEmptyGraph.Name = "labelEmptyGraph";
      this.labelEmptyGraph.Size = new System.Drawing.Size(220, 20);
      this.labelEmptyGraph.Text = "There is no data in the selected series.";
      // 
      // GraphDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.Controls.Add(this.labelEmptyGraph);
      this.Controls.Add(this.btnZoomNormal);
      this.Controls.Add(this.btnZoomOut);
      this.Controls.Add(this.labelSeries);
      this.Controls.Add(this.cbSeries);
      this.Controls.Add(this.gr);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "GraphDlg";
      this.Text = "Graph";
      this.Load += new System.EventHandler(this.OnFormLoad);
      this.ResumeLayout(false);

    }
    #endregion

    static System.Windows.Forms.Timer progressTimer = new Timer();

    #region Graph form handlers
    private void OnFormLoad(object sender, System.EventArgs e)
    {
      gr.XAxis.MajorTickCount = 1;
      gr.XAxis.LabelFormat = LabelFormat.DateTime;
      gr.Plots[0].PlotType = PlotType.Line;

      cbSeries.SelectedIndex = 0;
      BuildGraph();
    }

    private void BuildGraph()
    {
      gr.SuspendLayout();

      // Clears any zoom left from the previous series so the new data starts at full extent.
      gr.ZoomNormal();

      ELogEntryTypes entryType = ELogEntryTypes.STAGE;

      // The index order must match the items added in InitializeComponent; the Volume item draws
      // DAILY_VOLUME entries, and an index of -1 keeps the Stage default.
      switch (cbSeries.SelectedIndex)
      {
        case 0 : entryType = ELogEntryTypes.STAGE;
          gr.Title.Text = "Stage"; break;
        case 1 : entryType = ELogEntryTypes.DAILY_STAGE;
          gr.Title.Text = "Daily Stage"; break;
        case 2 : entryType = ELogEntryTypes.DISCHARGE;
          gr.Title.Text = "Discharge"; break;
        case 3 : entryType = ELogEntryTypes.DAILY_VOLUME;
          gr.Title.Text = "Volume"; break;
        case 4 : entryType = ELogEntryTypes.BATTERY_VOLTAGE;
          gr.Title.Text = "Battery Voltage"; break;
      }

      int count = 0;
      int index = 0;

      // This first pass only counts matches, so the arrays can be sized exactly before the second
      // pass fills them.
      for (index = 0; index < logEntries.Count; index++)
      {
        if (logEntries[index].Type == entryType)
        {
          count++;
        }
      }

      // create local values to plot
      double[,] yval = new double[1,count];
      // yval has a single row, so only the first plot receives data; min and max stay 0 when
      // nothing matches.
      double min = 0;
      double max = 0;
      DateTime[] xval = new DateTime[count];

      index = 0;

      for (int i = 0; i < logEntries.Count; i++)
      {
        if (logEntries[i].Type == entryType)
        {
          xval[index] = logEntries[i].Time;
          yval[0,index] = logEntries[i].Reading;

          if (index == 0)
          {
            // The unit is added to the title once, taken from the first matching entry.
            gr.Title.Text += " (" + logEntries[i].Units + ")";
            min = max = yval[0,index];
          }
          else
          {
            min = System.Math.Min(yval[0, index], min);
            max = System.Math.Max(yval[0, index], max);
          }

          index++;
        }
      }

      gr.XDateValues = xval;
      gr.YValues = yval;

      // Example: all readings 10 give val = 2 and an axis from 8 to 12; all readings 3 give val =
      // 1 and an axis from 2 to 4; an empty series (min = max = 0) gives -1 to 1.
      if (min == max)
      {
        // Keep the axis from showing out to extremeties.
        // Use the greater of 1 or 20% of the value.
        double val = System.Math.Max(max * 0.2, 1);
        gr.YLeftAxisAutoScale = false;

        gr.YLeftAxis.MinValue = min - val;
        gr.YLeftAxis.MaxValue = max + val;
      }
      else
      {
        gr.YLeftAxisAutoScale = true;
      }

      gr.ResumeLayout();

      // A single point is treated the same as no data.
      if (xval.Length <= 1)
      {
        labelEmptyGraph.Show();
        gr.Hide();
      }
      else
      {
        labelEmptyGraph.Hide();
        gr.Show();
      }
    }
    #endregion

    #region Graph form event handlers
    private void OnSeriesChange(object sender, System.EventArgs e)
    {
      BuildGraph();
    }

		private void OnBtnZoomOut(object sender, System.EventArgs e)
		{
			 gr.ZoomOut();		
		}

		private void OnBtnZoomNormal(object sender, System.EventArgs e)
		{
		  gr.ZoomNormal();		
		}
    #endregion
  }
}
