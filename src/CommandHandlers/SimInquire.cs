/*
 * Runs an inquire event in an extension application's script, with the key argument given as
 * application:inquire number. While it runs, a handler on the guest check's CheckDetailChanged
 * event raises CS.DoSortCheckDetail, so a script that changes the check gets its detail re-sorted.
 * PostCommand detaches that handler again. RunInquire reports problems as message text, which
 * RunCommand shows untranslated before cancelling.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Checks;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class SimInquire : CommandHandlerBase 
    {
        // handle the GuesCheck.CheckDetailChanged
        protected CheckDetailChangedHandler _checkDetailChangedHandler;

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
            // following two lines is a paranoid safety to try and emsure that the OnCheckDetailChanged method is always called, when it is suppossed to be called
            if (CS != null && CS.GuestCheck != null)
            {
                // add handler for guest check CheckDetailChanged
                _checkDetailChangedHandler = new CheckDetailChangedHandler(OnCheckDetailChanged);
                // The delegate is kept in a field so PostCommand removes the same instance.
                // Without a check session or guest check, nothing is attached.
                CS.GuestCheck.CheckDetailChanged += _checkDetailChangedHandler;
            }

            // A null result means the event ran, and any text is an error to display.
            string errMsg = RunInquire();

            if (errMsg != null)
            {
                OP.ShowErrorNoTranslation(errMsg);
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        ///     method called after the SimInquire command.
        ///     
        ///     Sim inquire commands can perform actions like voiding or discounting check items, 
        ///     which may result in the check totals being modified.
        ///     
        ///     If one of the inquire command (i.e. a command with number 78)  calls the STK_SCREEN() function, the STK_SCREEN() function will 
        ///     raise a CheckDetailChanged event, which will set the CS.CheckSession.DoSortCheckDetail flag. However, if the inquire command
        ///     did not call STK_SCREEN() function, some other mechanism is required in order to call ops into 
        ///     sorting the check and calculating the correct totals. In all other command handlers, this
        ///     task is left to the individual command handler (see all command handlers that set CS.CheckSession.DoSortCheckDetail = true.
        /// </summary>
        protected override void PostCommand()
        {
            try
            {
                // noop
            }
            finally
            {
                // remove handler for guest check CheckDetailChanged
                if (CS != null && CS.GuestCheck != null) 
                {
                    // Removal runs in a finally block, and only when the check session and guest
                    // check still exist.
                    CS.GuestCheck.CheckDetailChanged -= _checkDetailChangedHandler;
                }
            }
        }

        /// <summary>
        /// OnCheckDetailChanged event handler
        /// </summary>
        public void OnCheckDetailChanged()
        {
            // Runs for every detail change during the inquire and only raises the sort flag.
            CS.DoSortCheckDetail = true;
        }

        /// <summary>
        /// 
        /// </summary>
        private string RunInquire()
        {
            // The usage text is returned both when the argument is missing and when it does not
            // split into exactly two parts.
            string errMsg = "Key needs arguments in the form 'extension app #':'inquire number'. For example - 1:1";

            //the number and argument must be specified
            if (InitiatingCommand.Arguments == null || InitiatingCommand.Arguments.Length == 0)
            {
                return errMsg;
            }

            //take the argument from the key - format is 'extension application name':'inquire number'
            string[] keyArgs = InitiatingCommand.Arguments.Split(new char[] { ':' });

            //an inquire number must be specified
            if (keyArgs.Length != 2)
            {
                return errMsg;
            }

            // Splitting on ':' means '1:1' gives application '1' and inquire '1'. 'a:b:c' is
            // rejected, and 'a:' passes with an empty inquire number.
            string inquireNumber = keyArgs[1];
            // The application is looked up by name within the check session's revenue center, and
            // then its already loaded execution environment is fetched. A missing environment, a
            // load error, or an environment whose ContainsSim is false each returns its own
            // message.
            DbExtensionApplication extensionApplication = DS.ReadExtensionApplicationByName(CS.RvcConfig.RevCtrID, keyArgs[0]);
            if (extensionApplication == null)
            {
                return string.Format("Unable to read extension application {0}", keyArgs[0]);
            }

            ExecutionEnvironment execEnv = OP.GetExistingExecutionEnvironment(extensionApplication.Name);
            if (execEnv == null)
            {
                return string.Format("Unable to find extension application {0}", extensionApplication.Name);
            }
            else if (execEnv.LoadErrorText != null)
            {
                return execEnv.LoadErrorText;
            }
            else if (execEnv.ContainsSim == false)
            {
                return string.Format("Extension application not found: {0}", extensionApplication.Name);
            }

            if (OP.OpsContext.EmployeeSignedIn == false)
            {
                // With no employee signed in, IslNewTransaction is called before the event runs.
                OP.IslNewTransaction();
            }

            try
            {
                // Exceptions from the event are turned into their message text instead of
                // propagating.
                execEnv.ExecuteSimEvent(EventTypes.Sim, inquireNumber, true, null);
            }
            catch (Exception exc)
            {
                return exc.Message;
            }

            return null;
        }

    }
}
