/*
 * Orders a menu item by its number, passing the command's number, text, optional item data and
 * index to MenuItemOrderer, and afterwards marks the check for automatic discounts. The overrides
 * let it run without a transaction and in void mode, and they control whether menu levels are
 * restored when ordering fails.
 */
using System;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    class MenuItem : CommandHandlerBase
    {
        /// <summary>
        /// This command does work when a transaction does not exit.  In that situation it gets ready for a new transaction.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool RestoreMenuLevelsOnFailure()
        {
            // Menu levels are kept on failure only when events reporting is on, nothing was
            // entered this round, and the event detail and both event menu levels are all greater
            // than 0; every other case restores them.
            if (OP.TransactionState.PropertyParm.General.EnableEventsReporting && !CS.GuestCheck.CheckItemEnteredThisRound())
            {
                if (CS.GuestCheck.EventDefDtlID > 0 &&
                    CS.GuestCheck.EventMainMenuLevel > 0 &&
                    CS.GuestCheck.EventSubMenuLevel > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }
        protected override bool RequiresUIUpdate()
        {
            return true;
        }
        protected override void PostCommand()
        {
            CS.TF_RETURN = false;
        }

        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 999999999, EErrorIds.InvalidItemNumber);
        }

        protected override CommandResult AllowCommand()
        {
            return MenuItemAllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Menu Item");

            MenuItemNumberParameters parameters = new MenuItemNumberParameters((Int32)InitiatingCommand.Number, InitiatingCommand.Text, OP);
            if (InitiatingCommand.Data != null && InitiatingCommand.Data is MenuItemCommandData)
            {
                parameters.CommandData = (MenuItemCommandData)InitiatingCommand.Data;
            }

            // The index carries the condiment group or combo side for the orderer.
            parameters.CondimentGroupOrComboSide = (Int32)InitiatingCommand.Index;

            CommandResult result = MenuItemOrderer.OrderByMenuItemNum(this, parameters);

            logger.End(result);

            // Set whatever the result, including failures.
            CS.AddAutomaticDiscounts = true;
            return result;
        }
    }
}
