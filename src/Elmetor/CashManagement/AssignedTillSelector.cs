/*
 * Narrows the base till selector to receptacles whose assigned workstation lookup succeeds and
 * reports a till-type workstation configured.
 */
using Elmetor.Ops;
using Elmetor.Ops.CashManagement;
using OpsText = Elmetor.Ops.OpsText;

namespace Elmetor.CashManagement
{
    class AssignedTillSelector : TillSelector
    {
        internal AssignedTillSelector(OpsProcessor OP, CMReceptacleState state, OpsText.ETitlesIds operationTitleId)
            : base(OP, state, operationTitleId)
        { }

        internal override bool Filter(CGwReceptacleDetail receptacleDetail)
        {
            bool isWorkstationTypeTillConfigured;
            long workstationOMID;

            // A failed lookup rejects the receptacle whatever the out flag holds; on success, the
            // flag alone decides.
            return ReceptacleHelper.GetReceptacleAssignedWorkstationDetails(receptacleDetail.mGuid, OP, out isWorkstationTypeTillConfigured
                , out workstationOMID).IsFailed ? false : isWorkstationTypeTillConfigured;
        }
    }
}
