// Stand-in for the data store records: the configuration and check records Ops reads and writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public enum ItemNameOption
    {
        ONS_MENU_HIDE,
        ONS_MENU_INACTIVE,
        ONS_MENU_USE_NAME2,
        ONS_MENU_USE_NAME3,
    }

    public partial class LanguageInfo
    {
        public LanguageInfo(int p0, object p1, object p2, object p3, object p4, int p5) { }
        public List<global::Elmetor.Payment.PaymentTranslatedText> TranslatedTexts { get; set; }
    }

    public enum LineAlignment
    {
        Left,
    }

    /// <summary>Builds a display line of a fixed width: texts placed from the left, others flush with the right edge.</summary>
    public partial class LineBuilder
    {
        private readonly char[] mLine;

        public LineBuilder(int width)
        {
            mLine = new string(' ', Math.Max(0, width)).ToCharArray();
        }

        private int mNext;

        /// <summary>Places the text after what is already on the line (cut to the given width).</summary>
        public void Add(string text, LineAlignment alignment, int width)
        {
            text = Fit(text, width);
            Array.Copy(text.ToCharArray(), 0, mLine, Math.Min(mNext, mLine.Length - text.Length), text.Length);
            mNext = Math.Min(mLine.Length, mNext + text.Length);
        }

        /// <summary>Places the text against the right edge of the line.</summary>
        public void AddRight(string text, LineAlignment alignment, int width)
        {
            text = Fit(text, width);
            Array.Copy(text.ToCharArray(), 0, mLine, mLine.Length - text.Length, text.Length);
        }

        private string Fit(string text, int width)
        {
            text = text ?? string.Empty;
            int max = Math.Min(Math.Max(0, width), mLine.Length);
            return text.Length > max ? text.Substring(0, max) : text;
        }

        public string Get()
        {
            return new string(mLine);
        }
    }

    public partial class ListOfQuebecSRMReferences
    {
        public ListOfQuebecSRMReferences() { }
        public static bool EqualsExtensibilityAppName(object p0) { return default(bool); }
        public DateTime ExtTime { get; set; }
        public static global::Elmetor.PosCore.DataStore.DbRecords.ListOfQuebecSRMReferences FromExtensibility(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0) { return default(global::Elmetor.PosCore.DataStore.DbRecords.ListOfQuebecSRMReferences); }
        public static void MergeSRMReferencesList(ref global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p1) { }
        public void ToExtensibility() { }
    }

    public enum LoadType
    {
        Net,
        Python,
        Sim,
    }

    public partial class LookUpItemEventArgs
    {
        public bool AmountRequired { get; set; }
        public object AssumePaidInFull { get; set; }
        public object Data { get; set; }
        public bool ReturnValid { get; set; }
    }

    public partial class Lookup
    {
        public Lookup() { }
        public void Add(object p0, object p1, object p2, object p3) { }
        public int Count { get; set; }
        public object this[int key] { get { return null; } set { } }
    }

    public partial class LookupEligible
    {
        public LookupEligible() { }
        public void Add(object p0, object p1, int p2, global::Elmetor.PosCore.DataStore.DbRecords.DbOrderDevice p3, bool p4) { }
        public int Count { get; set; }
        public void GetActiveBits() { }
        public void SetActiveBits(string p0) { }
    }

    public partial class LookupEntry
    {
        public object Tag { get; set; }
    }

    public partial class LookupEntryEligible
    {
        public bool Active { get; set; }
        public int ObjectNumber { get; set; }
        public bool Visible { get; set; }
    }

    public enum MacroTypeEnum
    {
        BY_INDEX,
        BY_SIM_KEYS,
        MTYP_DB,
        MTYP_NEW,
        MTYP_OLD,
        NONE,
    }

    public static partial class MemoryUsageTracker
    {
        public static void LogMemoryUsage() { }
    }

    public partial class MenuData
    {
    }

    public partial class MenuItemAvailabilityStatus
    {
        public MenuItemAvailabilityStatus() { }
        public List<global::Elmetor.TotalsPosting.MenuItemSummary> MenuItemSummaryList { get; set; }
        public List<long> RvcAncestors { get; set; }
    }

    public partial class MenuItemData
    {
        public MenuItemData() { }
        public bool CheckMenuItemAvailability { get; set; }
        public bool CreateAuditTrailEntry { get; set; }
        public int DefaultLangId { get; set; }
        public bool DontNotify { get; set; }
        public bool EditOriginalMenuItemDef { get; set; }
        public string FirstName { get; set; }
        public long FirstNameStringNumberID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public bool IsKdsPrepTimeNegative { get; set; }
        public decimal KdsPrepMinutes { get; set; }
        public decimal KdsPrepSeconds { get; set; }
        public int LangId { get; set; }
        public string LongDescriptor { get; set; }
        public long LongDescriptorStringNumberID { get; set; }
        public int MainLevel { get; set; }
        public int MenuItemClassObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID MenuItemMasterID { get; set; }
        public int MenuItemMasterObjectNumber { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.MenuItemPrice> MenuItemPriceList { get; set; }
        public int MenuItemPrintClassObjectNumber { get; set; }
        public bool MenuItemUnavailable { get; set; }
        public long RequestByEmployeeID { get; set; }
        public int SLUIndex { get; set; }
        public string SecondName { get; set; }
        public long SecondNameStringNumberID { get; set; }
        public int SequenceNumber { get; set; }
        public int SluSortPriority { get; set; }
        public int SpecialCount { get; set; }
        public int SubLevel { get; set; }
        public decimal Surcharge { get; set; }
        public decimal TareWeight { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
    }

    /// <summary>The custom menu levels active when an item was ordered: menu level object number to active level.</summary>
    public class CustomLevelStateList : Dictionary<int, int>
    {
    }

    public partial class MenuItemInstanceData
    {
        public MenuItemInstanceData() { }
        public MenuItemInstanceData(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0, global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyDescriptor p1, global::Elmetor.PosCore.DataStore.DataStoreClient p2, int p3) { }
        public int ComboMainOrSubLevel;
        public decimal ComboMealSidePrepCost;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbComboGroupMenuItem ComboMenuItem;
        public int Count { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.CustomLevelStateList CustomLevels { get; set; }
        public int Denominator { get; set; }
        public long DiscItmzrID { get; set; }
        public short DiscItmzrIndex { get; set; }
        public int FamGrpID { get; set; }
        public decimal ItemWeight { get; set; }
        public short MainLevelIndex { get; set; }
        public int MajGrpID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemClass MiClass { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDefinition MiDefinition { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemMaster MiMaster { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemPrice MiPrice { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbTaxClass MiTaxClass { get; set; }
        public short NluIndex { get; set; }
        public int Numerator { get; set; }
        public int? OverrideSeat { get; set; }
        public string Reference;
        public bool Return { get; set; }
        public bool SalesCountTrueCount { get; set; }
        public int ServiceChargeGrpNum { get; set; }
        public void SetMenuItemMaster(global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemMaster p0, global::Elmetor.PosCore.DataStore.DataStoreClient p1) { }
        public void SetVoidAndReturnFlags(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p0) { }
        public int SlsItmzrIndex { get; set; }
        public short SubLevelIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID SvcChgItmzrID { get; set; }
        public short SvcChgItmzrIndex { get; set; }
        public decimal TareWeight { get; set; }
        public decimal Total { get; set; }
        public decimal UnitTotal { get; set; }
        public bool Void { get; set; }
        public object VoidDetailLink { get; set; }
        public decimal WeighedItemsUnitPrice { get; set; }
    }

    public enum MenuItemNameOption
    {
        UseMenuItemMasterName,
    }

    public partial class MenuItemPrice
    {
        public MenuItemPrice() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID MenuItemPriceID { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public int SequenceNum { get; set; }
    }

    public partial class MessageModel
    {
        public MessageModel() { }
        public string BillMessage { get; set; }
        public string DisplayMessage { get; set; }
        public object OpsContext { get; set; }
        public string TransText { get; set; }
    }

    /// <summary>A menu item line of the sorted detail, with its condiments, side items, fees and discounts.</summary>
    public partial class MiSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail> ComboSides { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail>();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail> Condiments { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail>();
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail; }
            set { base.DetailItem = value; }
        }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DscSortedDetail> Discounts { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DscSortedDetail>();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail> Fees { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail>();
        public bool FormatPrefixOnCondimentLine { get; set; }

        /// <summary>This line's item, then its condiments and side items, each with theirs.</summary>
        public IEnumerable<global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail> GetFlattenedMenuItemList()
        {
            if (MenuItem != null)
            {
                yield return MenuItem;
            }
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail sub in Condiments.Concat(ComboSides).Concat(Fees))
            {
                foreach (global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail item in sub.GetFlattenedMenuItemList())
                {
                    yield return item;
                }
            }
        }

        public bool IsVoidedItem()
        {
            return MenuItem != null && (MenuItem.LineNumVoid || MenuItem.VoidLink != 0);
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail MenuItem
        {
            get { return DetailItem; }
            set { DetailItem = value; }
        }

        public System.Globalization.NumberFormatInfo NumFmtinfo { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail> Prefixs { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail>();
        public string UserInterfaceName { get; set; }
    }

    public partial class MyLaborLogger
    {
        public MyLaborLogger(string p0) { }
    }

    public enum MyLaborPrivileges
    {
        ClockIn,
        ClockInOut,
        ClockInOutEditTimecard,
        ClockInOutGrace,
        ClockInOutOutsideJobAprroval,
        ClockInOutOverride,
        Supervisor,
        SupervisorGrace,
        ViewEmployeeTimecard,
    }

    public static partial class NetworkPrintManager
    {
        public static bool SendPrintRequestToCustomPagePrinter(global::Elmetor.PosCore.Printing.PrintGeneric p0, object p1, string p2) { return default(bool); }
    }

    public partial class NextPaymentModel
    {
        public NextPaymentModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public void FormatPaidDescriptor(int p0, string p1) { }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public object PreviousPanel { get; set; }
        public int SplitCount { get; set; }
        public decimal TotalDue { get; set; }
        public string TransText { get; set; }
    }

    public static partial class OptionBitUtils
    {
        public static bool CheckOptionBit(object p0, int p1) { return default(bool); }
        public static void SetOptionBit(ref object p0, int p1, bool p2) { }
    }

    public partial class OrderStatusData
    {
        public OrderStatusData() { }
        public long DeliveryEmployeeId { get; set; }
        public int ReasonCodeId { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DateEvent> dateEvents { get; set; }
    }

    public partial class PRINTER
    {
        public int ObjectNumber { get; set; }
    }

    public partial class PaidInPaidOutData
    {
        public PaidInPaidOutData() { }
        public int Account;
        public decimal Amount;
        public long ChitNamePrintingId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem CmClass;
        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;
        public int DrawerNumber { get; set; }
        public object Employee { get; set; }
        public object InvoiceDateLocal;
        public DateTime InvoiceDateUtc { get; set; }
        public string InvoiceDescription;
        public int InvoiceNumber;
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason;
        public global::Elmetor.PosCore.Text.ITranslatableString ReceptacleName { get; set; }
        public string Reference;
        public long SessionId { get; set; }
        public object Vendor;
        public string VendorReference;
    }

    public static partial class PaidInPaidOutPrinting
    {
        public static void Print(object p0, global::Elmetor.PosCore.DataStore.DbRecords.PaidInPaidOutData p1) { }
    }

    public partial class PartyMatcherDefaultRanks
    {
    }

    public enum PartyMatcherFactors
    {
        FACTOR_ARRIVAL_TIME,
        FACTOR_BLOW_QUOTE,
        FACTOR_BLOW_RESERVATION,
        FACTOR_CHECK_COUNT,
        FACTOR_COVER_COUNT,
        FACTOR_EFFICIENCY,
        FACTOR_GREETED_BONUS,
        FACTOR_LAST_ASSIGNMENT,
        FACTOR_RESERVATION_BONUS,
        FACTOR_TABLE_DIRTY,
        FACTOR_TABLE_PAID,
        FACTOR_VIP_ARRIVAL_TIME,
        FACTOR_VIP_BONUS,
    }

    public partial class PayloadERStatus
    {
    }

    public partial class PmsBase
    {
        public PmsBase(int p0) { }
        public global::Elmetor.PosCore.DataStore.DbRecords.PmsBase.PmsResult PmsInquire(ref string p0, bool p1, object p2, object p3) { return default(global::Elmetor.PosCore.DataStore.DbRecords.PmsBase.PmsResult); }
        public enum PmsResult
        {
            BadCommunication,
            ExternalBufferNeedsSoftwareUpgrade,
            NoRoomFound,
            OfflinePosting,
            PMSReturnedError,
            Success,
            UserMessage,
        }
    }

    public partial class PmsProration
    {
        public PmsProration(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p0, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters p1, int p2) { }
        public void Prorate(global::Elmetor.PosCore.DataStore.DbRecords.PmsTotals p0, object p1, object p2, decimal p3, object p4) { }
        public void ProrateStandardInterface(global::Elmetor.PosCore.DataStore.DbRecords.PmsTotals p0, decimal p1, decimal p2, decimal p3, object p4) { }
    }

    public partial class PmsTotals
    {
        public PmsTotals() { }
        public decimal ChargedTip { get; set; }
        public int CoverCount { get; set; }
        public int CoverCountRemaining { get; set; }
    }

    public enum PrefixCategory
    {
        NONE = 0,
        Add,
        DESCRIPTOR,
        Extra,
        LESS,
        NO,
        NORMAL,
        No,
        PLAIN,
        Plain,
        SUBPREFIX,
    }

    public enum PrepTimeConstants
    {
        SecondsPerMinute,
    }

    public enum PricingCalculation
    {
        NotDivided,
    }

    public partial class PrintDataEventArgs
    {
        public List<string> PrintTexts { get; set; }
    }

    public partial class PrintStatusRsp
    {
    }

    public partial class PrinterGroupSelection
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbPrinter DefaultPrinter { get; set; }
        public bool SaveAsDefault { get; set; }
    }

    public partial class PrinterGroupStateInfo
    {
        public PrinterGroupStateInfo() { }
        public DateTime CurrentBusinessDate { get; set; }
        public long CurrentEmployeeID { get; set; }
        public long CurrentOperatorID { get; set; }
        public bool NoPrompt { get; set; }
    }

    public enum PrinterType
    {
        GUEST_CHECK_PRINTER_ID,
        RECEIPT_PRINTER_ID,
        REPORT_PRINTER_ID,
        VALIDATION_PRINTER_ID,
        VOUCHER_PRINTER_ID,
        BACKUP_PRINTER_ID,
        TIME_CARD_PRINTER_ID,
        BANQUET_CHECK_PRINTER_ID,
        eftiPOSPrinter,
    }

    public partial class PrinterTypeData
    {
        public bool IsDefault { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID PrinterID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.PrinterType PrinterType { get; set; }
    }

    public enum ProcedureTypes
    {
        CommandHandler,
    }

    public partial class ProcessPickupItemEventArgs
    {
        public object Data { get; set; }
    }

    /// <summary>The production statuses of an order, in the order it goes through them.</summary>
    public enum ProductionEvent
    {
        None = 0,
        OrderPlaced = 1,
        OrderConfirmed = 2,
        Fired = 3,
        OrderInKitchen = 4,
        ORDER_PREPARED = 5,
        OrderReady = 6,
        DeliveryEmployeeAssigned = 7,
        Dispatched = 8,
        OnRouteToDelivery = 9,
        OrderFilledAndNotPaid = 10,
        OrderFilledAndPaidAndNotCheckedIn = 11,
        OrderOnRouteToOffice = 12,
        OrderFilledAndPaidAndCheckedIn = 13,
        OrderDeliveryFailure = 14,
        OrderComplete = 15,
        OrderCanceled = 16,
        ORDER_CANCELLED = 16,
        ORDER_VOIDED = 17,
    }

    /// <summary>What a production status says about the order.</summary>
    public static class ProductionEventExtensions
    {
        /// <summary>The order is done with: delivered and checked in, complete, cancelled or voided.</summary>
        public static bool FinishedState(this ProductionEvent status)
        {
            return status == ProductionEvent.OrderFilledAndPaidAndCheckedIn || status == ProductionEvent.OrderComplete
                || status == ProductionEvent.OrderCanceled || status == ProductionEvent.ORDER_VOIDED;
        }

        /// <summary>The order has been sent to the kitchen and is not ready yet.</summary>
        public static bool InTheKitchen(this ProductionEvent status)
        {
            return status == ProductionEvent.Fired || status == ProductionEvent.OrderInKitchen || status == ProductionEvent.ORDER_PREPARED;
        }

        /// <summary>The order left for delivery but has not been handed over and paid.</summary>
        public static bool NotFullyDelivered(this ProductionEvent status)
        {
            return status == ProductionEvent.DeliveryEmployeeAssigned || status == ProductionEvent.Dispatched
                || status == ProductionEvent.OnRouteToDelivery || status == ProductionEvent.OrderFilledAndNotPaid
                || status == ProductionEvent.OrderDeliveryFailure;
        }
    }

    public partial class ProductionStatus
    {
        public ProductionStatus(global::Elmetor.PosCore.DataStore.DbRecords.ProductionEvent p0) { }
        public string CheckGuid { get; set; }
        public long EmployeeId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public object StatusEventObject { get; set; }
        public object UtcTimeStamp { get; set; }
    }

    public partial class QuebecSRM
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.SRM_Print_Results ACTUAL_SRM_DATA { get; set; }
    }

    public partial class ReadCheckPermissions
    {
        public ReadCheckPermissions() { }
        public bool mOkToOverrideInaccessibleWS { get; set; }
        public bool mOkToOverrideOfflineWS { get; set; }
        public bool mOkToOverrideOpenOnSystem { get; set; }
        public bool mOkToPickupFromPeer { get; set; }
        public bool mUserPromptedToGoToOtherWs { get; set; }
        public bool mWillNeverOverrideOpenOnSystem { get; set; }
    }

    public partial class ReadPickupCheckParameters
    {
        public ReadPickupCheckParameters() { }
        public string CheckGuid { get; set; }
        public int CheckNumber { get; set; }
        public bool ClaimOwnership { get; set; }
        public bool IsOpenCheck { get; set; }
        public bool OfflineFromCaps { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RvcDbId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID TableDbId { get; set; }
        public long WorkstationId { get; set; }
        public object mErrorList { get; set; }
        public List<object> mUniqueWsChecks { get; set; }
    }

    /// <summary>The option bits of a reason descriptor.</summary>
    public static class ReasonOptions
    {
        public const int PROMPT_FOR_RSN_ON_POST = 1;
        public const int PreviousRound = 2;
        public const int RefundReason = 3;
        public const int WasteReason = 4;
    }

    public static partial class ReportingCommon
    {
        public static object ReportDictionary { get; set; }
        public static object SqlOracleReportMapDictionary { get; set; }
    }

    public partial class ReviewModel
    {
        public ReviewModel() { }
        public object ActiveTransaction { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<object> ChargeItems { get; set; }
        public string CheckInfoLeft { get; set; }
        public string CheckInfoRight { get; set; }
        public string CheckNumber { get; set; }
        public string CheckTimeLeft { get; set; }
        public string CheckTimeRight { get; set; }
        public string CheckTotalDue { get; set; }
        public event EventHandler ControlComplete;
        public string HeaderItem { get; set; }
        public string HeaderPrice { get; set; }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<object> OrderItems { get; set; }
        public bool Paid { get; set; }
        public bool ShowShareButton { get; set; }
        public bool TippingActive { get; set; }
        public string TotalDesc { get; set; }
        public string TransText { get; set; }
    }

    public enum RolePrivilegeTypes
    {
        POS,
    }

    public partial class RoomChargeModel
    {
        public RoomChargeModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public object InputMethod { get; set; }
        public string LastName { get; set; }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public object PreviousPanel { get; set; }
        public string RoomNumber { get; set; }
        public string TransText { get; set; }
    }

    public partial class RvcOrderType
    {
        public RvcOrderType() { }
        public bool AutoComboRecognition { get; set; }
        public bool IsActive { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID OrdTypeID { get; set; }
        public long OrdTypeIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbOrderMethod OrderMethod { get; set; }
        public bool OrderMethodActive { get; set; }
        public int OrderMethodObjectNumber { get; set; }
    }

    public enum SCinterfaces
    {
        StoredValueCardType,
        None,
    }

    public partial class SRM_Print_Results
    {
        public SRM_Print_Results() { }
        public SRM_Print_Results(string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13) { }
        public SRM_Print_Results(string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14) { }
        public void Compare(global::Elmetor.PosCore.DataStore.DbRecords.SRM_Print_Results p0, List<string> p1, long p2, long p3) { }
        public string EtatDoc { get; set; }
    }

    public partial class SelectPaymentMethodModel
    {
        public SelectPaymentMethodModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public bool IsPaymentMethodVisible { get; set; }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public bool PaymentItemPressed { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<object> PaymentItems { get; set; }
        public object PreviousPanel { get; set; }
        public object SelectedItem { get; set; }
        public string TransText { get; set; }
    }

    /// <summary>Named values passed to and from an interface (text values; lists are joined with '|').</summary>
    public partial class SerializableDictionary<T0, T1> : Dictionary<T0, T1>
    {
        public SerializableDictionary() { }

        private string Text(T0 key)
        {
            T1 value;
            return TryGetValue(key, out value) && value != null ? value.ToString() : null;
        }

        /// <summary>The value as a flag (false when absent or not a flag).</summary>
        public bool ToBoolean(T0 key)
        {
            bool result;
            string text = Text(key);
            return text != null && (bool.TryParse(text, out result) ? result : text == "1");
        }

        /// <summary>The '|'-joined amounts of the value.</summary>
        public decimal[] ToDecimalArray(T0 key)
        {
            string text = Text(key);
            return string.IsNullOrEmpty(text)
                ? new decimal[0]
                : text.Split('|').Select(t => decimal.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>The '|'-joined texts of the value.</summary>
        public List<string> ToStringList(T0 key)
        {
            string text = Text(key);
            return string.IsNullOrEmpty(text) ? new List<string>() : text.Split('|').ToList();
        }
    }

    public partial class ServiceChargeInfo
    {
        public int Count { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceCharge Def { get; set; }
        public int DrawerNumber { get; set; }
        public decimal Percent { get; set; }
        public string Reference;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbTaxClass TaxClass { get; set; }
        public long TillSessionID { get; set; }
        public object TipsPaidTendMediaDef { get; set; }
        public decimal Total { get; set; }
        public bool Void { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID VoidAuthEmplId { get; set; }
        public object VoidDetailLink { get; set; }
        public object VoidReason { get; set; }
        public int VoidReasonIndex { get; set; }
    }

    public partial class SharePaymentModel
    {
        public SharePaymentModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public bool DisplayItemPressed { get; set; }
        public List<object> DisplayItems { get; set; }
        public object LanguageInfo { get; set; }
        public static int MAX_SHARE { get; set; }
        public decimal ManualEntry { get; set; }
        public object NextPanel { get; set; }
        public int NumDigits { get; set; }
        public object OpsContext { get; set; }
        public object PreviousPanel { get; set; }
        public object SelectedItem { get; set; }
        public object SelectedShareItem { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<object> ShareTotals { get; set; }
        public string TotalDueText { get; set; }
        public string TransText { get; set; }
        public void UpdateTotalsOnButtons() { }
    }

    public partial class SignatureCaptureModel
    {
        public SignatureCaptureModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public string TransText { get; set; }
    }

    public enum SiteSettingsIds
    {
        Ind_ServerBank_Offline,
    }

    /// <summary>The screen lookups the code opens by number.</summary>
    public static class SluScreenId
    {
        public const long EditItem = 1;
    }

    public enum SluType
    {
        Condiment,
    }

    public partial class SortAndConsolidateParameters
    {
        public SortAndConsolidateParameters() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.SortConsolidationParameters Consolidation { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SortConsolidationParameters();
        public global::Elmetor.PosCore.DataStore.DbRecords.SortMaskingParameters Masking { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SortMaskingParameters();
        public void SetForDisplay(global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter p0, bool p1, bool p2) { }
        public global::Elmetor.PosCore.DataStore.DbRecords.SortSortingParameters Sorting { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SortSortingParameters();
        public bool ViewByCourse { get; set; }
        public bool ViewBySeat { get; set; }
    }

    public partial class StartOfDayParam
    {
        public StartOfDayParam() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int Prop { get; set; }
        public DateTime RequestDateTime { get; set; }
    }

    public partial class StartOfDayResponseParam
    {
        public object Type { get; set; }
    }

    public enum StartOfDayResponseType
    {
        AlreadyPerformed,
        FutureDatePointer,
        GeneralError,
    }

    public partial class StateDoesntExistException : Exception
    {
        public StateDoesntExistException(string p0) : base(p0 == null ? null : p0.ToString()) { }
    }

    public partial class StatusEvent
    {
    }

    public static partial class StopwatchExtensions
    {
        public static void TimeThisActivity(Delegate p0) { }
    }

    public partial class SummaryLaborDetails
    {
        public decimal overtimeHours { get; set; }
        public decimal regularHours { get; set; }
    }

    public partial class SummaryLaborDetailsCollection
    {
    }

    public partial class SummaryLaborInfo
    {
        public SummaryLaborInfo() { }
        public object details { get; set; }
    }

    public partial class SvcChgSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail; }
            set { base.DetailItem = value; }
        }
    }

    public partial class SwipeCardModel
    {
        public SwipeCardModel() { }
        public object ActiveTransaction { get; set; }
        public event EventHandler ControlComplete;
        public bool DemoPay { get; set; }
        public string InstructionText { get; set; }
        public object NextPanel { get; set; }
        public object OpsContext { get; set; }
        public object PretendCardSwipe { get; set; }
        public object PreviousPanel { get; set; }
        public string TransText { get; set; }
    }

    /// <summary>The result codes of a notification read, as gateway error codes.</summary>
    public static class TDD_RESULT_CODE
    {
        public const global::Elmetor.EGatewayHandlerCommon.CGwErrorCode TDD_RESULT_NOTIFICATION_NOT_FOUND = global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.CGwResourceNotFound;
    }

    public partial class TableSummaryEntry
    {
        public DateTime CheckOpenTime { get; set; }
        public object CourseColor { get; set; }
        public string CourseImageName { get; set; }
        public int CourseNum { get; set; }
        public int CoverCount { get; set; }
        public global::Elmetor.TotalsPosting.CGwCustomState[] CustomStates { get; set; }
        public bool DataChanged { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID DiningTableID { get; set; }
        public string EmployeeCheckName { get; set; }
        public int EmployeeColor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public DateTime EstimatedAvailableTime { get; set; }
        public short GMSAltMAximumCovers { get; set; }
        public List<global::Elmetor.TableManagement.Common.TablePreferenceAttribute> GMSTablePreferenceAttributes { get; set; }
        public bool IsDiningTableSelected { get; set; }
        public bool IsDirty { get; set; }
        public DateTime LastServiceTime { get; set; }
        public int MaximumCovers { get; set; }
        public int MergeCount { get; set; }
        public int MergeParentTableCount { get; set; }
        public bool Merged { get; set; }
        public int MergedByEmployeeID { get; set; }
        public int MergedByWorkstationID { get; set; }
        public int MergedWithDiningTableID { get; set; }
        public object MinimumCovers { get; set; }
        public string ParentName { get; set; }
        public string Progress { get; set; }
        public long RvcID { get; set; }
        public long SeatingModeEmployeeID { get; set; }
        public int SectionColor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID SectionID { get; set; }
        public string State { get; set; }
        public int StatusDefIndex { get; set; }
        public int StatusDefSetNumber { get; set; }
        public string TableName { get; set; }
        public int TableNumber { get; set; }
        public DateTime TargetTurnTime { get; set; }
        public bool TemporaryEmployee { get; set; }
        public int AlertColor { get; set; }
    }

    public partial class TabletPayConfig
    {
        public TabletPayConfig() { }
        public bool DemoPayEnabled { get; set; }
        public void FromString(string p0) { }
        public List<object> PayTypes { get; set; }
        public int ShareCount { get; set; }
        public bool ShareEnabled { get; set; }
        public bool TipEnabled { get; set; }
        public uint TipPercent { get; set; }
    }

    public static partial class TaxCalc
    {
        public static void TaxAlg(object p0, object p1, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters p2, int p3) { }
    }

    public partial class TaxRateDef
    {
        public bool IsAddOn { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public decimal Percentage { get; set; }
        public object TaxType { get; set; }
    }

    public partial class TaxRates : Bits
    {
    }

    public static partial class TeamListPrinting
    {
        public static void Print(object p0, List<string> p1, List<object> p2) { }
    }

    public partial class TeamMemberData
    {
        public TeamMemberData() { }
        public bool DontNotify { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public bool IsAddTeamMember { get; set; }
        public bool IsDeleteTeamMember { get; set; }
        public int MaxCharsTeamName { get; set; }
        public int ObjectNumber { get; set; }
        public string ReturnCode { get; set; }
        public List<long> TeamMemberList { get; set; }
        public object TeamMemberTipPercentage { get; set; }
        public string TeamName { get; set; }
        public int TeamNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
        public char duplicatedTeamNameResolveIndicator { get; set; }
        public bool isOffline { get; set; }
    }

    /// <summary>The members of a team.</summary>
    public partial class TeamMemberDataList : List<global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberData>
    {
        public TeamMemberDataList() { }
    }

    public enum TenderAmountAction
    {
        AssumePaidInFull,
        DefaultToCheckTotalDue,
        EnterAmountRequired,
    }

    public partial class TenderInfo
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID AuthorizingEmployeeId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CashCmItemId { get; set; }
        public int ChangeDrawerNumber;
        public decimal ChangeDue { get; set; }
        public object ChargeTipPercentage { get; set; }
        public int ChargeTipSvcChgNum { get; set; }
        public decimal ChgTipTotal { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemId { get; set; }
        public int Count { get; set; }
        public decimal CurrencyAmount;
        public long CurrencyId { get; set; }
        public int DrawerNumber;
        public bool IsCashBalancingClass { get; set; }
        public long MealEmployeeID { get; set; }
        public int MealEmployeeObjectNumber { get; set; }
        public int ObjectNumber { get; set; }
        public decimal OriginallyTenderedAmount { get; set; }
        public global::Elmetor.Payment.PayableBase PaymentData { get; set; }
        public bool PromptForMissingPlaceholders { get; set; }
        public long ReasonID;
        public void SetChargeTipServiceDef(object p0, global::Elmetor.PosCore.DataStore.DataStoreClient p1) { }
        public long TillSessionID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMedia TmedDef { get; set; }
        public decimal Total { get; set; }
        public object VoidDetailLink { get; set; }
        public bool privilegeAuthorizion { get; set; }
    }

    public enum TenderMediaHoldType
    {
        AlwaysFire,
        HoldAndFire,
        None,
        OnHold,
    }

    public partial class TenderSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail; }
            set { base.DetailItem = value; }
        }
    }

    public enum TenderTypes
    {
        CREDIT,
        Cash,
        Check,
        Comp,
        Credit,
        Loan,
        Normal,
        PICKUP,
        Payment,
        Pickup,
        SERVICE_TOTAL,
        ServiceTotal,
        TMED_CASH,
    }

    public partial class TimeZoneInformation
    {
        public string DisplayName { get; set; }
        public static global::Elmetor.PosCore.DataStore.DbRecords.TimeZoneInformation FromIndex(object p0) { return default(global::Elmetor.PosCore.DataStore.DbRecords.TimeZoneInformation); }
        public static DateTime FromUniversalTime(int p0, DateTime p1) { return default(DateTime); }
    }

    public enum TipOption
    {
        AfterTotal,
        Amount,
        Percent,
        Percentage,
        TotalAmount,
    }

    public partial class TipTrackData
    {
        public decimal AbsTipTotal { get; set; }
        public bool TipEditRecord { get; set; }
        public decimal TipTotal { get; set; }
        public long TransEmplDbId { get; set; }
        public DateTime TransTime { get; set; }
        public long XferFromEmployeeId { get; set; }
    }

    public partial class TotalsRecoveryProcessor
    {
        public TotalsRecoveryProcessor(global::SimphonyUtilities.Settings.DatabaseSettings p0, global::Elmetor.PosCore.DataStore.DataStoreClient p1, global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS p2) { }
        public void ResyncTotals() { }
    }

    public enum TransactionalDataType
    {
        GMS,
        OPS,
    }

    public partial class TranslatableString
    {
        public TranslatableString(string p0) { }
    }

    public partial class UIData
    {
        public UIData(object p0, string p1) { }
        public UIData(string p0, string p1, string[] p2) { }
        public string TranslatedText { get; set; }
    }

    public partial class UnitTotal
    {
        public UnitTotal(string p0, decimal p1) { }
        public UnitTotal(global::Elmetor.PosCore.Text.ITranslatableString p0, long p1, decimal p2) { }
    }

    public static partial class ValidationPrinting
    {
        public static void Print(object p0, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem p1) { }
    }

    public partial class VoidDataBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID AuthorizingEmployeeId;
        public virtual int AuthorizingEmployeeObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbVoidReason VoidReason;
    }

    public partial class VoucherOutput
    {
    }

    public static partial class VoucherPrinting
    {
        public static void Print(object p0, object p1, bool p2, bool p3) { }
        public static void PrintToStrings(object p0, object p1, global::Elmetor.Payment.PaymentVoucherData p2, bool p3, int p4) { }
    }

    public enum VoucherStatus
    {
        NoPrinter,
        NotPrinted,
        Printed,
        PrintedFLO,
        PrintingFailed,
        ReceiptPrinted,
        Reprinted,
        ReprintedVoucher,
        VoucherNotYetPrinted,
        VoucherPrintCompleted,
        VoucherPrintInhibited,
        VoucherPrintNotRequested,
        VoucherPrintPending,
        VoucherPrintPendingSignature,
        VoucherPrintPendingSignatureHasPrinted,
        VoucherPrintRequested,
        VoucherPrinted,
    }

    public enum VoucherType
    {
        RetainerCopy,
        TenderVoucher,
    }

    public partial class WorkstationNotificationInfo
    {
        public List<object> CheckMenuItemAvailableReqList { get; set; }
        public List<object> NotificationTypes { get; set; }
    }

    public partial class WorkstationOption
    {
    }

    public partial class WriteCheck
    {
        public void Write(global::Elmetor.PosCore.Transaction.TransactionState p0, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck p1, object p2, bool p3, bool p4) { }
    }

    public partial class WsRevenueCenters : List<DbRevCtrTouchscreen>
    {
    }

    public partial class iCareLoyaltyModule
    {
    }

    public partial class iCareStoredValueModule
    {
    }
}
