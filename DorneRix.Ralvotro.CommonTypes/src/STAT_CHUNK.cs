using System;
using System.Runtime.InteropServices;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// The STAT_CHUNK structure stores information about a chunk of a document.
    /// </summary>
    public struct STAT_CHUNK
    {
        /// <summary>
        /// An ID that is unique for the chunk source being filtered.
        /// </summary>
        public Int32 idChunk;

        /// <summary>
        /// A type of break that follows the chunk.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public CHUNK_BREAKTYPE breakType;

        /// <summary>
        /// Bit flags that identify characteristics of the chunk.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public CHUNKSTATE flags;

        /// <summary>
        /// A locale, such as English or German, to which the text in the chunk belongs.
        /// </summary>
        public int locale;

        /// <summary>
        /// The attribute that is stored as a chunk or for which this chunk contains a value.
        /// </summary>
        public FULLPROPSPEC attribute;

        /// <summary>
        /// The ID of the chunk that contains the source for this chunk. 
        /// This value is used if a filter creates more chunks 
        /// from an original chunk, such as when expanding an abbreviation.
        /// </summary>
        public int idChunkSource;

        /// <summary>
        /// The starting offset in the source chunk.
        /// </summary>
        public int cwcStartSource;

        /// <summary>
        /// The number of units in the source chunk.
        /// </summary>
        public int cwcLenSource;
    }
}
