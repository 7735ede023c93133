/*
 * Adjusts a server bank's count. The class inherits offline permission and server bank checks from
 * ServerBankBaseHandler. RunCommand configures a server bank receptacle before asking it to adjust
 * the count, and logs the rendered message when that fails.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustServerBankCount : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.AdjustServerBankCount;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.AdjustServerBankCount;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Count Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.AdjustCountTitle);
      // Turns on offline support on the receptacle, in line with the AllowedOffline value of true
      // inherited from ServerBankBaseHandler.
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // An operator with assigned-receptacle access gets false here, so no assignment is required;
      // without that access the flag becomes true.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = serverBankReceptacle.AdjustCount(EErrorIds.NoServerBankCountsAdjustedError);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Count Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
