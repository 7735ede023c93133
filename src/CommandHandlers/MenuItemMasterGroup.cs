using System;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Orders a menu item by master group number; unlike MenuItem it is not allowed in void mode
    /// and leaves the return flag as it is.
    /// </summary>
    class MenuItemMasterGroup : CommandHandlerBase
    {
		/// <summary>
        /// This command does work when a transaction does not exit.  In that situation it gets ready for a new transaction.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override bool RestoreMenuLevelsOnFailure()
        {
            return true;
        }
        protected override bool RequiresUIUpdate()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return MenuItemAllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Menu Item by Master Group");

            Int32 value = (Int32)InitiatingCommand.Number;

            CommandResult result = MenuItemOrderer.OrderByMasterGroupNum(this, value);


            logger.End(result);

            return result;
        }

        protected override void PostCommand()
        {

        }
    }
}
