/*
 * Adjusts a server bank's count sheet. It shares its privilege and authorization ids with the safe
 * count-sheet handler, but the work runs through a server bank receptacle.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustServerBankCountSheet : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.AdjustCountSheet;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.AdjustCountSheet;
      }
    }

    protected override bool AllowedOffline
    {
      get
      {
        // Overrides the base handler's true, so this command reports that it is not allowed
        // offline. RunCommand does not set ServerBankOfflineSupported.
        return false;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Count Sheet Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.CountSheetTitle);
      // The operator here is read through CheckSession.EmplSession rather than OP.EmplSession. The
      // flag is the inverse of the operator's assigned-receptacle access.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.CheckSession.EmplSession.Operator.AllowAssignedReceptacleAccess;
      CommandResult commandResult = serverBankReceptacle.AdjustCountSheet();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Count Sheet Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
