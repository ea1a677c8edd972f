/*
 * Holds whether horizontal and vertical grid lines show and their color, and notifies the owning
 * control whenever one of them changes.
 */
using System.Drawing;

namespace Dratalin.GI{
	/// <summary>
	/// Summary description for Grid.
	/// </summary>
	public class Grid : ViComponent{
		private bool m_bVerticalVisible;
		private bool m_bHorizontalVisible;
		private System.Drawing.Color m_color;

		/// <summary>
		/// A new grid shows no lines and uses gray.
		/// </summary>
		public Grid(){
			m_bHorizontalVisible = false;
			m_bVerticalVisible = false;
			m_color = Color.Gray;
		}

		public Grid(bool horizontalVisible, bool verticalVisible, Color color){
			m_bHorizontalVisible = horizontalVisible;
			m_bVerticalVisible = verticalVisible;
			m_color = color;
		}

		public bool HorizontalVisible{
			get { return m_bHorizontalVisible; }
			set{ 
				m_bHorizontalVisible = value;
				NotifyControl();
			}
		}

		public bool VerticalVisible{
			get { return m_bVerticalVisible; }
			set{ 
				m_bVerticalVisible = value;
				NotifyControl();
			}
		}

		public Color Color{
			get { return m_color; }
			set{ 
				m_color = value;
				NotifyControl();
			}
		}
	}
}
