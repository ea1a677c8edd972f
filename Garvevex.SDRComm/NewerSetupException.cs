namespace Garvevex.SDRComm
{
  using System;

  public class NewerSetupException : ApplicationException
  {
	  public NewerSetupException() : base()
	  {
	    // constructor
	  }
    
	  public NewerSetupException( string message ) : base( message )
	  {
	    // constructor with a message string
	  }
    
	  public NewerSetupException( string message, Exception inner ) : base( message, inner )
	  {
	    // constructor with a message string and an inner exception
	  }
  }
}
