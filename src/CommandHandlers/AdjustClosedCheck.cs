using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// AdjustClosedCheck - adjust the selected closed guest check. 
    /// </summary>
    internal class AdjustClosedCheck : ReopenClosedCheck
    {
        /// <summary>
        /// A locked transaction cancels quietly instead of raising an error.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (IsTransactionLocked()) return CommandResult.Cancelled;
            return TestState(TestClosedCheckOperation);
        }

        protected override CommandResult RunCommand()
        {
            // preliminary check
            CommandResult res = PreCheck();
            if (res.IsFailed)
                return res;

            // The cash drawer state is checked before a new transaction is started.
            res = OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction();
            if (res.IsFailed)
                return res;

            // new transaction stuff
            TransState = ETransState.NewTransInit;

            // open in edit mode so the transaction is flagged and can be changed
            CS.GuestCheck.TF_CLSD_CHK_EDIT = true;

            // we're adjusting the check
            ClosedCheckPurpose = CLosedCheckTask.ADJUST;

            // Subclasses choose where the closed check comes from: a list, a GUID, or the
            // inherited default.
            res = GetClosedCheck();
            if (res.IsFailed)
                return res;

            // throw an error if closed check was voided
            if (CS.GuestCheck.ClosedCheckVoid)
                return new CommandResult(EErrorIds.ClosedCheckIsVoid);

            // throw an error if closed check is waste-active. We can't set the waste indicator
            // back to false if it is adjusted, and it would not do the right thing with waste
            // reports so block the adjustment.
            if (CS.GuestCheck.IsWasteActive)
                return new CommandResult(EErrorIds.CheckIsWasteActiveNoAllowEdit);

            InitDisplay();

            // This runs before pickup so that later steps work on the loaded check.
            CS.GuestCheck.CheckForChangeOnCheck();

            // get the employee defined on the check and make sure its valid
            DbEmployee checkEmpl = DS.ReadEmployeeByID(CS.GuestCheck.EmployeeID);
            // The check's own employee must still exist, because it is swapped in as the check
            // employee below.
            if (checkEmpl == null)
            {
                return new CommandResult(EErrorIds.InvalidEmployeeNumber);
            }
            res = PickupClosedCheck(CS.GuestCheck.Guid, null); 

            if (res.IsFailed)
                return res;

            // re-validate if any payments on check were batched
            res = VerifyPaymentNotBatched(CS.GuestCheck, OP, InitiatingCommand.Arguments);

            if (res.IsFailed)
            {
                AbortClosedCheckPickup();
                return res;
            }

            // swap in the check employee
            CS.GuestCheck.SetCheckEmployee(checkEmpl);
            CS.GuestCheck.RestoreTeamOnReopenOrAdjust();
            CS.GuestCheck.SetFulfillmentMethodDetail(DS);
            TransState = ETransState.NewLineInit;

            OpsAdjustClosedCheckEventArgs adjustPreviewEventArgs = new OpsAdjustClosedCheckEventArgs(CS.GuestCheck);
            adjustPreviewEventArgs.SetPreviewEvent();
            // An extension handler can cancel the adjustment before anything is journaled or
            // printed.
            if (!OP.RaisePreviewEvents(adjustPreviewEventArgs))
                return CommandResult.Cancelled;

            // Transaction should be flagged as adjust upon print.
            if (res.IsSuccess)
                OP.Journal.LogTransactionJournal(CS.GuestCheck, CS.EmplSession.Employee, CS, (DbTenderMedia)null);

            // SRM will omit a new SRM entry for adjust unless the print command below
            // is called and is given correct reprint flags. Also, SRM needs the values
            // in the SRM entry to EXACTLY match the original except for the reprint flag.
            if ((!CS.GuestCheck.IsWasteActive) && (CS.PropertyParm.General.EnableQuebecSRM))
            {
                // The print parameters are read with the reprint flag cleared.
                CS.GuestCheck.ClosedCheckReprint = false;
                GuestCheckPrintParameters parms = OP.GetGuestCheckPrintParameters(null);

                CS.GuestCheck.TF_SRM_ADJ_CLSD_CHECK = true;

                // The check is negated for the print and negated again afterwards, which puts
                // totals back. The two calls must stay paired, since a single call leaves the
                // check negative.
                SetNegativeValuesInCheck();
                GuestCheckPrinting.ForcePrint(parms);
                SetNegativeValuesInCheck();
            }
            adjustPreviewEventArgs.SetEvent();
            OP.RaiseEvents(adjustPreviewEventArgs);

            return CommandResult.Success;
        }

        /// <summary>
        /// Set the negative values in the Check for the SRM print.
        /// </summary>
        private void SetNegativeValuesInCheck() 
        {
            // Flips the sign of each detail total and of every discount allocation, then
            // recalculates. Calling it twice restores the original values.
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.GetFlattenedList())
            {
                if (checkDetailItem is DbDiscountDetail)
                {
                    foreach (Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation discountAllocation in (checkDetailItem as DbDiscountDetail).DiscAllocations)
                    {
                        discountAllocation.Total *= -1;
                    }
                }
                checkDetailItem.Total *= -1;
            }
            CS.CalculateTotals();
        }

        protected override bool CheckPrivilege()
        {
            return OP.CheckEmployeeTransAuth(TransactionPrivileges.AdjustClosedCheck, EAuthorizationIds.AdjustClosedCheck);
        }

        protected override ETitlesIds GetTitle()
        {
            return ETitlesIds.ModifyClosedCheck;
        }

        /// <summary>
        /// An open delivery or takeout record is refreshed from the adjusted check.
        /// </summary>
        protected override void PostCommand()
        {
            // update the check held in DeliveryTakeOut info
            if (OP.OpsContext.DTOCheckActive)
            {
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.SetAllFields(CS.GuestCheck);
            }

        }
    }
};
