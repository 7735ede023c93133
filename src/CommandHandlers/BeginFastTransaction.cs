namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// CommandHandler to begin a new check.
	/// </summary>
	class BeginFastTransaction : BeginCheck
	{
        #region Private methods

        /// <summary>
        /// Since we use both BeginCheck and BeginFastTransaction
        /// we wrote specialized funtionality to handle the differences.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Begin Fast transaction");

            // The flag is set before the shared begin logic runs, and cleared again if it fails,
            // so a failed start never leaves it set.
            CS.GuestCheck.BegunAsFastTransaction = true;
           
            CommandResult result = BeginCheckOrFastTrans();
    
            if (result.IsFailed)
            {
                CS.GuestCheck.BegunAsFastTransaction = false;
            }
            logger.End(result);
            return result;
        }

        #endregion
    }
}
