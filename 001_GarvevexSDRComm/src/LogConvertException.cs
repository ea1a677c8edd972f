using System;

namespace Garvevex.SDRComm
{
	public class LogConvertException : ApplicationException
	{
		public LogConvertException()
            : base()
		{
		}

        public LogConvertException(string message)
            : base(message)
        {
        }

        public LogConvertException(string message, Exception inner)
            : base(message, inner)
        {
        }
	}
}
