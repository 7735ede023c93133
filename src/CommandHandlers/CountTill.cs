/*
 * Counts a till. AllowCommand runs the shared cash-management check with true. RunCommand drives a
 * till receptacle under the count title, with workstation assignment turned off and operator
 * assignment tied to the operator's access.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class CountTill : CashManagementBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.CountTill;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.CountTill;
      }
    }

    protected override CommandResult AllowCommand()
    {
      // A failed check is returned as is; any other result is replaced by CommandResult.Success.
      CommandResult commandResult = this.AllowCashManagementOperation(true);
      if (commandResult.IsFailed)
        return commandResult;
      return CommandResult.Success;
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Count Till"));
      Elmetor.Ops.CashManagement.TillReceptacle tillReceptacle = new Elmetor.Ops.CashManagement.TillReceptacle(this.OP, ETitlesIds.CountTitle);
      // Matches AdjustTillCount: the workstation-assignment requirement is turned off before Count
      // is called.
      tillReceptacle.OpParameters.RequireWorkstationAssignment = false;
      tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = tillReceptacle.Count();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Count Till failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
