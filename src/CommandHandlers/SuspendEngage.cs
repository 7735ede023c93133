/*
 * Turns Engage off for the processor and, when nobody is signed in, returns to the login page.
 * With an employee signed in, the current page stays.
 */
namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class SuspendEngage : CommandHandlerBase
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
            // The disabled flag is set on every path, before any navigation.
            OP.EngageDisabled = true;

            if (OP.OpsContext.EmployeeSignedIn == false)
            {
                OP.GoToLoginPage();
            }
            return CommandResult.Success;
        }
    }
}
