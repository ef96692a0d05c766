/*
 * Queues scan jobs, switches the shared scanProcessSynchronizer between Paused and Idle, and runs
 * a periodic timer handler. AddScanJob wraps its arguments in a QueuedScanJob and passes it on.
 * The timer handler records the current time as a database setting on each tick and starts
 * automated scanning on every fifth tick.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonAnalytics;
using System.Data.SQLite;
using System.IO;
using System.Globalization;
using System.Timers;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFOutlookService;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
	public sealed partial class ScanManager
	{
		#region Public Methods
		/// <summary>
		/// Adds a scan job to the scan queue.
		/// </summary>
		public void AddScanJob(ScanSettings scanJobSettings, int scanJobPriority, int ignoreTypesScannedWithinLastNMinutes, bool isContentChangeSpecific)
		{
			QueuedScanJob scanJobObj = new QueuedScanJob(); scanJobObj.IsContentChangeSpecific = isContentChangeSpecific;
			scanJobObj.ScanSettings = scanJobSettings; 
			scanJobObj.Priority = scanJobPriority;
			scanJobObj.IgnoreTypesScannedWithinLastNMinutes = ignoreTypesScannedWithinLastNMinutes;

			// The job is only assembled here; queuing is left to AddQueuedScanJob.
			AddQueuedScanJob(scanJobObj);
			
		}

		/// <summary>
		/// Pauses scanning. 
		/// </summary>
		public void PauseProcessing()
		{
			scanProcessSynchronizer.ProcessSyncType = ProcessSyncType.Paused;
		}

		/// <summary>
		/// Resumes processing (i.e. scanning resumes).
		/// </summary>
		public bool ResumeProcessing()
		{
			// When a database save is running, the call blocks until it finishes before scanning
			// goes back to Idle. Both paths return true.
			if (!DataManager.Instance.SavingDatabase)
			{
				scanProcessSynchronizer.ProcessSyncType = ProcessSyncType.Idle;
				return true;
			}
			else
			{
				DataManager.Instance.WaitForDatabaseSaveToComplete();
				scanProcessSynchronizer.ProcessSyncType = ProcessSyncType.Idle;
				return true;
			}
			
		}

		#endregion

		#region Private Methods

		private void appRunningLogTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped while the handler runs. If Stop throws, a new timer with the
			// same interval and handler replaces it.
			try { appRunningLogTimer.Stop(); }
            catch (Exception ex) 
            {
                appRunningLogTimer = new System.Timers.Timer();
                appRunningLogTimer.Interval = appRunningLogTimerInterval;
                appRunningLogTimer.Elapsed += new ElapsedEventHandler(appRunningLogTimer_Elapsed);
            }

			try
			{
			lastAppRunningTimeLogged = DateTime.Now;
			// The invariant culture gives the stored timestamp the same text format on any system
			// locale.
			DataManager.Instance.WriteDatabaseSettingValueToKey("LastAppRunningTimeLogged", lastAppRunningTimeLogged.ToString(CultureInfo.InvariantCulture));
			automatedScanCounter++;
			// With the counter at 4, this tick raises it to 5, resets it to 0 and starts a scan.
			if (automatedScanCounter >= 5)
			{
				automatedScanCounter = 0;
				bool scanAfterOLRestored = false;
				if (System.IO.File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMPREADY"))
				{
					scanAfterOLRestored = true;
				}
				StartAutomatedScanning(scanAfterOLRestored);

			}
			Trace.Flush();
			}
			finally
			{
			// Restarting in finally keeps ticks coming even if logging or the scan start throws. A
			// failed Start is answered with a new, enabled timer.
			try { appRunningLogTimer.Start(); }
            catch (Exception ex) 
            { 
                appRunningLogTimer = new System.Timers.Timer();
                appRunningLogTimer.Interval = appRunningLogTimerInterval;
                appRunningLogTimer.Elapsed += new ElapsedEventHandler(appRunningLogTimer_Elapsed);
                appRunningLogTimer.Enabled = true; 
            }
			}
		}
	
		#endregion
	}
}
