using System;
using System.Windows.Forms;
using System.Drawing;

namespace Dratalin.GI
{
    /// <summary>
    /// The Plot class represents a single plot only and holds information 
    /// about the plot such as colour, range, plot type, name, etc
    /// </summary>
    public class Plot
    {
        #region Constructors
        public Plot()
        {
        }

        /// <summary>
        /// Create a new plot object with the settings specified
        /// </summary>
        /// <param name="color">The color of the plot, i.e. its line color</param>
        /// <param name="type">The type of graph to plot: line, area, symbols, etc</param>
        /// <param name="name">The name of this plot, this is shown in the graph legend</param>
        /// <param name="yAxisIndex">specifies which y axis to attach this plot to. You can
        /// have more than one y axis and plot data relative to these axes</param>
        public Plot( Color color, bool visible, PlotType type, string name, int yAxisIndex )
        {		
            m_color = color;
            m_visible = visible;
            m_PlotType = type;
            m_name = name;
            m_yIndex = yAxisIndex;
        }

        /// <summary>
        /// Create a new plot object with the settings specified
        /// </summary>
        /// <param name="color">The color of the plot, i.e. its line color</param>
        /// <param name="type">The type of graph to plot: line, area, symbols, etc</param>
        /// <param name="name">The name of this plot, this is shown in the graph legend</param>
        /// <param name="yAxisIndex">specifies which y axis to attach this plot to. You can
        /// have more than one y axis and plot data relative to these axes</param>
        /// <param name="symbol">what symbol to draw against each data point</param>
        public Plot( Color color, bool visible, PlotType type, string name, int yAxisIndex, Symbol symbol )
        {		
            m_color = color;
            m_visible = visible;
            m_PlotType = type;
            m_name = name;
            m_yIndex = yAxisIndex;
            m_SymbolBitmap = null;
            m_Symbol = symbol;
        }

        /// <summary>
        /// Create a new plot object with the settings specified
        /// </summary>
        /// <param name="color">The color of the plot, i.e. its line color</param>
        /// <param name="type">The type of graph to plot: line, area, symbols, etc</param>
        /// <param name="name">The name of this plot, this is shown in the graph legend</param>
        /// <param name="yAxisIndex">specifies which y axis to attach this plot to. You can
        /// have more than one y axis and plot data relative to these axes</param>
        /// <param name="symbol">what symbol to draw against each data point</param>
        /// <param name="symbolBitmap">if you wish use your own bitmap you can specify it. If symbol type is not custom then this field is ignored</param>
        public Plot( Color color, bool visible, PlotType type, string name, int yAxisIndex, Symbol symbol
            , object symbolBitmap )
        {		
            m_color = color;
            m_visible = visible;
            m_PlotType = type;
            m_name = name;
            m_yIndex = yAxisIndex;
            if (symbolBitmap is Image)
            {
                m_SymbolBitmap = (Image)symbolBitmap;
            }
            m_Symbol = symbol;
        }

