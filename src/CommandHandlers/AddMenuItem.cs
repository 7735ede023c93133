/*
 * Orders a menu item by its number. The command number must lie between 1 and 999999999, the
 * base-class menu-item test gates the command, and MenuItemOrderer.AddByMenuItemNum does the
 * ordering and supplies the result, even with no transaction open.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.Operations;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    class AddMenuItem : CommandHandlerBase
    {        
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 999999999, EErrorIds.INVALID_MENU_ITEM_NUMBER);            
        }

        protected override CommandResult AllowCommand()
        {
            return MenuItemAllowCommand();
        }

        protected override CommandResult RunCommand()
        {            
            // The upper bound 999999999 from ValidateCommandNumber fits in an int (maximum
            // 2147483647), so a number that passed that range check keeps its value through this
            // cast.
            int menuItemId = (int)this.InitiatingCommand.Number;

            return MenuItemOrderer.AddByMenuItemNum(this, menuItemId);
        }
    
        protected override void PostCommand()
        {           
        }
    }
}
