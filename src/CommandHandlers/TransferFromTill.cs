/*
 * Till transfer command that passes Transfer a null destination instead of building a receptacle.
 */
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferFromTill : TillTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return null;
        }
    }
}
