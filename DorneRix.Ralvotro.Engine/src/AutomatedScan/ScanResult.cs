/*
 * Holds a scan's outcome: a message, flags for started, finished, cancelled and error, and the
 * task status seen before; every member is freely settable.
 */
#region Using Directives

using System.Threading.Tasks;

#endregion

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public class ScanResult
    {
        #region Constructor

        public ScanResult()
		{	
		}
	
        #endregion

        #region Property Methods

        public string Message { get; set; }

        public bool Started { get; set; }

        public bool Finished { get; set; }

        public bool Cancelled { get; set; }

        public bool Error { get; set; }

        public TaskStatus PreviousTaskStatus { get; set; }

        #endregion
    }
}
