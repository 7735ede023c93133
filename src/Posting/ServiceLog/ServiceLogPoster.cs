/*
 * Builds service log entries from the current workstation state and hands them to a background
 * posting job. The constructor creates and initializes a ServiceLogPostingJob, and queues it with
 * JobProcessor only if initialization left it valid. Generate is the usual path: it checks the job
 * is valid, derives a description from the ServiceLogType name, and calls Allocate to fill an
 * entry, optionally prompting for a comment. It then lets ServiceLogEntryGenerator add
 * type-specific data, and Post saves and submits the entry, with failure statuses mapped to error
 * messages. For entries allocated as foreground operations, this object is the status handler, and
 * mDialogId carries the open status popup from each start callback to its matching done callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Diagnostics;

using Elmetor.LES.MWS.SystemServices;
using Elmetor.PosCore;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.LES.EGateway;
using SimphonyUtilities;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using SimphonyUtilities.Formatting;
using SimphonyUtilities.CPCPlatform;
using Elmetor.Payment;
using Elmetor.Ops.PMC.Support.State;
using Elmetor.LES.MWS.SystemServices.Jobs;



namespace Elmetor.Ops.Posting.ServiceLog
{
    /// <summary>
    /// This class knows about the OpsProcessor and manages the ServiceLogPostingJob to allow other
    /// areas of the UI to generate service log entries.
    /// </summary>
    class ServiceLogPoster : IServiceLogEntryStatusHandler
    {
        /// <summary>
        /// Queue item returned by JobProcessor.QueueJob. It is static, so it is shared by every
        /// poster and overwritten each time a poster is constructed with a valid job.
        /// </summary>
        private static JobQueueItem mStartedJob;

        private OpsProcessor m_op;
        private ServiceLogPostingJob m_ServiceLogPostingJob;
        /// <summary>
        /// Popup handle set by AddingEntry or SavingData and consumed by the matching Done
        /// callback. Only one popup is tracked at a time, so a second start before a done would
        /// overwrite the first handle.
        /// </summary>
        private object mDialogId;

        /// <summary>
        /// Constructor. Saves reference to ops and initializes/queues ServiceLogPostingJob
        /// </summary>
        internal ServiceLogPoster(OpsProcessor op)
        {
            m_op = op;
            // First run after 10000 ms, then every 10000 ms, with a Count of -1, using the Ops
            // processor as the job context.
            m_ServiceLogPostingJob = new ServiceLogPostingJob(m_op, 10000, 10000, -1);
            m_ServiceLogPostingJob.Initialize();

            // Initialize clears Valid when the queue directory cannot be created; such a job is
            // never queued, and Generate then refuses with ServiceLogPostingJobInvalid.
            if (m_ServiceLogPostingJob.Valid)
            {
                mStartedJob = JobProcessor.QueueJob(m_ServiceLogPostingJob);
            }
        }

        internal string GetStatus()
        {
            // Delegates to the job's text report of queue directory contents, counters and limits.
            return m_ServiceLogPostingJob.FormatStatus();
        }


        /// <summary>
        /// Allocates and fill a new ServiceLogEntry from the current Ops state.
        /// </summary>
        internal ServiceLogEntry Allocate(string description, bool promptForComment, bool foregroundOperation)
        {
            // Same as the full overload with no preset comment and no additional header data.
            return Allocate(description, promptForComment, foregroundOperation, null, null);
        }

        /// <summary>
        /// Allocates and fill a new ServiceLogEntry from the current Ops state.
        /// </summary>
        internal ServiceLogEntry Allocate(string description, bool promptForComment, bool foregroundOperation, string comment, string additionalData)
        {
            ServiceLogEntry entry = new ServiceLogEntry();

            // Only foreground entries get this poster as their status handler, which drives the
            // status popups below. Other entries keep whatever StatusHandler a new ServiceLogEntry
            // has.
            if (foregroundOperation)
                entry.StatusHandler = this;
            
            // Comment starts as an empty string, so it is non-null even when no comment is
            // prompted for or passed in.
            entry.Comment = "";
            entry.Request.mDataDescription = description;

            if (promptForComment)
            {
                Ops.Input.AlphaRequest alphaRequest = new Ops.Input.AlphaRequest();
                alphaRequest.Init(m_op.Text, Ops.OpsText.ETitlesIds.ServiceLogComment, Ops.OpsText.EPromptsIds.EnterDescription);

                // When RunRequest returns false, no entry is built and null is returned. Generate
                // treats null as "nothing sent" and returns false.
                if (!m_op.RunRequest(alphaRequest))
                    return null;

                entry.Comment = alphaRequest.Value;
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                // A passed-in comment is used only when not prompting; a null or empty one leaves
                // the empty default.
                entry.Comment = comment;
            }

            OpsContext ctxt = m_op.OpsContext;
            DbWorkstation loc = m_op.TransactionState.UwsDef;

            entry.Request.mServiceID = loc.ServiceID.Value;
            // For example, property "Main", service ID 5, object number 3 and host "ws3" give
            // "Property [Main] Workstation 5 #3 [ws3]".
            entry.Request.mServiceDescription = string.Format("Property [{0}] Workstation {1} #{2} [{3}]",
                ctxt.PropertyName, loc.ServiceID.Value, loc.ObjectNumber, loc.HostName.ToString());

            // This is the date time the entry was stored not sent
            entry.Request.mLogTime = DateTime.Now;
            // Copied after the prompt or argument has settled the final comment.
            entry.Request.mSenderNote = entry.Comment;

            // AddHeader reads mLogTime and Comment, so it must run after both are set.
            AddHeader(entry, additionalData);

            return entry;
        }

        /// <summary>
        /// Persists and posts the given service log entry via ServiceLogPostingJob.Submit()
        /// </summary>
        internal ServiceLogSubmitStatus Post(ServiceLogEntry entry)
        {
            // Runs before Submit, which serializes entry.Request into a queue file and returns the
            // status without posting directly.
            entry.SaveData();

            return m_ServiceLogPostingJob.Submit(entry);
        }

        internal bool Generate(ServiceLogType serviceLogType)
        {
            return Generate(serviceLogType, null, null);
        }

        /// <summary>
        /// Generates an auto-populated ServiceLogEntry of the given ServiceLogEntryType
        /// </summary>
        /// <returns>true a message was sent</returns>
        internal bool Generate(ServiceLogType serviceLogType, object parameter, 
            object preExistingData)
        {
            return Generate(serviceLogType, parameter, preExistingData, true);
        }

        /// <summary>
        /// Generates an auto-populated ServiceLogEntry of the given ServiceLogEntryType
        /// </summary>
        /// <returns>true a message was sent</returns>
        internal bool Generate(ServiceLogType serviceLogType, object parameter,
            object preExistingData, bool promptForComment)
        {
            // Shows an error instead of building an entry when the job failed to initialize or was
            // later invalidated.
            if (!m_ServiceLogPostingJob.Valid)
            {
                m_op.ShowError(Ops.OpsText.EErrorIds.ServiceLogPostingJobInvalid);
                return false;
            }

            string description = GetServiceLogDescription(serviceLogType);


            // Passing true makes this poster the entry's status handler, so popups are shown.
            ServiceLogEntry entry = Allocate(description, promptForComment, true);
            if (entry == null)
                return false;

            // Type-specific items are added after Allocate has already attached the header item.
            ServiceLogEntryGenerator.AddEntryType(m_op, entry, serviceLogType, parameter, preExistingData);

            ServiceLogSubmitStatus status = Post(entry);
            if (status == ServiceLogSubmitStatus.Success)
                return true;

            OpsText.EErrorIds errorMessageId;
            // FatalError and any other unlisted status fall through to the generic unknown-error
            // message.
            switch(status)
            {
                case ServiceLogSubmitStatus.MessageTooLarge:
                    errorMessageId = OpsText.EErrorIds.ServiceLogMessageSizeTooLarge;
                    break;

                case ServiceLogSubmitStatus.QueueFull:
                    errorMessageId = OpsText.EErrorIds.ServiceLogMessageQueueFull;
                    break;

                case ServiceLogSubmitStatus.MaxQueueSizeReached:
                    errorMessageId = OpsText.EErrorIds.ServiceLogMessageMaxTotalMessagesExceeded;
                    break;

                default:
                    errorMessageId = OpsText.EErrorIds.ServiceLogUnknownErrorPosting;
                    break;
            }

            m_op.ShowError(errorMessageId);
            return false;
        }

        /// <summary>
        /// Public and static so a description can be derived from a ServiceLogType without a poster
        /// instance.
        /// </summary>
        public static string GetServiceLogDescription(ServiceLogType serviceLogType)
        {
            return TranslatedText.FixifyName(serviceLogType.ToString());
        }

        /// <summary>
        /// Adds a Header item to the entry with the current Ops State
        /// </summary>
        private void AddHeader(ServiceLogEntry entry, string additionalData)
        {
            // Builds a text block with a timestamp line, state tables, check session data, the
            // comment and the caller's extra data. It normalizes newlines and stores the result as
            // a "Header.txt" item of type "text/text". The outer catch keeps a header item even if
            // formatting fails part way, with the exception text in place of the rest.
            string newLine = Environment.NewLine;
            StringBuilder sb = new StringBuilder();
            string txt;

            try
            {
                OpsContext opsContext = m_op.OpsContext;

                sb.AppendFormat("WORKSTATION STATUS UPLOAD on {0} {1}", entry.Request.mLogTime.ToLongDateString(), entry.Request.mLogTime.ToLongTimeString());
                sb.AppendLine();
                sb.AppendLine();

                // This inner try lets a failure in the state table or check session dump still be
                // followed by the comment and additional data.
                try
                {
                    AddStateData(sb);
                    sb.AppendFormat("CHECK SESSION DATA{0}{0}{1}",newLine, m_op.CheckSession.ToDebugString());
                    sb.AppendLine();
                    sb.AppendLine();
                }
                catch(Exception ex)
                {
                    // Format slots: {1} is the message, {0} the newline and {2} the stack trace.
                    sb.AppendFormat("!!!Exception generating exception data!!!: {1}{0}{2}{0}{0}", Environment.NewLine, ex.Message, ex.StackTrace);
                }
                

                if (!string.IsNullOrEmpty(entry.Comment))
                {
                    sb.AppendLine();
                    sb.AppendFormat("Comment: {0}", entry.Comment);
                    sb.AppendLine();
                    sb.AppendLine();
                }

                // String formatting turns a null additionalData into an empty string, so a null
                // argument adds only the trailing newline.
                sb.AppendFormat("{0}", additionalData);
                sb.AppendLine();
            }
            catch (Exception ex)
            {
                sb.AppendLine("Exception creating header");
                sb.AppendLine(ex.ToString());
            }

            txt = ServiceLogEntryGenerator.UpdateNewlines(sb.ToString());
            
            entry.AddEntry("Header", "text/text", "Header.txt", txt);
        }

        /// <summary>
        /// Fills a TableFormatter with name/value rows in groups separated by blank rows. It then
        /// appends the table, the command processor stack and the extensibility application states.
        /// Each value expression is evaluated before AddNV is entered, so a throwing getter escapes
        /// this method and is caught by the inner try in AddHeader.
        /// </summary>
        private void AddStateData(StringBuilder sb)
        {
            OpsContext ctxt = m_op.OpsContext;
            TableFormatter wr = new TableFormatter();
            AddNV (wr, "Company",           ctxt.Company);
            AddNV (wr, "Product",           ctxt.Product);
            AddNV (wr, "Copyright",         ctxt.Copyright);
            AddNV (wr, "Version",           ctxt.Version);
            AddNV (wr, "IPaddress",         ctxt.IPaddress);
            AddNV (wr, "HostName",          ctxt.HostName );
            AddNV (wr, "Platform",          ctxt.Platform);
            AddNV (wr, "OperatingSystem",   ctxt.OperatingSystem );
            AddNV (wr, "EGatewayUrl",       ctxt.EGatewayURL );
            AddLine(wr);

            AddNV (wr, "WorkstationID",     ctxt.WorkstationID );
            AddNV (wr, "WorkstationNumber", ctxt.WorkstationNumber );
            AddNV (wr, "WorkstationName",   ctxt.WorkstationName );
            AddLine(wr);

            AddNV (wr, "PropertyID",        ctxt.PropertyID );
            AddNV (wr, "PropertyNumber",    ctxt.PropertyNumber );
            AddNV (wr, "PropertyName",      ctxt.PropertyName );
            AddLine(wr);

            AddNV (wr, "RvcID",             ctxt.RvcID);
            AddNV (wr, "RvcNumber",         ctxt.RvcNumber);
            AddNV (wr, "RvcName",           ctxt.RvcName);
            AddLine(wr);

            AddNV (wr, "TransEmployeeID",         ctxt.TransEmployeeID );
            AddNV (wr, "TransEmployeeNumber",     ctxt.TransEmployeeNumber );
            AddNV (wr, "TransEmployeeFullName",   ctxt.TransEmployeeFullName );
            AddNV (wr, "Rvc",                     ctxt.RvcNumber );
            AddLine(wr);
            
            AddNV (wr, "PageID",           ctxt.PageID );
            AddNV (wr, "PageNumber",       ctxt.PageNumber );
            AddNV (wr, "ServingPeriodNumber",     ctxt.ServingPeriodNumber);
            AddNV (wr, "ServingPeriod",    ctxt.ServingPeriod );

            AddNV (wr, "VisualState",      ctxt.VisualState );
            AddNV (wr, "ActiveSeat",       ctxt.ActiveSeat );
            AddNV (wr, "TransReturnEnabled", ctxt.TransReturnEnabled );
            AddNV (wr, "ReturnEnabled",    ctxt.ReturnEnabled );
            AddNV (wr, "TransVoidEnabled", ctxt.TransVoidEnabled );
            AddNV (wr, "VoidEnabled",      ctxt.VoidEnabled );
            AddNV (wr, "TaxExemptEnabled", ctxt.TaxExemptEnabled);
            AddNV (wr, "OrderTypeNumber",  ctxt.OrderTypeNumber );
            AddNV (wr, "OrderTypeName",    ctxt.OrderTypeName );
            AddNV (wr, "CurrentParentItem", ctxt.CurrentParentItem );
            AddNV (wr, "CurrentChildItem",  ctxt.CurrentChildItem );
            AddNV (wr, "CurrentLangId",    ctxt.CurrentLangId );
            AddNV (wr, "CurrentLangObjNum", ctxt.CurrentLangObjNum );
            AddLine(wr);

            AddNV(wr, "CapsConnStatus", ctxt.CAPSConnectionStatus);
            AddNV(wr, "EntConnStatus", ctxt.EnterpriseConnectionStatus);
            AddNV(wr, "TotalMemory", ctxt.TotalMemory);
            AddNV(wr, "UsedMemory", ctxt.UsedMemory);
            AddNV(wr, "AvailableMemory", ctxt.AvailableMemory);
            // Maps an empty relative path, giving the runtime's root path.
            AddNV(wr, "RootPath", ctxt.MapRootPath(""));
            AddLine(wr);

            // Both clocks use the same millisecond format, so local and UTC can be compared
            // directly in the header.
            AddNV(wr, "Local time", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            AddNV(wr, "UTC time", DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            AddNV(wr, "Formatted time", ctxt.CurrentDateTimeText);
            AddNV(wr, "Start Time", ctxt.StartTimeText);
            AddNV(wr, "Uptime", ctxt.UptimeText);
            AddNV(wr, "Cycle", m_op.GetCycle());
            AddLine(wr);

            AddNV(wr, "CurLangId", m_op.CurrentLangId);
            AddNV(wr, "GcCstDspLangId", m_op.GuestCheckAndCustomerDisplayLangId);
            AddNV(wr, "CurLocaleId", m_op.CurrentLocaleId);
            AddNV(wr, "CurCultureInfo", m_op.CurrentCultureInfo);
            AddNV(wr, "CurGchkCdspLcalId", m_op.CurrentGuestCheckAndCustomerDisplayLocaleId);
            AddNV(wr, "CurGchkCdspCulInfo", m_op.CurrentGuestCheckAndCustomerDisplayCultureInfo);
            AddLine(wr);

            AddNV(wr, "PrintJobs", OpsProcessor.PrintJobs.Jobs.Count);
            AddNV(wr, "NumCaOfflineAuths", m_op.NumberOfCaOfflineAuths);
            AddNV(wr, "ActiveVisualState", m_op.ActiveVisualState);
            AddNV(wr, "AuthStatus", m_op.OpsAuthenticationState.AuthenticationStatus);
            AddLine(wr);

            sb.Append(wr.Contents);

            sb.AppendLine("Command Processor Stack");
            sb.Append(m_op.GetCommandProcessorsState());

            sb.AppendLine();

            sb.AppendLine("--------------------------");
            sb.AppendLine("EXTENSIBILITY APPLICATIONS");
            // A separate try so an extensibility failure becomes a single message line instead of
            // abandoning the rest of the header.
            try
            {
                sb.Append(Extensibility.GetActiveExtensibilityApplicationState(m_op, true));
            }
            catch (Exception ex)
            {
                sb.AppendFormat("cannot format extensibility applications: {0}{1}", ex.Message, Environment.NewLine);
            }
        }

        /// <summary>
        /// Adds one row under the FixifyName form of the label, with a null value becoming an empty
        /// string. Any exception is swallowed, so that row is silently omitted.
        /// </summary>
        private void AddNV(TableFormatter wr, string name, object val)
        {
            try
            {
                name = TranslatedText.FixifyName(name);
                if (val != null)
                    wr.Add(name, val.ToString());
                else
                    wr.Add(name, string.Empty);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// An empty name/value row serves as a visual separator between groups in the table.
        /// </summary>
        private void AddLine(TableFormatter wr)
        {
            wr.Add(string.Empty, string.Empty);
        }

        /// <summary>
        /// Formats the localized "adding entry" message with the item description and shows a popup
        /// whose handle is kept for DoneAddingEntry.
        /// </summary>
        void IServiceLogEntryStatusHandler.AddingEntry(ServiceLogEntry entry, string description, int length)
        {
            string message = StringUtils.SafeStringFormat(m_op.Text.GetString(OpsText.EStatusMessagesIds.StatusMessageServiceLogEntry), description);
            mDialogId = m_op.ShowStatusPopup(message);
        }

        void IServiceLogEntryStatusHandler.DoneAddingEntry(ServiceLogEntry entry, string description, int length)
        {
            m_op.EndStatusPopup(mDialogId);
            mDialogId = null;
        }

        /// <summary>
        /// Uses the status message id directly, without formatting in a description.
        /// </summary>
        void IServiceLogEntryStatusHandler.SavingData(ServiceLogEntry entry)
        {
            mDialogId = m_op.ShowStatusPopup(OpsText.EStatusMessagesIds.StatusMessageSavingServiceLogEntry);
        }        
        
        /// <summary>
        /// Closes the popup opened by SavingData and clears the handle.
        /// </summary>
        void IServiceLogEntryStatusHandler.DoneSavingData(ServiceLogEntry entry)
        {
            m_op.EndStatusPopup(mDialogId);
            mDialogId = null;
        }
    }
}
