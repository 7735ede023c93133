using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Set the RVC then get a check list from the host and allow 
    /// selection.
    /// </summary>
    /// <SubClassInfo>Executed with a Rvc* command.</SubClassInfo>
    internal class AddTransferCheckFromListRvcIndex : AddTransferCheckSlu
    {
        /// <summary>
        /// The command index is checked as a revenue center before use, and a bad index fails with
        /// the transfer revenue center error.
        /// </summary>
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateRvcIndex(EErrorIds.InvalidTransferRevenueCenter);
        }

        protected override CommandResult SetRevenueCenter()
        {
            // The index that was validated above selects the revenue center.
            return SetRevenueCenterFromRvcIndex(InitiatingCommand.Index);
        }

        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            return GetCheckByList(out checkSummary);
        }
    }
};
