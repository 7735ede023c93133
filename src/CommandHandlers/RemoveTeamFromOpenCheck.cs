/*
 * Detaches the team from the current open check. AllowCommand requires an active transaction, a
 * nonzero TeamObjectNum, the team-info format setting, a check that is neither a closed-check edit
 * nor reopened, and employee authorization. It records LastAction once all of these pass.
 * DoCommand passes the offline gate, then clears TeamObjectNum and shows a message naming the
 * team, its members and the check number.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    internal class RemoveTeamFromOpenCheck : CommandHandlerBase
    {
        protected bool m_IsOpenCheckActive;

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            if(CS.GuestCheck.AutoFireCheck)
            {
                OP.ShowError(EErrorIds.PmsRoomIsDirty);
                return CommandResult.Cancelled;
            }

            // With no active transaction, the error result is returned before any other test.
            if (CS.GuestCheck.CheckTransactionIsActive == false)
                return new CommandResult(EErrorIds.TransactionIsNotInProgress);

            if ((CS.GuestCheck.CheckTransactionIsActive) && (!CS.GuestCheck.TF_CLSD_CHK_EDIT) && (!CS.GuestCheck.TF_REOPENED_CHECK))
            {
                m_IsOpenCheckActive = true;
            }

            // A TeamObjectNum of 0 means the check has no team, so there is nothing to remove.
            if (CS.GuestCheck.TeamObjectNum == 0)
            {
                OP.ShowError(EErrorIds.ThereIsNoTeamAssociated);
                return CommandResult.Cancelled;
            }

            if (!OP.CheckSession.RvcParm.Format.UseTeamInfo)
            {
                OP.ShowError(EErrorIds.TeamInfoFeatureUsageIsRequired);
                return CommandResult.Cancelled;
            }

            if (CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return new CommandResult(EErrorIds.CannotAssociateATeamToAClosedCheck);
            }

            if (CS.GuestCheck.ReopenedFromCheckNum > 0)
            {
                return new CommandResult(EErrorIds.CannotAssociateATeamToAReopenedCheck);
            }

            if (!OP.CheckEmployeeTransAuth((TransactionPrivileges)192,
                EAuthorizationIds.EmployeeRemoveTeamFromOpenCheckAuthorized))
            {
                OP.ShowError(EErrorIds.EmployeeNotAuthorizedToRemoveTeamFromOpenCheck);
                return CommandResult.Cancelled;
            }

            // LastAction is recorded here in AllowCommand, so it is set before DoCommand runs and
            // before the offline gate can fail.
            CS.OpsProc.LastAction = new Action(CS.OpsProc.Text, EActionIds.RemoveTeamOperation);

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return DoCommand();
        }

        protected CommandResult DoCommand()
        {

            OP.OfflineState.DoNagMessage(this);
            // ensure we can do this operation.  will throw a nag if we cant

            var result = OP.OfflineState.IsNewOperationAllowed(this);
            // A failed offline check is returned as-is and the check's team is kept.
            if (result.IsFailed)
            {
                return result;
            }    
            
            // TeamObjectNum is cleared only when TeamInformation is present and
            // GetTeamInfoFromTeamInformation returns a team. Otherwise the command still returns
            // Success with the number unchanged.
            if (CS.GuestCheck.TeamInformation != null)
            {
                var teamInfo = Elmetor.EnterpriseServiceClient.UtilityTeamService.UtilityTeamService.GetTeamInfoFromTeamInformation(CS);

                if (teamInfo != null)
                {
                    // Only TeamObjectNum is reset here; TeamInformation is not touched by this
                    // method.
                    CS.GuestCheck.TeamObjectNum = 0;
                    // show the prompt
                    OP.ShowMessage(ETeamServiceIds.TeamDisassociatedWithOpenCheck, teamInfo.TeamName,
                        teamInfo.TeamMemberList.DisplayEmployeeInfoInListLinear(), CS.GuestCheck.CheckNumber);
                }

            }

            return CommandResult.Success;
        }
    }
}
