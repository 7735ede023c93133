namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Why a line, a tender or a whole check is being voided. Voider carries it to the void events,
    /// so extension applications can tell an operator void from a cancel, a tender void and the
    /// automatic voids Ops makes on its own.
    /// </summary>
    public class OpsVoidReason
    {
        /// <summary>
        /// The reasons by name. A Type converts to an OpsVoidReason, so OpsVoidReason.Type.X can be
        /// passed wherever an OpsVoidReason is expected.
        /// </summary>
        public enum Type
        {
            Void,
            VoidSale,
            VoidCheck,
            Cancel,
            CancelOrder,
            Order_Cancel,
            Charity,
            Discount,
            AutomaticDiscountRemove,
            Tender,
            TouchAllTenders,
            ModifiedBeforePrint,
            InvalidPreviousOrderStatusNoException,
            LAST_ITEM
        }

        public static readonly OpsVoidReason Void = new OpsVoidReason(Type.Void);
        public static readonly OpsVoidReason VoidSale = new OpsVoidReason(Type.VoidSale);
        public static readonly OpsVoidReason VoidCheck = new OpsVoidReason(Type.VoidCheck);
        public static readonly OpsVoidReason Cancel = new OpsVoidReason(Type.Cancel);
        public static readonly OpsVoidReason Order_Cancel = new OpsVoidReason(Type.Order_Cancel);
        public static readonly OpsVoidReason Charity = new OpsVoidReason(Type.Charity);
        public static readonly OpsVoidReason Discount = new OpsVoidReason(Type.Discount);
        public static readonly OpsVoidReason Tender = new OpsVoidReason(Type.Tender);
        public static readonly OpsVoidReason TouchAllTenders = new OpsVoidReason(Type.TouchAllTenders);
        public static readonly OpsVoidReason ModifiedBeforePrint = new OpsVoidReason(Type.ModifiedBeforePrint);
        public static readonly OpsVoidReason InvalidPreviousOrderStatusNoException = new OpsVoidReason(Type.InvalidPreviousOrderStatusNoException);
        public static readonly OpsVoidReason LAST_ITEM = new OpsVoidReason(Type.LAST_ITEM);

        private readonly Type mReason;

        public OpsVoidReason(Type reason)
        {
            mReason = reason;
        }

        public Type Reason
        {
            get { return mReason; }
        }

        public static implicit operator OpsVoidReason(Type reason)
        {
            return new OpsVoidReason(reason);
        }

        public override bool Equals(object obj)
        {
            OpsVoidReason other = obj as OpsVoidReason;
            return other != null && other.mReason == mReason;
        }

        public override int GetHashCode()
        {
            return (int)mReason;
        }

        public override string ToString()
        {
            return mReason.ToString();
        }
    }
}
