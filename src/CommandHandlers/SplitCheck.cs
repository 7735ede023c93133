/*
 * Opens the split check page for the current check. AllowCommand rejects waste mode, seat
 * filtering, DTO orders and several transaction states. BaseRunCommand picks which privilege to
 * authorize, validates the check, clears seat filtering and builds the page, which RunCommand then
 * pushes. SplitCheckBySeat follows the same steps but has the page create a check for each seat
 * before pushing it.
 */
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops;
using Elmetor.Ops.Operations;

using Elmetor.Ops.Operations.Check;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.DataStore.DbRecords;
using Task = System.Threading.Tasks.Task;


namespace Elmetor.Ops.CommandHandlers
{
    class SplitCheck : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
                return new CommandResult(EErrorIds.WasteActive);
            if (CS.GuestCheck.FilteringActive)
                return new CommandResult(EErrorIds.NoGoToSplitcheckInFilteringMode);

            // DTO checks fail with the order type's name in the message.
            if (CS.GuestCheck.IsDTOCheck)
            {
                DbOrderType orderType = DS.ReadOrderTypeByID(CS.GuestCheck.OrderTypeID);
                return new CommandResult(EErrorIds.OpNotSupportedForDTOOrders,
                    orderType.Name.GetText(OP.CurrentLangId));
            }

            return TestState(TestTransFullyStartedAndIdle | TestReturnNotAllowed | TestNotClosedCheckAdjust 
                | TestVoidNotAllowed | TestNotCreditCardPosting | TestChainDetailNotAllowed | TestTransIdle);
        }

        protected override CommandResult RunCommand()
        {
            CommandResult result;
            Operations.Check.SplitCheck page;
            result = BaseRunCommand(out page);
            if (!result.IsSuccess)
                return result;

            OP.PushStackableRequest(page);
            return CommandResult.Success;
        }

        protected CommandResult BaseRunCommand(out Operations.Check.SplitCheck page)
        {
            page = null;
            // An employee without the split privilege but with the split-to-existing-check
            // privilege is authorized against the latter, unless the check is already part of a
            // split.
            TransactionPrivileges authPriv = TransactionPrivileges.SplitCheck;
            if (!CS.EmplSession.RolePrivileges.GetPrivilege(TransactionPrivileges.SplitCheck) &&
                CS.EmplSession.RolePrivileges.GetPrivilege(TransactionPrivileges.SplitCheckToExistingCheck) &&
                !IsSplitCheck())
                authPriv = TransactionPrivileges.SplitCheckToExistingCheck;

            if (!OP.CheckEmployeeTransAuth(authPriv, EAuthorizationIds.AuthCheckSplit))
                return CommandResult.Cancelled;

            if (CS.GuestCheck.Detail.Count <= 0)
                return new CommandResult(EErrorIds.NotValidForCheckWithNoDetails);

            // Current-round automatic discounts are removed before the round check, and whether
            // any were removed is passed to the page.
            bool removedAutoDiscounts = CS.GuestCheck.RemoveCurrentRoundAutomaticDiscounts();

            if (CS.GuestCheck.CheckItemEnteredThisRound())
                return new CommandResult(EErrorIds.ItemEnteredThisRound);

            if (CS.TF_CHK_ADD_XFER)
                return new CommandResult(EErrorIds.TransferOfMainGuestCheckNotAllowed);

            // With Quebec SRM enabled, a merged check that has not been printed cannot be split.
            if (!CS.GuestCheck.IsWasteActive && CS.GuestCheck.MergedCheckNotPrinted &&
				CS.PropertyParm.General.EnableQuebecSRM == true)
                return new CommandResult(EErrorIds.TransferOfMainGuestCheckNotAllowed);

            // Seat filtering is cleared and memo split is turned off before the page is built.
            if (CS.GuestCheck.FilteringActive)
            {
                CS.GuestCheck.ResetSeatFilter();
                CS.GuestCheck.IsMemoSplit = false;
            }

            bool cancelled;

            bool handheld = OP.IsHandheldTerminal;
            page = new Operations.Check.SplitCheck(OP, SplitType.SplitCheck, removedAutoDiscounts, out cancelled, handheld);
            if (!cancelled)
            {
                return CommandResult.Cancelled;
            }

            // The page receives the employee's role privileges.
            page.RolePrivilegeSet = CS.EmplSession.RolePrivileges;       
            return CommandResult.Success;
        }

        /// <summary>
        /// A check counts as split if it has split-out checks from an earlier round, came from a
        /// split with transfer, or had a split check added.
        /// </summary>
        private bool IsSplitCheck()
        {
            if (CS.GuestCheck.SplitOutCheckCount != 0 && !CS.TF_SPLIT_CHECK_THIS_ROUND)
                return true;

            if (CS.GuestCheck.SplitFromCheckNum != 0 && CS.GuestCheck.ChkSplitXfer)
                return true;

            if (CS.GuestCheck.SplitCheckAdded)
                return true;

            return false;
        }

    }

    class SplitCheckBySeat : SplitCheck
    {
        protected override CommandResult RunCommand()
        {
            Operations.Check.SplitCheck page;
            CommandResult result = BaseRunCommand(out page);
            if (!result.IsSuccess)
                return result;

            // Seat checks are created before the page is pushed.
            page.CreateCheckForEachSeat();
            OP.PushStackableRequest(page);
            return CommandResult.Success;
        }
    }
}
