/*
 * Minimizes the application when no transaction has begun, the AppMinimize supervisor privilege is
 * granted and the user confirms. A refused privilege gives Cancelled; declining the question gives
 * Success with nothing done.
 */
namespace Elmetor.Ops.CommandHandlers
{
	class MinimizeApplication : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return true;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
            return TestState(TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
		{
    		if(!OP.CheckEmployeeSupervisorPriv(PosCore.DataStore.SupervisorPrivileges.AppMinimize, OpsText.EAuthorizationIds.PRIVACT_MINIMIZEAPP))
			{
				return CommandResult.Cancelled;
			}

			if(OP.AskQuestion(OpsText.EConfirmIds.ASK_MINIMIZEAPP))
			{
				OpsProcessor.ApplicationContext.MinimizeApplication();
				// The state goes back to AssembleLine only when the minimize actually ran.
				TransState = ETransState.AssembleLine;
			}

			return CommandResult.Success;			  
		}
		
	}
}
