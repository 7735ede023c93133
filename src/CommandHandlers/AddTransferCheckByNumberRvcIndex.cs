using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check to another check by another RVC.  The revenue center is
    /// taken from the command's index.  Checks by Check Number are then gotten from the host that match
    /// the number.
    /// </summary>
    /// <SubClassInfo>Executed with a Rvc* command.</SubClassInfo>
    internal class AddTransferCheckByNumberRvcIndex : AddTransferCheck
    {
        /// <summary>
        /// The revenue center comes from the command's index instead of a prompt, so no revenue
        /// center dialog is shown.
        /// </summary>
        protected override CommandResult SetRevenueCenter()
        {
            return SetRevenueCenterFromRvcIndex(InitiatingCommand.Index);
        }

        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            return GetCheckByNumberRvc(out checkSummary);
        }
    }
};
