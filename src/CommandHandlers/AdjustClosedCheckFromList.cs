using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// get the closed check from a list
    /// </summary>
    /// <SubClassInfo>This command requires a check list to be displayed by a preceeding 
    /// ListCRG command.</SubClassInfo>
    internal class AdjustClosedCheckFromList : AdjustClosedCheck
    {
        /// <summary>
        /// A preceding list command must have displayed the closed check list.
        /// </summary>
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckFromList();
        }
    }
};
