/*
 * Lets an employee pick a team for the current guest check through the team-service dialog, after
 * checking the check's state, the team-info format setting and the employee's authorization.
 * AllowCommand runs first and sets m_IsOpenCheckActive. DoCommand later reads that flag to decide
 * whether the dialog works as a selector and whether the chosen team is written onto the check.
 * DoCommand fills the request with each team from GetAllTeamsPerRVCSync that IsAdhocTeam does not
 * flag, along with that team's members from the data store, and then runs it. For an open check,
 * it makes sure the check employee belongs to the selected team before attaching the team to the
 * check.
 */
using Elmetor.EnterpriseServiceClient.UtilityTeamService;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    internal class CreateTeamMember : CommandHandlerBase
    {
        /// <summary>
        /// Set by AllowCommand when a transaction is active on a check that is neither a
        /// closed-check edit nor a reopened check. DoCommand reads it to choose between assigning
        /// the selected team to the check and only running the dialog.
        /// </summary>
        protected bool m_IsOpenCheckActive;

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Auto-fire checks are rejected first with the PmsRoomIsDirty error, before any other
            // test.
            if (CS.GuestCheck.AutoFireCheck)
            {
                OP.ShowError(EErrorIds.PmsRoomIsDirty);
                return CommandResult.Cancelled;
            }

            if ((CS.GuestCheck.CheckTransactionIsActive) && (!CS.GuestCheck.TF_CLSD_CHK_EDIT) && (!CS.GuestCheck.TF_REOPENED_CHECK))
            {
                m_IsOpenCheckActive = true;
            }

            // Fast transactions are refused only when the open-check flag is set, so with no
            // active transaction this test passes.
            if (m_IsOpenCheckActive == true && CS.GuestCheck.BegunAsFastTransaction == true)
            {
                OP.ShowError(EErrorIds.CannotAssociateTeamToFastTransactions);
                return CommandResult.Cancelled;
            }

            if (!OP.CheckSession.RvcParm.Format.UseTeamInfo)
            {
                OP.ShowError(EErrorIds.TeamInfoFeatureUsageIsRequired);
                return CommandResult.Cancelled;
            }

            // These two cases return a CommandResult carrying the error, unlike the earlier cases,
            // which show the error themselves and return Cancelled.
            if (CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return new CommandResult(EErrorIds.CannotAssociateATeamToAClosedCheck);
            }

            if (CS.GuestCheck.ReopenedFromCheckNum > 0)
            {
                return new CommandResult(EErrorIds.CannotAssociateATeamToAReopenedCheck);
            }
           
            if (m_IsOpenCheckActive == true)
            {
                // An open check uses its own not-authorized message, so the user sees which kind
                // of association was refused.
                if (!OP.CheckEmployeeTransAuth((TransactionPrivileges)190,
                    EAuthorizationIds.EmployeeAssociateTeamToOpenCheckAuthorized))
                {
                    OP.ShowError(EErrorIds.EmployeeNotAuthorizedToAssociatedATeamToAnOpenCheck);
                    return CommandResult.Cancelled;
                }
            }

            if (!OP.CheckEmployeeTransAuth((TransactionPrivileges)190,
                EAuthorizationIds.EmployeeAssociateTeamToOpenCheckAuthorized))
            {
                OP.ShowError(EErrorIds.EmployeeNotAuthorizedToAssociatedATeam);
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return DoCommand();
        }

        protected CommandResult DoCommand()
        {
            // The nag is shown before the offline gate. If IsNewOperationAllowed fails, its result
            // is returned unchanged and no dialog is built.
            OP.OfflineState.DoNagMessage(this);
            // ensure we can do this operation.  will throw a nag if we cant
            var result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }

            Elmetor.PosCore.Common.IAppOfflineInfo cap = new Elmetor.Ops.Communications.AppOfflineInfo2(OP.OfflineState);

            // main request holds information for a team service operation
            var request = new OpsTeamServiceMainDialogRequest(OP.Text);


            // we need a list of employees that exist in a team from our database
            var teams = UtilityTeamService.GetAllTeamsPerRVCSync(request, OP);

            // Members are read by ObjectNumber, falling back to TeamNumber when ObjectNumber is 0.
            // For example, a team with ObjectNumber 0 and TeamNumber 5 is read with key 5.
            for (int i = 0; i < teams.Count; i++)
            {
                if (!UtilityTeamService.IsAdhocTeam(teams[i].TeamName))
                {
                    var employees = DS.ReadTeamMemberByObjectNumber(
                        teams[i].ObjectNumber == 0 ? teams[i].TeamNumber : teams[i].ObjectNumber);

                    var teamInfo = new TeamInfo(teams[i], employees, OP);


                    request.TeamList.Add(teamInfo);

                }

            }

            // For an open check, the dialog's edit label becomes a select label, so the dialog is
            // used to pick a team for this check.
            if (m_IsOpenCheckActive == true)
            {
                request.IsOpenCheckActive = true;
                request.ChangeLabelEditToSelect();
            }

            // When the request does not report Success, the command returns Cancelled and the
            // check is left unchanged.
            OP.RunRequest(request);

            // after running the request we can inspect the selected team
            if (!request.Success)
            {
                return CommandResult.Cancelled;
            }

            // Without an open check, running the dialog is all the work, and Success is returned.
            if (m_IsOpenCheckActive)
            {
                // check for a last selected team
                if (request.SelectedTeam != null)
                {
                    // TeamObjectNum is set straight away from the selection, before the membership
                    // test.
                    var selectedTeam = request.SelectedTeam;   

                    // update the guest check
                    CS.GuestCheck.TeamObjectNum = selectedTeam.TeamObjectNumber;

                   
                    // When the check employee is not yet a member of the selected team in the data
                    // store, the employee is added to the team's member list. The modified team is
                    // then sent through SendModifiedTeamToCAPAndLOCAL, with the same object number
                    // passed in both positions, and the user is told if isError came back true.
                    if (!OP.DataStore.IsEmployeeIDATeamMemberInATeam_ByTeamObjectNumber(selectedTeam.TeamObjectNumber, CS.GuestCheck.CheckEmployee.EmployeeID))
                    {
                        UtilityTeamService.AddEmployeeToEmployeeInfoListByDbKeyEmployeeID(selectedTeam.TeamMemberList, CS.GuestCheck.CheckEmployee.EmployeeID, OP);

                        var reqMainDialog = new OpsTeamServiceMainDialogRequest(OP.Text);
                        var reqTeamMember = new OpsTeamMemberRequest(OP.Text);
                        reqTeamMember.EmployeeTeamMemberList = selectedTeam.TeamMemberList;
                        bool isError = false;

                        UtilityTeamService.SendModifiedTeamToCAPAndLOCAL(reqMainDialog, selectedTeam.TeamObjectNumber, selectedTeam.TeamObjectNumber, selectedTeam.TeamName, reqTeamMember, OP, ref isError);
                        UtilityTeamService.CAPDBAppliedChangeFailed_TellUser(isError, OP);

                        CS.GuestCheck.SetCheckTeam(request.SelectedTeam.m_teamDef, CS.OpsProc.DataStore);
                        
                    }

                    // update the guest check
                    var DbTeam = CS.OpsProc.DataStore.ReadTeamByObjectNumber(selectedTeam.TeamObjectNumber);
                    // The team is read back from the data store after any membership change. When
                    // the read returns null, SetCheckTeam is skipped here and only TeamObjectNum
                    // is set.
                    if (DbTeam != null)
                    {
                        CS.GuestCheck.SetCheckTeam(DbTeam, CS.OpsProc.DataStore);
                    }
                    CS.GuestCheck.TeamObjectNum = request.SelectedTeam.TeamObjectNumber;


                    // show the prompt
                    OP.ShowMessage(ETeamServiceIds.TeamAssociatedWithOpenCheck, selectedTeam.TeamName,
                        selectedTeam.TeamMemberList.DisplayEmployeeInfoInListLinear(),CS.GuestCheck.CheckNumber);

                }

                // LastAction is recorded on every open-check path, even when no team was selected.
                CS.OpsProc.LastAction = new Action(CS.OpsProc.Text, EActionIds.CreateTeamOperation);

            }

            return CommandResult.Success;
        }
    }
}
