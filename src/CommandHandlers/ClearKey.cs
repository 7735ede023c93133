/*
 * Clears a pending entry. It is accepted with no employee, no operator, no transaction and in void
 * mode, and AllowCommand never refuses it.
 */
namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// CommandHandler to clear a pending entry.
	/// </summary>
	class ClearKey : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return true;
		}

		protected override bool AllowedWithNoOperator()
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
            // The clear call's outcome is not checked; Success is returned whatever it did.
            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);

			return CommandResult.Success;			  
		}
		
	}
}
