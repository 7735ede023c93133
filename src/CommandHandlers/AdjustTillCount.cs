/*
 * Adjusts a till's count. Unlike the server bank handlers, it derives directly from
 * CashManagementBaseHandler and runs its own permission check in AllowCommand before RunCommand
 * drives a till receptacle.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustTillCount : CashManagementBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.AdjustTillCount;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.AdjustTillCount;
      }
    }

    protected override CommandResult AllowCommand()
    {
      // Passes true where the safe count-sheet handler passes false. A failed check is returned as
      // is; anything else becomes Success.
      CommandResult commandResult = this.AllowCashManagementOperation(true);
      if (commandResult.IsFailed)
        return commandResult;
      return CommandResult.Success;
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Count Till"));
      Elmetor.Ops.CashManagement.TillReceptacle tillReceptacle = new Elmetor.Ops.CashManagement.TillReceptacle(this.OP, ETitlesIds.AdjustCountTitle);
      // Turns off the workstation-assignment requirement for this adjustment; the starting-amount
      // handler leaves it as constructed.
      tillReceptacle.OpParameters.RequireWorkstationAssignment = false;
      tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = tillReceptacle.AdjustCount(EErrorIds.NoCountesAdjustedError);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Count Till failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
