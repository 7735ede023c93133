using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using CommandResult = Elmetor.Ops.CommandResult;
using EErrorIds = Elmetor.Ops.OpsText.EErrorIds;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Get a closed check.
    /// </summary>
    class ClosedCheckSupport
    {
        private OpsProcessor OP;
        private CheckSession CS;
        private DataStoreClient DS;
        private Elmetor.Ops.CommandHandlers.CommandHandlerBase CH;

        /// <summary>
        /// Set to true if get a closed check fails after successfully reading the check.
        /// For a pickup, this would on the execution of a separate check session operation
        /// and require the caller to decide whether to abort the opertaion.  If fails before
        /// read of check, the abort will be handled internally because nothing of the current
        /// check session will be corrupted.
        /// </summary>
        internal bool AbortedAfterCheckRead;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ClosedCheckSupport"/> class.
        /// </summary>
        /// <param name="op">The OpsProcessor</param>
        /// <param name="commandHandler">command handler initiating operation</param>
        internal ClosedCheckSupport(OpsProcessor op, Ops.CommandHandlers.CommandHandlerBase commandHandler)
        {
            this.OP = op;
            this.CS = this.OP.CheckSession;
            this.DS = this.OP.DataStore;
            this.CH = commandHandler;
        }

        #endregion

        /// <summary>
        /// Get a specific closed check from the POS.
        /// Can be used for a pickup or reopen.
        /// </summary>
        /// <param name="guid">check guid</param>
        /// <param name="checkHeader">header of check to copied to current check session, null if re-open</param>
        /// <param name="pickup">true if pickup</param>
        /// <returns>operation result</returns>
        internal CommandResult GetClosedCheck(string guid, GuestCheck checkHeader, bool pickup)
        {
            var readParms = new ReadPickupCheckParameters();
            readParms.CheckGuid = guid;
            readParms.IsOpenCheck = false;
            readParms.ClaimOwnership = pickup;
            return GetClosedCheck(readParms, checkHeader);
        }

        /// <summary>
        /// Get a specific closed check from the POS.
        /// </summary>
        /// <param name="parameters">pickup parameters</param>
        /// <param name="checkHeader">header of check to copied to current check session, null if re-open</param>
        /// <returns>operation result</returns>
        private CommandResult GetClosedCheck(ReadPickupCheckParameters parameters, GuestCheck checkHeader)
        {
            // Set by reference by ReadCheckWithOverrides. The two override flags are copied to the
            // check only on the pickup path.
            CGwCheck gwCheck = null;
            bool chkOwnerOverride = false;
            bool opnOnSysOverride = false;

            var result = PickUpCheckUtils.ReadCheckWithOverrides(this.CH.OP, this.CH, this.CS.GuestCheck, parameters,
                ref gwCheck, ref opnOnSysOverride, ref chkOwnerOverride);

            if (result.IsFailed)
            {
                return result;
            }

            // A check that was already added to or reopened into another check cannot be taken
            // again. The error reports the target check number.
            if (gwCheck.total.AddedToCheckNum != 0 || gwCheck.total.ReopenedToCheckNum != 0)
            {
                if (gwCheck.total.ReopenedToCheckNum != 0)
                    result = new CommandResult(EErrorIds.CheckReopened, gwCheck.total.ReopenedToCheckNum);
                else if (BitUtils.CheckBit(gwCheck.total.Status, (int)CheckStatusBits.cidPaidAndStored))
                {
                    result = new CommandResult(EErrorIds.CheckAlreadyPaid, gwCheck.total.AddedToCheckNum);
                }
                else
                {
                    result = new CommandResult(EErrorIds.CheckAlreadyCallFirst, gwCheck.total.AddedToCheckNum);
                }
                AbortClosedCheckPickup();
                return result;
            }

            // if check header, re-open without a full read. this will be replaced with full pickup operation
            if (checkHeader != null)
            {
                // for old re-open, copy of header here
                GuestCheck tempCheck = checkHeader;

                // Preserve voided properties
                gwCheck.total.VoidedCheck = this.CS.GuestCheck.VoidedCheck;

                ConvertCheck.CopyCheckTotals(tempCheck, gwCheck.total);
                ConvertCheck.CopyCheckDetail(tempCheck, gwCheck);

                // force refresh of itemids to ensure no overlaps.
                tempCheck.Detail.InitializeNextItemIdAndComboMealNum();
                // mark all details as last rounded
                tempCheck.Detail.SetAllDtlToPrevLastRound();

                // refresh the check info on the EventPanel
                this.CS.LoadEventsData();

                return CommandResult.Success;
            }

            // pick up in progress
            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OP);
            bool checkOut = false;

            // fill the check details
            gwCheck.total.VoidedCheck = this.CS.GuestCheck.VoidedCheck;
            result = this.CS.PickUpCheckAndSetCheckEmployee(offlineInfo, gwCheck, this.DS, checkOut);

            if (result.IsFailed)
            {
                AbortClosedCheckPickup();
                return result;
            }

            //Return if RefreshCheckForPickup
            if (checkHeader != null)
                return CommandResult.Success;

            // copy the control bits
            if (opnOnSysOverride)
            {
                this.CS.GuestCheck.OpnOnSysOverride = true;
            }
            if (chkOwnerOverride)
            {
                this.CS.GuestCheck.ChkOwnerOverride = true;
            }

            // set training mode before authorization
            this.CS.TransState.TrainingModeActive = this.CS.GuestCheck.Training;

            // authorize the pickup, employee must be same as check holder
            if (this.CS.GuestCheck.CheckEmployee.EmployeeID != this.CS.EmplSession.Employee.EmployeeID &&
                !this.CS.EmplSession.RolePrivileges.GetPrivilege(TransactionPrivileges.RecallAnyCheck))
            {
                AbortClosedCheckPickup();
                return new CommandResult(EErrorIds.noClaimCheck);
            }

            // compute totals
            this.CS.GuestCheck.CalcFoodAndBeveragePercent();

            // compute tips
            this.CS.GuestCheck.ComputeTipTotals(out this.CS.GuestCheck.PreviousBaseTotals.GrossReceipts, 
                out this.CS.GuestCheck.PreviousBaseTotals.ChargedReceipts,
                out this.CS.GuestCheck.PreviousBaseTotals.AllChargedReceipts, true);

            return CommandResult.Success;
        }

        /// <summary>
        /// Get filtered check totals.
        /// </summary>
        /// <param name="filter">filter parameters</param>
        /// <param name="checkTotals">list of check totals</param>
        /// <returns>operation result</returns>
        private CommandResult GetFilteredCheckTotals(CheckFilterParameters filter,
            out List<CGwCheckTotal> checkTotals)
        {
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(this.OP);

            // setup parameter block to read totals
            ReadCheckParameters readTotalsParms = new ReadCheckParameters();
            readTotalsParms.WorkstationId = this.CS.UwsDef.WorkstationID;
            readTotalsParms.RvcDbId = this.OP.CurrentWsRvcId;
            readTotalsParms.IncludeVoidedChecks = true;
            this.OP.SetPromptArea(OpsText.EPromptsIds.ReadingTotals);

            // read the totals
            // Note: We should be processing more than one page worth of records,
            // but it is likely that a user wont be processing more than 6-7 checks
            // at a time when a page=10, ignoring for now.
            PosCoreResult result = PostTotals.ReadFilteredCheckTotals(
                appOfflineInfo, this.OP.TransactionState.PostingInterface, readTotalsParms, filter,
                out checkTotals);
            this.OP.SetReadyPrompt();

            if (result.IsFailed)
            {
                return new CommandResult(result);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Abort a failed check pickup. Used when checkout failed or the closed check is not found.
        /// Return a cancelled error code if check open failed because already opened by another workstation,
        /// else return success.
        /// </summary>
        /// <returns>operation result to set the communications outcome. </returns>
        private CommandResult AbortClosedCheckPickup()
        {
            // Releases the open-on-system claim on the check. A successful release is reported as
            // Cancelled, and any failure is passed on unchanged.
            var result = this.OP.CancelCheckOpenOnSystem(this.CS.GuestCheck, true);
            if (result.IsSuccess)
            {
                result = CommandResult.Cancelled;
            }
            this.AbortedAfterCheckRead = true;
            return result;
        }
    }
}
