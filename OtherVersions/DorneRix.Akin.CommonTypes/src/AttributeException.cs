/*
 * Exception type for attribute errors, with the usual three constructors: no arguments, a message,
 * or a message plus the inner exception that caused it.
 */
using System;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Provides the default AttributeException
    /// </summary>
    public class AttributeException : Exception
    {
        public AttributeException()
            : base()
        {
        }

        public AttributeException(string message)
            : base(message)
        {
        }

        public AttributeException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