        /// <summary>
        /// Create a new plot object with the settings specified
        /// </summary>
        /// <param name="color">The color of the plot, i.e. its line color</param>
        /// <param name="type">The type of graph to plot: line, area, symbols, etc</param>
        /// <param name="name">The name of this plot, this is shown in the graph legend</param>
        /// <param name="yAxisIndex">specifies which y axis to attach this plot to. You can
        /// have more than one y axis and plot data relative to these axes</param>
        /// <param name="symbol">what symbol to draw against each data point</param>
        /// <param name="symbolBitmap">if you wish use your own bitmap you can specify it. If symbol type is not custom then this field is ignored</param>
        /// <param name="lineWidth">specifies what width to draw the line in when selected to plot as a line</param>
        /// <param name="lowAlarmValue">specifies the lower set-off value for the alarm</param>
        /// <param name="highAlarmValue">specifies the upper set-off value for the alarm</param>
        /// <param name="lowAlarmColor">specifies the color for points that are outside the lower limit</param>
        /// <param name="highAlarmColor">specifies the color for points that are outside the upper limit</param>
        /// <param name="lowAlarmEnable">specifies whether to apply the lower limit colour changes</param>
        /// <param name="highAlarmEnable">specifies whether to apply the upper limit colour changes</param>
        public Plot( Color color, bool visible, PlotType type, string name, int yAxisIndex, Symbol symbol
            , object symbolBitmap, int lineWidth, double lowAlarmValue, double highAlarmValue, 
            Color lowAlarmColor, Color highAlarmColor, bool lowAlarmEnable, bool highAlarmEnable )
        {		
            m_color = color;
            m_visible = visible;
            m_PlotType = type;
            m_name = name;
            m_yIndex = yAxisIndex;
            if (symbolBitmap is Image)
            {
                m_SymbolBitmap = (Image)symbolBitmap;
            }
            m_Symbol = symbol;
            m_lineWidth = lineWidth;
            m_highAlarmValue = highAlarmValue;
            m_lowAlarmValue = lowAlarmValue;
            m_highAlarmColor = highAlarmColor;
            m_lowAlarmColor = lowAlarmColor;
            m_highAlarmEnable = highAlarmEnable;
            m_lowAlarmEnable = lowAlarmEnable;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// overload of system function
        /// </summary>
        /// <returns>an empty string</returns>
        public override string ToString()
        {
            return String.Empty;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get or set the color for this plot
        /// </summary>
        public Color Color
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
                m_init = false;
            }
        }

