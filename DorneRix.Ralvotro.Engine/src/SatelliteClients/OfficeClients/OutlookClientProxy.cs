/*
 * Relays engine requests to an Outlook-side query service over one WCF channel kept in static
 * fields, and retries calls that fail. InitializeOutlookCommunication builds that channel under a
 * lock and proves it with a test call. Every other method calls the shared proxy once. On any
 * exception it marks the link as failed, rebuilds it, sleeps, and calls itself with attemptCount
 * plus one until attemptCount reaches that method's own maxAttempts. Callers pass 0 to get the
 * full set of retries. When every attempt fails the result is a default: false, null, nothing at
 * all, or a WCFOpResponse marked unsuccessful.
 */
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.ServiceModel;
using System.Threading;

namespace DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients
{
    public static class OutlookClientProxy
    {
        /// <summary>
        /// Built from the endpoint named OutlookQueryServiceNamedPipe in the application's
        /// configuration. It is also the lock object in InitializeOutlookCommunication, so
        /// replacing this instance would let two initializations run at the same time.
        /// </summary>
        static ChannelFactory<IQueryService> outlookPipeFactory = new ChannelFactory<IQueryService>("OutlookQueryServiceNamedPipe");
        /// <summary>
        /// The one proxy that every call in this class goes through. It stays null until an
        /// initialization gets past channel creation, and it is set back to null whenever
        /// initialization fails. A call through it while it is null throws NullReferenceException,
        /// which the retry methods catch like any other communication failure, so they then try to
        /// initialize again.
        /// </summary>
        static IQueryService outlookPipeQueryServiceProxy = null;
        static bool Initializing = false;
        /// <summary>
        /// Optional. OpenOutlookItemForViewing checks it for null before using it to tell the user
        /// that Outlook is being started.
        /// </summary>
        public static SendUIMessageToUserFromEngineDelegate SendUIMessageToUserFromEngineCallback = null;
        /// <summary>
        /// Set by any failed call and cleared by any successful one. While it is true, the next
        /// InitializeOutlookCommunication builds a new channel even though the proxy is not null.
        /// </summary>
        static bool OutlookCommHasError = false;

        /// <summary>
        /// Only CommunicationException, SocketException and TimeoutException are caught here. Each
        /// of them leaves the proxy null and the error flag set. Any other exception from channel
        /// creation or from the test call propagates to the caller, which for the retry methods
        /// means out of their catch block.
        /// </summary>
        public static void InitializeOutlookCommunication()
        {
            // Builds a new channel only when none exists or the last call failed, so repeated
            // calls while the link is healthy cost nothing. The notification threads call this at
            // the same time; Mono's ChannelFactory throws when a second thread opens it meanwhile.
            lock (outlookPipeFactory)
            if (outlookPipeQueryServiceProxy == null || OutlookCommHasError)
            {
                Initializing = true;

                // Confirm that client service is listening
                try
                {
                    // Under Mono, CreateChannel already connects over netTcp and throws
                    // SocketException when nothing listens, so it sits inside the try.
                    outlookPipeQueryServiceProxy = OneCallAtATime.Wrap(outlookPipeFactory.CreateChannel(), outlookPipeFactory);
                    //Pass an object with some properties populated (esp object type) so that service will not drop into debug routine 
                    InfoObjectRalvotro fakeListeningTest = new InfoObjectRalvotro(0, "", "" ,"", "", InfoObjectTypes.Email);
                    // The round trip proves the service actually answers. The flag is cleared only
                    // after this returns, so a proxy that was created but cannot reach the service
                    // still counts as failed.
                    outlookPipeQueryServiceProxy.SetSelectedAkinTopic(fakeListeningTest);
                    OutlookCommHasError = false;
                }
                catch (System.ServiceModel.CommunicationException ce)
                {
                    var ceFull = ce.Message + "\r\r" + ce.StackTrace.ToString();
                    // Dropping the proxy makes the next proxy call throw immediately, and the
                    // retry methods respond to that by calling back into this method.
                    outlookPipeQueryServiceProxy = null;
                    OutlookCommHasError = true;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    outlookPipeQueryServiceProxy = null;
                    OutlookCommHasError = true;
                }
                catch (System.TimeoutException)
                {
                    outlookPipeQueryServiceProxy = null;
                    OutlookCommHasError = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the service answers true. Unlike the other methods, the caller
        /// chooses both the retry limit and the pause. Cancellation is checked only when each
        /// attempt starts, so a cancel issued during the sleep takes effect before the next call,
        /// and a cancelled check returns false. Example: attemptCount 0, maxAttempts 3 and
        /// timeoutPerAttempt 5 give up to four calls and 15 seconds of sleep.
        /// </summary>
        public static bool ConfirmOutlookIsListening(int attemptCount, int maxAttempts, int timeoutPerAttempt, CancellationToken cancelToken)
        {
            bool isListening = false;
            if (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    // A false answer is returned as it is, with no retry; only an exception leads
                    // to reinitialization.
                    isListening = outlookPipeQueryServiceProxy.ConfirmServiceIsListening();
                    OutlookCommHasError = false;
                }
                catch
                {
                    // The flag is set before InitializeOutlookCommunication so that the rebuild
                    // happens even though the old proxy is not null. Every retry method below
                    // keeps this same order.
                    OutlookCommHasError = true;
                    if (attemptCount < maxAttempts)
                    {
                        attemptCount = attemptCount + 1;
                        InitializeOutlookCommunication();
                        Thread.Sleep(TimeSpan.FromSeconds(timeoutPerAttempt));
                        // The nested call receives the raised count, so the recursion depth is at
                        // most maxAttempts minus the starting count, and the innermost result is
                        // passed back up unchanged.
                        isListening = ConfirmOutlookIsListening(attemptCount, maxAttempts, timeoutPerAttempt, cancelToken);
                    }
                }
            }
            return isListening;
        }

        /// <summary>
        /// Uses a fixed limit of 2. Starting from 0, it makes up to three calls with 3-second
        /// pauses between them. A final failure is swallowed and leaves only the error flag set.
        /// </summary>
        public static void SignalAkinServicePresence(int attempts)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.SignalAkinServicePresence();
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attempts < maxAttempts)
                {
                    attempts += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    SignalAkinServicePresence(attempts);
                }
            }
        }

