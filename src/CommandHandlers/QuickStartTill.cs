/*
 * Starts a till in the signed-in operator's own cash drawer in one step. AllowCommand rejects HTML
 * displays, a failed shared check, stations without drawers and undocked tablets. It then reads
 * the operator's drawer into defaultCashDrawer, checks its range and checks that drawer is free.
 * RunCommand passes the stored drawer to QuickStart, so AllowCommand must succeed first, otherwise
 * the field still holds -1.
 */
using System.Linq;
using System.Text;
using Elmetor.Ops.Hardware;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class QuickStartTill : CashManagementBaseHandler
    {
        /// <summary>
        /// Holds -1 until AllowCommand reads the operator's drawer, and RunCommand passes on
        /// whatever value it holds.
        /// </summary>
        private int defaultCashDrawer = -1;

        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_QuickStartTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.QuickStartTill; }
        }

        protected override CommandResult AllowCommand()
        {
            if(OP.OpsContext.GetDisplayType() == DisplayType.HTML)
            {
                return new CommandResult(EErrorIds.ActionNotAllowed_CO2);
            }

            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            if (CS.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.CashDrawersNotConfigured);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            //get the cashdrawer from the users settings
            defaultCashDrawer = OP.CheckSession.EmplSession.Operator.CashDrawer;

            // Valid drawers run from 1 to the station's drawer count, so with 2 drawers the values
            // 0 and 3 both fail with NoCashDrawerAssignment.
            if (defaultCashDrawer < 1 || defaultCashDrawer > OP.UwsDef.CashDrawers)
            {
                return new CommandResult(EErrorIds.NoCashDrawerAssignment);
            }

            //validate default drawer is free
            switch (defaultCashDrawer)
            {
                case 1:
                    if (CashDrawers.DrawerOneHasTillAssigned(OP))
                    {
                        return new CommandResult(EErrorIds.UnitTillAlreadyAssigned);
                    }
                    break;
                case 2:
                    if (CashDrawers.DrawerTwoHasTillAssigned(OP))
                    {
                        return new CommandResult(EErrorIds.UnitTillAlreadyAssigned);
                    }
                    break;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Quick Start Till");
            // No OpParameters are set here, unlike most till handlers in this set.
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMCountSheet);

            CommandResult result = myReceptacle.QuickStart(defaultCashDrawer);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Quick Start Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
