/*
 * Closes a server bank by deactivating its receptacle with the Close action. The handler gets
 * offline permission and server bank checks from ServerBankBaseHandler and uses the base
 * AllowCommand unchanged.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class CloseServerBank : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.CloseServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.CloseServerBank;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Close Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.ServerBankCloseTitle);
      // Turns on offline support, in line with the inherited AllowedOffline of true.
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      // Deactivate takes the action id, so closing is expressed as a deactivation tagged with
      // EActionIds.Close.
      CommandResult commandResult = serverBankReceptacle.Deactivate(EActionIds.Close);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Close Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