        /// <summary>
        /// Asks the service to start contacts scanning. With a limit of 5 and a start of 0, it
        /// makes up to six calls and sleeps up to 15 seconds before giving up. The tasks, notes,
        /// calendar, email and content-output methods below follow the same steps.
        /// </summary>
        public static WCFOpResponse InitiateContactsScanIndexing(int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            var response = new WCFOpResponse();
            try
            {
                // GlobalsAkin.TracingEnabled is read again on every attempt, so a change made
                // between retries reaches the service.
                response = outlookPipeQueryServiceProxy.InitiateContactsScanIndexing(GlobalsAkin.TracingEnabled);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateContactsScanIndexing(attemptCount, cancelToken);
                }
                else
                {
                    // Reached only by the attempt whose count already equals the limit. The
                    // message and ErrorMessage therefore describe the last exception, not the
                    // first one. Earlier levels just pass this response up unchanged.
                    response.Successful = false;
                    response.Message = "Unable to communicate with Outlook to start Contacts Scanning";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Same scheme as contacts scanning, with a limit of 5 and 3-second pauses. The final
        /// failure text names Tasks.
        /// </summary>
        public static WCFOpResponse InitiateTasksScanIndexing(int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            var response = new WCFOpResponse();
            try
            {
                response = outlookPipeQueryServiceProxy.InitiateTasksScanIndexing(GlobalsAkin.TracingEnabled);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateTasksScanIndexing(attemptCount, cancelToken);
                }
                else
                {
                    response.Successful = false;
                    response.Message = "Unable to communicate with Outlook to start Tasks Scanning";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Same scheme as contacts scanning, with a limit of 5 and 3-second pauses. The final
        /// failure text names Notes.
        /// </summary>
        public static WCFOpResponse InitiateNotesScanIndexing(int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            var response = new WCFOpResponse();
            try
            {
                response = outlookPipeQueryServiceProxy.InitiateNotesScanIndexing(GlobalsAkin.TracingEnabled);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateNotesScanIndexing(attemptCount, cancelToken);
                }
                else
                {
                    response.Successful = false;
                    response.Message = "Unable to communicate with Outlook to start Notes Scanning";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Same scheme as contacts scanning, with a limit of 5 and 3-second pauses. The final
        /// failure text names Calendar.
        /// </summary>
        public static WCFOpResponse InitiateCalendarScanIndexing(int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            var response = new WCFOpResponse();
            try
            {
                response = outlookPipeQueryServiceProxy.InitiateCalendarScanIndexing(GlobalsAkin.TracingEnabled);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateCalendarScanIndexing(attemptCount, cancelToken);
                }
                else
                {
                    response.Successful = false;
                    response.Message = "Unable to communicate with Outlook to start Calendar Scanning";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Unlike the other scan starters, this one does not send the tracing setting. It sends the
        /// three position arguments instead, and every retry passes them again unchanged, so each
        /// attempt carries the same three values.
        /// </summary>
        public static WCFOpResponse InitiateEmailScanIndexing(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail, int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            var response = new WCFOpResponse();
            try
            {
                response = outlookPipeQueryServiceProxy.InitiateEmailScanIndexing(LastFolderEntryId, LastEmailEntryId, IndexOfLastEmail);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateEmailScanIndexing(LastFolderEntryId, LastEmailEntryId, IndexOfLastEmail, attemptCount, cancelToken);
                }
                else
                {
                    response.Successful = false;
                    response.Message = "Unable to communicate with Outlook to start Email Scanning";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Sends the two counts and the all-accounts choice together with the tracing setting,
        /// using the same five-retry scheme. A final failure gets a general communication message
        /// instead of one naming an item type.
        /// </summary>
        public static WCFOpResponse InitiateOutlookItemsContentFileOutput(int getTopNEmails, int getTopNTerms, bool getAllAccounts, int attemptCount, CancellationToken cancelToken)
        {
            int maxAttempts = 5;
            WCFOpResponse response = new WCFOpResponse();
            try
            {
                response = outlookPipeQueryServiceProxy.InitiateOutlookItemsContentFileOutput(getTopNEmails, getTopNTerms, getAllAccounts, GlobalsAkin.TracingEnabled);
                OutlookCommHasError = false;
            }
            catch (Exception e)
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount = attemptCount + 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = InitiateOutlookItemsContentFileOutput(getTopNEmails, getTopNTerms, getAllAccounts, attemptCount, cancelToken);
                }
                else
                {
                    response.Successful = false;
                    response.Message = "A Communication Error has occurred when trying to contact MS Outlook.";
                    response.ErrorMessage = (e.Message + " " + e.StackTrace);
                }
            }
            return response;
        }

        /// <summary>
        /// Limit 2 with 2-second pauses, shorter than the 3 seconds used elsewhere. Starting from
        /// 0, it tries up to three times with about 4 seconds of sleep, and a final failure is
        /// swallowed.
        /// </summary>
        public static void InterruptOutlookItemScan(int attemptCount)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.InterruptOutlookItemScan();
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));
                    InterruptOutlookItemScan(attemptCount);
                }
            }
        }

        /// <summary>
        /// Limit 2 with 3-second pauses, so starting from 0 it makes up to three calls and sleeps
        /// up to 6 seconds. SatelliteClientManager calls it from a background thread with 0, so
        /// those sleeps never block the engine's caller.
        /// </summary>
        public static void NotifyOutlookOfAkinTopicSelection(InfoObjectRalvotro topic, int attemptCount)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.SetSelectedAkinTopic(topic);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    NotifyOutlookOfAkinTopicSelection(topic, attemptCount);
                }
            }
        }

