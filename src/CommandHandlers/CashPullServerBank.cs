/*
 * Performs a cash pull from a server bank. It inherits offline permission and server bank checks
 * from ServerBankBaseHandler and hands the pull to a configured server bank receptacle.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class CashPullServerBank : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.CashPullServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.CashPullServerBank;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Cash Pull Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.ServerBankCashPullTitle);
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // Operator assignment is required exactly when the operator lacks assigned-receptacle
      // access: access true gives false, and access false gives true.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = serverBankReceptacle.CashPull();
      // The failure message is formatted inside the lambda, so it is only built if the logger
      // invokes it.
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Cash Pull Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
