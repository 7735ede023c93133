/*
 * Safe transfer whose destination is a new server bank receptacle, built with the safe title id.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromSafeToServerBank : SafeTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return new ServerBankReceptacle(this.OP, ETitlesIds.SafeTitle);
    }
  }
}
