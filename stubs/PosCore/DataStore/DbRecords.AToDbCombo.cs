// Stand-in for the data store records: the configuration and check records Ops reads and writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class AbbreviatedCheckItemDescriptors
    {
        public AbbreviatedCheckItemDescriptors() { }
        private readonly List<Tuple<int, string, decimal, int>> mItems = new List<Tuple<int, string, decimal, int>>();

        /// <summary>Keeps a menu item line for the payment processor: its count, name, total and object number.</summary>
        public void AddCheckItems(object count, object name, object total, object objectNumber)
        {
            System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
            mItems.Add(Tuple.Create(Convert.ToInt32(count ?? 0, invariant), Convert.ToString(name, invariant), Convert.ToDecimal(total ?? 0m, invariant), Convert.ToInt32(objectNumber ?? 0, invariant)));
        }

        /// <summary>The lines kept: count, name, total, object number.</summary>
        public List<Tuple<int, string, decimal, int>> Items
        {
            get { return mItems; }
        }
    }

    public partial class AccountLookupDetails
    {
        public global::Elmetor.PosCore.Common.Classes.SafeByteArray AccountNumber { get; set; }
        public string GuestName { get; set; }
        public int PhoneNumber { get; set; }
        public string PostalCode { get; set; }
    }

    public enum AccountNumberContent
    {
        AlphaString,
        GuestName,
        NumberString,
        PhoneNumber,
    }

    public enum ActionConstants
    {
        BarcodeSaved,
    }

    /// <summary>Tells the workstations that a KDS controller's backup became (or stopped being) the active one.</summary>
    public partial class ActiveKdsControllerChangedEvent
    {
        public ActiveKdsControllerChangedEvent(object requestingWorkstationId, long kdsControllerId, bool backupIsActive, bool autoActivated, bool notify)
        {
            RequestingWorkstationId = requestingWorkstationId;
            KdsControllerId = kdsControllerId;
            BackupIsActive = backupIsActive;
            AutoActivated = autoActivated;
            Notify = notify;
        }

        public object RequestingWorkstationId { get; set; }
        public long KdsControllerId { get; set; }
        public bool BackupIsActive { get; set; }
        public bool AutoActivated { get; set; }
        public bool Notify { get; set; }
    }

    public partial class ActiveKdsThemeData
    {
        public ActiveKdsThemeData() { }
        public long HierStrucID { get; set; }
        public long KdsThemeID { get; set; }
        public long KdsThemePeriodID { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }

    /// <summary>A log of activity entries kept in memory (the UI log: what the user did on the screens).</summary>
    public partial class ActivityLog
    {
        private readonly List<string> mEntries = new List<string>();

        public static ActivityLog UILog { get; } = new ActivityLog();

        public void Add(string text)
        {
            lock (mEntries)
            {
                mEntries.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
            }
        }

        public void Reset()
        {
            lock (mEntries)
            {
                mEntries.Clear();
            }
        }

        public string FormatAsText()
        {
            lock (mEntries)
            {
                return string.Join(Environment.NewLine, mEntries);
            }
        }
    }

    public enum AmountLocationType
    {
        RegisterBanks,
    }

    /// <summary>A timed event: started when made, ended (and its elapsed time logged) when disposed.</summary>
    public partial class ApplicationProfilerEvent : IDisposable
    {
        private readonly string mCategory;
        private readonly string mName;
        private readonly bool mDisabled;
        private readonly System.Diagnostics.Stopwatch mWatch = System.Diagnostics.Stopwatch.StartNew();
        private bool mEnded;

        public ApplicationProfilerEvent(string category, string name)
            : this(category, name, false)
        {
        }

        public ApplicationProfilerEvent(string category, string name, bool disableLogging)
        {
            mCategory = category;
            mName = name;
            mDisabled = disableLogging;
        }

        public void Dispose()
        {
            if (mEnded)
            {
                return;
            }
            mEnded = true;
            mWatch.Stop();
            if (!mDisabled)
            {
                ApplicationProfilerLogger.Log(mCategory, mName, mWatch.Elapsed);
            }
        }
    }

    /// <summary>Writes the elapsed times of timed events to the profiler log file (when timer logging is on).</summary>
    public static partial class ApplicationProfilerLogger
    {
        private static readonly object sLock = new object();

        public static bool TimerLoggingEnabled { get; set; }

        public static string LogFile { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OpsProfiler.log");

        public static void Log(string category, string name, TimeSpan elapsed)
        {
            if (!TimerLoggingEnabled)
            {
                return;
            }
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + category + (name == null ? string.Empty : " " + name) + " " + elapsed.TotalMilliseconds.ToString("0.0") + " ms";
            lock (sLock)
            {
                System.IO.File.AppendAllText(LogFile, line + Environment.NewLine);
            }
        }

        /// <summary>The profiler log files there are to inspect.</summary>
        public static List<string> GetFilesForInspection()
        {
            List<string> files = new List<string>();
            if (System.IO.File.Exists(LogFile))
            {
                files.Add(LogFile);
            }
            return files;
        }
    }

    public enum ApplicationTextAppKey
    {
        OPSPRIMARY,
        OPSSECONDARY,
    }

    public enum ArgKeys
    {
        DrawerNumber,
        ReceptacleDetail,
        ReceptacleName,
        StartAmnt,
    }

    public partial class Arguments
    {
        private readonly List<KeyValuePair<object, object>> mValues = new List<KeyValuePair<object, object>>();

        public Arguments() { }

        /// <summary>Keeps a named value, in the order given.</summary>
        public void Add(object key, object value) { mValues.Add(new KeyValuePair<object, object>(key, value)); }

        public List<KeyValuePair<object, object>> Values
        {
            get { return mValues; }
        }
    }

    public enum AssemblyModuleType
    {
        Loyalty,
        LoyaltyDriver,
        StoredValue,
        StoredValueDriver,
    }

    public partial class AutoFireOfflineInfo
    {
        public AutoFireOfflineInfo(bool online)
        {
            Online = online;
        }

        /// <summary>Whether the workstation was online when the auto fire posting was made.</summary>
        public bool Online { get; private set; }
    }

    /// <summary>A menu level the revenue center selects by itself during its period of the day.</summary>
    public partial class AutoMenuLevel
    {
        public bool IsEnabled { get; set; }
        public int MainLevelIndex { get; set; }
        public int SubLevelIndex { get; set; }

        /// <summary>Start of the period (time of day).</summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>End of the period (time of day); an end not after the start runs past midnight, an equal one all day.</summary>
        public TimeSpan EndTime { get; set; }

        public bool PeriodValid(DateTime now)
        {
            TimeSpan time = now.TimeOfDay;
            if (StartTime == EndTime)
            {
                return true;
            }
            if (StartTime < EndTime)
            {
                return time >= StartTime && time < EndTime;
            }
            return time >= StartTime || time < EndTime;
        }
    }

    /// <summary>The Bluetooth printers paired here: each printer's address and pin ("address,pin").</summary>
    public static partial class BTHelper
    {
        private static readonly Dictionary<long, string> sPaired = new Dictionary<long, string>();

        public static void Add(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID printerId, string addressAndPin)
        {
            lock (sPaired)
            {
                sPaired[printerId.Value] = addressAndPin;
            }
        }

        /// <summary>The columns a report takes on the printer: the printer's configured column count when it has one, else the given number.</summary>
        public static int GetBluetoothNumberOfColumns(global::Elmetor.PosCore.DataStore.DbRecords.DbPrinter printer, int columns)
        {
            return printer != null && printer.Columns > 0 ? printer.Columns : columns;
        }
    }

    /// <summary>The names of the banquet check prompts, as the prompt titles carry them.</summary>
    public static class BanquetPrompts
    {
        public const string Acct = "Acct";
        public const string CustAddress1 = "CustAddress1";
        public const string CustAddress2 = "CustAddress2";
        public const string CustCity = "CustCity";
        public const string CustName = "CustName";
        public const string Date = "Date";
        public const string Event = "Event";
        public const string Guarantee = "Guarantee";
        public const string Maitred = "Maitred";
        public const string Organization = "Organization";
        public const string Salesperson = "Salesperson";
        public const string State = "State";
        public const string Time = "Time";
        public const string Zip = "Zip";
    }

    public partial class BarcodeData
    {
        public BarcodeData() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.BarcodeID BarcodeID { get; set; }
        public long Code { get; set; }
        public bool CreateAuditTrailEntry { get; set; }
        public bool DontNotify { get; set; }
        public long EmployeeId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public bool IsAddBarcode { get; set; }
        public int LeadingNumZeros { get; set; }
        public int MiDefSeqNum { get; set; }
        public int MiMasterObjNumber { get; set; }
        public int MiPriceSeqNum { get; set; }
        public int ObjectNumber { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
    }

    public partial class BaseTotals
    {
        public BaseTotals() { }
        public int GuestCount { get; set; }
        public decimal Payments { get; set; }
        public decimal[] AutoSvcTaxable { get; set; } = new decimal[0];
        public decimal[] DiscountSalesItemizer { get; set; } = new decimal[0];
        public decimal DiscountTotal { get; set; }
        public bool HavePlaceholders { get; set; }
        public decimal RoundingTotal { get; set; }
        public decimal[] SalesItemizer { get; set; } = new decimal[0];
        public decimal ServiceChargeTotal { get; set; }
        public decimal[] ServiceChgItmzrTtls { get; set; } = new decimal[0];
        /// <summary>The subtotal discounts' totals (by sales itemizer); null when the check has none.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.BaseTotals SubtotalDiscount { get; set; }
        public decimal[] Tax { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal[] TaxableSales { get; set; } = new decimal[0];
    }

    /// <summary>A list of option bits ('1'/'0' text, bit 1 first); options are numbered from 1.</summary>
    public partial class BitList
    {
        private readonly bool[] mBits;

        public BitList(int count)
        {
            mBits = new bool[Math.Max(count, 0)];
        }

        public BitList(string bits)
        {
            bits = bits ?? string.Empty;
            mBits = new bool[bits.Length];
            for (int i = 0; i < bits.Length; i++)
            {
                mBits[i] = bits[i] == '1';
            }
        }

        public int Count
        {
            get { return mBits.Length; }
        }

        /// <summary>The bit at the (0-based) position.</summary>
        public bool this[int index]
        {
            get { return index >= 0 && index < mBits.Length && mBits[index]; }
            set { mBits[index] = value; }
        }

        public bool GetOption(int option)
        {
            return this[option - 1];
        }

        public bool GetOption(Enum option)
        {
            return GetOption(Convert.ToInt32(option));
        }

        /// <summary>The bits as hex digits, four bits a digit, the first bit the highest of the first digit.</summary>
        public string FormatToHex()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < mBits.Length; i += 4)
            {
                int nibble = 0;
                for (int b = 0; b < 4; b++)
                {
                    nibble = (nibble << 1) | (this[i + b] ? 1 : 0);
                }
                sb.Append(nibble.ToString("X"));
            }
            return sb.ToString();
        }
    }

    public static partial class BitUtils
    {
    }

    public partial class Bits
    {
    }

    public static partial class BusinessServicesHelper
    {
        /// <summary>Writes the journal entry (type, title, reference and each entry's line) to the journal.</summary>
        public static void LogJournalEntry(object operationalParameters, global::Elmetor.PosCore.DataStore.JournalType journalType, object title, List<global::Elmetor.PosCore.DataStore.DbRecords.IJournalEntry> entries, object reference)
        {
            List<string> lines = new List<string>();
            lines.Add(journalType + " " + Convert.ToString(title) + " " + Convert.ToString(reference));
            if (entries != null)
            {
                lines.AddRange(entries.Select(e => "  " + Convert.ToString(e)));
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Journal", lines);
        }
    }

    /// <summary>The base totals a check keeps (current, previous and split); the same amounts as BaseTotals.</summary>
    public partial class CBaseTotals : BaseTotals
    {
    }

    /// <summary>The cash management message types by their gateway names.</summary>
    public static class CGWMessageTypes
    {
        public const global::Elmetor.LES.EGateway.EMsgTypes kAssociateTillReq = global::Elmetor.LES.EGateway.EMsgTypes.kAssociateTillReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kDisssociateTillReq = global::Elmetor.LES.EGateway.EMsgTypes.kDisssociateTillReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kGetEmployeeCMRevenueCentersReq = global::Elmetor.LES.EGateway.EMsgTypes.kGetEmployeeCMRevenueCentersReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kGuestCheckWithAuditTransNotif = global::Elmetor.LES.EGateway.EMsgTypes.kGuestCheckWithAuditTransNotif;
        public const global::Elmetor.LES.EGateway.EMsgTypes kGuestCheckWithDropTransNotif = global::Elmetor.LES.EGateway.EMsgTypes.kGuestCheckWithDropTransNotif;
        public const global::Elmetor.LES.EGateway.EMsgTypes kPrepareTillForPrintingReq = global::Elmetor.LES.EGateway.EMsgTypes.kPrepareTillForPrintingReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kPrintTillWorkSheetReq = global::Elmetor.LES.EGateway.EMsgTypes.kPrintTillWorkSheetReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kServerBankReconcileReq = global::Elmetor.LES.EGateway.EMsgTypes.kServerBankReconcileReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kTenderArrayWithDropTransNotif = global::Elmetor.LES.EGateway.EMsgTypes.kTenderArrayWithDropTransNotif;
        public const global::Elmetor.LES.EGateway.EMsgTypes kTillLoanReq = global::Elmetor.LES.EGateway.EMsgTypes.kTillLoanReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kTillStatusReconcileReq = global::Elmetor.LES.EGateway.EMsgTypes.kTillStatusReconcileReq;
        public const global::Elmetor.LES.EGateway.EMsgTypes kTillUnloanReq = global::Elmetor.LES.EGateway.EMsgTypes.kTillUnloanReq;
    }

    public partial class CGwGmsTableSuggestDetailReq : global::Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwGmsTableSuggestDetailReq() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID DiningTableID { get; set; }
        public object EstimatedWait { get; set; }
        public string RecordGuidString { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        public int SuggestPosition { get; set; }
        public long TblRequestDtlID { get; set; }
        public bool UserTblSuggest { get; set; }
        public object WaitQuote { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
    }

    public partial class CGwTmsEmployeeWorkload : global::Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwTmsEmployeeWorkload() { }
        public int CheckCount { get; set; }
        public int CoverCount { get; set; }
        public DateTime LastAssignmentTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID OperatorID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
    }

    public partial class CGwTmsUnseatTblRequestDtl
    {
        public string CheckGuid { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID DiningTableID { get; set; }
    }

    public partial class CLRequest
    {
        public CLRequest() { }
        public decimal Amount { get; set; }
        public string CallingModuleName { get; set; }
        public int CashClassObjectNumber { get; set; }
        public DateTime CheckDate { get; set; }
        public int ClassificationType { get; set; }
        public long ReceptacleId { get; set; }
        public int RvcObjectNumber { get; set; }
        public long TenderReceptacleId { get; set; }
        public object TranCurrency { get; set; }
    }

    // The session states the cash management service answers in a receptacle detail (mState): none, assigned to a drawer,
    // counted (ready to close; the state a count adjustment requires), counted already, and open.
    public enum CM420
    {
        ACTIVE = 8,
        ALREADY_COUNTED = 5,
        CLOSED = 2,
        DRAWER_ASSIGNED = 1,
        NO_SESSION = 0,
    }

    public partial class CMAdjustCountInfo
    {
        public CMAdjustCountInfo() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem CmItem;
        public bool CountAdjusted { get; set; }
        public int DecimalPlaces { get; set; }
        public decimal NewCount;
        public string NewReference;
        public decimal PreviousCount;
        public string PreviousReference { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.Descriptor Reason;
        public global::Elmetor.PosCore.Text.ITranslatableString ReceptacleName { get; set; }
        public bool ReferenceAdjusted { get; set; }
    }

    public enum CMChangeOrderMethod
    {
        AddToSack,
        Bank,
        None,
        Safe,
    }

    // The state of the change orders a read asks for: their status (ECMChangeOrderStatus), as the service matches it.
    public enum CMChangeOrderState
    {
        Submitted = 2,
    }

    public enum CMCountType
    {
        StartAmount,
    }

    public partial class CMEGatewayFilter
    {
        public CMEGatewayFilter() { }
        private readonly List<KeyValuePair<string, string>> mConditions = new List<KeyValuePair<string, string>>();

        /// <summary>Adds the condition column = value and gives back the filter, so conditions chain.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.CMEGatewayFilter Add(object column, object value)
        {
            mConditions.Add(new KeyValuePair<string, string>(Convert.ToString(column), Convert.ToString(value)));
            return this;
        }

        public List<KeyValuePair<string, string>> Conditions
        {
            get { return mConditions; }
        }
    }

    public enum CMEGatewayStatusCode
    {
        Success,
    }

    public enum CMEGatewayTransactionType
    {
        CM,
    }

    /// <summary>Where a cash management receptacle is kept (DbCmReceptacle.Location).</summary>
    public static class CMLocationType
    {
        /// <summary>At the workstation's own location.</summary>
        public const int LouLocation = 0;
    }

    public enum CMObjectState
    {
        Active,
    }

    public enum CMResult
    {
        ClientRequestFailed,
        InternalFailure,
        Success,
    }

    public enum CMTransferType
    {
        AdjustStartingAmount,
        CONSOLIDATE,
        PartialCashDrop,
        PartialCashPull,
        Pull,
        Transfer,
    }

    public partial class ChangeOrderData
    {
        public ChangeOrderData(object reference, object receptacleGuid, object receptacleName, object employee, DateTime time, decimal total)
        {
            Reference = reference;
            ReceptacleGuid = receptacleGuid;
            ReceptacleName = receptacleName;
            Employee = employee;
            Time = time;
            Total = total;
        }

        public object Reference { get; set; }
        public object ReceptacleGuid { get; set; }
        public object ReceptacleName { get; set; }
        public object Employee { get; set; }
        public DateTime Time { get; set; }
        public decimal Total { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.ChangeOrderUnit> CountingUnits { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.ChangeOrderUnit>();
        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;
    }

    public static partial class ChangeOrderPrinting
    {
        /// <summary>Prints the change order chit: the header, each counting unit with its count and amount, and the total.</summary>
        public static void Print(object checkSession, global::Elmetor.PosCore.Printing.ECMHeaderData header, global::Elmetor.PosCore.DataStore.DbRecords.ChangeOrderData data)
        {
            List<string> lines = new List<string>();
            if (header != null)
            {
                lines.Add((header.ReceptacleName != null ? header.ReceptacleName.Translate() : string.Empty) + " " + header.Reference + " " + header.LocalPrintTime.ToString("g", System.Globalization.CultureInfo.CurrentCulture));
            }
            if (data != null)
            {
                string format = "N" + data.CurrencyDecimalPlaces.ToString(System.Globalization.CultureInfo.InvariantCulture);
                lines.Add(Convert.ToString(data.Reference) + " " + Convert.ToString(data.ReceptacleName));
                foreach (global::Elmetor.PosCore.DataStore.DbRecords.ChangeOrderUnit unit in data.CountingUnits)
                {
                    lines.Add("  " + (unit.Name != null ? unit.Name.Translate() : string.Empty) + " " + unit.Count + " " + unit.Amount.ToString(format, System.Globalization.CultureInfo.CurrentCulture));
                }
                lines.Add((data.CurrencySymbol ?? string.Empty) + data.Total.ToString(format, System.Globalization.CultureInfo.CurrentCulture));
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Chit", lines);
        }
    }

    /// <summary>A unit of a change order: its name, count and amount.</summary>
    public partial class ChangeOrderUnit
    {
        public ChangeOrderUnit(global::Elmetor.PosCore.Text.ITranslatableString name, long count, decimal amount)
        {
            Name = name;
            Count = count;
            Amount = amount;
        }

        public global::Elmetor.PosCore.Text.ITranslatableString Name { get; set; }
        public long Count { get; set; }
        public decimal Amount { get; set; }
    }

    public partial class CheckDetailItem : global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckDetail
    {
        public int AbsoluteSalesCount { get; set; }
        public bool AuthProcessed { get; set; }
        public bool AutoDiscount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID { get; set; }
        public bool Cond1 { get; set; }
        public bool Cond2 { get; set; }
        public int CopiedFromLink { get; set; }
        public int CopiedToLink { get; set; }
        public bool CurrentRndVoid { get; set; }
        public decimal DecimalSalesCount { get; set; }
        public int Denominator;
        public int DetailIndex { get; set; }
        public int DetailLink { get; set; }
        public DateTime DetailPostingTime { get; set; }
        private global::Elmetor.PosCore.DataStore.DbRecords.DtlType? mDetailType;

        /// <summary>The kind of line: given when stored, else that of the record class.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DtlType DetailType
        {
            get
            {
                if (mDetailType.HasValue)
                {
                    return mDetailType.Value;
                }
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.MenuItem;
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.Discount;
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.ServiceCharge;
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.TenderMedia;
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.Reference;
                if (this is global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail) return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.ExtensibilityData;
                return global::Elmetor.PosCore.DataStore.DbRecords.DtlType.None;
            }
            set
            {
                mDetailType = value;
            }
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetailList ExtensibilityData { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetailList();
        public bool ExtensibilityReference { get; set; }
        public int FireNowTenderMediaID { get; set; }
        public decimal InclusiveTax { get; set; }
        public bool InclusiveTaxesChanged { get; set; }
        /// <summary>A line is a parent item when it hangs under no other line.</summary>
        public bool IsParentItem { get { return ParentDetailLink == 0; } }
        public bool IsSeatChanged { get; set; }
        public bool IsSharable { get; set; }
        public bool ItemDsc { get; set; }
        public long ItemObjectNumber { get; set; }
        public int KDSDetailLink { get; set; }
        public bool LiVoidNotAllowed { get; set; }
        public bool LineNumVoid { get; set; }
        public bool Locked { get; set; }
        public bool ManEntered { get; set; }
        public bool MiHold { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool NonTaxable { get; set; }
        public int Numerator;
        public decimal OriginalInclusiveTax { get; set; }
        public int OriginalSeat { get; set; }
        public decimal OriginalVat { get; set; }
        public decimal OriginalVatExt { get; set; }
        public int ParentDetailLink { get; set; }
        public bool PartialVoidRemainder { get; set; }
        public bool Preset { get; set; }
        public bool PrevRnd { get; set; }
        public string PrintOptionBits { get; set; }
        public int Quantity { get; set; }
        public int ReasonID;
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail> ReferenceEntries { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail>();
        public bool Reprocess { get; set; }
        public bool Return { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        private int mSalesCount;
        /// <summary>The count; a whole count's decimal count follows it when it changes (a fraction's stays as set).</summary>
        public int SalesCount
        {
            get { return mSalesCount; }
            set
            {
                if (DecimalSalesCount == mSalesCount)
                {
                    DecimalSalesCount = value;
                }
                mSalesCount = value;
            }
        }
        public int Seat { get; set; }
        /// <summary>Whether a void line was made for this line (it has been void-edited).</summary>
        public bool VoidEdited { get; set; }

        /// <summary>Marks the line and what hangs under it as void-edited: a void line stands for it now, so it may not be voided again.</summary>
        public void SetVoidEditFlags()
        {
            foreach (CheckDetailItem line in GetFlattenedList())
            {
                line.VoidEdited = true;
                line.LiVoidNotAllowed = true;
            }
        }
        public bool Shared { get; set; }
        public int SortIndex { get; set; }
        public byte[] Status { get; set; }
        public int StatusExtraValue { get; set; }
        public string StatusString { get; set; }
        public enum StatusValue
        {
            NewRecord,
            NoStatus,
            Normal,
            OK,
            ServiceTransactionTotal,
            System,
        }
        public int StoredValueCardID { get; set; }
        public int StoredValueCardType { get; set; }
        public bool TaxExempt { get; set; }
        public decimal TaxForgivenTotal { get; set; }
        public decimal Total { get; set; }
        public bool TreatAsPreviousRound { get; set; }
        public bool VoidRequiresPreviousRoundVoidPrivilege { get; set; }
        public bool alreadyPostedLastSuspend { get; set; }
        public bool LastRnd { get; set; }
        public int OwnerDetailLink { get; set; }
    }

    public enum CheckListSections
    {
        EDTO_CHECKLIST_ACTIVE,
        EDTO_CHECKLIST_FUTURE,
    }

    public partial class CheckSharingLogEntry
    {
        public long MessageId { get; set; }
        public string Text { get; set; }
        public long ThreadId { get; set; }
        public DateTime Time { get; set; }
    }

    public enum CheckStatusBits
    {
        cidPaidAndStored,
    }

    public partial class ChitExtraData
    {
        public ChitExtraData() { }
        public decimal AccumulatedHours { get; set; }
        public bool OfflineOperation { get; set; }
        public decimal TotalOverTimeHours { get; set; }
        public decimal TotalRegHours { get; set; }
        public TimeSpan span { get; set; }
    }

    /// <summary>The totals of one cash management class on a count sheet.</summary>
    public partial class ClassTotal
    {
        public ClassTotal(global::Elmetor.PosCore.Text.ITranslatableString name, decimal amount, decimal counted, decimal expected, decimal variance, global::Elmetor.PosCore.Text.FixedString reason)
        {
            Name = name;
            Amount = amount;
            Counted = counted;
            Expected = expected;
            Variance = variance;
            Reason = reason;
        }

        public global::Elmetor.PosCore.Text.ITranslatableString Name { get; set; }
        public decimal Amount { get; set; }
        public decimal Counted { get; set; }
        public decimal Expected { get; set; }
        public decimal Variance { get; set; }
        public global::Elmetor.PosCore.Text.FixedString Reason { get; set; }
        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;
    }

    public enum ClassificationType
    {
        Cashier,
        Count,
        Miscellaneous,
        Routing,
        Server,
    }

    public partial class ClockInChitParameters
    {
        public ClockInChitParameters(global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee employee, global::Elmetor.PosCore.DataStore.DbRecords.DbJobCode jobCode, global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry rvcName, DateTime timeUtc)
        {
            Employee = employee;
            JobCode = jobCode;
            RvcName = rvcName;
            TimeUtc = timeUtc;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee Employee { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbJobCode JobCode { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry RvcName { get; set; }
        public DateTime TimeUtc { get; set; }
        public int JobCodeNumber { get; set; }
        public string JobName { get; set; }
    }

    public partial class ClsPosMoney
    {
    }

    public partial class CondimentGroup
    {
        /// <summary>Whether the two condiment group sets share a group.</summary>
        public static bool GroupsIntersect(Bits groups, Bits otherGroups)
        {
            if (groups == null || otherGroups == null)
            {
                return false;
            }
            for (int bit = 1; bit <= Math.Min(groups.Count, otherGroups.Count); bit++)
            {
                if (groups.CheckBit(bit) && otherGroups.CheckBit(bit))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public enum CondimentOrderingType
    {
        CondimentGroup,
        Increment,
        Master,
        ReplaceMaster,
        Replacement,
        SalesCount,
        Stacking,
        Toggle,
    }

    /// <summary>A prompt configured for a check: its dialog type, title, text, list entries and the answer given.</summary>
    public partial class ConfigurablePrompt
    {
        public ConfigurablePrompt() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.ConfigurablePromptList List { get; set; }
        public string dialogType { get; set; }
        public string promptText { get; set; }
        public string returnValue { get; set; }
        public string title { get; set; }

        /// <summary>The prompt (with its answer) as XML.</summary>
        public string WriteToXmlString(global::Elmetor.PosCore.DataStore.DbRecords.ConfigurablePrompt prompt)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(global::Elmetor.PosCore.DataStore.DbRecords.ConfigurablePrompt));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, prompt ?? this);
                return writer.ToString();
            }
        }
    }

    /// <summary>The entries a list prompt offers.</summary>
    public partial class ConfigurablePromptList
    {
        public List<string> Items { get; set; } = new List<string>();
    }

    /// <summary>The consumer pay methods by their tender names.</summary>
    public static class ConsumerPayMethod
    {
        public const global::Elmetor.PosCore.Common.Classes.ConsumerPayType Demo = global::Elmetor.PosCore.Common.Classes.ConsumerPayType.Demo;
    }

    public partial class ConsumerTenderMedia
    {
        public ConsumerTenderMedia() { }
        public string CommandText { get; set; }
        public bool IsEnabled { get; set; }
        public global::Elmetor.PosCore.Common.Classes.ConsumerPayType PayMethod { get; set; }
    }

    public static partial class ConvertCheck
    {
        /// <summary>Gives the check the lines of the posted check. The posting service stand-in keeps a check's header and
        /// totals only (no lines), so the check is given an empty detail when it has none.</summary>
        public static void CopyCheckDetail(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check, global::Elmetor.TotalsPosting.CGwCheck posted)
        {
            if (check != null && check.Detail == null)
            {
                check.Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
            }
        }

        /// <summary>Takes the posted check's totals onto the check: guid, number, covers, amount due, payment, pending automatic
        /// discount, void state, the checks it was added or reopened to and the times it was printed.</summary>
        public static void CopyCheckTotals(global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck check, object postedTotal)
        {
            global::Elmetor.TotalsPosting.CGwCheckTotal total = postedTotal as global::Elmetor.TotalsPosting.CGwCheckTotal;
            if (check == null || total == null)
            {
                return;
            }
            check.Guid = total.Guid == null ? null : total.Guid.ToString();
            check.CheckNumber = total.CheckNumber;
            check.Covers = total.Covers;
            check.TotalDue = total.Due;
            check.Payment = total.Payment;
            check.PendingAutoDiscount = total.PendingAutoDiscount;
            check.VoidedCheck = total.VoidedCheck;
            check.AddedToCheckNum = total.AddedToCheckNum;
            check.AddedToRevCtrID = total.AddedToRevCtrID;
            check.ReopenedToCheckNum = total.ReopenedToCheckNum;
            check.PrintCount = total.PrintCount;
        }
    }

    public partial class DbPrinter
    {
        /// <summary>Characters per line (0: the printer's default).</summary>
        public int Columns { get; set; }
    }

    public partial class CopyItemParameters
    {
        public CopyItemParameters() { }
        public bool CopyCondiments { get; set; }
        public bool CopyFees { get; set; }
        public bool KeepDetailLink { get; set; }
        public bool KeepHoldAndFireState { get; set; }
        public bool KeepPostingTime { get; set; }
        public bool KeepRoundInformation { get; set; }
        /// <summary>Set for a copy that voids the original: counts, links and round information carried over, moved to this round.</summary>
        public void SetForVoid()
        {
            CopyCondiments = true;
            CopyFees = true;
            KeepHoldAndFireState = true;
            KeepPostingTime = true;
            keepOriginalInclusiveTaxes = true;
            KeepRoundInformation = false;
            ForVoid = true;
        }

        /// <summary>Set for a copy that voids the original, authorized by the employee given, for the reason given.</summary>
        public void SetForVoid(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID authorizingEmployeeId, int authorizingEmployeeObjectNumber, global::Elmetor.PosCore.DataStore.DbRecords.DbVoidReason voidReason)
        {
            SetForVoid();
            AuthorizingEmployeeId = authorizingEmployeeId;
            AuthorizingEmployeeObjectNumber = authorizingEmployeeObjectNumber;
            VoidReason = voidReason;
        }

        public bool ForVoid { get; set; }
        public bool keepOriginalInclusiveTaxes { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID AuthorizingEmployeeId { get; set; }
        public int AuthorizingEmployeeObjectNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbVoidReason VoidReason { get; set; }
    }

    public enum CountDisplayType
    {
        Actual,
        CountSelling,
    }

    public enum CountEntryType
    {
        Disabled,
        DoesNotPrompt,
        OneEntryFlipsFraction,
        RoundsUpOnEntry,
        WeighItem,
    }

    /// <summary>What a count sheet chit prints: session, employee, title, totals, pages and class totals.</summary>
    public partial class CountSheetChitData
    {
        public CountSheetChitData(object session, object employee, global::Elmetor.PosCore.Text.ITranslatableString title, global::Elmetor.PosCore.DataStore.DbRecords.CountTotal total)
        {
            Session = session;
            Employee = employee;
            Title = title;
            Total = total;
        }

        public object Session { get; set; }
        public object Employee { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString Title { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.CountTotal Total { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.ClassTotal> ClassTotals { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.ClassTotal>();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.CountSheetPage> Pages { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.CountSheetPage>();
    }

    public static partial class CountSheetChitPrinting
    {
        /// <summary>Prints the count sheet chit: the header, the title, each class with counted, expected and variance, and the total.</summary>
        public static void Print(object checkSession, global::Elmetor.PosCore.Printing.ECMHeaderData header, global::Elmetor.PosCore.DataStore.DbRecords.CountSheetChitData data)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            List<string> lines = new List<string>();
            if (header != null)
            {
                lines.Add((header.ReceptacleName != null ? header.ReceptacleName.Translate() : string.Empty) + " " + header.Reference + " " + header.LocalPrintTime.ToString("g", culture));
            }
            if (data != null)
            {
                lines.Add(data.Title != null ? data.Title.Translate() : string.Empty);
                foreach (global::Elmetor.PosCore.DataStore.DbRecords.ClassTotal ct in data.ClassTotals)
                {
                    lines.Add((ct.Name != null ? ct.Name.Translate() : string.Empty) + " " + ct.Counted.ToString("0.00", culture) + " " + ct.Expected.ToString("0.00", culture) + " " + ct.Variance.ToString("0.00", culture));
                }
                if (data.Total != null)
                {
                    lines.Add(data.Total.Counted.ToString("0.00", culture) + " " + data.Total.Expected.ToString("0.00", culture) + " " + data.Total.Variance.ToString(culture));
                }
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines("Chit", lines);
        }
    }

    public partial class CountSheetCollection
    {
        private readonly List<object> mCountSheets = new List<object>();

        public CountSheetCollection() { }

        public void Add(object countSheet) { mCountSheets.Add(countSheet); }

        public List<object> CountSheets
        {
            get { return mCountSheets; }
        }
    }

    /// <summary>A group of a count sheet page: a class with its total and its unit lines.</summary>
    public partial class CountSheetGroup
    {
        public CountSheetGroup(global::Elmetor.PosCore.Text.ITranslatableString name, decimal total, bool denominated, global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem item)
        {
            Name = name;
            Total = total;
            Denominated = denominated;
            Item = item;
        }

        public global::Elmetor.PosCore.Text.ITranslatableString Name { get; set; }
        public decimal Total { get; set; }
        public bool Denominated { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem Item { get; set; }
        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;
        public List<global::Elmetor.PosCore.DataStore.DbRecords.UnitTotal> UnitTotals { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.UnitTotal>();
    }

    /// <summary>A page of a count sheet: its title, total and groups.</summary>
    public partial class CountSheetPage
    {
        public CountSheetPage(object title, decimal total)
        {
            Title = title;
            Total = total;
        }

        public object Title { get; set; }
        public decimal Total { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.CountSheetGroup> Groups { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.CountSheetGroup>();
    }

    /// <summary>The totals of a count: counted, expected and variance, whether they are hidden (blind count), and the reason.</summary>
    public partial class CountTotal
    {
        public CountTotal(decimal counted, decimal expected, long variance, bool blind, global::Elmetor.PosCore.Text.ITranslatableString reason)
        {
            Counted = counted;
            Expected = expected;
            Variance = variance;
            Blind = blind;
            Reason = reason;
        }

        public decimal Counted { get; set; }
        public decimal Expected { get; set; }
        public long Variance { get; set; }
        public bool Blind { get; set; }
        public global::Elmetor.PosCore.Text.ITranslatableString Reason { get; set; }
    }

    public enum CreditDetailTypes
    {
        OpiPaymentObject,
    }

    public partial class CurrentServingPeriod
    {
        public CurrentServingPeriod() { }
        public int DbId { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbServingPeriod Def { get; set; }
        public bool IsValid { get; set; }
        public int Number { get; set; }
    }

    public enum DBRecords
    {
        DbCmReceptacle,
        DbCmReceptacleDetail,
        ColCmReceptacleStatus,
        ColCreationObjectNum,
        ColReceptacleType,
    }

    public static partial class DEDatabase
    {
        /// <summary>Whether the discount may be used in the revenue center. The discount records carry no revenue center
        /// restriction, so a discount read for the revenue center is allowed there.</summary>
        public static bool IsDiscountAllowedInRvc(object discount, global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration rvcConfig)
        {
            return discount is DbDiscount && rvcConfig != null;
        }

        /// <summary>Whether the discount is in effect at the time given. The discount records carry no effectivity dates,
        /// so a configured discount is always in effect.</summary>
        public static bool IsDiscountEffective(DateTime time, object discount)
        {
            return discount is DbDiscount;
        }

        /// <summary>Whether the menu item is in the trigger group and, when a condiment group is given, has a condiment
        /// (not voided) in that group. The price discounted stays the item's own.</summary>
        public static bool MenuItemAndCondimentInTriggerMenuItemGroup(global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem menuItem, object discount, global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemGroup triggerGroup, global::Elmetor.PosCore.DataStore.DbRecords.DbMenuItemGroup condimentGroup, ref decimal alternatePrice)
        {
            if (menuItem == null || triggerGroup == null || !triggerGroup.Contains(menuItem))
            {
                return false;
            }
            DbMenuItemDetail mi = menuItem as DbMenuItemDetail;
            if (condimentGroup == null || mi == null)
            {
                return true;
            }
            return mi.Condiments.Any(c => !c.Void && !c.CurrentRndVoid && condimentGroup.Contains(c));
        }
    }

    public partial class DEDiscountSpecification
    {
        public DbDiscount DiscountDef { get; set; }
        public List<DiscountAllocation> MenuItems { get; set; } = new List<DiscountAllocation>();
        public decimal DiscountTotal { get; set; }
        public DEDiscountRunTimeData RunTimeData { get; set; } = new DEDiscountRunTimeData();
    }

    /// <summary>What the engine found out about a discount while applying it.</summary>
    public partial class DEDiscountRunTimeData
    {
        public long MealEmplId { get; set; }
        public int MealEmplObjNum { get; set; }
        public string RefNum { get; set; }
        public int DetailLink { get; set; }
    }

    /// <summary>The discounts the engine found for the check.</summary>
    public partial class DEResults
    {
        public List<DEDiscountSpecification> Discount { get; set; } = new List<DEDiscountSpecification>();
    }

    public partial class DEProcessor
    {
        private readonly DEProcessorInput mInput;

        public DEProcessor(DEProcessorInput input)
        {
            mInput = input;
        }

        public List<string> Log { get; set; }
        public DEResults Results { get; set; } = new DEResults();

        /// <summary>
        /// Finds the automatic discounts the check earns: each enabled discount whose trigger group holds
        /// active menu items of the check, over those items (a percentage of their total, else its amount).
        /// </summary>
        public void Run(int maxMilliseconds = 0, object checkOpenTime = null)
        {
            Results = new DEResults();
            if (mInput == null || mInput.Check == null || mInput.Check.Detail == null || mInput.AutoDiscounts == null)
            {
                return;
            }
            List<DbMenuItemDetail> items = mInput.Check.Detail.Items.OfType<DbMenuItemDetail>()
                .Where(m => !m.Void && m.VoidLink == 0 && (!mInput.ReturnedOrDirectVoidedItemsOnly || m.Return)).ToList();
            foreach (DbDiscount def in mInput.AutoDiscounts.Where(d => d != null))
            {
                DbMenuItemGroup group = mInput.DS == null || def.TriggerMenuItemGroupObjNum == 0 ? null : mInput.DS.ReadMenuItemGroupByNum(def.TriggerMenuItemGroupObjNum);
                List<DbMenuItemDetail> triggered = items.Where(m => group == null || group.Contains(m)).ToList();
                if (triggered.Count == 0)
                {
                    continue;
                }
                DEDiscountSpecification spec = new DEDiscountSpecification { DiscountDef = def };
                decimal itemsTotal = triggered.Sum(m => m.Total);
                spec.DiscountTotal = def.Percentage != 0m
                    ? Math.Round(itemsTotal * def.Percentage, mInput.DecimalPlaces == 0 ? 2 : mInput.DecimalPlaces)
                    : Math.Min(def.Amount, itemsTotal);
                foreach (DbMenuItemDetail m in triggered)
                {
                    spec.MenuItems.Add(new DiscountAllocation
                    {
                        MenuItemDetail = m,
                        MenuItemDetailLink = m.DetailLink,
                        Total = itemsTotal == 0m ? 0m : spec.DiscountTotal * m.Total / itemsTotal,
                        UnitPrice = m.SalesCount == 0 ? m.Total : m.Total / m.SalesCount,
                    });
                }
                spec.RunTimeData.DetailLink = triggered[0].DetailLink;
                Results.Discount.Add(spec);
            }
        }
        /// <summary>Writes to the log given (that of another processor), so both runs log to one place.</summary>
        public void SetLog(object log) { Log = log as List<string>; }
    }

    public partial class DEProcessorInput
    {
        public DEProcessorInput() { }
        public int ActiveMainLevel { get; set; }
        public int ActiveSubLevel { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbDiscount> AutoDiscounts { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.GuestCheck Check { get; set; }
        public object CheckDetail { get; set; }
        public System.Globalization.CultureInfo DEProcCultureInfo { get; set; }
        public global::Elmetor.PosCore.DataStore.DataStoreClient DS { get; set; }
        public int DecimalPlaces { get; set; }
        public int LangId { get; set; }
        public int MaxTimeToRun { get; set; }
        public bool ReturnedOrDirectVoidedItemsOnly { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRvcConfiguration RvcConfig { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter RvcParm { get; set; }
    }

    public static partial class DETransactionMenuItem
    {
        /// <summary>Whether the discount's award reaches the condiments of the menu item: every allocation but the
        /// parent-only one does, when the item has condiments.</summary>
        public static bool DiscountAppliesToCondiments(object awardAllocation, global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parent)
        {
            DbMenuItemDetail mi = parent as DbMenuItemDetail;
            return mi != null && mi.Condiments.Count > 0
                && !(awardAllocation is DiscountAwardAllocation && (DiscountAwardAllocation)awardAllocation == DiscountAwardAllocation.ParentDiscount);
        }
    }

    public enum DISPLAY_OPTION
    {
        BOTH,
        BY_COUNT,
        OUT_OF_MENUITEM,
    }

    public enum DTOOrderConfimationType
    {
        CustomerVerbal,
        Payment,
        PreAuthPreBill,
        PrePayPreBill,
    }

    public enum DTOPaymentMethodType
    {
        Cash,
        CreditCard,
        NOT_SET,
        PAY_AT_DESK,
        POP_OUT_TERMINAL,
        PreAuth,
        Prepay,
    }

    /// <summary>Encrypts data with the workstation's session key; false when it could not.</summary>
    public delegate bool DataEncryptorDelegate(byte[] plainData, out byte[] encryptedData);

    public partial class DatabaseTableData
    {
        public DatabaseTableData(object tableName, object hierStrucId)
        {
            TableName = Convert.ToString(tableName);
            HierStrucID = hierStrucId;
        }

        public string TableName { get; private set; }
        public object HierStrucID { get; private set; }
    }

    public partial class DateEvent
    {
        /// <summary>For reading an order status sent as XML.</summary>
        public DateEvent() { }

        public DateEvent(DateEventColumnName column, DateTime time)
        {
            Column = column;
            Time = time;
        }

        public DateEventColumnName Column { get; set; }
        public DateTime Time { get; set; }
    }

    public enum DateEventColumnName
    {
        ActualPickupDateTime,
        DeliveryDateTime,
        PickupPersonArrivalDateTime,
    }

    public partial class DbAccount : DbRecordBase
    {
    }

    public partial class DbActiveKdsTheme : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID KdsThemeID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemePeriodID KdsThemePeriodID { get; set; }
        public DateTime LastChangeTime { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ActiveKdsThemeID ActiveKdsThemeID { get; set; }
    }

    public partial class DbAddTransferRevenueCenter : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID RevCtrID { get; set; }
        public int XferIndex { get; set; }
    }

    public partial class DbApplicationText : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Text { get; set; }
        public byte AppKey { get; set; }
        public string Name { get; set; }
    }

    public partial class DbAssemblyConfig : DbRecordBase
    {
        public long AssemblyConfigID { get; set; }
        public string AssemblyName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbContentData ContentData { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int ObjectNumber { get; set; }
        public long Type { get; set; }
    }

    public partial class DbBarcode : DbRecordBase
    {
        public DbBarcode() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.BarcodeID BarcodeID { get; set; }
        public long Code { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int LeadNumZeros { get; set; }
        public int MiDefSeqNum { get; set; }
        public int MiMasterObjNum { get; set; }
        public int MiPriceSeqNum { get; set; }
        public int ObjectNumber { get; set; }
        public decimal PrepCost { get; set; }
        public decimal Price { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbBarcode"); }
    }

    public partial class DbBarcodeFormat : DbRecordBase
    {
        public int Length { get; set; }
        public int ReturnedLength { get; set; }
        public int StartPosition { get; set; }
    }

    public partial class DbBarcodeFormatSet : DbRecordBase
    {
        public List<DbBarcodeFormat> BarcodeFormats { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCashier : DbRecordBase
    {
        public DbCashier() { }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID CashierID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public static void ReloadFile(global::Elmetor.PosCore.DataStore.DataStoreClient dataStore) { dataStore.ReloadFile("DbCashier"); }
        public int ShiftNumber { get; set; }
    }

    public partial class DbCmAccount : DbRecordBase
    {
        public bool ExcludeOnPaidIn { get; set; }
        public bool ExcludeOnPaidOut { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool Deactivated { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmAccountID CmAccountID { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmCashCountThreshold : DbRecordBase
    {
        public List<object> CashCountThresholdClasses { get; set; }
        public byte MaxCountAttempts { get; set; }
        public decimal MaxThreshold { get; set; }
        public decimal MinThreshold { get; set; }
        public long NameID { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmCashCountThresholdClass : DbRecordBase
    {
        public int CmItemObjNum { get; set; }
        public decimal MaxThreshold { get; set; }
        public decimal MinThreshold { get; set; }
    }

    public partial class DbCmCashPullThreshold : DbRecordBase
    {
        public int ChitQuantity { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmCashPullThresholdLevel> ThresholdLevels { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmCashPullThresholdLevel>();
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmItem : DbRecordBase
    {
        public DbCmItem() { }
        public int Classification { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemID { get; set; }
        public int CurrencyObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmItemItem : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID CmItemID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemUnitID CmItemUnitID { get; set; }
        public int Denominator { get; set; }
        public bool IsDenominated { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int Numerator { get; set; }
        public int ObjectNumber { get; set; }
        public long CmItemItemID { get; set; }
    }

    public partial class DbCmParLevel : DbRecordBase
    {
        public int CmItemObjNum { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmParLevelItem> ParLevelItems { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmParLevelItem>();
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmParLevelItem : DbRecordBase
    {
        public int CmItemUnitObjNum { get; set; }
        public int Value { get; set; }
        /// <summary>The day of the week the par level applies to (its number; 7 for every day).</summary>
        public int DayOfWeek { get; set; }
    }

    public partial class DbCmReceptacle : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID CmReceptacleID { get; set; }
        public int CmReceptacleTemplateObjNum { get; set; }
        public byte CmReceptacleType { get; set; }
        public bool Deactivated { get; set; }
        public int Location { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        public decimal StartAmount { get; set; }
    }

    public static partial class DbCmReceptacleTable
    {
        // The receptacle type numbers of a till and a cash drawer (as the cash management receptacle types number them).
        private const int TillType = 24;
        private const int DrawerType = 16;

        /// <summary>Whether the receptacle type (its number or name) is a till or a cash drawer.</summary>
        public static bool IsTillOrCashDrawer(object receptacleType)
        {
            if (receptacleType == null)
            {
                return false;
            }
            int number;
            if (receptacleType is Enum || int.TryParse(Convert.ToString(receptacleType, System.Globalization.CultureInfo.InvariantCulture), out number))
            {
                number = Convert.ToInt32(receptacleType, System.Globalization.CultureInfo.InvariantCulture);
                return number == TillType || number == DrawerType;
            }
            string name = receptacleType.ToString();
            return name == "Till" || name == "Drawer";
        }
    }

    public partial class DbCmReceptacleTemplate : DbRecordBase
    {
        public DbCmReceptacleTemplate() { }
        public int CashCountThresholdObjNum { get; set; }
        public int CashDepositRoutingObjNum { get; set; }
        public bool CloseOnCountCompletion { get; set; }
        public int CmCashPullThresholdObjNum { get; set; }
        public int CmCountSheetObjNum { get; set; }
        public int CmParLevelObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID CmReceptacleTemplateID { get; set; }
        public int DesignatedCashPullReceptObjNum { get; set; }
        public bool IncludeStartAmountInCount { get; set; }
        public object LocRef { get; set; }
        public decimal Maximum { get; set; }
        public decimal Minimum { get; set; }
        public bool PromptForStartingAmount { get; set; }
        public object ReceptacleType { get; set; }
        public decimal StartAmount { get; set; }
        public int StartAmtSourceReceptacleObjNum { get; set; }
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplateClassExclusion> TemplateClassExclusions { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplateClassExclusion>();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplateClass> TemplateClasses { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplateClass>();
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplatePARLevel> TemplatePARLevels { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbCmTemplatePARLevel>();
        public byte TemplateType { get; set; }
        public int ObjectNumber { get; set; }
    }

    public partial class DbCmTemplateClass : DbRecordBase
    {
        public int CashDepositRoutingObjNum { get; set; }
        public int CmCashPullThresholdObjNum { get; set; }
        public int CmItemObjNum { get; set; }
        public decimal Maximum { get; set; }
        public decimal Minimum { get; set; }
        public bool PromptForStartingAmount { get; set; }
        public decimal StartAmount { get; set; }
        public int StartAmtSourceReceptacleObjNum { get; set; }
        public int DesignatedCashPullReceptObjNum { get; set; }
    }

    public partial class DbCmTemplateClassExclusion : DbRecordBase
    {
        public int CmItemObjNum { get; set; }
    }

    public partial class DbCmTemplatePARLevel : DbRecordBase
    {
        public int CmParLevelObjNum { get; set; }
        public int CmItemObjNum { get; set; }
    }

    public partial class DbCmVendor : DbRecordBase
    {
        public int CmAccObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool Deactivated { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmVendorID CmVendorID { get; set; }
        public bool InvoiceDataRequired { get; set; }
        public bool ReferenceRequired { get; set; }
    }

    public partial class DbCollection<T0> : List<T0>
    {
        public DbCollection()
        {
        }

        public DbCollection(IEnumerable<T0> items)
            : base(items ?? new T0[0])
        {
        }

    }

    public partial class DbCombo : DbRecordBase
    {
        public decimal AddSidePricesToMealPrice { get; set; }
        public bool AllowIndividualSidesToBeResized { get; set; }
        public bool AllowPrevRoundAutoCombo { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboAlgorithm AutoComboAlgorithm { get; set; }
        public long ComboID { get; set; }
        public bool CondimentsFree { get; set; }
        public bool DefinedComboMeal { get; set; }
        public bool ExcludeFromComboMealChoices { get; set; }
        public bool KeepLastItemSelectedWhenOrderComplete { get; set; }
        public int MainItemComboGroupObjNum { get; set; }
        public int MenuItemMasterObjNum { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public bool NoAutoCombo { get; set; }
        public bool NoBulkWithQuantityOrder { get; set; }
        public int ObjectNumber { get; set; }
        public object PrintPricedSidesOnlyOnGuestCheck { get; set; }
        public int Priority { get; set; }
        public bool SizedComboMeal { get; set; }
    }

    public partial class DbComboGroup : DbRecordBase
    {
        public DbComboGroup() { }
        public bool AlternatePriceIsSidePrice { get; set; }
        public long ComboGroupID { get; set; }
        public bool Discountable { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbStringEntry Name { get; set; }
        public int ObjectNumber { get; set; }
        /// <summary>The groups whose items may stand in for this group's when an alternate side is asked for.</summary>
        public List<global::Elmetor.PosCore.DataStore.DbRecords.DbSubstitutionGroup> SubstituteGroups { get; set; } = new List<global::Elmetor.PosCore.DataStore.DbRecords.DbSubstitutionGroup>();
    }

    public partial class DbComboGroupMenuItem : DbRecordBase
    {
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID ComboGroupDetailID { get; set; }
        public bool DefaultForOrderType1 { get; set; }
        public bool DefaultForOrderType2 { get; set; }
        public bool DefaultForOrderType3 { get; set; }
        public bool DefaultForOrderType4 { get; set; }
        public bool DefaultForOrderType5 { get; set; }
        public bool DefaultForOrderType6 { get; set; }
        public bool DefaultForOrderType7 { get; set; }
        public bool DefaultForOrderType8 { get; set; }
        public bool DefaultIfNoOrderType { get; set; }
        public int MenuItemMasterObjNum { get; set; }
        public int Quantity { get; set; }
        public long Size1ComboGroupDetailID { get; set; }
        public int Size1MenuLvlIndex { get; set; }
        public long Size2ComboGroupDetailID { get; set; }
        public int Size2MenuLvlIndex { get; set; }
        public long Size3ComboGroupDetailID { get; set; }
        public int Size3MenuLvlIndex { get; set; }
        public long Size4ComboGroupDetailID { get; set; }
        public int Size4MenuLvlIndex { get; set; }
        public bool AutoFill { get; set; }
        public long ComboGroupID { get; set; }
    }
}
