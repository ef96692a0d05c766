/*
 * Carries the outcome of data start-up. A new instance reports failure and no early shutdown,
 * since both flags default to false, and it starts with an empty message list that callers fill
 * in.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.Engine.Data
{
    public class DataInitializationResult
    {
        /// <summary>
        /// Creates a new instance of DataInitializationResult.
        /// </summary>
        public DataInitializationResult()
        {
            // Creating the list here lets callers add messages straight away, but the public
            // setter can still replace it with another collection or with null.
            Messages = new List<string>();
        }


        /// <summary>
        /// Gets or sets whether initialization succeeded.
        /// </summary>
        public bool SuccessfullyInitialized { get; set; }


        /// <summary>
        /// Gets or sets the list of reported messages.
        /// </summary>
        public ICollection<string> Messages { get; set; }


        /// <summary>
        /// Gets or sets whether the request to shut the engine down occurred during data initialization.
        /// </summary>
        public bool ShutDownEarly { get; set; }
    }
}
