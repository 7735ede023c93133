/*
 * Server bank transfer whose destination is a new till receptacle built with the safe title.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromServerBankToTill : ServerBankTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new TillReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
