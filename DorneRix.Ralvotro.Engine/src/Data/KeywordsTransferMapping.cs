/*
 * Records one keyword move: the keywords string, the path before the move, the path after it,
 * whether the entry is a topic or an item, and a time stamp.
 */
using System;

namespace DorneRix.Ralvotro.Engine.Data
{
    public class KeywordsTransferMapping
    {
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Original path = Prior To Move to s new location
        /// </summary>
        public string OrigPath { get; set; }

        /// <summary>
        /// New path to transfer keywords to
        /// </summary>
        public string NewPath { get; set; }

        /// <summary>
        /// Keywords string to transfer
        /// </summary>
        public string KeywordsToTransfer { get; set; }

        /// <summary>
        /// True if this represents a topic, false if it is an item
        /// </summary>
        public bool IsTopic { get; set; }
    }
}
