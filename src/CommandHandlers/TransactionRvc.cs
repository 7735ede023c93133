/*
 * Switches the pop-up transaction revenue center before a transaction begins. TransactionRvcBase
 * runs the shared flow: IdentifyRvc picks a revenue center id, SetPopUpTransactionRevenueCenter
 * applies it, and the last action records the revenue center name. TransactionRvc finds the id by
 * prompting the user.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TransactionRvcBase : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransNotBegun | TestCashierActive | TestBankEntryRequired | TestServingPeriodValid);
        }

        protected override CommandResult RunCommand()
        {
            DbKey.RevCtrID rvcId;
            CommandResult result = IdentifyRvc(out rvcId);

            if (result.IsFailed)
                return result;

            result = OP.SetPopUpTransactionRevenueCenter(rvcId);

            if (result.IsFailed)
                return result;

            // CS.RvcParm.Name is read after the switch has been applied.
            OP.LastAction = new Action(OP.Text, EActionIds.TransRevCenterUsed, CS.RvcParm.Name);

            return result;
        }

        /// <summary>
        /// The default returns Cancelled with an empty id, so a subclass that does not override it
        /// stops RunCommand before any change.
        /// </summary>
        protected virtual CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            rvcId = new DbKey.RevCtrID();
            return CommandResult.Cancelled;
        }
    }

    internal class TransactionRvc : TransactionRvcBase
    {
        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return OP.PromptForRvc(OpsText.ETitlesIds.TransactionRvc, out rvcId);
        }
    }
}
