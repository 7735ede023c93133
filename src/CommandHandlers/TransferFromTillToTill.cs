/*
 * Till transfer command whose destination is another new till receptacle titled CMTransfer, built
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
    internal class TransferFromTillToTill : TillTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new TillReceptacle(OP, ETitlesIds.CMTransfer);
        }
    }
}
