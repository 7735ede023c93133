/*
 * Starts a seat-based split of the current check, using the EditTray variant when the command
 * argument is "EditTray" and the base SplitCheck otherwise. The command is refused with no
 * transaction, in void mode, while waste is active, or when the state tests fail. On success it
 * hands the split operation to OP.PushStackableRequest and returns at once.
 */
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TouchEditSeats : CommandHandlerBase
    {
        //****************************************************
        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        //****************************************************
        protected override bool AllowedInVoidMode()
        {
            return false;
        }

        //*****************************************
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.WASTE_ACTIVE);
            }

            // The state must be fully started and idle, with no credit card posting and no
            // closed-check adjustment in progress.
            return TestState(TestTransFullyStartedAndIdle | TestNotCreditCardPosting | TestNotClosedCheckAdjust);
        }

        //****************************************************
        protected override CommandResult RunCommand()
        {
            // process command...
            bool                            fHasAutoDisc = CS.GuestCheck.HaveAutomaticDiscounts();
            // The current round's automatic discounts are removed before the split object is
            // built, and fHasAutoDisc is passed to its constructor.
            if (fHasAutoDisc)
            {
                CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
            }
            bool                            fSplitContinue;
            bool                            fIsHH = OP.IsHandheldTerminal;

            Operations.Check.SplitCheck     splitChk = null;
            // The match is exact and case-sensitive; any other argument, including null, takes the
            // default branch.
            switch (InitiatingCommand.Arguments)
            {
                case "EditTray":
                    splitChk = new EditTray(OP, SplitType.SplitBySeat,
                        fHasAutoDisc, out fSplitContinue, fIsHH);
                    break;

                default:
                    splitChk = new Operations.Check.SplitCheck(OP, SplitType.SplitBySeat,
                        fHasAutoDisc, out fSplitContinue, fIsHH);
                    break;
            }

            // The split constructor's out flag decides whether to continue. On false the command
            // is cancelled, and the discounts removed above are not restored here.
            if (!fSplitContinue)
            {
                return CommandResult.Cancelled;
            }
            // The split object receives the session employee's role privileges before it is
            // pushed.
            splitChk.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
            OP.PushStackableRequest(splitChk);

            return CommandResult.Success;
        }
    }
}
