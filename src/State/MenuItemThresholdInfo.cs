/*
 * Plain data holder that pairs a menu item object number with a threshold, its group object
 * number, an override tax class and a decimal sales count, all filled by the constructor into
 * public fields.
 */
namespace Elmetor.Ops.State
{
    public class MenuItemThresholdInfo
    {
        public long MIObjectNumber;
        public int Threshold;
        public int MIGroupObjectNumber;
        public int OverrideTaxClass;
        public decimal DecimalSalesCount;

        public MenuItemThresholdInfo(long miObjectNumber, int threshold, int migroupObjectNumber, int overrideTaxClass, decimal decimalSalesCount)
        {
            this.MIObjectNumber = miObjectNumber;
            this.Threshold = threshold;
            this.MIGroupObjectNumber = migroupObjectNumber;
            this.OverrideTaxClass = overrideTaxClass;
            this.DecimalSalesCount = decimalSalesCount;
        }
    }
}
