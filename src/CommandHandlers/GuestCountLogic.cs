/*
 * Carries out the guest count sequence through IGuestCountGlobal: authorization, prompt, range and
 * seat checks, then storing the count and the last action. Each step signals failure by throwing
 * CommandResultException, which RunGuestCount catches and returns as its result, so the later
 * steps are skipped.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class GuestCountLogic
    {
        IGuestCountGlobal IGlobals;
        public GuestCountLogic(IGuestCountGlobal globals)
        {
            IGlobals = globals;
        }

        public CommandResult RunGuestCount()
        {
            CommandResult _cmdResult = CommandResult.Success;

            try
            {
                ValidateEmployeePrivilegeToChangeCoverCount();

                int guestCount = IGlobals.GetGuestCount();

                ValidateGuestCountInRange(guestCount);

                if (IGlobals.ChkSeatWCovCnt)
                {
                    IGlobals.EnsureSeatCountLessThanOrEqualToGuestCount(guestCount);
                }

                IGlobals.Covers = guestCount;
                IGlobals.TF_COVER_KEY_USED = true;

                IGlobals.SetLastAction(guestCount);
            }
            catch (CommandResultException ex)
            {
                _cmdResult = ex.CmdResult;
            }

            return _cmdResult;
        }

        internal void ValidateGuestCountInRange(int guestCount)
        {
            // A MaxGuest of 0 or less disables the upper limit. With MaxGuest 10, for example,
            // entering 12 asks for confirmation, and declining cancels the command.
            if (IGlobals.MaxGuest > 0 && guestCount > IGlobals.MaxGuest)
            {
                if (!IGlobals.AskQuestion(EConfirmIds.OverMaxGst, IGlobals.MaxGuest))
                {
                    throw new CommandResultException(CommandResult.Cancelled);
                }
            }
            else if (guestCount < 0)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SeatCoversMismatch));
            }
        }

        internal void ValidateEmployeePrivilegeToChangeCoverCount()
        {
            // Authorization is needed only when changing an existing count, meaning covers were
            // already entered or the check is not new.
            if (IGlobals.TF_COVERS_ENTERED || (IGlobals.TF_NEW_CHK == false))
            {
                if (!IGlobals.CheckEmployeeTransAuth(TransactionPrivileges.ChangeCoverCount, EAuthorizationIds.ChngCovCnt))
                {
                    throw new CommandResultException(CommandResult.Cancelled);
                }
            }
        }
    }
}
