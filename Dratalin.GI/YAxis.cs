using System;
using System.Windows.Forms;
using System.Drawing;

namespace Dratalin.GI
{
	/// <summary>
	/// Vertical axis drawn on the left or right side of a graph.
	/// </summary>
	public class YAxis : Axis
	{
		// Data members
		protected AxisPlacement m_placement;

		/////////////////////////////////
		public YAxis() : base()
		{

		}
		public YAxis(AxisPlacement placement) : base()
		{
			m_placement = placement;
		}
		public YAxis(double minValue, double maxValue, 
			DateTime minDateValue, DateTime maxDateValue, 
			int majTickCount, int minTickCount,
			Color majTickColor, Color minTickColor,
			Color tickLabelColor, Color labelColor,
			Font labelFont, Font tickLabelFont,
			int labelPrecision, string label,
			string dateFormat, LabelFormat labelFormat,
			AxisType axisType, bool visible)
			:base(minValue, maxValue, minDateValue, maxDateValue,
				majTickCount, minTickCount, majTickColor, minTickColor, tickLabelColor,
				labelColor, labelFont, tickLabelFont, labelPrecision, label, dateFormat,
				labelFormat, axisType, visible)
		{
		}
		public YAxis(double minValue, double maxValue, 
			DateTime minDateValue, DateTime maxDateValue, 
			int majTickCount, int minTickCount,
			Color majTickColor, Color minTickColor,
			Color tickLabelColor, Color labelColor,
			Font labelFont, Font tickLabelFont,
			int labelPrecision, string label,
			string dateFormat, 
			LabelFormat labelFormat,
			AxisType axisType,
			bool visible, AxisPlacement placement)
			:base(minValue, maxValue, minDateValue, maxDateValue,
				majTickCount, minTickCount, majTickColor, minTickColor, tickLabelColor,
				labelColor, labelFont, tickLabelFont, labelPrecision, label, dateFormat,
				labelFormat, axisType, visible)
		{
			m_placement = placement;
		}

		public AxisPlacement Placement
		{
			get {return m_placement;}
			set {m_placement = value;}
		}

		internal override string[] GetNames()
		{
			string[] names = new string[]{"MinValue", "MaxValue", "MinDateValue", 
											 "MaxDateValue", "MajorTickCount", 
											 "MinorTickCount", "MajorTickColor",
											 "MinorTickColor", "TickLabelColor",
											 "LabelColor", "LabelFont", "TickLabelFont",
											 "LabelPrecision", "Label", 
											 "DateTimeFormat", "LabelFormat",
											 "AxisType", "Visible"};
			return names;
		}
		
		// The following is the main function of this class.
		// It draws the axis.
		internal override void Draw(Graphics g, Rectangle rc)
		{
			if(!this.m_bVisible) return;
			if(m_placement == AxisPlacement.Left)
				DrawLeft(g, rc);
			if(m_placement == AxisPlacement.Right)
				DrawRight(g, rc);
		}
		
