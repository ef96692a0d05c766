/*
 * Thrown by information type specifications when a map or a type index does not fit.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class InformationTypeException : Exception
    {
        public InformationTypeException()
            : base()
        {
        }

        public InformationTypeException(string message)
            : base(message)
        {
        }
        
        public InformationTypeException(string message, Exception inner)
            : base(message,inner)
        {
        }
    }
}
