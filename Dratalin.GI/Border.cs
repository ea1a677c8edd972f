/*
 * Holds the style, colors and thickness of a frame and paints it as four filled bands. Draw then
 * shrinks the caller's rectangle so later drawing stays inside the frame.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dratalin.GI{
  /// <summary>
  /// Summary description for Border.
  /// </summary>
  public class Border : ViComponent{
    public Border(){}

    public Border(BorderStyle style, Color color, Color shadowColor, short size){
      m_BorderStyle  = style;
      m_BorderColor  = color;
      m_BorderShadowColor  = shadowColor;
      m_BorderSize   = size;
    }

    public BorderStyle Style{
      set{ 
        m_BorderStyle = value;
        NotifyControl();
      }
      get{ return m_BorderStyle; }
    }

    public Color Color{
      set{ 
        m_BorderColor = value;
        NotifyControl();
      }
      get{ return m_BorderColor; }
    }

    public Color ShadowColor{
      set{ 
        m_BorderShadowColor = value;
        NotifyControl();
      }
      get{ return m_BorderShadowColor; }
    }

    public short Size{
      set{ 
        m_BorderSize = value;
        NotifyControl();
      }
      get{ return m_BorderSize; }
    }

    protected BorderStyle m_BorderStyle = BorderStyle.Fixed3D;
    protected Color       m_BorderColor = Color.Black;
    protected Color       m_BorderShadowColor = Color.LightGray;
    protected short       m_BorderSize  = 1;

    /// <summary>
    /// Top and left bands use the border color; bottom and right use the shadow color only for
    /// Fixed3D. The rectangle then shrinks by Size on every side, so a 100x50 area with Size 1
    /// becomes 98x48. BorderStyle.None draws nothing and leaves rc unchanged.
    /// </summary>
    internal virtual void Draw(Graphics g, ref Rectangle rc){      
      if(m_BorderStyle != BorderStyle.None){
        Rectangle bounds = rc;
        
        SolidBrush sb = new SolidBrush(m_BorderColor);

        // top and left always have color
        g.FillRectangle(sb, bounds.Left, bounds.Top, bounds.Width, m_BorderSize);
        g.FillRectangle(sb, bounds.Left, bounds.Top, m_BorderSize, bounds.Height);

        if(m_BorderStyle == BorderStyle.Fixed3D)
          sb.Color = m_BorderShadowColor;

        // bottom and right have a shadow only in 3d
        g.FillRectangle(sb, bounds.Left, bounds.Bottom - m_BorderSize, bounds.Width,  m_BorderSize);
        // The right band starts below the top band so the corner is not painted twice.
        g.FillRectangle(sb, bounds.Right - m_BorderSize, bounds.Top+m_BorderSize, m_BorderSize,  bounds.Height - m_BorderSize);
        
        rc.Inflate(-m_BorderSize, -m_BorderSize);
        sb.Dispose();
      }
    }
  }
}
