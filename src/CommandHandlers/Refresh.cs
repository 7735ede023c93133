namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// CommandHandler to refresh/restart the transaction.
	/// This might become an AllCommunicate command that will recalculate
	/// the check and prices, the display and then continue.
	/// </summary>
	class Refresh : CommandHandlerBase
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
			// Recalculation, sorting and automatic discounts are requested only for an active
			// check.
			if(CS.GuestCheck.CheckTransactionIsActive)
			{
				CS.DoCalculateTotals = true;
				CS.DoSortCheckDetail = true;
                CS.AddAutomaticDiscounts = true;
            }
			// The state is reset to AssembleLine even with no active transaction.
			TransState = ETransState.AssembleLine;
			
			return CommandResult.Success;
		}

	}
}
