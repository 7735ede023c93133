/*
 * Changes the starting amount of a server bank. RunCommand builds a receptacle under the server
 * bank start-amount title, turns on offline support and sets the operator-assignment rule. It then
 * asks the receptacle to adjust the starting amount, logs a failure, and returns the result
 * unchanged.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustServerBankStartAmount : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.AdjustServerBankStartAmount;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.AdjustServerBankStartAmount;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Start Amount Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.ServerBankStartAmTitle);
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // True only when the operator lacks assigned-receptacle access.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      // The adjustment call receives its own title id and action id, separate from the title given
      // to the constructor.
      CommandResult commandResult = serverBankReceptacle.AdjustStartingAmount(ETitlesIds.SrvBankStaAmAdjustTitle, EActionIds.AdjustServerBankStartingAmount);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Start Amount Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
