/*
 * Base class for transfers out of the safe. RunCommand builds a safe receptacle as the source,
 * asks the subclass for a destination through SetDestinationReceptacle, and passes that
 * destination to Transfer with the Transfer action.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal abstract class SafeTransferHandler : CashManagementBaseHandler
  {
    protected override bool AccountingMethodRequired
    {
      get
      {
        return false;
      }
    }

    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.TransferFromSafe;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.TransferFromSafe;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Transfer from Safe"));
      // No operator-assignment or offline option is set on the safe receptacle before the
      // transfer.
      SafeReceptacle safeReceptacle = new SafeReceptacle(this.OP, ETitlesIds.SafeTitle);
      CommandResult commandResult = safeReceptacle.Transfer(this.SetDestinationReceptacle(), EActionIds.Transfer);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Transfer from Safe failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }

    /// <summary>
    /// Called once per run. Subclasses return either a new receptacle of the destination type or
    /// null, and Transfer receives the result as is.
    /// </summary>
    protected abstract BaseReceptacle SetDestinationReceptacle();
  }
}
