using Xunit;

namespace Ops.Tests
{
    public class TeamCheckTests
    {
        /// <summary>
        /// A check is begun and a burger ordered, then the dining team is picked in the team dialog
        /// (a privilege the role grants by number): the check is service totalled with its team.
        /// </summary>
        [Fact]
        public void CreateTeamMemberLinksTheTeamToTheOpenCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "CreateTeamMember",
                "DataGridRowSelected 0 1",
                "DialogOk",
                "DialogOk",
                "TenderMedia 3",
                "SignOut",
                ""));

            Assert.Contains("< CreateTeamMember: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request TeamServiceMainDialog", printed);
            Assert.Contains("? Request Error: TeamAssociatedWithOpenCheck", printed);
            Assert.Contains("\"TeamID\": 1,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A team check is begun for the dining team and a burger ordered, then the team is taken
        /// off the check: the check is service totalled without a team.
        /// </summary>
        [Fact]
        public void RemoveTeamFromOpenCheckUnlinksTheTeam()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "BeginTeamCheck",
                "DialogOk",
                "DataGridRowSelected 0 1",
                "DialogOk",
                "MenuItem 101",
                "RemoveTeamFromOpenCheck",
                "DialogOk",
                "TenderMedia 3",
                "SignOut",
                ""));

            Assert.Contains("< RemoveTeamFromOpenCheck: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Error: TeamDisassociatedWithOpenCheck", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"TeamID\": 0,", posted);
            Assert.DoesNotContain("\"TeamID\": 1,", posted);
        }

        /// <summary>
        /// A team check is begun for the dining team, then its team information is shown: the team
        /// member dialog of the check's team opens. The handler runs the edit of the team without
        /// running the team dialog itself, so it ends cancelled (no message) when it is closed.
        /// </summary>
        [Fact]
        public void ShowTeamCheckInfoOpensTheTeamOfTheCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "BeginTeamCheck",
                "DialogOk",
                "DataGridRowSelected 0 1",
                "DialogOk",
                "MenuItem 101",
                "ShowTeamCheckInfo",
                "DialogOk",
                "TenderMedia 3",
                "SignOut",
                ""));

            Assert.Contains("> ShowTeamCheckInfo\n? Request TeamMember\n", printed.Replace("\r", ""));
            Assert.Contains("< ShowTeamCheckInfo: NoMessage", printed);
            Assert.DoesNotContain("Request NumericEntry: Authorization", printed);
            foreach (string command in new[] { "BeginTeamCheck", "MenuItem", "TenderMedia", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            Assert.Contains("\"TeamID\": 1,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A team is added from the team dialog (its Add button) with the manager as member, then a team check is
        /// begun for it: the check is service totalled with the new team.
        /// </summary>
        [Fact]
        public void AddClickedAddsATeamForTeamChecks()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "CreateTeamMember",
                "@AddClicked",
                "AsciiData 0 Patio",
                "DialogOk",
                "DialogOk 0 0",
                "DialogOk",
                "BeginTeamCheck",
                "DialogOk",
                "DataGridRowSelected 0 2",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "SignOut",
                ""));

            Assert.Contains("TEAM_SERVICE_TEAM_ADDITION | 2, patio", printed);
            Assert.Contains("< CreateTeamMember: OK", printed);
            Assert.Contains("< BeginTeamCheck: OK", printed);
            Assert.Contains("\"TeamID\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The team dialog lists the dining room's employees: a team is added with Morgan and Sam and edited to add
        /// Bailey; at the next start all teams are printed with their members and the new team is deleted; at the
        /// start after that it is gone.
        /// </summary>
        [Fact]
        public void TeamDialogAddsEditsPrintsAndDeletesTeams()
        {
            string added = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "CreateTeamMember",
                "@AddClicked",
                "AsciiData 0 Patio",
                "DialogOk",
                "DialogOk 0 0,1",
                "@EditClicked",
                "DialogOk 0 0",
                "DialogOk",
                "SignOut",
                ""));
            Assert.Contains("TEAM_SERVICE_TEAM_ADDITION | 2, patio | 2, Server, 1, Manager", added);
            Assert.Contains("TEAM_SERVICE_MEMBER_MODIFICATION | 2, patio | 3, Banker", added);
            Assert.Contains("\"ObjectNumber\":2,\"ReturnCode\":0,\"TeamMemberList\":[2,1],", ShellSession.PostingLog());

            string selectTeams = ShellSession.SignIn + "CreateTeamMember\n@TeamList.SelectAll\n@PrintClicked\n";
            string printed = ShellSession.RunOnLastOutput(selectTeams + "@TeamList.SelectedIndex 1\n@DeleteClicked\nDialogOk\nDialogOk\nSignOut\n");
            Assert.Contains("[printer Chit] Dining Team\n[printer Chit]   Morgan Manager\n[printer Chit]   Sam Server\n"
                + "[printer Chit] patio\n[printer Chit]   Bailey Banker\n[printer Chit]   Sam Server\n[printer Chit]   Morgan Manager\n",
                printed.Replace("\r", ""));
            Assert.Contains("TEAM_SERVICE_TEAM_DELETION | 2, patio", printed);
            ShellSession.AssertAllSucceeded(printed);

            string after = ShellSession.RunOnLastOutput(ShellSession.SignIn + "CreateTeamMember\n@TeamList.Count\nDialogOk\nSignOut\n");
            Assert.Contains("= TeamList.Count: 1", after);
        }
    }
}
