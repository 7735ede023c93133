/*
 * Consolidates server bank sessions. AllowCommand rejects handheld terminals and then runs the
 * shared cash-management check. RunCommand asks a server bank receptacle to consolidate sessions
 * and logs any failure.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class ConsolidateServerBanks : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.ConsolidateServerBanks;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.ConsolidateServerBanks;
      }
    }

    protected override bool AllowedOffline
    {
      get
      {
        // Overrides the inherited true. AllowCommand below passes this value into the
        // cash-management check.
        return false;
      }
    }

    protected override CommandResult AllowCommand()
    {
      // The device check comes first, so a handheld terminal gets the device-type error even when
      // the cash-management check would also fail.
      if (this.OP.IsHandheldTerminal)
        return new CommandResult(EErrorIds.NotSupportedWithCurrentDeviceTypeErrMsg);
      CommandResult commandResult = this.AllowCashManagementOperation(this.AllowedOffline);
      if (commandResult.IsFailed)
        return commandResult;
      return CommandResult.Success;
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Consolidate Server Banks"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.ConsServerBanksTitle);
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.CheckSession.EmplSession.Operator.AllowAssignedReceptacleAccess;
      // The receptacle is marked as supporting offline server banks regardless of the handler's
      // own AllowedOffline value.
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      CommandResult commandResult = serverBankReceptacle.ConsolidateSessions();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Consolidate Server Banks failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
