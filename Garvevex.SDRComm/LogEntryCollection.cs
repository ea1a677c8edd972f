using System;
using System.Collections;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Collection of log entries in the order they were read from the log
	/// </summary>
	public class LogEntryCollection : CollectionBase
	{
		public void Add(LogEntry entry)
		{
			List.Add(entry);
		}

		[System.Runtime.CompilerServices.IndexerName("Entry")]
		public LogEntry this[int index]
		{
			get { return (LogEntry)List[index]; }
		}

		public LogEntry Item(int index)
		{
			return (LogEntry)List[index];
		}
	}
}
