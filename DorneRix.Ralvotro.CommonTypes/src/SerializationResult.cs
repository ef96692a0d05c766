/*
 * Carries a success flag and an Exception for one serialization attempt.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class SerializationResult
    {
        public bool Succeeded { get; set; }
        public Exception Exception { get; set; }
    }
}
