/*
 * Server bank transfer whose destination is a new safe receptacle, also built with the safe title.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromServerBankToSafe : ServerBankTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new SafeReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
