/*
 * Declares how a value lookup index is written to a stream, read back with a success flag, and
 * finalized.
 */
using System.Collections.Generic;
using System.IO;

namespace DorneRix.Ralvotro.SearchMatch
{
    public interface IValueLookupIndex
    {
        void SerializeToStream(Stream ms, string timeStamp);

        bool DeserializeFromStream(Stream ms);
        bool DeserializeFromStream(Stream ms, HashSet<uint> deletedItems);

        bool FinalizeIndex(bool doGCCollect);
    }
}
