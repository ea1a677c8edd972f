using System;

namespace Garvevex.SCP
{
    /// <summary>
    ///  When a packet index is invalid
    /// </summary>
    public class PacketIndexException : System.ApplicationException
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public PacketIndexException() : base(){}

        /// <summary>
        /// Constructor with an exception message
        /// </summary>
        /// <param name="message">Exception message</param>
        public PacketIndexException(string message) : base(message){}

        /// <summary>
        /// Constructor with an exception message and a possible inner exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public PacketIndexException(string message, Exception inner) : base(message, inner){ }
    }
}
