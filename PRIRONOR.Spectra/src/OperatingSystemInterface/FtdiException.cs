#region Using Statements

using System;
using System.Security;
using System.Security.Permissions;

#endregion

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// The exception that is thrown when a Ftdi error occurs.
    /// </summary>
	public class FtdiException : Exception
	{
	    /// <summary>
	    /// Initializes a new instance of the <see cref="FtdiException"/> class.
	    /// </summary>
        public FtdiException()
		    : base()
		{
		}

	    /// <summary>
	    /// Initializes a new instance of the <see cref="FtdiException"/> class with a specified error message.
	    /// </summary>
	    /// <param name="message">The message that describes the error.</param>
        public FtdiException(string message)
		    : base(message)
		{
		}
		
	    /// <summary>
	    /// Initializes a new instance of the <see cref="FtdiException"/> class with a specified error message 
	    /// and a reference to the inner exception that is the cause of this exception. 
	    /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
	    /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference, 
	    /// the current exception is raised in a catch block that handles the inner exception.</param>
        public FtdiException(string message, Exception inner)
		    : base(message, inner)
        {
        }
	}
}