		/// <summary>
		/// Draws the axis on the left side of the graph.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rc"></param>
		protected virtual void DrawLeft(Graphics g, Rectangle rc)
		{
			DrawLabelLeft(g, ref rc);

			// Draw the Tick marks and tick mark labels
			int nCount = m_majorTickCount+1; // initializing count for zero based
			int nMinCount = m_minorTickCount+1;// initializing minor count the same way
			int nCountTot = nMinCount * nCount;
			int i;
			
			int nTickLabelHeight = (int) this.GetLabelSize(g, Labels[0].ToString(), m_tickLabelFont).Height;
			float width = GetMaxLabelSize(g);

			float yVal = rc.Top;
			float yAdd = (float)(rc.Bottom - rc.Top)/(float)nCountTot;
			float xFrom = rc.X + width + 2;
			float xTo = xFrom+nTickLabelHeight/2;

			Pen pMin = new Pen(m_minorTickColor);	
			// Draw the tick marks
			m_minorTickYValues = new float[nCountTot+1];
			if(this.m_axisType != AxisType.Log)
			{
				for(i = 0 ; i < nCountTot ; i++)
				{
					m_minorTickYValues[i] = yVal;
					if(i%nMinCount != 0)
						g.DrawLine(pMin, (int) xFrom, (int)yVal, (int) xTo, (int)yVal);
					yVal += yAdd;
				}
			}
			else // Log of the tick marks has to be done slightly differently
				 // because each interval is logarithmic.
			{
				float toAdd = (float)(rc.Bottom - rc.Top)/(float)nCount;
				float firstY = rc.Bottom;
				float tempY = firstY;
				for(i = 0 ; i < nCountTot; i++)
				{
					if(i%9 == 0)
					{
						firstY = tempY - toAdd*(i/9);
					}
					else
					{
						yVal = firstY - (int)(toAdd*Math.Log10(i%9+1));
						m_minorTickYValues[i] = yVal;
						g.DrawLine(pMin, (int) xFrom, (int) yVal, (int) xTo, (int) yVal);
					}
				}
			}

			// Draw the major tick marks
			yAdd = (float)(rc.Bottom - rc.Top)/(float) nCount;
			yVal = rc.Top;
			xTo = xFrom+nTickLabelHeight-1;
			Pen pMajor = new Pen(m_majorTickColor);
			
			m_majorTickYValues = new float[nCount+1];
			for(i = 0 ; i <= nCount ; i++)
			{
				m_majorTickYValues[i] = yVal;
				g.DrawLine(pMajor, (int) xFrom, (int)yVal, (int) xTo, (int)yVal);
				yVal += yAdd;
			}
			
			// Draw the line
			g.DrawLine(pMin, (int) xFrom, rc.Top, (int) xFrom, rc.Bottom);

			// Now Draw the Tick Marks Labels - For Left.
			yVal = rc.Bottom - nTickLabelHeight/2;
			xFrom = rc.X+2; 
			SolidBrush tickLabelBrush = new SolidBrush(m_tickLabelColor);

			TickLabel label;
			string text;
			Rectangle rect;
			if(m_axisType == AxisType.Inverted)
			{
				for(i = nCount ; i >= 0 ; i--)
				{
					label = (TickLabel) m_labels[i];
					text = label.Label;
					rect = new Rectangle((int)xFrom, (int)yVal, (int)width, nTickLabelHeight);
					rect.Offset(-1, 0);
					DrawStringRight(g, tickLabelBrush, rect, text, m_tickLabelFont);
					yVal -= yAdd;
				}
			}
			else
			{
				for(i = 0 ; i <= nCount ; i++)
				{
					label = (TickLabel) m_labels[i];
					text = label.Label;
					rect = new Rectangle((int)xFrom, (int)yVal, (int)width, nTickLabelHeight);
					rect.Offset(-1, 0);
					DrawStringRight(g, tickLabelBrush, rect, text, m_tickLabelFont);
					yVal -= yAdd;
				}
			}

			pMin.Dispose();
			pMajor.Dispose();
			tickLabelBrush.Dispose();
			
		}

		/// <summary>
		/// Left side label
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rc"></param>
		protected virtual void DrawLabelLeft(Graphics g, ref Rectangle rc)
		{
			// First draw the label for the y axis.
			if(m_label != String.Empty)
			{
				
				string[] letters = new string[m_label.Length];
				int j;
				for(j = 0 ; j < m_label.Length ; j++)
					letters[j] = new string(m_label[j], 1);

				int lHeight = (int) GetLabelSize(g, letters[0], m_labelFont).Height;
				// center the text vertically
				int startY = (rc.Height - lHeight*m_label.Length)/2;
				// get the maximum width of the letters
				int width = (int) GetMaxCharSize(g, m_label, m_labelFont);

				Rectangle rect = new Rectangle(rc.X+(int)((0.1)*width), rc.Y+startY, (int)(1.4*width), lHeight);
				SolidBrush labelBrush = new SolidBrush(m_labelColor);
				for(j = 0 ; j < m_label.Length ; j++)
				{
					DrawStringCenter(g, labelBrush, rect, letters[j], m_labelFont);
					rect.Offset(0, lHeight);
				}
				labelBrush.Dispose();
				//Update the rectangle coordinates width and height
				rc.X = rc.X + (int)(1.4*width);
				rc.Width = rc.Width - (int)(1.4*width);

			}
		}

