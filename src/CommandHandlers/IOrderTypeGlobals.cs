/*
 * Gives order type handling an authorization check, a way to change the check's order type, a
 * totals recalculation and two flags.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal interface IOrderTypeGlobals
    {
        bool DontDisplaySubTotalIfOrderTypeInActive { get; }
        bool TF_NO_CNCL_STTL { get; set; }

        bool CheckEmployeeTransAuth(TransactionPrivileges tp, Elmetor.Ops.OpsText.EAuthorizationIds authId);
        void ChangeOrderType(RvcOrderType ot);
        void CalculateTotalsSetLastAction();
    }
}
