using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.CashManagement;
using Elmetor.LES;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Class with all methods to provide helper functions related to receptacles.
    /// </summary>
    internal static partial class ReceptacleHelper
    {
        #region Methods

        /// <summary>
        /// Helper method to get list of available (closed, having balance, not already selected for trans type)  receptacles and select one
        /// to be used in the transaction.
        /// </summary>
        /// <param name="OP">Instance of OpsProcessor</param>
        /// <param name="receptacleType">Receptacle type</param>
        /// <param name="getConfirmation">Ask for confirmation/></param>
        /// <param name="titleId">Id of the receptacle selection window title</param>
        /// <param name="selectionId">Id of the receptacle selection window selection prompt</param>
        /// <param name="confirmId">Id of the receptacle single receptacle confirmation question</param>        
        /// <param name="noneAvailable">Error id to use if no receptacle selected</param>
        /// <param name="receptacle">On return, the receptacle selected</param>
        /// <returns>On return, a CommandResult indicating the success or failure of the method</returns>
        internal static CommandResult GetClosedReceptaclesAndSelectOne(OpsProcessor OP, CMReceptacleType receptacleType, bool getConfirmation,
                                                                        ETitlesIds titleId, EPromptsIds selectionId, EConfirmIds confirmId, 
                                                                        EErrorIds noneAvailable, out DbCmReceptacle receptacle)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetClosedReceptaclesAndSelectOne(OpsProcessor OP, CMReceptacleType receptacleType, bool getConfirmation, ETitlesIds titleId, EPromptsIds selectionId, EConfirmIds confirmId, EErrorIds noneAvailable, out DbCmReceptacle receptacle)"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; receptacleType: {0}; getConfirmation: {1}; titleId: {2}; selectionId: {3}; confirmId: {4}; noneAvailale: {5}", receptacleType, getConfirmation, titleId, selectionId, confirmId, noneAvailable); });
            
            List<DbCmReceptacle> receptacleList;
            CommandResult result;

            // The out value is cleared first so that every early return, including a cancel,
            // leaves receptacle null.
            receptacle = null;

            // Now get the list of available (not assigned to a user) receptacles and present them so the user can select one
            receptacleList = OP.DataStore.ReadCmReceptaclesByType((int)OP.CurrentWsRvcId, (Byte)receptacleType);
            // The empty case is caught before filtering. The same error is returned again below if
            // the filters remove everything.
            if (receptacleList == null || receptacleList.Count == 0)
            {
                return new CommandResult(noneAvailable);    // no receptacles for transItemType             
            }

            // Deactivated receptacles are removed first, then those already in use. The single
            // emptiness check after both covers either filter leaving nothing.
            RemoveDeactivatedReceptacles(receptacleList);
           
            // Remove receptacles already in use
            result = RemoveActiveReceptacles(OP, receptacleType, receptacleList);
            // A failure while checking active receptacles is returned as is and not reported as
            // none available.
            if (result.IsFailed)
            {
                return result;
            }

            // check if we have any receptacle left
            if (receptacleList.Count == 0)
            {
                return new CommandResult(noneAvailable);    // no available receptacles for transItemType             
            }

            // if only one receptacle, use it
            if (receptacleList.Count == 1)
            {
                // A single candidate is still confirmed with the user by name. Declining returns
                // Cancelled and leaves receptacle null.
                if (!OP.AskQuestion(confirmId, receptacleList[0].Name))
                {
                    return CommandResult.Cancelled;
                }

                receptacle = receptacleList[0];
            }
            else
            {

                // Let the count select a receptacle
                result = OP.GetSelectionFromList<DbCmReceptacle>(receptacleList, titleId, selectionId, false, out receptacle);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Helper method to get list of available (closed, not already selected for trans type and belonging to 
        /// the employee) receptacle details and select one to be used in the transaction.
        /// </summary>
        /// <param name="OP">Instance of OpsProcessor</param>
        /// <param name="emplSession">Employee session details</param>
        /// <param name="workstationId">Workstation ID</param>
        /// <param name="receptacleType">Receptacle type</param>
        /// <param name="receptacleId"> Receptacle Id to filter on</param>
        /// <param name="titleId">Id of the receptacle selection window title</param>
        /// <param name="closedDate">Closed date to filter on</param>      
        /// <param name="noneAvailableId">Error id to use if no receptacle selected</param>
        /// <param name="getCashBalance">true to indicate cash balance should be retrieved, 
        /// false otherwise</param>
        /// <param name="receptacleDetail">On return, the receptacle selected</param>
        /// <returns>On return, a CommandResult indicating the success or failure of the method</returns>
        internal static CommandResult GetClosedReceptacleDetailsAndSelectOne(OpsProcessor OP, EmployeeSession emplSession, Int64 workstationId, CMReceptacleType receptacleType, long receptacleId,
                                                                   ETitlesIds titleId, DateTime closedDate, EErrorIds noneAvailableId, bool getCashBalance, out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetClosedReceptaclesAndSelectOne(OpsProcessor OP, EmployeeSession emplSession, Int64 workstationId, CMReceptacleType receptacleType, Int64 receptacleId, ETitlesIds titleId, DateTime closedDate, EErrorIds noneAvailableId, bool getCashBalance, out CGwReceptacleDetail receptacleDetail)"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; emplSession: {0}; workstationId: {1}; receptacleType: {2}; receptacleId: {3}; titleId: {4}; closedDate: {5}; noneAvailableId: {6}; getCashBalance: {7}", emplSession, workstationId, receptacleType, receptacleId, titleId, closedDate, noneAvailableId, getCashBalance); });

            IList<CGwReceptacleDetail> receptacleDetailList;
            CommandResult result;

            // The out value stays null on every path except a successful pick from the selector.
            receptacleDetail = null;

            // Now get the list, get the detail, and present choices to the user
            result = GetReceptacleDetailsList(OP, receptacleType, false, CMReceptacleState.Closed, emplSession, workstationId, getCashBalance, receptacleId, out receptacleDetailList);
            if (result.IsFailed)
            {
                return result;
            }
            // A null list and an empty list are both reported with the caller's none-available
            // error.
            if(receptacleDetailList == null || !receptacleDetailList.Any())
            {
                return new CommandResult(noneAvailableId);    // no receptacles for transItemType
            }

            result = CashManagementUIHelper.GetSessionFromRecordSelector(receptacleDetailList, titleId, EPromptsIds.CmSelectReceptacleTendSessionPrompt, OP, ref receptacleDetail);
            return result;
        }

        /// <summary>
        /// Helper function to use when we only need to help user pick an open receptacle and we don't need most of the
        /// extra features coded into the GetClosedReceptacleDetailsAndSelectOne.
        /// </summary>
        /// <param name="mOP">OpsProcessor</param>
        /// <param name="parameters">Operational configuration parameters</param>
        /// <param name="receptacleType">Receptacle type</param>
        /// <param name="emplSession">Session of the employee logged into the system</param>
        /// <param name="promptId">Prompt Id to display if needed</param>
        /// <param name="noneAvailableId">Error string to display if nothing found</param>
        /// <param name="receptacleDetail">OUT: Detail of the receptacle selected</param>
        /// <returns>Command Result</returns>
        internal static CommandResult GetOpenReceptacleDetailsAndSelectOne(OpsProcessor mOP, OperationalParameters parameters,
                            CMReceptacleType receptacleType, EmployeeSession emplSession, EPromptsIds promptId, EErrorIds noneAvailableId,
                            ref CGwReceptacleDetail receptacleDetail)
        {
            // Get the details list.
            IList<CGwReceptacleDetail> receptacleDetailList;
            // Workstation and receptacle id are passed as zero and cash balance is not read. Only
            // the state, the type and the employee session narrow the list. Offline server bank
            // reads follow the operational parameters.
            CommandResult result = GetReceptacleDetailsList(mOP, receptacleType, parameters.ServerBankOfflineSupported,
                                    CMReceptacleState.Open, emplSession, 0, false, 0, out receptacleDetailList);
            if (result.IsFailed)
            {
                return result;
            }

            // Check if read succeeded and if there are receptacles.
            if (receptacleDetailList == null || receptacleDetailList.Count == 0)
            {
                return new CommandResult(noneAvailableId);    // no receptacles for transItemType
            }

            result = CashManagementUIHelper.GetValueFromRecordSelector(receptacleDetailList, parameters.TitleId, promptId,
                                                                        mOP, false, ref receptacleDetail);
            return result;
        }

        /// <summary>
        /// Helper method to get a list of receptacle details from the list object. 
        /// </summary>
        /// <param name="selector">Class containing predefined receptacle selector details.</param>
        /// <param name="getConfirmation">Ask for confirmation/></param>
        /// <param name="cmItemID">Id of the class to filter on.</param>
        /// <param name="receptacleDetail">On return, the receptacle selected</param>
        /// <returns>On return, a CommandResult indicating the success or failure of the method</returns>
        internal static CommandResult GetReceptacleListandSelectOne(BaseReceptacleSelector selector, bool getConfirmation, long cmItemID, out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetReceptacleListAndSelectOne()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - selector: {0}; getConfirmation: {1}; cmItemID: {2}", selector, getConfirmation, cmItemID); });

            IList<CGwReceptacleDetail> receptacleDetailList;
            CommandResult result;

            // The out value stays null unless a receptacle is chosen or auto-selected.
            receptacleDetail = null;

            // Now get the list, get the detail, and present choices to the user.
            result = GetReceptacleListFromSelector(selector, false, out receptacleDetailList);
            if (result.IsFailed)
            {
                return result;
            }

            // If cmItemId is defined then we need to filter out everything but the one ID.
            if (cmItemID > 0 &&
                selector.ReceptacleType == CMReceptacleType.BankBag && 
                receptacleDetailList != null && 
                receptacleDetailList.Any())
            {
                receptacleDetailList =
                    receptacleDetailList.Where(i => i.BankDepositClass == cmItemID).ToList();
            }

            // check if we have any receptacle left
            if (receptacleDetailList == null || receptacleDetailList.Count == 0)
            {
                return new CommandResult(selector.NoneAvailable);    // no receptacles for transItemType
            }

            // if only one receptacle, use it
            if (receptacleDetailList.Count == 1)
            {
                // Without getConfirmation, a single remaining receptacle is taken at once with no
                // prompt. With it, declining returns Cancelled and leaves receptacleDetail null.
                if (getConfirmation && 
                    !selector.OP.AskQuestion(selector.SingleSelectionDialogID, GetReceptacleName(receptacleDetailList[0], selector.OP, true)))
                {
                    return CommandResult.Cancelled;
                }

                receptacleDetail = receptacleDetailList[0];
            }
            else
            {
                // Let the count select a receptacle
                result = CashManagementUIHelper.GetValueFromRecordSelector(receptacleDetailList, selector.TitleID, selector.MultiSelectPromptID, selector.OP, false, ref receptacleDetail);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Helper method to get a list of receptacle details from the list object.
        /// </summary>
        /// <param name="selector">Selector object to search.</param>
        /// <param name="allowServerBankOffline">True to indicate server bank offline is allow, false if not.</param>
        /// <param name="receptacleDetails">Detail list found in the list object</param>
        /// <returns>Command Result</returns>
        internal static CommandResult GetReceptacleListFromSelector(BaseReceptacleSelector selector, 
            bool allowServerBankOffline, out IList<CGwReceptacleDetail> receptacleDetails)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetReceptacleListFromSelector()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - selector: {0}; allowServerBankOffline: {1}", selector, allowServerBankOffline); });

            CommandResult result;

            // Now get the list, get the detail, and present choices to the user.
            receptacleDetails = new List<CGwReceptacleDetail>();
            // Only bank bags ask for nested receptacles.
            bool includeNested = (selector.ReceptacleType == CMReceptacleType.BankBag);
            // No employee session, workstation or receptacle id is passed, so every receptacle of
            // the selector's type and state is read before the selector's own filter runs.
            result = GetReceptacleDetailsList(selector.OP, selector.ReceptacleType, allowServerBankOffline, 
                selector.ReceptacleState, null, 0, includeNested, 0, out receptacleDetails);
            if (result.IsFailed)
            {
                return result;
            }

            // Finding nothing is still Success. Callers must check the list for null or empty
            // themselves.
            if (receptacleDetails == null || !receptacleDetails.Any())
            {
                return CommandResult.Success;
            }

            // The selector's Filter runs after the read, on the details already fetched, and
            // decides which entries survive.
            receptacleDetails = 
                receptacleDetails.Where(dtl => selector.Filter(dtl)).ToList();

            return CommandResult.Success;
        }

#endregion

        #region CashManagementClientInterface support

        /// <summary>
        /// Helper method to update the details of a receptacle
        /// </summary>
        /// <param name="receptacleDetail">Receptacle detail with the receptacle info</param>
        /// <param name="transactionDetail">Transaction details to post on receptacle.</param>
        /// <param name="transactionType">Transaction details type.</param>
        /// <param name="localOperationOnly">Flag indicates send only to local database if true, otherwise send to cm server.</param>
        /// <param name="OP">Instance of the OpsProcessor</param>
        /// <returns>Command Result</returns>
        internal static CommandResult UpdateReceptacleDetails(CGwReceptacleDetail receptacleDetail,
                                                               CGwICMTransactionDetail transactionDetail,
                                                               CMTransactionType transactionType,
                                                               Boolean localOperationOnly,
                                                               OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.UpdateReceptacleDetails()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - receptacleDetail: {0}; transactionDetail: {1}; transactionType: {2}; localOperationOnly: {3}; OP", receptacleDetail, transactionDetail, transactionType, localOperationOnly); });                        

            CGwICMSetReceptacleDetailReq setReceptacleDetailReq = new CGwICMSetReceptacleDetailReq();

            // The change is made in place on the caller's receptacleDetail object. The update
            // flags tell the receiver which fields to apply. Transaction types with no case here
            // send the detail and transaction with no update flag set.
            switch (transactionType)
            {
                case CMTransactionType.Close:
                    // Closing sets both the state and a UTC close time. Both update flags are
                    // raised so that neither field is left stale on the receiver.
                    receptacleDetail.mState = Convert.ToByte(CMReceptacleState.Closed);
                    receptacleDetail.mCloseTimeUtc = DateTime.UtcNow;
                    setReceptacleDetailReq.mUpdateState = true;
                    setReceptacleDetailReq.mUpdateCloseTime = true;
                    break;

                // For a count sheet notification only the count sheet id is flagged. The detail's
                // state is not changed.
                case CMTransactionType.CountSheetNotification:
                    setReceptacleDetailReq.mUpdateCountSheetId = true;
                    break;

                case CMTransactionType.AllowAllUsers:
                    receptacleDetail.SetAllowAllUsers();
                    setReceptacleDetailReq.mUpdateStatus = true;
                    break;

                case CMTransactionType.DisableAllowAllUsers:
                    receptacleDetail.ClearAllowAllUsers();
                    setReceptacleDetailReq.mUpdateStatus = true;
                    break;

                default:
                    break;
            }

            setReceptacleDetailReq.mReceptacleDetail = receptacleDetail;
            setReceptacleDetailReq.mTransactionDetail = transactionDetail;

            // The request carries the local-only flag as well, so the receiver knows about it, not
            // just the choice of send path below.
            setReceptacleDetailReq.mUpdateLocallyOnly = localOperationOnly;

            CMLogger.LightLog(() => { return "UpdateReceptacleDetails - Sending Update Receptacle Details request. Guid: " + receptacleDetail.mGuid; });

            // The response's own return code field is passed by reference, so the send call writes
            // the outcome straight into the response.
            CGwRsp setReceptacleDetailRsp = new CGwRsp();
            // When local only, the request goes to the local database. Otherwise the receptacle
            // type goes along, and the choice between the local and cash service database is made
            // from it.
            if (localOperationOnly)
            {
                return SendToLocalDatabase(OP,
                        Elmetor.LES.EGateway.EMsgTypes.ICMSetReceptacleDetailReqID,
                        setReceptacleDetailReq,
                        setReceptacleDetailRsp,
                        ref setReceptacleDetailRsp.mReturnCode);
            }
            else
            {
                return WriteToLocalOrCmServiceDatabase(OP,
                        (CMReceptacleType)receptacleDetail.mReceptacleType,
                        Elmetor.LES.EGateway.EMsgTypes.ICMSetReceptacleDetailReqID,
                        setReceptacleDetailReq,
                        setReceptacleDetailRsp,
                        ref setReceptacleDetailRsp.mReturnCode);
            }
        }

        /// <summary>
        /// Helper method to get a list of the registers till receptacle.
        /// </summary>
        /// <param name="OP">Instance of the OpsProcessor</param>
        /// <returns>List of valid till receptacles for this register.</returns>
        internal static IList<CGwReceptacleDetail> GetWorkstationTillDetails(OpsProcessor OP)
        {
            IList<CGwReceptacleDetail> tillDetails = new List<CGwReceptacleDetail>();
            CGwReceptacleDetail receptacleDetail;
            DbKey.CmItemID cashClass = GetCashCmClassId(OP);
            CommandResult result = CommandResult.Success;

            // Each drawer is checked on its own. A till whose read fails is silently left out, so
            // the list holds zero, one or two entries and an empty list does not mean an error.
            if (Hardware.CashDrawers.DrawerOneHasTillAssigned(OP))
            {
                result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.Till, false, OP.UwsDef.DrawerOneTillGuid, cashClass.Value,
                            OP, false, out receptacleDetail);
                if (result.IsSuccess)
                {
                    tillDetails.Add(receptacleDetail);
                }
            }

            if (Hardware.CashDrawers.DrawerTwoHasTillAssigned(OP))
            {
                result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.Till, false, OP.UwsDef.DrawerTwoTillGuid, cashClass.Value,
                            OP, false, out receptacleDetail);
                if (result.IsSuccess)
                {
                    tillDetails.Add(receptacleDetail);
                }
            }

            return tillDetails;
        }

        /// <summary>
        /// Helper method to get the balance of a receptacle
        /// </summary>
        /// <param name="receptacleType">Receptacle type</param>
        /// <param name="serverBankAllowedOffline">Flag indicating if a server bank can be read when offline</param>
        /// <param name="receptacleSessionGuid">Receptacle session guid</param>
        /// <param name="cmItemId">Cash Management Item Id</param>
        /// <param name="OP">Instance of the OpsProcessor</param>
        /// <param name="balance">On return, contains the receptacle balance</param>
        /// <returns>Command Result</returns>
        internal static CommandResult GetReceptacleBalance(CMReceptacleType receptacleType, bool serverBankAllowedOffline, String receptacleSessionGuid,
                                                            DbKey.CmItemID cmItemId, OpsProcessor OP, ref decimal balance)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetReceptacleBalance()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - receptacleType: {0}; serverBankAllowedOffline: {1}; receptacleSessionGuid: {2}; cmItemId: {3}: OP", receptacleType, serverBankAllowedOffline, receptacleSessionGuid, cmItemId); });

            // The balance is reset first. A failed read, or a successful read with no detail,
            // therefore leaves zero, and the caller must look at the result to tell these cases
            // from a real zero balance.
            balance = 0;
            CGwReceptacleDetail receptacleDetail;
            CommandResult result = ReadReceptacleDetailFromDatabase(receptacleType, serverBankAllowedOffline, receptacleSessionGuid, cmItemId,
                                                                    OP, false, out receptacleDetail);
            if (result.IsSuccess && receptacleDetail != null)
            {
                balance = receptacleDetail.mBalance;
            }

            return result;
        }

        /// <summary>
        /// Helper method to get the cash balance for a receptacle
        /// </summary>
        /// <param name="OP">Instance of OpsProcessor</param>
        /// <param name="receptacleType">Receptacle type</param>
        /// <param name="serverBankOfflineAllowed">
        /// true to indicate that if online, but unable to connect to server, then try the local database;
        /// false indicates that if unable to connect to the server, then an error should be returned
        /// </param>
        /// <param name="receptacleDetail">Receptacle detail object</param>
        /// <param name="balance">On return, the receptacle balance</param>
        /// <returns>Command Result</returns>
        internal static CommandResult GetReceptacleCashBalance(OpsProcessor OP, CMReceptacleType receptacleType, bool serverBankOfflineAllowed,
                                                                CGwReceptacleDetail receptacleDetail, out decimal balance)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetReceptacleCashBalance()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; receptacleType: {0}; sererBankofflineAllowed: {1}; OP: {2}", receptacleType, serverBankOfflineAllowed, receptacleDetail); });            

            // The balance is zero on every early return.
            balance = 0.0m;
            DbCmItem item = null;

            CommandResult result = GetCashCmClass(OP, ref item);
            if (result.IsFailed)
            {
                return result;
            }

            // A missing cash class or detail is reported as an unreadable balance. When the detail
            // is null, the name used in the message is the empty fallback from GetReceptacleName.
            if (item == null || receptacleDetail == null)
            {
                var receptacleName = GetReceptacleName(receptacleDetail, OP, true);
                return new CommandResult(EErrorIds.ReceptacleUnableToReadBalance, receptacleName);
            }

            // The balance is read under the cash class id, so it is the cash balance of the
            // receptacle, not its total across all classes.
            return GetReceptacleBalance(receptacleType, serverBankOfflineAllowed,
                                        receptacleDetail.mGuid, item.CmItemID,
                                        OP, ref balance);
        }

        /// <summary>
        /// Helper method to get the name for the receptacleDetail object, using the receptacle session guid or id if there is no name
        /// </summary>
        /// <param name="receptacleDetail">Receptacle detail object</param>
        /// <param name="OP">Instance of the OpsProcessor</param>
        /// <param name="appendReferenceForBankDeposits">Appends the reference to bank deposits so that they can be readily identifiable.</param>  
        /// <returns>ITranslatableString containing the receptacle name</returns>
        internal static ITranslatableString GetSessionName(CGwReceptacleDetail receptacleDetail, OpsProcessor OP, bool appendReferenceForBankDeposits)
        {
            // The name is read with bank deposit references left off, since the masked session id
            // and close time already tell sessions apart.
            var receptacleName = GetReceptacleName(receptacleDetail, OP, false);
            var sessionGuid = receptacleDetail.mSessionID.ToString();
            
            // Only the last four characters of the session id are kept, behind five asterisks. For
            // example, an id ending in "a1b2" shows as "*****a1b2". Math.Max stops a negative
            // start index, so an id shorter than four characters is shown whole.
            var formattedGuid = $"*****{sessionGuid.Substring(Math.Max(0, sessionGuid.Length - 4))}";
            
            // The close time is stored in UTC. It is converted to local time and shown in the
            // operator's short time format ("t"), so the label reads as name, masked id and close
            // time.
            return 
                new FixedString(
                    $"{receptacleName.GetString(OP.CurrentLangId)} - {formattedGuid} - {receptacleDetail.mCloseTimeUtc.ToLocalTime().ToString("t", OP.CurrentCultureInfo)}");
        }
        

        /// <summary>
        /// Helper method to get the name for the receptacleDetail object, using the receptacle session guid or id if there is no name
        /// </summary>
        /// <param name="receptacleDetail">Receptacle detail object</param>
        /// <param name="OP">Instance of the OpsProcessor</param>
        /// <param name="appendReferenceForBankDeposits">Appends the reference to bank deposits so that they can be readily identifiable.</param>
        /// <param name="appendServerBankInfo">Indicates if we need to append the server bank name after the login id to allow for distinguishing between
        /// groups of servers. Usually used if checking on all server banks.</param>
        /// <returns>ITranslatableString containing the receptacle name</returns>
        internal static ITranslatableString GetReceptacleName(  CGwReceptacleDetail receptacleDetail,
                                                                OpsProcessor OP,
                                                                bool appendReferenceForBankDeposits = true,
                                                                bool appendServerBankInfo = false)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetReceptacleName()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - receptacleDetail: {0}; OP; appendReferenceForBankDeposits: {1}; appendServerBankInfo: {2}", receptacleDetail?.mCmReceptacleDetailID, appendReferenceForBankDeposits, appendServerBankInfo); });

            if (receptacleDetail != null)
            {
                // Server banks have to be handled differently because they don't have a receptacle
                if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank)
                {
                    if (appendServerBankInfo)
                    {
                        return GetServerBankString(receptacleDetail, OP);
                    }
                    else
                    {
                        return new FixedString(receptacleDetail.mReference);
                    }
                }

                DbCmReceptacle receptacle = OP.DataStore.ReadCmReceptacleByID((int)OP.CurrentWsRvcId, new DbKey.CmReceptacleID(receptacleDetail.mReceptacleID));
                if (receptacle != null)
                {
                    if (appendReferenceForBankDeposits)
                    {
                        // The reference is appended only for bank bags that have a non-blank
                        // reference. Every other case falls through to the plain receptacle name.
                        if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.BankBag &&
                            !StringUtils.IsBlank(receptacleDetail.mReference))
                        {
                            return new FixedString(string.Concat(receptacle.Name.GetString(OP.CurrentLangId), " - ", receptacleDetail.mReference));
                        }
                    }

                    return receptacle.Name;
                }
            }

            // A null detail, or a receptacle id not found in this revenue center, gives an empty
            // string entry rather than null, so callers can always call GetString on the result.
            return new DbStringEntry();
        }

        /// <summary>
        /// This method gets the TranslatableString of the name of the transaction.  
        /// Primary choices: Account Name, Vendor Name, Reference, Amount.
        /// </summary>
        /// <param name="detail">The object detail</param>
        /// <param name="OP">The instance of the OpsProcessor</param>
        /// <returns>TranslatableString name</returns>
        internal static ITranslatableString GetTransactionName(CGwICMTransactionDetail detail,
            OpsProcessor OP)
        {
            ITranslatableString transactionName = null;

            // Get the name from the account object
            if (detail.mAccountId != 0)
            {
                DbCmAccount account = OP.DataStore.ReadCmAccountById((int)OP.CurrentWsRvcId, new DbKey.CmAccountID(detail.mAccountId));
                if (account != null)
                {
                    transactionName = account.Name;
                }
            }

            // Get the name from the vendor object
            if (transactionName == null &&
                detail.mVendorId != 0)
            {
                DbCmVendor vendor = OP.DataStore.ReadCmVendorById((int)OP.CurrentWsRvcId, new DbKey.CmVendorID(detail.mVendorId));
                if (vendor != null)
                {
                    transactionName = vendor.Name;
                }
            }

            // If reference is present, assign to the transaction name.  If not,
            // use the amount as the transactionName.
            if (!StringUtils.IsBlank(detail.mReference))
            {
                transactionName = new FixedString(detail.mReference);
            }

            if (transactionName == null)
            {
                transactionName = new FixedString(OP.CurrencyToString(detail.mAmount));
            }

            return transactionName;
        }

        /// <summary>
        /// This method prints a count sheet chit
        /// </summary>
        /// <param name="countSheet">Count sheet calculation detail</param>
        /// <param name="receptacleDtl">Receptacle detail</param>
        /// <param name="receptacleName">Receptacle name</param>
        /// <param name="reference">Transaction reference</param>
        /// <param name="OP">Instance of OpsProcessor</param>
        internal static void PrintCountSheetChit(IntegratedCashManagement.CountSheet countSheet, CGwReceptacleDetail receptacleDtl, ITranslatableString receptacleName,
                                                 string reference, OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.PrintCountSheetChit()"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - countSheet: {0}; receptacleDtl: {1}; receptacleName: {2}; reference: {3}; OP", countSheet, receptacleDtl, receptacleName, reference); });

            // The blind-totals flag is passed through so the chit respects a blind count and does
            // not reveal expected figures.
            CountTotal countTotal = new CountTotal(countSheet.Counted,
                             countSheet.Expected,
                             countSheet.Variance,
                             countSheet.ShowBlindTotals,
                             countSheet.GetSelectedReasonTranslatableString());

            CountSheetChitData chitData = new CountSheetChitData(receptacleDtl.mSessionID.ToString(), OP.EmplSession.Employee, countSheet.Title, countTotal);

            ECMHeaderData header = new ECMHeaderData();
            header.SessionID = receptacleDtl.mSessionID;
            header.ReceptacleName = receptacleName;
            header.Employee = OP.EmplSession.Employee;
            header.Reference = reference;
            // The print time is the local wall clock, unlike the UTC times kept on receptacle
            // details.
            header.LocalPrintTime = DateTime.Now;

            // Totals pages are left out here because class totals are printed from the item list
            // below. Copying them in as groups would print the totals twice.
            List<IntegratedCashManagement.Page> pages = countSheet.Pages.Where(p => !(p is IntegratedCashManagement.TotalsPage)).ToList();
            List<DbCmItem> cmItems = null;
            ReceptacleHelper.GetAvailableCmClasses(countSheet.OP, false, false, out cmItems, null, EErrorIds.NoClasses);
            List<IntegratedCashManagement.Item> items = countSheet.Items.Values.ToList();
            List<IntegratedCashManagement.Item> classTotals = new List<IntegratedCashManagement.Item>();
            List<IntegratedCashManagement.IGroup> groups = new List<IntegratedCashManagement.IGroup>();
            List<IntegratedCashManagement.IGroup> printGroups = new List<IntegratedCashManagement.IGroup>();

            foreach (IntegratedCashManagement.Page page in pages)
            {
                groups.AddRange(page.Groups.ToList());
            }

            // The order of cmItems sets the print order of both groups and class totals. A group
            // or item whose class is not in this list never reaches the chit.
            foreach (DbCmItem tempItem in cmItems)
            {
                foreach (IntegratedCashManagement.IGroup tempGroup in groups.Where(i => i.ItemID == tempItem.CmItemID))
                {
                    printGroups.Add(tempGroup);
                }

                // Only the first item matching this class is taken, so each class adds at most one
                // class total.
                int index = items.FindIndex(i => i.DbItem == tempItem);
                if (index >= 0)
                {
                    classTotals.Add(items[index]);
                }
            }

            // All groups go onto a single chit page, whatever number of pages the count sheet had.
            CountSheetPage countSheetPage = new CountSheetPage(null, 0M);
            foreach (IntegratedCashManagement.IGroup tempGroup in printGroups)
            {
                DbCmItem item = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, tempGroup.ItemID);

                // Denominated groups print one line per denomination with its count and total.
                // Non-denominated groups print one line per reference number with its amount.
                // Groups of any other type are skipped.
                if (tempGroup is IntegratedCashManagement.DenominatedGroup)
                {
                    CountSheetGroup countSheetGroup = new CountSheetGroup(tempGroup.Name, tempGroup.Total, true, item);
                    GetCurrencyDetailsFromClass(OP, item, out countSheetGroup.CurrencyDecimalPlaces, out countSheetGroup.CurrencySymbol, out countSheetGroup.CurrencyTrailingSymbol, out countSheetGroup.CurrencyUseThousandsChar);
                    foreach (IntegratedCashManagement.DenominatedEntry entry in tempGroup.Entries)
                    {
                        UnitTotal unitTotal = new UnitTotal(entry.Denomination, entry.Count, entry.Total);
                        
                        countSheetGroup.UnitTotals.Add(unitTotal);
                    }

                    countSheetPage.Groups.Add(countSheetGroup);
                }
                else if (tempGroup is IntegratedCashManagement.NonDenominatedGroup)
                {
                    CountSheetGroup countSheetGroup = new CountSheetGroup(tempGroup.Name, tempGroup.Total, false, item);
                    GetCurrencyDetailsFromClass(OP, item, out countSheetGroup.CurrencyDecimalPlaces, out countSheetGroup.CurrencySymbol, out countSheetGroup.CurrencyTrailingSymbol, out countSheetGroup.CurrencyUseThousandsChar);

                    foreach (IntegratedCashManagement.NonDenominatedEntry entry in tempGroup.Entries)
                    {
                        UnitTotal unitTotal = new UnitTotal(entry.ReferenceNbr, entry.Amount);
                        countSheetGroup.UnitTotals.Add(unitTotal);
                    }

                    countSheetPage.Groups.Add(countSheetGroup);
                }
            }

            chitData.Pages.Add(countSheetPage);

            foreach (IntegratedCashManagement.Item tempTotal in classTotals)
            {
                // The second amount is always passed as zero. Counted, expected and variance come
                // from the item itself.
                ClassTotal classTotal = new ClassTotal(tempTotal.Name, 0.0M, tempTotal.Counted, tempTotal.Expected, tempTotal.Variance, new FixedString(tempTotal.ReasonName));
                GetCurrencyDetailsFromClass(OP, tempTotal.DbItem, out classTotal.CurrencyDecimalPlaces, out classTotal.CurrencySymbol, out classTotal.CurrencyTrailingSymbol, out classTotal.CurrencyUseThousandsChar);
                chitData.ClassTotals.Add(classTotal);
            }

            CountSheetChitPrinting.Print(OP.CheckSession, header, chitData);
        }

        /// <summary>
        /// Helper method to create a new transaction detail object and initialize it.
        /// </summary>
        /// <param name="countReq">Count details</param>
        /// <param name="receptacleDetail">Receptacle details</param>
        /// <param name="transType">Transaction type</param>
        /// <param name="OP">Instance of OpsProcessor</param>
        /// <returns></returns>
        internal static CGwICMTransactionDetail GetNewTransactionDetail(CGwICMCountReq countReq, CGwReceptacleDetail receptacleDetail,
                                                                    CMTransactionType transType, OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => { return string.Format("ReceptacleHelper.GetNewTransactionDetail(CGwICMCountReq countReq, CGwReceptacleDetail receptacleDetail, CMTransactionType transType, OpsProcessor OP)"); });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - countReq; receptacleDetail: {0}; transType: {1}; OP", receptacleDetail.mCmReceptacleDetailID, transType); });

            // The base overload fills the common fields first. The count request's reason and
            // reference are set afterwards, so they override any values the base overload assigned
            // to those fields.
            CGwICMTransactionDetail transactionDetail = GetNewTransactionDetail(receptacleDetail, transType, OP);

            transactionDetail.mReasonId = countReq.mReasonID;
            transactionDetail.mReasonName = countReq.mReasonName;
            transactionDetail.mReference = countReq.mReference;

            return transactionDetail;
        }

        #endregion
    }
}
