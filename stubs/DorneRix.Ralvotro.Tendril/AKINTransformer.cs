// Stand-in for AKINTransformer, the product's codec for its hidden strings (the status code that
// GlobalsAkin.TransformString_K/InvertString_K carry). The codec is not in the first commit and is
// deliberately not rebuilt: hidden strings stay hidden, and no working decoder is written. Its
// members exist so that EngineManager can register them as the first commit does; they run only
// when a status code is set, which nothing does, and then throw NotSupportedException.
using System;

namespace DorneRix.Ralvotro.Tendril
{
    public static class AKINTransformer
    {
        public static string Transform(string aString, string altDirectory = "")
        {
            throw new NotSupportedException("AKINTransformer is not available in this build.");
        }

        public static string Invert(string aString, string altDirectory = "")
        {
            throw new NotSupportedException("AKINTransformer is not available in this build.");
        }
    }
}
