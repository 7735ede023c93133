/*
 * Finds, selects and reads a guest check for pickup, then prepares the check session for the check
 * it picked up. The selection helpers build CheckSummaryData entries from check totals or check
 * summaries and run an OpsCheckRequest for list selection, sometimes followed by a confirmation
 * request. They return Next or Previous for paging and Cancelled when the user backs out. Reading
 * goes through ReadCheckWithOverrides, which calls the peer check repository in a loop and uses
 * ProcessAuthorizations to ask for authorization on each ownership or open-on-system conflict,
 * recording what was granted in one ReadCheckPermissions object reused on the next read. After a
 * read, InitializeStateOnCheckPickup copies the granted overrides onto the guest check and
 * rebuilds discounts, sorting, training mode and serving period state, while each step is written
 * to the check sharing log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Operations;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using SimphonyUtilities.Common.CheckSharingLog;
using ITranslatableString = Elmetor.PosCore.Text.ITranslatableString;

namespace Elmetor.Ops.CommandHandlers
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////
	// Class PickUpCheckUtils
	//
	// Description: Utility functions for finding and picking up a check
	/////////////////////////////////////////////////////////////////////////////////////////////////////
	internal class PickUpCheckUtils
	{

		/// <summary>
		/// Get a filter for looking for checks
		/// </summary>
		/// <param name="OP">OpsProcessor</param>
		/// <param name="rvcId">Revenue center ID </param>
		/// <param name="includeCurrentEmployee">Stateful setting</param>
		/// <returns>CheckListFilter</returns>
		internal static CheckListFilter GetCheckFilter(OpsProcessor OP, int rvcId, bool includeCurrentEmployee)
		{
			// Each call builds a fresh filter; both not-current-employee flags are always set, and
			// the current-employee flag follows includeCurrentEmployee.
			CheckListFilter filter = new CheckListFilter();

			// Setup filter for currently available checks (checks that may be picked up on any workstation)
			filter.mNotCurrentEmployee = true;
			filter.mNotCurrentEmployeeAFChk = true;
			filter.mCurrentEmployee = includeCurrentEmployee;
			filter.mRevCtrDbId = rvcId;
			// Employee identity and the unassigned-checks setting are copied from the processor's
			// current filter, while the revenue center comes from rvcId.
			filter.mEmployeeDbId = OP.Filter.mEmployeeDbId;
			filter.mEmployeeObjNum = OP.Filter.mEmployeeObjNum;

			filter.mUnassignedChecksAllowed = OP.Filter.mUnassignedChecksAllowed;
			return filter;
		}


        /// <summary>
        /// Returns true without prompting when alwaysConfirm is false and the revenue center
        /// parameters turn off pickup confirmation; otherwise shows a confirmation request for
        /// selectedCheck and returns what RunRequest returns, so false means the check was not
        /// confirmed.
        /// </summary>
        public static bool ConfirmCheckIfNecessary(OpsProcessor op, OpsText.ETitlesIds title, bool alwaysConfirm, CheckSummaryData selectedCheck)
		{
			if (!alwaysConfirm && (op.CheckSession.RvcParm.Confirm.NoConfirmPickupChk))
			{
				return true;
			}
            OpsCheckConfirmationRequest confReq = new OpsCheckConfirmationRequest(title, op.Text, selectedCheck);

			// chek for possibility of running in Simphony, actionable return values
			return op.RunRequest(confReq);
		}

        /// <summary>
        /// Picks one check from check totals: an empty list yields a CHK_LST_EMPTY error result, a
        /// single check is only confirmed rather than listed, and two or more go to a selection
        /// list. On Success, checkSummary and ownerWsId are set; on any other result they keep the
        /// caller's values.
        /// </summary>
        public static CommandResult SelectCheck(CommandHandlerBase commandHandler, OpsText.ETitlesIds title, bool alwaysConfirm, ref CGwCheckSummary checkSummary, ref int ownerWsId, List<CGwCheckTotal> vCheckTotals)
		{
			if (vCheckTotals.Count == 0)
			{
                return new CommandResult(OpsText.EErrorIds.CHK_LST_EMPTY);
			}
			else if (vCheckTotals.Count == 1)
			{
				CGwCheckTotal checkTotal = vCheckTotals[0];
                // Summary data is built against this workstation's ID and tagged with the current
                // language, so the confirmation text matches the operator's language.
                CheckSummaryData selectedCheck = commandHandler.OP.GetCheckSummaryData(commandHandler.CS.UwsDef.WorkstationID.Value, checkTotal);
				selectedCheck.LangID = commandHandler.OP.CurrentLangId;
                if (!ConfirmCheckIfNecessary(commandHandler.OP, title, alwaysConfirm, selectedCheck))
				{
					return CommandResult.Cancelled;
				}
                checkSummary = selectedCheck.CheckSummary;
                // The owning workstation is the last workstation recorded on the total; for
                // example a total whose LastWorkstationID is 3 yields ownerWsId 3.
                ownerWsId = checkTotal.LastWorkstationID;
                return CommandResult.Success;
			}
            // Both paging flags are passed as false, so no paging buttons are offered for this
            // list.
            return DisplayListAndGetSelection(commandHandler, false, false, ref checkSummary, ref ownerWsId, vCheckTotals);
		}


		/// <summary>
		/// Runs the check list request driven by param, using the closed-check reprint task only
		/// when the initiating command is ReprintClosedCheck. Next and Previous tell the caller to
		/// move to another page and call again; Success copies the selected entry's summary and
		/// owning workstation into the ref parameters.
		/// </summary>
		public static CommandResult DisplayCheckList(ReadCheckParameters param, CommandHandlerBase commandHandler, ref CGwCheckSummary checkSummary, ref int ownerWsId)
		{
			OpsCheckRequest checkRequest = null;
			if(commandHandler.InitiatingCommand.Command == OpsCommandType.ReprintClosedCheck)
			{
				checkRequest = new OpsCheckRequest(commandHandler.OP.OpsContext, CLosedCheckTask.REPRINT);
			}
			else
			{
				checkRequest = new OpsCheckRequest(commandHandler.OP.OpsContext);
			}
			// The read parameters are assigned first and the request is then initialized through
			// the ICommandProcessor interface, before it is run.
			checkRequest.ReadCheckParams = param;
			((ICommandProcessor)checkRequest).Initialize();
			// chek for possibility of running in Simphony, actionable return values
			if (!commandHandler.OP.RunRequest(checkRequest))
			{
				return CommandResult.Cancelled;
			}
			// A null selection counts as a cancel, and it is tested after paging, so a page
			// request that has no selected check still pages.
			if (checkRequest.NextPage)
			{
				return CommandResult.Next;
			}
			if (checkRequest.PrevPage)
			{
				return CommandResult.Previous;
			}
			if (checkRequest.SelectedCheck == null)
			{
				return CommandResult.Cancelled;
			}
			checkSummary = checkRequest.SelectedCheck.CheckSummary;
			ownerWsId = checkRequest.SelectedCheck.OwnerWorkstationId;
			return CommandResult.Success;
		}

        /// <summary>
        /// Shows a selection list built from every entry of vCheckTotals, in list order, with
        /// paging buttons as requested. Returns Cancelled when the request run fails, Next or
        /// Previous for paging, and otherwise copies the selected check's summary and owning
        /// workstation into the ref parameters.
        /// </summary>
        public static CommandResult DisplayListAndGetSelection(CommandHandlerBase commandHandler, bool showNextButton, bool showPreviousButton, ref CGwCheckSummary checkSummary, ref int ownerWsId, List<CGwCheckTotal> vCheckTotals)
		{

            OpsCheckRequest checkRequest = new OpsCheckRequest(commandHandler.OP.Text);

			// Populate list of CheckSummaries for Check Request
            checkRequest.CheckList = new List<CheckSummaryData>();

            // The autofire flag comes from the revenue center parameters of the command handler's
            // check session.
            checkRequest.IsRVCAutofireEnabled = commandHandler.CS.RvcParm.Autofire.EnableAutofire;

			for (int i = 0; i < vCheckTotals.Count; i++)
			{
				CheckSummaryData csd = commandHandler.OP.GetCheckSummaryData(commandHandler.CS.UwsDef.WorkstationID.Value, vCheckTotals[i]);

				// Add to list of CheckSummaries
				checkRequest.CheckList.Add(csd);
			}
            checkRequest.ShowNextButton = showNextButton;
            checkRequest.ShowPrevButton = showPreviousButton;

			// chek for possibility of running in Simphony, actionable return values
            if (!commandHandler.OP.RunRequest(checkRequest))
			{
				return CommandResult.Cancelled;
			}
			if (checkRequest.NextPage)
			{
				return CommandResult.Next;
			}
			if (checkRequest.PrevPage)
			{
				return CommandResult.Previous;
			}
			checkSummary = checkRequest.SelectedCheck.CheckSummary;
			ownerWsId = checkRequest.SelectedCheck.OwnerWorkstationId;
			return CommandResult.Success;
		}

        /// <summary>
        /// Same selection rules as the check-total overload but for check summaries: a single check
        /// uses the processor's workstation definition and yields no owner workstation, and two or
        /// more go through RunRequestAndCheckUserResponse, which sorts by check number and confirms
        /// the chosen check.
        /// </summary>
        public static CommandResult SelectCheck(CommandHandlerBase commandHandler, OpsText.ETitlesIds title, bool alwaysConfirm, ref CGwCheckSummary checkSummary, List<CGwCheckSummary> vCheckTotals)
		{
			if (vCheckTotals.Count == 0)
			{
                return new CommandResult(OpsText.EErrorIds.CHK_LST_EMPTY);
			}
			else if (vCheckTotals.Count == 1)
			{
				CGwCheckSummary checkTotal = vCheckTotals[0];
                CheckSummaryData selectedCheck = commandHandler.OP.GetCheckSummaryData(commandHandler.OP.UwsDef.WorkstationID.Value, checkTotal);
				selectedCheck.LangID = commandHandler.OP.CurrentLangId;
				if (!ConfirmCheckIfNecessary(commandHandler.OP, title, alwaysConfirm, selectedCheck))
				{
					return CommandResult.Cancelled;
				}
				checkSummary = selectedCheck.CheckSummary;
				return CommandResult.Success;
			}
            return RunRequestAndCheckUserResponse(commandHandler.OP, ref checkSummary, vCheckTotals, title);
		}

        /// <summary>
        /// Reads the check with the given GUID string, claiming ownership only when pickup is true.
        /// The out flags start false and come back true for each open-on-system or
        /// offline-workstation override granted during the read, ready to pass to
        /// InitializeStateOnCheckPickup. The logger is created here and handed back to the caller.
        /// </summary>
        internal static CommandResult GetCheckFromDatabase(CommandHandlerBase handler, string guid, out CGwCheck check, out bool overrideOpenOnSystem, out bool overrideOwnedByOfflineUws, out CLogger logger, bool pickup)
        {
            OpsProcessor OP = handler.OP;
            logger = new CLogger("Reading Check from DB");
            check = null;
            overrideOpenOnSystem = false;
            overrideOwnedByOfflineUws = false;
            var parameters = new ReadPickupCheckParameters();
            parameters.CheckGuid = guid;
            parameters.ClaimOwnership = pickup;
            return PickUpCheckUtils.ReadCheck(handler, parameters, ref check, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws);
        }

        /// <summary>
        /// Reads a check owned by this workstation, in the workstation's current revenue center,
        /// through the repository's ReadOwnCheck with an offline manager that lets the user cancel.
        /// The owner workstation ID that the repository writes back stays in a local and is not
        /// returned.
        /// </summary>
        internal static CommandResult GetOwnCheckFromDatabase(CommandHandlerBase handler, CGwDruid guid, out CGwCheck check, out CLogger logger)
        {
            OpsProcessor OP = handler.OP;
            logger = new CLogger("Reading own check from DB");
            check = null;

            long ownerWsId = 0;

            ChkReadOfflineMgr offlineMgr = new ChkReadOfflineMgr(new AppOfflineInfo(OP) { AppCanCancel = true }, OP, handler);

            return new CommandResult(P2PCheckInfoRepository.Instance.ReadOwnCheck(offlineMgr, guid,
                                                             OP.UwsDef.WorkstationID,
                                                             OP.CurrentWsRvcId, true,
                                                             out check,
                                                             ref ownerWsId));
        }

        /// <summary>
        /// Prepares the check session after a check has been read and returns result unchanged
        /// unless the check is locked. Each override flag is copied onto the guest check only when
        /// true, so a value already true on the check is never cleared here.
        /// </summary>
        internal static CommandResult InitializeStateOnCheckPickup(CommandHandlerBase handler, bool employeeInTraining, CommandResult result,
                                                                                                    bool overrideOpenOnSystem,
                                                                                                    bool overrideOwnedByOfflineUws)
        {
            OpsProcessor OP = handler.OP;
            CheckSession session = OP.CheckSession;

            if (overrideOpenOnSystem)
            {
                session.GuestCheck.OpnOnSysOverride = true;
            }

            if (overrideOwnedByOfflineUws)
            {
                session.GuestCheck.ChkOwnerOverride = true;
            }

            // Initialize info in handler on newly read check
            MenuItemOrderer.UpdateDetailState(handler);

            // Update values in check (not CheckDetailSummary which is same) from node
            session.UpdateCurrentItemAfterPickup();

            //After pickup we need to reset any queueed auto discounts.  Avoids no check number error.
            session.GuestCheck.PendingAutoDiscount = 0.0M;

            // Re-calc automatic discounts - suppress totals calc below if discount calc will do this
            if (session.ReapplyAutomaticDiscounts(OP))
            {
                // Totals are calculated here only when reapplying automatic discounts returns
                // true.
                session.CalculateTotals();
            }

            // The sort and total flags are set before the sorted detail is rebuilt and sorted, and
            // automatic discounts stay enabled for later entries.
            OP.CheckSession.SetFlagsToSortDetailAndCalcTotals();
            OP.CheckSession.AddAutomaticDiscounts = true;
            session.InitSortedDetail();
            session.SortCheckDetail();

            // The training mode state comes from the check after a new check is marked for
            // training below.
            if (session.GuestCheck.TmsNewChk && employeeInTraining)
            {
                // Set training flag only for new checks
                session.GuestCheck.Training = true;
            }
            // Transaction training mode always mirrors the check's flag, so a check that is not
            // new keeps the training state it was saved with, whatever the current employee's
            // mode.
            session.TransState.TrainingModeActive = session.GuestCheck.Training;

            if (session.GuestCheck.TmsNewChk)
            {
                // The new-check marker moves from the guest check to the session flag, so it is
                // cleared on the check and only TF_NEW_TMS_CHK carries it on.
                session.TF_NEW_TMS_CHK = true;
                session.GuestCheck.TmsNewChk = false;
            }

            // Ops Guide issue 3995 says once a check is locked it cannot be unlocked...
            if (session.GuestCheck.ChkLocked)
            {
                // The locked test comes after the session updates above, so a locked check returns
                // the deny error with that state already applied and skips the serving period, PCD
                // and transaction-state steps.
                return new CommandResult(OpsText.EErrorIds.LOCKED_CHK_DENY_ACTION);
            }

            // Update current menu if previus serving period differs from last. If the current 
            // SP of check is not equal to last SP, then an automatic SP change was made. Do not
            // overwrite this change by the last SP from the check. See issue 20320.
            if (session.GuestCheck.CheckServingPeriodID.Valid)
            {
                // The serving period is looked up in the session's revenue center; when no record
                // is found, the current serving period and menu levels stay as they are.
                DbServingPeriod dbServingPeriod = handler.DS.ReadServingPeriodByID((int)session.RvcConfig.RevCtrID,
                                                                                                        session.GuestCheck.CheckServingPeriodID);
                if (dbServingPeriod != null)
                {
                    session.CurrentServingPeriod.Set(dbServingPeriod);
                    session.SetMenuLevelsFromCurrentServingPeriod();
                }
            }

            session.UpdatePCD(false);
            // The handler is set to start a new line, and the incoming result is returned as
            // given, so the caller's result passes straight through.
            handler.TransState = CommandHandlerBase.ETransState.NewLineInit;
            return result;
        }

        /// <summary>
        /// Reads a check with overrides using the handler's processor and its check session's guest
        /// check, which is the check authorizations are journaled against.
        /// </summary>
        public static CommandResult ReadCheck(CommandHandlerBase commandHandler, ReadPickupCheckParameters parameters, ref CGwCheck check, ref bool overrideOpenOnSystem, ref bool overrideOwnedByOfflineUws)
        {
            return ReadCheckWithOverrides(commandHandler.OP, commandHandler, commandHandler.CS.GuestCheck, parameters, ref check, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws);
        }

        /// <summary>
        /// Journals an authorization for guestCheck using the text of the given confirmation id,
        /// passing the signed-in employee in both employee positions, then writes the translated
        /// prompt the journal returns to the check sharing log.
        /// </summary>
        public static void LogAuth(OpsProcessor OP, GuestCheck guestCheck, OpsText.EConfirmIds id)
        {
            Elmetor.PosCore.Text.TransTextString ttsString = new Elmetor.PosCore.Text.TransTextString(id, OP.Text);

            string strTranslatedPrompt;

            OP.Journal.LogAuthorizationType(guestCheck, OP.EmplSession.Employee, ttsString, ttsString.ToString(), OP.EmplSession.Employee, out strTranslatedPrompt);
            CSLog.AddMultiLine(String.Format("Authorization received\n\r{0}", strTranslatedPrompt));
        }

        /// <summary>
        /// Adds one line to the check sharing log.
        /// </summary>
        public static void AddToCSLog(string s)
        {
            CSLog.Add(s);
        }

        /// <summary>
        /// Looks up a workstation's display name through the check sharing log.
        /// </summary>
        public static string GetWsName(long wsid)
        {
            return CSLog.GetWsName(wsid);
        }

        /// <summary>
        /// Reads a check for pickup, looping until the repository returns a result that needs no
        /// further authorization. Each pass calls ReadCheck with the same permissions object; when
        /// ProcessAuthorizations authorizes every queued conflict it returns true and the check is
        /// read again. For example, an open-on-system result that is authorized sets
        /// mOkToOverrideOpenOnSystem, and the next read is made with that permission. Declined
        /// prompts, agreeing to go to the owning workstation and exceptions all end as Cancelled.
        /// </summary>
        public static CommandResult ReadCheckWithOverrides(OpsProcessor OP, CommandHandlerBase CH, GuestCheck guestCheck, ReadPickupCheckParameters parameters, ref CGwCheck check, ref bool overrideOpenOnSystem, ref bool overrideOwnedByOfflineUws)
        {
            PosCoreResult pcr = PosCoreResult.NoMessage;
            
            try
            {
                // Workstation and revenue center are written into the caller's parameters on every
                // call, replacing any values already there.
                parameters.WorkstationId = OP.UwsDef.WorkstationID;
                parameters.RvcDbId = OP.CurrentWsRvcId;

                ChkReadOfflineMgr offlineMgr = new ChkReadOfflineMgr(new AppOfflineInfo(OP) { AppCanCancel = true }, OP, CH);
                
                pcr = PosCoreResult.Success;

                // One permissions object lives across all passes, so overrides granted on earlier
                // passes stay in force for later reads.
                ReadCheckPermissions permission = new ReadCheckPermissions();

                // The repository writes the owning workstation into ownerWsId, which feeds the
                // prompts, the log lines and the go-to-workstation message.
                long ownerWsId = 0;
                bool recheck;
                PosCoreResult unhandledPcr;
                while (true)
                {
                    pcr = P2PCheckInfoRepository.Instance.ReadCheck(offlineMgr, parameters, permission, out check, ref ownerWsId);

                    recheck = false;

                    // Reset to success on each pass; ProcessAuthorizations replaces it with the
                    // first result it does not handle, which after a successful read is that
                    // success result itself.
                    unhandledPcr = new PosCoreResult(PosCoreText.EPosCoreResultIds.SUCCESS);

                    if (!PickUpCheckUtils.ProcessAuthorizations(pcr, OP, guestCheck, parameters, permission, ownerWsId, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws, ref recheck, ref unhandledPcr))
                    {
                        break;
                    }
                    AddToCSLog("Picking up check after authorizations");
                }

                // recheck is set only when ProcessAuthorizations stopped on a result it does not
                // handle, so false here means a prompt was declined, the user agreed to go to the
                // owning workstation, or an exception was caught.
                if (!recheck)
                {
                    AddToCSLog("User abandoned pick up check");
                    return CommandResult.Cancelled;
                }

                // From here pcr is that unhandled result; a success result skips the failure
                // branches and is returned at the end.
                pcr = unhandledPcr;

                //Check for failures 

                if(!pcr.IsSuccess)
                {
                    // These two cases show which workstation to go to and return Cancelled; the
                    // other known failures below are only logged and then returned as the
                    // CommandResult built from pcr.
                    if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_GOTO_OWNING_WS)
                    {
                        AddToCSLog(string.Format("User directed to go to owning WS {0}", GetWsName(ownerWsId)));
                        // Passing false selects the opened-on-station prompt, and the next branch
                        // passes true for the activated-at-station prompt.
                        TellUserToGoToOwningWorkstation(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId), false);
                        return CommandResult.Cancelled;
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_OPEN_GOTO_OWNING_WS)
                    {
                        AddToCSLog(string.Format("Check open. User directed to go to owning WS {0}", GetWsName(ownerWsId)));
                        TellUserToGoToOwningWorkstation(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId), true);
                        return CommandResult.Cancelled;
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CAPS_RECONCILIATION_ACTIVE)
                    {
                        AddToCSLog("Check cannot be picked up as CAPS reconcilliation is active - try again later");
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_NOT_FOUND)
                    {
                        AddToCSLog("Check not found");
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_CLOSED)
                    {
                        AddToCSLog("Check closed by other workstation");
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_CLOSED)
                    {
                        AddToCSLog("Check has been closed");
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_REFERENCE_SEARCH_MULTIPLE_CHECKS_MATCH_GUID)
                    {
                        AddToCSLog("Multiple unique checks found");
                    }
                    else
                    {
                        // Results not listed above are written both to the always-on log and to
                        // the check sharing log.
                        string msg = string.Format("ReadCheckWithOverrides unknown error {0} {1}", pcr.Id, pcr);
                        OpsLogger.LogAlways(msg);
                        AddToCSLog(msg);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtils.LogAlways("ReadCheckWithOverrides exception", e);
                return CommandResult.Cancelled;
            }

            // An exception ends the pickup as cancelled, so pcr is returned only when the read
            // completed without one.
            return new CommandResult(pcr);
        }

        /// <summary>
        /// Works through the queued results in parameters.mErrorList, oldest first, asking for
        /// authorization for each known conflict. Returns true only when every queued result was
        /// authorized or the user declined to move to the owning workstation, which tells the
        /// caller to read again. Returns false when a prompt is declined, the user agrees to move,
        /// an exception is thrown, or a result is not one of the five handled ids; only that last
        /// case sets unhandled and unhandledPcr.
        /// </summary>
        public static bool ProcessAuthorizations(PosCoreResult pcr, OpsProcessor OP, GuestCheck guestCheck, ReadPickupCheckParameters parameters, ReadCheckPermissions rcp, long ownerWsId, ref bool overrideOpenOnSystem, ref bool overrideOwnedByOfflineUws, ref bool unhandled, ref PosCoreResult unhandledPcr)
        {
            try
            {
                // Process error returns by asking for permission to continue
                if (parameters.mErrorList.Count == 0)
                {
                    // Initialize error list to pcr if it is not set
                    parameters.mErrorList.Add(pcr);
                }

                // When the read queued nothing, pcr itself is queued first, so a single read
                // result is always processed; when results are already queued, pcr is not added
                // and only the queued ones are handled.
                while (parameters.mErrorList.Count > 0)
                {
                    // Each result is removed before it is handled, so a result that has been
                    // authorized is not asked about again on a later call.
                    pcr = parameters.mErrorList[0];
                    parameters.mErrorList.RemoveAt(0);

                    if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_OWNED_BY_OFFLINE_WS)
                    {
                        AddToCSLog(string.Format("Requesting authorization to override offline WS {0}", GetWsName(ownerWsId)));

                        if (OverrideOwnedByOfflineWorkstation(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId)))
                        {
                            PickUpCheckUtils.LogAuth(OP, guestCheck, OpsText.EConfirmIds.OVERRIDE_ON_OFFLINE_WS);
                            // The permission flag is for the next read and the ref flag for the
                            // caller, which later marks the guest check with it.
                            rcp.mOkToOverrideOfflineWS = overrideOwnedByOfflineUws = true;
                        }
                        else
                        {
                            AddToCSLog(string.Format("No authorization to override offline WS {0}", GetWsName(ownerWsId)));
                            return false;
                        }
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_OPEN_ON_SYSTEM)
                    {
                        AddToCSLog(string.Format("Requesting authorization to override open on system on WS {0}", GetWsName(ownerWsId)));

                        if (OverrideOpenOnSystem(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId)))
                        {
                            PickUpCheckUtils.LogAuth(OP, guestCheck, OpsText.EConfirmIds.OVERRIDE_CHK_OPENED_ON_SYS);
                            rcp.mOkToOverrideOpenOnSystem = overrideOpenOnSystem = true;
                        }
                        else
                        {
                            AddToCSLog(string.Format("No authorization to override override open on system on WS {0}", GetWsName(ownerWsId)));
                            return false;
                        }
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_OWNED_BY_INACCESSIBLE_WS)
                    {
                        AddToCSLog(string.Format("Requesting authorization to pickup from inacessible WS {0}", GetWsName(ownerWsId)));

                        if (GetPermissionToPickupFromInacessibleWorkstation(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId)))
                        {
                            PickUpCheckUtils.LogAuth(OP, guestCheck, OpsText.EConfirmIds.OVERRIDE_CHK_ACTIVATED_ON_WS);
                            // Inaccessible-workstation and peer pickups set only permission flags;
                            // no ref flag reports them to the caller.
                            rcp.mOkToOverrideInaccessibleWS = true;
                        }
                        else
                        {
                            AddToCSLog(string.Format("No authorization to pickup from inacessible WS {0}", GetWsName(ownerWsId)));
                            return false;
                        }
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_OPENED_ON_ANOTHER_PEER_WS)
                    {
                        AddToCSLog(string.Format("Requesting authorization to pickup from peer WS {0}", GetWsName(ownerWsId)));

                        if (GetPermissionToPickupFromPeer(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId)))
                        {
                            PickUpCheckUtils.LogAuth(OP, guestCheck, OpsText.EConfirmIds.OVERRIDE_CHK_OPND_ON_PEER_WS);
                            rcp.mOkToPickupFromPeer = true;
                        }
                        else
                        {
                            AddToCSLog(string.Format("No authorization to pickup from peer WS {0}", GetWsName(ownerWsId)));
                            return false;
                        }
                    }
                    else if (pcr.Id == PosCoreText.EPosCoreResultIds.CHK_IS_OWNED_BY_REMOTE_WS)
                    {
                        AddToCSLog(string.Format("Asking user to go to owning WS {0}", GetWsName(ownerWsId)));
                        // Agreeing returns false without setting unhandled, so the caller logs the
                        // pickup as abandoned and returns Cancelled.
                        if (AskUserToGoToOwningWorkstation(OP, new Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)ownerWsId)))
                        {
                            AddToCSLog(string.Format("User agreed to go to owning WS {0}", GetWsName(ownerWsId)));
                            // Go to the owning workstation and pick the check up from there
                            return false;
                        }
                        else
                        {
                            // Refusing records that the user was already asked, and processing
                            // goes on with the next queued result instead of stopping.
                            AddToCSLog(string.Format("User refused to go to owning WS {0}", GetWsName(ownerWsId)));
                            // User refused to go to other workstation
                            rcp.mUserPromptedToGoToOtherWs = true;
                        }
                    }
                    else
                    {
                        // Any other id, success included, ends processing and is handed back as
                        // the result the caller must act on.
                        unhandled = true;
                        unhandledPcr = pcr;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtils.LogAlways("ProcessAuthorizations exception", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Authorizes overriding a check open on the system at ownerWsId in three steps: a yes/no
        /// question naming the workstation as name(id), a check of the employee's transaction
        /// privilege with its authorization reason, and a final confirmation. The first failing
        /// step returns false and no later prompt is shown.
        /// </summary>
        private static bool OverrideOpenOnSystem(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID ownerWsId)
        {
            // The workstation ID is cast to int and then to long to look up its stored name.
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)ownerWsId);
            if (!OP.AskQuestion(OpsText.EPromptsIds.DO_YOU_WANT_OVERRIDE_ON_CHK_OPEND, string.Format("{0}({1})", wsName, ownerWsId)))
            {
                return false;
            }


            if (!OP.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.OVERRIDE_ON_CHECK_OPND_ON_SYS, OpsText.EAuthorizationIds.AUTHORIZED_CHK_LOCKED_BY_AOPEN))
            {
                return false;
            }

            if (!OP.AskQuestion(OpsText.EConfirmIds.OVERRIDE_CHK_OPENED_ON_SYS))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same three-step pattern for a check owned by an offline workstation, using the
        /// offline-workstation privilege, reason and prompts.
        /// </summary>
        private static bool OverrideOwnedByOfflineWorkstation(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID otherWorkstationId)
        {
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)otherWorkstationId);
            if (!OP.AskQuestion(OpsText.EPromptsIds.DO_YOU_WANT_OVERRIDE_CHK_OWNED_OFFLINE_WS, string.Format("{0}({1})", wsName, otherWorkstationId)))
            {
                return false;
            }

            if (!OP.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.OVERRIDE_ON_OFFLINE_WS, OpsText.EAuthorizationIds.AUTHORIZED_CHANGE_CHK_OWD_BY_OFFLINE_WS))
            {
                return false;
            }

            if (!OP.AskQuestion(OpsText.EConfirmIds.OVERRIDE_ON_OFFLINE_WS))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same three-step pattern for a check activated on a workstation that cannot be reached,
        /// with its own privilege and prompts.
        /// </summary>
        private static bool GetPermissionToPickupFromInacessibleWorkstation(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID otherWorkstationId)
        {
            // Get permission from the manager to pickup the check
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)otherWorkstationId);
            if (!OP.AskQuestion(OpsText.EPromptsIds.DO_YOU_WANT_OVERRIDE_ON_CHK_ACTIVATED_WS, string.Format("{0}({1})", wsName, otherWorkstationId)))
            {
                return false;
            }


            if (!OP.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.OVERRIDE_ON_CHECK_ACTIVATED_AT_WS, OpsText.EAuthorizationIds.AUTHORIZED_CHK_LOCKED_BY_ANOTHER_WS_LOCK))
            {
                return false;
            }

            if (!OP.AskQuestion(OpsText.EConfirmIds.OVERRIDE_CHK_ACTIVATED_ON_WS))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same three-step pattern for a check opened on another peer workstation, with the peer
        /// privilege and prompts.
        /// </summary>
        private static bool GetPermissionToPickupFromPeer(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID otherWorkstationId)
        {
            // Get permission from the manager to pickup the check
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)otherWorkstationId);
            if (!OP.AskQuestion(OpsText.EPromptsIds.DO_YOU_WANT_OVERRIDE_ON_CHK_OPND_ON_PEER_WS, string.Format("{0}({1})", wsName, otherWorkstationId)))
            {
                return false;
            }


            if (!OP.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.OVERRIDE_ON_CHECK_OPND_ON_PEER_WS, OpsText.EAuthorizationIds.AUTHORIZED_CHK_LOCKED_BY_ANOTHER_PEER_WS_LOCK))
            {
                return false;
            }

            if (!OP.AskQuestion(OpsText.EConfirmIds.OVERRIDE_CHK_OPND_ON_PEER_WS))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks one question about going to the owning remote workstation; true means the user
        /// agreed, and no privilege check is made.
        /// </summary>
        private static bool AskUserToGoToOwningWorkstation(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID otherWorkstationId)
        {
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)otherWorkstationId);
            if (!OP.AskQuestion(OpsText.EPromptsIds.DO_YOU_WANT_GOTO_REMOTE_WS, string.Format("{0}({1})", wsName, otherWorkstationId)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows an error naming the workstation as name(id); openOnSystem selects the
        /// activated-at-station text, otherwise the opened-on-station text is used.
        /// </summary>
        private static void TellUserToGoToOwningWorkstation(OpsProcessor OP, Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID otherWorkstationId, bool openOnSystem)
        {
            DbStringEntry wsName = PosCore.DataStore.DbRecords.DbWorkstation.GetWorkstationName(OP.DataStore, (long)(int)otherWorkstationId);
            OpsText.EPromptsIds ep = OpsText.EPromptsIds.YOU_MUST_GOTO_OPND_ON_STATION;
            if (openOnSystem)
            {
                ep = OpsText.EPromptsIds.YOU_MUST_GOTO_ACTIVATED_AT_STATION;
            }
            OP.ShowError(ep, string.Format("{0}({1})", wsName, otherWorkstationId));
        }

        /// <summary>
        /// Returns the employee ID used for TMS checks. When the revenue center's TMS operator ID
        /// is zero, the employee with the fixed number below is read; otherwise the configured
        /// operator is read in rvcId. If that record is not found, the result is a default
        /// EmployeeID.
        /// </summary>
        public static PosCore.DataStore.DbRecords.DbKey.EmployeeID GetTmsEmployee(PosCore.DataStore.DataStoreClient DS, PosCore.DataStore.DbRecords.DbKey.RevCtrID rvcId, PosCore.DataStore.DbRecords.DbRevenueCenterParameter RvcParm)
        {
            var employeeDbId = new PosCore.DataStore.DbRecords.DbKey.EmployeeID();

            if ((long)RvcParm.Tms.OperatorID == 0)
            {
                PosCore.DataStore.DbRecords.DbEmployee dbEmployee = DS.ReadEmployeeByNum(999999999);
                if (dbEmployee != null)
                {
                    employeeDbId = dbEmployee.EmployeeID;
                }
            }
            else
            {
                PosCore.DataStore.DbRecords.DbOperator dbOperator = DS.ReadOperatorByID((int)rvcId, RvcParm.Tms.OperatorID);

                if (dbOperator != null)
                {
                    employeeDbId = dbOperator.EmployeeID;
                }
            }
            return employeeDbId;
        }

        /// <summary>
        /// Converts each check summary into summary data for this workstation, in list order, and
        /// hands the new list to the overload below.
        /// </summary>
        internal static CommandResult RunRequestAndCheckUserResponse(OpsProcessor OP, ref CGwCheckSummary checkSummary, List<CGwCheckSummary> checkList, OpsText.ETitlesIds titleId)
        {
            List<CheckSummaryData> checkSumamries = new List<CheckSummaryData>();

            foreach (var newCheckSum in checkList)
            {
                checkSumamries.Add(OP.GetCheckSummaryData(OP.UwsDef.WorkstationID.Value, newCheckSum));
            }
            return RunRequestAndCheckUserResponse(OP, ref checkSummary, checkSumamries, titleId);
        }

        /// <summary>
        /// Shows the titled selection list, then confirms the chosen check, skipping the prompt
        /// when the revenue center's no-confirm setting is on. A failed run, no selection or a
        /// declined confirmation returns Cancelled and leaves checkSummary unchanged.
        /// </summary>
        internal static CommandResult RunRequestAndCheckUserResponse(OpsProcessor OP, ref CGwCheckSummary checkSummary, List<CheckSummaryData> checkList, OpsText.ETitlesIds titleId)
        {

            OpsCheckRequest checkRequest = new OpsCheckRequest(OP.Text);
            checkRequest.SetTitle(titleId);

            // Populate list of CheckSummaries for Check Request
            checkRequest.IsRVCAutofireEnabled = OP.CheckSession.RvcParm.Autofire.EnableAutofire;
            checkRequest.CheckList = checkList;
            // The list is sorted in place by ascending check number, so the list object passed in
            // is reordered too; for example check numbers 12, 3, 7 are shown as 3, 7, 12.
            checkRequest.CheckList.Sort((CheckSummaryData a1, CheckSummaryData a2) => a1.CheckNumber.CompareTo(a2.CheckNumber));

            // chek for possibility of running in Simphony, actionable return values
            if (!OP.RunRequest(checkRequest))
            {
                return CommandResult.Cancelled;
            }

            if (checkRequest.SelectedCheck == null)
            {
                return CommandResult.Cancelled;
            }

            if (!ConfirmCheckIfNecessary(OP, titleId, false, checkRequest.SelectedCheck))
            {
                return CommandResult.Cancelled;
            }

            checkSummary = checkRequest.SelectedCheck.CheckSummary;

            return CommandResult.Success;

        }
        #region 67442-CVV-GUID-MyCheck-Issue
        /// <summary>
        /// Returns true only for a non-empty string holding at least one character other than '0'
        /// or a space. For example null, an empty string and "0000 0000" give false, while "00a0"
        /// gives true; a dash also counts as such a character, so "0000-0000" gives true.
        /// </summary>
        public static bool GuidIsValid(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                if (guid.Any(x => x != '0' && x != ' '))
                {//this checks if guid is non-empty blank guid cannot have all 00000 in it or empty string
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
