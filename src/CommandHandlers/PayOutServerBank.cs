/*
 * Records a pay-out from a server bank through the same PayInPayOut path as PayInServerBank. It
 * differs only in its title and in the five ids that select the pay-out side, and it shares its
 * privilege and authorization with the pay-in handler.
 */
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class PayOutServerBank : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.PayInOutServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.PayInOut;
      }
    }

    protected override bool AllowedOffline
    {
      get
      {
        // Restates the base handler's true, keeping the command allowed offline.
        return true;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Paid Out Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.SrvBankPayOutTitle);
      // Operator assignment is required only when the operator lacks assigned-receptacle access.
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // The transaction type, journal id, journal type, action and printing id all name the
      // pay-out variant, matching the pay-in call one for one.
      CommandResult commandResult = serverBankReceptacle.PayInPayOut(CMTransactionType.PayOut, EJournalIds.PayOutSrvBank, JournalType.PayOutSrvBank, EActionIds.PayOut, EPrintingIds.PayOut);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Paid Out Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
