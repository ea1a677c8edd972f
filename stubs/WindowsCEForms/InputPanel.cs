/*
 * Stand-in for Windows CE's Microsoft.WindowsCE.Forms.InputPanel (the soft keyboard), so the forms
 * build and run on a desktop. It has no keyboard to show: Enabled only remembers what it was set to.
 */
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : System.ComponentModel.Component
	{
		private bool enabled;

		public InputPanel()
		{
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
