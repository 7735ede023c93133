using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check with the check selected from another terminal's
    /// open check list.
    /// </summary>
    /// <SubClassInfo>Executed with a lookup command.</SubClassInfo>
    internal class AddTransferCheckSlu : AddTransferCheck
    {
        /// <summary>
        /// The lookup variant picks the other check from the open check list shown on the terminal
        /// rather than by number or table.
        /// </summary>
        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            return GetCheckByList(out checkSummary);
        }
    }
};
