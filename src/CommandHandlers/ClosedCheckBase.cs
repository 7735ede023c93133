/*
 * Shared machinery for command handlers that find a closed check and read it back for reopening,
 * voiding, reprinting, adjusting or listing. A subclass typically calls PreCheck first, which runs
 * the offline, clock-in, training-mode and privilege checks and then starts a new transaction. It
 * then calls one of the GetClosedCheck overloads, which take the check GUID from _checkGuid, from
 * the command's data, or by prompting through IdentifyCheck, and pass it to ClosedCheckSupport.
 * ClosedCheckPurpose picks which closed-check day limit the search uses. A failure after the check
 * was read resets the transaction state to NewTransInit.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using Elmetor.Ops.Communications;

namespace Elmetor.Ops.CommandHandlers
{
    internal abstract class ClosedCheckBase : CommandHandlerBase
    {
        #region Overrides
        protected override bool AllowedWithNoTransaction() { return true; }
        #endregion

        #region Pickup a Closed Check

        protected abstract bool CheckPrivilege();
        protected abstract ETitlesIds GetTitle();
        protected CLogger Logger;

        /// <summary>
        /// Order matters: the new transaction is begun only once every earlier test has passed, so
        /// a refusal leaves no transaction behind. A false CheckPrivilege gives Cancelled rather
        /// than an error.
        /// </summary>
        protected CommandResult PreCheck()
        {
            OP.OfflineState.DoNagMessage(this);

            CommandResult cmdResult = OP.OfflineState.IsNewOperationAllowed(this);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            // Kiosk Mode.  The clerk must be clocked in unless POST INTERRUPTIONS 
            // Entry is disabled
            cmdResult = LaborSupport.CheckClockedIn(OP);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            if (CS.TransState.TrainingModeActive)
            {
                //disable this feature in training mode
                return new CommandResult(EErrorIds.TRAINING_NOT_ALLOWED);
            }

            if (!CheckPrivilege())
            {
                return CommandResult.Cancelled;
            }

            cmdResult = CashManagementUtils.NewTransaction(OP);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            return CommandResult.Success;
        }

        protected virtual CommandResult GetClosedCheck()
        {
            return GetClosedCheck(0);
        }

        protected CommandResult GetClosedCheckFromList()
        {
            // Handheld terminals not running on the HANDHELD target platform get 11 checks per
            // page, and all others get 13.
            if (OP.IsHandheldTerminal && (SimphonyUtilities.CPCPlatform.SimphonyEnvironment.CPCPlatform.TargetPlatform != SimphonyUtilities.CPCPlatform.ETargetPlatform.HANDHELD))
                return GetClosedCheck(11);
            else
                return GetClosedCheck(13);
        }

        // if equal to zero it should return only one check at a time ...
        protected CommandResult GetClosedCheck(int checksPerPage)
        {
            // Logger is optional; when it is null the user-wait marks are skipped.
            if (Logger != null)
            {
                Logger.UserWait();
            }

            if (string.IsNullOrEmpty(_checkGuid)) //if Guid is not know, i.e. command entered from "keyboard" hence need to pick-up check number and hence GUID
            {
                int ownerWsId;
                CGwCheckSummary checkSummaryL;

                CommandResult cmdResult = IdentifyCheck(checksPerPage, out checkSummaryL, out ownerWsId);

                if (Logger != null)
                {
                    Logger.EndUserWait();
                }
                if (cmdResult.IsFailed)
                {
                    return cmdResult;
                }

                // The chosen GUID is cached in _checkGuid, so later calls on this handler skip the
                // prompt and reuse the same check.
                _checkGuid = checkSummaryL.mGuid.ToString();
            }

            return GetClosedCheck(_checkGuid, null);
        }

        protected CommandResult GetClosedCheckByGuid()
        {
            // The GUID must arrive as a string in the initiating command's data. Null or any other
            // type cancels without an error.
            if (InitiatingCommand.Data == null)
            {
                return CommandResult.Cancelled;
            }

            string guestCheckGuid = InitiatingCommand.Data as string;
            if (guestCheckGuid == null)
            {
                guestCheckGuid = string.Empty;
                return CommandResult.Cancelled;
            }

            return GetClosedCheck(guestCheckGuid, null);
        }

        protected CommandResult GetClosedCheck(string guid, GuestCheck checkHeader)
        {
            ClosedCheckSupport ccSupport =
                new ClosedCheckSupport(OP, this);

            // Passing false reads the check, while PickupClosedCheck passes true. Both methods
            // reset TransState to NewTransInit only when the failure came after the check had been
            // read.
            CommandResult cmdResult =
                ccSupport.GetClosedCheck(guid, checkHeader, false);

            if (cmdResult.IsFailed && ccSupport.AbortedAfterCheckRead)
            {
                TransState = ETransState.NewTransInit;
            }

            return cmdResult;
        }

        protected CommandResult PickupClosedCheck(string guid, GuestCheck checkHeader)
        {
            ClosedCheckSupport ccSupport =
                new ClosedCheckSupport(OP,this);

            CommandResult cmdResult =
                ccSupport.GetClosedCheck(guid, checkHeader, true);

            if (cmdResult.IsFailed && ccSupport.AbortedAfterCheckRead)
            {
                TransState = ETransState.NewTransInit;
            }

            return cmdResult;
        }

        /// <summary>
        /// Prompts for a check number under the subclass title, reads the matching totals through
        /// GetCheckTotals, then lets the user pick one of them.
        /// </summary>
        protected CommandResult IdentifyCheck(out CGwCheckSummary checkSummary, out int ownerWsId, int closedDays)
        {
            checkSummary = null;
            ownerWsId = 0;

            // A check number of zero means the prompt was abandoned and yields Cancelled.
            int checkNumber = GetCheckNumber(GetTitle());

            if (checkNumber == 0)
            {
                return CommandResult.Cancelled;
            }

            DiningTableID tableDbId = new DiningTableID();
            ReadCheckParameters request = new ReadCheckParameters();
            request.CheckNumber = checkNumber;
            request.TableDbId = tableDbId;
            // The day limit comes from the caller and is narrowed to short.
            request.ClosedCheckDays = (short)closedDays;

            if (OP.IsHandheldTerminal)
            {
                request.SortColumnName = "TableName";
            }

            List<CGwCheckTotal> checkTotals;
            CommandResult status = GetCheckTotals(request, out checkTotals);
            if (status.IsFailed)
            {
                return status;
            }
            // An empty result is reported as CHECK_NOT_FOUND rather than passing an empty list to
            // SelectCheck.
            if (checkTotals.Count == 0)
            {
                return new CommandResult(EErrorIds.CHECK_NOT_FOUND);
            }

            return PickUpCheckUtils.SelectCheck(this, GetTitle(), true, ref checkSummary, ref ownerWsId, checkTotals);
        }

        protected CommandResult IdentifyCheck(int checksPerPage, out CGwCheckSummary checkSummary, out int ownerWsId)
        {
            // get the closed check days parameter ...
            int days = 0;
            // REOPEN, VOID and REPRINT share the reopen day limit, ADJUST uses its own limit, and
            // any other purpose leaves the limit at 0.
            switch (ClosedCheckPurpose)
            {
                case CLosedCheckTask.REOPEN:
                    days = OP.CheckSession.RvcParm.Confirm.DaysReopenClsdChk;
                    break;

                case CLosedCheckTask.VOID:
                    days = OP.CheckSession.RvcParm.Confirm.DaysReopenClsdChk;
                    break;

                case CLosedCheckTask.REPRINT:
                    days = OP.CheckSession.RvcParm.Confirm.DaysReopenClsdChk;
                    break;

                case CLosedCheckTask.ADJUST:
                    days = OP.CheckSession.RvcParm.Confirm.DaysAdjustClsdChk;
                    break;

                default:
                    break;
            }

            // A checksPerPage of 0 routes to the check-number prompt; any other value shows a
            // paged list.
            if (checksPerPage == 0)
            {
                return IdentifyCheck(out checkSummary, out ownerWsId, days);
            }

            checkSummary = null;
            ownerWsId = 0;

            DiningTableID tableDbId = new DiningTableID();
            ReadCheckParameters request = new ReadCheckParameters();
            request.TableDbId = tableDbId;
            request.ChecksPerPage = checksPerPage;
            request.ClosedCheckDays = (short)days;
            // This path builds its request itself rather than going through GetCheckTotals, so the
            // workstation and revenue center are set here.
            request.WorkstationId = CS.UwsDef.WorkstationID;
            request.RvcDbId = OP.CurrentWsRvcId;

            if (OP.IsHandheldTerminal)
            {
                request.SortColumnName = "TableName";
            }

            return PickUpCheckUtils.DisplayCheckList(request, this, ref checkSummary, ref ownerWsId);
        }

        #endregion

        #region Get Closed Check List from Totals

        /// <summary>
        /// Writes the workstation, revenue center and language into the caller's parameters object
        /// before reading, overwriting those fields. The search prompt is replaced by the ready
        /// prompt whether or not the read succeeds, and a failed read is wrapped into a
        /// CommandResult.
        /// </summary>
        protected CommandResult GetCheckTotals(ReadCheckParameters parameters, out List<CGwCheckTotal> checkTotals)
        {
            AppOfflineInfo appInfo = new AppOfflineInfo(OP);

            parameters.WorkstationId = CS.UwsDef.WorkstationID;
            parameters.RvcDbId = OP.CurrentWsRvcId;
            parameters.LangId = OP.CurrentLangId;

            OP.SetPromptArea(EPromptsIds.SEARCHING_FOR_CHECKS);

            PosCoreResult readCheckTotalsStatus = PostTotals.ReadCheckTotals(appInfo, OP.TransactionState.PostingInterface, parameters, out checkTotals);
            OP.SetReadyPrompt();

            if (readCheckTotalsStatus.IsFailed)
            {
                return new CommandResult(readCheckTotalsStatus);
            }

            return CommandResult.Success;

        }

        /// <summary>
        /// Unlike GetCheckTotals, this builds its own parameters, includes voided checks and sets
        /// no language; the filter is passed alongside the parameters.
        /// </summary>
        protected CommandResult GetFilteredCheckTotals(CheckFilterParameters filter, out List<CGwCheckTotal> checkTotals)
        {
            AppOfflineInfo appInfo = new AppOfflineInfo(OP);
            ReadCheckParameters parameters = new ReadCheckParameters();

            parameters.WorkstationId = CS.UwsDef.WorkstationID;
            parameters.RvcDbId = OP.CurrentWsRvcId;
            parameters.IncludeVoidedChecks = true;

            OP.SetPromptArea(EPromptsIds.SEARCHING_FOR_CHECKS);

            PosCoreResult readCheckTotalsResult = PostTotals.ReadFilteredCheckTotals(appInfo, OP.TransactionState.PostingInterface, parameters, filter, out checkTotals);
            OP.SetReadyPrompt();

            if (readCheckTotalsResult.IsFailed)
            {
                return new CommandResult(readCheckTotalsResult);
            }

            return CommandResult.Success;
        }

        #endregion

        #region Initialize the Display

        protected void InitDisplay()
        {
            // The detail state is updated and the current item is set before the sorted detail is
            // initialized and then sorted.
            MenuItemOrderer.UpdateDetailState(this);
            CS.UpdateCurrentItemAfterPickup();
            CS.InitSortedDetail();
            CS.SortCheckDetail();
        }

        #endregion

        #region Pickup for misc purposes (reopen, void, etc)

        /// <summary>
        /// If check has been opened on system, close it, and signal that user should return to NewTransInit state
        /// </summary>
        /// <returns></returns>
        protected CommandResult AbortClosedCheckPickup()
        {
            // A successful cancel is turned into Cancelled so the command still ends as aborted.
            // TransState returns to NewTransInit whether or not the cancel succeeded.
            CommandResult cmdResult = OP.CancelCheckOpenOnSystem(CS.GuestCheck, true);
            if (cmdResult.IsSuccess)
            {
                cmdResult = CommandResult.Cancelled;
            }
            TransState = ETransState.NewTransInit;
            return cmdResult;
        }

        #endregion

        /// <summary>
        /// Empty means no check has been chosen yet. GetClosedCheck(int) fills it once and reuses
        /// it afterwards.
        /// </summary>
        protected string _checkGuid = string.Empty;
        protected CLosedCheckTask ClosedCheckPurpose { get; set; }

        protected static bool CheckForBatchedChecks(string initiatingArgument)
        {
            // Returns true when the argument is null or lacks "-B", and false only when "-B"
            // appears anywhere in it; for example, "X-B" gives false.
            return !(initiatingArgument != null && initiatingArgument.Contains("-B"));
        }

    }
}
