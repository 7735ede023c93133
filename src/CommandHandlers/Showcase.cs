/*
 * Two diagnostic commands: one forwards a navigation item selection carried in the command data as
 * a processor event, and the other throws an exception on purpose. Both run with no employee and
 * no transaction.
 */
using System;
using System.Windows;

using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class NavigationItemSelected : CommandHandlerBase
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
            // Command data of any other type, or null, gives null from the as cast. In that case
            // the command succeeds without raising anything.
            Elmetor.PosCore.Extensibility.Ops.OpsNavigationItemSelectedArgs naveArgs = this.InitiatingCommand.Data as Elmetor.PosCore.Extensibility.Ops.OpsNavigationItemSelectedArgs;
            if (naveArgs != null)
            {
                OP.RaiseEvent(naveArgs);
            }

            return CommandResult.Success;
        }
    }


    /// <summary>
    /// 
    /// </summary>
    class GenerateException : CommandHandlerBase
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
            // gather some stats to make the exception unique
            DateTime now = DateTime.Now;
            // Never returns. The message includes the local date and time, so two generated
            // exceptions have the same text only when raised within the same second.
            throw new Exception(string.Format("OPS exception purposefully generated on {0} {1}", now.ToShortDateString(), now.ToLongTimeString()));
        }
    }
}
