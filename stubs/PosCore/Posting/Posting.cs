// Stand-in for the POS core posting library: the transaction journal, and the posting of checks and totals.
// Journal entries are formatted from what they are given and written to the console and Journal.log;
// checks posted are kept and can be read back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Key = Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Posting
{
    /// <summary>
    /// Formats journal entries and writes them to the journal (console and Journal.log). Whoever subscribes to
    /// Intercept gets each entry's text as the sender.
    /// </summary>
    public class JournalFormatter
    {
        public const string JournalFile = "Journal.log";

        private readonly TransactionState mState;
        private bool mLogging = true;

        public JournalFormatter(TransactionState state)
        {
            mState = state;
        }

        public event EventHandler Intercept;

        public DbPrinter JournalPrinter { get; set; }

        public void StartLogging(bool flag)
        {
            mLogging = true;
        }

        /// <summary>
        /// A journal entry: its kind, then each value given as the journal writes it (see Text).
        /// </summary>
        private string Write(string entry, params object[] values)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append(' ').Append(entry);
            foreach (object v in values)
            {
                string value = Text(v, 0);
                if (value != null)
                {
                    sb.Append(" | ").Append(value);
                }
            }
            string text = sb.ToString();
            EventHandler h = Intercept;
            if (h != null)
            {
                h(text, EventArgs.Empty);
                return text;
            }
            if (mLogging)
            {
                Console.WriteLine("[journal] " + text);
                try
                {
                    File.AppendAllText(JournalFile, text + global::System.Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
            return text;
        }

        /// <summary>
        /// A value as the journal writes it: a check as it prints (its number, lines, tenders and totals) in the language
        /// given, a chit by its lines; an employee or other record by number and name; a card voucher by its
        /// tender, card, authorization and amount; a list by its items; translatable values in the journal's language; amounts
        /// in the base currency's decimals; any other value with no text of its own by what it holds (each field set, by name).
        /// Nothing for no value or the print or offline information the entry was made with.
        /// </summary>
        private string Text(object v, int langId)
        {
            GuestCheck check = v as GuestCheck;
            global::Elmetor.PosCore.Printing.PrintJob job = v as global::Elmetor.PosCore.Printing.PrintJob;
            DbEmployee employee = v as DbEmployee;
            DbRecordBase record = v as DbRecordBase;
            ITranslatableString t = v as ITranslatableString;
            global::Elmetor.Payment.PaymentVoucherData voucher = v as global::Elmetor.Payment.PaymentVoucherData;
            System.Collections.IEnumerable list = v as System.Collections.IEnumerable;
            if (v == null || v is global::Elmetor.PosCore.Printing.IPrintInfo || v is IAppOfflineInfo)
            {
                return null;
            }
            int dp = mState != null ? mState.BaseCurrencyDP : 2;
            if (check != null)
            {
                global::Elmetor.PosCore.Printing.PrintDefinitions defs = new global::Elmetor.PosCore.Printing.PrintDefinitions();
                defs.Check = check;
                defs.LangId = langId;
                defs.BaseCurrencyDp = dp;
                job = defs.NewJob(null);
                defs.AddCheckLines(job);
            }
            if (job != null)
            {
                return string.Join(global::System.Environment.NewLine, job.PrintData.Lines);
            }
            if (employee != null)
            {
                return employee.ObjectNumber.ToString(CultureInfo.InvariantCulture) + " " + employee.FullName;
            }
            if (t != null)
            {
                return t.Translate();
            }
            if (record != null)
            {
                return record.GetObjectNumber().ToString(CultureInfo.InvariantCulture) + " " + Text(record.GetName(), langId);
            }
            if (voucher != null)
            {
                return voucher.TenderMediaName + " " + voucher.CardName + " " + voucher.MaskedCardNumber + " " + voucher.AuthCode + " "
                    + voucher.AuthAmount.ToString(CultureInfo.InvariantCulture);
            }
            if (list != null && !(v is string))
            {
                return list.Cast<object>().Any() ? string.Join(", ", list.Cast<object>().Select(i => Text(i, langId))) : null;
            }
            if (v.ToString() != v.GetType().ToString())
            {
                return v is decimal ? ((decimal)v).ToString("F" + dp, CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            Type type = v.GetType();
            // The fields of a type the workstation keeps to itself (internal), as it hands them over, are written too.
            BindingFlags fields = BindingFlags.Public | BindingFlags.Instance | (type.IsVisible ? BindingFlags.Default : BindingFlags.NonPublic);
            return string.Join(" ", type.GetFields(fields).Where(f => !f.Name.StartsWith("<")).Select(f => new KeyValuePair<string, object>(f.Name, f.GetValue(v)))
                .Concat(type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(v, null))))
                .Where(m => m.Value is ValueType ? !m.Value.Equals(Activator.CreateInstance(m.Value.GetType()))
                    : m.Value is System.Collections.IEnumerable || (m.Value != null && m.Value.ToString() != m.Value.GetType().ToString()))
                .Select(m => new KeyValuePair<string, string>(m.Key, Text(m.Value, langId))).Where(m => !string.IsNullOrEmpty(m.Value))
                .Select(m => m.Key + " " + m.Value));
        }

        /// <summary>The text of a printed guest check, as the journal keeps it.</summary>
        public void LogCheckImage(string image)
        {
            Write("CheckImage", image);
        }

        public void AddICMClassBalances(object text, object value, int number)
        {
            Write("AddICMClassBalances", text, value, number);
        }

        public void AddICMStartingAmount(object value, decimal amount, int number)
        {
            Write("AddICMStartingAmount", value, amount, number);
        }

        public void BuildICMActivateReceptacle(object receptacleName, string reference, object receptacleType, bool isStarted)
        {
            Write("BuildICMActivateReceptacle", receptacleName, reference, receptacleType, isStarted);
        }

        public void BuildICMAssignToTill(object text, int number)
        {
            Write("BuildICMAssignToTill", text, number);
        }

        public void GetNoOpenReceptacleEntry(ref CGwCMJournalLogEntry entry, object detail)
        {
            if (entry == null)
            {
                entry = new CGwCMJournalLogEntry();
            }
            Write("GetNoOpenReceptacleEntry", detail);
        }

        public void LogAuthorizationType(object check, object employee, object prompt, string authenticationTypes, object authorizingEmployee, out string journalEntries)
        {
            journalEntries = Write("LogAuthorizationType", check, employee, prompt, authenticationTypes, authorizingEmployee);
        }

        public void LogCaVoucherJournal(object check, object value, object voucher)
        {
            Write("LogCaVoucherJournal", check, value, voucher);
        }

        public void LogCashDrawerJournal(object offlineInfo, int drawer, object employee, object journalType, object journalId)
        {
            Write("LogCashDrawerJournal", offlineInfo, drawer, employee, journalType, journalId);
        }

        public void LogCashierJournal(object cashier, object journalType, object journalId)
        {
            Write("LogCashierJournal", cashier, journalType, journalId);
        }

        public void LogCashierShiftChange(object rvcParm, object shift, object cashier)
        {
            Write("LogCashierShiftChange", rvcParm, shift, cashier);
        }

        public void LogCheckAddTransferJournal(object check, object currentCheck, object originalEmployee, object employee, object state)
        {
            Write("LogCheckAddTransferJournal", check, currentCheck, originalEmployee, employee, state);
        }

        public void LogCheckPrepQuoteOverrideJournal(object check, object value, int number)
        {
            Write("LogCheckPrepQuoteOverrideJournal", check, value, number);
        }

        public void LogCheckSuspendResume(object check, bool flag)
        {
            Write("LogCheckSuspendResume", check, flag);
        }

        public void LogClockJournal(object value, object job)
        {
            Write("LogClockJournal", value, job);
        }

        public void LogConfirmOrderJournal(object check, object value)
        {
            Write("LogConfirmOrderJournal", check, value);
        }

        public void LogDeclareTipJournal(object employee, decimal amount, object journalId, object transferEmployee, object declaringEmployee)
        {
            Write("LogDeclareTipJournal", employee, amount, journalId, transferEmployee, declaringEmployee);
        }

        public void LogDeclareTipJournal(object employee, object tipTotal, object journalId, object transferEmployee, object declaringEmployee, decimal? amount)
        {
            Write("LogDeclareTipJournal", employee, tipTotal, journalId, transferEmployee, declaringEmployee, amount);
        }

        public void LogDeliveryDateTimeChangeJournal(object check, DateTime time, object value)
        {
            Write("LogDeliveryDateTimeChangeJournal", check, time, value);
        }

        public void LogEmployeeShiftChange(object rvcParm, object shift, object employee)
        {
            Write("LogEmployeeShiftChange", rvcParm, shift, employee);
        }

        public void LogEventBeginNoEvent(object value, object check, bool flag)
        {
            Write("LogEventBeginNoEvent", value, check, flag);
        }

        public void LogEventDefault(object eventDef, object value, object eventArea)
        {
            Write("LogEventDefault", eventDef, value, eventArea);
        }

        public void LogEventEnd(object eventDef, object value)
        {
            Write("LogEventEnd", eventDef, value);
        }

        public void LogEventStart(object eventDef, object value)
        {
            Write("LogEventStart", eventDef, value);
        }

        public void LogGuestCountChangedJournal(object check)
        {
            Write("LogGuestCountChangedJournal", check);
        }

        public void LogICMActivateReceptacle()
        {
            Write("LogICMActivateReceptacle");
        }

        public void LogICMAssignUnassignTillOrUser(object journalId, object journalType)
        {
            Write("LogICMAssignUnassignTillOrUser", journalId, journalType);
        }

        public void LogICMAssignUserToTill(object tillData)
        {
            Write("LogICMAssignUserToTill", tillData);
        }

        public void LogICMDeactivateReceptacle(object text)
        {
            Write("LogICMDeactivateReceptacle", text);
        }

        public void LogICMTransferFunds(object transferData)
        {
            Write("LogICMTransferFunds", transferData);
        }

        public void LogLoyaltyJournal(object check, string text)
        {
            Write("LogLoyaltyJournal", check, text);
        }

        public void LogMTabletState(object value, string text)
        {
            Write("LogMTabletState", value, text);
        }

        public void LogOrderStatusChangeJournal(object status, object status2)
        {
            Write("LogOrderStatusChangeJournal", status, status2);
        }

        public void LogOrderTypeChangeJournal(object check, object value, object orderType)
        {
            Write("LogOrderTypeChangeJournal", check, value, orderType);
        }

        public void LogPickupDateTimeChangeJournal(object check, DateTime time, object value)
        {
            Write("LogPickupDateTimeChangeJournal", check, time, value);
        }

        public void LogPowerCycleJournal()
        {
            Write("LogPowerCycleJournal");
        }

        public void LogRoundCancelJournal(object check, decimal amount)
        {
            Write("LogRoundCancelJournal", check, amount);
        }

        public void LogSeatChangedJournal(object check)
        {
            Write("LogSeatChangedJournal", check);
        }

        public void LogServingPeriodChange(object rvcParm, object servingPeriod)
        {
            Write("LogServingPeriodChange", rvcParm, servingPeriod);
        }

        public void LogSetActiveKitchenThemeJournal(object theme)
        {
            Write("LogSetActiveKitchenThemeJournal", theme);
        }

        public void LogSplitCheckJournal(object check, object newCheck, object employee, object session)
        {
            Write("LogSplitCheckJournal", check, newCheck, employee, session);
        }

        public void LogStartOfDayFromOps(object value)
        {
            Write("LogStartOfDayFromOps", value);
        }

        public void LogTransactionJournal(object check, object value, object session, object tenderMedia)
        {
            Write("LogTransactionJournal", check, value, session, tenderMedia);
        }

        public void LogTransactionJournal(object check, object value, object session, object tenderMedia, object items)
        {
            Write("LogTransactionJournal", check, value, session, tenderMedia, items);
        }

        /// <summary>The transaction, its check in the language given.</summary>
        public void LogTransactionJournal(int langId, object check, object employee, object session, object tenderMedia, object items)
        {
            Write("LogTransactionJournal", Text(check, langId), employee, session, tenderMedia, items);
        }

        public void LogUpdateActiveKdsJournal(object controller, bool backupIsActive, bool autoActivated)
        {
            Write("LogUpdateActiveKdsJournal", controller, backupIsActive, autoActivated);
        }

        public void LogWorkstationControlFromOps(object value)
        {
            Write("LogWorkstationControlFromOps", value);
        }

        public void LogWorkstationReportsExecuted(string text)
        {
            Write("LogWorkstationReportsExecuted", text);
        }

        public void AddICMBankDepositsClass(string text)
        {
            Write("AddICMBankDepositsClass", text);
        }

        public void LogICMAdjustCashDepositAmount(string oldAmount, string newAmount, string className)
        {
            Write("LogICMAdjustCashDepositAmount", oldAmount, newAmount, className);
        }

        public void LogICMAdjustCountJournal(object value)
        {
            Write("LogICMAdjustCountJournal", value);
        }

        public void LogICMAdjustCountSheet(object receptacleName, long previousCountSheetId, long countSheetId, int drawer, long sessionId)
        {
            Write("LogICMAdjustCountSheet", receptacleName, previousCountSheetId, countSheetId, drawer, sessionId);
        }

        public void LogICMAdjustReceptacleReference(object value)
        {
            Write("LogICMAdjustReceptacleReference", value);
        }

        public void LogICMAdjustReceptacleStartingAmount(object value)
        {
            Write("LogICMAdjustReceptacleStartingAmount", value);
        }

        public void LogICMCashPull(object receptacleName, object className, decimal amount, int drawer, long sessionId, int decimalPlaces)
        {
            Write("LogICMCashPull", receptacleName, className, amount, drawer, sessionId, decimalPlaces);
        }

        public void LogICMChangeOrder(object value)
        {
            Write("LogICMChangeOrder", value);
        }

        public void LogICMCountJournal(object value)
        {
            Write("LogICMCountJournal", value);
        }

        public void LogICMFailedCountJournal(object value)
        {
            Write("LogICMFailedCountJournal", value);
        }

        public void LogICMPaidInOut(object paidInOutData, object journalId, object journalType)
        {
            Write("LogICMPaidInOut", paidInOutData, journalId, journalType);
        }

        public void LogICMQuickStart(object value)
        {
            Write("LogICMQuickStart", value);
        }

        public void LogICMReopenedReceptacle(object value)
        {
            Write("LogICMReopenedReceptacle", value);
        }

        public void LogReFire(object detailLinks, object check)
        {
            Write("LogReFire", detailLinks, check);
        }

        public void LogTeamServiceTeamMemberJournal(object journalId, object teams, object membersAdded, object membersRemoved, object employee)
        {
            Write("LogTeamServiceTeamMemberJournal", journalId, teams, membersAdded, membersRemoved, employee);
        }

        public void PrintliststaydownTeams(object employee, object journalId, object results, object employeeNames)
        {
            Write("PrintliststaydownTeams", employee, journalId, results, employeeNames);
        }

        public class ICMAdjustReceptacle
        {
            public object AdjustmentDetail { get; set; }
            public object FromReceptacleDetail { get; set; }
            public ITranslatableString ReceptacleName { get; set; }
            public Descriptor Reason { get; set; }
        }

        public class ICMTillCountData
        {
            /// <summary>The cash management service's detail of the receptacle counted (its fields are read and set by the caller).</summary>
            public dynamic RecepacleDetail { get; set; }
            public ITranslatableString ReceptacleName { get; set; }
            public string Reference { get; set; }
            public ITranslatableString Reason { get; set; }
            public object AssignedToEmployee { get; set; }
            public int MaxAttemptCount { get; set; }
            public byte DrawerNumber { get; set; }
            public List<ICMCountClassDetail> ClassDetails { get; set; }
            public List<ICMCountUnitDetail> UnitDetails { get; set; }
        }

        /// <summary>A till's journal data: a value, as Ops sets its fields on default(ICMTillTransactionData).</summary>
        public struct ICMTillTransactionData
        {
            public object RecepacleDetail { get; set; }
            public ITranslatableString ReceptacleName { get; set; }
            public int AssignedToWorkstationID { get; set; }
            public int DrawerNumber { get; set; }
            public List<DbEmployee> AssignedToEmployees { get; set; }
        }
    }

    /// <summary>
    /// What a check read or list asks for.
    /// </summary>
    public class ReadCheckParameters
    {
        public Key.WorkstationID WorkstationId { get; set; }
        public Key.RevCtrID RvcDbId { get; set; }
        public Key.DiningTableID TableDbId { get; set; }
        public int CheckNumber { get; set; }
        public bool IsOpenCheck { get; set; }
        public bool IncludeVoidedChecks { get; set; }
        public bool LocalOnly { get; set; }
        public bool GetExtendedInfo { get; set; }
        public short ClosedCheckDays { get; set; }
        public DateTime EndingCheckCloseTime { get; set; }
        public int LangId { get; set; }
        public int PageNum { get; set; }
        public int ChecksPerPage { get; set; }
        public int LastPageChecks { get; set; }
        public bool bLastPage { get; set; }
        public string SortColumnName { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// One page of a check list: the totals of the page's checks and the number of checks in the whole list.
    /// </summary>
    public class CheckTotalListContext
    {
        public int TotalCheckCount { get; set; }
        public List<CGwCheckTotal> vCheckTotals { get; set; } = new List<CGwCheckTotal>();
    }

    /// <summary>
    /// How a check is written when posted.
    /// </summary>
    public class PostSaleWriteCheckParameters
    {
        public JournalFormatter Journal { get; set; }
        public bool AppendDetail { get; set; }
        public bool NoSales { get; set; }
        public bool KeepCheckOpen { get; set; }
        public bool SplitCheckOperation { get; set; }
        public List<CGwMenuItem> ListMi { get; set; }
        public List<CGwServiceCharge> ListSvcChg { get; set; }
    }

    public class PostTransactionResult
    {
        public PostTransactionResult(PosCoreResult result)
        {
            Result = result;
        }

        public PosCoreResult Result { get; private set; }

        public bool IsFailed
        {
            get { return Result == null || Result.IsFailed; }
        }
    }

    public static class PostSaleTotals
    {
        /// <summary>
        /// The server's time: this workstation is its own server here.
        /// </summary>
        public static DateTime ServerDateTime
        {
            get { return DateTime.Now; }
        }

        // Always valid: this workstation is its own server, so its clock is the server's time.
        public static bool IsWorkstationTimeValid
        {
            get { return true; }
        }

        /// <summary>
        /// The posting form of a menu item.
        /// </summary>
        public static CGwMenuItem GetPostableMenuItemTotal(DbMenuItemDetail item, object parent, bool postVatNet)
        {
            // Empty: src reads and sets no field of CGwMenuItem (the list only rides along to PostSaleWriteCheck as ListMi), the check
            // is posted whole with its lines, and no inclusive tax is configured for an item's inclusive taxes to change.
            return new CGwMenuItem();
        }
    }

    /// <summary>
    /// Posts checks and totals. Each check written goes to the check and posting service, which keeps it by its guid
    /// (and gives it its number); it can be read back from there by guid, number or table. Every posting is also
    /// written to the posting log.
    /// </summary>
    public static class PostTotals
    {
        private static readonly object sLock = new object();
        private static readonly HashSet<string> sOpenOnSystem = new HashSet<string>();
        private static readonly HashSet<string> sBatched = new HashSet<string>();
        private static readonly Dictionary<string, long> sEventDefDtl = new Dictionary<string, long>();

        /// <summary>
        /// The group event detail the check of the guid was posted under (0: none or not posted from here).
        /// </summary>
        internal static long PostedEventDefDtl(string guid)
        {
            long dtl;
            lock (sLock)
            {
                return sEventDefDtl.TryGetValue(CheckKey(guid), out dtl) ? dtl : 0;
            }
        }

        /// <summary>
        /// How a check's lines are written with the posted check: each line with its kind, and once (a discount's
        /// allocations and a line's extension data name lines of the check); a line's parent and the parent's lists of
        /// its children are left out and made again from the detail links when read.
        /// </summary>
        private static readonly JsonSerializerSettings sLinesSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ContractResolver = new LinesContractResolver(),
        };

        private class LinesContractResolver : DefaultContractResolver
        {
            private static readonly string[] sLinks = { "Parent", "Condiments", "ComboSides", "Fees", "ReferenceEntries" };

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= typeof(CheckDetailItem).IsAssignableFrom(member.DeclaringType) && sLinks.Contains(member.Name);
                return property;
            }
        }

        /// <summary>
        /// The lines the service keeps with the posted check of the guid (for its pickup), a copy of their own; null when
        /// none were posted.
        /// </summary>
        internal static global::Elmetor.PosCore.Checks.CheckDetail PostedLines(string guid)
        {
            CGwCheck posted = FindPostedCheck(guid);
            if (posted == null || posted.lines == null)
            {
                return null;
            }
            global::Elmetor.PosCore.Checks.CheckDetail lines = JsonConvert.DeserializeObject<global::Elmetor.PosCore.Checks.CheckDetail>(posted.lines, sLinesSettings);
            foreach (CheckDetailItem item in lines.Items.Where(i => i.ParentDetailLink != 0).ToList())
            {
                item.Parent = lines.GetItemFromDetailLink(item.ParentDetailLink);
            }
            lines.InitializeNextItemIdAndComboMealNum();
            return lines;
        }

        /// <summary>
        /// The key a check is kept by: its guid in the one textual form.
        /// </summary>
        public static string CheckKey(string guid)
        {
            Guid g;
            return global::System.Guid.TryParse(guid ?? string.Empty, out g) ? g.ToString("D") : (guid ?? string.Empty);
        }

        /// <summary>
        /// The posting form of a check: its header, totals and lines.
        /// </summary>
        private static CGwCheck ToPosted(GuestCheck check)
        {
            CGwCheck posted = new CGwCheck();
            CGwCheckTotal t = posted.total;
            Guid g;
            if (global::System.Guid.TryParse(check.Guid ?? string.Empty, out g))
            {
                t.Guid = new global::Elmetor.LES.EGateway.CGwDruid(g);
            }
            t.CheckNumber = check.CheckNumber;
            t.AlternateID = check.AlternateId;
            if (check.Status != null)
            {
                t.Status = check.Status;
            }
            if (check.Training)
            {
                // A check of an employee in training is posted as a training check (its training status bit).
                int index = (global::Elmetor.PosCore.Checks.CheckStatusBit.training - 1) / 8;
                byte[] status = (byte[])(t.Status ?? new byte[0]).Clone();
                if (status.Length <= index)
                {
                    Array.Resize(ref status, index + 1);
                }
                status[index] |= (byte)(1 << ((global::Elmetor.PosCore.Checks.CheckStatusBit.training - 1) % 8));
                t.Status = status;
            }
            t.RevCtrDbId = check.RevenueCenterID;
            t.WorkstationID = check.CurrentWorkstationId;
            t.LastWorkstationID = check.LastWorkstationID;
            t.EmployeeID = check.EmployeeID;
            t.TransferToEmployeeID = check.TransferToEmployeeId;
            t.DeliveryEmployeeID = check.DeliveryEmployeeID;
            t.OrderTypeID = check.OrderTypeID;
            t.ServingPeriodID = (int)check.PostingServingPeriodID;
            t.DiningTableID = check.DiningTableID;
            t.GroupNum = check.GroupNum;
            t.Covers = check.Covers;
            t.TeamID = check.TeamObjectNum;
            t.RoundNumber = check.RoundNumber;
            t.SubTotal = check.Subtotal;
            t.ServiceCharge = check.AutoServiceChargeTtl;
            t.Tax = check.Tax;
            t.Due = check.TotalDue;
            t.Payment = check.Payment;
            t.PendingAutoDiscount = check.PendingAutoDiscount;
            t.AutomaticDiscountsDisabled = check.AutomaticDiscountsDisabled;
            t.ChkVip = check.ChkVip;
            t.IsClosedCheckVoid = check.ClosedCheckVoid;
            t.VoidedCheck = check.VoidedCheck;
            t.AddedToCheckNum = check.AddedToCheckNum;
            t.AddedToRevCtrID = check.AddedToRevCtrID;
            t.ReopenedToCheckNum = check.ReopenedToCheckNum;
            t.CheckOpenTime = check.CheckOpenTime;
            t.CheckCloseTime = check.CheckCloseTime;
            t.FirstPrintTime = check.FirstPrintTime;
            t.PrintCount = check.PrintCount;
            t.FireTime = check.TimeToFire;
            t.OrderStatusID = check.OrderStatusID;
            t.OrderMethodObjNum = check.OrderMethod != null ? check.OrderMethod.ObjectNumber : 0;
            t.IntendedPaymentMethod = (int)check.IntendedPaymentMethod;
            t.CustomerInformation = check.CustomerDetails != null ? global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(check.CustomerDetails) : null;
            t.RequestedPickupDateTime = check.RequestedPickupDateTime;
            t.QuotedPickupDateTime = check.QuotedPickupDateTime;
            t.PickupQuoteTime = check.PickupQuoteTime;
            t.RequestedDeliveryDateTime = check.RequestedDeliveryDateTime;
            t.QuotedDeliveryDateTime = check.QuotedDeliveryDateTime;
            t.DeliveryQuoteTime = check.DeliveryQuoteTime;
            t.OrderConfirmedDateTime = check.OrderConfirmedDateTime;
            posted.rvcDbId = t.RevCtrDbId;
            posted.workstationDbId = t.WorkstationID;
            posted.lines = check.Detail != null ? JsonConvert.SerializeObject(check.Detail, sLinesSettings) : null;
            return posted;
        }

        /// <summary>
        /// Posts the check (its posting form, else the one given) to the check and posting service; the guid and
        /// number the service gave a new check are taken back into the check.
        /// </summary>
        /// <summary>Writes the check (its header and totals) to the check and posting service.</summary>
        internal static PosCoreResult WriteCheck(GuestCheck check)
        {
            return Keep("Write", check, null);
        }

        /// <summary>
        /// While the check and posting service is unreachable the check is kept on this workstation (to be posted when
        /// the service is reached again), once the offline information given, if any, agrees to go on offline.
        /// </summary>
        private static PosCoreResult Keep(string what, GuestCheck check, CGwCheck posted, object offlineInfo = null)
        {
            CGwCheck toPost = check != null ? ToPosted(check) : posted;
            if (toPost != null && !PostingInterface.ServiceReachable)
            {
                IAppOfflineInfo appOfflineInfo = offlineInfo as IAppOfflineInfo;
                PosCoreResult failed = PosCoreResult.ErcToResult(global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_CONNECTION_FAILED);
                PosCoreResult newResult;
                // The message type is not among the gateway's listed ones; the default stands for it.
                if (appOfflineInfo != null && appOfflineInfo.ReturnAfterRemoteFailure(false, default(global::Elmetor.LES.EGateway.EMsgTypes), failed, null, out newResult))
                {
                    Log(what + " check " + toPost.total.CheckNumber + " not posted: service unreachable");
                    return newResult;
                }
                PostingInterface.KeepOffline(toPost);
                what += " (kept offline)";
            }
            else if (toPost != null)
            {
                CheckAndPostingService.PostCheck(toPost);
            }
            if (toPost != null)
            {
                if (check != null)
                {
                    check.Guid = toPost.total.Guid.ToGuid().ToString("D");
                    check.CheckNumber = toPost.total.CheckNumber;
                    lock (sLock)
                    {
                        sEventDefDtl[CheckKey(check.Guid)] = check.EventDefDtlID;
                    }
                    if (check.Detail != null)
                    {
                        // The deposits on the check are posted with it, under its number.
                        List<CGwDepositInfo> deposits = check.Detail.GetDepositList().Where(d => !d.LineNumVoid && d.Data != null).Select(d => d.Data).ToList();
                        foreach (CGwDepositInfo deposit in deposits)
                        {
                            deposit.mCheckNumber = check.CheckNumber;
                            deposit.mCheckGuid = check.Guid;
                        }
                        CheckAndPostingService.PostDeposits(deposits);
                    }
                }
            }
            Log(what + (toPost != null ? " check " + toPost.total.CheckNumber + " " + toPost.total.Guid : string.Empty));
            return PosCoreResult.Success;
        }

        private static void Log(string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " [posting] " + text;
            Console.WriteLine(line);
            try
            {
                File.AppendAllText(PostingInterface.PostingLogFile, line + global::System.Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }

        private static long ToLong(object value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value is Key.IDbKey)
            {
                return ((Key.IDbKey)value).Value;
            }
            if (value is IConvertible)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            long parsed;
            return long.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
        }

        /// <summary>
        /// A check posted to the service, by its guid; null when there is none.
        /// </summary>
        public static CGwCheck FindPostedCheck(string guid)
        {
            Guid g;
            if (!global::System.Guid.TryParse(guid ?? string.Empty, out g))
            {
                return null;
            }
            return CheckAndPostingService.ReadCheck(new global::Elmetor.LES.EGateway.CGwDruid(g));
        }

        public static PosCoreResult PostSaleWriteCheck(object offlineInfo, DataStoreClient dataStore, TransactionState state, GuestCheck check, JournalFormatter journal)
        {
            PostCashToTill(check, state);
            if (check != null && check.IsWasteActive && check.CheckCloseTime == DateTime.MinValue)
            {
                // A waste check takes no payment: it closes once posted (its service total or print).
                check.SetClosedTimeNow();
            }
            return Keep("PostSaleWriteCheck", check, null, offlineInfo);
        }

        /// <summary>
        /// The cash tenders of the check go to its server bank (a check that follows the guest: the one of the operator
        /// closing it), else to the till on the drawer they were taken at (the cash management service keeps the
        /// sessions); a training check moves no cash.
        /// </summary>
        private static void PostCashToTill(GuestCheck check, TransactionState state)
        {
            if (check == null || check.Detail == null || check.Training)
            {
                return;
            }
            // Cash is the tenders with a cash management item, less the change given back (negative tender lines).
            foreach (IGrouping<int, DbTenderMediaDetail> drawer in check.Detail.Items.OfType<DbTenderMediaDetail>()
                .Where(t => !t.Void && (t.AffectsCashManagement || t.CmItemId.Valid || t.Total < 0)).GroupBy(t => t.DrawerNumber))
            {
                PostCash(check, state, drawer.Key, drawer.Sum(t => t.Total));
            }
        }

        /// <summary>
        /// Cash of the check taken at a drawer goes to its server bank (a check that follows the guest: the one of the
        /// operator closing it), else to the till on the drawer.
        /// </summary>
        private static void PostCash(GuestCheck check, TransactionState state, int drawer, decimal amount)
        {
            CashManagementService.PostSale(check.LastWorkstationID, drawer, amount, check.ServerBankReceptacleGuid,
                check.AccountingMethod == CMAccountingMethod.FollowGuest && state != null && state.EmployeeSession != null ? state.EmployeeSession.OperatorId.Value : 0);
        }

        public static PosCoreResult PostSaleWriteCheck(object offlineInfo, DataStoreClient dataStore, TransactionState state, GuestCheck check, PostSaleWriteCheckParameters parameters)
        {
            return Keep("PostSaleWriteCheck" + (parameters != null && parameters.KeepCheckOpen ? " (open)" : string.Empty), check, null, offlineInfo);
        }

        public static PosCoreResult PostCancelOrderAndWriteCheck(object offlineInfo, DataStoreClient dataStore, TransactionState state, GuestCheck check, JournalFormatter journal, decimal total, int decimalPlaces)
        {
            return Keep("PostCancelOrderAndWriteCheck " + total.ToString(CultureInfo.InvariantCulture), check, null);
        }

        public static PosCoreResult PostTransCancelAndWriteCheck(object offlineInfo, TransactionState state, GuestCheck check, JournalFormatter journal, decimal total, int decimalPlaces,
            long reasonId, bool cancelOrder, bool keepOpen)
        {
            return Keep("PostTransCancelAndWriteCheck " + total.ToString(CultureInfo.InvariantCulture), check, null);
        }

        public static PosCoreResult PostNoSaleTotals(GuestCheck check, TransactionState state, JournalFormatter journal, object reason, int drawer, object offlineInfo,
            object icmDetail, object till, string reference)
        {
            // A no sale is no check: its cash management transaction (no amount) goes to the session of the drawer's till.
            CashManagementService.PostTransaction(icmDetail);
            Log("PostNoSaleTotals drawer " + drawer);
            return PosCoreResult.Success;
        }

        /// <summary>
        /// A pickup or loan is no check: the cash a loan puts in the drawer and a pickup takes from it goes to the till (or
        /// server bank: a server banker's, the one the operator opened) the drawer's cash goes to.
        /// </summary>
        public static PosCoreResult PostPickupLoanTotals(GuestCheck check, object offlineInfo, DbTenderMediaDetail tender, DbTenderMedia tenderMedia, JournalFormatter journal, string reference, DbEmployee employee)
        {
            decimal amount = tenderMedia.TendMedType == TenderTypes.Pickup ? -tender.Total : tender.Total;
            if (tenderMedia.AffectsCashManagement && !check.Training)
            {
                PostCash(check, check.TransState, tender.DrawerNumber, amount);
            }
            Log("PostPickupLoanTotals " + tenderMedia.Name + " " + amount.ToString(CultureInfo.InvariantCulture));
            return PosCoreResult.Success;
        }

        public static PosCoreResult PostTransferCheck(CGwCheck posted, GuestCheck check, TransactionState state, object offlineInfo, DataStoreClient dataStore, bool isAddCheck)
        {
            return Keep(isAddCheck ? "PostAddCheck" : "PostTransferCheck", check, posted);
        }

        /// <summary>
        /// Closes the check that was added into another: it is kept closed now, added to that check's number, and is no
        /// longer open on this workstation.
        /// </summary>
        public static PosCoreResult CloseAddFromCheck(CGwCheck posted, GuestCheck check, TransactionState state, object offlineInfo)
        {
            if (posted != null && posted.total != null)
            {
                posted.total.AddedToCheckNum = check != null ? check.CheckNumber : 0;
                posted.total.AddedToRevCtrID = check != null ? check.RevenueCenterID.Value : 0;
                posted.total.CheckCloseTime = DateTime.Now;
                CancelCheckOpenOnSystem(offlineInfo, null, posted, false, null);
            }
            return Keep("CloseAddFromCheck", null, posted);
        }

        public static PosCoreResult PosTipDeclared(object offlineInfo, object tip, PostingInterface posting, bool edit)
        {
            Log("PosTipDeclared" + (edit ? " (edit)" : string.Empty));
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(tip, null));
        }

        public static PosCoreResult CancelCheckOpenOnSystem(object offlineInfo, PostingInterface posting, GuestCheck check, bool force, object workstationId)
        {
            return CancelCheckOpenOnSystem(offlineInfo, posting, check != null ? Convert.ToString(check.Guid) : null, force, workstationId);
        }

        public static PosCoreResult CancelCheckOpenOnSystem(object offlineInfo, PostingInterface posting, CGwCheck check, bool force, object workstationId)
        {
            return CancelCheckOpenOnSystem(offlineInfo, posting, check != null ? CheckKey(Convert.ToString(check.total.Guid)) : null, force, workstationId);
        }

        public static PosCoreResult CancelCheckOpenOnSystem(object offlineInfo, PostingInterface posting, object revenueCenter, string guid, bool force, object workstationId)
        {
            return CancelCheckOpenOnSystem(offlineInfo, posting, guid, force, workstationId);
        }

        private static PosCoreResult CancelCheckOpenOnSystem(object offlineInfo, PostingInterface posting, string guid, bool force, object workstationId)
        {
            lock (sLock)
            {
                if (guid != null)
                {
                    sOpenOnSystem.Remove(guid);
                }
            }
            Log("CancelCheckOpenOnSystem " + guid);
            return PosCoreResult.Success;
        }

        /// <summary>
        /// Marks the check open at this workstation; both workstations given are this one.
        /// </summary>
        public static PosCoreResult GetCheckOpenOnSystemWorkstation(PostingInterface posting, Key.RevCtrID revenueCenter, string guid, bool closedCheckEdit, bool force,
            Key.WorkstationID workstationId, out Key.WorkstationID openOn, out Key.WorkstationID ownedBy)
        {
            lock (sLock)
            {
                sOpenOnSystem.Add(guid);
            }
            openOn = workstationId;
            ownedBy = workstationId;
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The number of checks kept open (not closed) for the employee, revenue center and table.
        /// </summary>
        public static PosCoreResult GetOpenCheckCount(object offlineInfo, PostingInterface posting, object employeeId, object revenueCenter, object diningTableId, out int count)
        {
            CheckListFilter filter = new CheckListFilter();
            filter.mEmployeeDbId = ToLong(employeeId);
            filter.mCurrentEmployee = filter.mEmployeeDbId != 0;
            filter.mRevCtrDbId = (int)ToLong(revenueCenter);
            filter.mTableNumber = (int)ToLong(diningTableId);
            count = CheckAndPostingService.ReadCheckTotals(filter).Count;
            return PosCoreResult.Success;
        }

        public static PosCoreResult CheckBatched(object guid, PostingInterface posting)
        {
            lock (sLock)
            {
                return sBatched.Contains(Convert.ToString(guid)) ? PosCoreResult.Failed : PosCoreResult.Success;
            }
        }

        public static PosCoreResult UpdateBatchForReopenCheck(object guid, PostingInterface posting)
        {
            lock (sLock)
            {
                sBatched.Remove(Convert.ToString(guid));
            }
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The totals of the checks posted to the service that the parameters ask for: the open checks of the revenue
        /// center, table and number, or the closed checks of the last ClosedCheckDays days.
        /// </summary>
        private static List<CGwCheckTotal> ReadTotals(ReadCheckParameters parameters)
        {
            if (parameters == null)
            {
                return CheckAndPostingService.ReadCheckTotals(null);
            }
            int rvc = parameters.RvcDbId;
            if (!parameters.IsOpenCheck)
            {
                return CheckAndPostingService.ReadClosedCheckTotals(rvc, parameters.ClosedCheckDays)
                    .Where(t => (parameters.CheckNumber == 0 || t.CheckNumber == parameters.CheckNumber)
                        && (parameters.IncludeVoidedChecks || !t.VoidedCheck)
                        && (parameters.EndingCheckCloseTime == DateTime.MinValue || t.CheckCloseTime <= parameters.EndingCheckCloseTime))
                    .ToList();
            }
            CheckListFilter filter = new CheckListFilter();
            filter.mRevCtrDbId = rvc;
            filter.mCheckNumber = parameters.CheckNumber;
            filter.mTableNumber = parameters.TableDbId;
            return CheckAndPostingService.ReadCheckTotals(filter);
        }

        public static PosCoreResult GetChecks(object offlineInfo, PostingInterface posting, ReadCheckParameters parameters, out CGwReadCheckTotalsRsp checks, out PosCoreResult result)
        {
            checks = new CGwReadCheckTotalsRsp();
            int count;
            checks.mTotals = SortedPage(parameters, out count).ToArray();
            result = PosCoreResult.Success;
            return result;
        }

        public static PosCoreResult ReadCheckTotals(object offlineInfo, PostingInterface posting, ReadCheckParameters parameters, out List<CGwCheckTotal> totals)
        {
            totals = ReadTotals(parameters);
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The page the parameters ask for (PageNum of ChecksPerPage checks; the last page holds the last ChecksPerPage)
        /// of the check list, and the list's size.
        /// </summary>
        public static PosCoreResult ReadCheckTotals(object offlineInfo, PostingInterface posting, ReadCheckParameters parameters, out CheckTotalListContext totals)
        {
            totals = new CheckTotalListContext();
            int count;
            totals.vCheckTotals = SortedPage(parameters, out count);
            totals.TotalCheckCount = count;
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The page the parameters ask for of the check list in the order asked: by close time for the "CheckClose"
        /// column, else by check number; reversed for a descending sort. Count is the list's size.
        /// </summary>
        private static List<CGwCheckTotal> SortedPage(ReadCheckParameters parameters, out int count)
        {
            List<CGwCheckTotal> all = parameters != null && parameters.SortColumnName == "CheckClose"
                ? ReadTotals(parameters).OrderBy(t => t.CheckCloseTime).ThenBy(t => t.CheckNumber).ToList()
                : ReadTotals(parameters).OrderBy(t => t.CheckNumber).ToList();
            if (parameters != null && parameters.SortDirection == ListSortDirection.Descending)
            {
                all.Reverse();
            }
            count = all.Count;
            int size = parameters != null ? parameters.ChecksPerPage : 0;
            if (size <= 0)
            {
                return all;
            }
            int start = parameters.bLastPage ? Math.Max(0, all.Count - size) : Math.Max(0, parameters.PageNum - 1) * size;
            return all.Skip(start).Take(size).ToList();
        }

        public static PosCoreResult ReadFilteredCheckTotals(object offlineInfo, PostingInterface posting, ReadCheckParameters parameters, CheckFilterParameters filter, out List<CGwCheckTotal> totals)
        {
            totals = ReadTotals(parameters);
            return PosCoreResult.Success;
        }

        public static PosCoreResult ReadLocalCheckSummaries(PostingInterface posting, CGwGetCheckSummaryReq req, out CGwGetCheckSummaryRsp rsp)
        {
            CheckListFilter filter = new CheckListFilter();
            if (req != null)
            {
                filter.mCheckNumber = req.mCheckNumber;
                filter.mCurrentEmployee = req.mCurrentEmployee;
                filter.mEmployeeDbId = req.mEmployeeDbId;
                filter.mNotCurrentEmployee = req.mNotCurrentEmployee;
                filter.mRequestingWsDbId = req.mRequestingWsDbId;
                filter.mRevCtrDbId = req.mRevCtrDbId;
                filter.mTmsEmployeeDbId = req.mTmsEmployeeDbId;
                filter.mUnassignedChecksAllowed = req.mUnassignedChecksAllowed;
                filter.mUsingTeamService = req.mUsingTeamService;
            }
            rsp = new CGwGetCheckSummaryRsp();
            rsp.mSummaries = CheckAndPostingService.ReadCheckSummaries(filter).ToArray();
            return PosCoreResult.Success;
        }

        public static PosCoreResult FindDeposits(CGwFindDepositReq req, CGwFindDepositRsp rsp, TransactionState state, object offlineInfo)
        {
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, rsp));
        }

        public static PosCoreResult AddTableToCheck(object offlineInfo, PostingInterface posting, CGwAddTableToCheckReq req, out CGwAddTableToCheckRsp rsp)
        {
            rsp = new CGwAddTableToCheckRsp();
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, rsp));
        }

        /// <summary>
        /// Changes the header of the check the service keeps under the guid and keeps it again; fails when the service holds no such check.
        /// </summary>
        private static PosCoreResult UpdateHeader(string what, object guid, Action<CGwCheckTotal> change)
        {
            CGwCheck posted = FindPostedCheck(Convert.ToString(guid, CultureInfo.InvariantCulture));
            if (posted == null)
            {
                Log(what + " " + guid + ": no such check");
                return PosCoreResult.Failed;
            }
            change(posted.total);
            // The header goes to the service as a check header update (which keeps the check as changed).
            CGwUpdateCheckHeaderReq req = new CGwUpdateCheckHeaderReq();
            req.mGuid = posted.total.Guid;
            req.mStatus = posted.total.Status;
            req.mUpdateStatus = true;
            req.mWorkstationDbId = posted.total.WorkstationID;
            Log(what + " check " + posted.total.CheckNumber + " " + posted.total.Guid);
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, null));
        }

        /// <summary>The check is transferred: the employee given owns it now.</summary>
        public static PosCoreResult UpdateCheckHeaderOwnerEmployeeId(object offlineInfo, TransactionState state, string guid, long employeeId)
        {
            return UpdateHeader("UpdateCheckHeaderOwnerEmployeeId " + employeeId, guid, t => t.EmployeeID = employeeId);
        }

        /// <summary>The employee the check waits to be transferred to (0: none).</summary>
        public static PosCoreResult UpdateCheckHeaderTransferFlag(object offlineInfo, TransactionState state, string guid, long employeeId)
        {
            return UpdateHeader("UpdateCheckHeaderTransferFlag " + employeeId, guid, t => t.TransferToEmployeeID = employeeId);
        }

        /// <summary>
        /// The check was printed again: its status is kept, and the time of its first print when it has none yet (the header holds no count).
        /// </summary>
        public static PosCoreResult UpdateCheckHeaderPrintedCount(object offlineInfo, PostingInterface posting, TransactionState state, object guid, object printCount, object status)
        {
            return UpdateHeader("UpdateCheckHeaderPrintedCount " + printCount, guid, t =>
            {
                if (status is byte[])
                {
                    // The training status bit the check was posted with stays (the check's own status does not carry it).
                    int index = (global::Elmetor.PosCore.Checks.CheckStatusBit.training - 1) / 8;
                    byte bit = (byte)(1 << ((global::Elmetor.PosCore.Checks.CheckStatusBit.training - 1) % 8));
                    bool training = t.Status != null && t.Status.Length > index && (t.Status[index] & bit) != 0;
                    byte[] kept = (byte[])((byte[])status).Clone();
                    if (training)
                    {
                        if (kept.Length <= index)
                        {
                            Array.Resize(ref kept, index + 1);
                        }
                        kept[index] |= bit;
                    }
                    t.Status = kept;
                }
                t.PrintCount = (int)ToLong(printCount);
                if (ToLong(printCount) > 0 && t.FirstPrintTime == DateTime.MinValue)
                {
                    t.FirstPrintTime = DateTime.Now;
                }
            });
        }

        /// <summary>The check of fromGuid was reopened as the check of toGuid, numbered as given.</summary>
        public static PosCoreResult UpdateCheckHeaderReopenedTo(object offlineInfo, PostingInterface posting, TransactionState state, object fromGuid, object toGuid, object checkNumber)
        {
            return UpdateHeader("UpdateCheckHeaderReopenedTo " + toGuid, fromGuid, t => t.ReopenedToCheckNum = (int)ToLong(checkNumber));
        }
    }
}
