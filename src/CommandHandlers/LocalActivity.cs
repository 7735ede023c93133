/*
 * Marks local activity as complete by returning the transaction state to AssembleLine; it is
 * accepted with no employee, no transaction and in void mode, and never refuses.
 */
namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// All local activity is complete
	/// </summary>
	class LocalActivity : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return true;
		}
	
		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}
		
		protected override bool AllowedInVoidMode()
		{
			return true;
		}
	
		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}

		protected override CommandResult RunCommand()
		{
			TransState = ETransState.AssembleLine;
			return CommandResult.Success;
		}		
	}
}
