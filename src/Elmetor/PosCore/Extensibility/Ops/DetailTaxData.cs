/*
 * Gives one line's tax broken down by rate: GetAllTaxRateData returns an entry per rate and
 * GetActiveTaxRateData the active ones, with NumTaxRates, a forgiven total and a non-taxable flag
 * beside them.
 */
using System;
using System.Collections;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Tax of one check line, per tax rate.
    /// </summary>
    public abstract class DetailTaxData
    {
        public abstract int NumTaxRates { get; }
        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DetailTaxDataPerRate[] GetAllTaxRateData();
        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DetailTaxDataPerRate[] GetActiveTaxRateData();
        public abstract decimal TaxForgivenTotal { get; }
        public abstract bool NonTaxable { get; }
        public abstract decimal Total { get; }
    }
}
