/*
 * Event data carrying the array of values given when the event is raised.
 */
using System;
using System.Windows.Forms;

namespace Dratalin.GI{

	public class CursorEventArgs : EventArgs{
		public object[] Values;
		
		public CursorEventArgs(object[] values){
			Values = values;
		}
	}
}
