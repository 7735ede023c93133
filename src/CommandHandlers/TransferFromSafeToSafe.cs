/*
 * Safe transfer whose destination is a second, newly built safe receptacle with the safe title.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromSafeToSafe : SafeTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new SafeReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
