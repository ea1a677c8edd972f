/*
 * Error thrown by Status.Set for a packet with no data, too little or too much; constructors only
 * forward to ApplicationException.
 */
using System;

namespace Garvevex.SDRComm
{
	public class InvalidStatusException : ApplicationException
	{
		public InvalidStatusException()
            : base()
		{
		}

        public InvalidStatusException(string message)
            : base(message)
        {
        }

        public InvalidStatusException(string message, Exception inner)
            : base(message, inner)
        {
        }

	}
}
