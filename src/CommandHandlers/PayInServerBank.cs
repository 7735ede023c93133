/*
 * Records a pay-in to a server bank. RunCommand configures a receptacle and calls PayInPayOut with
 * the pay-in transaction type and the matching journal, journal type, action and printing ids.
 * PayOutServerBank uses the same privilege, authorization and call, but with the pay-out ids.
 */
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class PayInServerBank : ServerBankBaseHandler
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
        // Returns the same true the base handler gives, so the command stays allowed offline.
        return true;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Paid In Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.SrvBankPayInTitle);
      serverBankReceptacle.OpParameters.RequireOperatorToBeAssigned = !this.OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      // Each of the five arguments is the pay-in variant; PayOutServerBank swaps all five for
      // their pay-out counterparts.
      CommandResult commandResult = serverBankReceptacle.PayInPayOut(CMTransactionType.PayIn, EJournalIds.PayInSrvBank, JournalType.PayInSrvBank, EActionIds.PayIn, EPrintingIds.PayIn);
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Paid In Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
