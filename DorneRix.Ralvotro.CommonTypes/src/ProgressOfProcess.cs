/*
 * Tracks step counters that several threads may update. Totals are added with Interlocked, and
 * each completion counts toward either the open batch or the overall count.
 * UpdateScanProgressCallBack is raised on message changes, on ProcessingTime changes and after a
 * set number of completion calls. Once Cancelled is true, the Add methods do nothing until Reset.
 * Pausing swaps in a pause message, and resuming restores the message shown before the pause.
 */
using System.Threading;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class ProgressOfProcess
    {
        private int totalSteps;
        private int stepsCompleted;
        private volatile int updateStepsBuff = 0;
        /// <summary>
        /// By default the callback fires once per 150 completion calls.
        /// </summary>
        private volatile int updateProgressEveryNSteps = 150;
        private int batchSteps = 0;
        private int batchStepsCompleted = 0;
        private volatile string batchProcessName = string.Empty;
        private volatile bool cancelled;
        private volatile bool paused = false;
        private volatile string updateMessage = string.Empty;
        private volatile string stepMessage = string.Empty;
        private volatile string processingTime = string.Empty;
        private volatile string prePauseMessage = string.Empty;

        public UpdateProgressDelegate UpdateScanProgressCallBack { get; set; }

        public string StepMessage
        {
            get => stepMessage;
            set => stepMessage = value;
        }

        /// <summary>
        /// Pausing with a callback set and not cancelled saves the current message, unless it is
        /// already the pause text, and then shows the pause text. Unpausing raises the callback
        /// twice: once with the resume text and once with the saved message.
        /// </summary>
        public bool Paused
        {
            get => paused;
            set
            {
                paused = value;
                if (!cancelled && UpdateScanProgressCallBack != null && paused)
                {
                    if (updateMessage != "Paused...")
                        prePauseMessage = UpdateMessage;
                    UpdateMessage = "Paused...";
                }
                else if (!paused)
                {
                    UpdateMessage = "Resuming...";
                    UpdateMessage = prePauseMessage;
                }
            }

        }
        public bool Cancelled
        {
            get => cancelled;
            set
            {
                cancelled = value;
                if (cancelled)
                {
                    if (UpdateScanProgressCallBack != null)
                    {
                        UpdateMessage = "Cancelled!";
                    }
                }
            }
        }

        public string ProcessingTime
        {
            get => processingTime;
            set
            {
                processingTime = value;
                if (UpdateScanProgressCallBack != null)
                    UpdateScanProgressCallBack(this);
            }
        }

        public int BatchSteps => batchSteps;

        public int BatchStepsCompleted => batchStepsCompleted;

        public string BatchProcessName
        {
            get => batchProcessName;
            set => batchProcessName = value;
        }

        /// <summary>
        /// Clears counters, batch state, processing time and cancellation, without raising the
        /// callback. Messages, the paused flag and the callback interval keep their values.
        /// </summary>
        public void Reset()
        {
            totalSteps = 0;
            stepsCompleted = 0;
            updateStepsBuff = 0;
            batchSteps = 0;
            batchStepsCompleted = 0;
            batchProcessName = string.Empty;
            processingTime = string.Empty;
            cancelled = false;
        }

        public int UpdateProgressEveryNSteps
        {
            get => updateProgressEveryNSteps;
            set => updateProgressEveryNSteps = value;
        }

        public int StepsCompleted => stepsCompleted;

        public int TotalSteps => totalSteps;

        public string UpdateMessage
        {
            get => updateMessage;
            set
            {
                updateMessage = value;
                if (UpdateScanProgressCallBack != null)
                    UpdateScanProgressCallBack(this);
            }
        }

        public void AddSteps(int stepsToAdd)
        {
            if (cancelled)
                return;

            Interlocked.Add(ref totalSteps, stepsToAdd);
        }

        /// <summary>
        /// Batch steps add to totalSteps as well as to the batch, but their completions count only
        /// toward the batch.
        /// </summary>
        public void AddBatchSteps(int stepsToAdd)
        {
            if (cancelled)
                return;

            Interlocked.Add(ref totalSteps, stepsToAdd);
            Interlocked.Add(ref batchSteps, stepsToAdd);
        }

        public void AddStepsComplete(int stepsCompletedToAdd = 1)
        {
            if (cancelled)
                return;

            // Example: after AddBatchSteps(3), three single completions bring batchStepsCompleted
            // to 3. The CompareExchange sets batchSteps back to 0 only if no other thread has
            // changed it. Only the thread that wins the exchange subtracts the count it saw, so
            // the batch counter returns to 0 exactly once.
            if (batchSteps > 0)
            {
                int completed = Interlocked.Add(ref batchStepsCompleted, stepsCompletedToAdd);
                int total = batchSteps;
                if (total > 0 && completed >= total && Interlocked.CompareExchange(ref batchSteps, 0, total) == total)
                {
                    Interlocked.Add(ref batchStepsCompleted, -completed);
                }
            }
            else
            {
                Interlocked.Add(ref stepsCompleted, stepsCompletedToAdd);
            }

            updateStepsBuff++;
            // Fires on each interval, or when overall completions equal totalSteps. The buffer
            // resets only when a callback exists.
            if (updateStepsBuff >= updateProgressEveryNSteps || stepsCompleted == totalSteps)
            {
                if (UpdateScanProgressCallBack != null)
                {
                    UpdateScanProgressCallBack(this);
                    updateStepsBuff = 0;
                }
            }
        }
    }
}
