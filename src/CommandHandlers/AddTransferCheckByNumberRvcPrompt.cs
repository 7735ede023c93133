using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check to another check by another RVC.  The user is prompted with
    /// a regvenue center.  Checks by Check Number are then gotten from the host that match
    /// the number.
    /// </summary>
    /// <SubClassInfo>Executed with a command list command.</SubClassInfo>
    internal class AddTransferCheckByNumberRvcPrompt : AddTransferCheck
    {
        /// <summary>
        /// The revenue center is chosen by prompt before the check lookup, so the number search
        /// runs against that center.
        /// </summary>
        protected override CommandResult SetRevenueCenter()
        {
            return PromptForAndSetRevenueCenter();
        }

        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary = null;
            // Matching checks by number come from the selected revenue center.
            return GetCheckByNumberRvc(out checkSummary);
        }
    }
};
