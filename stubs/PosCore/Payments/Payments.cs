// Stand-in for the POS core payments library: net payment methods.
namespace Elmetor.PosCore.Payments
{
    public static class NetPayment
    {
        public enum NET_PAYMENT_METHOD
        {
            kPaymentMethodOffline
        }
    }
}
