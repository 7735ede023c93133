/*
 * Removes the till from this station's cash drawer. AllowCommand requires the shared check, at
 * least one configured drawer, a station that is not an undocked tablet and a till in a drawer,
 * checked in that order. RunCommand builds a receptacle titled CMSetCashOnHand, requires operator
 * assignment only for operators without AllowAssignedReceptacleAccess, calls
 * UnassignFromCashDrawer and logs any failure.
 */
using System.Text;
using Elmetor.Ops.Hardware;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class RemoveTillFromCashDrawer : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_UnassignTillFromCashDrawer; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.UnassignTillFromCashDrawer; }
        }

        protected override CommandResult AllowCommand()
        {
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

            // Checked last, so an undocked tablet reports the tablet error even when no till is
            // assigned.
            if (!CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(EErrorIds.UnitTillNotSelected);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Unassign Till From Cash Drawer");
            // The receptacle title is CMSetCashOnHand rather than a removal title.
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMSetCashOnHand);
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.UnassignFromCashDrawer();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Unassign Till From Cash Drawer failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
