/*
 * Declares an exception type for log entry type errors; each constructor only forwards its
 * arguments to ApplicationException.
 */
using System;
using System.Windows.Forms;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Log entry type exceptions
	/// </summary>
	public class LogEntryTypeException : ApplicationException
	{
		public LogEntryTypeException() {}
        public LogEntryTypeException(string message) : base(message) {}
		/// <summary>
		/// Passing inner keeps the underlying cause reachable through InnerException.
		/// </summary>
		public LogEntryTypeException(string message, Exception inner) : base(message, inner) {}
	}
}
