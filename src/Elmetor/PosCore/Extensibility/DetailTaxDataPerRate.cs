using System;
using System.Collections;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.DataStore.DbRecords
{
    /// <summary>
    /// Tax of one check line for one tax rate.
    /// </summary>
    public abstract class DetailTaxDataPerRate
    {
        public abstract int Index { get; }
        public abstract bool Applied { get; }
        public abstract decimal Tax { get; }
        public abstract decimal Taxable { get; }
        public abstract bool Inclusive { get; }
        public abstract string TaxLabel { get; }
    }
}
