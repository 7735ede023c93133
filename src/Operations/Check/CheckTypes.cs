/*
 * A struct of decimal lists for total, tax and surcharge amounts, an enum of split kinds, and a
 * visibility enum with three states.
 */
using System.Collections.Generic;

namespace Elmetor.Ops.Operations.Check
{
    public struct DataToShare
    {
        public List<decimal> Total;
        public List<decimal> OrigInclTax;
        public List<decimal> OrigVat;
        public List<decimal> OrigVatEx;
        public List<decimal> SurchargeTax;
    }

    public enum SplitType
    {
        SplitCheck,
        SplitBySeat,
        SeatFilter
    }

    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
