/*
 * Safe transfer whose destination is a new petty cash receptacle built with the safe title.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromSafeToPettyCash : SafeTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new PettyCashReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
