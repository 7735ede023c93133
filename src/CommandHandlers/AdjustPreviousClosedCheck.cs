/*
 * Adjusts a closed check through the inherited AdjustClosedCheck flow, replacing only the
 * privilege test with the previous-closed-check privilege and its authorization prompt.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Handles adjusting of last check
    /// </summary>
    internal class AdjustPreviousClosedCheck : AdjustClosedCheck
    {
        protected override bool CheckPrivilege()
        {
            return OP.CheckEmployeeTransAuth(TransactionPrivileges.AdjustPreviousClosedCheck, EAuthorizationIds.ModifyPreviousClosedCheck);
        }
    }
};
