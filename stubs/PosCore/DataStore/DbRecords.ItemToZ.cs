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
        public LanguageInfo(int langId, object name, object altTranslationFile, object localeString, object localeId, int flags)
        {
            LangId = langId;
            Name = Convert.ToString(name);
            AltTranslationFile = Convert.ToString(altTranslationFile);
            LocaleString = Convert.ToString(localeString);
            LocaleId = localeId == null ? 0 : Convert.ToInt32(localeId, System.Globalization.CultureInfo.InvariantCulture);
            Flags = flags;
        }

        public int LangId { get; private set; }
        public string Name { get; private set; }
        public string AltTranslationFile { get; private set; }
        public string LocaleString { get; private set; }
        public int LocaleId { get; private set; }
        public int Flags { get; private set; }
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
        /// <summary>Whether extension data of the name given holds SRM references (ToExtensibility names them after this type).</summary>
        public static bool EqualsExtensibilityAppName(object appName)
        {
            return string.Equals(Convert.ToString(appName), typeof(ListOfQuebecSRMReferences).Name, StringComparison.Ordinal);
        }

        public DateTime ExtTime { get; set; }
        public List<string> References { get; set; } = new List<string>();

        /// <summary>The references kept in an extension data detail (empty when it holds none).</summary>
        public static global::Elmetor.PosCore.DataStore.DbRecords.ListOfQuebecSRMReferences FromExtensibility(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem detail)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail ext = detail as global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail;
            ListOfQuebecSRMReferences refs = ext == null || string.IsNullOrEmpty(ext.StringData) ? null
                : Newtonsoft.Json.JsonConvert.DeserializeObject<ListOfQuebecSRMReferences>(ext.StringData);
            return refs ?? new ListOfQuebecSRMReferences();
        }

        /// <summary>The latest SRM references kept on a check (empty when it has none).</summary>
        private static ListOfQuebecSRMReferences Latest(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check)
        {
            ListOfQuebecSRMReferences latest = new ListOfQuebecSRMReferences();
            latest.ExtTime = DateTime.MinValue;
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail ext in check.Detail.GetReverseExtensibilityList())
            {
                if (EqualsExtensibilityAppName(ext.ExtensibilityAppName))
                {
                    ListOfQuebecSRMReferences refs = FromExtensibility(ext);
                    if (refs.ExtTime > latest.ExtTime)
                    {
                        latest = refs;
                    }
                }
            }
            return latest;
        }

        /// <summary>Adds to the check the SRM references of both checks (a merge of open checks), as one new record.</summary>
        public static void MergeSRMReferencesList(ref global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck fromCheck)
        {
            if (check == null || fromCheck == null)
            {
                return;
            }
            ListOfQuebecSRMReferences merged = Latest(check);
            foreach (string reference in Latest(fromCheck).References)
            {
                if (!merged.References.Contains(reference))
                {
                    merged.References.Add(reference);
                }
            }
            merged.ExtTime = DateTime.Now;
            check.AddNewExtensibilityData(null, merged.ToExtensibility());
        }
        /// <summary>The references as extension data to keep on the check.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail ToExtensibility()
        {
            global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail detail = new global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail();
            detail.ExtensibilityAppName = GetType().Name;
            detail.ExtensibilityDataName = GetType().Name;
            detail.StringData = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return detail;
        }
    }

    public enum LoadType
    {
        Net,
        Python,
        Sim,
    }

    /// <summary>How extension application content of each content type is loaded: the content type id is the load type's number.</summary>
    public static class ContentTypeManager
    {
        public static bool IsLoadType(int contentTypeId, LoadType loadType)
        {
            return Enum.IsDefined(typeof(LoadType), contentTypeId) && (LoadType)contentTypeId == loadType;
        }

        public static LoadType FindLoadType(int contentTypeId)
        {
            if (!Enum.IsDefined(typeof(LoadType), contentTypeId))
            {
                throw new ArgumentException("Unknown content type " + contentTypeId, "contentTypeId");
            }
            return (LoadType)contentTypeId;
        }
    }

    public partial class LookUpItemEventArgs
    {
        public bool AmountRequired { get; set; }
        public object AssumePaidInFull { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData Data { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData();
        public bool ReturnValid { get; set; }
    }

    /// <summary>A list of records to choose from: each entry's id, name, object number and the record itself.</summary>
    public partial class Lookup : List<LookupEntry>
    {
        public Lookup() { }

        public void Add(long id, string name, int objectNumber, object tag)
        {
            Add(new LookupEntry { Id = id, Name = name, ObjectNumber = objectNumber, Tag = tag });
        }
    }

    /// <summary>A list of records each of which may be made active (eligible); the active ones as option bits by object number.</summary>
    public partial class LookupEligible : List<LookupEntryEligible>
    {
        public LookupEligible() { }

        public void Add(long id, string name, int objectNumber, DbOrderDevice tag, bool active)
        {
            Add(new LookupEntryEligible { Id = id, Name = name, ObjectNumber = objectNumber, Tag = tag, Active = active });
        }

        /// <summary>'1' at each active entry's object number (counted from 1), '0' elsewhere.</summary>
        public string GetActiveBits()
        {
            int length = Count == 0 ? 0 : this.Max(e => e.ObjectNumber);
            char[] bits = new string('0', Math.Max(length, 0)).ToCharArray();
            foreach (LookupEntryEligible entry in this)
            {
                if (entry.Active && entry.ObjectNumber >= 1)
                {
                    bits[entry.ObjectNumber - 1] = '1';
                }
            }
            return new string(bits);
        }

        public void SetActiveBits(string bits)
        {
            foreach (LookupEntryEligible entry in this)
            {
                entry.Active = bits != null && entry.ObjectNumber >= 1 && entry.ObjectNumber <= bits.Length && bits[entry.ObjectNumber - 1] == '1';
            }
        }
    }

    public partial class LookupEntry
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public int ObjectNumber { get; set; }
        public object Tag { get; set; }
    }

    public partial class LookupEntryEligible : LookupEntry
    {
        public bool Active { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// How a script's keyboard macro is kept: a database macro by its number (MTYP_DB, run by index)
    /// or the keys the script loaded (MTYP_OLD once a key is in, run as those keys).
    /// </summary>
    public enum MacroTypeEnum
    {
        BY_INDEX,
        BY_SIM_KEYS,
        MTYP_DB = BY_INDEX,
        MTYP_NEW = 2,
        MTYP_OLD = BY_SIM_KEYS,
        NONE = 3,
    }

    public static partial class MemoryUsageTracker
    {
        /// <summary>Writes the memory in use (managed heap and the process's working set) to the console.</summary>
        public static void LogMemoryUsage()
        {
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Memory: managed {0} KB, working set {1} KB",
                GC.GetTotalMemory(false) / 1024, Environment.WorkingSet / 1024));
        }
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
        public string MainLevel { get; set; }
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
        public string SubLevel { get; set; }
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
        /// <summary>The data of a menu item already on the check: its records read back through the data store, its counts,
        /// totals, levels and itemizers taken from the detail.</summary>
        public MenuItemInstanceData(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem detail, global::Elmetor.PosCore.DataStore.DbRecords.DbPropertyDescriptor propertyDesc, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, int rvcId)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail mi = detail as global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;
            if (detail == null)
            {
                return;
            }
            Count = detail.SalesCount;
            Total = detail.Total;
            Return = detail.Return;
            Void = detail.LineNumVoid;
            if (mi == null)
            {
                return;
            }
            if (dataStore != null)
            {
                MiDefinition = dataStore.ReadMenuItemDefinitionByID(rvcId, mi.MenuItemDefID);
                MiMaster = MiDefinition != null ? dataStore.ReadMenuItemMasterByID(MiDefinition.MenuItemMasterID) : dataStore.ReadMenuItemMasterByNum(mi.MiObjNum);
                MiClass = MiDefinition != null ? dataStore.ReadMenuItemClassByNum(rvcId, MiDefinition.MenuItemClassObjNum) : null;
            }
            FamGrpID = mi.FamGrpObjNum;
            MajGrpID = mi.MajGrpObjNum;
            MainLevelIndex = mi.MainMenuLvlIndex;
            SubLevelIndex = mi.SubMenuLvlIndex;
            NluIndex = mi.NluIndex;
            SlsItmzrIndex = mi.SlsItmzrIndex;
            DiscItmzrIndex = mi.DscntItmzrIndex;
            SvcChgItmzrID = mi.SvcChgItmzrID;
            SvcChgItmzrIndex = mi.SvcChgItmzrIndex;
            ServiceChargeGrpNum = mi.ServiceChargeGrpNum;
            CustomLevels = mi.CustomLevels;
            ItemWeight = mi.ItemWeight;
            TareWeight = mi.TareWeight;
            WeighedItemsUnitPrice = mi.WeighedItemsUnitPrice;
            ComboMealSidePrepCost = mi.ComboMealSidePrepCost;
        }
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
        /// <summary>Takes the master record and its family and major groups.</summary>
        public void SetMenuItemMaster(global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemMaster master, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            MiMaster = master;
            if (master != null)
            {
                FamGrpID = master.FamGrpObjNum;
                MajGrpID = master.MajGrpObjNum;
            }
        }

        /// <summary>The item takes the void and return state of the item given (its parent).</summary>
        public void SetVoidAndReturnFlags(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parent)
        {
            if (parent == null)
            {
                return;
            }
            Void = parent.Void || parent.LineNumVoid;
            Return = parent.Return;
        }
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
        public List<global::Elmetor.PosCore.DataStore.DbRecords.SvcChgSortedDetail> Fees { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.SvcChgSortedDetail>();
        public bool FormatPrefixOnCondimentLine { get; set; }

        /// <summary>This line's condiment and side item lines, each followed by its own.</summary>
        public IEnumerable<global::Elmetor.PosCore.Checks.SortedDetailBase> GetFlattenedMenuItemList()
        {
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.MiSortedDetail sub in Condiments.Concat(ComboSides))
            {
                yield return sub;
                foreach (global::Elmetor.PosCore.Checks.SortedDetailBase item in sub.GetFlattenedMenuItemList())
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
        public MyLaborLogger(string name)
        {
            Name = name;
        }

        /// <summary>The name the labor log lines are written under.</summary>
        public string Name { get; private set; }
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
        /// <summary>Sends the data set (its XML when it is a data set, else its text) to the page printer at the address
        /// given: the lines go to the print job and are written to the CustomPage printer's file.</summary>
        public static bool SendPrintRequestToCustomPagePrinter(global::Elmetor.PosCore.Printing.PrintGeneric printer, object dataSet, string url)
        {
            if (printer == null || dataSet == null)
            {
                return false;
            }
            System.Data.DataSet data = dataSet as System.Data.DataSet;
            string text = data != null ? data.GetXml() : dataSet.ToString();
            printer.Add(url ?? string.Empty);
            printer.Add(text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            global::Elmetor.PosCore.Printing.PrintJob job;
            printer.Finish(out job);
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("CustomPage", job.PrintData.Lines);
            return true;
        }
    }

    /// <summary>Option bits kept as '1'/'0' text, options numbered from 1.</summary>
    public static partial class OptionBitUtils
    {
        public static bool CheckOptionBit(string bits, int option)
        {
            return bits != null && option >= 1 && option <= bits.Length && bits[option - 1] == '1';
        }

        public static void SetOptionBit(ref string bits, int option, bool value)
        {
            if (option < 1)
            {
                return;
            }
            char[] chars = (bits ?? string.Empty).PadRight(option, '0').ToCharArray();
            chars[option - 1] = value ? '1' : '0';
            bits = new string(chars);
        }

        public static void SetOptionBit(ref string bits, Enum option, bool value)
        {
            SetOptionBit(ref bits, Convert.ToInt32(option), value);
        }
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

    /// <summary>A paid in or paid out: the account or vendor, the amount and the invoice.</summary>
    public partial class PaidInPaidOutData
    {
        public PaidInPaidOutData() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmAccount Account;
        public decimal Amount;
        public Enum ChitNamePrintingId;
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem CmClass;
        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;
        public int DrawerNumber { get; set; }
        public object Employee { get; set; }
        public DateTime InvoiceDateLocal;
        public DateTime InvoiceDateUtc { get; set; }
        public string InvoiceDescription;
        public string InvoiceNumber;
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason;
        public global::Elmetor.PosCore.Text.ITranslatableString ReceptacleName { get; set; }
        public string Reference;
        public long SessionId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmVendor Vendor;
        public string VendorReference;
    }

    public static partial class PaidInPaidOutPrinting
    {
        /// <summary>Prints the paid in / paid out chit: receptacle, drawer and session, reference, invoice and amount.</summary>
        public static void Print(object checkSession, global::Elmetor.PosCore.DataStore.DbRecords.PaidInPaidOutData data)
        {
            if (data == null)
            {
                return;
            }
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            List<string> lines = new List<string>();
            lines.Add(data.ReceptacleName != null ? data.ReceptacleName.Translate() : string.Empty);
            lines.Add(data.SessionId.ToString(culture) + " " + data.DrawerNumber.ToString(culture));
            lines.Add(data.Reference ?? string.Empty);
            lines.Add(((data.InvoiceNumber ?? string.Empty) + " " + (data.InvoiceDescription ?? string.Empty) + " " + (data.VendorReference ?? string.Empty)).Trim());
            lines.Add(data.InvoiceDateLocal.ToString("d", culture));
            string format = "N" + data.CurrencyDecimalPlaces.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string amount = data.Amount.ToString(format, culture);
            lines.Add(data.CurrencyTrailingSymbol ? amount + (data.CurrencySymbol ?? string.Empty) : (data.CurrencySymbol ?? string.Empty) + amount);
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Chit", lines);
        }
    }

    /// <summary>The default rank of each party matcher factor (1 first), by the factor's name.</summary>
    public enum PartyMatcherDefaultRanks
    {
        FACTOR_ARRIVAL_TIME = 1,
        FACTOR_BLOW_QUOTE = 2,
        FACTOR_BLOW_RESERVATION = 3,
        FACTOR_CHECK_COUNT = 4,
        FACTOR_COVER_COUNT = 5,
        FACTOR_EFFICIENCY = 6,
        FACTOR_GREETED_BONUS = 7,
        FACTOR_LAST_ASSIGNMENT = 8,
        FACTOR_RESERVATION_BONUS = 9,
        FACTOR_TABLE_DIRTY = 10,
        FACTOR_TABLE_PAID = 11,
        FACTOR_VIP_ARRIVAL_TIME = 12,
        FACTOR_VIP_BONUS = 13,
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
        private readonly int mDecimals;

        public PmsBase(int decimals)
        {
            mDecimals = decimals;
        }

        /// <summary>Sends an inquiry to the PMS interface host. As with the PMS link stand-in, the local host records the
        /// message (the inquiry data as key=value pairs) in pms.txt in the output folder; the hotel system answers with the
        /// guest it holds for the reference number (AccountId), after the inquiry's command letter and a space: the
        /// reference and the guest's name, 16 characters a row. A reference it holds no guest for finds no room.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.PmsBase.PmsResult PmsInquire(ref string response, bool offlinePosting, object pmsData, object pmsInterface)
        {
            IDictionary data = pmsData as IDictionary;
            IDictionary link = pmsInterface as IDictionary;
            if (data == null || link == null)
            {
                return PmsResult.BadCommunication;
            }
            List<string> pairs = new List<string>();
            foreach (DictionaryEntry entry in data)
            {
                pairs.Add(entry.Key + "=" + entry.Value);
            }
            string request = string.Join("|", pairs);
            global::SimphonyUtilities.OutputFolder.Append("pms.txt", string.Format("{0:yyyy-MM-dd HH:mm:ss} inquire{1}: {2}{3}",
                DateTime.Now, offlinePosting ? " (offline)" : string.Empty, request, Environment.NewLine));
            if (offlinePosting)
            {
                response = request;
                return PmsResult.OfflinePosting;
            }
            global::Elmetor.PMS.PmsBase.HotelGuest guest = global::Elmetor.PMS.PmsBase.HotelHost.Guest(Convert.ToString(data["AccountId"]));
            if (guest == null)
            {
                response = string.Empty;
                return PmsResult.NoRoomFound;
            }
            response = "I " + guest.Reference.PadRight(16) + guest.Name;
            return PmsResult.Success;
        }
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

    /// <summary>A payment that posts its share of the check to the hotel system (the tender event of a room charge).</summary>
    public interface IPmsPayment
    {
        decimal Total { get; }
        decimal ChargeTipTotal { get; }
        global::Elmetor.PosCore.DataStore.DbRecords.PmsTotals PmsTotals { get; }
    }

    /// <summary>
    /// Splits what a check has not yet posted to the hotel system by the share of the amount due that one payment covers.
    /// </summary>
    public partial class PmsProration
    {
        private readonly GuestCheck mCheck;
        private readonly DbTaxParameters mTaxParameters;
        private readonly int mDecimalPlaces;

        public PmsProration(GuestCheck check, DbTaxParameters taxParameters, int decimalPlaces)
        {
            mCheck = check;
            mTaxParameters = taxParameters;
            mDecimalPlaces = decimalPlaces;
        }

        /// <summary>The payment's share of the check's totals less those already posted; its charged tip is its own.</summary>
        public void Prorate(IPmsPayment payment, PmsTotals posted, BaseTotals totals)
        {
            Prorate(payment.PmsTotals, payment.Total, payment.ChargeTipTotal, posted, totals);
        }

        public void Prorate(PmsTotals share, decimal tenderedAmount, decimal chargeTipAmount, decimal previousChargedTip, BaseTotals totals)
        {
            Prorate(share, tenderedAmount, chargeTipAmount, (PmsTotals)null, totals);
        }

        public void ProrateStandardInterface(PmsTotals share, decimal tenderedAmount, decimal chargeTipAmount, decimal previousChargedTip, BaseTotals totals)
        {
            Prorate(share, tenderedAmount, chargeTipAmount, (PmsTotals)null, totals);
        }

        private void Prorate(PmsTotals share, decimal tenderedAmount, decimal chargeTipAmount, PmsTotals posted, BaseTotals totals)
        {
            PmsTotals open = new PmsTotals();
            open.GetCurrent(mCheck, mTaxParameters);
            open.SubtractForFinalPayment(posted);
            decimal due = mCheck == null ? 0m : mCheck.TotalDue;
            decimal ratio = due == 0m ? 1m : Math.Min(1m, tenderedAmount / due);
            share.Sales.Clear();
            share.Discounts.Clear();
            share.Taxes.Clear();
            Scale(open.Sales, share.Sales, ratio);
            Scale(open.Discounts, share.Discounts, ratio);
            Scale(open.Taxes, share.Taxes, ratio);
            share.Discount = Math.Round(open.Discount * ratio, mDecimalPlaces);
            share.ServiceCharge = Math.Round(open.ServiceCharge * ratio, mDecimalPlaces);
            share.AutoServiceCharge = Math.Round(open.AutoServiceCharge * ratio, mDecimalPlaces);
            share.CoverCount = (int)Math.Round(open.CoverCount * ratio);
            share.ChargedTip = chargeTipAmount;
        }

        private void Scale(ItemizerTotals from, ItemizerTotals to, decimal ratio)
        {
            foreach (KeyValuePair<int, decimal> pair in from)
            {
                to[pair.Key] = Math.Round(pair.Value * ratio, mDecimalPlaces);
            }
        }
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

    public static class PrepTimeConstants
    {
        public const int SecondsPerMinute = 60;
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

    /// <summary>
    /// What a stored value module hands Ops about an item: its type and number, the amount (and its text in the
    /// local currency), and the result Ops gives back (0 success, negative failures).
    /// </summary>
    public partial class StoredValueItemData
    {
        public string ItemType { get; set; }
        public int ItemNumber { get; set; }
        public decimal Amount { get; set; }
        public string LocalizedAmount { get; set; }
        public int ResultCode { get; set; }
    }

    public partial class ProcessPickupItemEventArgs
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData Data { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData();
    }

    /// <summary>
    /// The production statuses of an order, in the order it goes through them. Up to ready they are 10 or below (an
    /// order past ready is cancelled as a delivery order); past ready they go in tens as the order status names number
    /// them (in delivery 30, collected 40, delivered 50: no change of order type from there), 70 left to an order on hold,
    /// checked in at 110 (its courier is available again).
    /// </summary>
    public enum ProductionEvent
    {
        None = 0,
        OrderPlaced = 1,
        OrderConfirmed = 2,
        Fired = 3,
        OrderInKitchen = 4,
        ORDER_PREPARED = 5,
        OrderReady = 10,
        DeliveryEmployeeAssigned = 20,
        Dispatched = 30,
        OnRouteToDelivery = 40,
        OrderFilledAndNotPaid = 50,
        OrderFilledAndPaidAndNotCheckedIn = 60,
        OrderOnRouteToOffice = 80,
        OrderFilledAndPaidAndCheckedIn = 110,
        OrderDeliveryFailure = 120,
        OrderComplete = 130,
        OrderCanceled = 140,
        ORDER_CANCELLED = 140,
        ORDER_VOIDED = 150,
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

        /// <summary>The order came back not handed over, or handed over and not paid (the statuses a delivery failure reason is asked for).</summary>
        public static bool NotFullyDelivered(this ProductionEvent status)
        {
            return status == ProductionEvent.OrderFilledAndNotPaid || status == ProductionEvent.OrderDeliveryFailure;
        }
    }

    /// <summary>A change of an order's production status (taken at the time it is made).</summary>
    public partial class ProductionStatus : global::Elmetor.PosCore.DataStore.DbRecords.StatusEvent
    {
        /// <summary>For reading a status sent as XML.</summary>
        public ProductionStatus() { }

        public ProductionStatus(global::Elmetor.PosCore.DataStore.DbRecords.ProductionEvent productionEvent)
        {
            Event = productionEvent;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.ProductionEvent Event { get; set; }
        public string CheckGuid { get; set; }
        public long EmployeeId { get; set; }
    }

    public partial class QuebecSRM
    {
        /// <summary>The results of the last print sent to the sales recording module.</summary>
        public static global::Elmetor.PosCore.DataStore.DbRecords.SRM_Print_Results ACTUAL_SRM_DATA { get; set; }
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
        public List<global::Elmetor.PosCore.Common.PosCoreResult> mErrorList { get; set; } = new List<global::Elmetor.PosCore.Common.PosCoreResult>();
        public List<global::Elmetor.TotalsPosting.CGwCheckSummary> mUniqueWsChecks { get; set; } = new List<global::Elmetor.TotalsPosting.CGwCheckSummary>();
    }

    /// <summary>The option bits of a reason descriptor.</summary>
    public static class ReasonOptions
    {
        public const int PROMPT_FOR_RSN_ON_POST = 1;
        public const int PreviousRound = 2;
        public const int RefundReason = 3;
        public const int WasteReason = 4;
    }

    /// <summary>
    /// The reports this workstation knows (by number) and the map of report numbers to their Oracle numbers. The
    /// reports are the report definitions of the configuration (DbReportDefinition), read when first asked for.
    /// </summary>
    public static partial class ReportingCommon
    {
        private static Dictionary<int, object> sReportDictionary;

        public static Dictionary<int, object> ReportDictionary
        {
            get
            {
                if (sReportDictionary == null && DataStoreClient.Current != null)
                {
                    sReportDictionary = new Dictionary<int, object>();
                    foreach (DbReportDefinition report in DataStoreClient.Current.Table<DbReportDefinition>())
                    {
                        sReportDictionary[report.ReportNumber] = report;
                    }
                }
                return sReportDictionary ?? new Dictionary<int, object>();
            }
            set
            {
                sReportDictionary = value;
            }
        }
        public static Dictionary<int, int> SqlOracleReportMapDictionary { get; set; } = new Dictionary<int, int>();
    }

    /// <summary>
    /// A report the workstation runs by number: its name and its definition, which the local report handler
    /// reads (items separated by ';' or a new line, each "label=figure" or "By=Employee").
    /// </summary>
    public partial class DbReportDefinition
    {
        public int ReportNumber { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
    }

    public enum RolePrivilegeTypes
    {
        POS,
    }

    public partial class RvcOrderType
    {
        public RvcOrderType() { }
        public bool AutoComboRecognition { get; set; }
        public bool IsActive { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID OrdTypeID { get; set; }
        public int OrdTypeIndex { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbOrderMethod OrderMethod { get; set; }
        public bool OrderMethodActive { get; set; }
        public int OrderMethodObjectNumber { get; set; }
    }

    /// <summary>The stored value card interfaces: the card type a detail line carries (0: none).</summary>
    public static class SCinterfaces
    {
        public static class StoredValueCardType
        {
            public const int None = 0;
        }
    }

    public partial class SRM_Print_Results
    {
        // The printed fields in the order the constructor takes them: the document state first, the server's
        // name at 4, the table at 5, the payment mode at 6, then the signed amounts (subtotal, two taxes, total
        // and, when given, a fifteenth amount).
        private const int ServerNameIndex = 4;
        private const int FirstTaxIndex = 11;
        private const int SecondTaxIndex = 12;
        private readonly string[] mFields = new string[15];

        public SRM_Print_Results() { }

        public SRM_Print_Results(string etatDoc, string f1, string f2, string f3, string serverName, string tableNumber, string paymentMode, string f7, string f8, string f9, string subtotal, string tax1, string tax2, string total)
            : this(etatDoc, f1, f2, f3, serverName, tableNumber, paymentMode, f7, f8, f9, subtotal, tax1, tax2, total, null)
        {
        }

        public SRM_Print_Results(string etatDoc, string f1, string f2, string f3, string serverName, string tableNumber, string paymentMode, string f7, string f8, string f9, string subtotal, string tax1, string tax2, string total, string amount)
        {
            string[] fields = { etatDoc, f1, f2, f3, serverName, tableNumber, paymentMode, f7, f8, f9, subtotal, tax1, tax2, total, amount };
            Array.Copy(fields, mFields, fields.Length);
        }

        /// <summary>Adds to errors one entry per field that differs from the expected print (field number, expected, printed);
        /// the server's name and the taxes are skipped when told to, and a field the expected print leaves out is not compared.</summary>
        public void Compare(global::Elmetor.PosCore.DataStore.DbRecords.SRM_Print_Results expected, List<string> errors, long ignoreServerName, long ignoreTaxes)
        {
            for (int i = 0; i < mFields.Length; i++)
            {
                if (expected.mFields[i] == null
                    || (i == ServerNameIndex && ignoreServerName != 0)
                    || ((i == FirstTaxIndex || i == SecondTaxIndex) && ignoreTaxes != 0))
                {
                    continue;
                }
                if (!string.Equals(expected.mFields[i], mFields[i] ?? string.Empty, StringComparison.Ordinal))
                {
                    errors.Add(string.Format("{0}: {1} / {2}", i + 1, expected.mFields[i], mFields[i]));
                }
            }
        }

        public string EtatDoc
        {
            get { return mFields[0]; }
            set { mFields[0] = value; }
        }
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
        /// <summary>The lookup type of condiment screens (DbScreenLookup.LOOKUP_CONDIMENT).</summary>
        Condiment = 1,
    }

    public partial class SortAndConsolidateParameters
    {
        public SortAndConsolidateParameters() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.SortConsolidationParameters Consolidation { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SortConsolidationParameters();
        public global::Elmetor.PosCore.DataStore.DbRecords.SortMaskingParameters Masking { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SortMaskingParameters();
        /// <summary>Sets the parameters for the check detail display: seat and course views as the revenue center's format
        /// sets them, and which lines to sort.</summary>
        public void SetForDisplay(global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter rvcParameter, bool previousRoundsOnly, bool refillableItemsOnly)
        {
            if (rvcParameter != null && rvcParameter.Format != null)
            {
                ViewBySeat = rvcParameter.Format.DetailViewBySeat;
                ViewByCourse = rvcParameter.Format.DetailViewByCourse;
            }
            Sorting.SortPreviousRoundsOnly = previousRoundsOnly;
            Sorting.SortRefillableItemsOnly = refillableItemsOnly;
        }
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
        public global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseType Type { get; set; }
    }

    public enum StartOfDayResponseType
    {
        Success,
        AlreadyPerformed,
        FutureDatePointer,
        GeneralError,
    }

    public partial class StateDoesntExistException : Exception
    {
        public StateDoesntExistException(string message) : base(message) { }
    }

    /// <summary>A status event posted to the enterprise: where and when it happened, and its data.</summary>
    [System.Xml.Serialization.XmlInclude(typeof(global::Elmetor.PosCore.DataStore.DbRecords.ProductionStatus))]
    public partial class StatusEvent
    {
        public StatusEvent()
        {
            UtcTimeStamp = DateTime.UtcNow;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public object StatusEventObject { get; set; }
        public DateTime UtcTimeStamp { get; set; }
    }

    public static partial class StopwatchExtensions
    {
        /// <summary>Runs the activity and logs how long it took.</summary>
        public static void TimeThisActivity(Delegate activity)
        {
            if (activity == null)
            {
                return;
            }
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            activity.DynamicInvoke();
            ApplicationProfilerLogger.Log("Activity", activity.Method.Name, watch.Elapsed);
        }
    }

    public partial class SummaryLaborDetails
    {
        public decimal overtimeHours { get; set; }
        public decimal regularHours { get; set; }
    }

    /// <summary>The labor detail lines of an employee's summary.</summary>
    public partial class SummaryLaborDetailsCollection : List<global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborDetails>
    {
    }

    /// <summary>The time clock privileges of an employee ('1'/'0' text, one a privilege, in the order of MyLaborPrivileges).</summary>
    public partial class TimeclockPrivileges
    {
        public string Bits { get; set; } = string.Empty;

        public bool Check(Enum privilege)
        {
            int index = Convert.ToInt32(privilege);
            return index >= 0 && index < Bits.Length && Bits[index] == '1';
        }
    }

    public partial class SummaryLaborInfo
    {
        public SummaryLaborInfo() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborDetailsCollection details { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborDetailsCollection();
    }

    public partial class SvcChgSortedDetail : global::Elmetor.PosCore.Checks.SortedDetailBase
    {
        public new global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail DetailItem
        {
            get { return base.DetailItem as global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail; }
            set { base.DetailItem = value; }
        }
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
        /// <summary>The table's custom states; a table none were set on has none (an empty list).</summary>
        public global::Elmetor.TotalsPosting.CGwCustomState[] CustomStates { get; set; } = new global::Elmetor.TotalsPosting.CGwCustomState[0];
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
        /// <summary>The table is merged with another (its merged-with table is set).</summary>
        public bool Merged { get { return MergedWithDiningTableID != 0; } }
        public int MergedByEmployeeID { get; set; }
        public int MergedByWorkstationID { get; set; }
        public int MergedWithDiningTableID { get; set; }
        public int MinimumCovers { get; set; }
        public string ParentName { get; set; }
        public string Progress { get; set; }
        public int RvcID { get; set; }
        public long SeatingModeEmployeeID { get; set; }
        public int SectionColor { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID SectionID { get; set; }
        public string State { get; set; }
        public int StatusDefIndex { get; set; }
        public int StatusDefSetNumber { get; set; }
        public string TableName { get; set; }
        public int TableNumber { get; set; }
        public int TargetTurnTime { get; set; }
        public bool TemporaryEmployee { get; set; }
        public int AlertColor { get; set; }
    }

    public partial class TabletPayConfig
    {
        public TabletPayConfig() { }
        public bool DemoPayEnabled { get; set; }
        /// <summary>Takes the options from the command's arguments, written as JSON with this object's property names
        /// (PayTypes as consumer tender media); no text leaves the defaults.</summary>
        public void FromString(string arguments)
        {
            if (string.IsNullOrWhiteSpace(arguments))
            {
                return;
            }
            Newtonsoft.Json.JsonConvert.PopulateObject(arguments, this);
            if (PayTypes != null)
            {
                PayTypes = PayTypes.Select(p => p is Newtonsoft.Json.Linq.JToken ? (object)((Newtonsoft.Json.Linq.JToken)p).ToObject<ConsumerTenderMedia>() : p).ToList();
            }
        }
        public List<object> PayTypes { get; set; } = new List<object>();
        public List<int> ShareCount { get; set; } = new List<int>();
        public bool ShareEnabled { get; set; }
        public bool TipEnabled { get; set; }
        public uint TipPercent { get; set; }
    }

    public static partial class TaxCalc
    {
        /// <summary>
        /// The tax of the amount at the rate given: added on top for an add-on rate, the part of the amount that is
        /// tax for an inclusive rate; rounded to the currency's decimal places.
        /// </summary>
        public static decimal TaxAlg(decimal amount, global::Elmetor.PosCore.DataStore.DbRecords.TaxRateDef rate, global::Elmetor.PosCore.DataStore.DbRecords.DbTaxParameters taxParameters, int decimalPlaces)
        {
            if (rate == null)
            {
                return 0m;
            }
            decimal percent = rate.Percentage / 100m;
            decimal tax = rate.IsInclusiveTax && percent != -1m
                ? amount - amount / (1m + percent)
                : amount * percent;
            return Math.Round(tax, Math.Max(decimalPlaces, 0), MidpointRounding.AwayFromZero);
        }
    }

    public partial class TaxRateDef
    {
        public bool IsAddOn { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public decimal Percentage { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.ETaxType TaxType { get; set; }
    }

    public partial class TaxRates : Bits
    {
    }

    public static partial class TeamListPrinting
    {
        /// <summary>Prints the team list: each result line, then the names of that entry's employees.</summary>
        public static void Print(object printInfo, List<string> results, List<System.Collections.IList> employeeNames)
        {
            List<string> lines = new List<string>();
            for (int i = 0; results != null && i < results.Count; i++)
            {
                lines.Add(results[i]);
                if (employeeNames != null && i < employeeNames.Count && employeeNames[i] != null)
                {
                    foreach (object name in employeeNames[i])
                    {
                        lines.Add("  " + Convert.ToString(name));
                    }
                }
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Chit", lines);
        }
    }

    public partial class TeamMemberData
    {
        public TeamMemberData() { }
        public bool DontNotify { get; set; }
        public long HierStrucID { get; set; }
        public bool IsAddTeamMember { get; set; }
        public bool IsDeleteTeamMember { get; set; }
        public int MaxCharsTeamName { get; set; }
        public int ObjectNumber { get; set; }
        public int ReturnCode { get; set; }
        public List<long> TeamMemberList { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public object TeamMemberTipPercentage { get; set; }
        public string TeamName { get; set; }
        public int TeamNumber { get; set; }
        public int WorkstationID { get; set; }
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
        public decimal? ChargeTipPercentage { get; set; }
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
        public int ReasonID;
        /// <summary>The service charge the charged tip posts to (read by its number).</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServiceCharge ChargeTipServiceDef { get; set; }

        /// <summary>Sets the charged tip's service charge: its number, and its definition read from the configuration.</summary>
        public void SetChargeTipServiceDef(object serviceChargeNumber, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore)
        {
            ChargeTipSvcChgNum = Convert.ToInt32(serviceChargeNumber ?? 0, System.Globalization.CultureInfo.InvariantCulture);
            ChargeTipServiceDef = dataStore != null && ChargeTipSvcChgNum > 0 ? dataStore.ReadServiceChargeByNum(ChargeTipSvcChgNum) : null;
        }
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

    /// <summary>
    /// The types of tender media. The code names some types twice (a normal tender is a payment; the
    /// upper-case names are the same types as their mixed-case ones).
    /// </summary>
    public enum TenderTypes
    {
        Payment,
        Normal = Payment,
        ServiceTotal,
        SERVICE_TOTAL = ServiceTotal,
        Pickup,
        PICKUP = Pickup,
        Loan,
        Cash,
        TMED_CASH = Cash,
        Check,
        Comp,
        Credit,
        CREDIT = Credit,
    }

    public partial class TimeZoneInformation
    {
        public string DisplayName { get; set; }
        // The configuration holds no time zone table, so every time zone index stands for the workstation's own zone.
        public static global::Elmetor.PosCore.DataStore.DbRecords.TimeZoneInformation FromIndex(object timeZoneIndex)
        {
            return new TimeZoneInformation { DisplayName = TimeZoneInfo.Local.DisplayName };
        }

        /// <summary>The local time in the zone of the index given (see FromIndex) for the universal time given.</summary>
        public static DateTime FromUniversalTime(int timeZoneIndex, DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZoneInfo.Local);
        }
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
        public TotalsRecoveryProcessor(global::SimphonyUtilities.Settings.DatabaseSettings databaseSettings, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS client)
        {
            DataStore = dataStore;
            Client = client;
        }

        public global::Elmetor.PosCore.DataStore.DataStoreClient DataStore { get; private set; }
        public global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS Client { get; private set; }

        // No-op here: the totals posted are kept in one place only (the check and posting service stand-in), so there is no second copy to bring in line.
        public void ResyncTotals() { }
    }

    public enum TransactionalDataType
    {
        GMS,
        OPS,
    }

    public partial class TranslatableString
    {
        public TranslatableString(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString() { return Text ?? string.Empty; }
    }

    public partial class UIData
    {
        /// <summary>A control of a dialog and its text (here the text is already translated).</summary>
        public UIData(object control, string text)
        {
            Control = control;
            TranslatedText = text;
        }

        /// <summary>A named control whose text is a format filled with the arguments given.</summary>
        public UIData(string name, string format, string[] args)
        {
            Control = name;
            TranslatedText = args == null || args.Length == 0 || format == null ? format : string.Format(format, args);
        }

        public object Control { get; set; }
        public string TranslatedText { get; set; }
    }

    /// <summary>A line of a count sheet group: a denomination with its count and total, or a reference with its amount.</summary>
    public partial class UnitTotal
    {
        public UnitTotal(string reference, decimal amount)
        {
            Reference = reference;
            Total = amount;
        }

        public UnitTotal(global::Elmetor.PosCore.Text.ITranslatableString denomination, long count, decimal total)
        {
            Denomination = denomination;
            Count = count;
            Total = total;
        }

        public global::Elmetor.PosCore.Text.ITranslatableString Denomination { get; set; }
        public string Reference { get; set; }
        public long Count { get; set; }
        public decimal Total { get; set; }
    }

    public static partial class ValidationPrinting
    {
        /// <summary>Prints a validation chit: for the detail item given, its name and total; without one, the check's number and total due.</summary>
        public static void Print(object checkSession, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem detail)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            List<string> lines = new List<string>();
            if (detail != null)
            {
                lines.Add(Convert.ToString(detail.Name) + " " + detail.Total.ToString("0.00", culture));
            }
            else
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
                lines.Add(defs.Check.CheckNumber.ToString(culture) + " " + defs.Check.TotalDue.ToString("0.00", culture));
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Validation", lines);
        }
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
        /// <summary>Prints the card voucher's lines (see PrintToStrings) on the voucher printer.</summary>
        public static void Print(object checkSession, object voucherData, bool printTipLine, bool reprint)
        {
            List<string> lines = PrintToStrings(checkSession, "Voucher", voucherData as global::Elmetor.Payment.PaymentVoucherData, printTipLine, 0);
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Voucher", lines);
        }
        /// <summary>The lines of a card voucher: its type, the tender, the card, the authorization and the amount.</summary>
        public static List<string> PrintToStrings(object printInfo, object voucherType, global::Elmetor.Payment.PaymentVoucherData data, bool authAndPay, int langId)
        {
            List<string> lines = new List<string>();
            lines.Add(Convert.ToString(voucherType));
            if (data == null)
            {
                return lines;
            }
            lines.Add(data.TenderMediaName ?? string.Empty);
            lines.Add(((data.CardName ?? string.Empty) + " " + (data.MaskedCardNumber ?? string.Empty)).Trim());
            if (!string.IsNullOrEmpty(data.CustomerFirstName))
            {
                lines.Add(data.CustomerFirstName);
            }
            lines.Add(string.Empty);
            lines.Add(data.AuthAmount.ToString("0.00", System.Globalization.CultureInfo.CurrentCulture));
            if (!string.IsNullOrEmpty(data.AuthCode))
            {
                lines.Add(data.AuthCode);
            }
            return lines;
        }
    }

    // Names that src sets under one name and reads under another are aliases of one value: a new
    // payment's status (0) is the request to print (Payment inhibits it when the tender prints no
    // voucher); the voucher print prints only a not-yet-printed or signature-pending voucher, so the
    // reprints (Payment's and CreditVoucherReprint's) ask for printing; the print leaves it printed
    // (completed), signature-pending printed (receipt printed, unsigned) or, with no voucher printer,
    // not requested (no printer), the names credit final reads.
    public enum VoucherStatus
    {
        NotPrinted,
        VoucherNotYetPrinted = NotPrinted,
        VoucherPrintRequested = NotPrinted,
        ReprintedVoucher = NotPrinted,
        Printed,
        VoucherPrinted = Printed,
        VoucherPrintCompleted = Printed,
        NoPrinter,
        VoucherPrintNotRequested = NoPrinter,
        ReceiptPrinted,
        VoucherPrintPendingSignatureHasPrinted = ReceiptPrinted,
        PrintedFLO,
        PrintingFailed,
        Reprinted,
        VoucherPrintInhibited,
        VoucherPrintPending,
        VoucherPrintPendingSignature,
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
        /// <summary>Writes the check to the check and posting service (kept there, so it can be picked up again).</summary>
        public static global::Elmetor.PosCore.Common.PosCoreResult Write(global::Elmetor.PosCore.Transaction.TransactionState state, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check, object offlineInfo, bool fromTrainingMenu, bool closing)
        {
            if (check == null)
            {
                return global::Elmetor.PosCore.Common.PosCoreResult.Failed;
            }
            return global::Elmetor.PosCore.Posting.PostTotals.WriteCheck(check);
        }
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