		protected virtual void DrawRight(Graphics g, Rectangle rc)
		{
			DrawLabelRight(g, rc);

			int nCount = m_majorTickCount+1; // initializing count for zero based
			int nMinCount = m_minorTickCount+1;// initializing minor count the same way
			int nCountTot = nMinCount * nCount;
			int i;
			
			int nTickLabelHeight = (int) this.GetLabelSize(g, Labels[0].ToString(), m_tickLabelFont).Height;
			float width = GetMaxLabelSize(g);

			float yVal = rc.Top;
			float yAdd = (float)(rc.Bottom - rc.Top)/(float)nCountTot;
			float xFrom = (float)rc.X + nTickLabelHeight/2 +1;
			float xTo = xFrom+nTickLabelHeight/2;

			Pen pMin = new Pen(m_minorTickColor);	
			// Draw the tick marks
			m_minorTickYValues = new float[nCountTot+1];
			if(this.m_axisType != AxisType.Log)
			{
				for(i = 0 ; i < nCountTot ; i++)
				{
					m_minorTickYValues[i] = yVal;
					if(i%nMinCount != 0)
						g.DrawLine(pMin, (int) xFrom, (int)yVal, (int) xTo, (int)yVal);
					yVal += yAdd;
				}
			}
			else // Log of the tick marks has to be done slightly differently
				// because each interval is logarithmic.
			{
				float toAdd = (float)(rc.Bottom - rc.Top)/(float)nCount;
				float firstY = rc.Bottom;
				float tempY = firstY;
				for(i = 0 ; i < nCountTot; i++)
				{
					if(i%9 == 0)
					{
						firstY = tempY - toAdd*(i/9);
					}
					else
					{
						yVal = firstY - (int)(toAdd*Math.Log10(i%9+1));
						m_minorTickYValues[i] = yVal;
						g.DrawLine(pMin, (int) xFrom, (int) yVal, (int) xTo, (int) yVal);
					}
				}
			}

			// Draw the major tick marks
			yAdd = (float)(rc.Bottom - rc.Top)/(float) nCount;
			yVal = rc.Top;
			xFrom = rc.X + 2;
			xTo = xFrom+nTickLabelHeight-1;
			Pen pMajor = new Pen(m_majorTickColor);
			
			m_majorTickYValues = new float[nCount+1];
			for(i = 0 ; i <= nCount ; i++)
			{
				m_majorTickYValues[i] = yVal;
				g.DrawLine(pMajor, (int) xFrom, (int)yVal, (int) xTo, (int)yVal);
				yVal += yAdd;
			}
			
			// Draw the line
			g.DrawLine(pMin, (int) xTo, rc.Top, (int) xTo, rc.Bottom);

			// Now Draw the Tick Marks Labels - For Right.
			yVal = rc.Bottom - nTickLabelHeight/2;
			xFrom = xTo + 4;
			SolidBrush tickLabelBrush = new SolidBrush(m_tickLabelColor);

			TickLabel label;
			string text;
			Rectangle rect;
			if(m_axisType == AxisType.Inverted)
			{
				for(i = nCount ; i >= 0 ; i--)
				{
					label = (TickLabel) m_labels[i];
					text = label.Label;
					rect = new Rectangle((int)xFrom, (int)yVal, (int)width, nTickLabelHeight);
					rect.Offset(-1, 0);
					g.DrawString(text, m_tickLabelFont, tickLabelBrush, rect);
					yVal -= yAdd;
				}
			}
			else
			{
				for(i = 0 ; i <= nCount ; i++)
				{
					label = (TickLabel) m_labels[i];
					text = label.Label;
					rect = new Rectangle((int)xFrom, (int)yVal, (int)width, nTickLabelHeight);
					rect.Offset(-1, 0);
					g.DrawString(text, m_tickLabelFont, tickLabelBrush, rect);
					yVal -= yAdd;
				}
			}

			pMin.Dispose();
			pMajor.Dispose();
			tickLabelBrush.Dispose();

		}
		protected virtual void DrawLabelRight(Graphics g, Rectangle rc)
		{
			// First draw the label for the y axis.
			if(m_label != String.Empty)
			{
				
				string[] letters = new string[m_label.Length];
				int j;
				for(j = 0 ; j < m_label.Length ; j++)
					letters[j] = new string(m_label[j], 1);

				int lHeight = (int) GetLabelSize(g, letters[0], m_labelFont).Height;
				// center the text vertically
				int startY = (rc.Height - lHeight*m_label.Length)/2;
				// get the maximum width of the letters
				int width = (int) GetMaxCharSize(g, m_label, m_labelFont);
				int xFrom = rc.Right - width;
				Rectangle rect = new Rectangle(xFrom, rc.Y+startY, (int)(1.5*width), lHeight);
				SolidBrush labelBrush = new SolidBrush(m_labelColor);
				for(j = 0 ; j < m_label.Length ; j++)
				{
					DrawStringCenter(g, labelBrush, rect, letters[j], m_labelFont);
					rect.Offset(0, lHeight);
				}
				labelBrush.Dispose();
			}
		}
	}
}
