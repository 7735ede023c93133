namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Template for a new CommandHandler.
	/// </summary>
	class _CommandTemplate : CommandHandlerBase
	{
		/// <summary>
		/// Every handler answers these permission questions before AllowCommand and RunCommand run.
		/// </summary>
		protected override bool AllowedWithNoEmployee()
		{
			return true; // escape, logon, etc
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true; // escape, refresh, control, logon, etc
		}

		/// <summary>
		/// NotImplemented stops a copied template from doing anything until it is filled in.
		/// </summary>
		protected override CommandResult AllowCommand()
		{
			return CommandResult.NotImplemented;
		}

		protected override CommandResult RunCommand()
		{
			return CommandResult.NotImplemented;
		}
	}
}
