/*
 * Holds the outcome of a data initialization: whether it succeeded, whether it stopped early, and
 * any messages gathered along the way.
 */
#region Imports

using System;
using System.Collections.Generic;

#endregion Imports

namespace DorneRix.Ralvotro.Engine.Data
{
	#region Class DataInitializationResult

	public class DataInitializationResult
	{
		#region Construction

		public DataInitializationResult()
		{
			// Starts empty so messages can be added at once, though the public setter lets callers
			// replace it.
			Messages = new List<String>();
		}

		#endregion Construction

		#region Public Properties

		public Boolean SuccessfullyInitialized { get; set; }

		public Boolean ShutDownEarly { get; set; }

		public ICollection<String> Messages { get; set; }

		#endregion Public Properties
	}

	#endregion Class DataInitializationResult
}
