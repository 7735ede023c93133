/*
 * Changes a till's starting amount after three ordered gate checks in AllowCommand: the shared
 * cash-management check, a till being assigned, and the station not being an undocked tablet.
 * RunCommand then drives a till receptacle and logs a failed result.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustTillStartAmount : CashManagementBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.AdjustTillStartAmount;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.AdjustTillStartAmount;
      }
    }

    protected override CommandResult AllowCommand()
    {
      CommandResult commandResult = this.AllowCashManagementOperation(true);
      if (commandResult.IsFailed)
        return commandResult;
      // The checks run in order and the first failure wins. For example, an undocked tablet
      // without a till gets the missing-till error, not the tablet error.
      if (!Elmetor.Ops.Hardware.CashDrawers.HasTillAssigned(this.OP))
        return new CommandResult(EErrorIds.NoTillErrorMessage);
      if (this.OP.MStation.IsUndockedTablet)
        return new CommandResult(EErrorIds.NotSupportedTabletError);
      return CommandResult.Success;
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Starting Amount Till"));
      // The same title id goes to the constructor and to AdjustStartingAmount. Workstation
      // assignment is not turned off here, unlike in the till count handlers.
      Elmetor.Ops.CashManagement.TillReceptacle tillReceptacle = new Elmetor.Ops.CashManagement.TillReceptacle(this.OP, ETitlesIds.TillStaAmTitle);
      tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = tillReceptacle.AdjustStartingAmount(ETitlesIds.TillStaAmTitle, EActionIds.AdjustTillStartingAmount);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Starting Amount Till failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
