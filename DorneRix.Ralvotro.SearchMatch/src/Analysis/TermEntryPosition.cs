/*
 * Locates one occurrence of a term by document id, word index within that document, and its start
 * and end character offsets.
 */
using System;

namespace DorneRix.Ralvotro.SearchMatch.Analysis
{
    public class TermEntryPosition
    {
        public int DocId
        {
            get;
            set;
        }

        /// <summary>
        /// WordPos and the character offsets are unsigned; DocSearchComboSet searches lists of
        /// these ordered by DocId and then WordPos.
        /// </summary>
        public UInt32 WordPos
        {
            get;
            set;
        }

        public UInt32 StartCharPos
        {
            get;
            set;
        }

        public UInt32 EndCharPos
        {
            get;
            set;
        }

        public TermEntryPosition(int setDocId, UInt32 setWordPos, UInt32 setStartCharPos, UInt32 setEndCharPos)
        {
            DocId = setDocId;
            WordPos = setWordPos;
            StartCharPos = setStartCharPos;
            EndCharPos = setEndCharPos;
        }
    }
}
