// Stand-in for the POS core payments library: net payment method codes (kept as the numbers posted with a check).
namespace Elmetor.PosCore.Payments
{
    public static class NetPayment
    {
        public static class NET_PAYMENT_METHOD
        {
            public const int kPaymentMethodOffline = 0;
        }
    }
}
