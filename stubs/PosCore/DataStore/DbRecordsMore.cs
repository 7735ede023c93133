// Stand-in for the data store records: the members of the configuration and check records that the parameter groups and detail lines read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class DiscountAllocation
    {
        /// <summary>The discount taken off the item so far.</summary>
        public decimal DiscountTotal { get; set; }
    }

    public partial class DbDiscount
    {
        public int TaxClassObjNum { get; set; }
        public global::Elmetor.PosCore.Common.DiscountAutoRule RuleType { get; set; }
        public int TriggerMenuItemGroupObjNum2 { get; set; }
        public int TriggerMenuItemGroupObjNum3 { get; set; }
        public int TriggerMenuItemGroupObjNum4 { get; set; }
        public List<int> TriggerGroups { get; set; } = new List<int>();
        public bool Allocate { get; set; }
        public bool AllowComboSideDiscount { get; set; }
        public decimal Amount { get; set; }
        public bool Amt { get; set; }
        /// <summary>The most this discount may take (0: no limit).</summary>
        public decimal LimitAmount { get; set; }

        /// <summary>Caps the amount (either sign) at the limit when the discount is limited; true when it was capped.</summary>
        public bool ApplyLimit(ref decimal amount)
        {
            if (!Limit || LimitAmount <= 0 || Math.Abs(amount) <= LimitAmount)
            {
                return false;
            }
            amount = Math.Sign(amount) * LimitAmount;
            return true;
        }

        /// <summary>The exclusivity group of the discount (0: combines with any).</summary>
        public int ExclusivityGroup { get; set; }

        /// <summary>Whether this discount and the other may not both be on one transaction.</summary>
        public bool AreTransactionExclusive(DbDiscount other)
        {
            return other != null && ExclusivityGroup != 0 && ExclusivityGroup == other.ExclusivityGroup;
        }
        public bool AssumeEntireAmt { get; set; }
        public DiscountAwardAllocation AwardAllocation { get; set; }
        public DiscountAutoAward AwardType { get; set; }
        public DiscountItemizers DiscItemizers { get; set; }
        public bool Enabled { get; set; }
        public bool ItmDsc { get; set; }
        public bool Limit { get; set; }
        public int MainMenuLvlIndex { get; set; }
        public int MaxCountPerCheck { get; set; }
        public bool NotWFilter { get; set; }
        public bool Open { get; set; }
        public decimal Percentage { get; set; }
        public int PrivilegeGrp { get; set; }
        public bool RefDhcChksum { get; set; }
        public bool RefReqd { get; set; }
        public int SubMenuLvlIndex { get; set; }
        public bool TenderReqd { get; set; }
        public int TrggrCndmntMenuItmGrpObjNum { get; set; }
        public int TriggerMenuItemGroupObjNum { get; set; }
    }

    public partial class DbMenuItemClass
    {
        /// <summary>Whether item discounts may be applied to lines of the class (taken onto each line).</summary>
        public bool AllowItmDsc { get; set; }
        public bool AllowNonPriced { get; set; }
        public bool BeverageItem { get; set; }
        /// <summary>Whether lines of the class may be gathered into a combo meal by auto combo (taken onto each line).</summary>
        public bool CanBeUsedInAutoComboMeal { get; set; }
        public bool CanBeUsedInComboMeal { get; set; }
        public CondimentOrderingType CondimentOrderingType { get; set; }
        public CountDisplayType CountDisplayType { get; set; }
        public long DefaultMasterGroupObjNum { get; set; }
        public bool IsACondimentPrefix { get; set; }
        public bool LdsItem { get; set; }
        public int MainMenuLvlIndex { get; set; }
        public bool Placeholder { get; set; }
        public bool PostToCovers { get; set; }
        public int PrivilegeGroup { get; set; }
        public bool PromptForSeat { get; set; }
        public bool RefReqd { get; set; }
        public bool RentalDeposit { get; set; }
        /// <summary>Whether lines of the class are ordered again by a repeat round (taken onto each line).</summary>
        public bool Repeatable { get; set; }
        public int SubMenuLvlIndex { get; set; }
        public bool TransDfltMain { get; set; }
        public bool TransDfltSub { get; set; }
    }

    public partial class DbServiceCharge : IDbServiceCharge
    {
        public bool CrdtCardPosting { get; set; }
        public bool GiftCert { get; set; }
        public int HighAmtLockout { get; set; }
        public int PrivGrp { get; set; }
        public bool RefReqd { get; set; }
        public bool StoredValue { get; set; }

        /// <summary>The configured amount (the interface's name for Amount).</summary>
        public decimal SvcChgAmount
        {
            get { return Amount; }
            set { Amount = value; }
        }

        /// <summary>The configured percentage (the interface's name for Percentage).</summary>
        public decimal Percent
        {
            get { return Percentage; }
            set { Percentage = value; }
        }

        /// <summary>The name in the default language.</summary>
        public string SvcChgName
        {
            get { return Name == null ? string.Empty : Name.Text; }
            set { Name = new DbStringEntry(value); }
        }

        public bool AllowProrate { get; set; }
        public int MainMenuLvlIndex { get; set; }
        public bool Open { get; set; }
        public bool PostToCovers { get; set; }
        public bool RentalDeposit { get; set; }
        public int SubMenuLvlIndex { get; set; }
        public long SvcChgID { get; set; }
        public ServiceChargeItemizerBits SvcItemizers { get; set; } = new ServiceChargeItemizerBits();
        public long TaxClassObjNum { get; set; }
        public int TipsPaidTendMedNumber { get; set; }
    }

    public partial class DbContentData
    {
        public int ContentTypeID { get; set; }
        public string WriteToDiskFileName { get; set; }
    }

    public partial class CheckDetailItem
    {
        public string ExpandedName1 { get; set; }
        public int RefillDetailId { get; set; }
        public bool RefilledThisRound { get; set; }
    }

    public partial class DbMenuItemDetail
    {
        public bool HasFired { get; set; }
        public bool WantsToBeFired { get; set; }
        public bool WasHeldItem { get; set; }
        public bool WasTimedFireItem { get; set; }
    }

    public partial class DbRvcFormatParameter
    {
        public decimal CustInfoThreshold { get; set; }
        public decimal InvoiceThreshold { get; set; }
    }

    public partial class DbOrderMethod
    {
        public short FutureOrderMaxDays { get; set; }
        public int ServiceChargeObjNum { get; set; }
        public long ConfirmOrderTenderObjNum { get; set; }
    }

    public partial class RvcOrderType
    {
        public bool ExemptInclusiveTax { get; set; }
        public DbStringEntry Name { get; set; }
    }

    public partial class UIData
    {
        public string[] Arguments { get; set; }
    }

    public partial class TaxRates
    {
        /// <summary>Whether the other set has any bit set that this one has not.</summary>
        public bool LookForAdditionalSetBits(TaxRates other)
        {
            if (other == null)
            {
                return false;
            }
            for (int bit = 1; bit <= other.Count; bit++)
            {
                if (other.CheckBit(bit) && !CheckBit(bit))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Sets every tax rate bit.</summary>
        public void SetAll()
        {
            for (int bit = 1; bit <= Math.Max(Count, NumTaxRates); bit++)
            {
                SetBit(bit);
            }
        }

        /// <summary>How many tax rates there are.</summary>
        public const int NumTaxRates = 64;

        /// <summary>The tax rates configured as active (all when not given).</summary>
        public Bits ActiveRates { get; set; }

        public bool RateIsActive(int rate)
        {
            return rate >= 1 && (ActiveRates == null || ActiveRates.CheckBit(rate));
        }

        public void ToggleBit(int bit)
        {
            if (CheckBit(bit))
            {
                ResetBit(bit);
            }
            else
            {
                SetBit(bit);
            }
        }
    }

    public partial class DbServingPeriod
    {
        public int MainLevelIndex { get; set; }
        public int SubLevelIndex { get; set; }
    }

    public partial class DbTenderMediaDetail
    {
        public bool AddToCashPullAccumulator { get; set; }
        public bool AffectsCashManagement { get; set; }
        public Bits ConfiguredExemptTaxes { get; set; } = new Bits();
    }

    public partial class DbServiceChargeDetail
    {
        public bool ChgTip { get; set; }
    }

    public partial class BaseTotals
    {
        public decimal AllChargedReceipts;
        public decimal ChargedReceipts;
        public decimal GrossReceipts;
    }

    /// <summary>A line of a check's detail as posted: every check detail item is one.</summary>
    public partial class GuestCheckDetail
    {
        public bool Void { get; set; }
        public int VoidLink { get; set; }
    }


    /// <summary>The tax rates of the tax parameters, by rate index.</summary>
    public partial class DbTaxRates
    {
        private TaxRateDef[] mTaxRate = AllRates(null);

        /// <summary>
        /// All 64 rates, rate n at index n - 1 (callers index up to 64 rates); a rate the
        /// configuration does not define has type None.
        /// </summary>
        public TaxRateDef[] TaxRate
        {
            get { return mTaxRate; }
            set { mTaxRate = AllRates(value); }
        }

        private static TaxRateDef[] AllRates(TaxRateDef[] configured)
        {
            TaxRateDef[] rates = new TaxRateDef[TaxRates.NumTaxRates];
            for (int i = 0; configured != null && i < configured.Length; i++)
            {
                int index = configured[i].Index > 0 ? configured[i].Index - 1 : i;
                if (index < rates.Length)
                {
                    rates[index] = configured[i];
                }
            }
            for (int i = 0; i < rates.Length; i++)
            {
                if (rates[i] == null)
                {
                    rates[i] = new TaxRateDef { Index = i + 1, Name = new DbStringEntry(), TaxType = ETaxType.None };
                }
            }
            return rates;
        }
    }

    public partial class TaxRateDef
    {
        public int Index { get; set; }

        /// <summary>A rate included in the price (not added on).</summary>
        public bool IsInclusiveTax
        {
            get { return !IsAddOn; }
        }
    }

    public partial class DbExtensibilityDataDetail
    {
        /// <summary>Whether the data is kept encrypted.</summary>
        public bool Encrypt
        {
            get { return BinaryData != null && BinaryData.Length > 0; }
        }
    }

    public partial class Descriptors
    {
        /// <summary>One more than the highest index (the size of the list when read as an array).</summary>
        public int Length
        {
            get { return Count == 0 ? 0 : Keys.Max() + 1; }
        }

        /// <summary>A list of menu levels as a record holds it: every index (0 to 9, the levels 1 to 8 between them), blank
        /// until the configuration names it.</summary>
        public static Descriptors MenuLevels()
        {
            var levels = new Descriptors();
            for (int index = 0; index < 10; index++)
            {
                levels.Add(index, new Descriptor());
            }
            return levels;
        }
    }

    /// <summary>The service charge itemizers a charge applies to.</summary>
    public partial class ServiceChargeItemizerBits : Bits
    {
        public ServiceChargeItemizerBits()
        {
        }

        public ServiceChargeItemizerBits(string flags)
            : base(flags)
        {
        }

        /// <summary>Whether itemizer index (0-based) is one the charge applies to.</summary>
        public bool ItemizerIndexActive(int index)
        {
            return CheckBit(index + 1);
        }
    }

    /// <summary>One level of a cash pull threshold: the amount at which it warns.</summary>
    public partial class DbCmCashPullThresholdLevel
    {
        public decimal Amount { get; set; }
        public int Level { get; set; }
        public DbStringEntry Name { get; set; } = new DbStringEntry();
        public bool NeedApproval { get; set; }
    }
}
