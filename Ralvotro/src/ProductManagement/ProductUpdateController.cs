/*
 * Runs the update prompts through one hidden singleton form that serves only as a thread target:
 * each public method makes sure the form has a window handle, then runs its UI work synchronously
 * through Invoke on the thread that owns that handle. StartUpdateDialog picks one of three
 * outcomes: an up-to-date notice, a dialog keeping its default question for RequestSentWithErrors,
 * or a dialog with a stronger prompt. On Yes it optionally shows the main form's blocking notice,
 * waits for DataManager to finish saving, finalizes shutdown, runs the installer and reports a
 * nonzero result. The two busy-notice methods share busyWithOperationFrm and
 * cancelBusyOperationForm.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Forms;
using System;
using System.Windows.Forms;
using System.Threading;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Reflection;

namespace DorneRix.Ralvotro.ProductManagement
{
    /// <summary> This class presents a few dialog boxes for use during the application's automatic update process. </summary>
    public class ProductUpdateController : System.Windows.Forms.Form
    {
        /// <summary>
        /// The busy notice now on screen, or null when none; it is only created and cleared inside
        /// delegates invoked on this form's thread.
        /// </summary>
        private BusyWithOperationForm busyWithOperationFrm;
        /// <summary>
        /// Set by CloseBusyWithOperationForm and never cleared in this class, so after the first
        /// close StartBusyWithOperationForm never opens a notice again.
        /// </summary>
        private bool cancelBusyOperationForm;

        #region Singleton

        /// <summary>
        /// Created on the first read of Instance and then reused, so every caller invokes onto the
        /// same handle.
        /// </summary>
        private static ProductUpdateController instance;

        /// <summary> Singleton to provide only one instance of ProductUpdateController.</summary>
        public static ProductUpdateController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProductUpdateController();
                }
                return instance;
            }
        }

        #endregion

        #region Busy with Operation methods

        /// <summary>
        /// Does nothing if a notice is already open; otherwise it waits a second, then shows the
        /// notice and disables this form until CloseBusyWithOperationForm runs.
        /// </summary>
        public void StartBusyWithOperationForm(string caption, string message)
        {
            // Invoke needs a handle, and creating it here binds the form to the calling thread, so
            // later invoked work runs on that thread.
            if (!IsHandleCreated)
            {
                this.CreateHandle();
            }

            this.Invoke(new MethodInvoker(() =>
            {
                if (busyWithOperationFrm == null)
                {
                    // The pause runs inside the invoked delegate, so the caller is held for the
                    // full second before the notice appears or is skipped.
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    if (!cancelBusyOperationForm)
                    {
                        busyWithOperationFrm = new BusyWithOperationForm(caption, message);
                        this.Enabled = false;
                        busyWithOperationFrm.Show();
                        // Turning on the animation and repainting at once makes the notice draw
                        // before the thread moves on to other work.
                        busyWithOperationFrm.loadingGIF.Visible = true;
                        busyWithOperationFrm.Refresh();
                    }
                }
            }));
        }

        /// <summary>
        /// Can be called when no notice is open: the null and disposed check skips the close, but
        /// the flag is still set and the form re-enabled.
        /// </summary>
        public void CloseBusyWithOperationForm()
        {
            MethodInvoker closeBusyWithOperationFormInvoker = null;

            if (!IsHandleCreated)
            {
                this.CreateHandle();
            }

            if (IsHandleCreated)
            {
                if (closeBusyWithOperationFormInvoker == null)
                {
                    closeBusyWithOperationFormInvoker = new MethodInvoker(() =>
                    {
                        cancelBusyOperationForm = true;

                        if (busyWithOperationFrm != null && !busyWithOperationFrm.IsDisposed)
                        {
                            busyWithOperationFrm.Close();
                            // Clearing the reference lets StartBusyWithOperationForm's null check
                            // pass again, though the flag set above still stops a new notice.
                            busyWithOperationFrm = null;
                        }
                        this.Enabled = true;

                    });
                }
                this.Invoke(closeBusyWithOperationFormInvoker);
            }
        }

        #endregion

        #region Main Update Methods

        /// <summary> Displays either an up-to-date message, or the product update dialog and installs the update if the user accepts it. </summary>
        public void StartUpdateDialog(bool blockUIWhileUpdating, UpdateStatusResultTypes updateCheckResult, string updateVersion)
        {
            // Invoke rethrows exceptions from the delegate on the calling thread, so failures
            // inside the dialog or install steps end in the trace below and do not reach the
            // caller.
            try
            {
                MethodInvoker updateCheckInvoker = null;
                if (!IsHandleCreated)
                {
                    this.CreateHandle();
                }
                else
                {
                    // An existing handle is destroyed and rebuilt before invoking, rather than
                    // reused as is.
                    RecreateHandle();
                }

                if (updateCheckInvoker == null)
                {
                    updateCheckInvoker = new MethodInvoker(() =>
                        {
                            // Stays None unless a dialog is shown, so the install branch runs only
                            // when a dialog returns Yes, which only its Install button sets.
                            DialogResult installUpdateDialogResult = DialogResult.None;
                            //Remind the user RALVOTRO is up to date if a product update is not available, but the user explicitly checked for updates.
                            if (updateCheckResult == UpdateStatusResultTypes.NoUpdateAvailable)
                            {
                                // The up-to-date notice appears only for an explicit check; with
                                // blockUIWhileUpdating false, NoUpdateAvailable shows nothing at
                                // all.
                                if (blockUIWhileUpdating)
                                {
                                    UserMessage userMessage = new UserMessage("RALVOTRO Update Status", "RALVOTRO is up-to-date.", true, false);
                                    userMessage.Dispose();
                                }
                            }
                            else
                            {
                                // A null status text keeps the dialog's designer question; any
                                // result other than these two named cases gets the stronger
                                // prompt.
                                if (updateCheckResult == UpdateStatusResultTypes.RequestSentWithErrors)
                                {
                                    ProductUpdateDialog d = new ProductUpdateDialog(null, updateVersion);
                                    installUpdateDialogResult = d.ShowDialog();
                                }
                                else
                                {
                                    ProductUpdateDialog dialog = new ProductUpdateDialog("A product update is available. We strongly encourage you to install it.", updateVersion);
                                    installUpdateDialogResult = dialog.ShowDialog();
                                }

                                if (installUpdateDialogResult == DialogResult.Yes)
                                {
                                    // Tells FinalizeApplicationShutdown whether the main form's
                                    // blocking notice is on screen.
                                    bool blockingUpdateStatusIsShowing = false;
                                    // Initiate the product update process from the user interface.
                                    if (blockUIWhileUpdating)
                                    {
                                        ((frmMain)Program.AppContext.MainForm).StartAppBusyWithOperationBlocking("Starting Update", "Initializing update process...");
                                        blockingUpdateStatusIsShowing = true;
                                    }
                                    bool waitedForDatabaseSaveToFinish = false;
                                    //Wait for the document index to be persisted.
                                    if (DataManager.Instance.SavingDatabase)
                                    {
                                        // Spins on this thread with no timeout until
                                        // SavingDatabase turns false, so the index is fully
                                        // written before shutdown is finalized and the installer
                                        // starts.
                                        while (DataManager.Instance.SavingDatabase) { /* do nothing. */ }
                                        waitedForDatabaseSaveToFinish = true;
                                    }
                                    // Must follow the wait above; the flag tells it whether a save
                                    // was in progress.
                                    DataManager.Instance.FinalizeApplicationShutdown(waitedForDatabaseSaveToFinish, blockingUpdateStatusIsShowing);

                                    // Launch the updater utility and install the new version.
                                    int result = DorneRix.Ralvotro.Engine.ProductManagement.ProductUpdate.InstallProductUpdate();

                                    // The blocking notice is removed whether the install succeeded
                                    // or not.
                                    if (blockUIWhileUpdating)
                                    {
                                        ((frmMain)Program.AppContext.MainForm).StopAppBusyWithOperationBlocking();
                                    }

                                    // Any nonzero result counts as failure: the user sees the
                                    // message only on an explicit check, but the trace is always
                                    // written.
                                    if (result != 0)
                                    {
                                        if (blockUIWhileUpdating)
                                        {
                                            new UserMessage("RALVOTRO update error", "We downloaded a new RALVOTRO auto updater, but for some reason it failed to start. If the auto-update continues to fail, you should uninstall the current version and download the latest version from the website here: https://www.productsite.example/download. You will need to manually install the new version and re-enter your activation code again. To see your activation code, you can log into your account here: https://www.productsite.example/OnlineStore, click on “Manage My Account”, and view the activation code associated with your purchase.", true, false);
                                        }

                                        // There was an error. Log it so the developers can see this message and re-produce the error if possible.
                                        FileOperationsCommon.TraceException(new Exception("Product update error"), "Product update", "Product update failed.", true, string.Empty);
                                    }
                                }
                            }
                        });
                }
                // Invoke is synchronous, so this returns only after the dialog closes and any
                // install attempt has finished. Mono's RecreateHandle leaves the handle with the
                // thread that made it first (a finished callback thread), so there it runs here.
                if (this.InvokeRequired) updateCheckInvoker(); else this.Invoke(updateCheckInvoker);
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Product update", "Product update invocation failed.", true, string.Empty);
            }
        }

        /// <summary> Displays a UserMessage. Used in scenarios when the status dialog will be closed, but the user still needs to see a message about the product update status. </summary>
        public void ShowMessage(string title, string message)
        {
            // Same handle preparation as StartUpdateDialog, so the message is shown on the thread
            // that owns this form.
            if (!IsHandleCreated)
            {
                this.CreateHandle();
            }
            else
            {
                RecreateHandle();
            }

            MethodInvoker showMessageInvoker = new MethodInvoker(() =>
            {
                UserMessage userMessage = new UserMessage(title, message, true, false);
            });
            // As in StartUpdateDialog: under Mono the handle may still belong to an ended thread.
            if (this.InvokeRequired) showMessageInvoker(); else this.Invoke(showMessageInvoker);
        }

        #endregion

    }

}
