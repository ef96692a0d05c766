/*
 * Internal exception for invalid comparison setup, such as a non-positive expected result count or
 * wrong operation input.
 */
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    class EntityCompareException : Exception
    {
        public EntityCompareException()
        {
        }

        public EntityCompareException(string message)
            : base(message)
        {
        }

        public EntityCompareException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
