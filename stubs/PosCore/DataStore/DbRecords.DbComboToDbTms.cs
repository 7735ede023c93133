// Stand-in for the data store records: the configuration and check records Ops reads and writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class DbComboGroupMenuItemPrice : DbRecordBase
    {
        public int MenuLvlIndex { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID ComboGroupDetailID { get; set; }
    }

    public partial class DbComboSide : DbRecordBase
    {
        public int ComboGroupObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboSideID ComboSideID { get; set; }
        public int SideCount { get; set; }
        public short SideNumber { get; set; }
        public long ComboID { get; set; }
    }

    public partial class DbComboSidePrice : DbRecordBase
    {
        public int MenuLvlIndex { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboSideID ComboSideID { get; set; }
    }

    public partial class DbCondimentSetCondiment : DbRecordBase
    {
        public bool ChargeForEntireSalesCount { get; set; }
        public int DefLevel { get; set; }
        public int DefaultCount { get; set; }
        public object DisplayWhenInDefaultState { get; set; }
        public int MenuItemMasterObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefID { get; set; }
    }

    public partial class DbContentData : DbRecordBase
    {
        public string Configuration { get; set; }
        public byte[] DataBlob { get; set; }
        public byte[] EncConfiguration { get; set; }
        public string FileNameOrigin { get; set; }
        public bool IsCurrentPlatformCompatible { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ContentDataID ContentDataID { get; set; }
    }

    public partial class DbCountsheet : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountSheetID CmCountSheetID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCountsheetGroup : DbRecordBase
    {
        public bool AllowMultipleEntries { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetGroupID CmCountsheetGroupID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemID { get; set; }
        public bool ReferenceRequired { get; set; }
        public int SortOrder { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetPageID CmCountsheetPageID { get; set; }
    }

    public partial class DbCountsheetGroupItems : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemUnitID CmItemUnitID { get; set; }
        public string Name { get; set; }
        public object SortOrder { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetGroupID CmCountsheetGroupID { get; set; }
    }

    public partial class DbCountsheetPage : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetPageID CmCountsheetPageID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountSheetID CmCountSheetID { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCurrency : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public short ScaleFactor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Symbol { get; set; }
        public bool TrailingSymbol { get; set; }
        public bool UseThousandChar { get; set; }
        public int SmallestAvailableBill { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCurrencyConversion : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public int DestCurrencyID { get; set; }
        public decimal Rate { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID FromCurrencyID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID ToCurrencyID { get; set; }
    }

    public partial class DbCurrencyInstance : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public bool IssueChangeInOther { get; set; }
        public bool PromptForIssingChange { get; set; }
        public bool Round { get; set; }
        public bool RoundToNearest0 { get; set; }
        public bool RoundToSecondLeastSignificant { get; set; }
        public int Index { get; set; }
    }

    public partial class DbCurrencyParameters : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCurrency BaseCurrency { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbCurrency();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrParamID CurrParamID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; set; }
        public bool Round { get; set; }
        public bool RoundToNearest0 { get; set; }
        public bool RoundToSecondLeastSignificant { get; set; }
    }

    public partial class DbCustomReport : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbContentData ContentData { get; set; }
        public string Definition { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public string Style { get; set; }
    }

    public partial class DbDepositDetail : CheckDetailItem
    {
        public DbDepositDetail() { }
        public global::Elmetor.TotalsPosting.CGwDepositInfo Data { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbDepositDetailData();
    }

    public partial class DbDepositDetailData : global::Elmetor.TotalsPosting.CGwDepositInfo
    {
    }

    public partial class DbDiningCourse : DbRecordBase
    {
        public object CourseColor { get; set; }
        public string CourseImageName { get; set; }
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    /// <summary>A table another dining table may be merged with.</summary>
    public partial class DbMergeableAssignment
    {
        public int MergeableTableObjNum { get; set; }
    }

    public partial class DbDiningTable : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID DiningTableID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbMergeableAssignment> MergeableAssignments { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbMergeableAssignment>();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public int MaximumCovers { get; set; }
        public int MinimumCovers { get; set; }
    }

    public static partial class DbDiningTableStatusDef
    {
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbDiningTableStatusDef"); }
    }

    public partial class DbDiscount : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DiscountAutoActivitation ActivationType { get; set; }
        public bool AffectsCashManagement { get; set; }
        /// <summary>Whether the two discounts may not both discount the same item: they share an exclusivity group (as AreTransactionExclusive).</summary>
        public bool AreItemExclusive(global::Elmetor.PosCore.DataStore.DbRecords.DbDiscount other) { return AreTransactionExclusive(other); }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits MainLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public decimal MinAmount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int Nlu { get; set; }
        public int ObjectNumber { get; set; }
        public int SluIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits SubLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool EmplMeal { get; set; }
        public long Activation { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID DscntID { get; set; }
    }

    public partial class DbDiscountDetail : CheckDetailItem
    {
        public bool Amt { get; set; }
        public bool ApprovedAtMinAmountCheck { get; set; }
        public long AuthVoidEmployeeID { get; set; }
        public bool CouponApplicableToFilteredSeatsOnly { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation> DiscAllocations { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation>();
        public bool DiscountCoupon { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID DscntDtlID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID DscntID { get; set; }
        public long EmployeeMealObjectNumber { get; set; }
        public bool FilteringActive { get; set; }
        public long ObjectNumber { get; set; }
        public bool Open { get; set; }
        public object OptionBits { get; set; }
        public decimal Percentage { get; set; }
        public int PrivilegeLevel { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public string TempAllocation { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; set; }
    }

    public partial class DbEmployee : DbRecordBase
    {
        public DbEmployee() { }
        public bool AvailableForDelivery { get; set; }
        public string CheckNameOrFirstNameOrLastName { get; set; }
        public string CheckNameOrLastNameCommaFirstName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID EmpClassID { get; set; }
        public int EmpLevel { get; set; }
        public int EmplGroup { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeInstanceID EmployeeInstanceID { get; set; }
        public byte[] FingerPrintNewTemplate1 { get; set; }
        public byte[] FingerPrintNewTemplate2 { get; set; }
        public byte[] FingerPrintNewTemplate3 { get; set; }
        public byte[] FingerPrintTemplate1 { get; set; }
        public byte[] FingerPrintTemplate2 { get; set; }
        public byte[] FingerPrintTemplate3 { get; set; }
        public string FirstName { get; set; }
        public string FirstNamePlusLastName { get; set; }
        public string FullName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public long IdNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
        public long NewIdNumber { get; set; }
        public int ObjectNumber { get; set; }
        public long OldIdNumber { get; set; }
        public string PayrollID { get; set; }
        public long PcFuncID { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbEmployee"); }
        public static void ReloadInstance(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbEmployee"); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        public int ShiftNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TimeclockPrivileges TimeclockPrivilege { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TimeclockPrivileges();
        public bool Training { get; set; }
        public bool UwsClockInLimits { get; set; }
        public bool UwsClockOutLimits { get; set; }
        public Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID, Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID, decimal>> CurrentCashPullThresholdValues { get; set; } = new Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID, Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID, decimal>>();
        public bool DisableOnlinePrompt { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits OptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool BankDeclared { get; set; }
        public string CheckName { get; set; }
        public long AlternateIdNumber { get; set; }
        public List<long> RoleIDs { get; set; }
    }

    public partial class DbEmployeeClass : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.CMAccountingMethod CMAccountingMethodID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID EmpClassID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits IslOptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public int ObjectNumber { get; set; }
        public int ServerBankingTemplateObjNum { get; set; }
        public bool TrainingMode { get; set; }
        public long EmployeeClassID { get; set; }
    }

    /// <summary>The operator options of an employee class in a revenue center.</summary>
    public partial class DbEmployeeClassOperator : DbRecordBase
    {
        public object OptionBits { get; set; }
        public long EmployeeClassOperatorID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID EmpClassID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbExtensibilityDataDetail : CheckDetailItem
    {
        public DbExtensibilityDataDetail() { }
        public bool AuthReversed { get; set; }
        public byte[] BinaryData { get; set; }
        public bool ConfigurableDetail { get; set; }
        public string DisplayName { get; set; }
        public string ExtensibilityAppName { get; set; }
        public string ExtensibilityDataName { get; set; }
        public string ExtensibilityDataType { get; set; }
        public bool IncludeInBatch { get; set; }
        public bool IsDTOExtensibilityDetail { get; set; }
        public bool PaymentExecuted { get; set; }
        /// <summary>Whether the record shows on the device given. The records carry no device settings, so a record is
        /// shown wherever it has a name to show.</summary>
        public bool PrintsOnThisDevice(object device) { return !string.IsNullOrEmpty(DisplayName); }
        public string StringData { get; set; }
        public bool VoucherUsedForPayment { get; set; }
        public long WsKeyId { get; set; }
    }

    public partial class DbExtensibilityDataDetailList : List<DbExtensibilityDataDetail>
    {
        public DbExtensibilityDataDetailList() { }

        /// <summary>The entries that match.</summary>
        public IEnumerable<DbExtensibilityDataDetail> Filter(Func<DbExtensibilityDataDetail, bool> match)
        {
            return this.Where(match).ToList();
        }
    }

    /// <summary>A property of the extension data kept for a database table (by its schema name), with its value.</summary>
    public partial class DbExtensionDataProperty : DbRecordBase
    {
        public string TableName { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public partial class DbExtensionApplication : DbRecordBase
    {
        public bool AllowReloadOfScriptsWithDlls { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbExtensionApplicationContent> ContentList { get; set; }
        public bool DisableApplication { get; set; }
        public long ExtensionApplicationID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID InterfaceID { get; set; }
        public string Name { get; set; }
    }

    public partial class DbExtensionApplicationContent : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbContentData ContentData { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ContentDataID ContentDataID { get; set; }
        public bool DoNotLoadDLL { get; set; }
        public bool MainSIMContent { get; set; }
        public bool WriteDLLIntoHandlersDirectory { get; set; }
        public object[] ZoneableKey { get; set; }
    }

    public partial class DbFamilyGroup : DbRecordBase
    {
        public long FamGrpID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbGMSReason : DbRecordBase
    {
        public DbGMSReason() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int GMSReasonIndex { get; set; }
    }

    public partial class DbGMSSuggestionFactor : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.PartyMatcherFactors SuggestionFactor { get; set; }
        public int Weight { get; set; }
    }

    public partial class DbGMSTablePreferenceAttribute : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Code { get; set; }
        public long PreferenceAttrDefID { get; set; }
    }

    public partial class DbGroupEventArea : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventAreaID GroupEventAreaID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbGroupEventDef : DbRecordBase
    {
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDefDtl> Detail { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDefDtl>();
        public DateTime EndDateTime { get; set; }
        public string EventCode { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventSubTypeID GroupEventSubTypeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventTypeID GroupEventTypeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public long NextGroupEventDefID { get; set; }
        public int ObjectNumber { get; set; }
        public DateTime StartDateTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID GroupEventDefID { get; set; }
    }

    public partial class DbGroupEventDefDtl : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventAreaID GroupEventAreaID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID GroupEventDefDtlID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID GroupEventDefID { get; set; }
    }

    public static partial class DbGroupEventStatus
    {
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbGroupEventStatus"); }
    }

    public partial class DbGroupEventSubType : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventSubTypeID GroupEventSubTypeID { get; set; }
    }

    public partial class DbGroupEventType : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventTypeID GroupEventTypeID { get; set; }
        public int MenuLvlIndex { get; set; }
        public int SubMenuLvlIndex { get; set; }
    }

    public partial class DbGuestInformationDetail : CheckDetailItem
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID GuestInfoDtlID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID GuestInfoID { get; set; }
    }

    public partial class DbInterface : DbRecordBase
    {
        public int BackupInterfaceNumber { get; set; }
        public short EncodingType { get; set; }
        public bool IF_INQ_WO_SIGN_IN { get; set; }
        public bool IF_TBD_8 { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID InterfaceID { get; set; }
        public short InterfaceType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public string NameInternal { get; set; }
        public int ObjectNumber { get; set; }
        public int OfflineInterfaceNumber { get; set; }
        public object OptionBits { get; set; }
        public int PingFrequency { get; set; }
        public string ScriptName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID ServiceID { get; set; }
        public short ServiceType { get; set; }
        public string SimDbDll { get; set; }
        public int SimDbInterfaceNumber { get; set; }
        public int SimDbSync { get; set; }
        public string TcpHost { get; set; }
        public int TcpPort { get; set; }
        public int Timeout { get; set; }
        public short TtyBaudRate { get; set; }
        public string TtyDevice { get; set; }
        public string TtyOptionBits { get; set; }
        public short TtyWordLength { get; set; }
        public int Index { get; set; }
    }

    public partial class DbInterfaceLink : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID InterfaceID { get; set; }
        public int LinkIndex { get; set; }
    }

    public partial class DbJobCode : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID EmpClassID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool PromptForRvc { get; set; }
        public int RoleID { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbKdsController : DbRecordBase
    {
        public bool BackupIsActive { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID BackupServiceID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsControllerID KdsControllerID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbKdsController"); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID ServiceID { get; set; }
    }

    public partial class DbKdsRevenueCenter : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsControllerID KdsControllerID { get; set; }
        public long RvcHierStrucID { get; set; }
        public long HierStrucID { get; set; }
    }

    public partial class DbKdsTheme : DbRecordBase
    {
        public DbKdsTheme() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID KdsThemeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public string RvcGroupMask { get; set; }
    }

    public partial class DbKdsThemePeriod : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbEffectivity Effectivity { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbEffectivity();
        public int EffectivityID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID KdsThemeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemePeriodID KdsThemePeriodID { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbLanguage : DbRecordBase
    {
        /// <summary>The language configured for the locale (the first language configured when none is).</summary>
        public static int GetLangIdForLocaleId(int localeId)
        {
            DataStoreClient dataStore = DataStoreClient.Current;
            if (dataStore == null)
            {
                return 0;
            }
            List<DbLanguageInformation> languages = dataStore.Table<DbLanguageInformation>();
            DbLanguageInformation language = languages.FirstOrDefault(l => l.LocaleID == localeId) ?? languages.FirstOrDefault();
            return language == null ? 0 : (int)language.LangID;
        }
        public int Id { get; set; }
        public string TextLocaleName { get; set; }
    }

    public partial class DbLanguageInformation : DbRecordBase
    {
        public string AltTrnFile { get; set; }
        public string Digits { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public int LocaleID { get; set; }
        public string LocaleString { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public bool RightToLeft { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbLanguageText> TranslatedTexts { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbLanguageText>();
        public string WsReportsLanguage { get; set; }
    }

    /// <summary>The kinds of translated text files a language carries, as stored in DbLanguageText.TextType.</summary>
    public enum TranslatedTextType
    {
        MainLibrary,
        MainSira,
    }

    public partial class DbLanguageProperty : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public int LangIndex { get; set; }
    }

    public partial class DbLanguageText : DbRecordBase
    {
        public string Description { get; set; }
        public byte[] TextFile { get; set; }
        public string TextType { get; set; }
    }

    public partial class DbLanguages : SortedList<int, DbLanguageInformation>
    {
    }

    public partial class DbLocaleInformation : DbRecordBase
    {
        public string DecimalSeparator { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LocaleInfoID LocaleInfoID { get; set; }
        public string ThousandsSeparator { get; set; }
    }

    public partial class DbLoyaltySettings : DbRecordBase
    {
        public bool AlwaysPrintLoyaltyResults { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LoyaltyConfigID LoyaltyConfigID { get; set; }
        public bool NeverDisplayLoyaltyResults { get; set; }
        public bool RemoveGuestNameLookupButton { get; set; }
        public bool RemoveLoyaltyResultsPrintButton { get; set; }
        public bool RemovePhoneNumberLookupButton { get; set; }
        public bool ShowVoidOnGuestCheck { get; set; }
        public bool SupportOfflineTransactions { get; set; }
        public int ObjectNumber { get; set; }
    }

    /// <summary>A step of a macro: the key it presses (type and number; both 0 end the macro).</summary>
    public partial class DbMacroStep
    {
        public int KeyType { get; set; }
        public int KeyNumber { get; set; }
    }

    public partial class DbMacro : DbRecordBase
    {
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbMacroStep> Steps { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbMacroStep>();
        public int ObjectNumber { get; set; }
    }

    public partial class DbMainMenuLevel : DbRecordBase
    {
        public bool Default { get; set; }
        public int MenuLvlIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MainMenuLvlID MainMenuLvlID { get; set; }
    }

    public partial class DbMajorGroup : DbRecordBase
    {
        public long MajGrpID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbMenuClass : DbRecordBase
    {
    }

    public partial class DbMenuInstance : DbRecordBase
    {
    }

    public partial class DbMenuItem : DbRecordBase
    {
    }

    public partial class DbMenuItemClass : DbRecordBase
    {
        // Taken onto the line ordered (DbMenuItemDetail.Set): the items of the class may be refilled.
        public bool RefillAllowed { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits AllowedCondiments { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool Cndmnt { get; set; }
        public bool CndmntQty { get; set; }
        public bool CondimentEntryAssumesParentCount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.CountEntryType CountEntryType { get; set; }
        public bool DisableNavigation { get; set; }
        public bool DisableTransDtl { get; set; }
        public long DscntItmzrIndex { get; set; }
        public bool EnhancedPrefixSupport { get; set; }
        public int Halo { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public bool IsAnonymousItem { get; set; }
        /// <summary>Whether lines of the class may be selected on the check (taken onto each line); they may unless the class says not.</summary>
        public bool IsSelectable { get; set; } = true;
        /// <summary>Whether lines of the class may be shared across split checks (taken onto each line); they may unless the class says not.</summary>
        public bool IsSharable { get; set; } = true;
        public bool ItemMustBeComplete { get; set; }
        public bool MapPriceToSublvl { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits MemberOfCondiments { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemClassID MenuItemClassID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool Name2OnTs { get; set; }
        public bool Name3OnTs { get; set; }
        public bool Negative { get; set; }
        public int NextPage { get; set; }
        public string NextPanel { get; set; }
        public int ObjectNumber { get; set; }
        public bool Open { get; set; }
        public bool ParticipatesInMasterSwitching { get; set; }
        public int PopupCondEditPageObjNum { get; set; }
        public int PopupCondOrderPageObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PricingCalculation PricingCalculation { get; set; }
        public bool PromptIfIncomplete { get; set; }
        public bool RemoveOnSubsequentPress { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits RequiredCondiments { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public int ServiceChargeGroupObjNum { get; set; }
        public int SlsItmzrIndex { get; set; }
        public long SvcChgItmzrIndex { get; set; }
        public bool WeighedItem { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PrefixCategory PrefixType { get; set; }
        public int TaxClassObjNum { get; set; }
    }

    public partial class DbMenuItemDefinition : DbRecordBase
    {
        public bool CheckAvailability { get; set; }
        /// <summary>Whether the definition is on the entry (1-based index) of the custom menu level given.</summary>
        public bool ContainsMenuLevel(object menuLevelObjNum, int level)
        {
            long number = Convert.ToInt64(menuLevelObjNum ?? 0, System.Globalization.CultureInfo.InvariantCulture);
            return MenuLevelEntries != null && MenuLevelEntries.OfType<DbMenuItemMenuLevelEntry>()
                .Any(e => e.MenuLevelObjNum == number && e.MenuLvlEntryIndex == level);
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry LongDescriptor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits MainLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public int MenuItemClassObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID MenuItemMasterID { get; set; }
        public List<object> MenuLevelEntries { get; set; }
        public int MiMasterObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name1 { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name2 { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name3 { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry();
        public string NameOptions;
        public int NluGroupIndex { get; set; }
        public long NluNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits OptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public bool OutOfMenuItem { get; set; }
        public int PrepTime { get; set; }
        public int PrintClassObjNum { get; set; }
        /// <summary>The kitchen display course of the item (0: none), taken onto each line ordered.</summary>
        public int KdsCourseNum { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbMenuItemDefinition"); }
        public int SequenceNum { get; set; }
        public int SluIndex { get; set; }
        public int SluSort { get; set; }
        public int SpecialCount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits SubLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public decimal Surcharge { get; set; }
        public decimal Tare { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCondimentSetCondiment> DefaultCondiments { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCondimentSetCondiment>();
        public int GuestCount { get; set; }
        public int MenuItemMasterObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbMenuItemDetail : CheckDetailItem
    {
        /// <summary>Whether a service charge on the check is worked out on this item: one filed under it, or a
        /// percentage charge on the whole check while the item posts to a service charge itemizer.</summary>
        public bool AffectsServiceCharge(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check)
        {
            if (check == null || check.Detail == null)
            {
                return false;
            }
            return check.Detail.Items.OfType<DbServiceChargeDetail>().Any(s => !s.Void && !s.CurrentRndVoid
                && (s.ParentDetailLink == DetailLink || (s.ParentDetailLink == 0 && s.Percentage != 0m && SvcChgItmzrIndex > 0)));
        }
        public bool AllowIncompleteBasedOnRole { get; set; }
        public bool AllowItmDsc { get; set; }
        /// <summary>A timed fire item is set to fire its time span from now.</summary>
        public void ApplyAutoFireTimeSpan()
        {
            if (TimedFireTimeSpan > TimeSpan.Zero)
            {
                AutoFireTime = DateTime.Now.Add(TimedFireTimeSpan);
                IsTimedFireItem = true;
            }
        }
        public bool AtDefaultSettings { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID AuthEmployeeID { get; set; }
        public bool AutoComboOnTheFly { get; set; }
        public DateTime AutoFireTime { get; set; }
        public bool Autofill { get; set; }
        public bool Autogenerated { get; set; }
        public bool BarcodeEntry { get; set; }
        public bool BvgAftPrompt { get; set; }
        public bool CanBeUsedInAutoComboMeal { get; set; }
        public bool CanBeUsedInComboMeal { get; set; }
        public bool CheckMiAvail { get; set; }
        public bool CheckMiAvailability { get; set; }
        public bool Cndmnt { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID ComboGroupDetailID { get; set; }
        /// <summary>Whether two combo items may show as one line: the same item and definition, size, side, seat, prefix,
        /// unit price and hold state, neither voided.</summary>
        public bool ComboItemsMayConsolidate(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem other)
        {
            DbMenuItemDetail o = other as DbMenuItemDetail;
            if (o == null || Void || o.Void || CurrentRndVoid || o.CurrentRndVoid)
            {
                return false;
            }
            decimal unit = SalesCount == 0 ? Total : Total / SalesCount;
            decimal otherUnit = o.SalesCount == 0 ? o.Total : o.Total / o.SalesCount;
            return MiObjNum == o.MiObjNum && DbKeyMenuItemDefID == o.DbKeyMenuItemDefID && ComboMealSize == o.ComboMealSize
                && ComboMealSideNumber == o.ComboMealSideNumber && Seat == o.Seat && PrefixType == o.PrefixType
                && unit == otherUnit && OnHold == o.OnHold;
        }
        public int ComboMealAltGroupNumber { get; set; }
        public int ComboMealGroupNumber { get; set; }
        public short ComboMealNumber { get; set; }
        public object ComboMealPriceRollup { get; set; }
        public object ComboMealPricedSidesOnlyOnGuestCheck { get; set; }
        public int ComboMealSideId { get; set; }
        public short ComboMealSideNumber { get; set; }
        public decimal ComboMealSidePrepCost;
        public short ComboMealSize { get; set; }
        public bool ComboSideDiscountable { get; set; }
        public bool ComboSideResizable { get; set; }
        public bool CondimentEntryAssumesParentCount { get; set; }
        public int CondimentGroup { get; set; }
        /// <summary>Whether the condiment may be voided on its own when selected; it may unless set otherwise.</summary>
        public bool CondimentVoidable { get; set; } = true;
        public bool CondimentsFree { get; set; }
        public bool CountManuallyEntered { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.CustomLevelStateList CustomLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.CustomLevelStateList();
        /// <summary>The data store key of the line's menu item definition (the value of MenuItemDefID).</summary>
        public long DbKeyMenuItemDefID
        {
            get { return MenuItemDefID.Value; }
            set { MenuItemDefID = new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID(value); }
        }
        public int DefaultCount { get; set; }
        public object DisplayWhenInDefaultState { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID DscntItmzrID { get; set; }
        public short DscntItmzrIndex { get; set; }
        public bool EnhancedPrefixSupport { get; set; }
        public string ExpandedName { get; set; }
        public int FamGrpObjNum { get; set; }
        public bool FixedPriceMeal { get; set; }
        /// <summary>The combo side this condiment was ordered on (null when it hangs under no side).</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail GetComboSide()
        {
            for (CheckDetailItem item = Parent; item != null; item = item.Parent)
            {
                DbMenuItemDetail mi = item as DbMenuItemDetail;
                if (mi != null && mi.IsComboMealSide)
                {
                    return mi;
                }
            }
            return null;
        }

        /// <summary>The item's name in the language given: its second or third name when asked (and set), else its name.</summary>
        public string GetExpandedName(int langId, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterDescriptor rvcDesc, global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration rvcConfig, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, bool useName2, bool useName3)
        {
            DbStringEntry name = useName2 && !string.IsNullOrEmpty(Name2?.Text) ? Name2 : useName3 && !string.IsNullOrEmpty(Name3?.Text) ? Name3 : Name;
            return name == null ? string.Empty : name.GetString(langId);
        }
        public bool HasAnyDiscount { get; set; }
        public bool HasCondiments { get; set; }
        public bool HasManualDiscount { get; set; }
        public int InclusiveTaxRate { get; set; }
        public bool IsACondiment { get; set; }
        public bool IsAllowedCondiment { get; set; }
        public bool IsAnonymousItem { get; set; }
        public bool IsComboMealAllowedCondiment { get; set; }
        /// <summary>The meal's main item: its line on side 0.</summary>
        public bool IsComboMealMain
        {
            get { return IsComboMealMainOrSide && ComboMealSideNumber == 0 && !IsACondiment; }
        }
        /// <summary>A line of a combo meal other than the meal's own line: its main item, a side or what is ordered on them.</summary>
        public bool IsComboMealMainOrSide
        {
            get { return ComboMealNumber != 0 && !IsComboMealParent; }
        }
        /// <summary>The meal's own line: a parent line (not a condiment) carrying a meal number.</summary>
        public bool IsComboMealParent
        {
            get { return ComboMealNumber != 0 && ParentDetailLink == 0 && !IsACondiment && !IsComboMealSide; }
        }
        public bool IsComboMealSide { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDefaultReplacement { get; set; }
        public bool IsNegativePriced { get; set; }
        public bool IsOrderingModuleItem { get; set; }
        /// <summary>A line of a combo meal: it carries a meal number.</summary>
        public bool IsPartOfComboMeal
        {
            get { return ComboMealNumber != 0; }
        }
        public bool IsRemovableOnTheFlyComboMeal { get; set; }
        public bool IsSelectable { get; set; }
        /// <summary>A line of a sized meal: it carries the meal's size.</summary>
        public bool IsSizedComboMeal
        {
            get { return ComboMealSize != 0; }
        }
        public bool IsTimedFireItem { get; set; }
        public decimal ItemWeight { get; set; }
        public int KdsCourseNum { get; set; }
        /// <summary>Remembers that the item was held or timed before it fires.</summary>
        public void KeepHeldItemHistory()
        {
            WasHeldItem = WasHeldItem || OnHold;
            WasTimedFireItem = WasTimedFireItem || IsTimedFireItem;
        }
        public bool KeepMainLevelWithRepeatRounds { get; set; }
        public bool KeepSubLevelWithRepeatRounds { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry LongDescriptor { get; set; }
        public short MainMenuLvlIndex { get; set; }
        public int MajGrpObjNum { get; set; }
        public bool ManualCondimentEntry { get; set; }
        public bool MapPriceToSublvl { get; set; }
        public int MaxRefillCount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID MenuItemPriceID { get; set; }
        public int MiDefMasterId { get; set; }
        public int MiDefSeq { get; set; }
        public int MiObjNum { get; set; }
        public bool MiOverideParentKdsCourse { get; set; }
        public bool ModifiedByTheNoPrefix { get; set; }
        public bool ModifiedByThePlainPrefix { get; set; }
        public bool ModifiedByTheSubPrefix { get; set; }
        public bool NaLdsItem { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name2 { get; set; }
        public bool Name2OnOCB { get; set; }
        public object Name2OnTs { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name3 { get; set; }
        public bool Name3OnOCB { get; set; }
        public object Name3OnTs { get; set; }
        public decimal NetWeight { get; set; }
        public short NluIndex { get; set; }
        public long NluNumber { get; set; }
        public bool OnHold { get; set; }
        public bool Open { get; set; }
        public object OptionBits { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID OrderTypeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates OriginalTaxRates { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public bool OutOfMenuItem { get; set; }
        public bool OverideParentKdsCourse { get; set; }
        public bool Placeholder { get; set; }
        public bool PrefixCondiment { get; set; }
        public short PrefixLevelOverride { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PrefixCategory PrefixType { get; set; }
        public decimal PrepCost { get; set; }
        public int PrepTime { get; set; }
        public bool PreventHold { get; set; }
        public bool PreventMenuItemsFromBeingHeld { get; set; }
        public bool PriceOverride { get; set; }
        public int PriceSeqNum { get; set; }
        public short PrintGroup { get; set; }
        public int PrivilegeLevel { get; set; }
        public bool PromptToLookUpDefinitionWithRepeat { get; set; }
        public int RecipeNameID { get; set; }
        public bool RefillAllowed { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry RefillDescriptor { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry();
        public decimal RelativeCount { get; set; }
        public bool RentalDeposit { get; set; }
        public bool Repeatable { get; set; }
        public bool RequiredCondiment { get; set; }
        /// <summary>When asked, clears the item's combo meal membership (meal, side, group and size).</summary>
        public void ResetComboMealInfo(bool reset)
        {
            if (!reset)
            {
                return;
            }
            ComboMealNumber = 0;
            ComboMealSideNumber = 0;
            ComboMealGroupNumber = 0;
            ComboMealAltGroupNumber = 0;
            ComboMealSideId = 0;
            ComboMealSize = 0;
        }
        public string SafeExpandedName { get; set; }
        public int SalesCountTrueCount { get; set; }
        public bool SendInChkdtlTmsMsg { get; set; }
        public int ServiceChargeGrpNum { get; set; }
        /// <summary>A condiment takes the combo meal membership (meal, side, group, size) of the item it is ordered on.</summary>
        public void SetComboMealInformationFromParent(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parent)
        {
            DbMenuItemDetail p = parent as DbMenuItemDetail;
            if (p == null)
            {
                return;
            }
            ComboMealNumber = p.ComboMealNumber;
            ComboMealSideNumber = p.ComboMealSideNumber;
            ComboMealGroupNumber = p.ComboMealGroupNumber;
            ComboMealAltGroupNumber = p.ComboMealAltGroupNumber;
            ComboMealSideId = p.ComboMealSideId;
            ComboMealSize = p.ComboMealSize;
        }
        /// <summary>The item's expanded name in the language given (its name as the screen shows it).</summary>
        public void SetExpandedName(int langId, global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterDescriptor rvcDesc, global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration rvcConfig, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, object name2OnTs, object name3OnTs)
        {
            ExpandedName1 = Name == null ? null : Name.GetString(langId);
        }
        /// <summary>Takes the itemizers from the item's class (through its definition) and keeps the tax rates it has now as its original ones.</summary>
        public void SetItemizerIndexesAndOriginalTaxRates(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID rvcId, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            DbMenuItemDefinition definition = dataStore == null ? null : dataStore.ReadMenuItemDefinitionByID(rvcId, MenuItemDefID);
            DbMenuItemClass menuItemClass = definition == null ? null : dataStore.ReadMenuItemClassByNum(rvcId, definition.MenuItemClassObjNum);
            if (menuItemClass != null)
            {
                SlsItmzrIndex = (short)menuItemClass.SlsItmzrIndex;
                DscntItmzrIndex = (short)menuItemClass.DscntItmzrIndex;
                SvcChgItmzrIndex = (short)menuItemClass.SvcChgItmzrIndex;
            }
            OriginalTaxRates = new TaxRates(TaxEnabled == null ? string.Empty : TaxEnabled.ToString());
        }

        /// <summary>Takes the master's id, family and major groups for the item's master object number.</summary>
        public void SetMasterIDsAndObjNums(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, int rvcId)
        {
            DbMenuItemMaster master = dataStore == null ? null : dataStore.ReadMenuItemMasterByNum(MiObjNum);
            if (master == null)
            {
                return;
            }
            MiDefMasterId = (int)master.MenuItemMasterID;
            ItemObjectNumber = master.ObjectNumber;
            FamGrpObjNum = master.FamGrpObjNum;
            MajGrpObjNum = master.MajGrpObjNum;
        }
        public bool SkipDisplayConsolidationThisRound { get; set; }
        public bool SkuEntry { get; set; }
        public short SlsItmzrIndex { get; set; }
        public int SpecialCount { get; set; }
        public short SubMenuLvlIndex { get; set; }
        public bool Substituted { get; set; }
        public decimal Surcharge { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID SvcChgItmzrID { get; set; }
        public short SvcChgItmzrIndex { get; set; }
        public decimal TareWeight { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates TaxEnabled { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public TimeSpan TimedFireTimeSpan { get; set; }
        /// <summary>The kitchen display line this item is shown on (the detail link of the item first sent; 0: its own).</summary>
        public int KdsLink { get; set; }

        /// <summary>Takes over the kitchen display line of the detail this one replaces.</summary>
        public void UpdateKDSLink(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem replaced)
        {
            DbMenuItemDetail mi = replaced as DbMenuItemDetail;
            if (replaced != null)
            {
                KdsLink = mi != null && mi.KdsLink != 0 ? mi.KdsLink : replaced.DetailLink;
            }
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID { get; set; }
        public int VoidReasonIndex { get; set; }
        public bool WeighedItem { get; set; }
        public decimal WeighedItemsUnitPrice { get; set; }
        public long barcode { get; set; }
        public object disablePriceForWasteCheck { get; set; }
        public bool isWasteItem { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DtlType DetailType { get; set; }
        public bool ModifiedByTheDescriptorPrefix { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PrefixCategory PrefixedBy { get; set; }
    }

    public partial class DbMenuItemGroup : DbRecordBase
    {
        public int GroupType { get; set; }
        public int ObjectNumber { get; set; }
        public int TaxClassObjNum { get; set; }
        public int Threshold { get; set; }
    }

    public partial class DbMenuItemGroupDetail : DbRecordBase
    {
        public bool Exclude { get; set; }
    }

    public partial class DbMenuItemMaster : DbRecordBase
    {
        public int FamGrpObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int MajGrpObjNum { get; set; }
        public int MasterGrpObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID MenuItemMasterID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public bool DisableDisplayOrEditInPmc { get; set; }
        public int MasterGroupObjNum { get; set; }
    }

    public partial class DbMenuItemMasterGroup : DbRecordBase
    {
        public int ObjectNumber { get; set; }
    }

    public partial class DbMenuItemMenuLevelEntry : DbRecordBase
    {
        public int MenuLevelObjNum { get; set; }
        public int MenuLvlEntryIndex { get; set; }
    }

    public partial class DbMenuItemPrice : DbRecordBase
    {
        public DbMenuItemPrice() { }
        public bool BakeryTaxHasPrecedence { get; set; }
        public bool ExcludeFromBakeryCount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID MenuItemPriceID { get; set; }
        public int MenuLvlIndex { get; set; }
        public int ParentTaxClassOvrdObjNmbr { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public int SequenceNum { get; set; }
        public int ServiceChargeGroupObjNum { get; set; }
        public int TaxClassObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbMenuLevel : DbRecordBase
    {
        public bool BoundToParent { get; set; }
        public int DefaultMasterGroupObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbMenuLevelEntry> MenuLevelEntries { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuLevelID MenuLevelID { get; set; }
        public global::Elmetor.PosCore.DataStore.MenuLevelType MenuLevelType { get; set; }
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public bool RePressRevertsToDefault { get; set; }
    }

    public partial class DbMenuLevelEntry : DbRecordBase
    {
        public bool Anonymous { get; set; }
        public bool Default { get; set; }
        public int MenuLvlIndex { get; set; }
        public string Name { get; set; }
        public int Index { get; set; }
        public bool IsDefault { get; set; }
    }

    public partial class DbMultiMedia : DbRecordBase
    {
        public List<object> Data { get; set; }
        public global::EMC.Data.Constants.MultimediaType MediaType { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbMultiMediaData : DbRecordBase
    {
        public byte[] MediaData { get; set; }
    }

    public partial class DbNumberLookup : DbRecordBase
    {
        public int NluIndex { get; set; }
    }

    public partial class DbOperator : DbRecordBase
    {
        public DbOperator() { }
        public global::Elmetor.PosCore.DataStore.CMAccountingMethod CMAccountingMethodID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public int CheckCount { get; set; }
        public int CoverCount { get; set; }
        public int EmployeeColor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public DateTime LastPartyAssignment { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID OperatorID { get; set; }
        public object OptionBits { get; set; }
        public bool OverrideEmpClassOptions { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbOperator"); }
        public int ServerEfficiency { get; set; }
        public DateTime ServerNextAvailableTime { get; set; }
        public bool TableEntryReqd { get; set; }
        public bool AllowAssignedReceptacleAccess { get; set; }
        public bool AutoSignout { get; set; }
        public bool CoversEntryReqd { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID GroupEventDefDtlID { get; set; }
        public bool PopUp { get; set; }
        public int ServerBankingTemplateObjNum { get; set; }
        public bool ViewBlindTotals { get; set; }
        public int CashDrawer { get; set; }
        public bool ChkPickupReqd { get; set; }
        public bool EmplNumOtherChk { get; set; }
        public bool OnDemand { get; set; }
        public bool ReqGuestChkId { get; set; }
        public bool RoundbyRound { get; set; }
        public bool SeatReqd { get; set; }
        public bool SpecialOnDemand { get; set; }
        public bool StartCheckForAnotherEmployee { get; set; }
        public bool TempOnDemand { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbOrderDevice : DbRecordBase
    {
        public enum DomType
        {
            N_LEVEL,
            None,
            OrderDevice,
            PrintAndCreateOnNextPrinterOrder,
            PrintAndCreateOnTenderPrinterOrder,
            PrintAndCreateOnTheFlyPrinterOrder,
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Header { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int OrdDvcIndex { get; set; }
        public int OrdDvcType { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrderDeviceID OrderDeviceID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits PmcOptionBits { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public int PmcRedirectOrderDeviceID { get; set; }
        public int PrimaryID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrderDeviceID RedirectOrderDeviceID { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbOrderDevice"); }
        public int SecondaryBackupID { get; set; }
        /// <summary>Whether the device's output is redirected for now (to PmcRedirectOrderDeviceID, or suspended when that
        /// is 0): the first of its option bits, so that the option bits posted with a redirection carry it.</summary>
        public bool TempRedirectActive
        {
            get { return PmcOptionBits != null && PmcOptionBits.CheckBit(1); }
            set
            {
                PmcOptionBits = PmcOptionBits ?? new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
                if (value) { PmcOptionBits.SetBit(1); } else { PmcOptionBits.ResetBit(1); }
            }
        }
        public int ObjectNumber { get; set; }
    }

    public partial class DbOrderDevices : Dictionary<int, DbOrderDevice>
    {
    }

    public partial class DbOrderMethod : DbRecordBase
    {
        public bool Curbside { get; set; }
        public bool Delivery { get; set; }
        public bool Takeout { get; set; }
        public int DefaultDeliveryQuoteTime { get; set; }
        public bool RequireDeliveryFailureReason { get; set; }
        public double UnpickedOrderAlertTime { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbOrderType : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID OrdTypeID { get; set; }
        public int OrdTypeIndex { get; set; }
    }

    public static partial class DbOrderTypeParameter
    {
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbOrderTypeParameter"); }
    }

    public partial class DbPage : DbRecordBase
    {
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PageID PageID { get; set; }
    }

    public partial class DbPageAssignment : DbRecordBase
    {
        public int DefaultHubPageObjNum { get; set; }
        public int DefaultInTransactionPageObjNum { get; set; }
        public int DefaultSignInPageObjNum { get; set; }
        public int DefaultTrainingPageObjNum { get; set; }
        public int DefaultTrainingTransPageObjNum { get; set; }
        public int DefaultTransactionPageObjNum { get; set; }
        public int DefaultWelcomePageObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbPageAssignmentCondition : DbRecordBase
    {
        public string ConditionField { get; set; }
        public string ConditionValue { get; set; }
        public int PageNum { get; set; }
        /// <summary>The state (workstation state type) the condition is for.</summary>
        public int StateType { get; set; }

        /// <summary>The page assignment conditions configured for the revenue center and state type, in configuration order.</summary>
        public static List<global::Elmetor.PosCore.DataStore.DbRecords.DbPageAssignmentCondition> ReadPageAssignmentCondition(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, object rvcId, int stateType)
        {
            if (dataStore == null)
            {
                return new List<DbPageAssignmentCondition>();
            }
            return dataStore.Table<DbPageAssignmentCondition>().Where(c => dataStore.InRvc(c, rvcId) && c.StateType == stateType).ToList();
        }
    }

    public partial class DbPrintClass : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public long PrintClassID { get; set; }
    }

    public partial class DbPrinter : DbRecordBase
    {
        public string ConfigurationString { get; set; }
        public string ConnectionString { get; set; }
        public bool IsBlueToothPrinter { get; set; }
        public object LocalOptionBits { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID PrinterID { get; set; }
        public bool QuebecSRM { get; set; }
        public bool QuebecSRMDisabled { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbPrinter"); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceHost ServiceHost { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID ServiceID { get; set; }
    }

    public partial class DbProperty : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbLocaleInformation LocaleInfo { get; set; }
        public int TZIndex { get; set; }
        public long PropertyID { get; set; }
        public long HierStrucID { get; set; }
        public string EnterpriseOptionBits { get; set; }
    }

    public partial class DbPropertyDescriptor : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountItemizers DiscountItemizers { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountItemizers();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeItemizers ServiceChargeItemizers { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeItemizers();
    }

    public partial class DbPropertyParameter : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyGeneralParameter General { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyGeneralParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyOrderTypes OrderTypes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyOrderTypes();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyReportParameter Report { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyReportParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyTimeclockParameter Timeclock { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyTimeclockParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbHierUnit HierUnit { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbHierUnit();
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID ParentHierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyPostingParameter Posting { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyPostingParameter();
    }

    public partial class DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemID { get; set; }
        public string Name { get; set; }
    }

    public partial class DbReferenceDetail : CheckDetailItem
    {
        public DbReferenceDetail() { }
        public string Descriptor { get; set; }
        public int SubTypeNum { get; set; }
        public enum RefSubType
        {
            AccessTaxExemptRef,
            ChargeTipPercent,
            CheckTaxExemptRef = 17,
            CustomerTaxExemptNumber,
            CustomerTaxExemption,
            Line1,
            Normal,
            PriceOverReason,
            TenderReference,
        }
    }

    public partial class DbReportGroup : DbRecordBase
    {
        public bool Deposit { get; set; }
        public int RptGrpType { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbRequiredCondiment : DbRecordBase
    {
        public DbRequiredCondiment() { }
        public int MaximumValue { get; set; }
        public int MinimumValue { get; set; }
        public int Number { get; set; }
        public int SluIndex { get; set; }
        public int Threshold1 { get; set; }
        public int Threshold1Level { get; set; }
        public int Threshold2 { get; set; }
        public int Threshold2Level { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemClassID MenuItemClassID { get; set; }
    }

    public partial class DbRevCtrTouchscreen : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        public int WkstaRvcTscrnIndex { get; set; }
    }

    public partial class DbRevenueCenter : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcChargeTenderParameter ChargeTender { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcChargeTenderParameter();
    }

    public partial class DbRevenueCenterDescriptor : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors MainMenuLevels { get; set; } = global::Elmetor.PosCore.DataStore.DbRecords.Descriptors.MenuLevels();
        // The delivery failure reasons; none configured is an empty list.
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors ReasonDeliveryFailure { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Descriptors();
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors ReasonTenderLoan { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors ReasonTenderPay { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors ReasonTenderPickup { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors ReasonTenderService { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors SubMenuLevels { get; set; } = global::Elmetor.PosCore.DataStore.DbRecords.Descriptors.MenuLevels();
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors TransactionCancelReason { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors VoidReturnWasteReason { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors AdjustBankDepositReference { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors AdjustCashDeposit { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors AdjustCount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors AdjustStartingAmount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Discount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors NoSaleReason { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Other { get; set; }
        // The over/short reasons; none configured is an empty list.
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors OverShort { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Descriptors();
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors PayIn { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors PayOut { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Payment { get; set; }
        public List<object> SalesItemizers { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Subtotal { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Tax { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptors Transfer { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbRevenueCenterParameter : DbRevenueCenter
    {
        /// <summary>The automatic menu levels by their number, walked in order.</summary>
        public SortedDictionary<int, global::Elmetor.PosCore.DataStore.DbRecords.AutoMenuLevel> AutoMenuLevels { get; set; } = new SortedDictionary<int, global::Elmetor.PosCore.DataStore.DbRecords.AutoMenuLevel>();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcAutofireParameter Autofire { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcAutofireParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCheckNumberParameter CheckNumber { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCheckNumberParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCmParameter CmParameter { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCmParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfirmParameter Confirm { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfirmParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCreditParameter Credit { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcCreditParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcFormatParameter Format { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcFormatParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcGmsParameter GMS { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcGmsParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcGeneralParameter General { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcGeneralParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbInterfaceLink> InterfaceLinks { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbInterfaceLink>();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcOrderTypes OrderTypes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcOrderTypes();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcPostingParameter Posting { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcPostingParameter();
        public static void ReloadServingPeriod(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbServingPeriod"); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcTaxParameter Tax { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcTaxParameter();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcTmsParameter Tms { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbRvcTmsParameter();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbAddTransferRevenueCenter> AddTransferRevenueCenters { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbAddTransferRevenueCenter>();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
    }

    public partial class DbRole : DbRecordBase
    {
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public List<object> Privileges { get; set; }
        public long RoleID { get; set; }
    }

    public partial class DbRolePrivilege : DbRecordBase
    {
        public int PrivilegeNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.RolePrivilegeTypes PrivilegeType { get; set; }
    }

    public partial class DbRolePrivilegeSet : DbRecordBase
    {
        public DbRolePrivilegeSet() { }
        // Flag read by GetPrivilege under the name of the privilege (an error correct of an item).
        public bool ModifyMenuItemsPreviousRoundsPrivilege { get; set; }
        public bool SplitCheck { get; set; }
        public bool ReopenClosedCheck { get; set; }
        public bool AddCheckTo { get; set; }
        public bool AddCheckFrom { get; set; }
        public bool TRANS_CANCEL { get; set; }
        public bool PerformLoseAlreadyPreparedItemsTransaction { get; set; }
        public bool TransferCheckTo { get; set; }
        public bool TransferCheckFrom { get; set; }
        public bool TransfChkOtherEmpl { get; set; }
        public bool Cm_AssignTillToCashDrawer { get; set; }
        public bool Cm_PayInTill { get; set; }
        // Cash management privileges (till count, cash pull, transfer, deposit, safe, bank deposit), read by GetPrivilege under their names.
        public bool CountTill { get; set; }
        public bool Cm_CashPullTill { get; set; }
        public bool Cm_TransferTillFunds { get; set; }
        public bool Cm_DepositTillFunds { get; set; }
        public bool SafeCheckOut { get; set; }
        public bool SafeCheckIn { get; set; }
        public bool SafePayInOut { get; set; }
        public bool SafeCount { get; set; }
        public bool Cm_UnassignTillFromCashDrawer { get; set; }
        public bool CashManagement_OpenBankDeposit { get; set; }
        public bool TransferFromSafe { get; set; }
        // No sale, till start amount adjust, close and reopen, server bank count and close and safe deposit privileges, read by
        // GetPrivilege under their names.
        public bool ExecuteNoSale { get; set; }
        public bool AdjustTillStartAmount { get; set; }
        public bool Cm_CloseTill { get; set; }
        public bool Cm_ReopenTill { get; set; }
        public bool CountServerBank { get; set; }
        public bool CloseServerBank { get; set; }
        public bool SafeDeposit { get; set; }
        // Server bank, petty cash, bank deposit transfer and dashboard privileges, read by GetPrivilege under their names.
        public bool OpenServerBank { get; set; }
        public bool PayInOutServerBank { get; set; }
        public bool PettyCashClearedFunds { get; set; }
        public bool PettyCashPayInOut { get; set; }
        public bool CashManagement_TransferFromBankDepositToSafe { get; set; }
        public bool CASH_MANAGEMENT_DASHBOARD { get; set; }
        public bool WorkstationLockUnlock { get; set; }
        public bool Tender_Edit_Close { get; set; }
        public bool AppClose { get; set; }
        public bool AppMinimize { get; set; }
        public bool StoredValueAddValuePmt { get; set; }
        public bool StoredValueCheckBalance { get; set; }
        public bool StoredValueRedeemValue { get; set; }
        public bool StoredValueReload { get; set; }
        public bool LoyaltyCouponRedeem { get; set; }
        public bool LoyaltyEarn { get; set; }
        public bool LoyaltyEarnAndBalance { get; set; }
        // Menu level change privileges (TransactionPrivileges.AllowMenuLevelChangeMask / AllowSubLevelChangeMask), read by GetPrivilege under their names.
        public bool AllowMenuLevelChangeMask { get; set; }
        public bool AllowSubLevelChangeMask { get; set; }
        public bool AllowAsDeliveryEmployee { get; set; }
        public bool ChangeMenuItemAvailability { get; set; }
        public bool EditBarcode { get; set; }
        public bool EditMenuItemDefinition { get; set; }
        public bool EditMenuItemPrepCost { get; set; }
        public bool EditMenuItemPrice { get; set; }
        public bool EditMiDefNamesClass { get; set; }
        public bool EditOriginalBarcode { get; set; }
        public bool EditOriginalMenuItemDefinition { get; set; }
        public bool IncrementCashierShiftWhenChangingJob { get; set; }
        // Report privilege to run a report while the employee has checks open (ReportPrivileges.runWithOpenChecks), read by
        // GetPrivilege under its name.
        public bool runWithOpenChecks { get; set; }
        public bool IncrementCashierShiftWhenClockingIn { get; set; }
        public bool IncrementCashierShiftWhenClockingOut { get; set; }
        public bool IncrementEmployeeShiftWhenChangingJob { get; set; }
        public bool IncrementEmployeeShiftWhenClockingIn { get; set; }
        public bool IncrementEmployeeShiftWhenClockingOut { get; set; }
        public bool PromptBeforeIncrementingCashierShift { get; set; }
        public bool PromptBeforeIncrementingEmployeeShift { get; set; }
        public bool RunDiagnostics { get; set; }
        public bool RunSupportDiagnostics { get; set; }
        public bool RunSupportUpload { get; set; }
        public bool SingleSignIn { get; set; }
        public bool TipTrackClaimTip { get; set; }
        public bool TipTrackEditMyTips { get; set; }
        // Tip declaration privilege (TransactionPrivileges.DeclareTips), read by GetPrivilege under its name.
        public bool DeclareTips { get; set; }
        // Privileges to take the workstation offline and back online (TransactionPrivileges.GoOffline / GoOnline).
        public bool GoOffline { get; set; }
        public bool GoOnline { get; set; }
        // Privilege to enable or disable the Quebec SRM module of printers (TransactionPrivileges.AccessQuebecSRMEnablingControls).
        public bool AccessQuebecSRMEnablingControls { get; set; }
        // Restricted transaction privilege (TransactionPrivileges.RESTRICTED), e.g. to reprint a credit card voucher.
        public bool RESTRICTED { get; set; }
        // Table management privileges (GMSPrivileges), read by GetPrivilege under their names.
        public bool GMS_TABLE_ASSIGN_EMPLOYEE { get; set; }
        public bool GMS_TABLE_ASSIGN_SECTION { get; set; }
        public bool GMS_TABLE_CHANGE_STATUS { get; set; }
        public bool MergeUnmergeTable { get; set; }
        public bool TABLE_GUEST_SVC { get; set; }
        public bool ALTMAXCOVERS { get; set; }
        public bool AllowAssignNonCourier { get; set; }
        public bool AllowEditOfGuestProfile { get; set; }
        public bool AllowSearchForGuestProfile { get; set; }
        public bool AllowSelectionNoDefaultArea { get; set; }
        public bool AllowUnassignedChecks { get; set; }
        public bool AuthOverrideMandatoryEventRule { get; set; }
        public bool AvailableAsTeamSrvTeamMbr { get; set; }
        public bool BeginChk { get; set; }
        public bool EmplSignIn { get; set; }
        public bool EndStadiumEvent { get; set; }
        public bool ManageSelfAvailability { get; set; }
        public bool PickupAutofireChkOtherOper { get; set; }
        public bool PkupOtherEmplChk { get; set; }
        public bool SelectStadiumEvent { get; set; }
        public bool StartStadiumEvent { get; set; }
        public bool UwsPowerCycle { get; set; }
        public bool AllowAssignDeliveryEmployee { get; set; }
        public bool AllowIncompleteItem { get; set; }
        public bool AssignCashDrawer { get; set; }
        public bool AuthDirectVoid { get; set; }
        public bool PerformDirectVoidTransaction { get; set; }
        // Privileges to void a menu item of a previous round, to begin a transaction void and to void or return directly an item
        // of the check (of this round, of a previous round, a return), read by GetPrivilege under their names.
        public bool VoidMenuItemPrivilege { get; set; }
        public bool CanVoidTransactions { get; set; }
        public bool PerformModifyItemTransaction { get; set; }
        public bool PerformCancellationTransaction { get; set; }
        public bool PerformNonTenderTransaction { get; set; }
        public bool AuthEditDateTimeAutofireChk { get; set; }
        public bool AuthMenuItemRefills { get; set; }
        public bool AuthTmedInsuffBev { get; set; }
        public bool AuthorizeForWasteCheck { get; set; }
        public bool BackupRestoreKdsController { get; set; }
        public bool BeginAutofireChk { get; set; }
        public bool ChangeDefaultRevenueCenter { get; set; }
        // Serving period change (PmcPrivileges), automatic discount search and sign-in in a revenue center other than the
        // employee's (TransactionPrivileges), read by GetPrivilege under their names.
        public bool ChangeServingPeriod { get; set; }
        public bool ApplyAutomaticDiscounts { get; set; }
        public bool AllowEmplSignInAtDiffRevCtr { get; set; }
        // Privileges to add and to edit a team in the team dialog (TransactionPrivileges.TeamServiceAdd / TeamServiceEdit), read
        // by GetPrivilege under their names.
        public bool TeamServiceAdd { get; set; }
        public bool TeamServiceEdit { get; set; }
        // Privileges to choose the check's order type (TransactionPrivileges.ORDER_ENT) and the transaction's order type
        // (TransactionPrivileges.SetOrderType), read by GetPrivilege under their names.
        public bool ORDER_ENT { get; set; }
        public bool SetOrderType { get; set; }
        // Privileges combined as VoidPart | AddToOtherEmplCheck to order on another employee's check, read by GetPrivilege
        // under their names.
        public bool VoidPart { get; set; }
        public bool AddToOtherEmplCheck { get; set; }
        public bool ChangeEmplTrainingStatus { get; set; }
        public bool DoNotAllowSODWithOpenChecks { get; set; }
        public bool IncrementCashierShift { get; set; }
        public bool IncrementCashierShiftWhenChangingRevenueCenter { get; set; }
        public bool IncrementCurrentCashierShift { get; set; }
        public bool IncrementCurrentEmplShift { get; set; }
        public bool IncrementEmployeeShift { get; set; }
        public bool IncrementEmployeeShiftWhenChangingRevenueCenter { get; set; }
        public bool MultipleGroups { get; set; }
        public bool PmcReplayCheck { get; set; }
        public bool RunPmc { get; set; }
        public bool SetActiveKitchenTheme { get; set; }
        // Order device privileges (PmcPrivileges), read by GetPrivilege under their names.
        public bool ORDER_DEVICES { get; set; }
        public bool ORDER_DEVICES_ADMIN { get; set; }
        // Routing group privilege (PmcPrivileges.EditRoutingGroup), read by GetPrivilege under its name.
        public bool EditRoutingGroup { get; set; }
        // Start of day privilege (PmcPrivileges.MpsStartOfDay), read by GetPrivilege under its name.
        public bool MpsStartOfDay { get; set; }
        // System and security configuration privileges (PmcPrivileges), both needed to change an employee's ID number,
        // read by GetPrivilege under their names.
        public bool SYSTEM_CONFIG { get; set; }
        public bool SECURITY_CONFIGURATION { get; set; }
        public bool TenderOverHalo { get; set; }
        public bool TenderPartyChk { get; set; }
        public bool ViewMenuItems { get; set; }
        public bool XferChkSameRvc { get; set; }
        public bool tpTaxExempt { get; set; }
        public bool AdjustClosedCheck { get; set; }
        public bool CanVoidClosedChecks { get; set; }
        public bool VoidTenderPaymentPrivilege { get; set; }
        public bool CanReprintCheck { get; set; }
        public bool PrintReceipt { get; set; }
        public long RoleID { get; set; }
    }

    public partial class DbRoutingGroup : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RoutingGroupID RoutingGroupID { get; set; }
    }

    public partial class DbRvcConfiguration : DbRecordBase
    {
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        public string RvcGroupMask { get; set; }
        public long RvcConfigurationID { get; set; }
        public long HierStrucID { get; set; }
    }

    public partial class DbRvcFormatParameter : DbRecordBase
    {
        public int CheckSort { get; set; }
        public int HelpSort { get; set; }
        public int ReceiptSort { get; set; }
        public int ScreenSort { get; set; }
        public bool DetailViewByCourse { get; set; }
        public bool DetailViewBySeat { get; set; }
        public bool DisablePriceDataForWasteCheck { get; set; }
        public bool EnableCapsLockOnStart { get; set; }
        public int InformationLines { get; set; }
        public bool PrintSecondaryLanguage { get; set; }
        public bool SortCurrentRound { get; set; }
        public bool UseTeamInfo { get; set; }
    }

    public partial class DbSalesItemizer : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
    }

    public partial class DbScreenLookup : DbRecordBase
    {
        public enum DbScreenLookupType
        {
            eMenuItem,
        }
        public int DeviceType { get; set; }
        /// <summary>The lookup type of condiment screens (menu item screens are eMenuItem, 0).</summary>
        public const long LOOKUP_CONDIMENT = 1;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int SluIndex { get; set; }
        public int LookupType { get; set; }
    }

    public partial class DbService : DbRecordBase
    {
        public DbService() { }
        /// <summary>Where the service is reached: this record's port and name as the address path.</summary>
        public global::EGatewayDB.Services.ServiceDefinition GetServiceDefinition()
        {
            return new global::EGatewayDB.Services.ServiceDefinition { Port = Port, URL = Name == null ? string.Empty : Name.Text };
        }

        /// <summary>The kind of service, as its protocol names it.</summary>
        public string GetTypeDescriptor()
        {
            return Convert.ToString(Protocol);
        }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry();
        public int Port { get; set; }
        public string Protocol { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID ServiceHostID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID ServiceID { get; set; }
        public short ServiceType { get; set; }
        public string Url { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbServiceChareGroup : DbRecordBase
    {
        public List<object> Detail { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbServiceCharge : DbRecordBase
    {
        public bool AffectsCashManagement { get; set; }
        public decimal Amount { get; set; }
        public bool Amt { get; set; }
        public bool ChgTip { get; set; }
        public bool Halo { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits MainLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int Nlu { get; set; }
        public int ObjectNum { get; set; }
        public int ObjectNumber { get; set; }
        public decimal Percentage { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits SubLevels { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
        public int SluIndex { get; set; }
    }

    public partial class DbServiceChargeDetail : CheckDetailItem
    {
        public bool AllowProrate { get; set; }
        public bool Amt { get; set; }
        public bool CrdtCardPosting { get; set; }
        public bool FilteringActive { get; set; }
        public bool FulfillmentMethodFee { get; set; }
        public bool GiftCert { get; set; }
        public bool IsSvcChgFee { get; set; }
        public bool ItemShareable { get; set; }
        public int ObjectNumber { get; set; }
        public bool Open { get; set; }
        public object OptionBits { get; set; }
        public decimal OriginalTotal { get; set; }
        public decimal Percentage { get; set; }
        public int PrivilegeLevel { get; set; }
        public bool RentalDeposit { get; set; }
        public bool StoredValue { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID SvcChgDtlID { get; set; }
        public int SvcChgID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.ServiceChargeItemizerBits SvcItemizers { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.TaxRates Taxes { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.TaxRates();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID { get; set; }
    }

    public partial class DbServiceChargeGroupDetail : DbRecordBase
    {
        public int ServiceChargeObjNum { get; set; }
    }

    /// <summary>A discount itemizer of the property.</summary>
    public partial class DbDiscountItemizer : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID DscntItmzrID { get; set; }
    }

    /// <summary>The property's discount itemizers in index order (index 1 first).</summary>
    public partial class DbDiscountItemizers : List<DbDiscountItemizer>
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID IndexToId(short index)
        {
            return index >= 1 && index <= Count ? this[index - 1].DscntItmzrID : new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID();
        }
    }

    /// <summary>The property's service charge itemizers in index order (index 1 first).</summary>
    public partial class DbServiceChargeItemizers : List<DbServiceChargeItemizer>
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID IndexToId(short index)
        {
            return index >= 1 && index <= Count ? this[index - 1].SvcChgItmzrID : new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID();
        }
    }

    public partial class DbServiceChargeItemizer : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID SvcChgItmzrID { get; set; }
    }

    public partial class DbServiceHost : DbRecordBase
    {
        public object DefaultGateway { get; set; }
        public string HostName { get; set; }
        public object IsConnectionless { get; set; }
        public object NetMask { get; set; }
        public object OptionBits { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID ServiceHostID { get; set; }
        public object ServiceType { get; set; }
        public object SimphonyPlatform { get; set; }
    }

    public partial class DbServingPeriod : DbRecordBase
    {
        public DbServingPeriod() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPeriod Period { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbPeriod();
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID ServingPeriodID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Bits TaxRatesMask { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.Bits();
    }

    public partial class DbStoredValueSettings : DbRecordBase
    {
        public bool AlwaysPrintStoredValueResults { get; set; }
        public bool NeverDisplayStoredValueResults { get; set; }
        public bool RemoveGuestNameLookupButton { get; set; }
        public bool RemovePhoneNumberLookupButton { get; set; }
        public bool RemoveStoredValueResultsPrintButton { get; set; }
        public bool ShowVoidOnGuestCheck { get; set; }
        public bool SupportOfflineTransactions { get; set; }
        public long StoredValueSettingsID { get; set; }
    }

    public partial class DbStringEntry : DbRecordBase
    {
    }

    public partial class DbSubMenuLevel : DbRecordBase
    {
        public bool Default { get; set; }
        public int MenuLvlIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SubMenuLvlID SubMenuLvlID { get; set; }
    }

    public partial class DbSubstitutionGroup : DbRecordBase
    {
        /// <summary>The id of the alternate combo group.</summary>
        public long AlternateComboGroup { get; set; }
    }

    public static partial class DbTEAM_DEF
    {
        public static void ReloadFile(object dataStore) { ((global::Elmetor.PosCore.DataStore.DataStoreClient)dataStore).ReloadFile("DbTeamDef"); }
    }

    public static partial class DbTEAM_MEMBER_DEF
    {
        public static void ReloadFile(object dataStore) { ((global::Elmetor.PosCore.DataStore.DataStoreClient)dataStore).ReloadFile("DbTeamMemberDef"); }
    }

    public partial class DbTMSAcceptanceLimit : DbRecordBase
    {
    }

    public partial class DbTMSOccupancyLimit : DbRecordBase
    {
    }

    public partial class DbTMSSeatingLimit : DbRecordBase
    {
    }

    public partial class DbTMSSection : DbRecordBase
    {
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public int SectionColor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID SectionID { get; set; }
    }

    public partial class DbTMSTargetTurnTime : DbRecordBase
    {
        public int CoverCnt { get; set; }
        public int Minutes { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbReservationPeriod ReservationPeriod { get; set; }
        public int TimeBegin { get; set; }
        public int TimeEnd { get; set; }
    }
}
