/*
 * Shows the receptacle status screen for the current context and reports Success whatever the
 * request's outcome.
 */
namespace Elmetor.Ops.CashManagement
{
    class DashBoard
    {
        internal CommandResult ShowStatus(OpsProcessor ops)
        {
            OpsReceptacleStatusRequest statusRequest = new OpsReceptacleStatusRequest(ops.OpsContext);
            ops.RunRequest(statusRequest);
            return CommandResult.Success;
        }
    }
}
