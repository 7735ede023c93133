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
    }

    public partial class DbTenderMediaDetail : CheckDetailItem
    {
        public long AuthVoidEmployeeID { get; set; }
        public bool CallIsl { get; set; }
        public bool CanDisplay { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CashCmItemId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public int ChangeDrawerNumber { get; set; }
        public decimal ChargeTip { get; set; }
        public object ChargeTipServiceDef { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemId { get; set; }
        public decimal CurrencyAmount;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public decimal Deposit { get; set; }
        public int DrawerNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates ExemptTaxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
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
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID DefaultRevCtrID { get; set; }
        public bool DisableAutoComboOnTheFly { get; set; }
        public bool DisplayNonRoundedTotalDueAmountOnRearDisplay { get; set; }
        public bool DrawerAvailableForTill { get; set; }
        public bool DrawerOneHasTillAssigned { get; set; }
        public string DrawerOneTillGuid;
        public bool DrawerTwoHasTillAssigned { get; set; }
        public string DrawerTwoTillGuid;
        public bool EmplMagReqd { get; set; }
        public bool FloatingTablet { get; set; }
        public bool HasTillAssigned { get; set; }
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
        public int NumberTillsAssigned { get; set; }
        public int NumberTillsUnassigned { get; set; }
        public int ObjectNumber { get; set; }
        public int OrdTypeIndex { get; set; }
        public bool OtherDrwrIfCc { get; set; }
        public int OverrideDefaultRevCtrID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationPrinters Printers { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstationPrinters();
        public bool PromptForDestPrtWhenDocked { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient p0) { }
        public global::Elmetor.PosCore.DataStore.DbRecords.WsRevenueCenters RevenueCenters { get; set; }
        public List<object> RoutingGroups { get; set; }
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
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient p0) { }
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
        public new global::Elmetor.PosCore.DataStore.DbRecords.DecorationType DecorationType
        {
            get { return base.DecorationType is global::Elmetor.PosCore.DataStore.DbRecords.DecorationType ? (global::Elmetor.PosCore.DataStore.DbRecords.DecorationType)base.DecorationType : default(global::Elmetor.PosCore.DataStore.DbRecords.DecorationType); }
            set { base.DecorationType = value; }
        }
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

    public partial class DelegateModifyDetailData
    {
        public DelegateModifyDetailData(object p0) { }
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
        public static void Print(object p0, List<global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetail> p1) { }
    }

    public partial class Descriptor
    {
        public Descriptor() { }
        public int DescID { get; set; }
        public string GetString(int langId) { return GetText(langId); }
        public string GetText(int langId) { return Name == null ? string.Empty : Name.GetText(langId); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int OptionBits { get; set; }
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

    public enum DiscountAutoActivitation
    {
        ApplyAfterTender,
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
        public object Taxes { get; set; }
        public long TillSessionID { get; set; }
        public decimal Total;
        public bool Void { get; set; }
        public object VoidDetailLink { get; set; }
    }

    public partial class DiscountItemizers : Bits
    {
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

    public partial class DllEntryList
    {
        public DllEntryList() { }
        public void Add(object p0, object p1, int p2, object p3) { }
        public object FindByContentDataID(int p0) { return default(object); }
    }

    public partial class Druid
    {
        public Druid() { }
        public static void Initialize(int p0) { }
    }

    public partial class DscSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail; }
            set { base.DetailItem = value; }
        }
    }

    public enum DtlType
    {
        None,
        Discount,
        Extensibility,
        ExtensibilityData,
        MenuItem,
        MenuItemDetail,
        PMED_DTL_TYPE,
        REF_WASTE,
        Reference,
        ServiceCharge,
        Tender,
        TenderMedia,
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

    public enum ECMGetChangeOrderState
    {
        CMGetChangeOrderStateSaved,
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

    public enum EReceptacleState
    {
        Closed,
        PendingCountWork,
    }

    public enum EReceptacleTransactionType
    {
        Count,
    }

    public enum EResultCode
    {
        RESULT_OPERATION_FAILED,
        RESULT_SUCCESS,
        RESULT_USER_CANCELED,
        Success,
        UserCancelled,
    }

    public enum ESECRc
    {
        ESECRc_OK,
        OK,
    }

    public enum EServiceType
    {
        CheckAndPosting,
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
        public static bool BTDiscovery(out string p0) { p0 = default(string); return default(bool); }
    }

    public partial class EmailAddress
    {
        public EmailAddress() { }
        public string Address { get; set; }
    }

    public partial class EmailMessage
    {
        public EmailMessage(string p0, global::Elmetor.PosCore.DataStore.DbRecords.EmailRecieptConfiguration p1, string p2, byte[] p3, List<byte> p4) { }
    }

    public partial class EmailRecieptConfiguration
    {
        public object SmtpConfig { get; set; }
    }

    public partial class EmailRequestModel
    {
        public EmailRequestModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public string EmailAddress { get; set; }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public object PreviousPanel { get; set; }
        public string TransText { get; set; }
    }

    public partial class EmailSender
    {
        public EmailSender(object p0, global::Elmetor.PosCore.DataStore.DbRecords.EmailMessage p1) { }
        public void SendMessage(Func<string, int> p0) { }
    }

    public static partial class EndorsementPrinting
    {
        public static void Print(object p0) { }
    }

    public partial class EventNotifyRequest
    {
        public EventNotifyRequest(global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsControllerChangedEvent p0, object p1) { }
        public void Serialize(MemoryStream p0) { }
    }

    public partial class ExecutionResult
    {
        public bool IsSuccess { get; set; }
    }

    public enum ExperienceType
    {
        Default,
        Hornet,
        Leaf,
        Ocean,
        Rose,
    }

    public partial class ExportReliabilityStatus
    {
        public ExportReliabilityStatus(object p0) { }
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
        public FinancialCalendarData(global::Elmetor.PosCore.DataStore.DataStoreClient p0) { }
        public DateTime BusinessDate { get; set; }
        public static string FormatDateTime(DateTime p0) { return default(string); }
        public void GetBusinessDateTime(object p0) { }
        public int GetStartTimeForDate(DateTime p0, int p1) { return default(int); }
        public void InitHierStrucIDs(long p0, long p1, int p2) { }
        public static DateTime MergeDateTime(DateTime p0, int p1) { return default(DateTime); }
        public bool StartOfDayIsPastNoon(DateTime p0) { return default(bool); }
    }

    public partial class Fraction
    {
        public Fraction(int p0, int p1) { }
        public int Denominator { get; set; }
        public int Numerator { get; set; }
    }

    public partial class GMSDistributionWriteDataAccess : IDistributionWriteDataAccess
    {
        public GMSDistributionWriteDataAccess(global::SimphonyUtilities.Settings.DatabaseSettings p0) { }
    }

    public partial class GMSPropertyDataService
    {
        public GMSPropertyDataService(global::SimphonyUtilities.Settings.DatabaseSettings p0, global::Elmetor.PosCore.DataStore.DataStoreClient p1, object p2) { }
        public void GetGMSConfigurationsByRVC() { }
        public bool OneorMoreGMSEnabled { get; set; }
    }

    public static partial class GMSSerialize
    {
        public static BinaryReader GetPackageBinaryReader(object p0) { return default(BinaryReader); }
        public static void ToGMSEnvelope(string p0, object p1, object p2) { }
        public static void Unpack(object p0, ref global::Elmetor.TableManagement.Common.SectionLayoutTable p1) { }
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
        public static void Zip(object p0, object p1) { }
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
        public void AddCheck(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter p1, global::Elmetor.PosCore.DataStore.DataStoreClient p2, global::Elmetor.PosCore.DataStore.DbRecords.DbCurrencyParameters p3, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters p4, int p5, bool p6, bool p7) { }
        public void AddDiscountAllocation(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, int p1) { }
        public void AddErrorCorrectMenuItem(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, ref decimal p1) { }
        public void AddErrorCorrectServiceCharge(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, ref decimal p1) { }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail> AddSubtotalDetailItem(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1, global::Elmetor.PosCore.DataStore.DbRecords.CopyItemParameters p2) { return default(List<global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail>); }
        public int AddedInCheckCount { get; set; }
        public int AddedToCheckNum { get; set; }
        public int AddedToRevCtrID { get; set; }
        public string AlternateId { get; set; }
        public List<int> AppliedSalesItemizerTaxRates { get; set; }
        public void AssignOriginalServiceChargeTotals() { }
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
        public void CalcFoodAndBeveragePercent() { }
        public void CalculateManualSubtotalDiscountsForSplitCheck() { }
        public bool CalculateTransTotalsPending { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public decimal ChangeDue { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCashier CheckCashier { get; set; }
        public DateTime CheckCloseTime { get; set; }
        public global::Elmetor.PosCore.Checks.CheckDetailChangedHandler CheckDetailChanged { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee CheckEmployee { get; set; }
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
        public int CloseStatus { get; set; }
        public bool ClosedCheckReprint { get; set; }
        public bool ClosedCheckVoid { get; set; }
        public bool ClosedChkAdj { get; set; }
        public void ComputeTipTotals(out object p0, out object p1, out object p2, bool p3) { p0 = default(object); p1 = default(object); p2 = default(object); }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates ConfiguredTenderMediaTaxExemptStatus { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public void CopyForTotalCalculationsFromSource(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0) { }
        public int Covers { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals CurrentBaseTotals { get; set; }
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
        public void FindApplicableDiscounts(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, out List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocationPlus> p1) { p1 = default(List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocationPlus>); }
        public DateTime FirstPrintTime { get; set; }
        public decimal ForeignChangeDue { get; set; }
        public bool FulfillmentMethodFeeVoided { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.GeneralTtls GeneralTotals { get; set; }
        public object GetCheckDetail(object p0, global::Elmetor.LES.EGateway.CGwDruid p1, object p2, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID p3, bool p4, global::Elmetor.PosCore.DataStore.DataStoreClient p5, int p6, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter p7, global::Elmetor.PosCore.DataStore.DbRecords.DbCurrencyParameters p8, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters p9, object p10, int p11) { return default(object); }
        public int GroupNum { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbGuestInformationDetail> GuestInformation { get; set; }
        public string Guid { get; set; }
        public bool HasActiveDeposit { get; set; }
        public void InitFoodAndBeveragePercent() { }
        public void InitializeBeforeCreatingNewCheckTeam(global::Elmetor.PosCore.Transaction.EmployeeSession p0, object p1, global::Elmetor.PosCore.DataStore.DataStoreClient p2) { }
        public void InsertCondiment(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p2) { }
        public object IntendedPaymentMethod { get; set; }
        public bool IsConfirmed { get; set; }
        public bool IsCurbsideCheck { get; set; }
        public bool IsDTOCheck { get; set; }
        public bool IsDeliveryCheck { get; set; }
        public bool IsMemoSplit { get; set; }
        public bool IsPickup { get; set; }
        public bool IsSendAndStay { get; set; }
        public bool IsSplit { get; set; }
        public bool IsTakeoutCheck { get; set; }
        public bool IsWasteActive { get; set; }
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
        public decimal NonRoundedAmountDue { get; set; }
        public bool OpnOnSysOverride { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DTOOrderConfimationType OrderConfirmationType { get; set; }
        public DateTime OrderConfirmedDateTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbOrderMethod OrderMethod { get; set; }
        public long OrderMethodConfirmOrderTenderObjNum { get; set; }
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
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals PreviousBaseTotals;
        public int PrimaryCheckManualCovers { get; set; }
        public int PrintCount { get; set; }
        public int PrintedRoundNumber { get; set; }
        public Dictionary<int,bool> PrintedSeatsInCurrentSession { get; set; }
        public void ProcessFulfillmentMethodChange(object p0) { }
        public DateTime QuotedDeliveryDateTime { get; set; }
        public DateTime QuotedDeliveryDateTimeLocal { get; set; }
        public DateTime QuotedPickupDateTime { get; set; }
        public DateTime QuotedPickupDateTimeLocal { get; set; }
        public void RecalculateManualDiscountsForMemoCheck() { }
        public void RemoveDiscountAllocationsForMemoChecks(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0) { }
        public string ReopenedFromCheckGuid { get; set; }
        public int ReopenedFromCheckNum { get; set; }
        public int ReopenedToCheckNum { get; set; }
        public int ReplaceCondiment(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p2) { return default(int); }
        public void ReplaceParentItem(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1, bool p2) { }
        public DateTime RequestedDeliveryDateTime { get; set; }
        public object RequestedDeliveryDateTimeLocal { get; set; }
        public DateTime RequestedPickupDateTime { get; set; }
        public object RequestedPickupDateTimeLocal { get; set; }
        public void RestoreTeamOnReopenOrAdjust() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevenueCenterID { get; set; }
        public int RoundNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration RvcCfg { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter RvcParmDef { get; set; }
        public bool SalesDisabled { get; set; }
        public SortedList<int, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck.TaxByRateMap> SalesItemizerByTaxRateMap { get; set; } = new SortedList<int, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck.TaxByRateMap>();
        public decimal SalesTotal { get; set; }
        public void SaveTeamAtFinalTender() { }
        public int Seat { get; set; }
        public int SeatFilterWithGuestCount { get; set; }
        public string ServerBankName { get; set; }
        public string ServerBankReceptacleGuid { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServingPeriod ServingPeriod { get; set; }
        public void SetAutogratuity(object p0, object p1) { }
        public void SetAutogratuityFromTransState() { }
        public void SetCashManagementData(global::Elmetor.PosCore.DataStore.DataStoreClient p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1, global::Elmetor.PosCore.Transaction.TransactionState p2) { }
        public void SetCheckTeam(global::Elmetor.PosCore.DataStore.DbRecords.DbTeamDef p0, global::Elmetor.PosCore.DataStore.DataStoreClient p1) { }
        public void SetFulfillmentMethodDetail(global::Elmetor.PosCore.DataStore.DataStoreClient p0) { }
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals SplitBaseTotals { get; set; }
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
        public List<object> TeamInformation { get; set; }
        public int TeamObjectNum { get; set; }
        public int TempPrimaryCheckManualCovers { get; set; }
        public DateTime TimeToFire { get; set; }
        public bool TmsNewChk { get; set; }
        public decimal TotalDue { get; set; }
        public bool Training { get; set; }
        public global::Elmetor.PosCore.Transaction.TransactionState TransState { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee TransactionEmployee { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.RvcOrderType TransactionOrderType { get; set; }
        public long TransferToEmployeeId { get; set; }
        public void UpdateCRMLink(global::Elmetor.PosCore.Checks.CRMLink p0) { }
        public void UpdateCRMLinkSeat(global::Elmetor.PosCore.Checks.CRMLink p0, short p1) { }
        public void UpdateDTOExtDetailDisplayStatus() { }
        public void UpdateManualServiceCharges() { }
        public void UpdatePickupDateTime() { }
        public void UpdateSeatRelatedPrepInstruction(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, object p1, int p2) { }
        public bool UseEventMenuLevel { get; set; }
        public bool VoidedCheck { get; set; }
        public bool WasAutoFireCheck { get; set; }
        public bool WasSeatFilterActive { get; set; }
        public bool WasTaxExemptStateChange { get; set; }
        public object chkImageBlock { get; set; }
        public bool OrderMethodConfirmationServiceExempt(global::Elmetor.PosCore.DataStore.DataStoreClient p0) { return default(bool); }
        public void RemoveFulfillmentMethodFee(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0) { }
        /// <summary>Tax by tax rate index, of one sales itemizer.</summary>
        public partial class TaxByRateMap : SortedList<int, decimal>
        {
        }
    }

    public partial class GuestCheckDetail
    {
    }

    public partial class GuestCheckPrintParameters
    {
        public GuestCheckPrintParameters(global::Elmetor.PosCore.Printing.PrintInfo p0, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia p1, int p2, Delegate p3) { }
        public GuestCheckPrintParameters(object p0, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia p1, int p2, Delegate p3, Delegate p4) { }
        public int AddedFromCheckNumber { get; set; }
        public int AddedToCheckNumber { get; set; }
        public bool AppendingRoundByRoundLinesOnly { get; set; }
        public bool AutofireMemoChitPrint { get; set; }
        public bool AutofireMissedPrint { get; set; }
        public bool Duplicata { get; set; }
        public int EndRoundNumber { get; set; }
        public object ExtensibilityEvent { get; set; }
        public bool ForceAsCustomeReceipt { get; set; }
        public bool FormatForJournal { get; set; }
        public bool FormatOnly { get; set; }
        public object FormattedJob { get; set; }
        public bool MemoCheckPrint { get; set; }
        public bool MemoCheckReprint { get; set; }
        public bool NeedToPrintGuestCheck(object p0, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p1, global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia p2) { return default(bool); }
        public static bool PretendPrinterIsASlipPrinter { get; set; }
        public global::Elmetor.PosCore.Printing.PrintInfo PrintInfo { get; set; }
        public bool PrintKdsGuestCheck { get; set; }
        public bool Reprint { get; set; }
        public bool RoundByRound { get; set; }
        public void SetToPrintFullCheck(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0) { }
        public object SimEvent { get; set; }
        public bool SplitCheckPrint { get; set; }
        public global::Elmetor.PosCore.Checks.SplitCheckData[] SplitChecksList { get; set; }
        public int StartRoundNumber { get; set; }
    }

    public static partial class GuestCheckPrinting
    {
        public static void ForcePrint(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters p0) { }
        public static string GetCheckImage(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters p0, int p1, bool p2) { return default(string); }
        public static void GetPrintDefinitions(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters p0) { }
        public static bool Print(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters p0, out global::Elmetor.PosCore.Printing.PrintJob p1, Delegate p2, object p3, bool p4) { p1 = default(global::Elmetor.PosCore.Printing.PrintJob); return default(bool); }
        public static void SendCheckImageToJournal(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters p0, global::Elmetor.PosCore.Posting.JournalFormatter p1) { }
        public partial class Print2ndCheckQuestion
        {
            public Print2ndCheckQuestion(Delegate p0) { }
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
        public decimal Total { get; set; }
        public List<object> UnitDetailList { get; set; }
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
        public int Quantity { get; set; }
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
        public string ClassName { get; set; }
        public int DecimalPlaces { get; set; }
        public int FromDrawerNumber { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString FromName { get; set; }
        public object FromReceptacleDetail { get; set; }
        public long JournalId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason { get; set; }
        public int ToDrawerNumber { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString ToName { get; set; }
        public object ToReceptacleDetail { get; set; }
        public global::Elmetor.PosCore.DataStore.JournalType journalType { get; set; }
    }

    public interface IDataStore
    {
        object ReadWorkstationByID(object p0);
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
    }

    public enum Ids
    {
        ERROR_120_ACTIVATE_BACKUP,
        ERROR_123_RESTORE_PRIMARY,
        ERROR_36_NO_PRIV,
        PROMPT_88_SYNC_RESTART,
    }

    public static partial class ImageUtility
    {
        public static System.Drawing.Image AppendImagesVertical(System.Drawing.Image p0, System.Drawing.Image p1) { return default(System.Drawing.Image); }
        public static System.Drawing.Image DrawTextVertical(List<string> p0) { return default(System.Drawing.Image); }
        public static void GetImageEncoder(object p0) { }
    }

    public enum InterfaceType
    {
        Inquire,
        InquireWithoutSignon,
    }
}
