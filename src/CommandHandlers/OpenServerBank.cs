/*
 * Opens a server bank through a receptacle that uses the plain server bank title. It inherits
 * offline permission and server bank checks from ServerBankBaseHandler.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
  internal class OpenServerBank : ServerBankBaseHandler
  {
    protected override TransactionPrivileges TransPrivilege
    {
      get
      {
        return TransactionPrivileges.OpenServerBank;
      }
    }

    protected override EAuthorizationIds AuthorizationId
    {
      get
      {
        return EAuthorizationIds.OpenServerBank;
      }
    }

    protected override CommandResult RunCommand()
    {
      CMLogger.LightLog(() => string.Format("Open Server Bank"));
      Elmetor.Ops.CashManagement.ServerBankReceptacle serverBankReceptacle = new Elmetor.Ops.CashManagement.ServerBankReceptacle(this.OP, ETitlesIds.ServerBank);
      // Only offline support is set. Unlike the other server bank handlers,
      // RequireOperatorToBeAssigned is left as the receptacle was constructed and does not depend
      // on the operator's access.
      serverBankReceptacle.OpParameters.ServerBankOfflineSupported = true;
      CommandResult commandResult = serverBankReceptacle.Open();
      if (commandResult.IsFailed)
        CMLogger.LightLog(() => string.Format("Open Server Bank failed: {0}", commandResult.Format().GetString(this.OP.TransactionState.Languages.DefaultLangID)));
      return commandResult;
    }
  }
}
