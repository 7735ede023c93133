/*
 * Till transfer command whose destination is a new petty cash receptacle titled CMTransfer, built
 * each time the base asks.
 */
using Elmetor.Ops.Hardware;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TransferFromTillToPettyCash : TillTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new PettyCashReceptacle(OP, ETitlesIds.CMTransfer);
        }
    }
}
