/*
 * Thrown by attribute records when a value is set on a composite record or when linking an entity
 * record fails its checks.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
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
            : base(message,inner)
        {
        }
    }
}
