/*
 * Refreshes the open check SLU data held by P2PCheckInfoRepository.Instance, with no employee,
 * transaction or privilege needed. A refresh that returns false ends with
 * CheckManagementIsNotWorking. On success the transaction state moves to AssembleLine.
 */
using Elmetor.PosCore.CheckSharing;

namespace Elmetor.Ops.CommandHandlers
{
    internal class UpdateOpenCheckSLU : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            bool anySluExists;

            if (!P2PCheckInfoRepository.Instance.UpdateP2POpenCheckSluData(out anySluExists))
            {
                return new CommandResult(OpsText.EErrorIds.CheckManagementIsNotWorking);
            }

            TransState = ETransState.AssembleLine;
            return CommandResult.Success;
        }

    }
}
