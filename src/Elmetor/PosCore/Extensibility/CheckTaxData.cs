using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// Tax of a whole check, per tax rate.
    /// </summary>
    public abstract class CheckTaxData
    {
        public abstract int NumTaxRates { get; }
        public abstract Elmetor.PosCore.Extensibility.CheckTaxDataPerRate[] GetTaxRateData();
    }
}
