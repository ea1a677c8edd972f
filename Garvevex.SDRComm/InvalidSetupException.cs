namespace Garvevex.SDRComm
{
  using System;

  public class InvalidSetupException : ApplicationException
  {
	  public InvalidSetupException() : base()
	  {
	    // constructor
	  }
    
	  public InvalidSetupException( string message ) : base( message )
	  {
	    // constructor with a message string
	  }
    
	  public InvalidSetupException( string message, Exception inner ) : base( message, inner )
	  {
	    // constructor with a message string and an inner exception
	  }
  }
}
