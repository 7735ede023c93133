/*
 * Records a pay-out from the till in this station's drawer. AllowCommand requires the shared
 * check, a till in a drawer and a station that is not an undocked tablet. RunCommand sends the
 * pay-out identifiers through the shared PayInPayOut routine on a receptacle titled CMPayOut,
 * returning its result and logging any failure.
 */
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Hardware;

namespace Elmetor.Ops.CommandHandlers
{
    internal class PayOutTill : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_PayInTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.PayInTill; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            // A station whose drawers hold no till fails with UnitTillNotSelected before the
            // tablet check runs.
            if (!CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(EErrorIds.UnitTillNotSelected);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Pay Out Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMPayOut);
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // The transaction type, coinage journal id, journal type, action id and printing id
            // all take their pay-out values, matching PayInTill's pay-in call.
            CommandResult result = myReceptacle.PayInPayOut(CMTransactionType.PayOut, EJournalIds.PayOutCoinage, JournalType.PayOut, 
                EActionIds.CMPayOut, EPrintingIds.PayOut);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Pay Out Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
