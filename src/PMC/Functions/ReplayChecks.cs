/*
 * A PMC form where the user picks a service type, one service of that type and a date range, then
 * either replays checks on that service or asks it for the state of its checks. Init must run
 * before any command, because it reads all services from the data store and fills the per-type ID
 * and name lists and the ID-to-service map. ServiceTypeIndex and ServiceIDIndex select an entry
 * from those lists, and GetFormData turns that choice into a service type, ID and URL. The date
 * text setters parse into DateTime fields, which are sent as UTC in the EGateway requests. Results
 * and errors are shown through OpsContext and OpsProcessor dialogs.
 */
namespace Elmetor.Ops.PMC.Functions
{
    using Elmetor.EGatewayHandlerCommon;
    using Elmetor.LES.EGateway;
    using Elmetor.Ops;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.TotalsPosting;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a page that allows users to replay checks for a specific service ID.
    /// </summary>
    /// <remarks>
    /// PMC uses this form to send a request to a posting service to replay checks for a specific service ID.<br/><br/>
    /// The page requires the following information from the user: <br/>
    /// - The type and the ID of the service to replay checks for. <br/>
    /// - The start date and time of the checks to replay. <br/>
    /// - The end date and time of the checks to replay.<br/><br/>
    /// The service must be a workstation service, a check and posting service or a backed up check and posting service. <br/>
    /// A date text that cannot be parsed is replaced by the current date and time.<br/><br/>
    /// The page can also ask the service for the state of the checks in the given time range. <br/>
    /// </remarks>
    internal class ReplayChecks : BaseForm
    {
        /// <summary>
        /// Database service type codes; GetFormData maps ServiceTypeIndex 0, 1 and 2 to these, and
        /// Init sorts services by them.
        /// </summary>
        private const int cWorkstationServiceType = 7;
        private const int cCheckPostingServiceType = 8;
        private const int cCheckPostingBakServiceType = 9;

        /// <summary>
        /// Init sets both to the same instant, and the text setters replace them through ParseDT.
        /// </summary>
        private DateTime mStartFromDate = DateTime.Now, mEndAtDate = DateTime.Now;
        /// <summary>
        /// Each ID list is paired with the name list below it: Init adds to both in the same step,
        /// so index i of mWSServices and mWSServiceNames is the same service. The UI shows the
        /// names, and ServiceIDIndex indexes the IDs.
        /// </summary>
        private List<int> mWSServices;
        private List<string> mWSServiceNames;
        private List<int> mCPServices;
        private List<string> mCPServiceNames;
        private List<int> mCPBakServices;
        private List<string> mCPBakServiceNames;
        /// <summary>
        /// Keyed by service ID and holding only services that have a valid, nonzero host, so every
        /// ID in the three lists can be looked up here.
        /// </summary>
        private Dictionary<int, DbService> mAllServices;
        private int mServiceTypeIndex = 0;
        /// <summary>
        /// A negative value means no service is selected, and GetFormData then returns zeros and an
        /// empty URL.
        /// </summary>
        private int mServiceIDIndex = 0;
        private string mStartFromDateText;
        private string mEndAtDateText;
        private string mResponseText;
        private bool mAutoSignOutDisableFlag = false;
        public override string SystemTemplate
        {
            get
            {
                return "PMC.Functions.ReplayChecks";
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EReplayChecksIds.cTitle, OP.CurrentLangId);
            }
        }

        protected override bool ShouldDoAutoSignOut(OpsCommand command)
        {
            // While the flag is set, auto sign-out is suppressed whatever the base class would
            // decide.
            if (mAutoSignOutDisableFlag)
                return false;
            return base.ShouldDoAutoSignOut(command);
        }

        /// <summary>
        /// Gets the string array of the replay checks types shown in the UI reply checks drop down box.
        /// </summary>
        public string[] ReplayTypeSource
        {
            get
            {
                // The order of these strings must match the ServiceTypeIndex values 0, 1 and 2
                // used by ServiceIDSource and GetFormData.
                return new string[] { OP.Text.GetString(OpsText.EReplayChecksIds.cReplayChecksWSService), OP.Text.GetString(OpsText.EReplayChecksIds.cReplayChecksCPService), OP.Text.GetString(OpsText.EReplayChecksIds.cReplayChecksCPBakService) };
            }
        }

