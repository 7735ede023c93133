/*
 * Counts a server bank. The handler inherits offline permission and server bank checks. RunCommand
 * sets up a receptacle under the count title, calls its Count, and returns that result after
 * logging any failure.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class CountServerBank : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.CountServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.CountServerBank;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Count Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.CountTitle);
      // Reads the operator from CheckSession.EmplSession. Operators with assigned-receptacle
      // access are not required to be assigned.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.CheckSession.EmplSession.Operator.AllowAssignedReceptacleAccess;
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // The receptacle's result is returned whether it succeeded or failed; only a failure is
      // logged.
      CommandResult commandResult = serverBankReceptacle.Count();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Count Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
