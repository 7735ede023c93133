/*
 * Reopens a server bank session. AllowedOffline is turned off. RunCommand asks a receptacle titled
 * for session reopening to reopen the session, and logs a failure before returning it.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class ReopenServerBankSession : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.ReopenServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.ReopenServerBankSession;
      }
    }

    protected override bool AllowedOffline
    {
      get
      {
        // Overrides the inherited true, so this command reports that it is not allowed offline.
        return false;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Reopen Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.SrvBankReopenSessionTitle);
      // The operator is read through CheckSession.EmplSession. Offline support is still turned on
      // for the receptacle itself.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.CheckSession.EmplSession.Operator.AllowAssignedReceptacleAccess;
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      CommandResult commandResult = serverBankReceptacle.ReopenSession();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Reopen Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
