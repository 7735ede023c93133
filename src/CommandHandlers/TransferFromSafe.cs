/*
 * Safe transfer that supplies null as the destination receptacle.
 */
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
  internal class TransferFromSafe : SafeTransferHandler
  {
    protected override BaseReceptacle SetDestinationReceptacle()
    {
      return null;
    }
  }
}
