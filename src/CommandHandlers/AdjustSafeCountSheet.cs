/*
 * Runs the count-sheet adjustment on the safe. AllowCommand gates it through the shared
 * cash-management check. RunCommand then builds a safe receptacle titled for the count sheet,
 * delegates the work to it, and logs any failure in the default language.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class AdjustSafeCountSheet : SafeBaseHandler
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

    protected override CommandResult AllowCommand()
    {
      // The false argument takes the same place that ConsolidateServerBanks fills from its
      // AllowedOffline value. A failed result is returned unchanged; any other result is replaced
      // by a fresh Success.
      CommandResult commandResult = this.AllowCashManagementOperation(false);
      if (commandResult.IsFailed)
        return commandResult;
      return CommandResult.Success;
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Adjust Count Sheet Safe"));
      CommandResult commandResult = new Elmetor.Ops.CashManagement.SafeReceptacle(this.OP, ETitlesIds.CountSheetTitle).AdjustCountSheet();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Adjust Count Sheet Safe failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
