using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Prompt for and set the RVC then get a check list from the host and allow 
    /// selection.
    /// </summary>
    /// <SubClassInfo>Executed with a command list command.</SubClassInfo>
    internal class AddTransferCheckFromListRvc : AddTransferCheckSlu
    {
        /// <summary>
        /// Same list selection as the lookup variant, but the list comes from the revenue center
        /// the user picks.
        /// </summary>
        protected override CommandResult SetRevenueCenter()
        {
            return PromptForAndSetRevenueCenter();
        }

        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            return GetCheckByList(out checkSummary);
        }
    }
};
