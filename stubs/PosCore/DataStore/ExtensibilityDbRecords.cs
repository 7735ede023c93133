// Stand-in for the extension-side records (tax class, tender media).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.Extensibility.DataStore.DbRecords
{
    public partial class DbTaxClass : global::Elmetor.PosCore.DataStore.DbRecords.DbRecordBase
    {
        public DbTaxClass() { }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
    }

    public partial class DbTenderMedia : global::Elmetor.PosCore.DataStore.DbRecords.DbRecordBase
    {
        public DbTenderMedia() { }
        public bool AffectsCashManagement { get; set; }
        public bool AllowHaloAmountEntry { get; set; }
        public bool AllowPartialAuthorization { get; set; }
        public bool AllowQuickpay { get; set; }
        public bool AllowUseWCurCnv { get; set; }
        public bool AmtReqd { get; set; }
        public bool AssumePaidInFull { get; set; }
        public bool AvsIsFullAddress { get; set; }
        public bool AvsOnAutoSwipe { get; set; }
        public bool AvsOnManualEntry { get; set; }
        public decimal BaseFloor { get; set; }
        public bool CallIsl { get; set; }
        /// <summary>The card number preambles of this tender (comma separated; '*' matches any digit), matched by MatchCcPreamble.</summary>
        public string CcPreambles { get; set; }
        public int ChargedTipNumber { get; set; }
        public int ChargedTipSvcChgNumber { get; set; }
        public bool ChgTipReqd { get; set; }
        public bool ChkExpDate { get; set; }
        public bool ChkPrntOnFinalTenderOnly { get; set; }
        public bool CvvOnAutoSwipe { get; set; }
        public bool CvvOnManualEntry { get; set; }
        public object DoNotNetPmtWChng { get; set; }
        public decimal EstimatedTip { get; set; }
        public decimal Halo { get; set; }
        public bool HaloEnabled { get; set; }
        public bool IncSingleFilter { get; set; }
        public decimal InitialAuth { get; set; }
        public bool IsTaxExemptCoupon { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits MainLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool MaskAcctNum { get; set; }
        public bool Mod10Chksum { get; set; }
        public bool MustPayInFull { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int Nlu { get; set; }
        public bool NoCaVoucher { get; set; }
        public int ObjectNumber { get; set; }
        public decimal OfflineLimit { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits OptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool PersistAutomaticDiscounts { get; set; }
        public int Pms19RefNum { get; set; }
        public bool PmsPostZeroTtl { get; set; }
        public bool PostTokenInfo { get; set; }
        public bool PrintBanquetCheck { get; set; }
        public bool PrintCheckOnDemand { get; set; }
        public bool PrintCustRcpt { get; set; }
        public bool PrintMemoChk { get; set; }
        public object PrivilegeGrp { get; set; }
        public bool PrmptForIssueNum { get; set; }
        public bool PrmptForStartDate { get; set; }
        public bool PrmtToSendChkPrint { get; set; }
        public decimal QuickServiceLimit { get; set; }
        public bool RefReqd { get; set; }
        public object ReversePmsItmzrs { get; set; }
        public int RptGrpObjNum { get; set; }
        public bool SendOrder { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits SubLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates TaxExempt { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID TendMedID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TenderTypes TendMedType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TenderMediaHoldType TenderMediaHoldType { get; set; }
        public bool TipLessThanPayment { get; set; }
        public bool AllowReprintCheck { get; set; }
        public bool AutoSvcExmpt { get; set; }
        public bool ChangeMustBeRounded { get; set; }
        public bool EmplMealTip { get; set; }
        public bool HoldStatPrevItem { get; set; }
        public long InterfaceIndex { get; set; }
        public bool NotAllowedWithPlaceholders { get; set; }
        public bool OpenCashDwr { get; set; }
        public bool PostChrgdRcpts { get; set; }
        public bool PrintVatSttl { get; set; }
        public bool PromptForReason { get; set; }
        public bool RndToNextHighestDollar { get; set; }
        public bool Round2ndLeastSignificantDigit { get; set; }
        public bool RoundChangeDueDown { get; set; }
        public bool RoundToTens { get; set; }
        public int SRMPayType { get; set; }
        public int SluIndex { get; set; }
        public bool SuspendOrder { get; set; }
        public bool SwitchOnPmsFailure { get; set; }
        public bool TenderMustBeRounded { get; set; }
        public bool TipPaid { get; set; }
    }
}
