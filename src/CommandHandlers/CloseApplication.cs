/*
 * Closes the application, but only when no transaction has begun, the AppClose supervisor
 * privilege is granted and the user confirms.
 */
namespace Elmetor.Ops.CommandHandlers
{
	class CloseApplication : CommandHandlerBase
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
			// A refused privilege gives Cancelled rather than an error result.
			if(!OP.CheckEmployeeSupervisorPriv(PosCore.DataStore.SupervisorPrivileges.AppClose, OpsText.EAuthorizationIds.PRIVACT_CLOSEAPP))
			{
				return CommandResult.Cancelled;
			}

			// Declining still returns Success with nothing closed; AutoTest is told before the
			// close call.
			if(OP.AskQuestion(OpsText.EConfirmIds.ASK_CLOSEAPP))
			{
				OP.AutoTest.OnCloseApplication();
				OP.CloseApplication();
			}

			return CommandResult.Success;			  
		}
		
	}
}
