/*
 * Deposits server bank funds. It uses the base server bank gate unchanged and hands the deposit to
 * a receptacle titled for server bank deposits. A failed result is logged with its message in the
 * default language and then returned.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class DepositServerBankFunds : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.DepositServerBankFunds;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.DepositServerBankFunds;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Deposit Cash Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.DepSrvBank);
      // Offline support is turned on before the deposit, in line with the inherited AllowedOffline
      // of true.
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // True only when the operator lacks assigned-receptacle access.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = serverBankReceptacle.DepositFunds();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Deposit Cash Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
