/*
 * Holds the minimum, maximum and scroll mode of an axis range and tells the owning control after
 * each change. The setters keep the minimum below the maximum. The date properties store and read
 * the same doubles as DateTime ticks.
 */
using System;

namespace Dratalin.GI{
  /// <summary>
  /// Summary description for Scrollbar.
  /// </summary>
  public class AxisScrollbar : ViComponent{
    public AxisScrollbar(){}

    public AxisScrollbar(ScrollMode mode, double min, double max){
      m_ScrollMode = mode;
      m_minValue = min;
      m_maxValue = max;
    }
      
    public virtual double MinValue{
      get { return m_minValue; }
      // A value at or above the maximum is replaced by one below it. With max 10, setting 12 gives
      // a min of 9.
      set{
        if(value < m_maxValue)
          m_minValue = value;
        else
          m_minValue =  m_maxValue - 1;
        NotifyControl();
      }
    }

    public virtual DateTime MinDateValue{
      // Ticks outside DateTime's range make the constructor throw, and the getter then returns the
      // current time instead.
      get{ 
        try{
          DateTime dt = new DateTime((long)m_minValue);
          return dt;
        }catch{
          return DateTime.Now;
        }
      }
      set{
        double val = value.Ticks;
        if( val < m_maxValue)
          m_minValue = val;
        else
          m_minValue =  m_maxValue - 1;
        NotifyControl();
      }
    }
      
    public virtual double MaxValue{
      get{ return m_maxValue; }
      set{
        if(value > m_minValue)
          m_maxValue = value;
        else
          m_maxValue =  m_minValue + 1;
        NotifyControl();
      }
    }

    public virtual DateTime MaxDateValue{
      get{ 
        try{
          DateTime dt = new DateTime((long)m_maxValue);
          return dt;
        }catch{
          return DateTime.Now;
        }
      }
      set{
        double val = value.Ticks;
        if( val > m_minValue)
          m_maxValue = val;
        else
          m_maxValue =  m_minValue + 1;
        NotifyControl();
      }
    }

    public ScrollMode ScrollMode{
      set{ 
        m_ScrollMode = value;
        NotifyControl();
      }
      get{ return m_ScrollMode; }
    }
      
    protected double m_minValue   = 0;
    protected double m_maxValue   = 10;
    protected ScrollMode m_ScrollMode = ScrollMode.Show;
  }
}
