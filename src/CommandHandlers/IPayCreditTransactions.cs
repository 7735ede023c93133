/*
 * Holds a card number, a payment amount and a tip amount for a credit payment.
 */
namespace Elmetor.Ops.CommandHandlers
{
    internal interface IPayCreditTransactions
    {
        string CardNumber { get; set; }
        decimal AmountToPay { get; set; }
        decimal TipAmount { get; set; }
    }
}
