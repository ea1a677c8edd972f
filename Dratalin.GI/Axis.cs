/*
 * Holds the range, tick counts, colours and fonts of a chart axis, turns the range into a list of
 * formatted tick labels and, for the X axis, draws the ticks, the labels and the axis title. Each
 * setter stores its value, rebuilds m_labels through UpdateLabels when the value feeds the labels,
 * and calls NotifyControl. NotifyControl reaches the owning control by reflection so that it can
 * repaint. Values are kept in two pairs: a numeric range, and a date range held as tick counts in
 * doubles. LabelFormat picks which pair GetMin, GetMax, SetMin, SetMax and the labels use.
 * XAxis.DrawBottom records the pixel positions of the ticks it draws in the tick arrays, where the
 * owner reads them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;



namespace Dratalin.GI
{
	/// <summary>
	/// A tick position in axis units paired with its formatted text; on a date axis Value is a
	/// DateTime tick count.
	/// </summary>
	public struct TickLabel
	{
		public
		double Value;

		public	string Label;

		public TickLabel(double tickValue, string label)
		{
			this.Value = tickValue;
			this.Label = label;
		}
	}

	// ===========================================================================================
	// Base class that allows generic updating of the owning control
	// ===========================================================================================
	public class ViComponent
	{
		// private members
		//
		private Control m_controlRef;

		public ViComponent()
		{
		}

		/// <summary>
		/// The control that is told about changes; Graph sets itself here for every part it holds.
		/// </summary>
		public Control ControlRef
		{
			get{return m_controlRef;}
			set{m_controlRef = value;}
		}

		// Invokes SubComponentChanged() on the referenced Control (if it exists)
		public	void NotifyControl()
		{
			// Only proceed if the reference is valid
			//
			if (m_controlRef != null)
			{
				// Look up the control's SubComponentChanged method
				System.Type pType = m_controlRef.GetType();
				// The lookup is by name on the control's runtime type, so any control with a
				// public one-argument SubComponentChanged method hears of the change; Graph's
				// version invalidates itself. With no ControlRef or no such method the call does
				// nothing.
				System.Reflection.MethodInfo pMethodInfo = pType.GetMethod("SubComponentChanged");

				if (pMethodInfo != null)
				{
					// The argument is this component's runtime type, e.g. typeof(XAxis) for an X
					// axis, so the control can tell which part changed.
					object[] parameters = { this.GetType() };
					pMethodInfo.Invoke(m_controlRef, parameters);
				}
			}

		}

	}


	#region Axis
	// ===========================================================================================
	public class Axis : ViComponent
	{
		// protected data
		protected double m_minValue = 0.0;
		protected double m_maxValue = 10.0;

		/// <summary>
		/// The date range is stored as DateTime tick counts in doubles so that GetMin, GetMax,
		/// SetMin and SetMax can treat both ranges as plain numbers; the default spans ten minutes
		/// from construction time.
		/// </summary>
		protected double m_minDateValue = DateTime.Now.Ticks;
		protected double m_maxDateValue = (DateTime.Now + new TimeSpan(0, 10, 0)).Ticks;

		protected int m_majorTickCount = 4;
		protected int m_minorTickCount = 4;

		protected Color m_minorTickColor	= Color.Black;
		protected Color m_majorTickColor	= Color.Red;
		protected Color m_tickLabelColor	= Color.Black;
		protected Color m_labelColor		= Color.Black;

		/// <summary>
		/// Holds TickLabel entries in order: the minimum, one per major tick, then the maximum, so
		/// the default four majors give six entries.
		/// </summary>
		protected ArrayList m_labels = new ArrayList(6);

		protected Font m_labelFont		= new Font("Arial", 8, FontStyle.Regular);
		protected Font m_tickLabelFont	= new Font("Arial", 8, FontStyle.Regular);

		protected string m_strDateTimeFormat = "h:mm:ss";
		protected int m_labelPrecision = 1;
		protected LabelFormat m_labelFormat;

		protected string[] m_propNames;

		/// <summary>
		/// Pixel positions filled in while drawing (by XAxis.DrawBottom for the X arrays) and read
		/// by the owning control to place grid lines.
		/// </summary>
		protected float[] m_minorTickYValues;
		protected float[] m_majorTickYValues;
		protected float[] m_minorTickXValues;
		protected float[] m_majorTickXValues;

		protected Rectangle m_rectangle = new Rectangle(0,0,10,10);

		protected string m_label = "";

		// internal data
		protected bool m_bDesignMode;
		protected AxisType m_axisType;
		/// <summary>
		/// Set true by changes to the range and to Visible; nothing in this class clears it.
		/// </summary>
		internal bool m_bRedraw;
		protected bool m_bVisible = true;

		// constructor
		public Axis()
		{
			// Builds the first label set from the field defaults: 0 to 10 with four majors, in the
			// LabelFormat enum's zero value.
			UpdateLabels();

		}

		public Axis(double minValue, double maxValue,
			System.DateTime minDateValue, System.DateTime maxDateValue, 
			int majTickCount, int minTickCount, 
			Color majTickColor, Color minTickColor, 
			Color tickLabelColor, Color labelColor,
			Font labelFont, Font tickLabelFont,
			int labelPrecision, string label, string dateFormat,
			LabelFormat labelFormat, AxisType axisType, bool visible)
		{
			m_bDesignMode = false;

			m_minValue = minValue;
			m_maxValue = maxValue;
			// Going through the properties converts the DateTime arguments to ticks; with
			// m_bDesignMode false no range check is made, and ControlRef is still null, so
			// NotifyControl does nothing.
			this.MinDateValue = minDateValue;
			this.MaxDateValue = maxDateValue;

			m_majorTickCount = majTickCount;
			m_minorTickCount = minTickCount;

			m_majorTickColor = majTickColor;
			m_minorTickColor = minTickColor;
			m_tickLabelColor = tickLabelColor;
			m_labelColor = labelColor;

			m_labelFont = labelFont;
			m_tickLabelFont = tickLabelFont;

			m_label = label;
			m_labelPrecision = labelPrecision;
			
			m_rectangle = new Rectangle(0,0,10,10);
			this.DateTimeFormat = dateFormat;

			m_labelFormat = labelFormat;
			m_axisType = axisType;

			m_bVisible = visible;

			// The list is recreated after the setters above have filled it, then rebuilt once with
			// every field in place, including the label format, which was still at its default
			// when those setters ran.
			m_labels = new ArrayList(6);
			UpdateLabels();

		}


		#region Property Overrides

		public override string ToString()
		{
			// Wherever the axis object is turned into a string, it shows no text.
			return String.Empty;
		}

		#endregion
		#region Axis Abstract Members

		// public properties
		[Category("Axis")]
		[Description("The minimum value for Y axis")]
		public virtual double MinValue
		{
			// In DateTime format this returns the date minimum as a tick count, not m_minValue.
			get{return GetMin();}
			set
			{
				// Only in design mode is the range checked. A value not below MaxValue shows a
				// message and keeps the old minimum, yet the labels are still rebuilt and the
				// control still notified.
				if(m_bDesignMode)
				{
					if(value < m_maxValue)
						m_minValue = value;
					else
						MessageBox.Show("MinValue must be less than MaxValue", "Invalid Value");
				}
				else
					m_minValue = value;
			
				m_bRedraw = true;
				
				UpdateLabels();			    
				NotifyControl();
			}
		}

		[Category("Axis")]
		[Description("The minimum value for X axis")]
		public virtual DateTime MinDateValue
		{
			get
			{
				try
				{
					// The stored double is truncated to a long tick count; a value outside
					// DateTime's range makes the constructor throw, and the getter then answers
					// with the current time.
					DateTime retVal = new DateTime((long)m_minDateValue);
					return retVal;
				}
				catch
				{
					return DateTime.Now;
				}
			}
			set
			{
				double lVal = value.Ticks;
				if(m_bDesignMode)
				{
					if(lVal < m_maxDateValue)
						m_minDateValue = lVal;
					else
						MessageBox.Show("MinValue must be less than MaxValue", "Invalid Value");
				}
				else
					m_minDateValue = lVal;
			
				m_bRedraw = true;
				
				UpdateLabels();			    
				NotifyControl();
			}
		}

		[Category("Axis")]
		[Description("The maximum value for Y axis")]
		public virtual double MaxValue
		{
			get{return GetMax();}
			set
			{
				if(m_bDesignMode)
				{
					if(value > m_minValue)
						m_maxValue = value;
					else
						MessageBox.Show("MaxValue must be greater than MinValue", "Invalid Value");
				}
				else
					m_maxValue = value;
			
				m_bRedraw = true;
				
				UpdateLabels();		    
				NotifyControl();
			}
		}

		[Category("Axis")]
		[Description("The maximum value for Dates")]
		public virtual DateTime MaxDateValue
		{
			get
			{
				try
				{
					DateTime retVal = new DateTime((long)m_maxDateValue);
					return retVal;
				}
				catch
				{
					return DateTime.Now;
				}
			}
			set
			{
				double lVal = value.Ticks;
				if(m_bDesignMode)
				{
					if(lVal > m_minDateValue)
						m_maxDateValue = lVal;
					else
						MessageBox.Show("MaxValue must be greater than MinValue", "Invalid Value");
				}
				else
					m_maxDateValue = lVal;
				
				
				m_bRedraw = true;
				
				UpdateLabels();			    
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The number of major tick marks for the axis")]
		public int MajorTickCount
		{
			get{return m_majorTickCount;}
			set
			{
				// Negative counts are clamped to 0, which leaves the minimum and maximum as the
				// only labels.
				if(value < 0)
					m_majorTickCount = 0;
				else
					m_majorTickCount = value;
				
				UpdateLabels();
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The number of minor tick marks for the axis")]
		public int MinorTickCount
		{
			get{return m_minorTickCount;}
			set
			{
				if(value < 0)
					m_minorTickCount = 0;
				else
					m_minorTickCount = value;
				
				// No UpdateLabels here: labels depend only on the major count, and minor ticks are
				// placed only while drawing.
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The color of minor tick marks")]
		public Color MinorTickColor
		{
			get{return m_minorTickColor;}
			set
			{
				m_minorTickColor = value;
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The color of major tick marks")]
		public Color MajorTickColor
		{
			get{return m_majorTickColor;}
			set
			{
				m_majorTickColor = value;
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The color of the tick labels")]
		public Color TickLabelColor
		{
			get{return m_tickLabelColor;}
			set
			{
				m_tickLabelColor = value;
				NotifyControl();
			}
		}

		[Category("Tick Marks")]
		[Description("The font for the tick labels")]
		public Font TickLabelFont
		{
			get{return m_tickLabelFont;}
			set
			{
				m_tickLabelFont = value;
				NotifyControl();
			}
		}

		[Category("Axis")]
		[Description("The type of labels (numeric, date, text, etc)")]
		public LabelFormat LabelFormat
		{
			get{return m_labelFormat;}
			set
			{
				m_labelFormat = value;
				UpdateLabels();
				NotifyControl();
			}
		}

		[Browsable(true)]
		[Category("Axis")]
		[Description("The format of date (and time) labels if LabelFormat is DateTime")]
		[Editor(typeof(FormatEditor), typeof(UITypeEditor))]
		public string DateTimeFormat
		{
			get{return m_strDateTimeFormat;}
			set
			{
				m_strDateTimeFormat = value;
				UpdateLabels();
				NotifyControl();
			}
		}

		[Browsable(false)]
		public ArrayList Labels
		{
			get{return m_labels;  }
			set{m_labels = value;}
		}
		
		[Category("Axis Labels")]
		[Description("The number of digits to display after the decimal point when at 100% zoom")]
		public int LabelPrecision
		{
			get{return m_labelPrecision;}
			set
			{
				// Clamped to 0–5 digits, e.g. 7 becomes 5 and -2 becomes 0; the value feeds the
				// "f" format used for numeric labels.
				m_labelPrecision = System.Math.Max(0, System.Math.Min(value, 5));
				UpdateLabels();
				NotifyControl();
			}
		}

		[Category("Axis Labels")]
		[Description("The text of the axis label")]
		public string Label
		{
			get{return m_label;}
			set
			{
				m_label = value;
				NotifyControl();
			}
		}

		[Category("Axis Labels")]
		[Description("The font for the axis title")]
		public Font LabelFont
		{
			get{return m_labelFont;}
			set
			{
				m_labelFont = value;
				NotifyControl();
			}
		}
		
        [Category("Axis Labels")]
        [Description("The color for the axis title")]
        public Color LabelColor
        {
            get { return m_labelColor; }
            set
            {
                m_labelColor = value;
                NotifyControl();
            }
        }
        
		[Category("Axis")]
		[Description("The type of axis (Linear or Log)")]
		public AxisType AxisType
		{
			get{return m_axisType;}
			set
			{
				m_axisType = value;
				
				// Switching to Log rounds the numeric range to powers of ten and overwrites the
				// tick counts and the precision. Switching to another type leaves those values as
				// they are, since SetLogProperties(false) changes nothing.
				if(m_axisType == AxisType.Log)
					SetLogProperties(true);
				else
					SetLogProperties(false);
				
				UpdateLabels();
				NotifyControl();
			}
		}

		[Category("Axis")]
		[Description("Indicates whether or not this axis will be drawn")]
		public bool Visible
		{
			get{return m_bVisible;}
			set
			{
				m_bVisible = value;
				m_bRedraw = true;
				NotifyControl();
			}
		}

		// internal properties
		
		internal float[] MinorTickYValues
		{
			get{return m_minorTickYValues;  }
			set{m_minorTickYValues = value;	}
		}

		internal float[] MajorTickYValues
		{
			get{return m_majorTickYValues;	}
			set{m_majorTickYValues = value;	}
		}

		internal float[] MinorTickXValues
		{
			get{return m_minorTickXValues;	}
			set{m_minorTickXValues = value;	}
		}

		internal float[] MajorTickXValues
		{
			get{return m_majorTickXValues;	}
			set{m_majorTickXValues = value;	}
		}

		internal bool DesignMode
		{
			get{return m_bDesignMode;		}
			set{m_bDesignMode = value;		}
		}



		// functions
		internal virtual string[] GetNames()
		{
			string[] names;

			// The public property names in order; XAxis appends CenterLabels.
			names = new string[]{"MinValue", "MaxValue", "MinDateValue", "MaxDateValue", 
									"MajorTickCount", "MinorTickCount", 
									"MajorTickColor", "MinorTickColor", "TickLabelColor", 
									"LabelColor", "LabelFont", "TickLabelFont", "LabelPrecision", 
									"Label", "DateTimeFormat", "LabelFormat", "AxisType", "Visible"};

			return names;
		}

		// These 2 internal routines are used for optimized streaming
		internal void SetMin(double val)
		{
			// For date axes the raw tick value is stored directly, with no range check and no
			// DateTime conversion; Graph.ShowXRange sets the X range this way. Other formats go
			// through the MinValue setter and its checks.
			if(LabelFormat == LabelFormat.DateTime)
			{
				m_minDateValue = val;
				
				m_bRedraw = true;
			
				UpdateLabels();
				NotifyControl();
			}
			else
			{
				MinValue = val;
			}

		}

		internal void SetMax(double val)
		{
			if(LabelFormat == LabelFormat.DateTime)
			{
				m_maxDateValue = val;
				
				m_bRedraw = true;

				UpdateLabels();
				NotifyControl();
			}				
			else
			{
				MaxValue = val;
			}
		}

		protected	double GetMin()
		{
			// Returns whichever range LabelFormat selects, so callers such as Graph.Fraction get
			// tick counts on a date axis and plain numbers otherwise.
			if(LabelFormat == LabelFormat.DateTime)
				return m_minDateValue;
			else
				return m_minValue;
		}

		protected double GetMax()
		{
			if(LabelFormat == LabelFormat.DateTime)
				return m_maxDateValue;
			else
				return m_maxValue;
		}

		internal virtual void Draw(Graphics g, Rectangle rc)
		{
		}

		internal int GetAxisSize(Graphics g)
		{
			int size = 0;
			
			// if not visible, return 0
			if(!m_bVisible)
				return size;

			// An X axis size is a height: 1.2 title line heights when there is a title, two
			// tick-label line heights, and 3 pixels. A Y axis size is a width: 1.4 times the
			// widest single character of the title, plus the widest tick label and one line
			// height, plus 3 pixels.
			if(this is XAxis)
			{
				if(m_label != "")
					size = (int)(1.20 * GetLabelSize(g, m_label, m_labelFont).Height);
				// Height*2 is an estimate
				size += 2 * (int)GetLabelSize(g, Labels[0].ToString(), m_tickLabelFont).Height;
				size += 3;
			}
			else
			{
				if(m_label != "")
					size = (int)(1.40 * GetMaxCharSize(g, m_label, m_labelFont));

				int height		= (int)GetLabelSize(g, Labels[0].ToString(), m_tickLabelFont).Height;
				float maxWidth	= GetMaxLabelSize(g);
				size += (int)maxWidth + height;
				size += 3;
			}

			return size;
		}

		// protected functions

		protected SizeF GetLabelSize(Graphics g, string label, Font font)
		{
			return g.MeasureString(label, font);
		}

		protected void DrawStringRight(Graphics g, SolidBrush brush, Rectangle rect, string str, Font font)
		{
			// Right-aligns by starting the text at the right edge minus the measured width; a
			// 40-pixel string in a rectangle at x 100 with width 60 starts at 120.
			float x = rect.X + (rect.Width - GetLabelSize(g, str, font).Width);
			g.DrawString(str, font, brush, x, rect.Y);
		}

		protected void DrawStringCenter(Graphics g, SolidBrush brush, Rectangle rect, string str, Font font)
		{
			// Centres horizontally with the same measurement; the top of the text is at rect.Y in
			// both helpers.
			float x = rect.X + (rect.Width - GetLabelSize(g, str, font).Width) / 2.0f;
			g.DrawString(str, font, brush, x, rect.Y);
		}

		// updates the m_labels member with the m_majorTicks strings
		internal void UpdateLabels()
		{
			// The numeric range gates both formats: when MaxValue is not above MinValue, the
			// previous labels are kept untouched.
			if(m_maxValue <= m_minValue)
				return;
			if(m_labelFormat == LabelFormat.Default)
			{
				string lStr;

				// Builds a composite mask such as "{0:f1}" for precision 1, so 2 is shown as
				// "2.0".
				string lFormat = string.Format("0:f{0}", m_labelPrecision.ToString());
				string lMask = "{" + lFormat + "}";

				m_labels.Clear();

				if(m_axisType == AxisType.Log)
					SetLogProperties(true);

				// Lower
				lStr = string.Format(lMask, m_minValue);
				m_labels.Add(new TickLabel(m_minValue, lStr));

				// Major Ticks
				for(int i=1; i<=m_majorTickCount; i++)
				{
					// The majors split the range into m_majorTickCount + 1 equal steps; for 0 to
					// 10 with four majors the step is 2, giving labels 0, 2, 4, 6, 8 and 10.
					double val = i * ((m_maxValue - m_minValue) / (m_majorTickCount + 1));

					val += m_minValue;

					// On a log axis the computed value is replaced by successive powers of ten
					// above the minimum: after SetLogProperties gives 1 to 1000 two majors, the
					// labels are 1, 10, 100 and 1000.
					if(m_axisType == AxisType.Log)
						val = System.Math.Pow(10, System.Math.Log10(m_minValue) + i);
					lStr = string.Format(lMask, val);

					m_labels.Add(new TickLabel(val, lStr));
				}

				// Upper
				lStr = string.Format(lMask, m_maxValue);
				m_labels.Add(new TickLabel(m_maxValue, lStr));
			}

			if(m_labelFormat == LabelFormat.DateTime)
			{
				string lStr;
				
				DateTime lDate = DateTime.Now;

				long sysTicks = DateTime.Now.Ticks;
			
				try
				{
					// If the stored minimum lies outside DateTime's range, the label falls back to
					// the current time set above.
					lDate = new DateTime((long)m_minDateValue);
				}
				catch{}

				m_labels.Clear();

				lStr = lDate.ToString( m_strDateTimeFormat );

				m_labels.Add(new TickLabel(m_minDateValue, lStr));
		
				// Major Ticks
				for(int i=1; i<=m_majorTickCount; i++)
				{
					double val = i * ((m_maxDateValue - m_minDateValue) / (m_majorTickCount + 1));
					
					val += m_minDateValue;

					try
					{
						lDate = new DateTime((long)val);
					}
					catch
					{
						// A major tick outside DateTime's range is labelled as the current time
						// plus its offset from the minimum, while its stored Value stays the
						// computed tick count.
						lDate = new DateTime((long)(sysTicks + val - m_minDateValue));
					}

					lStr  = lDate.ToString( m_strDateTimeFormat );
				
					m_labels.Add(new TickLabel(val, lStr));
				}

				// Upper
				try
				{
					// An out-of-range maximum keeps the date from the last conversion that
					// succeeded.
					lDate = new DateTime((long)m_maxDateValue);
				}
				catch{}

				lStr = lDate.ToString( m_strDateTimeFormat );

				m_labels.Add(new TickLabel(m_maxDateValue, lStr));
			}
		}
	
		// calculates the size of the largest tick label
		internal float GetMaxLabelSize(Graphics g)
		{
			float maxWidth = 0.0f;
			float currWidth = 0.0f;

			string val = string.Empty;

			// The result is the width of the widest label in the tick-label font, padded by 10%;
			// with no labels it is 0.
			foreach(TickLabel lbl in m_labels)
			{

				val = lbl.Label;
				currWidth = g.MeasureString(val, m_tickLabelFont).Width;
				if(currWidth > maxWidth)
					maxWidth = currWidth;
			}

			// add some extra space
			maxWidth *= 1.1f;
			return maxWidth;
		}

		// calculates the width of the widest single character of the label
		internal float GetMaxCharSize(Graphics g, string label, Font font)
		{
			float maxWidth = 0.0f;
			float currWidth = 0.0f;

			// Each character is measured on its own, so the result is one character's width, not
			// the label's.
			for(int i=0; i < label.Length; i++)
			{
				currWidth = g.MeasureString(label[i].ToString(), font).Width;
				if(currWidth > maxWidth)
					maxWidth = currWidth;
			}

			return maxWidth;
		}

		// protected functions
		protected	void SetLogProperties(bool log)
		{
			if(log)
			{
				double val;

				if(m_maxValue > 0)
				{
					// set the Max to be the first power of 10 that is greater than m_maxValue
					val = System.Math.Log10(m_maxValue);
					val = System.Math.Ceiling(val);
					double roundedLog = System.Math.Pow(10, val - 1);
					if(m_maxValue != roundedLog)
					{
						m_maxValue = System.Math.Pow(10, val);
					}

					if(m_minValue > 0 && m_minValue < m_maxValue)
					{
						// set the Min to a power of 10 at or below m_minValue
						val = System.Math.Log10(m_minValue);
						// Rounding to ten decimals before flooring keeps an exact power of ten
						// whose log comes out a hair low from dropping a decade; 0.05 becomes
						// 0.01.
						double rounded = System.Math.Floor(System.Math.Round(val, 10));
					
						m_minValue = System.Math.Pow(10, rounded);
					}
					else
					{
						// With no positive minimum below the maximum, the range starts three
						// decades below the maximum, e.g. 0.1 for a maximum of 100.
						val = System.Math.Log10(m_maxValue) - 3;
						m_minValue = System.Math.Pow(10, val);
					}
				}
				else
				{
					// A maximum that is not positive has no logarithm, so a fixed range of 0.1 to
					// 100 is used.
					m_minValue = 0.1;
					m_maxValue = 100;
				}
				// Eight minors per decade match XAxis.DrawBottom's log branch, which places minors
				// at 2 to 9 times each decade's start.
				m_minorTickCount = 8;

				val = System.Math.Log10(m_maxValue) - System.Math.Log10(m_minValue);
				// There is one major per inner decade boundary: 1 to 1000 spans three decades and
				// gets two majors.
				m_majorTickCount = (int)(val - 1);
				
				// A minimum below 1 raises the precision to its decade count, e.g. 0.01 gives at
				// least two decimals.
				if(System.Math.Log10(m_minValue) < 0)
					m_labelPrecision = (int)System.Math.Max(m_labelPrecision, System.Math.Abs(System.Math.Log10(m_minValue)));
			}
		}
		#endregion
	}

	#endregion


	/// <summary>
	/// The horizontal axis drawn below the plot area. CenterLabels places its labels between the
	/// major ticks instead of under them.
	/// </summary>
	public class XAxis : Axis
	{
		// protected data
		protected bool m_bCenterLabels;

		// constructor
		public XAxis()
		{
		}

		public XAxis(double minValue, double maxValue,
			System.DateTime minDateValue, System.DateTime maxDateValue, 
			int majTickCount, int minTickCount, 
			Color majTickColor, Color minTickColor, 
			Color tickLabelColor, Color labelColor,
			Font labelFont, Font tickLabelFont,
			int labelPrecision, string label, string dateFormat,
			LabelFormat labelFormat, AxisType axisType, bool visible,
			bool centerLabels)
			: base(minValue, maxValue,
			minDateValue, maxDateValue, 
			majTickCount, minTickCount, 
			majTickColor, minTickColor, 
			tickLabelColor, labelColor,
			labelFont, tickLabelFont,
			labelPrecision, label, dateFormat,
			labelFormat, axisType, visible)
		{
			m_bCenterLabels = centerLabels;
		}

		// public properties
		[Category("Axis")]
		[Description("Indicates whether or not the tick labels should be centered under the tick")]
		public bool CenterLabels
		{
			get{return m_bCenterLabels;}
			set
			{
				m_bCenterLabels = value;
				NotifyControl();
			}
		}

		internal override	string[] GetNames()
		{
			string[] names;

			names = new string[]{"MinValue", "MaxValue", "MinDateValue", "MaxDateValue", 
									"MajorTickCount", "MinorTickCount", 
									"MajorTickColor", "MinorTickColor", "TickLabelColor", 
									"LabelColor", "LabelFont", "TickLabelFont", "LabelPrecision", 
									"Label", "DateTimeFormat", "LabelFormat", "AxisType", "Visible",
									"CenterLabels"};

			return names;

		}

		//	public functions
		internal override void Draw(Graphics g, Rectangle rc)
		{
			if(!m_bVisible)
				return;

			DrawBottom(g, rc);
		}

		// protected functions
		protected void DrawBottom(Graphics g, Rectangle rc)
		{
			// The title is drawn first. Because rc is passed by reference it loses the title's
			// height, so the ticks and labels use only the remaining strip.
			DrawLabelBottom(g, ref rc);

			int majTics = m_majorTickCount + 1;
			int minTics = (m_minorTickCount + 1);
			// The total count of minor intervals: with four majors and four minors it is 5 × 5 =
			// 25, so a 500-pixel axis has a minor every 20 pixels.
			int ticCount = minTics * majTics;
			int fontHeight = (int)GetLabelSize(g, Labels[0].ToString(), m_tickLabelFont).Height;

			// maximum width of any label, used for spacing custom labels
			float labelWidth = GetMaxLabelSize(g);

			float tLeft = (float)(rc.Right - rc.Left) / (ticCount);
			float left = rc.X;
			float bottom = rc.Y + fontHeight;
			float top = bottom - fontHeight/2.0f;

			// The array has one more slot than there are intervals; the linear loop fills slots 0
			// to ticCount−1 and leaves the last at 0, which Graph.DrawGrid skips.
			m_minorTickXValues = new float[ticCount+1];

			Pen minPen = new Pen(m_minorTickColor);

			if(m_axisType != AxisType.Log)
			{
				for(int i=0; i<ticCount; i++)
				{
					m_minorTickXValues[i] = left;
					
					// Every minTics-th position coincides with a major tick, so no minor line is
					// drawn there, though the position is still recorded.
					if(i % minTics != 0)
						g.DrawLine(minPen, (int)left, (int)bottom, (int)left, (int)top);

					left += tLeft;
				}
			}
			else
			{
				float wd, tW, lft;

				wd = (float)(rc.Right - rc.Left) / (majTics);
				tW = wd;
				lft = left;
								
				for(int i=0;i<=ticCount; i++)
				{
					// Each run of nine steps covers one decade of width tW. At i % 9 == 0, wd
					// moves to the decade's start and that slot stays 0. Minors sit at log10(2) to
					// log10(9) of the decade, so with tW of 100 the first lies 30 pixels in.
					if(i % 9 == 0)
					{
						wd = lft + tW*(i/9);
					}
					else
					{
						left = wd + (int)(tW * System.Math.Log10( i%9 + 1));
						m_minorTickXValues[i] = left;
						g.DrawLine(minPen, (int)left, (int)bottom, (int)left, (int)top);
					}
				}

			}

			left = rc.X;
			bottom = rc.Y + fontHeight;
			// Majors run from the axis line at rc.Y + fontHeight up to just below rc.Y, which
			// makes them taller than the minors, whose length is half a font height.
			top = rc.Y + 1;

			tLeft = (float)(rc.Right - rc.Left) / (majTics);

			m_majorTickXValues = new float[majTics+1];

			Pen majPen = new Pen(m_majorTickColor);

			// There are majTics + 1 positions, so both ends of the axis get a major tick.
			for(int i=0;i<=majTics; i++)
			{
				m_majorTickXValues[i] = left;
				g.DrawLine(majPen, (int)left, (int)bottom, (int)left, (int)top);
				left += tLeft;
			}

			// Draw axis line
			g.DrawLine(minPen, rc.Left, rc.Top + fontHeight, rc.Right, rc.Top + fontHeight);

			if(this.m_bCenterLabels)
				DrawCustomLabels(g, rc, majTics, ticCount, fontHeight, labelWidth);
			else
			{
				bottom = (float)rc.Bottom - fontHeight;
				// Each label rectangle is one widest-label wide and starts half that width left of
				// its tick, so the text centres on the tick.
				left = rc.X - labelWidth/2.0f;
			
				SolidBrush brush = new SolidBrush(m_tickLabelColor);

				// At most one label is drawn per major position; with the usual list of majTics +
				// 1 entries, every label is drawn.
				int lblCt = System.Math.Min(m_labels.Count-1, majTics);

				if(m_axisType == AxisType.Inverted)
				{
					// Inverted axes walk the labels from last to first, so the maximum appears at
					// the left end.
					for(int i = lblCt; i>=0; i--)
					{
						TickLabel tl = (TickLabel)m_labels[i];
						string label = tl.Label;

						Rectangle lblRect = new Rectangle((int)left, (int)bottom, (int)labelWidth, fontHeight);

						// Edge labels are nudged. A rectangle past the left edge moves 2 pixels
						// right. One past the right edge is moved so its right side lies 5 pixels
						// beyond rc.Right, and its text is right-aligned instead of centred.
						if(lblRect.Left < rc.Left)
						{							
							lblRect.Offset(2, 0);
						}
						if(lblRect.Right > rc.Right)
						{
							lblRect.Offset(rc.Right - lblRect.Right+5, 0);
							DrawStringRight(g, brush, lblRect, label, m_tickLabelFont);
						}
						else DrawStringCenter(g, brush, lblRect, label, m_tickLabelFont);

						left += tLeft;
					}
				}
				else
				{
					for(int i = 0; i<=lblCt; i++)
					{
						TickLabel tl = (TickLabel)m_labels[i];
						string label = tl.Label;

						Rectangle lblRect = new Rectangle((int)left, (int)bottom, (int)labelWidth, fontHeight);

						if(lblRect.Left < rc.Left)
						{							
							lblRect.Offset(2, 0);
						}
						if(lblRect.Right > rc.Right)
						{
							lblRect.Offset(rc.Right - lblRect.Right+5, 0);
							DrawStringRight(g, brush, lblRect, label, m_tickLabelFont);
						}
						else DrawStringCenter(g, brush, lblRect, label, m_tickLabelFont);

						left += tLeft;
					}
				}

				brush.Dispose();
			}

			minPen.Dispose();
			majPen.Dispose();
		}

		// Draw the tick labels centered between the major ticks
		protected void DrawCustomLabels(Graphics g, Rectangle rc,
			int majTics, int ticCount, int fontHeight, float labelWidth)
		{
			float tLeft = (float)(rc.Right - rc.Left) / (majTics);
			float bottom = (float)rc.Bottom - fontHeight;
			float left = rc.X - labelWidth/2.0f;

			// Labels start half an interval in, so each one sits midway between two major ticks.
			left += tLeft/2.0f;

			SolidBrush brush = new SolidBrush(m_tickLabelColor);

			// Only majTics labels fit between majTics + 1 ticks, so the last label, normally the
			// maximum, is not drawn; with five intervals and six labels, entries 0 to 4 appear.
			int lblCt = System.Math.Min(m_labels.Count, majTics);

			for(int i = 0; i<lblCt; i++)
			{
				TickLabel tl = (TickLabel)m_labels[i];
				string label = tl.Label;

				Rectangle lblRect = new Rectangle((int)left, (int)bottom, (int)labelWidth, fontHeight);

				DrawStringCenter(g, brush, lblRect, label, m_tickLabelFont);

				left += tLeft;
			}

			brush.Dispose();
		}


		protected   virtual void DrawLabelBottom(Graphics g, ref Rectangle rc)
		{
			// Label adds a little extra height

			if(m_label != string.Empty)
			{
				SizeF size = GetLabelSize(g, m_label, m_labelFont);

				int tmpHeight = (int)size.Height;
				

				// The title takes 1.1 line heights at the bottom, centred horizontally and shifted
				// 1 pixel left. rc then shrinks by 1.2 line heights, which leaves a small gap
				// above the title.
				Rectangle lblRect = new Rectangle(rc.X, rc.Bottom - (int)(1.1 * tmpHeight), rc.Width, (int)(1.1 * tmpHeight));
				
				float leftShift = (lblRect.Width-size.Width) /2;

				SolidBrush brush = new SolidBrush(m_labelColor);
				g.DrawString(m_label, m_labelFont, brush, lblRect.X + leftShift -1, lblRect.Y);
				brush.Dispose();
				
				rc.Height -= (int)(1.2 * tmpHeight);
			}
		}
	}


}