        /// <summary>
        /// Handles the given OpsCommand by replaying checks for a specific service ID, viewing the state of the checks or closing the page.
        /// </summary>
        /// <param name="command">The OpsCommand to handle.</param>
        /// <returns>Always CommandResult.Success.</returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Commands are matched by their text; unknown commands are ignored, and the result is
            // always Success because failures are reported through dialogs.
            if (command.Command == OpsCommandType.PMCCommand && command.Text == "ReplayChecks")
                ReplayChecksForServiceID();
            else if (command.Command == OpsCommandType.PMCCommand && command.Text == "ViewTransactionsState")
                ViewTransactionsState();
            else if (command.Command == OpsCommandType.Close)
                ClosePage();
            return CommandResult.Success;
        }

        /// <summary>
        /// Resolves the current selection into type, ID and URL. For example, ServiceTypeIndex 1
        /// with ServiceIDIndex 2 gives serviceType 8, serviceID mCPServices[2], and that service's
        /// URL from the data store. With no selection the type stays 0, which neither caller
        /// accepts: ViewTransactionsState reports a replay-type error, and ReplayChecksForServiceID
        /// sends nothing and reports a failed replay.
        /// </summary>
        private void GetFormData(out int serviceType, out string url, out int serviceID)
        {
            serviceType = 0;
            serviceID = 0;
            url = string.Empty;
            if (mServiceIDIndex < 0)
            {
                return;
            }
            switch(mServiceTypeIndex)
            {
                case 0:
                    serviceType = cWorkstationServiceType;
                    serviceID = mWSServices[mServiceIDIndex];
                    break;
                case 1:
                    serviceType = cCheckPostingServiceType;
                    serviceID = mCPServices[mServiceIDIndex];
                    break;
                case 2:
                    serviceType = cCheckPostingBakServiceType;
                    serviceID = mCPBakServices[mServiceIDIndex];
                    break;
                default:
                    break;
            }
            var service = mAllServices[serviceID];
            url = (string)this.DataStore.GetServiceUrl(service.ServiceID);
            return;
        }

        private void ViewTransactionsState()
        {
            int serviceType;
            string url;
            int serviceID;
            GetFormData(out serviceType, out url, out serviceID);

             // Stays null unless a request is sent; callers treat null as a failed fetch.
             PosCoreResult pResult = null;

            if (serviceType == cCheckPostingServiceType
                || serviceType == cWorkstationServiceType)
            {
                var request = new CGwViewReplayManagedRequestsStateReq();
                // Workstation services replay from the Management database, and check posting
                // services from CheckPayment.
                request.mReplayDB = serviceType == cWorkstationServiceType ? CGwPostingDbType.Management : CGwPostingDbType.CheckPayment;
                // The form keeps local times; the service receives UTC.
                request.mStartTime = mStartFromDate.ToUniversalTime();
                request.mEndTime = mEndAtDate.ToUniversalTime();
                bool sentOverCgs;
                var response = new CGwViewReplayManagedRequestsStateResp();
                OpsContext.OpsProcessor.PostingInterface.SendEGatewayRequestToService(url, (int)EGatewayReq.CGwView_Replay_Managed_Requests_State, request, response, out pResult, out sentOverCgs);
                if (pResult == null)
                {
                    OpsProcessor.ShowError(OpsText.EReplayChecksIds.cFetchReplayChecksFailed);
                }
                else if (pResult.IsSuccess)
                {
                    // Arguments {0} and {1} are the dates as typed, {2} to {5} the check counts
                    // not sent, sent, resent and in error, and {6} to {9} the same states with
                    // non-check requests added. For example, mCheckSent 4 and mNoncheckSent 3 give
                    // {7} = 7.
                    string text = string.Format(OP.GetOpsText(OpsText.EReplayChecksIds.cFetchReplayChecksMessage), mStartFromDateText, mEndAtDateText, response.mCheckNotSent, response.mCheckSent, response.mCheckResend, response.mCheckError,
                        response.mCheckNotSent + response.mNoncheckNotSent, response.mCheckSent + response.mNoncheckSent,response.mCheckResend + response.mNoncheckResend, response.mCheckError + response.mNoncheckError);
                    OpsContext.ShowMessage(text);
                }
                else
                {
                    OpsProcessor.ShowError(pResult.Format());
                }
            }
            else if (serviceType == cCheckPostingBakServiceType)
            {
                var request = new CGwViewReplayBakManagedRequestsStateReq();
                request.mReplayDB = serviceType == cWorkstationServiceType ? CGwPostingDbType.Management : CGwPostingDbType.CheckPayment;
                request.mStartTime = mStartFromDate.ToUniversalTime();
                request.mEndTime = mEndAtDate.ToUniversalTime();
                // The backup service is reached through url, and the ID sent is this terminal's
                // posting service from CommState.
                request.mServiceID = (int)OpsContext.OpsProcessor.CommState.PostingServiceID;
                bool sentOverCgs;
                var response = new CGwViewReplayBakManagedRequestsStateResp();
                OpsContext.OpsProcessor.PostingInterface.SendEGatewayRequestToService(url, (int)EGatewayReq.CGwView_Replay_Backed_Up_Managed_Requests_State, request, response, out pResult, out sentOverCgs);
                if (pResult == null)
                {
                    OpsProcessor.ShowError(OpsText.EReplayChecksIds.cFetchReplayChecksFailed);
                }
                else if (pResult.IsSuccess)
                {
                    // When the backup replay is not running, only a not-running message is shown
                    // and no counts.
                    if( response.mIsRunning == false)
                    {
                        OpsContext.ShowMessage(OP.GetOpsText(OpsText.EReplayChecksIds.cFetchReplayChecksIsNotRunning));
                    }
                    else
                    {
                        // {2} is the check count and {3} the check plus non-check count.
                        string text = string.Format(OP.GetOpsText(OpsText.EReplayChecksIds.cFetchReplayChecksCountMessage), mStartFromDateText, mEndAtDateText,
                            response.mCheckCount, response.mCheckCount + response.mNoncheckCount);
                        OpsContext.ShowMessage(text);
                    }
                    
                }
                else
                {
                    OpsProcessor.ShowError(pResult.Format());
                }
            }
            else
            {
                   // Reached when no service is selected or the type index is outside 0 to 2.
                   OpsProcessor.ShowError(OpsText.EReplayChecksIds.cFetchReplayChecksReplayTypeFailed);
            }
        }

        private void ReplayChecksForServiceID()
        {
            int serviceType;
            string url;
            int serviceID;
            GetFormData(out serviceType, out url, out serviceID);

            PosCoreResult pResult = null;
            // Declared as the base type so that, after the send, the result branch can tell from
            // its runtime type which request was made.
            SerializeableBase response = null;
            if (serviceType == cCheckPostingServiceType
                || serviceType == cWorkstationServiceType)
            {
                var request = new CGwReplayManagedRequestsReq();
                request.mReplayDB = serviceType == cWorkstationServiceType ? CGwPostingDbType.Management : CGwPostingDbType.CheckPayment;
                request.mStartTime = mStartFromDate.ToUniversalTime();
                request.mEndTime = mEndAtDate.ToUniversalTime();
                // A replay request answers with the same state response type, whose counts feed
                // the success message.
                response = new CGwViewReplayManagedRequestsStateResp();
                bool sentOverCgs;
                OpsContext.OpsProcessor.PostingInterface.SendEGatewayRequestToService(url, (int)EGatewayReq.CGwReplay_Managed_Requests, request, response, out pResult, out sentOverCgs);
            }
            else if (serviceType == cCheckPostingBakServiceType)
            {
                var request = new CGwReplayBakManagedRequestsReq();
                request.mReplayDB = CGwPostingDbType.CheckPayment;
                request.mStartTime = mStartFromDate.ToUniversalTime();
                request.mEndTime = mEndAtDate.ToUniversalTime();
                // The replay request names both sides: the posting service that receives the
                // replayed checks (from CommState) and the selected backup service (serviceID).
                request.mPostToServiceID = (int)OpsContext.OpsProcessor.CommState.PostingServiceID;
                request.mCPBakServiceID = serviceID;
                response = new CGwViewReplayBakManagedRequestsStateResp();
                bool sentOverCgs;
                OpsContext.OpsProcessor.PostingInterface.SendEGatewayRequestToService(url, (int)EGatewayReq.CGwReplay_Backed_Up_Managed_Requests, request, response, out pResult, out sentOverCgs);
            }
            
            // Also reached when the type matched neither branch, since no request was sent then.
            if( pResult == null)
            {
                OpsProcessor.ShowError(OpsText.EReplayChecksIds.cReplayChecksIsFailed );
            }
            else if(pResult.IsSuccess)
            {
                string restText = null;
                if (response is CGwViewReplayBakManagedRequestsStateResp bkResponse)
                {
                    restText = string.Format(OP.GetOpsText(OpsText.EReplayChecksIds.cReplayChecksCount), bkResponse.mCheckCount, bkResponse.mCheckCount + bkResponse.mNoncheckCount);
                }
                else if (response is CGwViewReplayManagedRequestsStateResp wsreRsponse)
                {
                    // Reported as checks to be replayed, counted as resent plus not sent, followed
                    // by the same with non-check requests added. For example, resend 2, not sent
                    // 5, non-check resend 1 and non-check not sent 0 give 7 and 8.
                    restText = string.Format(OP.GetOpsText(OpsText.EReplayChecksIds.cReplayChecksCount), wsreRsponse.mCheckResend + wsreRsponse.mCheckNotSent, wsreRsponse.mCheckResend + wsreRsponse.mCheckNotSent + wsreRsponse.mNoncheckResend + wsreRsponse.mNoncheckNotSent);
                }
                // When neither response type matched, the suffix is empty.
                OpsContext.ShowMessage(string.Format("{0} {1}", OP.GetOpsText(OpsText.EReplayChecksIds.cReplayChecksIsSucceeful),(restText != null ? restText : "")));
            }
            else
            {
                OpsProcessor.ShowError(pResult.Format());
            }
        }

        /// <summary>
        /// Initializes the dates and input fields on the UI form, populates the ServiceIDSource property with services from the database.
        /// </summary>
        public override void Init()
        {
            // Both ends start at the same instant, so the initial range is empty until the user
            // edits a date.
            mStartFromDate = mEndAtDate = DateTime.Now;

            if (OP.CurrentCultureInfo != null)
            {
                // The "g" pattern is short date plus short time, so the text omits seconds, while
                // the DateTime fields keep them until a text setter reparses.
                mStartFromDateText = mStartFromDate.ToString("g", OP.CurrentCultureInfo.DateTimeFormat);
                mEndAtDateText = mEndAtDate.ToString("g", OP.CurrentCultureInfo.DateTimeFormat);
            }
            else
            {
                mStartFromDateText = mStartFromDate.ToString();
                mEndAtDateText = mEndAtDate.ToString();
            }

            // The lists are rebuilt on each Init, so a second call does not duplicate entries.
            mWSServices = new List<int>();
            mWSServiceNames = new List<string>();
            mCPServices = new List<int>();
            mCPServiceNames = new List<string>();
            mCPBakServices = new List<int>();
            mCPBakServiceNames = new List<string>();
            mAllServices = new Dictionary<int, DbService>();
            string serviceName = null;
            List<DbService> services = this.OpsContext.DataStore.ReadAllServices();
            List<DbWorkstation> allWorkstations = this.OpsContext.DataStore.ReadAllWorkstations();
            foreach (var service in services)
            {
                // Services without a valid, nonzero host enter neither the lists nor mAllServices,
                // so they cannot be chosen.
                if ((int)service.ServiceHostID == 0 || !service.ServiceHostID.Valid)
                {
                    continue;
                }

                mAllServices[(int)service.ServiceID] = service;
                serviceName = service.Name.GetText(OP.CurrentLangId);
                if (service.ServiceType == cWorkstationServiceType)
                {
                    if (string.IsNullOrEmpty(serviceName))
                    {
                        // The loop does not stop at a match, so if several workstations share the
                        // service ID, the last one's name is used; with no match the empty name is
                        // kept.
                        foreach (var ws in allWorkstations)
                        {
                            if (ws.ServiceID == service.ServiceID)
                            {
                                serviceName = ws.Name.GetText(OP.CurrentLangId);
                                if (string.IsNullOrEmpty(serviceName))
                                {
                                    // For example, workstation 12 without a name is listed as
                                    // "Workstation 12".
                                    serviceName = "Workstation " + ws.WorkstationID;
                                }
                            }
                        }
                    }
                    mWSServices.Add((int)service.ServiceID);
                    mWSServiceNames.Add(serviceName);
                }
                else if (service.ServiceType == cCheckPostingServiceType)
                {
                    // For example, an unnamed service with ID 40 is listed as "Service 40".
                    serviceName = string.IsNullOrEmpty(serviceName) ? "Service " + service.ServiceID : serviceName;
                    mCPServices.Add((int)service.ServiceID);
                    mCPServiceNames.Add(serviceName);
                }
                else if (service.ServiceType == cCheckPostingBakServiceType)
                {
                    serviceName = string.IsNullOrEmpty(serviceName) ? "Service " + service.ServiceID : serviceName;
                    mCPBakServices.Add((int)service.ServiceID);
                    mCPBakServiceNames.Add(serviceName);
                }
            }
        }

        /// <summary>
        /// List that stores service names for the workstation service type
        /// </summary>
        public IList List0
        {
            get { return mWSServiceNames; }
        }

        /// <summary>
        /// List that stores service names for the check and posting service type
        /// </summary>
        public IList List1
        {
            get { return mCPServiceNames; }
        }

        /// <summary>
        /// List that stores service names for the backed up check and posting service type
        /// </summary>
        public IList List2
        {
            get { return mCPBakServiceNames; }
        }

        /// <summary>
        /// Current select Service type
        /// </summary>
        public int ServiceTypeIndex
        {
            get { return mServiceTypeIndex; }
            set
            {
                mServiceTypeIndex = value;
                // The notification makes the UI fetch the name list for the new type;
                // ServiceIDIndex is not reset, so it keeps pointing at the same position in the
                // new list.
                OnPropertyChanged(new string[] { "ServiceIDSource" });
            }
        }

        /// <summary>
        /// Gets service name form different service type
        /// </summary>
        public IList ServiceIDSource
        {
            get
            {
                if (ServiceTypeIndex == 0)
                {
                    return List0;
                }

                if (ServiceTypeIndex == 1)
                {
                    return List1;
                }
                if(ServiceTypeIndex == 2)
                {
                    return List2;
                }

                // A type index outside 0 to 2 gives no list.
                return null;
            }
            // The empty setter exists only so the property can be bound two-way.
            set
            {
                //nothing to do
            }
        }

        /// <summary>
        /// Current select Service
        /// </summary>
        public int ServiceIDIndex
        {
            get
            {
                return mServiceIDIndex;
            }
            set
            {
                mServiceIDIndex = value;
            }
        }

        /// <summary>
        /// property for Start Date
        /// </summary>
        public string StartFromDateText
        {
            get { return mStartFromDateText; }
            set
            {
                mStartFromDateText = value;
                // The text keeps exactly what was typed, even when parsing fails and the date
                // becomes the current time.
                mStartFromDate = ParseDT(value);
            }
        }

        /// <summary>
        /// property for End Date
        /// </summary>
        public string EndAtDateText
        {
            get { return mEndAtDateText; }
            set
            {
                mEndAtDateText = value;
                mEndAtDate = ParseDT(value);
            }
        }

        /// <summary>
        /// Parses with the operator's culture when one is set and otherwise with the thread
        /// culture. Any failure returns the current time, so the text "abc" yields now while the
        /// messages still show "abc".
        /// </summary>
        private DateTime ParseDT(string text)
        {
            try
            {
                if (OpsProcessor.CurrentCultureInfo != null)
                    return DateTime.Parse(text, OpsProcessor.CurrentCultureInfo.DateTimeFormat);
                else
                    return DateTime.Parse(text);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        public bool HasResponse
        {
            get { return mResponseText != null; }
        }

        public string ResponseText
        {
            get { return mResponseText; }
        }

        /// <summary>
        /// Set from outside the form; ShouldDoAutoSignOut reads it on each auto sign-out check.
        /// </summary>
        public bool AutoSignOutDisableFlag
        {
            get { return mAutoSignOutDisableFlag; }
            set { mAutoSignOutDisableFlag = value; }
        }
    }
}
