using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check to another check by another RVC.  The user is prompted with
    /// a revenue center.  Checks by Table Number are then gotten from the host.
    /// </summary>
    /// <SubClassInfo>Executed with a command list command.</SubClassInfo>
    internal class AddTransferCheckByTableRvcPrompt :
        AddTransferCheck
    {
        /// <summary>
        /// The user picks the revenue center, and the table lookup then runs in that center.
        /// </summary>
        protected override CommandResult SetRevenueCenter()
        {
            return PromptForAndSetRevenueCenter();
        }

        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            return GetCheckByTableRvc(out checkSummary);
        }
    }
};
