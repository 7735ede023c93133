/*
 * Chooses whether a reprint produces a check or a receipt.
 */
namespace Elmetor.Ops.CommandHandlers
{
    public enum ReprintType
    {
        CHECK,
        RECEIPT
    }
}
