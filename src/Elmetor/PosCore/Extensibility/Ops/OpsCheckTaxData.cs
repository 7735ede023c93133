/*
 * Exposes a guest check's per-rate tax totals to extensibility callers. OpsCheckTaxData reads the
 * tax array from the check's current base totals on every access. GetTaxRateData turns each slot
 * of that array into an OpsCheckTaxDataPerRate, pairing the amount with the check's exemption
 * state and tax-applied state for that rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Read-only per-rate snapshot whose internal fields are written only by GetTaxRateData; the
    /// overriding properties just return them.
    /// </summary>
    class OpsCheckTaxDataPerRate : CheckTaxDataPerRate
    {
        internal int mIndex;
        internal decimal mTax;
        internal bool mExempt;
        internal bool mAnyApplied;

        public override int Index
        {
            get
            {
                return mIndex;
            }
        }

        public override decimal Tax
        {
            get
            {
                return mTax;
            }
        }

        public override bool Exempt
        {
            get
            {
                return mExempt;
            }
        }

        public override bool AnyApplied
        {
            get
            {
                return mAnyApplied;
            }
        }
    }

    class OpsCheckTaxData : CheckTaxData
    {
        private GuestCheck mGuestCheck;
        internal OpsCheckTaxData(GuestCheck guestCheck)
        {
            this.mGuestCheck = guestCheck;
        }

        public override int NumTaxRates
        {
            get
            {
                return mTax.Length;
            }

        }

        public override CheckTaxDataPerRate[] GetTaxRateData()
        {
            List<CheckTaxDataPerRate> _result = new List<CheckTaxDataPerRate>();
            // Index i is zero-based, yet the exemption lookup passes i + 1 while WasTaxApplied
            // takes i: for the first rate that is RateIsActive(1) and WasTaxApplied(0). Each call
            // builds new entry objects.
            for(int i = 0; i < this.mTax.Length; i++) {

                OpsCheckTaxDataPerRate rate = new OpsCheckTaxDataPerRate();
                rate.mIndex = i;
                rate.mTax = this.mTax[i];
                rate.mExempt = this.mGuestCheck.TaxExempt.RateIsActive(i + 1);
                rate.mAnyApplied = this.mGuestCheck.WasTaxApplied(i);
                _result.Add(rate);

            }
            return _result.ToArray();
        }

        private decimal[] mTax { 
            get
            {
                return this.mGuestCheck.CurrentBaseTotals.Tax;
            }
        }
    }
}
