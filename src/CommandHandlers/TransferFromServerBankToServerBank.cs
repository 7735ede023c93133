/*
 * Server bank transfer into another server bank: the destination is a second receptacle of the
 * source's own type, created with the safe title.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromServerBankToServerBank : ServerBankTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
