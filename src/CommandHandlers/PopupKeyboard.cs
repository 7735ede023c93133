
/*
 * Two handlers show a popup keypad, one numeric and one alphanumeric, and copy whatever the
 * operator typed into the keyboard buffer. Both build the request, give it the current OpsContext,
 * and initialise it before running it. Both then return to line assembly, whether or not anything
 * was entered.
 */
namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class PopupNumericKeyboard : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            OpsPopupNumericEntryRequest pkReq = new OpsPopupNumericEntryRequest(false);

            pkReq.OpsContext = OP.OpsContext;
            ((ICommandProcessor)pkReq).Initialize();
            // The buffer is replaced only when the request run succeeds and the entry is
            // non-empty. A cancelled or empty popup leaves the buffer as it was.
            if (OP.RunRequest(pkReq))
            {
                if (string.IsNullOrEmpty(pkReq.EntryArea) == false)
                {
                    OP.SetKeyboardBuffer(pkReq.EntryArea);
                }
            }

            // Line assembly is set on every path, including a cancelled popup.
            TransState = ETransState.AssembleLine;

            return CommandResult.Success;
        }

    }


    /// <summary>
    /// 
    /// </summary>
    class PopupAlphaNumericKeyboard : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            // Caps lock starts on or off according to the revenue center format option, read
            // through the static check session.
            OpsPopupAlphaNumericEntryRequest pkReq = new OpsPopupAlphaNumericEntryRequest(OpsProcessor.CheckSession.RvcParm.Format.EnableCapsLockOnStart);

            pkReq.OpsContext = OP.OpsContext;
            ((ICommandProcessor)pkReq).Initialize();
            if (OP.RunRequest(pkReq))
            {
                if (string.IsNullOrEmpty(pkReq.EntryArea) == false)
                {
                    OP.SetKeyboardBuffer(pkReq.EntryArea);
                }
            }

            // As with the numeric keypad, line assembly is restored whether or not text was
            // copied.
            TransState = ETransState.AssembleLine;

            return CommandResult.Success;
        }

    }
}
