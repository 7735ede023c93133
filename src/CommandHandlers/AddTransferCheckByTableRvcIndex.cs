using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check to another check by another RVC.  The revenue center is
    /// taken from the command's index.  Checks by Table Number are then gotten from the host.
    /// </summary>
    /// <SubClassInfo>Executed with a Rvc* command.</SubClassInfo>
    internal class AddTransferCheckByTableRvcIndex :
        AddTransferCheckByTableRvcPrompt
    {
        /// <summary>
        /// Only the way the revenue center is set differs from the prompt variant; the table lookup
        /// is inherited.
        /// </summary>
        protected override CommandResult SetRevenueCenter()
        {
            return SetRevenueCenterFromRvcIndex(InitiatingCommand.Index);
        }
    }
};
