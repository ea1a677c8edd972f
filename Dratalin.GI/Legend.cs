/*
 * Draws a key of colored symbols with series labels above, below, left or right of the plot. Draw carves
 * the legend's space out of the caller's rectangle and keeps it in LegendRectangle. The labels,
 * their visibility and the series colors are set from inside the assembly and read by index
 * together.
 */
using System;
using System.Drawing;

namespace Dratalin.GI{
  /// <summary>
  /// Summary description for Legend.
  /// </summary>
  public class Legend : ViComponent{
    protected   Font  	m_Font = new System.Drawing.Font("Arial", 8, FontStyle.Regular);
    protected   Color 	m_ForeColor = Color.Black;
    protected   Color 	m_BackColor;
    protected   LegendPlacement m_Location;
    protected   Size    m_Size = Size.Empty;
    protected   Rectangle m_legendRectangle = System.Drawing.Rectangle.Empty;
    protected   bool    m_Visible;
    protected   Dratalin.GI.LegendSymbol m_LegendSymbol = LegendSymbol.Square;
    protected   string[]  m_Labels;
    protected   bool[]    m_LabelsVisible;
    protected   Color[] m_SeriesColors;

    public Legend(){}

    public Legend(bool visible,      
      Font font, Color foreColor, Color backColor,      
      LegendPlacement location){
      m_Visible       = visible;
      m_Font          = font;
      m_ForeColor     = foreColor;
      m_BackColor     = backColor;
      m_Location      = location;
    }

    public Legend(
      bool visible, Font font, Color foreColor, Color backColor,       
      LegendPlacement location, Dratalin.GI.LegendSymbol symbol){
      m_Visible       = visible;
      m_Font          = font;
      m_ForeColor     = foreColor;
      m_BackColor     = backColor;
      m_Location      = location;
      m_LegendSymbol  = symbol;
    }


    public bool Visible
    {
      set{ 
        m_Visible = value;
        NotifyControl();
      }
      get{ return m_Visible; }
    }

    public LegendPlacement Location
    {
      set{ 
        m_Location = value;
        NotifyControl();
      }
      get{ return m_Location; }
    }

    internal string[] Labels
    {
      set{ m_Labels = value; }
      get{ return m_Labels; }
    }

    internal bool[] LabelsVisible
    {
      set{ m_LabelsVisible = value; }
      get{ return m_LabelsVisible; }
    }

    internal Color[] SeriesColors
    {
      set{ m_SeriesColors = value; }
      get{ return m_SeriesColors; }
    }

    public Font Font
    {
      set{ 
        m_Font = value;
        NotifyControl();
      }
      get{ return m_Font; }
    }

    public Color ForeColor
    {
      set{ 
        m_ForeColor = value;
        NotifyControl();
      }
      get{ return m_ForeColor; }
    }
    public Color BackColor
    {
      set{ 
        m_BackColor = value;
        NotifyControl();
      }
      get{ return m_BackColor; }
    }

    public Dratalin.GI.LegendSymbol LegendSymbol
    {
      set{ 
        m_LegendSymbol = value;
        NotifyControl();
      }
      get{ return m_LegendSymbol; }
    }

    internal Rectangle LegendRectangle{ get{ return m_legendRectangle;} }

