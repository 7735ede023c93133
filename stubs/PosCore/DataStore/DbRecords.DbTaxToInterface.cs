// Stand-in for the data store records: the configuration and check records Ops reads and writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class DbTaxParameters : DbRecordBase
    {
        public bool EnableCanadaGst { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits ForeignOptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool JapanTruncateFlag { get; set; }
        public bool TaxOpAddOn { get; set; }
        public bool TaxOpVat { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbTaxRates Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbTaxRates();
    }

    public partial class DbTeamDef : DbRecordBase
    {
        public DbTeamDef() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int ObjectNumber { get; set; }
        public int TeamID { get; set; }
        public string TeamName { get; set; }
        public int TeamNumber { get; set; }
    }

    public partial class DbTeamDetail : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TeamDtlID TeamDtlID { get; set; }
    }

    public partial class DbTeamMemberDef : DbRecordBase
    {
        public long EmployeeID { get; set; }
        public int TeamObjectNumber { get; set; }
        /// <summary>The team the member belongs to (as the team definition gives it).</summary>
        public int TeamID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int TeamNumber { get; set; }
        public string TeamName { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbTenderMediaDetail : CheckDetailItem
    {
        public long AuthVoidEmployeeID { get; set; }
        public bool CallIsl { get; set; }
        /// <summary>Whether the check shows the line (the change and service totals are hidden).</summary>
        public bool CanDisplay { get; set; } = true;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CashCmItemId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public int ChangeDrawerNumber { get; set; }
        public decimal ChargeTip { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceCharge ChargeTipServiceDef { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemId { get; set; }
        public decimal CurrencyAmount;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public decimal Deposit { get; set; }
        public int DrawerNumber { get; set; }
        private global::Elmetor.PosCore.DataStore.DbRecords.TaxRates mExemptTaxes = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        /// <summary>The taxes the line exempts: a copy of the rates set, so the check's exemptions added to it leave the tender media's own as configured.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates ExemptTaxes
        {
            get { return mExemptTaxes; }
            set { mExemptTaxes = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates(value == null ? null : value.ToString()); }
        }
        public int InterfaceIndex { get; set; }
        public object IsCashBalancingClass { get; set; }
        public bool IsPayment { get; set; }
        public bool IsTaxExemptCoupon { get; set; }
        public long ObjectNumber { get; set; }
        public bool OpenCashDwr { get; set; }
        public object OptionBits { get; set; }
        public bool Pms2RefLines { get; set; }
        public int PrivilegeLevel { get; set; }
        public string ReasonString;
        public int SRMPayType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID ServingPeriodID { get; set; }
        public string SignatureGuid { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID TendMedDtlID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID TendMedID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; set; }
        public long TillSessionID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee TipsPaidToEmployee { get; set; }
    }

    public partial class DbTextDetail : CheckDetailItem
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public string Text { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID TextDtlID { get; set; }
    }

    public partial class DbTransMenuItemDetail : DbRecordBase
    {
    }

    public partial class DbTransaction : DbRecordBase
    {
    }

    public partial class DbUserExpAssignment : DbRecordBase
    {
        public int DefaultUserExpObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbVHierarchy : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public long PropHierStrucID { get; set; }
        public long PropertyID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbVoidReason : DbRecordBase
    {
        public DbVoidReason() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID { get; set; }
        public short VoidReasonIndex { get; set; }
    }

    public partial class DbWorkstation : DbRecordBase
    {
        public bool AllowOffline { get; set; }
        public bool AssignCashDrawerByWorkstation { get; set; }
        public bool AssignCshr { get; set; }
        public bool AuthenticateUsingEmployeeIDANDFingerPrint { get; set; }
        public bool AuthenticateUsingEmployeeIDORFingerPrint { get; set; }
        public bool AuthenticateUsingFingerPrintOnly { get; set; }
        public bool AuthenticateUsingMagCardANDFingerPrint { get; set; }
        public bool AuthenticateUsingMagCardORFingerPrint { get; set; }
        public bool AutoPickupCheck { get; set; }
        public int CashDrawers { get; set; }
        public int CashDrwrBeepTimeout { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID CashDrwrEmpl1ID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID CashDrwrEmpl2ID { get; set; }
        public int CashDrwrNotifyTimeout { get; set; }
        public int CashierNumber { get; set; }
        public bool CloseDrawer { get; set; }
        public bool CustDispEnable { get; set; }
        // The default revenue center: the one chosen on this workstation (OverrideDefaultRevCtrID) while set, else the configured one.
        private global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID mDefaultRevCtrID;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID DefaultRevCtrID
        {
            get { return OverrideDefaultRevCtrID > 0 ? new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID(OverrideDefaultRevCtrID) : mDefaultRevCtrID; }
            set { mDefaultRevCtrID = value; }
        }
        public bool DisableAutoComboOnTheFly { get; set; }
        public bool DisplayNonRoundedTotalDueAmountOnRearDisplay { get; set; }
        // The till assignments follow from the till sessions held on the drawers.
        public bool DrawerAvailableForTill { get { return NumberTillsUnassigned > 0; } }
        public bool DrawerOneHasTillAssigned { get { return CashDrawers >= 1 && !string.IsNullOrEmpty(DrawerOneTillGuid); } }
        public string DrawerOneTillGuid;
        public bool DrawerTwoHasTillAssigned { get { return CashDrawers >= 2 && !string.IsNullOrEmpty(DrawerTwoTillGuid); } }
        public string DrawerTwoTillGuid;
        public bool EmplMagReqd { get; set; }
        public bool FloatingTablet { get; set; }
        public bool HasTillAssigned { get { return DrawerOneHasTillAssigned || DrawerTwoHasTillAssigned; } }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public string HostName { get; set; }
        public int InactivityDialogTimeout { get; set; }
        public int InactivityTimeout { get; set; }
        public bool IsKiosk { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool NoAutoSignoff { get; set; }
        public bool NoClearTransScrn { get; set; }
        public bool NoPromptOffline { get; set; }
        public bool NoTransWithoutCashDrawer { get; set; }
        public int NumberTillsAssigned { get { return (DrawerOneHasTillAssigned ? 1 : 0) + (DrawerTwoHasTillAssigned ? 1 : 0); } }
        public int NumberTillsUnassigned { get { return Math.Max(0, Math.Min(CashDrawers, 2) - NumberTillsAssigned); } }
        public int ObjectNumber { get; set; }
        public int OrdTypeIndex { get; set; }
        public bool OtherDrwrIfCc { get; set; }
        public int OverrideDefaultRevCtrID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationPrinters Printers { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationPrinters();
        public bool PromptForDestPrtWhenDocked { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbWorkstation"); }
        public global::Elmetor.PosCore.DataStore.DbRecords.WsRevenueCenters RevenueCenters { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationRoutingGroup> RoutingGroups { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationRoutingGroup>();
        public int SarChkNumMax { get; set; }
        public int SarChkNumMin { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID ServiceHostID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry ServiceHostName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID ServiceID { get; set; }
        public bool ShowDiscountsOnCustDisp { get; set; }
        public bool UseAlternateIdForSignIn { get; set; }
        public bool UwsDoesNotCareHowWeSignIn { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
        public int BarcodeFormatSetObjNum { get; set; }
        public bool DisableAutoOnline { get; set; }
        public bool DisplayChangeToDispenseInBills { get; set; }
        public bool TurnMSREncryptionOn { get; set; }
        public bool UsePinPadForMSR { get; set; }
        public int WkstaSubType { get; set; }
        public int WkstaType { get; set; }
    }

    public partial class DbWorkstationPrinter : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID PrinterID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PrinterType PrinterType { get; set; }
    }

    public partial class DbWorkstationRoutingGroup : DbRecordBase
    {
        public string OrderDeviceBitMask { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbWorkstationRoutingGroup"); }
        public int RoutingGroupObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WkstnRoutingGroupID WkstnRoutingGroupID { get; set; }
    }

    public partial class DbWsHeuAlgConfig : DbRecordBase
    {
        public int ConfigValue { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A heading line of the sorted detail (seat, course, group) that the lines below it fall under.</summary>
    public partial class DecorationSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new int FamilyGroup { get; set; }
        public new int MajorGroup { get; set; }
        public bool ShowHoldInPreviousRoundColumn { get; set; }
        public TimeSpan TimedFireTimeSpan { get; set; }
    }

    public enum DecorationType
    {
        Course,
        FamilyGroup,
        LabelBySeat,
        MajorGroup,
        Seat,
    }

    public partial class DefaultCondimentData : List<DbCondimentSetCondiment>
    {
    }

    public partial class DeliveryEmpAvailabilityData
    {
        public DeliveryEmpAvailabilityData() { }
        public long EmployeeDbId { get; set; }
        public List<long> EmployeeIds { get; set; }
        public bool IsSelfAvailability { get; set; }
        public bool MakeUnavailable { get; set; }
        public int WorkstationDbId { get; set; }
    }

    public partial class DepositSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail; }
            set { base.DetailItem = value; }
        }
    }

    public partial class ReferenceSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail; }
            set { base.DetailItem = value; }
        }
    }

    public static partial class DepositsPrinting
    {
        /// <summary>Prints one line per deposit: its check number, the guest's name, the deposit and refund amounts.</summary>
        public static void Print(object checkSession, List<global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail> deposits)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            List<string> lines = new List<string>();
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail deposit in deposits ?? new List<global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail>())
            {
                if (deposit == null || deposit.Data == null)
                {
                    continue;
                }
                lines.Add(deposit.Data.mCheckNumber + " " + ((deposit.Data.mFirstname ?? string.Empty) + " " + (deposit.Data.mLastname ?? string.Empty)).Trim()
                    + " " + deposit.Data.mDepositAmount.ToString("0.00", culture) + " " + deposit.Data.mRefundAmount.ToString("0.00", culture));
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Chit", lines);
        }
    }

    // A value, as the code's default(Descriptor) (an optional reason left unset) implies; one made new has an empty name,
    // as the code reads the name of the reason an optional prompt left unset (the no sale's).
    public partial struct Descriptor
    {
        public Descriptor() { Name = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry(); }
        public int DescID { get; set; }
        public string GetString(int langId) { return GetText(langId); }
        public string GetText(int langId) { return Name == null ? string.Empty : Name.GetText(langId); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public string OptionBits { get; set; }
        public int ReasonIndex { get; set; }
    }

    public partial class Descriptors : SortedList<int, Descriptor>
    {
        public Descriptors() { }
    }

    public partial class DetailTaxDataPerRateItem
    {
        public bool Inclusive { get; set; }
        public decimal Tax { get; set; }
        public decimal Taxable { get; set; }
    }

    public enum DeviceType
    {
        DetailDisplay,
        NullDevice,
    }

    public partial class DiscountAllocation
    {
        public DiscountAllocation() { }
        public int Denominator { get; set; }
        public bool IncludesMenuItemTax { get; set; }
        public decimal InclusiveTax { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail MenuItemDetail { get; set; }
        public int MenuItemDetailLink { get; set; }
        public decimal Total { get; set; }
        public decimal UnitPrice { get; set; }
    }

    public partial class DiscountAllocationPlus
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation Allocation { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID DscntID { get; set; }
    }

    // 0 (no member) is a discount without automatic activation: applied when its key is pressed.
    public enum DiscountAutoActivitation
    {
        ApplyAfterTender = 1,
        AutoAnyCheck,
        Automatic,
        AutomaticCheck,
        OnAddCheck,
    }

    public enum DiscountAutoAward
    {
        PercentOff,
    }

    public enum DiscountAwardAllocation
    {
        CondimentsAssociated,
        CondimentsOnlyDiscount,
        CondimentsSeparately,
        EntireDiscount,
        ParentDiscount,
    }

    /// <summary>The tax rates a discount line is taxed at.</summary>
    public partial class DiscountTaxData
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
    }

    public partial class DiscountInfo
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID AuthorizingEmployeeId { get; set; }
        public int Count { get; set; }
        public decimal CouponTotal;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbDiscount Def { get; set; }
        public int DrawerNumber { get; set; }
        public long EmplMealId { get; set; }
        public int EmployeeMealObjectNumber { get; set; }
        public object OwnerDetailLink { get; set; }
        public decimal Percent { get; set; }
        public string Reference;
        public bool Return { get; set; }
        public int Seat { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DiscountTaxData Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DiscountTaxData();
        public long TillSessionID { get; set; }
        public decimal Total;
        public bool Void { get; set; }
        public object VoidDetailLink { get; set; }
    }

    public partial class DiscountItemizers : Bits
    {
        public DiscountItemizers() { }
        // Configured as a string of 0s and 1s, as the other option bits.
        public DiscountItemizers(string flags) : base(flags) { }
    }

    public partial class DisplayEvent
    {
    }

    public partial class DisplayEventArgs
    {
        public DisplayEventArgs() { }
        public bool Confirm { get; set; }
        public string Message { get; set; }
    }

    /// <summary>An extension application DLL: its file name, bytes and content id, and where it was written.</summary>
    public class DllEntry
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
        public int ContentDataID { get; set; }
        public bool WriteIntoHandlersDirectory { get; set; }

        /// <summary>The full path the DLL was written to (empty until written).</summary>
        public string FinalDiskFilename { get; set; }
    }

    /// <summary>The DLLs of an extension application, written to disk before any of them loads.</summary>
    public partial class DllEntryList : List<DllEntry>
    {
        public DllEntryList() { }

        public void Add(string fileName, byte[] data, int contentDataId, bool writeIntoHandlersDirectory)
        {
            Add(new DllEntry { FileName = fileName, Data = data, ContentDataID = contentDataId, WriteIntoHandlersDirectory = writeIntoHandlersDirectory });
        }

        public DllEntry FindByContentDataID(int contentDataId)
        {
            return Find(e => e.ContentDataID == contentDataId);
        }
    }

    public partial class Druid
    {
        private static int sWorkstationId;
        private readonly Guid mValue;

        /// <summary>A new unique id: a new guid whose first four bytes carry the workstation id given at start-up.</summary>
        public Druid()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            Array.Copy(BitConverter.GetBytes(sWorkstationId), bytes, 4);
            mValue = new Guid(bytes);
        }

        public static void Initialize(int workstationId) { sWorkstationId = workstationId; }

        public override string ToString() { return mValue.ToString(); }
    }

    public partial class DscSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail; }
            set { base.DetailItem = value; }
        }
    }

    /// <summary>The kinds of check detail lines; the numbers match Extensibility.CheckDetailType for the same names.</summary>
    public enum DtlType
    {
        None = 0,
        MenuItem = 1,
        MenuItemDetail = MenuItem,
        Discount = 2,
        ServiceCharge = 3,
        Tender = 4,
        TenderMedia = Tender,
        ExtensibilityData = 6,
        Extensibility = ExtensibilityData,
        Reference = 7,
        PMED_DTL_TYPE = 8,
        REF_WASTE = 9,
    }

    public enum ECMChangeOrderMethod
    {
        CMChangeOrderMethodBank,
        CMChangeOrderMethodSafe,
    }

    public enum ECMChangeOrderStatus
    {
        CMChangeOrderStatusCancelled,
        CMChangeOrderStatusReconciled,
        CMChangeOrderStatusSubmitted,
        CMChangeOrderStatusUnsubmitted,
    }

    // The state of the change orders a read asks for: their status (ECMChangeOrderStatus; a saved order is unsubmitted).
    public enum ECMGetChangeOrderState
    {
        CMGetChangeOrderStateSaved = 3,
    }

    public enum ECoinDispenserIds
    {
        DispenseJamNotice,
        DispenseNoCoinNotice,
        DispenseNoConnection,
    }

    public enum EConfigurationType
    {
        ObjectNumber,
    }

    public enum EConstantValueIds
    {
        Cashier,
        Count,
        Routing,
        Server,
        Till,
    }

    public enum ECoreParam
    {
        Int,
        None,
    }

    public enum ECustomerDisplayIds
    {
        ChangeDue,
        ClosedT,
        DiscTotal,
        ErrorChkSessionIsNull,
        ErrorDevMgrIsNull,
        NoTransInProgress,
        Paid,
        ShortChangeText,
        ShortDiscText,
        ShortPaidText,
        ShortTotalDueText,
        TotalDue,
    }

    public enum EDataEntryType
    {
        CardData,
        ChangeDueRequest,
        HighAmountPrivilege,
        IntegerData,
        IntegerMoney,
        MagCardData,
        Message,
        OverrideTranLimit,
        PayNegativeBalancePrivilege,
        PayZeroBalancePrivilege,
        PostPaymentPrivilege,
        Question,
        Selection,
        StringData,
    }

    public enum EDaysOfWeekIds
    {
        None,
    }

    public enum EDisplayType
    {
        LIST,
        NUMERIC,
    }

    public enum EDisplayUIType
    {
        CustomRequest,
        DataEntryRequest,
        UiComplete,
    }

    public enum EECMChangeOrderMethodSelectIds
    {
        None,
    }

    public enum EGMSChitPrintingIds
    {
        STR_COVER_COUNT,
        STR_PREFERENCES,
        STR_SERVER_NAME,
        STR_SPECIAL_REQUEST,
        STR_TABLE,
        STR_VIP_GUEST,
        STR_WAIT_QUOTE,
    }

    public enum EGMSWarningsIds
    {
        TABLEEXISTSFOREMPLOYEE,
        TABLE_SECTION_CHANGE,
    }

    public enum EGWTargetIdTypes
    {
        TIDT_SERVER,
    }

    public enum EItemIdMask
    {
        WeighedKilo,
        WeighedOunce,
        WeighedPound,
    }

    public enum EPaymentError
    {
        CommunicationError,
        ConfigurationError,
        DefaultText,
        EGlossaryIdError,
        GatewayError,
        GenericError,
        HostBusy,
        HostNotReady,
        Translatable,
    }

    public enum EPrintUserFeedback
    {
        Backup,
        Cancel,
        Retry,
    }

    /// <summary>The states of a receptacle, as its detail's byte mState holds them.</summary>
    public static class EReceptacleState
    {
        public const byte Closed = 0;
        public const byte PendingCountWork = 1;
    }

    public enum EReceptacleTransactionType
    {
        Count,
    }

    // The result codes a command module reads back: 0 success, -2 user cancelled, -3 failed.
    public enum EResultCode
    {
        RESULT_OPERATION_FAILED = -3,
        RESULT_SUCCESS = 0,
        RESULT_USER_CANCELED = -2,
        Success = 0,
        UserCancelled = -2,
    }

    public enum ESECRc
    {
        ESECRc_OK,
        OK,
    }

    public enum EServiceType
    {
        // The type a check and posting service is configured under (DbService.ServiceType, as ServiceType.CAPS).
        CheckAndPosting = 8,
    }

    public enum ESpecialActivity
    {
        OPEN_COM_PORTS,
        START_CLOSING_COM_PORTS,
    }

    public enum ESystemType
    {
        REMOTE_ORDER,
    }

    public enum ETaxType
    {
        CANADIAN,
        None,
    }

    public enum ETenderDescriptorUses
    {
        Enter,
    }

    public enum ETenderMediaTagsIds
    {
        VoidedPan,
    }

    public enum EUIIndex
    {
        Bottom,
    }

    public enum EUIType
    {
        TOUCH,
    }

    public enum EWaitListCommandsIds
    {
        DateRequest,
        TimeRequest,
    }

    public static partial class ElmetorDevicesBridge
    {
        // No Bluetooth radio on this workstation: discovery finds no device.
        public static bool BTDiscovery(out string p0) { p0 = default(string); return default(bool); }
    }

    public partial class EmailAddress
    {
        public EmailAddress() { }
        public string Address { get; set; }
    }

    public partial class EmailMessage
    {
        public EmailMessage(string address, global::Elmetor.PosCore.DataStore.DbRecords.EmailRecieptConfiguration configuration, string body, byte[] image, List<byte> signature)
        {
            Address = address;
            Configuration = configuration;
            Body = body;
            Image = image;
            Signature = signature;
        }

        public string Address { get; private set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.EmailRecieptConfiguration Configuration { get; private set; }
        public string Body { get; private set; }
        public byte[] Image { get; private set; }
        public List<byte> Signature { get; private set; }
    }

    public partial class EmailRecieptConfiguration
    {
        public object SmtpConfig { get; set; }
    }

    public partial class EmailSender
    {
        private readonly object mSmtpConfig;
        private readonly global::Elmetor.PosCore.DataStore.DbRecords.EmailMessage mMessage;

        public EmailSender(object smtpConfig, global::Elmetor.PosCore.DataStore.DbRecords.EmailMessage message)
        {
            mSmtpConfig = smtpConfig;
            mMessage = message;
        }

        /// <summary>There is no mail server here: the message (address and text) and its image are written to the
        /// folder Email in the output folder; a failure is handed to onError.</summary>
        public void SendMessage(Func<string, int> onError)
        {
            try
            {
                string folder = Path.Combine(global::Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "Email");
                Directory.CreateDirectory(folder);
                string name = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", System.Globalization.CultureInfo.InvariantCulture));
                File.WriteAllText(name + ".txt", (mMessage.Address ?? string.Empty) + Environment.NewLine + (mMessage.Body ?? string.Empty));
                if (mMessage.Image != null)
                {
                    File.WriteAllBytes(name + ".jpg", mMessage.Image);
                }
                Console.WriteLine("Email: receipt to " + mMessage.Address + " written to " + name + ".txt");
            }
            catch (Exception ex)
            {
                if (onError != null)
                {
                    onError(ex.Message);
                }
            }
        }
    }

    public static partial class EndorsementPrinting
    {
        /// <summary>Prints the endorsement of the check the session holds: its number and total due.</summary>
        public static void Print(object checkSession)
        {
            global::Elmetor.PosCore.Printing.IPrintInfo printInfo = checkSession as global::Elmetor.PosCore.Printing.IPrintInfo;
            if (printInfo == null)
            {
                return;
            }
            global::Elmetor.PosCore.Printing.PrintDefinitions defs = new global::Elmetor.PosCore.Printing.PrintDefinitions();
            printInfo.InitPrinterDefinitions(defs, printInfo.GuestCheckAndCustomerDisplayLangId);
            if (defs.Check == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            lines.Add(defs.Check.CheckNumber.ToString(System.Globalization.CultureInfo.CurrentCulture));
            lines.Add(defs.Check.TotalDue.ToString("0.00", System.Globalization.CultureInfo.CurrentCulture));
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Endorsement", lines);
        }
    }

    public partial class EventNotifyRequest
    {
        public EventNotifyRequest(global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsControllerChangedEvent notification, object target)
        {
            Notification = notification;
            Target = target;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsControllerChangedEvent Notification { get; private set; }
        public object Target { get; private set; }

        /// <summary>Writes the event, as JSON in UTF-8, at the stream's position.</summary>
        public void Serialize(MemoryStream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Notification));
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>The outcome of carrying something out; every POS core result is one.</summary>
    public abstract partial class ExecutionResult
    {
        public abstract bool IsSuccess { get; }
    }

    public enum ExperienceType
    {
        Default,
        Hornet,
        Leaf,
        Ocean,
        Rose,
    }

    /// <summary>Who reports an export reliability status.</summary>
    public enum ERStatus
    {
        OPS,
    }

    public partial class ExportReliabilityStatus
    {
        public ExportReliabilityStatus(ERStatus source)
        {
            Source = source;
        }

        public ERStatus Source { get; set; }
        public bool CapsAgg { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public object MinUtcTimeStamp { get; set; }
        public object PayloadMReq { get; set; }
        public long ServiceHostid { get; set; }
        public object StrVal { get; set; }
        public object TransactionQueue { get; set; }
        public long Workstationid { get; set; }
    }

    public partial class ExtensibilityDataInfo
    {
        public ExtensibilityDataInfo() { }
        public string DisplayName { get; set; }
        public bool Encrypt { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DataEncryptorDelegate Encryptor { get; set; }
        public string ExtensibilityAppName { get; set; }
        public string ExtensibilityDataName { get; set; }
        public string ExtensibilityDataType { get; set; }
        public bool PostToMyElmetor { get; set; }
        public string PrintOptionBits { get; set; }
        public bool Reprocess { get; set; }
        public byte[] SessionKey { get; set; }
        public string StringData { get; set; }
        public long WsKeyId { get; set; }
    }

    public partial class FinancialCalendarData
    {
        public FinancialCalendarData(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            DataStore = dataStore;
        }

        public global::Elmetor.PosCore.DataStore.DataStoreClient DataStore { get; private set; }
        public long RvcHierStrucID { get; private set; }
        public long PropertyHierStrucID { get; private set; }
        public int TimeZoneIndex { get; private set; }
        public DateTime BusinessDate { get; set; }
        /// <summary>The date and time as report data carries it (sortable, culture-free, read back with DateTime.Parse).</summary>
        public static string FormatDateTime(DateTime time) { return time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }
        /// <summary>The business day a time falls in: its date, ending at the start of the next day.</summary>
        public global::Elmetor.EGatewayHandlerCommon.BusinessDateTimes GetBusinessDateTime(DateTime time)
        {
            return new global::Elmetor.EGatewayHandlerCommon.BusinessDateTimes { BusinessDate = time.Date, LocalEndTime = time.Date.AddDays(1) };
        }
        /// <summary>The start of the business day for a date, in minutes past midnight. The configuration sets no
        /// financial calendar, so every business day starts at midnight.</summary>
        public int GetStartTimeForDate(DateTime date, int flags) { return 0; }

        /// <summary>Keeps the hierarchy (revenue center and property) and time zone the calendar is read for.</summary>
        public void InitHierStrucIDs(long rvcHierStrucId, long propertyHierStrucId, int timeZoneIndex)
        {
            RvcHierStrucID = rvcHierStrucId;
            PropertyHierStrucID = propertyHierStrucId;
            TimeZoneIndex = timeZoneIndex;
        }

        /// <summary>The date given at the minute of the day given.</summary>
        public static DateTime MergeDateTime(DateTime date, int minutes) { return date.Date.AddMinutes(minutes); }

        public bool StartOfDayIsPastNoon(DateTime date) { return GetStartTimeForDate(date, 0) >= 12 * 60; }
    }

    /// <summary>A share of an item (numerator over denominator), kept reduced.</summary>
    public partial class Fraction
    {
        public Fraction(int numerator, int denominator)
        {
            if (denominator == 0)
            {
                throw new DivideByZeroException();
            }
            if (denominator < 0)
            {
                numerator = -numerator;
                denominator = -denominator;
            }
            int gcd = Gcd(Math.Abs(numerator), denominator);
            Numerator = gcd == 0 ? numerator : numerator / gcd;
            Denominator = gcd == 0 ? denominator : denominator / gcd;
        }

        public int Denominator { get; set; }
        public int Numerator { get; set; }

        private static int Gcd(int a, int b)
        {
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return a;
        }

        public static explicit operator Fraction(int value)
        {
            return new Fraction(value, 1);
        }

        public static Fraction operator +(Fraction a, Fraction b)
        {
            return new Fraction(a.Numerator * b.Denominator + b.Numerator * a.Denominator, a.Denominator * b.Denominator);
        }

        public static Fraction operator /(Fraction a, int divisor)
        {
            return new Fraction(a.Numerator, a.Denominator * divisor);
        }

        public static bool operator ==(Fraction a, Fraction b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Numerator == b.Numerator && a.Denominator == b.Denominator;
        }

        public static bool operator !=(Fraction a, Fraction b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as Fraction;
        }

        public override int GetHashCode()
        {
            return Numerator * 397 ^ Denominator;
        }
    }

    public partial class GMSDistributionWriteDataAccess : IDistributionWriteDataAccess
    {
        // The database settings name the enterprise database; this workstation keeps guest management data in the GMS data service stand-in, so nothing is kept here.
        public GMSDistributionWriteDataAccess(global::SimphonyUtilities.Settings.DatabaseSettings databaseSettings) { }
    }

    public partial class GMSPropertyDataService
    {
        private readonly global::Elmetor.PosCore.DataStore.DataStoreClient mDataStore;

        public GMSPropertyDataService(global::SimphonyUtilities.Settings.DatabaseSettings databaseSettings, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, object distributionClient)
        {
            mDataStore = dataStore;
        }

        /// <summary>Reads each revenue center's guest management settings; OneorMoreGMSEnabled tells whether any has it on.</summary>
        public void GetGMSConfigurationsByRVC()
        {
            OneorMoreGMSEnabled = mDataStore != null
                && mDataStore.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter>().Any(r => r.GMS != null && r.GMS.IsEnabled);
        }
        public bool OneorMoreGMSEnabled { get; set; }
    }

    /// <summary>
    /// Packs table management data into an envelope for the enterprise: the operation name, the workstation id
    /// and the data as JSON, written one after the other.
    /// </summary>
    public static partial class GMSSerialize
    {
        public static BinaryReader GetPackageBinaryReader(byte[] package)
        {
            return new BinaryReader(new MemoryStream(package ?? new byte[0]));
        }

        public static global::Elmetor.TotalsPosting.CGwGMSEnvelope ToGMSEnvelope<T>(string operation, T data, long workstationId)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(operation ?? string.Empty);
                writer.Write(workstationId);
                writer.Write(Newtonsoft.Json.JsonConvert.SerializeObject(data));
            }
            return new global::Elmetor.TotalsPosting.CGwGMSEnvelope { Package = stream.ToArray() };
        }

        /// <summary>Reads the data of a package made by ToGMSEnvelope into the table given.</summary>
        public static void Unpack(byte[] package, ref global::Elmetor.TableManagement.Common.SectionLayoutTable table)
        {
            if (package == null || package.Length == 0)
            {
                return;
            }
            using (BinaryReader reader = GetPackageBinaryReader(package))
            {
                reader.ReadString();
                reader.ReadInt64();
                string json = reader.ReadString();
                if (table == null)
                {
                    table = new global::Elmetor.TableManagement.Common.SectionLayoutTable();
                }
                Newtonsoft.Json.JsonConvert.PopulateObject(json, table);
            }
        }
    }

    public enum GWReturnCodes
    {
        Success,
    }

    public partial class GeneralTtls
    {
        public GeneralTtls() { }
        public int ErrorCorrectCount { get; set; }
        public decimal ErrorCorrectTotal { get; set; }
        public int SplitCheckOpenCount { get; set; }
        public int TableDiningTimeSeconds { get; set; }
        public bool TableTurnFlag { get; set; }
    }

    public static partial class GenericContainerUtils
    {
        /// <summary>The two lists paired by position (as far as the shorter one goes).</summary>
        public static IEnumerable<KeyValuePair<T, T>> Zip<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            return first.Zip(second, (a, b) => new KeyValuePair<T, T>(a, b)).ToList();
        }
    }

    public partial class GmsReservationAvailabilityDetail
    {
    }

    public partial class GroupEventDef
    {
        public GroupEventDef() { }
        public bool EndAutoTrigger { get; set; }
        public DateTime EndDateTime { get; set; }
        public string EventShortCode { get; set; }
        public int GroupEventAreaObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID GroupEventDefID { get; set; }
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public int RvcDefDtlID { get; set; }
        public bool StartAutoTrigger { get; set; }
        public DateTime StartDateTime { get; set; }
        public int Status { get; set; }
    }

    public partial class GuestCheck
    {
        public global::Elmetor.PosCore.DataStore.CMAccountingMethod AccountingMethod { get; set; }
        /// <summary>Adds the lines of another check (add/transfer check) at the end of this one, with its covers. With
        /// seatsAfterCurrent the added seats are numbered on from this check's highest seat; otherwise they keep their numbers.</summary>
        public void AddCheck(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck fromCheck, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter rvcParameter, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, global::Elmetor.PosCore.DataStore.DbRecords.DbCurrencyParameters currencyParameters, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters taxParameters, int langId, bool seatsAfterCurrent, bool sameSeats)
        {
            if (fromCheck == null || fromCheck.Detail == null)
            {
                return;
            }
            int seatOffset = seatsAfterCurrent ? GetHighestSeatNumber() : 0;
            foreach (CheckDetailItem item in fromCheck.Detail.Items.Where(i => i.ParentDetailLink == 0).ToList())
            {
                // The lines come as they were sent from their check.
                CheckDetailItem copy = CheckDetailOrNew.AddCopyOfParentItem(item, this, new CopyItemParameters { KeepHoldAndFireState = true });
                foreach (CheckDetailItem line in copy.GetFlattenedList())
                {
                    line.PrevRnd = item.PrevRnd;
                    if (line.Seat > 0)
                    {
                        line.Seat += seatOffset;
                    }
                }
            }
            Covers += fromCheck.Covers;
            AddedInCheckCount++;
            DetailChanged();
        }
        /// <summary>Spreads a manual subtotal discount over the menu items given, in proportion to their totals; a
        /// percentage discount is first worked out again on those items (discounts are negative amounts). Items with no
        /// discount itemizer take no discount.</summary>
        private static void AllocateManualDiscount(DbDiscountDetail discount, List<DbMenuItemDetail> items)
        {
            items = items.Where(m => m.DscntItmzrIndex > 0).ToList();
            decimal itemsTotal = items.Sum(m => m.Total);
            if (discount.Percentage != 0m && !discount.Amt)
            {
                discount.Total = -Math.Round(itemsTotal * discount.Percentage, 2, MidpointRounding.AwayFromZero);
            }
            discount.DiscAllocations = items.Select(m => new DiscountAllocation
            {
                MenuItemDetail = m,
                MenuItemDetailLink = m.DetailLink,
                Total = itemsTotal == 0m ? 0m : Math.Round(discount.Total * m.Total / itemsTotal, 2, MidpointRounding.AwayFromZero),
                UnitPrice = m.SalesCount == 0 ? m.Total : m.Total / m.SalesCount,
            }).ToList();
        }

        private static bool IsActiveLine(CheckDetailItem item)
        {
            return !item.Void && !item.CurrentRndVoid;
        }

        /// <summary>Adds the menu item (moved under the detail link given) to the allocations of each manual subtotal discount.</summary>
        public void AddDiscountAllocation(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem menuItem, int detailLink)
        {
            DbMenuItemDetail mi = menuItem as DbMenuItemDetail;
            if (mi == null || Detail == null)
            {
                return;
            }
            foreach (DbDiscountDetail discount in Detail.GetManualSubtotalDiscountList())
            {
                if (discount.DiscAllocations.Any(a => a.MenuItemDetailLink == detailLink || a.MenuItemDetail == mi))
                {
                    continue;
                }
                List<DbMenuItemDetail> items = discount.DiscAllocations.Select(a => a.MenuItemDetail).Where(m => m != null).ToList();
                items.Add(mi);
                AllocateManualDiscount(discount, items);
            }
        }
        /// <summary>Adds to the total the amount of the error-corrected menu item with its condiments.</summary>
        public void AddErrorCorrectMenuItem(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem item, ref decimal total)
        {
            if (item == null)
            {
                return;
            }
            total += item.GetFlattenedList().OfType<DbMenuItemDetail>().Sum(mi => mi.Total);
        }

        /// <summary>Adds to the total the amount of the error-corrected service charge.</summary>
        public void AddErrorCorrectServiceCharge(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem item, ref decimal total)
        {
            if (item != null)
            {
                total += item.Total;
            }
        }
        /// <summary>Gives this check (a split of the source check) the source's manual subtotal discounts that it has not got
        /// yet, spread over this check's menu items; the discounts copied are returned.</summary>
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail> AddSubtotalDetailItem(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck sourceCheck, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem menuItem, global::Elmetor.PosCore.DataStore.DbRecords.CopyItemParameters parameters)
        {
            List<DbDiscountDetail> added = new List<DbDiscountDetail>();
            if (sourceCheck == null || sourceCheck.Detail == null)
            {
                return added;
            }
            foreach (DbDiscountDetail discount in sourceCheck.Detail.GetManualSubtotalDiscountList())
            {
                if (CheckDetailOrNew.GetManualSubtotalDiscountList().Any(d => d.DscntID == discount.DscntID))
                {
                    continue;
                }
                DbDiscountDetail copy = CheckDetailOrNew.AddCopyOfParentItem(discount, this, parameters ?? new CopyItemParameters());
                AllocateManualDiscount(copy, Detail.Items.OfType<DbMenuItemDetail>().Where(IsActiveLine).ToList());
                added.Add(copy);
            }
            DetailChanged();
            return added;
        }
        public int AddedInCheckCount { get; set; }
        public int AddedToCheckNum { get; set; }
        public int AddedToRevCtrID { get; set; }
        public string AlternateId { get; set; }
        public List<int> AppliedSalesItemizerTaxRates { get; set; }
        /// <summary>Each service charge's current amount becomes its original amount (a check just picked up).</summary>
        public void AssignOriginalServiceChargeTotals()
        {
            if (Detail == null)
            {
                return;
            }
            foreach (DbServiceChargeDetail svc in Detail.Items.OfType<DbServiceChargeDetail>())
            {
                svc.OriginalTotal = svc.Total;
            }
        }
        public global::Elmetor.PosCore.State.PosAuthenticationState AuthState { get; set; }
        public bool AutoFireCheck { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceCharge AutoServiceCharge { get; set; }
        public bool AutoServiceChargeActive { get; set; }
        public decimal AutoServiceChargeTtl { get; set; }
        public bool AutoSvcConfigured { get; set; }
        public bool AutoSvcTurnedOff { get; set; }
        public bool AutofireMissed { get; set; }
        public bool AutomaticDiscountsDisabled { get; set; }
        public bool BegunAsFastTransaction { get; set; }
        public bool CaOutstanding { get; set; }
        // No-op here: the configuration marks no major group as food or beverage, so the check keeps no food/beverage split to work out.
        public void CalcFoodAndBeveragePercent() { }
        /// <summary>After a split: each manual subtotal discount is worked out again over the menu items left on this check.</summary>
        public void CalculateManualSubtotalDiscountsForSplitCheck()
        {
            if (Detail == null)
            {
                return;
            }
            List<DbMenuItemDetail> items = Detail.Items.OfType<DbMenuItemDetail>().Where(IsActiveLine).ToList();
            foreach (DbDiscountDetail discount in Detail.GetManualSubtotalDiscountList())
            {
                AllocateManualDiscount(discount, items);
            }
            DetailChanged();
        }
        public bool CalculateTransTotalsPending { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public decimal ChangeDue { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCashier CheckCashier { get; set; }
        public DateTime CheckCloseTime { get; set; }
        public global::Elmetor.PosCore.Checks.CheckDetailChangedHandler CheckDetailChanged { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee CheckEmployee { get; set; }
        // Stays 0: the configured tax rates are all add-on, so no tax is included in the check's prices.
        public decimal CheckInclusiveTaxTotal { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbTextDetail> CheckInfoLines { get; set; }
        public int CheckNumber { get; set; }
        public DateTime CheckOpenTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID CheckServingPeriodID { get; set; }
        public bool CheckTransactionIsActive { get; set; }
        public bool CheckWasReOpened { get; set; }
        public bool ChkCancelled { get; set; }
        public bool ChkLocked { get; set; }
        public bool ChkOwnerOverride { get; set; }
        public bool ChkSplitXfer { get; set; }
        public bool ChkSvcTtled { get; set; }
        public bool ChkUnassigned { get; set; }
        public bool ChkVip { get; set; }
        /// <summary>Nonzero once the check is closed (it has its close time).</summary>
        public int CloseStatus
        {
            get { return CheckCloseTime != DateTime.MinValue ? 1 : 0; }
        }
        public bool ClosedCheckReprint { get; set; }
        public bool ClosedCheckVoid { get; set; }
        public bool ClosedChkAdj { get; set; }
        /// <summary>
        /// The receipts tips are figured on: all payments (gross), the payments on tenders that charge a tip, and
        /// those including the payments of previous rounds (or only this round's when not asked).
        /// </summary>
        public void ComputeTipTotals(out decimal grossReceipts, out decimal chargedReceipts, out decimal allChargedReceipts, bool includePreviousRounds)
        {
            grossReceipts = 0m;
            chargedReceipts = 0m;
            allChargedReceipts = 0m;
            if (Detail == null)
            {
                return;
            }
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail tender in Detail.GetTenderMediaList())
            {
                if (tender.Void || tender.VoidLink != 0 || !tender.IsPayment)
                {
                    continue;
                }
                bool charged = tender.ChargeTipServiceDef != null;
                if (includePreviousRounds || !tender.PrevRnd)
                {
                    grossReceipts += tender.Total;
                    if (charged)
                    {
                        chargedReceipts += tender.Total;
                    }
                }
                if (charged)
                {
                    allChargedReceipts += tender.Total;
                }
            }
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates ConfiguredTenderMediaTaxExemptStatus { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        /// <summary>Takes from the check being split what the totals of this new check are worked out with: the
        /// transaction state, order type and the automatic service charge and discount settings.</summary>
        public void CopyForTotalCalculationsFromSource(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck source)
        {
            if (source == null)
            {
                return;
            }
            TransState = source.TransState;
            OrderType = source.OrderType;
            OrderTypeID = source.OrderTypeID;
            AutoServiceCharge = source.AutoServiceCharge;
            AutoServiceChargeTaxClass = source.AutoServiceChargeTaxClass;
            AutoServiceChargeActive = source.AutoServiceChargeActive;
            AutoSvcConfigured = source.AutoSvcConfigured;
            AutoSvcTurnedOff = source.AutoSvcTurnedOff;
            AutomaticDiscountsDisabled = source.AutomaticDiscountsDisabled;
            // Only the new checks of a split take their totals setup from the check being split.
            IsSplit = true;
        }
        public int Covers { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals CurrentBaseTotals { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.CBaseTotals();
        public int CurrentWorkstationId { get; set; }
        public global::Elmetor.PosCore.GuestProfile.Customer CustomerDetails { get; set; }
        public long DeliveryEmployeeID { get; set; }
        public string DeliveryEmployeeName { get; set; }
        public int DeliveryQuoteTime { get; set; }
        public global::EMC.Data.Constants.DTODeliveryQuoteType DeliveryQuoteType { get; set; }
        public global::Elmetor.PosCore.Checks.CheckDetail Detail { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID DiningTableID { get; set; }
        public string DiningTableName { get; set; }
        public int DiningTableNum { get; set; }
        public decimal Discount { get; set; }
        public bool DoNotPostTtl { get; set; }
        public bool DoNotResetPreviousBalance { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DataEncryptorDelegate EncryptWithSessionKey { get; set; }
        public int EventAreaObjNum { get; set; }
        public bool EventDataLoaded { get; set; }
        public long EventDefDtlID { get; set; }
        public int EventDefObjNum { get; set; }
        public int EventMainMenuLevel { get; set; }
        public int EventSubMenuLevel { get; set; }
        public long EventSubTypeId { get; set; }
        public long EventTypeId { get; set; }
        public bool FastTransactionIfPayInFull { get; set; }
        public bool FastTransactionThatMustPayInFull { get; set; }
        public bool FilteringActive { get; set; }
        /// <summary>The shares of the item taken by the discounts already on the check (each with its discount).</summary>
        public void FindApplicableDiscounts(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, out List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocationPlus> p1)
        {
            p1 = new List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocationPlus>();
            foreach (DbDiscountDetail discount in ActiveLines.OfType<DbDiscountDetail>())
            {
                foreach (DiscountAllocation allocation in discount.DiscAllocations.Where(a => a.MenuItemDetail == p0 || (a.MenuItemDetailLink != 0 && a.MenuItemDetailLink == p0.DetailLink)))
                {
                    p1.Add(new global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocationPlus { Allocation = allocation, DscntID = discount.DscntID });
                }
            }
        }
        public DateTime FirstPrintTime { get; set; }
        public decimal ForeignChangeDue { get; set; }
        public bool FulfillmentMethodFeeVoided { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.GeneralTtls GeneralTotals { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.GeneralTtls();
        /// <summary>Reads the posted check of the guid into this check (its header and totals) without taking it up.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult GetCheckDetail(object offlineInfo, global::Elmetor.LES.EGateway.CGwDruid checkGuid, object workstationId, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID rvcId, bool isOpenCheck, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, int decimalPlaces, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter rvcParameter, global::Elmetor.PosCore.DataStore.DbRecords.DbCurrencyParameters currencyParameter, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters taxParameter, object servingPeriod, int langId)
        {
            global::Elmetor.TotalsPosting.CGwCheck posted = checkGuid == null ? null : global::Elmetor.TotalsPosting.CheckAndPostingService.ReadCheck(checkGuid);
            return PickUpCheck(offlineInfo, posted, rvcParameter, dataStore, currencyParameter, taxParameter, servingPeriod as global::Elmetor.PosCore.DataStore.DbRecords.DbServingPeriod, langId);
        }
        public int GroupNum { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbGuestInformationDetail> GuestInformation { get; set; }
        public string Guid { get; set; }
        public bool HasActiveDeposit { get; set; }
        // No-op here for the same reason as CalcFoodAndBeveragePercent: there is no food/beverage split to reset.
        public void InitFoodAndBeveragePercent() { }
        /// <summary>Clears the check for a new one (as InitializeBeforeCreatingNewCheck) and gives it the team given.</summary>
        public void InitializeBeforeCreatingNewCheckTeam(global::Elmetor.PosCore.Transaction.EmployeeSession session, object team, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            InitializeBeforeCreatingNewCheck(session);
            SetCheckTeam(team as global::Elmetor.PosCore.DataStore.DbRecords.DbTeamDef, dataStore);
        }
        /// <summary>Adds a condiment of this round under the menu item, placed right after the condiment given (the one it stands for).</summary>
        public void InsertCondiment(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parent, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem after, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem condiment)
        {
            AddNewCondiment(parent, condiment);
            List<CheckDetailItem> items = Detail.Items;
            if (after != null && items.Contains(after))
            {
                items.Remove(condiment);
                items.Insert(Math.Min(items.IndexOf(after) + 1, items.Count), condiment);
            }
            DbMenuItemDetail mi = parent as DbMenuItemDetail;
            DbMenuItemDetail cond = condiment as DbMenuItemDetail;
            if (mi != null && cond != null && after is DbMenuItemDetail && mi.Condiments.Contains((DbMenuItemDetail)after))
            {
                mi.Condiments.Remove(cond);
                mi.Condiments.Insert(mi.Condiments.IndexOf((DbMenuItemDetail)after) + 1, cond);
            }
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.DTOPaymentMethodType IntendedPaymentMethod { get; set; }
        /// <summary>A delivery / take-out order is confirmed once it has its confirmation time.</summary>
        public bool IsConfirmed { get { return OrderConfirmedDateTime != DateTime.MinValue; } }
        /// <summary>A delivery / take-out check: its order type has an order method (fulfillment) turned on.</summary>
        public bool IsDTOCheck { get { return OrderType != null && OrderType.OrderMethodActive && OrderMethod != null; } }
        public bool IsCurbsideCheck { get { return IsDTOCheck && OrderMethod.Curbside; } }
        public bool IsDeliveryCheck { get { return IsDTOCheck && OrderMethod.Delivery; } }
        public bool IsMemoSplit { get; set; }
        public bool IsPickup { get; set; }
        public bool IsSendAndStay { get; set; }
        public bool IsSplit { get; set; }
        public bool IsTakeoutCheck { get { return IsDTOCheck && OrderMethod.Takeout; } }
        public bool IsWasteActive { get; set; }
        // Stays 0 for the same reason as CheckInclusiveTaxTotal (add-on tax rates only).
        public decimal ItemInclusiveTaxTotal { get; set; }
        public bool JapanThreshActive { get; set; }
        public string KdsOrderId { get; set; }
        public int LangID_DO_NOT_USE_AS_NEVER_SET { get; set; }
        public int LastWorkstationID { get; set; }
        public int LineFind { get; set; }
        public int ManualCovers { get; set; }
        public int MemoCheckNum { get; set; }
        public bool MenuItemTaxIsExempted { get; set; }
        public bool MergedCheckNotPrinted { get; set; }
        public bool NeedsRecordInDatabase { get; set; }
        /// <summary>The amount due before rounding: no rounding of the amount due is configured here, so it is the amount due.</summary>
        public decimal NonRoundedAmountDue
        {
            get { return TotalDue; }
        }
        public bool OpnOnSysOverride { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DTOOrderConfimationType OrderConfirmationType { get; set; }
        public DateTime OrderConfirmedDateTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbOrderMethod OrderMethod { get; set; }
        /// <summary>The tender media that confirms an order of the check's order method (0: none).</summary>
        public long OrderMethodConfirmOrderTenderObjNum { get { return OrderMethod != null ? OrderMethod.ConfirmOrderTenderObjNum : 0; } }
        public string OrderNotes { get; set; }
        public int OrderStatusID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.RvcOrderType OrderType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID OrderTypeID { get; set; }
        public int OriginalCheckCoverCount { get; set; }
        public decimal Other { get; set; }
        public bool OutstandingDeposit { get; set; }
        public int PageNumber { get; set; }
        public bool PaidInFull { get; set; }
        public decimal Payment { get; set; }
        public decimal PendingAutoDiscount { get; set; }
        public int PickupQuoteTime { get; set; }
        public global::EMC.Data.Constants.DTOPreparationQuoteType PickupQuoteType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID PostingServingPeriodID { get; set; }
        public decimal PreviousBalance { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals PreviousBaseTotals = new global::Elmetor.PosCore.DataStore.DbRecords.CBaseTotals();
        public int PrimaryCheckManualCovers { get; set; }
        public int PrintCount { get; set; }
        public int PrintedRoundNumber { get; set; }
        public Dictionary<int,bool> PrintedSeatsInCurrentSession { get; set; } = new Dictionary<int,bool>();
        /// <summary>After an order type change: the check takes the new type's order method, and when the method changed the
        /// previous method's fees of this round come off the check.</summary>
        public void ProcessFulfillmentMethodChange(object previousOrderMethodNumber)
        {
            int previous = Convert.ToInt32(previousOrderMethodNumber ?? 0, System.Globalization.CultureInfo.InvariantCulture);
            int current = OrderType != null ? OrderType.OrderMethodObjectNumber : 0;
            OrderMethod = OrderType != null ? OrderType.OrderMethod : null;
            if (previous == current || Detail == null)
            {
                return;
            }
            foreach (DbServiceChargeDetail fee in Detail.Items.OfType<DbServiceChargeDetail>().Where(f => f.FulfillmentMethodFee && !f.PrevRnd).ToList())
            {
                RemoveFulfillmentMethodFee(fee);
            }
        }
        public DateTime QuotedDeliveryDateTime { get; set; }
        /// <summary>The quoted delivery time (kept in UTC) in local time.</summary>
        public DateTime QuotedDeliveryDateTimeLocal
        {
            get { return QuotedDeliveryDateTime.Kind == DateTimeKind.Utc ? QuotedDeliveryDateTime.ToLocalTime() : QuotedDeliveryDateTime; }
        }
        public DateTime QuotedPickupDateTime { get; set; }
        public DateTime QuotedPickupDateTimeLocal { get; set; }
        /// <summary>With seats filtered (a memo check), each manual subtotal discount is worked out again over the menu items
        /// of the seats shown.</summary>
        public void RecalculateManualDiscountsForMemoCheck()
        {
            if (Detail == null)
            {
                return;
            }
            List<DbMenuItemDetail> items = Detail.GetMenuItemList().Where(IsActiveLine).ToList();
            foreach (DbDiscountDetail discount in Detail.GetManualSubtotalDiscountList())
            {
                AllocateManualDiscount(discount, items);
            }
            DetailChanged();
        }

        /// <summary>Takes off the discount its allocations to the menu items of the seats shown (all of them when no seat is filtered).</summary>
        public void RemoveDiscountAllocationsForMemoChecks(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem discount)
        {
            DbDiscountDetail d = discount as DbDiscountDetail;
            if (d == null || Detail == null)
            {
                return;
            }
            List<DbMenuItemDetail> shown = Detail.GetMenuItemList();
            d.DiscAllocations.RemoveAll(a => a.MenuItemDetail == null || shown.Contains(a.MenuItemDetail));
        }
        public string ReopenedFromCheckGuid { get; set; }
        public int ReopenedFromCheckNum { get; set; }
        public int ReopenedToCheckNum { get; set; }
        /// <summary>Puts the new condiment in the old one's place under the menu item; the new condiment's detail link is returned.</summary>
        public int ReplaceCondiment(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parent, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem oldCondiment, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem newCondiment)
        {
            InsertCondiment(parent, oldCondiment, newCondiment);
            if (oldCondiment != null && Detail.Items.Contains(oldCondiment))
            {
                Detail.RemoveParentItem(oldCondiment, true);
                oldCondiment.Parent = null;
            }
            DetailChanged();
            return newCondiment.DetailLink;
        }

        /// <summary>Puts the new menu item in the old one's place; with keepChildren the old item's condiments and other
        /// lines move under the new one, and the new item keeps the old one's seat.</summary>
        public void ReplaceParentItem(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem oldParent, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem newParent, bool keepChildren)
        {
            List<CheckDetailItem> items = CheckDetailOrNew.Items;
            int index = items.IndexOf(oldParent);
            if (index < 0)
            {
                AddParentItem(newParent);
                return;
            }
            newParent.DetailLink = Detail.NextItemId();
            newParent.ParentDetailLink = 0;
            newParent.Seat = oldParent.Seat;
            items[index] = newParent;
            foreach (CheckDetailItem child in items.Where(i => i.ParentDetailLink == oldParent.DetailLink).ToList())
            {
                if (keepChildren)
                {
                    child.ParentDetailLink = newParent.DetailLink;
                    child.Parent = newParent;
                }
                else
                {
                    Detail.RemoveParentItem(child, true);
                }
            }
            DetailChanged();
        }
        public DateTime RequestedDeliveryDateTime { get; set; }
        /// <summary>The delivery time asked for (kept in UTC) in local time.</summary>
        public object RequestedDeliveryDateTimeLocal
        {
            get { return RequestedDeliveryDateTime.Kind == DateTimeKind.Utc ? RequestedDeliveryDateTime.ToLocalTime() : RequestedDeliveryDateTime; }
        }
        public DateTime RequestedPickupDateTime { get; set; }
        /// <summary>The pickup time asked for (kept in UTC) in local time.</summary>
        public object RequestedPickupDateTimeLocal
        {
            get { return RequestedPickupDateTime.Kind == DateTimeKind.Utc ? RequestedPickupDateTime.ToLocalTime() : RequestedPickupDateTime; }
        }
        private int mSavedTeamObjectNum;
        private List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef> mSavedTeamInformation;

        /// <summary>Puts back the team the check had at its final tender (see SaveTeamAtFinalTender).</summary>
        public void RestoreTeamOnReopenOrAdjust()
        {
            if (mSavedTeamInformation == null)
            {
                return;
            }
            TeamObjectNum = mSavedTeamObjectNum;
            TeamInformation = mSavedTeamInformation.ToList();
        }
        private global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID mRevenueCenterID;

        /// <summary>The check's revenue center; until a check gives it its own, the transaction's.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevenueCenterID
        {
            get { return mRevenueCenterID.Value == 0 && TransState != null ? TransState.RvcId : mRevenueCenterID; }
            set { mRevenueCenterID = value; }
        }
        public int RoundNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration RvcCfg { get; set; }
        private global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter mRvcParmDef;

        /// <summary>The check's revenue center parameters; until a check gives it its own, the transaction's.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter RvcParmDef
        {
            get { return mRvcParmDef ?? (TransState != null ? TransState.RvcParm : null); }
            set { mRvcParmDef = value; }
        }
        public bool SalesDisabled { get; set; }
        public SortedList<int, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck.TaxByRateMap> SalesItemizerByTaxRateMap { get; set; } = new SortedList<int, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck.TaxByRateMap>();
        public decimal SalesTotal { get; set; }
        /// <summary>Remembers the check's team as it is at the final tender.</summary>
        public void SaveTeamAtFinalTender()
        {
            mSavedTeamObjectNum = TeamObjectNum;
            mSavedTeamInformation = (TeamInformation ?? new List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef>()).ToList();
        }
        public int Seat { get; set; }
        public Dictionary<int, int> SeatFilterWithGuestCount { get; set; } = new Dictionary<int, int>();
        public string ServerBankName { get; set; }
        public string ServerBankReceptacleGuid { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServingPeriod ServingPeriod { get; set; }
        /// <summary>The tax class of the automatic service charge (as SetAutogratuity was given it).</summary>
        public object AutoServiceChargeTaxClass { get; set; }

        /// <summary>Makes the service charge given the check's automatic service charge, with its tax class.</summary>
        public void SetAutogratuity(object serviceCharge, object taxClass)
        {
            DbServiceCharge def = serviceCharge as DbServiceCharge;
            if (def == null)
            {
                return;
            }
            AutoServiceCharge = def;
            AutoServiceChargeTaxClass = taxClass;
            AutoServiceChargeActive = true;
            AutoSvcConfigured = true;
            if (TransState != null)
            {
                TransState.AutoSvcDef = def;
            }
            CalculateTransTotalsPending = true;
        }

        /// <summary>Turns on the automatic service charge the revenue center is set up with (when it has one).</summary>
        public void SetAutogratuityFromTransState()
        {
            if (TransState == null || TransState.AutoSvcDef == null)
            {
                return;
            }
            AutoServiceCharge = TransState.AutoSvcDef;
            AutoServiceChargeActive = true;
            AutoSvcConfigured = true;
            CalculateTransTotalsPending = true;
        }
        /// <summary>The cash management receptacle each tender line was filed under, by the line's detail link.</summary>
        public Dictionary<int, string> TenderReceptacleGuids { get; } = new Dictionary<int, string>();

        /// <summary>Files the tender line under its cash management receptacle: the check's server bank when it has one,
        /// else the till of the workstation's first cash drawer.</summary>
        public void SetCashManagementData(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem detail, global::Elmetor.PosCore.Transaction.TransactionState transState)
        {
            if (detail == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(ServerBankReceptacleGuid))
            {
                TenderReceptacleGuids[detail.DetailLink] = ServerBankReceptacleGuid;
            }
            else if (transState != null && transState.UwsDef != null && !string.IsNullOrEmpty(transState.UwsDef.DrawerOneTillGuid))
            {
                TenderReceptacleGuids[detail.DetailLink] = transState.UwsDef.DrawerOneTillGuid;
            }
        }
        /// <summary>Makes the team given the check's team, with its members as the configuration lists them.</summary>
        public void SetCheckTeam(global::Elmetor.PosCore.DataStore.DbRecords.DbTeamDef team, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            if (team == null)
            {
                TeamObjectNum = 0;
                TeamInformation = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef>();
                return;
            }
            TeamObjectNum = team.ObjectNumber;
            TeamInformation = dataStore != null ? dataStore.ReadTeamMemberByObjectNumber(team.ObjectNumber) : new List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef>();
        }
        /// <summary>Gives the check the order method of its order type (read from the configuration when the type does not carry it).</summary>
        public void SetFulfillmentMethodDetail(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            if (OrderType == null)
            {
                return;
            }
            OrderMethod = OrderType.OrderMethod
                ?? (dataStore != null && OrderType.OrderMethodObjectNumber > 0 ? dataStore.ReadOrderMethodByNum(0, OrderType.OrderMethodObjectNumber) : null);
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals SplitBaseTotals { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.CBaseTotals();
        public bool SplitCheckAdded { get; set; }
        public int SplitFromCheckNum { get; set; }
        public int SplitFromRevCtrID { get; set; }
        public int SplitOutCheckCount { get; set; }
        public byte[] Status { get; set; }
        public decimal Subtotal { get; set; }
        public bool SumTtlsPrinted { get; set; }
        public bool SuspendedCheck { get; set; }
        public bool SvcAuthPending { get; set; }
        public bool TF_AUTOFIRE_CHECK_BEGUN_THIS_ROUND { get; set; }
        public bool TF_AUTOFIRE_CHECK_REOPENED_THIS_ROUND { get; set; }
        public bool TF_BEVERAGE_PROMPTED { get; set; }
        public bool TF_CANCEL_ORDER { get; set; }
        public bool TF_CA_AUTH_IN_RND { get; set; }
        public bool TF_CHANGE_ON_CHK { get; set; }
        public bool TF_CHECK_TRANSFER_ACTIVE { get; set; }
        public bool TF_CHK_ID_ENTERED { get; set; }
        public bool TF_CLSD_CHK_EDIT { get; set; }
        public bool TF_CLSD_CHK_MODIFIED { get; set; }
        public bool TF_COVERS_ENTERED { get; set; }
        public bool TF_COVER_KEY_USED { get; set; }
        public bool TF_DETAIL_FIRED_THIS_ROUND { get; set; }
        public bool TF_DUPLICATA_QUEBECSRM { get; set; }
        public bool TF_GMS_SEATING { get; set; }
        public bool TF_INSUFF_BEVERAGE { get; set; }
        public bool TF_NEW_CHK { get; set; }
        public bool TF_NON_REVENUE_SVC_POSTING { get; set; }
        public bool TF_ORDR_TYPE_ACTIVE { get; set; }
        public bool TF_PARTY_CHK { get; set; }
        public bool TF_PAYMENT_ON_CHK { get; set; }
        public bool TF_PAYMENT_VOIDED { get; set; }
        public bool TF_PMS_CHG_POSTED { get; set; }
        public bool TF_PRINT_CHK_XFER_LINE { get; set; }
        public bool TF_REFUND_DEPOSIT_ADDED { get; set; }
        public bool TF_RENTAL_DEPOSIT_SVC_POSTING { get; set; }
        public bool TF_REOPENED_CHECK { get; set; }
        public bool TF_REOPENED_THIS_RND { get; set; }
        public bool TF_RUSH_ORDER { get; set; }
        public bool TF_SKIP_COVER_AUTOSVC_CALC { get; set; }
        public bool TF_SPRD_JAPAN_THR_ACTIVE { get; set; }
        public bool TF_SRM_ADJ_CLSD_CHECK { get; set; }
        public bool TF_TABLE_ENTERED { get; set; }
        public bool TF_TRANSACTION_VOID { get; set; }
        public DateTime TableOpenTime { get; set; }
        public decimal Tax { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates TaxExempt { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef> TeamInformation { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef>();
        public int TeamObjectNum { get; set; }
        public int TempPrimaryCheckManualCovers { get; set; }
        public DateTime TimeToFire { get; set; }
        public bool TmsNewChk { get; set; }
        public decimal TotalDue { get; set; }
        public bool Training { get; set; }
        public global::Elmetor.PosCore.Transaction.TransactionState TransState { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee TransactionEmployee { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.RvcOrderType TransactionOrderType { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.RvcOrderType();
        public long TransferToEmployeeId { get; set; }
        /// <summary>The check's CRM link line for the record and account of the link given (null when there is none).</summary>
        private DbExtensibilityDataDetail FindCRMLinkDetail(global::Elmetor.PosCore.Checks.CRMLink link)
        {
            if (Detail == null || link == null)
            {
                return null;
            }
            return Detail.Items.OfType<DbExtensibilityDataDetail>().FirstOrDefault(e => e.ExtensibilityAppName == "CRMLink"
                && global::Elmetor.PosCore.Checks.CRMLink.FromExtensibility(e) is global::Elmetor.PosCore.Checks.CRMLink l
                && l.CRMRecordID == link.CRMRecordID && l.AccountNumber == link.AccountNumber);
        }

        /// <summary>Keeps the CRM link on the check: the line of the same record is updated, otherwise a new line is added.</summary>
        public void UpdateCRMLink(global::Elmetor.PosCore.Checks.CRMLink link)
        {
            if (link == null)
            {
                return;
            }
            DbExtensibilityDataDetail ext = FindCRMLinkDetail(link);
            if (ext == null)
            {
                ext = new DbExtensibilityDataDetail();
                ext.ExtensibilityAppName = "CRMLink";
                ext.ExtensibilityDataName = "CRMLink";
                ext.StringData = link.ToString();
                ext.Seat = link.SeatNum;
                AddNewExtensibilityData(null, ext);
                return;
            }
            ext.StringData = link.ToString();
            ext.Seat = link.SeatNum;
            DetailChanged();
        }

        /// <summary>Moves the CRM link to the seat given.</summary>
        public void UpdateCRMLinkSeat(global::Elmetor.PosCore.Checks.CRMLink link, short seat)
        {
            if (link == null)
            {
                return;
            }
            link.SeatNum = seat;
            UpdateCRMLink(link);
        }
        /// <summary>Marks the extension data lines that belong to delivery/take-out orders (their application's name
        /// names DTO) as such, so the detail display leaves them out.</summary>
        public void UpdateDTOExtDetailDisplayStatus()
        {
            if (Detail == null)
            {
                return;
            }
            foreach (DbExtensibilityDataDetail ext in Detail.Items.OfType<DbExtensibilityDataDetail>())
            {
                ext.IsDTOExtensibilityDetail = ext.ExtensibilityAppName != null
                    && ext.ExtensibilityAppName.IndexOf("DTO", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
        /// <summary>Works out again each percentage service charge on the check: its percentage of the active menu items
        /// it applies to (those under it when it hangs under an item, else the whole check).</summary>
        public void UpdateManualServiceCharges()
        {
            if (Detail == null)
            {
                return;
            }
            foreach (DbServiceChargeDetail svc in Detail.Items.OfType<DbServiceChargeDetail>().Where(s => s.Percentage != 0m && !s.Void && !s.CurrentRndVoid).ToList())
            {
                IEnumerable<CheckDetailItem> scope = svc.Parent != null ? svc.Parent.GetFlattenedList() : (IEnumerable<CheckDetailItem>)Detail.Items;
                decimal amount = scope.OfType<DbMenuItemDetail>().Where(mi => !mi.Void && !mi.CurrentRndVoid).Sum(mi => mi.Total);
                svc.Total = Math.Round(amount * svc.Percentage, 2, MidpointRounding.AwayFromZero);
            }
            DetailChanged();
        }
        /// <summary>Sets the quoted pickup time: the time the guest asked for, else now plus the pickup quote time (minutes);
        /// a delivery check not yet quoted is delivered at the time asked for, else the delivery quote time after the pickup.</summary>
        public void UpdatePickupDateTime()
        {
            QuotedPickupDateTime = RequestedPickupDateTime != default(DateTime) ? RequestedPickupDateTime : DateTime.UtcNow.AddMinutes(PickupQuoteTime);
            QuotedPickupDateTimeLocal = QuotedPickupDateTime.Kind == DateTimeKind.Utc ? QuotedPickupDateTime.ToLocalTime() : QuotedPickupDateTime;
            if (IsDeliveryCheck && QuotedDeliveryDateTime == default(DateTime))
            {
                QuotedDeliveryDateTime = RequestedDeliveryDateTime != default(DateTime) ? RequestedDeliveryDateTime : QuotedPickupDateTime.AddMinutes(DeliveryQuoteTime);
            }
        }
        /// <summary>Plates the menu item (with what hangs under it) for the seat given.</summary>
        public void UpdateSeatRelatedPrepInstruction(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem item, object seatPlating, int seat)
        {
            if (item == null || seat <= 0)
            {
                return;
            }
            foreach (CheckDetailItem line in item.GetFlattenedList())
            {
                line.Seat = seat;
            }
            DetailChanged();
        }
        public bool UseEventMenuLevel { get; set; }
        public bool VoidedCheck { get; set; }
        public bool WasAutoFireCheck { get; set; }
        public bool WasSeatFilterActive { get; set; }
        public bool WasTaxExemptStateChange { get; set; }
        public object chkImageBlock { get; set; }
        /// <summary>Whether the order method takes confirmation-only orders, whose services are exempt by default. The
        /// order method records carry no such setting, so no method is confirmation-only.</summary>
        public bool OrderMethodConfirmationServiceExempt(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { return false; }

        /// <summary>Takes the fulfillment method fee (a line of this round) off the check.</summary>
        public void RemoveFulfillmentMethodFee(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem fee)
        {
            if (fee == null || Detail == null)
            {
                return;
            }
            if (fee.Parent != null)
            {
                RemoveFee(fee.Parent, fee);
            }
            else
            {
                Detail.RemoveParentItem(fee, true);
                DetailChanged();
            }
        }
        /// <summary>Tax by tax rate index, of one sales itemizer.</summary>
        public partial class TaxByRateMap : SortedList<int, decimal>
        {
        }
    }

    public partial class GuestCheckDetail
    {
    }

    /// <summary>Raises an extension application event; true when a handler dealt with it.</summary>
    public delegate bool DelegateRaiseEvent(global::Elmetor.PosCore.Extensibility.EventMonitorArgs args);

    /// <summary>Raises a SIM script event; true when a script dealt with it.</summary>
    public delegate bool DelegateRaiseSimEvent(global::Elmetor.PosCore.Extensibility.EventMonitorArgs args);

    /// <summary>What a guest check print is made of: the check's print info, the tender it is printed for, the drawer and the event raisers.</summary>
    public partial class GuestCheckPrintParameters
    {
        public GuestCheckPrintParameters(global::Elmetor.PosCore.Printing.IPrintInfo printInfo, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia tender, int cashDrawer, global::Elmetor.PosCore.DataStore.DbRecords.DelegateRaiseEvent raiseEvent)
            : this(printInfo, tender, cashDrawer, raiseEvent, null)
        {
        }

        public GuestCheckPrintParameters(global::Elmetor.PosCore.Printing.IPrintInfo printInfo, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia tender, int cashDrawer, global::Elmetor.PosCore.DataStore.DbRecords.DelegateRaiseEvent raiseEvent, global::Elmetor.PosCore.DataStore.DbRecords.DelegateRaiseSimEvent raiseSimEvent)
        {
            PrintInfo = printInfo;
            Tender = tender;
            CashDrawer = cashDrawer;
            ExtensibilityEvent = raiseEvent;
            SimEvent = raiseSimEvent;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia Tender { get; set; }
        public int CashDrawer { get; set; }
        public int AddedFromCheckNumber { get; set; }
        public int AddedToCheckNumber { get; set; }
        public bool AppendingRoundByRoundLinesOnly { get; set; }
        public bool AutofireMemoChitPrint { get; set; }
        public bool AutofireMissedPrint { get; set; }
        public bool Duplicata { get; set; }
        public int EndRoundNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DelegateRaiseEvent ExtensibilityEvent { get; set; }
        public bool ForceAsCustomeReceipt { get; set; }
        public bool FormatForJournal { get; set; }
        public bool FormatOnly { get; set; }
        public global::Elmetor.PosCore.Printing.PrintJob FormattedJob { get; set; }
        public bool MemoCheckPrint { get; set; }
        public bool MemoCheckReprint { get; set; }
        public static bool PretendPrinterIsASlipPrinter { get; set; }
        public global::Elmetor.PosCore.Printing.IPrintInfo PrintInfo { get; set; }
        public bool PrintKdsGuestCheck { get; set; }
        public bool Reprint { get; set; }
        public bool RoundByRound { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DelegateRaiseSimEvent SimEvent { get; set; }
        public bool SplitCheckPrint { get; set; }
        public global::Elmetor.PosCore.Checks.SplitCheckData[] SplitChecksList { get; set; }
        public int StartRoundNumber { get; set; }

        /// <summary>
        /// Whether the tender prints the guest check now: not a print-on-demand tender, not before the final
        /// tender when it prints only on the final one, and only when it prints a memo check or a receipt.
        /// </summary>
        public bool NeedToPrintGuestCheck(object operatorDef, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia tender)
        {
            if (tender == null || check == null || tender.PrintCheckOnDemand)
            {
                return false;
            }
            if (tender.ChkPrntOnFinalTenderOnly && !check.PaidInFull)
            {
                return false;
            }
            return tender.PrintMemoChk || tender.PrintCustRcpt;
        }

        /// <summary>Prints every round of the check, not just the ones since the last print.</summary>
        public void SetToPrintFullCheck(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check)
        {
            RoundByRound = false;
            AppendingRoundByRoundLinesOnly = false;
            StartRoundNumber = 1;
            EndRoundNumber = check == null ? 0 : check.RoundNumber;
        }
    }

    /// <summary>
    /// Prints guest checks: the check's lines and totals, formatted from its print definitions, go to the
    /// printer (a text file per printer), to the journal, or back as text.
    /// </summary>
    public static partial class GuestCheckPrinting
    {
        /// <summary>Asks the user a yes/no question by its prompt id (here: whether to print a second copy).</summary>
        public delegate bool Print2ndCheckQuestion(Enum promptId);

        public static global::Elmetor.PosCore.Printing.PrintDefinitions GetPrintDefinitions(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters)
        {
            global::Elmetor.PosCore.Printing.PrintDefinitions defs = new global::Elmetor.PosCore.Printing.PrintDefinitions();
            if (parameters != null && parameters.PrintInfo != null)
            {
                int langId = parameters.PrintInfo.GuestCheckAndCustomerDisplayLangId;
                parameters.PrintInfo.InitPrinterDefinitions(defs, langId);
                if (langId != 0)
                {
                    defs.LangId = langId;
                }
                defs.ExtensibilityEvent = parameters.ExtensibilityEvent;
                defs.SimEvent = parameters.SimEvent;
                defs.ExtensibilityModifyDetailData = parameters.PrintInfo.AddPrinterExtensibilityData;
            }
            return defs;
        }

        /// <summary>Formats the guest check into a print job (its lines and totals).</summary>
        private static global::Elmetor.PosCore.Printing.PrintJob Format(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters)
        {
            global::Elmetor.PosCore.Printing.PrintDefinitions defs = GetPrintDefinitions(parameters);
            bool receipt = IsCustomerReceipt(parameters);
            global::Elmetor.PosCore.Printing.PrintJob job = defs.NewJob((receipt ? "Customer Receipt" : "Guest Check") + (parameters.Reprint ? " (reprint)" : string.Empty));
            if (defs.Workstation != null)
            {
                job.Workstation = defs.Workstation;
                // A receipt goes to the workstation's receipt printer, a guest check to its guest check printer (or the operator's chosen default for the type).
                if (defs.DS != null && defs.Workstation.Printers != null)
                {
                    global::Elmetor.PosCore.DataStore.DbRecords.DbPrinter printer = defs.DS.ReadPrinterByID(defs.Workstation.Printers.PrinterIdFor(receipt ? PrinterType.RECEIPT_PRINTER_ID : PrinterType.GUEST_CHECK_PRINTER_ID));
                    if (printer != null)
                    {
                        job.Printers.Add(new global::Elmetor.PosCore.Common.PrinterInfo(printer));
                    }
                }
            }
            defs.AddCheckLines(job);
            return job;
        }

        /// <summary>A customer receipt is printed when asked for, or for a tender that prints a receipt and no memo check.</summary>
        private static bool IsCustomerReceipt(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters)
        {
            return parameters.ForceAsCustomeReceipt || (parameters.Tender != null && parameters.Tender.PrintCustRcpt && !parameters.Tender.PrintMemoChk);
        }

        /// <summary>Prints the guest check whatever the tender's print options are.</summary>
        public static void ForcePrint(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters)
        {
            global::Elmetor.PosCore.Printing.PrintJob job;
            Print(parameters, out job, null, null, false);
        }

        /// <summary>
        /// Prints the guest check (or, when only formatting, keeps the job in the parameters). For a voided
        /// closed check the question given is asked first: a no skips the print (false is returned).
        /// </summary>
        public static bool Print(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters, out global::Elmetor.PosCore.Printing.PrintJob job, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrinting.Print2ndCheckQuestion ask, Enum promptId, bool currencyConversionActive)
        {
            job = null;
            if (parameters == null)
            {
                return false;
            }
            job = Format(parameters);
            if (parameters.FormatOnly)
            {
                parameters.FormattedJob = job;
                return true;
            }
            global::Elmetor.PosCore.Printing.PrintDefinitions defs = GetPrintDefinitions(parameters);
            if (defs.Check != null && defs.Check.ClosedCheckVoid && ask != null && promptId != null && !ask(promptId))
            {
                return false;
            }
            // A check printed on a printer with the Quebec sales recording module goes through the module first.
            global::Elmetor.PosCore.DataStore.DbRecords.QuebecSRM.Record(defs, parameters, job);
            global::Elmetor.PosCore.Printing.PrintManager.SubmitUnsupervisedJob(job, false);
            return true;
        }

        /// <summary>The guest check as text, one line each.</summary>
        public static string GetCheckImage(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters, int langId, bool checkTransactionIsActive)
        {
            if (parameters == null)
            {
                return string.Empty;
            }
            global::Elmetor.PosCore.Printing.PrintJob job = Format(parameters);
            return string.Join(global::System.Environment.NewLine, job.PrintData.Lines);
        }

        /// <summary>Writes the guest check's text to the journal.</summary>
        public static void SendCheckImageToJournal(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters, global::Elmetor.PosCore.Posting.JournalFormatter journal)
        {
            if (journal == null || parameters == null)
            {
                return;
            }
            journal.LogCheckImage(GetCheckImage(parameters, 0, false));
        }
    }

    public enum HaloAction
    {
        Message,
        Prompt,
    }

    public enum HaloType
    {
        LimitedToUpperLimit,
        PromptForUpperLimit,
    }

    public partial class ICMChangeOrderData
    {
        public ICMChangeOrderData() { }
        public object BankRecepacleDetail { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString BankReceptacleName { get; set; }
        public object ChangeOrder { get; set; }
        public object ChangeOrderReceptacleDetail { get; set; }
        public global::Elmetor.PosCore.Text.FixedString ChangeOrderReceptacleName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem CmClass;
        public string DayOfWeek { get; set; }
        public int DecimalPlaces { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmReceptacle Receptacle { get; set; }
        public string Reference { get; set; }
        public object SafeRecepacleDetail { get; set; }
        public string Total { get; set; }
        public System.Collections.IList UnitDetailList { get; set; }
    }

    public partial class ICMCountClassDetail
    {
        public ICMCountClassDetail() { }
        public decimal Amount { get; set; }
        public string ClassName { get; set; }
        public int DecimalPlaces { get; set; }
        public decimal ExpectedAmount { get; set; }
        public object Variance { get; set; }
    }

    public partial class ICMCountUnitDetail
    {
        public ICMCountUnitDetail() { }
        public decimal Amount { get; set; }
        public int DecimalPlaces { get; set; }
        public string ItemName { get; set; }
        public long Quantity { get; set; }
        public string Reference { get; set; }
    }

    public partial class ICMReceptacleAmountsSorter
    {
        public ICMReceptacleAmountsSorter() { }
    }

    public partial class ICMTransferData
    {
        public ICMTransferData() { }
        public decimal Amount { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString ClassName { get; set; }
        public int DecimalPlaces { get; set; }
        public int FromDrawerNumber { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString FromName { get; set; }
        public object FromReceptacleDetail { get; set; }
        public Enum JournalId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason { get; set; }
        public int ToDrawerNumber { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString ToName { get; set; }
        public object ToReceptacleDetail { get; set; }
        public global::Elmetor.PosCore.DataStore.JournalType journalType { get; set; }
    }

    /// <summary>The reads of the data store that the devices use.</summary>
    public interface IDataStore
    {
        global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstation ReadWorkstationByID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID workstationId);
    }

    public interface IDbServiceCharge
    {
        bool Amt { get; set; }
        bool ChgTip { get; set; }
        bool CrdtCardPosting { get; set; }
        bool GiftCert { get; set; }
        int HighAmtLockout { get; set; }
        int ObjectNum { get; set; }
        bool Open { get; set; }
        decimal Percent { get; set; }
        bool PostToCovers { get; set; }
        int PrivGrp { get; set; }
        bool RefReqd { get; set; }
        bool RentalDeposit { get; set; }
        bool StoredValue { get; set; }
        decimal SvcChgAmount { get; set; }
        string SvcChgName { get; set; }
    }

    public interface IDistributionWriteDataAccess
    {
    }

    public interface IJournalEntry
    {
    }

    /// <summary>What gives the printing library the state of the workstation it prints for (registered with the printers).</summary>
    public interface IPrintStateProvider
    {
        void GetStateInfoForPrinting(PrinterGroupStateInfo stateInfo);
    }


    public static partial class ImageUtility
    {
        /// <summary>The second image drawn under the first (either may be missing).</summary>
        public static System.Drawing.Image AppendImagesVertical(System.Drawing.Image top, System.Drawing.Image bottom)
        {
            if (top == null || bottom == null)
            {
                return top ?? bottom;
            }
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(Math.Max(top.Width, bottom.Width), top.Height + bottom.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                g.Clear(System.Drawing.Color.White);
                g.DrawImage(top, 0, 0, top.Width, top.Height);
                g.DrawImage(bottom, 0, top.Height, bottom.Width, bottom.Height);
            }
            return result;
        }

        /// <summary>The lines of text drawn one under the other, black on white.</summary>
        public static System.Drawing.Image DrawTextVertical(List<string> lines)
        {
            lines = lines ?? new List<string>();
            using (System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10f))
            {
                int lineHeight = (int)Math.Ceiling(font.GetHeight()) + 2;
                int width = 1;
                using (System.Drawing.Bitmap probe = new System.Drawing.Bitmap(1, 1))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(probe))
                {
                    foreach (string line in lines)
                    {
                        width = Math.Max(width, (int)Math.Ceiling(g.MeasureString(line ?? string.Empty, font).Width));
                    }
                }
                System.Drawing.Bitmap result = new System.Drawing.Bitmap(width, Math.Max(1, lineHeight * lines.Count));
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
                {
                    g.Clear(System.Drawing.Color.White);
                    for (int i = 0; i < lines.Count; i++)
                    {
                        g.DrawString(lines[i] ?? string.Empty, font, System.Drawing.Brushes.Black, 0, i * lineHeight);
                    }
                }
                return result;
            }
        }

        /// <summary>The installed encoder of the image format (null when there is none).</summary>
        public static System.Drawing.Imaging.ImageCodecInfo GetImageEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            return System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => format != null && c.FormatID == format.Guid);
        }
    }

    public enum InterfaceType
    {
        Inquire,
        InquireWithoutSignon,
    }
}
