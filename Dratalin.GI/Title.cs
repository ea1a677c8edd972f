/*
 * Holds a title's text, font, color and visibility, notifies the control on change, and draws the
 * title across the top of an area.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Dratalin.GI{
  /// <summary>
  /// Summary description for Title.
  /// </summary>
  public class Title : ViComponent{

    public Title(){}

    public Title(bool visible, string text, Font font, Color color){
      m_bVisible  = visible;
      m_text      = text;
      m_font      = font;
      m_color     = color;
    }

    public string Text
    {
      set{ 
        m_text = value;
        NotifyControl();
      }
      get{ return m_text; }
    }

    public bool Visible
    {
      set{ 
        m_bVisible = value;
        NotifyControl();
      }
      get{ return m_bVisible; }
    }

    public Color Color
    {
      set{ 
        m_color = value;
        NotifyControl();
      }
      get{ return m_color; }
    }

    public Font Font
    {
      set{ 
        m_font = value;
        NotifyControl();
      }
      get{ return m_font; }
    }

    protected bool  m_bVisible  = true;
    protected Color m_color     = System.Drawing.Color.Black; 
    protected Font 	m_font 			= new System.Drawing.Font("Arial", 8, FontStyle.Regular);
    protected string m_text 		= "";

    /// <summary>
    /// Centers the text across rc, so with rc.Width 200 and text 50 wide x is rc.X + 75. It then
    /// moves rc's top down by the text height so later parts draw below it. Hidden or empty text
    /// leaves rc unchanged.
    /// </summary>
    internal virtual void Draw(Graphics g, ref Rectangle rc){
      if(m_bVisible && m_text != String.Empty){
        SolidBrush b = new SolidBrush(m_color);
        SizeF sz = g.MeasureString(m_text, m_font);
        float x = rc.X + ((rc.Width - sz.Width) /2.0f);
        g.DrawString(m_text, m_font, b, x, rc.Y);
        b.Dispose();
        rc.Y += (int)sz.Height;
        rc.Height -= (int)sz.Height;
      }
    }
  }
}
