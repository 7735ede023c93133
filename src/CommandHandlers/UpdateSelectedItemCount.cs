/*
 * Updates the selected item's count through MenuItemOrderer, passing this handler. Unlike most
 * handlers here, it refuses to run with no employee or no transaction, and AllowCommand adds no
 * further test.
 */
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
	class UpdateSelectedItemCount : CommandHandlerBase
	{
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return MenuItemOrderer.UpdateSelectedItemCount(this);            
        }
    }
}
