/*
 * Holds one deposit status, RefundPercentage, fixed at value 4.
 */
namespace Elmetor.Ops.Operations
{
    public enum AdditionalDepositStatus
    {
        RefundPercentage = 4
    }
}
