/*
 * Opens the cash management dashboard page. AllowCommand refuses HTML displays, runs the shared
 * cash management permission check, and refuses when configuration hides all five receptacle tabs.
 * RunCommand keeps one dashboard in a static field shared by every handler instance. The first run
 * builds it, and later runs copy current configuration and operator settings onto it and rebuild
 * its receptacle lists. The page is pushed only while OP.CashManagementDashboardPageActivated is
 * false, and the flag is then set so that a repeated command does not push it again.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement.Dashboard;

namespace Elmetor.Ops.CommandHandlers
{

    /// <summary>
    /// This operation is used to view the cash management dashboard.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    class CashManagementDashboard : CashManagementBaseHandler
    {
        /// <summary>
        /// Created on first use and never cleared here, so later runs refresh this instance instead
        /// of building a new one.
        /// </summary>
        private static Elmetor.Ops.CashManagement.Dashboard.CashManagementDashboard _cashManagementDashboard = null;

        #region Overrides

        protected override TransactionPrivileges TransPrivilege
        {
            get { return (TransactionPrivileges.CASH_MANAGEMENT_DASHBOARD); }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return (EAuthorizationIds.CASH_MANAGEMENT_DASHBOARD); }
        }

        /// <summary>
        /// Check security and continue from there.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            if (OP.OpsContext.GetDisplayType() == DisplayType.HTML)
            {
                return new CommandResult(EErrorIds.DASHBOARD_HTML_NOT_SUPPORTED);
            }

            CommandResult result = AllowCashManagementOperation(false);
            if (result.IsFailed)
                return result;

            // The command is refused only when all five Hide flags are set; one visible tab is
            // enough to proceed.
            if (OP.CheckSession.RvcParm.CmParameter.HideBankDepositsOnDashboard && OP.CheckSession.RvcParm.CmParameter.HidePettyCashDepositsOnDashboard && 
                OP.CheckSession.RvcParm.CmParameter.HideSafesOnDashboard && OP.CheckSession.RvcParm.CmParameter.HideServerBanksOnDashboard && 
                OP.CheckSession.RvcParm.CmParameter.HideTillsOnDashboard)
            {
                return new CommandResult(EErrorIds.DASHBOARD_NO_RECEPTACLE_VISIBLE);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (_cashManagementDashboard == null)
                _cashManagementDashboard = new Elmetor.Ops.CashManagement.Dashboard.CashManagementDashboard(OP);
            else
            {
                // We are adding these properties to make sure they work if there is a configuration update
                _cashManagementDashboard.CashManagementInfo.DisplayEmployeeFirstForTillsOnDashboard = OP.CheckSession.RvcParm.CmParameter.DisplayEmployeeFirstForTillsOnDashboard;
                // Taken from the operator running this command, so a reused dashboard reflects
                // whoever opened it last.
                _cashManagementDashboard.CashManagementInfo.ViewBlindTotals = OP.EmplSession.Operator.ViewBlindTotals;
                _cashManagementDashboard.CashManagementInfo.ViewBankDepositTab = !OP.CheckSession.RvcParm.CmParameter.HideBankDepositsOnDashboard;
                _cashManagementDashboard.CashManagementInfo.ViewPettyCashTab = !OP.CheckSession.RvcParm.CmParameter.HidePettyCashDepositsOnDashboard;
                _cashManagementDashboard.CashManagementInfo.ViewSafeTab = !OP.CheckSession.RvcParm.CmParameter.HideSafesOnDashboard;
                _cashManagementDashboard.CashManagementInfo.ViewServerBankTab = !OP.CheckSession.RvcParm.CmParameter.HideServerBanksOnDashboard;
                _cashManagementDashboard.CashManagementInfo.ViewTillTab = !OP.CheckSession.RvcParm.CmParameter.HideTillsOnDashboard;
                _cashManagementDashboard.CashManagementInfo.SetPrimaryCurrencyClass();
                // The lists are rebuilt after the tab flags are copied, so they follow any changed
                // configuration.
                _cashManagementDashboard.CashManagementInfo.RebuildReceptacleLists(false);

            }

            // Pushing only while the flag is false keeps a second copy of the page off the stack.
            if (OP.CashManagementDashboardPageActivated == false)
            {
                OP.PushStackableRequest(_cashManagementDashboard);
            }

            OP.CashManagementDashboardPageActivated = true;

            return CommandResult.Success;
        }

        #endregion
    }
}
