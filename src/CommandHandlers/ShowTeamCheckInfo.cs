/*
 * Shows the team attached to the current check by opening the team-service dialog with that single
 * team preselected. AllowCommand requires an active transaction, a nonzero TeamObjectNum, the
 * team-info format setting and view authorization, and records LastAction. Unlike the create and
 * remove handlers, it does not test for auto-fire, closed-check edit or reopened checks. DoCommand
 * passes the offline gate, builds the request from TeamInformation and calls EditClicked directly
 * instead of going through RunRequest.
 */
using Elmetor.EnterpriseServiceClient.UtilityTeamService;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ShowTeamCheckInfo : CommandHandlerBase
    {
        protected bool m_IsOpenCheckActive;

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // With no transaction, the error result is returned before any other test.
            if (CS.GuestCheck.CheckTransactionIsActive == false)
                return new CommandResult(EErrorIds.TransactionIsNotInProgress);

            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                m_IsOpenCheckActive = true;
            }

            // A TeamObjectNum of 0 means there is no team to show.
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

            if (!OP.CheckEmployeeTransAuth((TransactionPrivileges)191,
                EAuthorizationIds.EmployeeShowTeamInfoAuthorized))
            {
                OP.ShowError(EErrorIds.EmployeeNotAuthorizedToViewTeamInformation);
                return CommandResult.Cancelled;
            }

            CS.OpsProc.LastAction = new Action(CS.OpsProc.Text, EActionIds.ShowTeamInformationOperation);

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
            if (result.IsFailed)
            { return result; }

            // Without TeamInformation, no dialog is opened and the command still returns Success.
            if (CS.GuestCheck.TeamInformation != null)
            {
                var request = new OpsTeamServiceMainDialogRequest(OP.Text);

                // Marks the request as started from this show-info handler.
                request.IsInvokedFromShowTeamInfoCommandHandlers = true;

                var teamInfo = Elmetor.EnterpriseServiceClient.UtilityTeamService.UtilityTeamService.GetTeamInfoFromTeamInformation(CS);

                // If the lookup returns null, EditClicked is still called, but with an empty team
                // list and no selection.
                if (teamInfo != null)
                {
                    request.TeamList.Add(teamInfo);
                    // Index 0 is the only entry, so the dialog opens on the check's own team.
                    request.TeamList.SelectedIndex = 0;
                }

                request.OpsContext = CS.OpsProc.OpsContext;
                // A failed EditClicked result is returned unchanged. A request without Success
                // becomes Cancelled.
                result = request.EditClicked();

                if (result.IsFailed)
                {
                    return result;
                }
                if (!request.Success)
                {
                    return CommandResult.Cancelled;
                }
            }


            return CommandResult.Success;
        }
    }
}