    internal void Draw(Graphics g, ref Rectangle rc){
      if(m_Visible == false)
        return;
      
      int count = 0;
      int i;
      // Only non-empty labels marked visible count. When Labels or LabelsVisible is null, count
      // stays 0 and nothing is drawn. LabelsVisible and SeriesColors must be at least as long as
      // Labels.
      if(m_Labels != null && m_LabelsVisible != null){
        for(i=0; i<m_Labels.Length; i++){
          if(m_Labels[i] != "" && m_LabelsVisible[i])
            count++;
        }
      }
      if(count == 0) return;

      // find the widest column
      int colWidth = 0;
      for(i=0; i<m_Labels.Length; i++){
        if(m_Labels[i] != "" && m_LabelsVisible[i])
          colWidth = Math.Max(colWidth, (int)g.MeasureString(m_Labels[i], m_Font).Width);
      }
      // The extra 20 pixels cover the 8-pixel symbol, the 12-pixel gap to the text and some spare.
      colWidth += 20;
      int numCols = 1;
      int numRows = 0;

      // right place vertically, 
      if(m_Location == Dratalin.GI.LegendPlacement.Bottom || m_Location == Dratalin.GI.LegendPlacement.Top){
        // Above or below the plot, as many columns as fit are used, at least one. With rc.Width 500,
        // colWidth 120 and 6 labels, that gives 4 columns and 2 rows. The side placements use one
        // column.
        numCols = Math.Max(1, rc.Width/colWidth);
        numRows = (int)Math.Ceiling(count/(double)numCols);
      }
      else				
        numRows = count;
			
      int rowHeight = (int)g.MeasureString("0", m_Font).Height;

      // Each row is at least 12 pixels tall so the 8-pixel symbol keeps a margin.
      int squareSize = 4 + Math.Max(8, rowHeight);
      // Bottom shrinks rc's height and puts the legend under it; Top puts it above and moves rc's
      // top down. Left takes a strip and shifts rc right. Right takes a strip at the far edge and
      // narrows rc by colWidth + 8.
      switch(m_Location){
        case LegendPlacement.Bottom:
          rc.Height -= numRows * squareSize + 4;
          m_legendRectangle = new Rectangle(rc.X, rc.Y + rc.Height+4, rc.Width, numRows * squareSize + 2);
          break;
        case LegendPlacement.Top:
          m_legendRectangle = new Rectangle(rc.X, rc.Y, rc.Width, numRows * squareSize + 2);
          rc.Y += numRows * squareSize + 4;
          rc.Height -= numRows * squareSize + 4;
          break;
        case LegendPlacement.Left:
          m_legendRectangle = new Rectangle(rc.X, rc.Y, colWidth, rc.Height);
          rc.Width -= colWidth;
          rc.X += colWidth;
          break;
        case LegendPlacement.Right:
          m_legendRectangle = new Rectangle(rc.X+rc.Width-colWidth+4, rc.Y, colWidth, rc.Height);
          rc.Width -= colWidth+8;
          break;
      }

      if(m_BackColor != Color.Empty)
        using(SolidBrush back = new SolidBrush(m_BackColor))
          g.FillRectangle(back, m_legendRectangle);

      int rx = m_legendRectangle.X+4;
      // Entries are laid out upward from the legend's bottom edge, so the rows sit at its bottom.
      int ry = (m_legendRectangle.Bottom - squareSize*numRows+4);

      //	y center of square is 2 + squareSize /2
      //	top of text is  y center - text height/2

      int textoffset = (8 - rowHeight)/2;

      SolidBrush sb = new SolidBrush(m_ForeColor);

      Pen penBlack = new Pen(Color.Black);
      int vis  = 0;
			
			
      for(i=0; i<m_Labels.Length; i++){
        if(!m_LabelsVisible[i] || m_Labels[i] == "")
          continue;

        if(m_LegendSymbol == Dratalin.GI.LegendSymbol.Square){
          using(SolidBrush fill = new SolidBrush(m_SeriesColors[i]))
            g.FillRectangle(fill, rx,ry,8,8);
          g.DrawRectangle(penBlack, rx, ry, 8, 8);
        }else if(m_LegendSymbol == Dratalin.GI.LegendSymbol.Lines){
          Pen linePen = new Pen(m_SeriesColors[i], 2);
          g.DrawLine(linePen, rx, ry+4, rx+8, ry+4);
          linePen.Dispose();
        }else{
          using(SolidBrush fill = new SolidBrush(m_SeriesColors[i]))
            g.FillEllipse(fill, rx,ry,8,8);
          g.DrawEllipse(penBlack, rx, ry, 8, 8);
        }
        // textoffset centers the text on the 8-pixel symbol; a 14-pixel row height gives (8 - 14)
        // / 2 = -3.
        g.DrawString(m_Labels[i], m_Font, sb, rx+12, ry+textoffset);
        ry += squareSize;
        vis ++;
        // After numRows entries, drawing moves one column right and back to the first row, so
        // columns fill top to bottom.
        if(vis >= numRows){
          vis = 0;
          rx += colWidth;
          ry = (m_legendRectangle.Bottom - squareSize*numRows + 4);
        }
      }
      sb.Dispose();
      penBlack.Dispose();
    }

    /// <summary>
    /// Returns the names of the legend's public settings.
    /// </summary>
    internal virtual string[] GetNames(){
      string [] ary = {
                        "BackColor",
                        "Font",
                        "ForeColor", 
                        "LegendSymbol",
                        "Location",
                        "Visible"
                      };
      return ary;
    }
  }
}
