/*
 * Carries the outcome of adding textual values: how many were added, error and warning flags, and
 * a message.
 */
using System;

namespace DorneRix.Ralvotro.SearchMatch
{
    public class AddTextualValueResponse
    {
        /// <summary>
        /// The fields are volatile, so each read sees the latest write from any thread, but the
        /// fields are updated one at a time and not as a group.
        /// </summary>
        private volatile int                                numValuesAdded;
        private volatile bool                               error, warning;
        public int NumValuesAdded
        {
            get { return numValuesAdded; }
            set { numValuesAdded = value; }
        }
        public bool Error
        {
            get { return error; }
            set { error = value; }
        }
        public bool Warning
        {
            get
            {
                return warning;
            }
            set
            {
                warning = value;
            }
        }
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        /// <summary>
        /// Starts as an empty string, so Message is not null until a caller assigns null.
        /// </summary>
        private volatile string         message = String.Empty;
    }
}
