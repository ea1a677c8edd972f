/*
 * The chart control. It holds the border, title, legend, grids, axes, scrollbars and plots, makes
 * itself their ControlRef and repaints when one of them changes. Painting goes through a
 * PaintBuffer: border, title and legend take their space first, the axes are sized around the
 * plot area, the grid lines follow the axes' tick positions, and each visible plot draws the row
 * of YValues with its index against XDateValues. The X axis shows the dates' full extent, widened
 * by ZoomOut; with YLeftAxisAutoScale the left axis is set to the data's range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dratalin.GI{
  public class Graph : Control{
    public Graph(){
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
      foreach(ViComponent c in new ViComponent[]{ m_border, m_title, m_legend, m_majorGrid, m_minorGrid, m_xAxis,
                m_yLeftAxis, m_yRightAxis, m_xAxisScrollbar, m_yLeftAxisScrollbar, m_yRightAxisScrollbar })
        c.ControlRef = this;
    }

    public Border Border{
      get{ return m_border; }
      set{ m_border = Attach(value); }
    }

    public Title Title{
      get{ return m_title; }
      set{ m_title = Attach(value); }
    }

    public Legend Legend{
      get{ return m_legend; }
      set{ m_legend = Attach(value); }
    }

    public Grid MajorGrid{
      get{ return m_majorGrid; }
      set{ m_majorGrid = Attach(value); }
    }

    public Grid MinorGrid{
      get{ return m_minorGrid; }
      set{ m_minorGrid = Attach(value); }
    }

    public XAxis XAxis{
      get{ return m_xAxis; }
      set{ m_xAxis = Attach(value); }
    }

    public YAxis YLeftAxis{
      get{ return m_yLeftAxis; }
      set{ m_yLeftAxis = Attach(value); }
    }

    public YAxis YRightAxis{
      get{ return m_yRightAxis; }
      set{ m_yRightAxis = Attach(value); }
    }

    public AxisScrollbar XAxisScrollbar{
      get{ return m_xAxisScrollbar; }
      set{ m_xAxisScrollbar = Attach(value); }
    }

    public AxisScrollbar YLeftAxisScrollbar{
      get{ return m_yLeftAxisScrollbar; }
      set{ m_yLeftAxisScrollbar = Attach(value); }
    }

    public AxisScrollbar YRightAxisScrollbar{
      get{ return m_yRightAxisScrollbar; }
      set{ m_yRightAxisScrollbar = Attach(value); }
    }

    public Plot[] Plots{
      get{ return m_plots; }
      set{
        m_plots = value;
        Invalidate();
      }
    }

    public Color PlotBackgroundColor{
      get{ return m_plotBackgroundColor; }
      set{
        m_plotBackgroundColor = value;
        Invalidate();
      }
    }

    public Image PlotBackgroundImage{
      get{ return m_plotBackgroundImage; }
      set{
        m_plotBackgroundImage = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Held for the designer; the X axis makes its own labels.
    /// </summary>
    public string[] XLabels{
      get{ return m_xLabels; }
      set{ m_xLabels = value; }
    }

    /// <summary>
    /// The X value of every point. Setting them shows their full extent at the current zoom.
    /// </summary>
    public DateTime[] XDateValues{
      get{ return m_xDates; }
      set{
        m_xDates = value;
        ShowXRange();
        Invalidate();
      }
    }

    /// <summary>
    /// One row of Y values per plot, indexed [plot, point].
    /// </summary>
    public double[,] YValues{
      get{ return m_yValues; }
      set{
        m_yValues = value;
        if(m_bYLeftAxisAutoScale)
          ScaleLeftAxis();
        Invalidate();
      }
    }

    /// <summary>
    /// When set, the left axis runs from the lowest to the highest value of the plots on it; when
    /// clear, it keeps the range the caller gave it.
    /// </summary>
    public bool YLeftAxisAutoScale{
      get{ return m_bYLeftAxisAutoScale; }
      set{
        m_bYLeftAxisAutoScale = value;
        if(value)
          ScaleLeftAxis();
        Invalidate();
      }
    }

    /// <summary>
    /// Doubles the shown X span around its middle.
    /// </summary>
    public void ZoomOut(){
      m_zoom *= 2;
      ShowXRange();
    }

    /// <summary>
    /// Shows the X dates' full extent again.
    /// </summary>
    public void ZoomNormal(){
      m_zoom = 1;
      ShowXRange();
    }

    /// <summary>
    /// Called by ViComponent.NotifyControl when a part changes.
    /// </summary>
    public void SubComponentChanged(Type componentType){
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e){
      PaintBuffer pb = new PaintBuffer(e, ClientRectangle);
      Graphics g = pb.Graphics;
      Rectangle rc = ClientRectangle;

      g.Clear(BackColor);
      m_border.Draw(g, ref rc);
      m_title.Draw(g, ref rc);

      int rows = m_yValues == null ? 0 : m_yValues.GetLength(0);
      string[] names = new string[m_plots.Length];
      bool[] shown = new bool[m_plots.Length];
      Color[] colors = new Color[m_plots.Length];
      for(int p=0; p<m_plots.Length; p++){
        names[p] = m_plots[p].Name;
        shown[p] = m_plots[p].Visible && p < rows;
        colors[p] = m_plots[p].Color;
      }
      m_legend.Labels = names;
      m_legend.LabelsVisible = shown;
      m_legend.SeriesColors = colors;
      m_legend.Draw(g, ref rc);

      // The Y tick labels reach half a line above the top tick.
      int top = (int)g.MeasureString("0", m_yLeftAxis.TickLabelFont).Height / 2;
      int xSize = m_xAxis.GetAxisSize(g);
      int leftSize = m_yLeftAxis.GetAxisSize(g);
      int rightSize = m_yRightAxis.GetAxisSize(g);
      Rectangle plotRc = new Rectangle(rc.X + leftSize, rc.Y + top, rc.Width - leftSize - rightSize, rc.Height - top - xSize);

      if(plotRc.Width > 0 && plotRc.Height > 0){
        if(m_plotBackgroundImage != null)
          g.DrawImage(m_plotBackgroundImage, plotRc);
        else{
          SolidBrush sb = new SolidBrush(m_plotBackgroundColor);
          g.FillRectangle(sb, plotRc);
          sb.Dispose();
        }

        // The axes keep the tick positions they draw, which the grids then follow.
        m_xAxis.Draw(g, new Rectangle(plotRc.X, plotRc.Bottom, plotRc.Width, xSize));
        m_yLeftAxis.Draw(g, new Rectangle(rc.X, plotRc.Y, leftSize, plotRc.Height));
        m_yRightAxis.Draw(g, new Rectangle(plotRc.Right, plotRc.Y, rightSize, plotRc.Height));
        DrawGrid(g, m_minorGrid, plotRc, m_xAxis.MinorTickXValues, m_yLeftAxis.MinorTickYValues);
        DrawGrid(g, m_majorGrid, plotRc, m_xAxis.MajorTickXValues, m_yLeftAxis.MajorTickYValues);

        g.SetClip(plotRc);
        for(int p=0; m_xDates != null && p < rows && p < m_plots.Length; p++)
          DrawPlot(g, plotRc, m_plots[p], p);
        g.ResetClip();
      }
      pb.Flush();
    }

    protected void DrawPlot(Graphics g, Rectangle rc, Plot plot, int row){
      if(!plot.Visible)
        return;
      Axis yAxis = plot.YAxisIndex == 1 ? m_yRightAxis : m_yLeftAxis;
      int count = Math.Min(m_xDates.Length, m_yValues.GetLength(1));
      PointF[] pts = new PointF[count];
      for(int i=0; i<count; i++)
        pts[i] = new PointF(rc.X + rc.Width * Fraction(m_xAxis, m_xDates[i].Ticks),
                            rc.Bottom - rc.Height * Fraction(yAxis, m_yValues[row, i]));

      if(plot.PlotType != PlotType.Symbols && count > 1){
        Pen pen = new Pen(plot.Color, plot.LineWidth);
        g.DrawLines(pen, pts);
        pen.Dispose();
      }
      if((plot.PlotType == PlotType.Symbols || plot.PlotType == PlotType.LineAndSymbols) && plot.Symbol != Symbol.NoSymbol){
        plot.SetSymbol(m_plotBackgroundColor);
        Image img = plot.SymbolBitmap;
        if(img != null)
          foreach(PointF pt in pts)
            g.DrawImage(img, pt.X - img.Width/2, pt.Y - img.Height/2);
      }
    }

    /// <summary>
    /// Where v lies between the axis' minimum (0) and maximum (1), on a log scale for a Log axis
    /// and from the other end for an Inverted one.
    /// </summary>
    protected static float Fraction(Axis axis, double v){
      double min = axis.MinValue;
      double max = axis.MaxValue;
      double f;
      if(axis.AxisType == AxisType.Log)
        f = (Math.Log10(v) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
      else
        f = (v - min) / (max - min);
      return (float)(axis.AxisType == AxisType.Inverted ? 1 - f : f);
    }

    protected void DrawGrid(Graphics g, Grid grid, Rectangle rc, float[] xs, float[] ys){
      Pen pen = new Pen(grid.Color);
      // Positions on the plot's edge, and the unset ones (0), draw nothing.
      if(grid.VerticalVisible && xs != null)
        foreach(float x in xs)
          if(x > rc.Left && x < rc.Right)
            g.DrawLine(pen, x, rc.Top, x, rc.Bottom);
      if(grid.HorizontalVisible && ys != null)
        foreach(float y in ys)
          if(y > rc.Top && y < rc.Bottom)
            g.DrawLine(pen, rc.Left, y, rc.Right, y);
      pen.Dispose();
    }

    /// <summary>
    /// Sets the X axis to the dates' extent, widened m_zoom times around its middle. Without two
    /// distinct dates the axis keeps its range.
    /// </summary>
    protected void ShowXRange(){
      if(m_xDates == null || m_xDates.Length == 0)
        return;
      double min = m_xDates[0].Ticks;
      double max = min;
      foreach(DateTime d in m_xDates){
        min = Math.Min(min, d.Ticks);
        max = Math.Max(max, d.Ticks);
      }
      if(max <= min)
        return;
      double extra = (max - min) * (m_zoom - 1) / 2;
      m_xAxis.SetMin(min - extra);
      m_xAxis.SetMax(max + extra);
    }

    /// <summary>
    /// Sets the left axis to the range of the rows whose plot uses it. Data that is all one value
    /// leaves the axis as it was.
    /// </summary>
    protected void ScaleLeftAxis(){
      if(m_yValues == null)
        return;
      double min = double.MaxValue;
      double max = double.MinValue;
      for(int p=0; p<m_yValues.GetLength(0); p++){
        if(p < m_plots.Length && m_plots[p].YAxisIndex != 0)
          continue;
        for(int i=0; i<m_yValues.GetLength(1); i++){
          min = Math.Min(min, m_yValues[p, i]);
          max = Math.Max(max, m_yValues[p, i]);
        }
      }
      if(max > min){
        m_yLeftAxis.MinValue = min;
        m_yLeftAxis.MaxValue = max;
      }
    }

    private T Attach<T>(T component) where T : ViComponent{
      component.ControlRef = this;
      Invalidate();
      return component;
    }

    protected Border m_border = new Border();
    protected Title m_title = new Title();
    protected Legend m_legend = new Legend();
    protected Grid m_majorGrid = new Grid();
    protected Grid m_minorGrid = new Grid();
    protected XAxis m_xAxis = new XAxis();
    protected YAxis m_yLeftAxis = new YAxis(AxisPlacement.Left);
    protected YAxis m_yRightAxis = new YAxis(AxisPlacement.Right);
    protected AxisScrollbar m_xAxisScrollbar = new AxisScrollbar();
    protected AxisScrollbar m_yLeftAxisScrollbar = new AxisScrollbar();
    protected AxisScrollbar m_yRightAxisScrollbar = new AxisScrollbar();
    protected Plot[] m_plots = new Plot[0];
    protected Color m_plotBackgroundColor = Color.White;
    protected Image m_plotBackgroundImage;
    protected string[] m_xLabels;
    protected DateTime[] m_xDates;
    protected double[,] m_yValues;
    protected bool m_bYLeftAxisAutoScale;
    protected double m_zoom = 1;
  }
}
