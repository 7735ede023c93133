using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Begins a check for a team: the user picks the team in the team dialog, and BeginCheck
    /// creates the check for that team.
    /// </summary>
    class BeginTeamCheck : BeginCheck
    {
        /// <summary>
        /// The team of the check being begun; null outside a team check begin, so a plain
        /// BeginCheck creates no team check.
        /// </summary>
        internal static DbTeamDef team;

        public BeginTeamCheck()
        {
            OnPerformBeginTeamCheck = SelectTeam;
        }

        protected override CommandResult AllowCommand()
        {
            if (!CS.RvcParm.Format.UseTeamInfo)
            {
                return new CommandResult(EErrorIds.TeamInfoFeatureUsageIsRequired);
            }
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            try
            {
                return base.RunCommand();
            }
            finally
            {
                team = null;
            }
        }

        /// <summary>
        /// With prompt, the team dialog is shown in selection mode and the chosen team is kept;
        /// without it, the team already chosen stays.
        /// </summary>
        private CommandResult SelectTeam(bool prompt)
        {
            if (!prompt)
            {
                return CommandResult.Success;
            }

            team = null;
            var request = new OpsTeamServiceMainDialogRequest(OP.Text);
            var teams = UtilityTeamService.GetAllTeamsPerRVCSync(request, OP);

            // Ad hoc teams are not offered, as in CreateTeamMember.
            for (int i = 0; i < teams.Count; i++)
            {
                if (!UtilityTeamService.IsAdhocTeam(teams[i].TeamName))
                {
                    var employees = DS.ReadTeamMemberByObjectNumber(
                        teams[i].ObjectNumber == 0 ? teams[i].TeamNumber : teams[i].ObjectNumber);
                    request.TeamList.Add(new TeamInfo(teams[i], employees, OP));
                }
            }

            request.IsOpenCheckActive = true;
            request.ChangeLabelEditToSelect();
            OP.RunRequest(request);

            if (!request.Success)
            {
                return CommandResult.Cancelled;
            }
            if (request.SelectedTeam != null)
            {
                team = DS.ReadTeamByObjectNumber(request.SelectedTeam.TeamObjectNumber);
            }
            return CommandResult.Success;
        }
    }
}
