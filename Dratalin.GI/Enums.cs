using System;

namespace Dratalin.GI
{
    /// <summary>
    /// not used yet...
    /// </summary>
    public enum ScrollMode
    {
        /// <summary>
        /// not used yet...
        /// </summary>
        Hide,
        /// <summary>
        /// not used yet...
        /// </summary>
        Show,
        Both,
        HorizontalAndHughEdges
    }

    /// <summary>
    /// specifyies the graph type to draw
    /// </summary>
    public enum PlotType
    {
        /// <summary>
        /// plot a standard line graph
        /// </summary>
        Line,	
        /// <summary>
        /// will plot a bar graph
        /// </summary>
        Bar, 
        /// <summary>
        /// only draw data point symbols
        /// </summary>
        Symbols,
        /// <summary>
        /// will draw a line graph and plot symbols at each data point
        /// </summary>
        LineAndSymbols,	
        /// <summary>
        /// will draw a line graph and shade under to the left axle
        /// </summary>
        Area
    }

    /// <summary>
    /// Symbol type to draw for data points
    /// </summary>
    public enum Symbol
    {
        /// <summary>
        /// draw a symbol in a circle blob
        /// </summary>
        Circle,
        /// <summary>
        /// draw a symbol in a square blob
        /// </summary>
        Square, 
        /// <summary>
        /// draw a symbol in a diamond shape blob
        /// </summary>
        Diamond, 
        /// <summary>
        /// draw a symbol in a triengle shape blob
        /// </summary>
        Triangle,	
        /// <summary>
        /// draw a symbol in an inverted triangle shape blob
        /// </summary>
        InvertedTriangle,	
        /// <summary>
        /// draw your own custom symbol
        /// </summary>
        Custom,
        /// <summary>
        /// draw no symbol at the data points
        /// </summary>
        NoSymbol
    }

    public enum LegendSymbol
    {
        Circle,
        Square,
        Lines
    }
	
    public enum LegendPlacement
    {
        Bottom, 
        Right,    
        Left,
        Top
    }
	
    public enum AxisPlacement
    {
        Left,	
        Right
    }
	
    public enum AxisType
    {
        Normal,	
        Inverted,	
        Log
    }
	
    /// <summary>
    /// not used yet
    /// </summary>
    public enum LabelFormat
    {
        /// <summary>
        /// numeric labels with LabelPrecision digits after the point
        /// </summary>
        Default,	
        /// <summary>
        /// labels are really datetime values
        /// </summary>
        DateTime,	
        Custom		
    }
}