        /// <summary>
        /// Same scheme and limit as the topic notification, but sends the selected item through
        /// SetSelectedAkinItem.
        /// </summary>
        public static void NotifyOutlookOfAkinItemSelection(InfoObjectRalvotro item, int attemptCount)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.SetSelectedAkinItem(item);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    NotifyOutlookOfAkinItemSelection(item, attemptCount);
                }
            }
        }

        /// <summary>
        /// Same scheme and limit as the topic notification, but sends the item through
        /// UpdateItemContext.
        /// </summary>
        public static void NotifyOutlookOfItemContextChange(InfoObjectRalvotro item, int attemptCount)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.UpdateItemContext(item);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    NotifyOutlookOfItemContextChange(item, attemptCount);
                }
            }
        }

        /// <summary>
        /// Limit 1. A start of 0 allows one retry after 3 seconds, and a start of 1 or more allows
        /// none. Returns null if every attempt threw, which a caller cannot tell apart from the
        /// service returning null.
        /// </summary>
        public static EmailItemAkin GetOutlookEmailItem(string entryId, string storeId, int attemptCount)
        {
            int maxAttempts = 1;
            EmailItemAkin item = null;
            try
            {
                item = outlookPipeQueryServiceProxy.GetEmailItemByEntryId(entryId, storeId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    item = GetOutlookEmailItem(entryId, storeId, attemptCount);
                }
            }
            return item;
        }

        /// <summary>
        /// Limit 1 with a 1-second pause. A final failure is swallowed, so the caller cannot tell
        /// whether the selection reached the service.
        /// </summary>
        public static void SetSelectedFolder(string folderEntryId, string itemEntryId, int attemptCount)
        {
            int maxAttempts = 1;
            try
            {
                outlookPipeQueryServiceProxy.SetSelectedItemInFolder(folderEntryId,itemEntryId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    SetSelectedFolder(folderEntryId, itemEntryId, attemptCount);
                }
            }
        }

        /// <summary>
        /// Same single-retry scheme as the email lookup. Null means either that every attempt threw
        /// or that the service returned null.
        /// </summary>
        public static ContactComplete GetContactItemByEntryId(string entryId, string storeId, int attemptCount)
        {
            int maxAttempts = 1;
            ContactComplete contact = null;
            try
            {
                contact = outlookPipeQueryServiceProxy.GetContactItemByEntryId(entryId, storeId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    contact = GetContactItemByEntryId(entryId, storeId, attemptCount);
                }
            }
            return contact;
        }

        /// <summary>
        /// Same single-retry scheme as the email lookup, for task items.
        /// </summary>
        public static TaskItem GetTaskItemByEntryId(string entryId, string storeId, int attemptCount)
        {
            int maxAttempts = 1;
            TaskItem task = null;
            try
            {
                task = outlookPipeQueryServiceProxy.GetTaskItemByEntryId(entryId, storeId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    task = GetTaskItemByEntryId(entryId, storeId, attemptCount);
                }
            }
            return task;
        }

        /// <summary>
        /// Same single-retry scheme as the email lookup, for note items.
        /// </summary>
        public static NoteItem GetNoteItemByEntryId(string entryId, string storeId, int attemptCount)
        {
            int maxAttempts = 1;
            NoteItem note = null;
            try
            {
                note = outlookPipeQueryServiceProxy.GetNoteItemByEntryId(entryId, storeId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    note = GetNoteItemByEntryId(entryId, storeId, attemptCount);
                }
            }
            return note;
        }

        /// <summary>
        /// Same single-retry scheme as the email lookup, for calendar items.
        /// </summary>
        public static EventItem GetCalendarItemByEntryId(string entryId, string storeId, int attemptCount)
        {
            int maxAttempts = 1;
            EventItem cal = null;
            try
            {
                cal = outlookPipeQueryServiceProxy.GetCalendarItemByEntryId(entryId, storeId);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    cal = GetCalendarItemByEntryId(entryId, storeId, attemptCount);
                }
            }
            return cal;
        }

        /// <summary>
        /// Makes sure an OUTLOOK process exists before asking the service to open the item. The
        /// limit is 3, so starting from 0 it tries up to four times. Each retry repeats the process
        /// check, so Outlook may be started, and the user messaged, more than once.
        /// </summary>
        public static ClientServiceResponse OpenOutlookItemForViewing(string entryId, int attemptCount)
        {
            int maxAttempts = 3;
            ClientServiceResponse response = null;
            try
            {
                var processFound = Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("OUTLOOK");
                if (!processFound)
                {
                    Ralvotro.ProcessManagement.ProcessStarter.StartProcess("Outlook.exe");
                    if (SendUIMessageToUserFromEngineCallback != null)
                    {
                        SendUIMessageToUserFromEngineCallback("Starting Outlook", "Outlook needs to be running to view outlook items. After Outlook has started, you may need to double click on the item again to open it in the Outlook viewer window.");
                    }
                }

                response = outlookPipeQueryServiceProxy.OpenOutlookItemForViewing(entryId);
                // No comm error but still not able to communicate
                if (response != null && !response.Success)
                {
                    return response;
                }
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    response = OpenOutlookItemForViewing(entryId, attemptCount);
                }
            }
            // Null when every attempt threw.
            return response;
        }

        /// <summary>
        /// Limit 2 with 3-second pauses. A final failure is swallowed, so the caller gets no sign
        /// that the contact was not created.
        /// </summary>
        public static void SendContactToOutlook(ContactComplete contact, int attemptCount)
        {
            int maxAttempts = 2;
            try
            {
                outlookPipeQueryServiceProxy.CreateContactItem(contact);
                OutlookCommHasError = false;
            }
            catch
            {
                OutlookCommHasError = true;
                if (attemptCount < maxAttempts)
                {
                    attemptCount += 1;
                    InitializeOutlookCommunication();
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    SendContactToOutlook(contact, attemptCount);
                }
            }
        }

    }
}
