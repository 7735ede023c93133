/*
 * Records a pay-in to the till in this station's drawer. AllowCommand requires the shared check, a
 * till in a drawer and a station that is not an undocked tablet. RunCommand sends the pay-in
 * identifiers through the shared PayInPayOut routine on a receptacle titled CMPayIn and logs any
 * failure.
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
    internal class PayInTill : CashManagementBaseHandler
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
            CMLogger.LightLog(() => "Pay In Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMPayIn);
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // PayOutTill calls the same routine with the pay-out type, journal, action and
            // printing ids; these five arguments are all that tell the two commands apart.
            CommandResult result = myReceptacle.PayInPayOut(CMTransactionType.PayIn, EJournalIds.PayInCoinage, JournalType.PayIn, 
                EActionIds.CMPayIn, EPrintingIds.PayIn);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Pay In Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
