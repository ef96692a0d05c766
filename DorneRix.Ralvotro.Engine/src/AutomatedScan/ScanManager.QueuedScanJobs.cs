/*
 * Keeps a queue of scan jobs in priority order and controls scans that are running.
 * AddQueuedScanJob trims the new job and the queued jobs against each other before adding. A full
 * scan replaces queued jobs of exactly the same full type. A directory scan removes directories
 * that overlap between the new job and queued jobs. A job is queued only if
 * CheckIfQueuedScanJobHasTask still finds work in it. The other methods share scanProgress,
 * scanStatus, listeningForOutlookData and scanCancelTokenSource to report Outlook progress, cancel
 * a scan and wait until the scanner is Available again.
 */
namespace DorneRix.Ralvotro.Engine.AutomatedScan {
	using DorneRix.Ralvotro.CommonTypes;
	using DorneRix.Ralvotro.Engine.Data;
	using DorneRix.Ralvotro.Engine.Data.SortingCompare;
	using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
	using DorneRix.Ralvotro.WCFSharedContracts;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	public sealed partial class ScanManager {
		/// <summary>
		/// Returns null both for an empty setting and for text that Convert.ToDateTime cannot
		/// parse, so callers cannot tell the two cases apart.
		/// </summary>
		private DateTime? GetDateTimeBasedOnDateDbSettingValue(string setting) {
			DateTime? returnable = null;
			if (!String.IsNullOrEmpty(setting)) {
				try {
					returnable = Convert.ToDateTime(setting);
				} catch {
					return null;
				}
			}
			return returnable;
		}

		private static bool IsPathWithin(string path, string parent) {
			string trimmedPath = path.TrimEnd('\\', '/');
			string trimmedParent = parent.TrimEnd('\\', '/');
			if (trimmedPath.Equals(trimmedParent, StringComparison.OrdinalIgnoreCase))
				return true;
			return trimmedPath.StartsWith(trimmedParent + "\\", StringComparison.OrdinalIgnoreCase) || trimmedPath.StartsWith(trimmedParent + "/", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A null job is ignored.
		/// </summary>
		public void AddQueuedScanJob(QueuedScanJob newScanJob) {
			if (newScanJob != null) {
				if (newScanJob.ScanSettings.ScanType == ScanType.FullIncremental || newScanJob.ScanSettings.ScanType == ScanType.FullIndexRebuild) { //If the scanjob is a full scan, it supersedes all other full scans already in the queue and should be the only one
					List<QueuedScanJob> allScanJobs = null;
					lock (queuedScanJobs) {
						// Takes a snapshot under the lock so the loop below does not hold the lock
						// while it runs.
						allScanJobs = queuedScanJobs.ToList();
					}

					List<QueuedScanJob> scanJobsToDelete = new List<QueuedScanJob>();

					foreach (QueuedScanJob scanJob in allScanJobs) {
						// Only the same type is removed: a new Full job drops queued Full jobs but
						// keeps FullIncremental ones, and the other way round.
						if (newScanJob.ScanSettings.ScanType == ScanType.FullIncremental && scanJob.ScanSettings.ScanType == ScanType.FullIncremental) {
							scanJobsToDelete.Add(scanJob);
						}

						if (newScanJob.ScanSettings.ScanType == ScanType.FullIndexRebuild && scanJob.ScanSettings.ScanType == ScanType.FullIndexRebuild) {
							scanJobsToDelete.Add(scanJob);
						}
					}


					if (scanJobsToDelete.Count > 0) {
						lock (queuedScanJobs) {
							allScanJobs = queuedScanJobs.ToList();
							queuedScanJobs.Clear();

							foreach (QueuedScanJob existingScanJob in allScanJobs) {
								bool matchFound = false;
								foreach (QueuedScanJob delScanJob in scanJobsToDelete) {
									// Matches are found by reference, so an equal but separate job
									// object is kept.
									if (existingScanJob == delScanJob) {
										matchFound = true;
									}
								}

								if (!matchFound) {
									queuedScanJobs.Enqueue(existingScanJob);
								}
							}
						}
					}
				} else if (newScanJob.ScanSettings.FileScanDirectories != null && newScanJob.ScanSettings.FileScanDirectories.Count > 0) {
					//If directories are being scanned, and another scanjob exists that contains a directory that the new scanjob contains, remove the directory in the new job
					List<String> scannedDirsToRemoveFromQueue = new List<String>();

					foreach (String newDir in newScanJob.ScanSettings.FileScanDirectories) {
						if (!String.IsNullOrEmpty(newDir)) {
							List<QueuedScanJob> allScanJobs = null;
							lock (queuedScanJobs) {
								allScanJobs = queuedScanJobs.ToList();
							}

							foreach (QueuedScanJob scanJob in allScanJobs) {
								if (scanJob.ScanSettings.FileScanDirectories != null && scanJob.ScanSettings.FileScanDirectories.Count > 0) {
									lock (lockObj) {
										foreach (String dir in scanJob.ScanSettings.FileScanDirectories.ToList()) {
											// Uses a path-prefix test that ignores case. With
											// queued "C:\Docs\Work" and new "C:\Docs", the queued
											// job loses "C:\Docs\Work", and it is marked for
											// deletion if it has nothing else to scan.
											if (!String.IsNullOrEmpty(dir) && IsPathWithin(dir, newDir)) {
												if (scanJob.ScanSettings.FileScanDirectories != null && scanJob.ScanSettings.FileScanDirectories.Count > 0)
													scanJob.ScanSettings.FileScanDirectories.Remove(dir);

												bool jobHasTasksToRun = CheckIfQueuedScanJobHasTask(scanJob);

												if (!jobHasTasksToRun) {
													scanJob.MarkedForDelete = true; //This job doesn't have any scans left
												}
											} else if (!String.IsNullOrEmpty(dir) && IsPathWithin(newDir, dir)) {
												scannedDirsToRemoveFromQueue.Add(newDir);
											}
										}
									}
								}
							}
						}
					}

					if (scannedDirsToRemoveFromQueue.Count > 0) {
						foreach (String remDir in scannedDirsToRemoveFromQueue) {
							newScanJob.ScanSettings.FileScanDirectories.Remove(remDir);
						}
					}
				}

				// This check runs after trimming, so a job whose directories were all removed and
				// that has no other source enabled is dropped without being queued.
				bool scanJobHasAnyTasks = CheckIfQueuedScanJobHasTask(newScanJob);

				if (scanJobHasAnyTasks) {
					lock (queuedScanJobs) {
						// QueueID is the queue length before the enqueue. With two jobs already
						// queued, the new job gets QueueID 2, whatever place it takes after
						// sorting.
						newScanJob.QueueID = queuedScanJobs.Count;
						queuedScanJobs.Enqueue(newScanJob);

						var jobsToSort = new List<QueuedScanJob>(queuedScanJobs.Count);

						// Empties the queue into a list, sorts it by priority and enqueues it
						// again, because a Queue cannot be sorted in place. The inner lock on the
						// same object is reentrant on this thread.
						while (queuedScanJobs.Count > 0) {
							jobsToSort.Add(queuedScanJobs.Dequeue());
						}

						jobsToSort.Sort(new SortScanJobsByPriorityAsc());

						foreach (var item in jobsToSort) {
							lock (queuedScanJobs) {
								queuedScanJobs.Enqueue(item);
							}
						}
					}
				}
			}

		}

		public bool CheckIfQueuedScanJobHasTask(QueuedScanJob scanJob) {
			bool foundTask = false;

			// Directories count only when the list is non-empty and ScanFileDirs is set, and IE
			// favourites need a path. Every other source needs only its flag.
			if ((scanJob.ScanSettings.FileScanDirectories != null && scanJob.ScanSettings.FileScanDirectories.Count > 0) && scanJob.ScanSettings.ScanFileDirs) {
				foundTask = true;
			} else if (!String.IsNullOrEmpty(scanJob.ScanSettings.IEFavoritesScanDirectory) && scanJob.ScanSettings.ScanIEFavorites) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanChromeFavorites) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanFirefoxFavorites) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookCalendar) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookContacts) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookEmail) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookGlobalAddressList) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookNotes) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ScanOutlookTasks) {
				foundTask = true;
			} else if (scanJob.ScanSettings.ReadInNewEmails) {
				foundTask = true;
			}

			return foundTask;
		}

		public void NotifyOutlookScanProgress(int progressCount, String itemName) {
			// Updates are ignored unless an Outlook scan is being listened to. Refreshing
			// lastOutlookDataReceivedTime marks the latest time data arrived.
			if (listeningForOutlookData) {
				lastOutlookDataReceivedTime = DateTime.Now;

				// For example, "Contacts" and 42 give "Contacts... 42 total items."
				scanProgress.UpdateMessage = String.Concat(new object[] { itemName, "... ", progressCount, " total items." });
			}
		}

		public void InterruptScan() {
			// Cancels the current token and then replaces it. Work holding the old token sees the
			// cancellation, and the next scan starts with a token that is not cancelled.
			scanCancelTokenSource.Cancel();
			scanCancelTokenSource = new CancellationTokenSource();
			scanProgress.Cancelled = true;
			listeningForOutlookData = false;
			if (CancelWCFOperationsCallback != null)
				CancelWCFOperationsCallback();
			OutlookClientProxy.InterruptOutlookItemScan(0);
		}

		public void WaitForScanOrFileOperationsToComplete() {
			// Blocks the calling thread and checks every three seconds. It returns only when the
			// status becomes Available.
			while (scanStatus.StatusType != ScanStatusTypes.Available) {
				Thread.Sleep(TimeSpan.FromSeconds(3));
			}
		}
		private void HandleProgressUpdateLocal(ProgressOfProcess progress) {
			// The progress argument is not read. The status is set to DownloadData, so
			// WaitForScanOrFileOperationsToComplete keeps waiting.
			scanStatus.StatusType = ScanStatusTypes.DownloadData;
		}
	}
}
