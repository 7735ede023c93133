/*
 * Shared base for bank deposit commands; it overrides the cash management base so that no
 * accounting method is required.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    abstract class BankDepositBaseHandler : CashManagementBaseHandler
    {
        protected override bool AccountingMethodRequired
        {
            get { return false; }
        }
    }
}