        /// <summary>
        /// Get or set whether this plot is visible or not
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_visible;
            }
            set
            {
                m_visible = value;
            }
        }

        /// <summary>
        /// Get or set the y axis this plot will use as its
        /// reference point
        /// </summary>
        public int YAxisIndex
        {
            get
            {
                return m_yIndex;
            }
            set
            {
                m_yIndex = value;
            }
        }

        /// <summary>
        /// Get or set the plot type for this plot
        /// </summary>
        public PlotType PlotType
        {
            get
            {
                return m_PlotType;
            }
            set
            {
                m_PlotType = value;
            }
        }

        /// <summary>
        /// Set or get the symbol type to use for this plot
        /// </summary>
        public Symbol Symbol
        {
            get
            {
                return m_Symbol;
            }
            set
            {
                if( m_Symbol != value )
                {
                    m_Symbol = value;
                    m_init = false;
                }
            }
        }

        /// <summary>
        /// Set or get the image to use for the symbol. It is ignored unless the symbol is
        /// set to Custom
        /// </summary>
        public Image SymbolBitmap
        {
            get
            {
                return m_SymbolBitmap;
            }
            set
            {
                if (value != null)
                {
                    m_SymbolBitmap = value;
                    m_ownBitmap = false;
                }
            }
        }

        /// <summary>
        /// Set or get a string containing the name of the plot
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        
        /// <summary>
        /// Set or get the width the line will be when drawn
        /// </summary>
        public int LineWidth
        {
            get
            {
                return m_lineWidth;
            }
            set
            {
                m_lineWidth = value;
            }
        }

        /// <summary>
        /// Set or get the colour for points that are outside the lower limit
        /// </summary>
        public Color LowAlarmColor
        {
            get
            {
                return m_lowAlarmColor;
            }
            set
            {
                m_lowAlarmColor = value;
            }
        }
        
        /// <summary>
        /// Get or set whether to apply the alarm colour for low values
        /// </summary>
        public bool LowAlarmEnable
        {
            get
            {
                return m_lowAlarmEnable;
            }
            set
            {
                m_lowAlarmEnable = value;
            }
        }

        /// <summary>
        /// Get or set the value at which the alarms will be set for low values
        /// </summary>
        public double LowAlarmValue
        {
            get
            {
                return m_lowAlarmValue;
            }
            set
            {
                m_lowAlarmValue = value;
            }
        }

        /// <summary>
        /// Set or get the colour for points that are outside the upper limit
        /// </summary>
        public Color HighAlarmColor
        {
            get
            {
                return m_highAlarmColor;
            }
            set
            {
                m_highAlarmColor = value;
            }
        }

        /// <summary>
        /// Get or set whether to apply the alarm colour for high values
        /// </summary>
        public bool HighAlarmEnable
        {
            get
            {
                return m_highAlarmEnable;
            }
            set
            {
                m_highAlarmEnable = value;
            }
        }

        /// <summary>
        /// Get or set the value at which the alarms will be set for high values
        /// </summary>
        public double HighAlarmValue
        {
            get
            {
                return m_highAlarmValue;
            }
            set
            {
                m_highAlarmValue = value;
            }
        }

        #endregion

        #region Private Methods
        public void SetSymbol( Color backColor )
        {
            if( !m_init || backColor !=m_backColor)
            {
                m_backColor = backColor;
                if (m_Symbol != Symbol.Custom)
                {
                    if (m_ownBitmap)
                        m_SymbolBitmap.Dispose();
                    m_SymbolBitmap = CreateSymbolBitmap(m_Symbol, backColor);
                    m_ownBitmap = true;
                }
            }
            m_init = true;
        }

        protected Image CreateSymbolBitmap( Symbol symbol, Color backColor )
        {
            int width = 8, height = 8;
            if( symbol == Symbol.Square )
            {
                width = 5;
                height = 5;
            }
            if( symbol == Symbol.Circle )
            {
                width = 7;
                height = 7;
            }
            Bitmap bitmap = new Bitmap( width, height );
            Graphics graphics = Graphics.FromImage( bitmap );
            {
                SolidBrush brush = new SolidBrush( backColor );
                graphics.FillRectangle( brush, 0, 0, width, height );	
                brush.Color = m_color;
                switch( symbol )
                {
                    case Symbol.Circle:
                        graphics.FillEllipse( brush, 0, 0, width, height );
                        break;
                    case Symbol.Diamond:
                        Point[] diamond = {
                                                     new Point( width/2, 0 ),
                                                     new Point( width-1, height/2 ),
                                                     new Point( width/2, height-1 ),
                                                     new Point( 0, height/2 ) 
                                                 };
                        graphics.FillPolygon( brush, diamond );
                        break;
                    case Symbol.InvertedTriangle:
                        Point[] invertedTriangle = {
                                         new Point( 0, 0 ),
                                         new Point( width-1, 0 ),
                                         new Point( width/2, height-1 )
                                     };
                        graphics.FillPolygon( brush, invertedTriangle );
                        break;
                    case Symbol.Square:
                        graphics.FillRectangle( brush, 0, 0, width, height );
                        break;
                    case Symbol.Triangle:
                        Point[] triangle = {
                                                     new Point( width/2, 0 ),
                                                     new Point( width-1, height-1 ),
                                                     new Point( 0, height-1 ) 
                                                 };
                        graphics.FillPolygon( brush, triangle );
                        break;
                }
                brush.Dispose();
                graphics.Dispose();
            }
            return bitmap;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// color to draw plot in
        /// </summary>
        protected Color m_color = Color.Red;
        /// <summary>
        /// should plot be visible
        /// </summary>
        protected bool m_visible = true;
        /// <summary>
        /// y axis to use for this plot
        /// </summary>
        protected int m_yIndex;
        /// <summary>
        /// name of this plot
        /// </summary>
        protected string m_name = "";
        /// <summary>
        /// plot type, Line, barchart, area, etc
        /// </summary>
        protected PlotType m_PlotType;
        /// <summary>
        /// symbol type to use for this plot if using symbols
        /// </summary>
        protected Symbol m_Symbol = Symbol.Square;
        protected Image m_SymbolBitmap = null;
        protected bool m_ownBitmap = false;
        protected bool m_init = false;
        protected Color m_backColor = Color.Empty;
        protected int m_lineWidth = 1;
        protected bool m_highAlarmEnable = false;
        protected Color m_highAlarmColor = Color.Red;
        protected bool m_lowAlarmEnable = false;
        protected Color m_lowAlarmColor = Color.Red;
        protected double m_highAlarmValue = 10.0;
        protected double m_lowAlarmValue = 0.0;
        #endregion
    }
}
