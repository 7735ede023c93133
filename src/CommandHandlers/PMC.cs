using Elmetor.Ops.PMC;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Opens the PMC home page for a signed-in employee whose role grants RunPmc. One HomePage is
    /// kept in a static field and reused; its processor and privilege set are refreshed on every
    /// run, and OP.PmcHomePageActivated stops it from being pushed again while already active.
    /// </summary>
    class PMC : CommandHandlerBase
    {
        #region Private members

        /// <summary>
        /// Static, so every PMC handler shares it; it is created on the first run that passes the
        /// privilege check.
        /// </summary>
        private static HomePage _pmcPage;

        #endregion

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {
            if (!CS.EmplSession.RolePrivileges.RunPmc)
            {
                return new CommandResult(OpsText.EErrorIds.END_TASK_ACCESS_DENIED);
            }
            if (_pmcPage == null)
            {
                _pmcPage = new HomePage();
            }
            _pmcPage.OpsProcessor = OP;
            _pmcPage.RolePrivilegeSet = CS.EmplSession.RolePrivileges;

            if (!OP.PmcHomePageActivated)
            {               
                OP.PushStackableRequest(_pmcPage);
            }

            OP.PmcHomePageActivated = true;
            return CommandResult.Success;
        }
    }
}
