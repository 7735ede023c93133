/*
 * Base class for transfers out of a server bank. RunCommand builds a server bank receptacle as the
 * source, sets its operator-assignment rule, and transfers to whatever SetDestinationReceptacle
 * returns. AllowedOffline is overridden to false.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal abstract class ServerBankTransferHandler : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.TransferFromServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.TransferFromServerBank;
      }
    }

    protected override bool AllowedOffline
    {
      get
      {
        return false;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Transfer from Server Bank"));
      // The nested initializer sets the flag on the existing OpParameters object instead of
      // assigning a new one. Offline support is not set here.
      CommandResult commandResult = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.SafeTitle)
      {
        OpParameters = {
          RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess
        }
      }.Transfer(this.SetDestinationReceptacle(), EActionIds.Transfer);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Transfer from Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }

    /// <summary>
    /// Each concrete subclass returns either a new destination receptacle or null.
    /// </summary>
    protected abstract BaseReceptacle SetDestinationReceptacle();
  }
}
