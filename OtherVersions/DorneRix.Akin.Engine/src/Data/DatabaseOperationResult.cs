/*
 * Carries the result of one database operation as a success flag, a message and an error detail,
 * all set by the caller after construction.
 */
#region Imports

using System;

#endregion Imports

namespace DorneRix.Ralvotro.Engine.Data
{
	#region Class DatabaseOperationResult

	public class DatabaseOperationResult
	{
		#region Construction

		public DatabaseOperationResult()
		{
		}

		#endregion Construction

		#region Public Properties

		public Boolean Succeeded { get; set; }

		public String Message { get; set; }

		public String ErrorDetail { get; set; }

		#endregion Public Properties
	}

	#endregion Class DatabaseOperationResult
}
