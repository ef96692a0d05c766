using System;

namespace DorneRix.Transformers.Normalizers
{
    /// <summary>
    /// Exception for normalize operations.
    /// </summary>    
    [Serializable()]
    public class NormalizeException : System.Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NormalizeException() : base() { }

        /// <summary>
        /// Constructor which takes a message.
        /// </summary>
        /// <param name="message">Message string.</param>
        public NormalizeException(string message) : base(message) { }

	    /// <summary>
        /// Constructor which takes an inner exception.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="inner">Inner exception.</param>
	    public NormalizeException(string message, System.Exception inner) : base(message,inner) { }		
    }
}
