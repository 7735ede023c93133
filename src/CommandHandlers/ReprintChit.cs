/*
 * Hands the open guest check and the processor to DTOChitHelper.DTOChit with the flag false, then
 * reports Success. Its permission check returns Cancelled without testing any state.
 */
using Elmetor.Ops;
using Elmetor.Ops.DTO;
using Elmetor.Ops.State;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
	internal class ReprintChit : Elmetor.Ops.CommandHandlers.CommandHandlerBase
	{
        #region Overrides
		protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            DTOChitHelper.DTOChit(CS.GuestCheck, OP, false);
            return CommandResult.Success;
        }

        #endregion
    }
}
