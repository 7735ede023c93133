using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// Tax of a whole check, split by sales itemizer and tax rate.
    /// </summary>
    public abstract class CheckTaxDataBySalesItemizer
    {
        public abstract decimal GetTax(int salesItemizerIndex, int taxIndex);
        public abstract int[] GetActiveSalesItemizers();
        public abstract int[] GetAppliedTaxRateIndices();
        public abstract decimal GetTotalTaxBySalesItemizer(int salesItemizerIndex);
    }
}
