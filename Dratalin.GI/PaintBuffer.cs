/*
 * Double-buffers painting. Drawing goes through Graphics to an offscreen bitmap the size of the
 * drawing rectangle, and Flush copies it to the target at the rectangle's position. The bitmap is
 * disposed there, so each instance serves one paint pass.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dratalin.GI{
	/// <summary>
	/// Summary description for PaintBuffer.
	/// </summary>
	class PaintBuffer{
    private Graphics  m_bufferedGraphics;
    private Graphics  m_targetGraphics;
    private Rectangle m_drawingRectangle;

    private Bitmap m_bitmap;

    public PaintBuffer(PaintEventArgs e, Rectangle drawingRectangle){
      m_targetGraphics = e.Graphics;
      m_drawingRectangle = drawingRectangle;

      // A rectangle with no area gets no bitmap, so drawing goes straight to the target and Flush
      // does nothing.
      if(m_drawingRectangle.Width > 0 && m_drawingRectangle.Height > 0){
        m_bitmap = new Bitmap(m_drawingRectangle.Width, m_drawingRectangle.Height);

        m_bufferedGraphics = Graphics.FromImage(m_bitmap);
      }else{
        m_bufferedGraphics = m_targetGraphics;
      }
		
    }

    public PaintBuffer(Graphics g, Rectangle drawingRectangle){
      m_targetGraphics = g;
      m_drawingRectangle = drawingRectangle;

      if(m_drawingRectangle.Width > 0 && m_drawingRectangle.Height > 0){
        m_bitmap = new Bitmap(m_drawingRectangle.Width, m_drawingRectangle.Height);

        m_bufferedGraphics = Graphics.FromImage(m_bitmap);
      }else{
        m_bufferedGraphics = m_targetGraphics;
      }
		
    }

    public Graphics Graphics{
      get{ return m_bufferedGraphics; }
      set{ m_bufferedGraphics = value; }
    }

    /// <summary>
    /// The buffer's Graphics is disposed only when it differs from the target, so a replaced or
    /// fallback target is never disposed here.
    /// </summary>
    public void Flush(){
      if(m_bitmap != null && m_targetGraphics != null){
        m_targetGraphics.DrawImage(m_bitmap, m_drawingRectangle.X, m_drawingRectangle.Y);
        if(m_bufferedGraphics != m_targetGraphics)
          m_bufferedGraphics.Dispose();
        m_bitmap.Dispose();
      }
    }

    public void Flush(Graphics targetGraphics){
      if(m_bitmap != null && targetGraphics != null){
        targetGraphics.DrawImage(m_bitmap, m_drawingRectangle.X, m_drawingRectangle.Y);
        if(m_bufferedGraphics != targetGraphics)
          m_bufferedGraphics.Dispose();
        m_bitmap.Dispose();
      }
    }

	}
}
