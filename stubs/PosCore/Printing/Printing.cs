// Stand-in for the POS core printing library: print jobs, guest checks, chits and generic prints, order devices
// and the KDS. Print jobs are formatted from what they are given and written to the console and to a text file
// per printer in the Printers folder; order device orders go to the OrderDevices folder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Printing.PosPrinterData;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;

namespace Elmetor.PosCore.Printing
{
    /// <summary>
    /// Something that is printed for: a check session or a print info.
    /// </summary>
    public interface IPrintInfo
    {
        /// <summary>The language the guest check and customer display are shown in (0: the operator's).</summary>
        int GuestCheckAndCustomerDisplayLangId { get; }

        /// <summary>Fills what a print of the check needs to know, in the language given.</summary>
        void InitPrinterDefinitions(PrintDefinitions defs, int langId);

        /// <summary>Adds the extension applications' data to the sorted detail being printed.</summary>
        void AddPrinterExtensibilityData(List<SortedDetailBase> list, DeviceType deviceType, int langId);
    }

    /// <summary>Lets the caller add to the sorted detail of a print.</summary>
    public delegate void DelegateModifyDetailData(List<SortedDetailBase> list, DeviceType deviceType, int langId);

    /// <summary>
    /// The lines of a print job.
    /// </summary>
    public class PrintData
    {
        private readonly List<string> mLines = new List<string>();

        public List<string> Lines
        {
            get { return mLines; }
        }

        /// <summary>
        /// The job as the KDS shows it: its lines, one per line.
        /// </summary>
        public string GenerateFormattedPrintOutputForKDS()
        {
            return string.Join(global::System.Environment.NewLine, mLines);
        }
    }

    /// <summary>
    /// A job for one or more printers.
    /// </summary>
    public class PrintJob
    {
        public PrintJob(int langId, string title)
        {
            LangId = langId;
            Title = title;
            Printers = new List<PrinterInfo>();
            PrintData = new PrintData();
            Guid = System.Guid.NewGuid().ToString();
        }

        public int LangId { get; private set; }
        public string Title { get; private set; }
        public string Guid { get; private set; }
        public string CheckGuid { get; set; }
        public List<PrinterInfo> Printers { get; private set; }
        public PrintData PrintData { get; private set; }
        public DbWorkstation Workstation { get; set; }
        public bool OnlyInitializeInterface { get; set; }
        public bool NonFiscalHeaderAndTrailerAlreadyAdded { get; set; }
        public bool QuebecFiscalDocument { get; set; }
        public int SpecialActivity { get; set; }
    }

    public class PrintJobList
    {
        public PrintJobList()
        {
            Jobs = new List<PrintJob>();
        }

        public List<PrintJob> Jobs { get; private set; }
    }

    /// <summary>
    /// Everything a print of a check needs to know.
    /// </summary>
    public class PrintDefinitions
    {
        public GuestCheck Check { get; set; }
        public DbEmployee Employee { get; set; }
        public DataStoreClient DS { get; set; }
        public DbWorkstation Workstation { get; set; }
        public DbRvcConfiguration RvcConfig { get; set; }
        public DbRevenueCenterDescriptor RvcDesc { get; set; }
        public DbRevenueCenterParameter RvcParm { get; set; }
        public DbPropertyParameter PropertyParameter { get; set; }
        public DbTaxParameters TaxParameters { get; set; }
        public DbCurrencyParameters CurrencyParameters { get; set; }
        public DbCurrency ForeignCurrency { get; set; }
        public int BaseCurrencyDp { get; set; }
        public DateTime TimeUtc { get; set; }
        public int LangId { get; set; }
        public int LocaleId { get; set; }
        public NumberFormatInfo NumberFormatting { get; set; }
        public object AltCheckNumber { get; set; }
        public int DebugQuebecSrm { get; set; }
        public int QuebecSrmCertification { get; set; }
        public string QuebecSrmTestName { get; set; }
        public object ExtensibilityEvent { get; set; }
        public object SimEvent { get; set; }
        public DelegateModifyDetailData ExtensibilityModifyDetailData { get; set; }

        internal PrintJob NewJob(string title)
        {
            PrintJob job = new PrintJob(LangId, title);
            job.Workstation = Workstation;
            if (Check != null)
            {
                job.CheckGuid = Convert.ToString(Check.Guid);
            }
            return job;
        }

        internal void AddCheckLines(PrintJob job)
        {
            if (Check == null)
            {
                return;
            }
            NumberFormatInfo nfi = NumberFormatting ?? NumberFormatInfo.CurrentInfo;
            job.PrintData.Lines.Add("Check " + Check.CheckNumber);
            if (Check.Detail != null)
            {
                foreach (CheckDetailItem item in Check.Detail.Items)
                {
                    DbTenderMediaDetail tender = item as DbTenderMediaDetail;
                    if (tender != null && !tender.CanDisplay && !item.Void && tender.IsChange())
                    {
                        job.PrintData.Lines.Add("Change due " + MathUtils.CurrencyToString(-item.Total, BaseCurrencyDp, nfi));
                    }
                    string name = LineName(item);
                    // As the totals count them: a line voided and its void entry (linked) are left out, a void entered on
                    // its own shows negative.
                    if (item.VoidLink != 0 || item.LineNumVoid || (tender != null && !tender.CanDisplay) || string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    job.PrintData.Lines.Add((item.ParentDetailLink != 0 ? "  " : string.Empty) + (item.SalesCount > 1 ? item.SalesCount + " " : string.Empty)
                        + name + (item.IsInfoType() && item.Total == 0 ? string.Empty : " " + MathUtils.CurrencyToString(item.Total, BaseCurrencyDp, nfi)));
                }
            }
            job.PrintData.Lines.Add("Subtotal " + MathUtils.CurrencyToString(Check.Subtotal, BaseCurrencyDp, nfi));
            job.PrintData.Lines.Add("Tax " + MathUtils.CurrencyToString(Check.Tax, BaseCurrencyDp, nfi));
            job.PrintData.Lines.Add("Total due " + MathUtils.CurrencyToString(Check.TotalDue, BaseCurrencyDp, nfi));
        }

        /// <summary>
        /// What the check shows of the line, in the print language: extension data only where it has a name to
        /// show (not the payment or loyalty data kept with the check), a text line its text, else its name.
        /// </summary>
        private string LineName(CheckDetailItem item)
        {
            DbExtensibilityDataDetail data = item as DbExtensibilityDataDetail;
            if (data != null)
            {
                return data.PrintsOnThisDevice(null) ? data.DisplayName : null;
            }
            DbTextDetail text = item as DbTextDetail;
            if (text != null)
            {
                return text.Text;
            }
            return item.Name != null ? item.Name.GetText(LangId) : null;
        }
    }

    /// <summary>
    /// What a print of a check or chit is made for, with the texts to print it in.
    /// </summary>
    public class PrintInfo : IPrintInfo
    {
        public PrintInfo(TransactionState state, TranslatedText text, int langId, int customerLangId, DataStoreClient dataStore, object printer, object backupPrinter, int options)
        {
            TransState = state;
            Text = text;
            LangId = langId;
            CustomerLangId = customerLangId;
            DataStore = dataStore;
            NumberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
        }

        public TransactionState TransState { get; private set; }
        public TranslatedText Text { get; private set; }
        public int LangId { get; private set; }
        public int CustomerLangId { get; private set; }
        public DataStoreClient DataStore { get; private set; }
        public GuestCheck GuestChk { get; set; }
        public NumberFormatInfo NumberFormat { get; private set; }

        public int GuestCheckAndCustomerDisplayLangId
        {
            get { return CustomerLangId; }
        }

        public void InitPrinterDefinitions(PrintDefinitions defs, int langId)
        {
            defs.Check = GuestChk;
            defs.DS = DataStore;
            defs.LangId = langId;
            defs.NumberFormatting = NumberFormat;
            defs.TimeUtc = DateTime.UtcNow;
            if (TransState != null)
            {
                defs.Employee = TransState.EmployeeSession != null ? TransState.EmployeeSession.Employee : null;
                defs.Workstation = TransState.UwsDef;
                defs.PropertyParameter = TransState.PropertyParm;
                defs.RvcParm = TransState.RvcParm;
                defs.RvcDesc = TransState.RvcDesc;
                defs.RvcConfig = TransState.RvcConfig;
                defs.TaxParameters = TransState.TaxParm;
                defs.CurrencyParameters = TransState.CurrencyParm;
                defs.BaseCurrencyDp = TransState.BaseCurrencyDP;
            }
        }

        /// <summary>
        /// A print made from a print info has no extension application data to add.
        /// </summary>
        public void AddPrinterExtensibilityData(List<SortedDetailBase> list, DeviceType deviceType, int langId)
        {
        }

        /// <summary>
        /// Takes the decimal and thousands separators of the locale into the (writable) number format given.
        /// </summary>
        public static void ReplaceSeparators(NumberFormatInfo nfi, DbLocaleInformation locale)
        {
            if (nfi == null || nfi.IsReadOnly || locale == null)
            {
                return;
            }
            string dec = Convert.ToString(locale.DecimalSeparator);
            string thousands = Convert.ToString(locale.ThousandsSeparator);
            if (!string.IsNullOrEmpty(dec))
            {
                nfi.NumberDecimalSeparator = nfi.CurrencyDecimalSeparator = dec.TrimEnd();
            }
            if (!string.IsNullOrEmpty(thousands))
            {
                nfi.NumberGroupSeparator = nfi.CurrencyGroupSeparator = thousands.TrimEnd();
            }
        }
    }

    /// <summary>
    /// A print of free text lines on a printer (with its backup).
    /// </summary>
    public class PrintGeneric
    {
        private readonly List<DbPrinter> mPrinters = new List<DbPrinter>();
        private readonly PrintJob mJob;
        private readonly StringBuilder mCurrentLine = new StringBuilder();

        public PrintGeneric(DataStoreClient dataStore, DbPrinter printer, DbPrinter backupPrinter, DbWorkstation workstation, int langId, string title)
            : this(printer, backupPrinter, workstation, langId, title)
        {
        }

        public PrintGeneric(DbPrinter printer, DbPrinter backupPrinter, DbWorkstation workstation, int langId, string title)
        {
            if (printer != null)
            {
                mPrinters.Add(printer);
            }
            if (backupPrinter != null)
            {
                mPrinters.Add(backupPrinter);
            }
            mJob = new PrintJob(langId, title);
            mJob.Workstation = workstation;
            foreach (DbPrinter p in mPrinters.Take(1))
            {
                mJob.Printers.Add(new PrinterInfo(p));
            }
            Width = 40;
        }

        /// <summary>
        /// The characters a line holds.
        /// </summary>
        public int Width { get; set; }

        public bool BAddFullCut { get; set; }

        public int NumOfPrinters()
        {
            return mPrinters.Count;
        }

        public void Add(string line, TextAttribute attribute, TextAlignment alignment, TextSize size)
        {
            FlushLine();
            mJob.PrintData.Lines.Add(Align(line ?? string.Empty, alignment, size));
        }

        public void Add(string[] lines, TextAttribute attribute, TextAlignment alignment, TextSize size)
        {
            foreach (string line in lines ?? new string[0])
            {
                Add(line, attribute, alignment, size);
            }
        }

        public void Add(string line)
        {
            Add(line, TextAttribute.Normal, TextAlignment.Left, TextSize.Normal);
        }

        /// <summary>Adds each line of the list (its items as text).</summary>
        public void Add(System.Collections.IList lines, TextAttribute attribute, TextAlignment alignment, TextSize size)
        {
            foreach (object line in lines ?? new object[0])
            {
                Add(Convert.ToString(line, CultureInfo.CurrentCulture), attribute, alignment, size);
            }
        }

        public void Add(string[] lines)
        {
            Add(lines, TextAttribute.Normal, TextAlignment.Left, TextSize.Normal);
        }

        /// <summary>
        /// Adds a character to the current line; a line feed ends the line.
        /// </summary>
        public void Add(bool doubleSize, char ch, TextAttribute attribute, TextAlignment alignment)
        {
            if (ch == '\n')
            {
                FlushLine();
                return;
            }
            if (ch != '\r')
            {
                mCurrentLine.Append(ch);
            }
        }

        public void Add(string line, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAttribute attribute, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAlignment alignment, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextSize size)
        {
            Add(line, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.ToLineAttribute(attribute), global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.ToLineAlignment(alignment), global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.ToLineSize(size));
        }

        public void Add(string[] lines, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAttribute attribute, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAlignment alignment, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextSize size)
        {
            foreach (string line in lines ?? new string[0])
            {
                Add(line, attribute, alignment, size);
            }
        }

        public void Add(bool doubleSize, char ch, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAttribute attribute, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.TextAlignment alignment)
        {
            Add(doubleSize, ch, global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.ToLineAttribute(attribute), global::Elmetor.PosCore.DataStore.DbRecords.PosPrinterData.ToLineAlignment(alignment));
        }

        public void AddBlankLines(int count)
        {
            FlushLine();
            for (int i = 0; i < count; i++)
            {
                mJob.PrintData.Lines.Add(string.Empty);
            }
        }

        public void AddFormFeed()
        {
            FlushLine();
            mJob.PrintData.Lines.Add("\f");
        }

        public void Finish(out PrintJob job)
        {
            FlushLine();
            if (BAddFullCut)
            {
                mJob.PrintData.Lines.Add(new string('-', Width));
            }
            job = mJob;
        }

        private void FlushLine()
        {
            if (mCurrentLine.Length > 0)
            {
                mJob.PrintData.Lines.Add(mCurrentLine.ToString());
                mCurrentLine.Clear();
            }
        }

        private string Align(string line, TextAlignment alignment, TextSize size)
        {
            int width = size == TextSize.Double || size == TextSize.DoubleWidthTall || size == TextSize.DOUBLE_WIDE ? Width / 2 : Width;
            if (line.Length >= width)
            {
                return line;
            }
            if (alignment == TextAlignment.Center || alignment == TextAlignment.Centered)
            {
                return StringUtils.Center(line, width, ' ').TrimEnd();
            }
            if (alignment == TextAlignment.Right)
            {
                return line.PadLeft(width);
            }
            return line;
        }
    }

    /// <summary>
    /// The guest check print of a check.
    /// </summary>
    /// <summary>The weight units a scale weighs in, named as their printed abbreviations.</summary>
    public enum WeightUnitPrintingId
    {
        LBS,
        KG,
        OZ,
    }

    public class PrintGuestCheck
    {
        /// <summary>The printed abbreviation of the property's weight unit.</summary>
        public static WeightUnitPrintingId GetWeightUnitPrintingId(DbPropertyParameter propertyParameter)
        {
            return propertyParameter != null && propertyParameter.General != null ? propertyParameter.General.WeightUnit : WeightUnitPrintingId.LBS;
        }

        private readonly object mParameters;
        private readonly PrintDefinitions mDefinitions;
        private bool mPrintOnDemandForKds;

        public PrintGuestCheck(GuestCheckPrintParameters parameters, PrintDefinitions definitions)
        {
            mParameters = parameters;
            mDefinitions = definitions ?? new PrintDefinitions();
        }

        public void ForcePrintOnDemandForKDSDevice()
        {
            mPrintOnDemandForKds = true;
        }

        public void CreatePrintJob(out PrintJob job, out bool printed, out bool fiscal)
        {
            job = mDefinitions.NewJob("Guest Check");
            mDefinitions.AddCheckLines(job);
            printed = job.PrintData.Lines.Count > 0;
            fiscal = false;
        }

        /// <summary>
        /// A weight with three decimals; the unit's text id name is given back in unitDesc.
        /// </summary>
        public static string FormatWeight(decimal weight, Enum unitId, ref string unitDesc, NumberFormatInfo nfi)
        {
            if (unitId != null)
            {
                unitDesc = PosCoreTransText.Text.GetString(unitId);
            }
            return weight.ToString("0.000", nfi ?? NumberFormatInfo.CurrentInfo);
        }
    }

    public class PrintCustomerGiftReceipt
    {
        private readonly PrintDefinitions mDefinitions;

        public PrintCustomerGiftReceipt(PrintDefinitions definitions)
        {
            mDefinitions = definitions ?? new PrintDefinitions();
        }

        /// <summary>
        /// The check's items without prices.
        /// </summary>
        public void CreatePrintJob(out PrintJob job)
        {
            job = mDefinitions.NewJob("Gift Receipt");
            if (mDefinitions.Check != null && mDefinitions.Check.Detail != null)
            {
                job.PrintData.Lines.Add("Check " + mDefinitions.Check.CheckNumber);
                foreach (CheckDetailItem item in mDefinitions.Check.Detail.Items.Where(i => i.IsMi && !i.Void))
                {
                    job.PrintData.Lines.Add((item.SalesCount > 1 ? item.SalesCount + " " : string.Empty) + item.Name);
                }
            }
        }
    }

    public class PrintClockInChit
    {
        private readonly PrintDefinitions mDefinitions;

        public PrintClockInChit(PrintDefinitions definitions)
        {
            mDefinitions = definitions ?? new PrintDefinitions();
        }

        public void CreatePrintJob(ClockInChitParameters parameters, bool reprint, out PrintJob job)
        {
            job = mDefinitions.NewJob("Clock In");
            job.PrintData.Lines.Add((mDefinitions.Employee != null ? mDefinitions.Employee.FullName + " " : string.Empty) + DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
        }
    }

    public class PrintClockOutChit
    {
        private readonly PrintDefinitions mDefinitions;

        public PrintClockOutChit(PrintDefinitions definitions)
        {
            mDefinitions = definitions ?? new PrintDefinitions();
        }

        public void CreatePrintJob(ClockInChitParameters parameters, ChitExtraData extra, out PrintJob job)
        {
            job = mDefinitions.NewJob("Clock Out");
            job.PrintData.Lines.Add((mDefinitions.Employee != null ? mDefinitions.Employee.FullName + " " : string.Empty) + DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
        }
    }

    /// <summary>
    /// Sends print jobs to their printers: each job is written to the console and to Printers/&lt;printer&gt;.txt.
    /// A job whose printer cannot be written to is a printer failure.
    /// </summary>
    public static class PrintManager
    {
        private const string PrinterFolder = "Printers";
        private static readonly object sLock = new object();
        private static readonly global::System.Collections.Generic.Queue<string> sFailures = new global::System.Collections.Generic.Queue<string>();
        private static readonly Dictionary<string, global::Elmetor.Printing.ESessionStatus> sStatus = new Dictionary<string, global::Elmetor.Printing.ESessionStatus>();

        public static void SubmitUnsupervisedJob(PrintJob job, bool waitForCompletion)
        {
            Print(job);
        }

        public static void SubmitUnsupervisedJob(PrintJob job, bool waitForCompletion, int copies)
        {
            for (int i = 0; i < Math.Max(copies, 1); i++)
            {
                Print(job);
            }
        }

        public static void SubmitUnsupervisedJob(PrintGeneric print, bool waitForCompletion)
        {
            PrintJob job;
            print.Finish(out job);
            Print(job);
        }

        public static void SubmitUnsupervisedJob(PrintGeneric print)
        {
            SubmitUnsupervisedJob(print, false);
        }

        public static void SubmitUnsupervisedJob(PrintJob job)
        {
            Print(job);
        }

        /// <summary>
        /// Prints a report; its HTML form (when there is one) is kept beside the printer's file as Printers/&lt;printer&gt;.html.
        /// </summary>
        public static void SubmitUnsupervisedJob(PrintGeneric print, string htmlOutput, string reportUrl)
        {
            PrintJob job;
            print.Finish(out job);
            Print(job);
            if (!string.IsNullOrEmpty(htmlOutput) && job != null)
            {
                string printer = PrinterName(job.Printers.Count > 0 ? job.Printers[0].Printer : null);
                try
                {
                    Directory.CreateDirectory(PrinterFolder);
                    File.WriteAllText(Path.Combine(PrinterFolder, string.Concat(printer.Split(Path.GetInvalidFileNameChars())) + ".html"), htmlOutput);
                }
                catch (IOException)
                {
                }
            }
        }

        // Nothing to wait for: a job is printed (written out) when it is submitted.
        public static void WaitForPrintJobToComplete(GuestCheckPrintParameters parameters, PrintJob job)
        {
        }

        public static void UpdateJob(object checkSession, object data)
        {
            PrintJob job = data as PrintJob;
            if (job != null)
            {
                Print(job);
            }
        }

        /// <summary>
        /// Jobs are printed when submitted, so none are waiting for the session.
        /// </summary>
        public static void CheckPrintJobs(object checkSession)
        {
        }

        public static bool HavePrinterFailures()
        {
            lock (sLock)
            {
                return sFailures.Count > 0;
            }
        }

        public static ITranslatableString GetNextPrinterFailure()
        {
            lock (sLock)
            {
                return sFailures.Count > 0 ? new FixedString(sFailures.Dequeue()) : null;
            }
        }

        public static global::Elmetor.Printing.ESessionStatus GetPrinterStatus(string jobGuid)
        {
            lock (sLock)
            {
                global::Elmetor.Printing.ESessionStatus status;
                return jobGuid != null && sStatus.TryGetValue(jobGuid, out status) ? status : global::Elmetor.Printing.ESessionStatus.COMPLETED;
            }
        }

        /// <summary>
        /// Checks that the printer can be written to.
        /// </summary>
        public static bool PokePrinter(DbPrinter printer, DbWorkstation workstation)
        {
            return Write(PrinterName(printer), new string[0]);
        }

        /// <summary>
        /// The name of the printer's file: the printer's name, "Default" when there is none.
        /// </summary>
        internal static string PrinterName(DbPrinter printer)
        {
            string name = printer != null && printer.Name != null ? printer.Name.ToString() : null;
            return string.IsNullOrEmpty(name) ? "Default" : name;
        }

        private static void Print(PrintJob job)
        {
            if (job == null)
            {
                return;
            }
            string printer = PrinterName(job.Printers.Count > 0 ? job.Printers[0].Printer : null);
            bool ok = Write(printer, new[] { "==== " + job.Title + " " + DateTime.Now.ToString("g", CultureInfo.CurrentCulture) }.Concat(job.PrintData.Lines).ToArray());
            lock (sLock)
            {
                sStatus[job.Guid] = ok ? global::Elmetor.Printing.ESessionStatus.COMPLETED : global::Elmetor.Printing.ESessionStatus.FAILED_PRINTING;
                if (!ok)
                {
                    sFailures.Enqueue(printer);
                }
            }
        }

        private static bool Write(string printer, string[] lines)
        {
            foreach (string line in lines)
            {
                Console.WriteLine("[printer " + printer + "] " + line);
            }
            try
            {
                Directory.CreateDirectory(PrinterFolder);
                string file = Path.Combine(PrinterFolder, string.Concat((printer ?? "Default").Split(Path.GetInvalidFileNameChars())) + ".txt");
                File.AppendAllLines(file, lines);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        internal static void PrintLines(string printer, IEnumerable<string> lines)
        {
            Write(printer, lines.ToArray());
        }
    }

    /// <summary>
    /// The state of the order devices: a status per job sent, its version raised on each change.
    /// </summary>
    public class OrderDeviceStateList : List<OrderDeviceStatus>
    {
        private readonly object mLock = new object();

        public event EventHandler ListChanged;

        public int Version { get; private set; }

        public object LockObject
        {
            get { return mLock; }
        }

        /// <summary>
        /// Drops the jobs that failed (once their alerts are made).
        /// </summary>
        public void RemoveFailed()
        {
            RemoveAll(s => s.Status == OrderDeviceAlertStatus.Failed);
        }

        internal void Changed()
        {
            Version++;
            EventHandler h = ListChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Sends a check's items to the order devices of its revenue center (kitchen printers, KDS): each order is
    /// written to the console and to OrderDevices/OrderDevice&lt;number&gt;.txt, and its state kept in the state list.
    /// </summary>
    public static class OrderDevicePrinting
    {
        private const string OrderDeviceFolder = "OrderDevices";
        private static readonly OrderDeviceStateList sStateList = new OrderDeviceStateList();

        public static OrderDeviceStateList OrderDeviceStateList
        {
            get { return sStateList; }
        }

        public static void Print(object printFor, object tenderMedia, object domType, object mask, DataStoreClient dataStore)
        {
            Print(printFor, tenderMedia, domType, mask, dataStore, false, false);
        }

        /// <summary>
        /// Sends the items given (the mask), or else the check's menu items not sent yet and not on hold (on an
        /// autofire: held ones too; on a re-fire: the held ones marked to fire now), each with its condiments. Dynamic order mode orders (on the fly,
        /// on next, on tender) go only where the revenue center runs in dynamic order mode.
        /// </summary>
        public static void Print(object printFor, object tenderMedia, object domType, object mask, DataStoreClient dataStore, bool autoFire, bool reFire)
        {
            PrintDefinitions defs = new PrintDefinitions();
            IPrintInfo info = printFor as IPrintInfo;
            if (info != null)
            {
                info.InitPrinterDefinitions(defs, info.GuestCheckAndCustomerDisplayLangId);
            }
            DbOrderDevice.DomType type = domType is DbOrderDevice.DomType ? (DbOrderDevice.DomType)domType : DbOrderDevice.DomType.None;
            bool dom = type == DbOrderDevice.DomType.PrintAndCreateOnTheFlyPrinterOrder || type == DbOrderDevice.DomType.PrintAndCreateOnNextPrinterOrder
                || type == DbOrderDevice.DomType.PrintAndCreateOnTenderPrinterOrder;
            if (dom && (defs.RvcParm == null || defs.RvcParm.General == null || !defs.RvcParm.General.EnableDom))
            {
                return;
            }

            List<DbMenuItemDetail> items = new List<DbMenuItemDetail>();
            System.Collections.IEnumerable masked = mask as System.Collections.IEnumerable;
            if (masked != null)
            {
                items.AddRange(masked.OfType<DbMenuItemDetail>().Where(i => !i.Void));
            }
            else if (defs.Check != null && defs.Check.Detail != null)
            {
                // A condiment goes with the menu item it was ordered on: held, sent or not as that item is (one treated as of
                // a previous round, as a part split off a sent item, was sent). An autofire check fired at its time sends
                // the items held for it (a check with timed-fire items keeps its other held items).
                items.AddRange(defs.Check.Detail.Items.OfType<DbMenuItemDetail>().Where(i => !i.Void && (reFire
                    ? i.GetCondimentOwner().HoldAndFireStatus == global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD_AUTO_FIRE
                    : ((autoFire && defs.Check.WasAutoFireCheck) || (!i.GetCondimentOwner().MiHold && !i.GetCondimentOwner().OnHold)) && !i.GetCondimentOwner().HasFired
                        && !i.GetCondimentOwner().TreatAsPreviousRound)));
            }
            if (items.Count == 0 || dataStore == null)
            {
                return;
            }

            NumberFormatInfo nfi = defs.NumberFormatting ?? NumberFormatInfo.CurrentInfo;
            List<string> lines = new List<string>();
            lines.Add("==== Order " + (defs.Check != null ? "check " + defs.Check.CheckNumber + " " : string.Empty) + (defs.Employee != null ? defs.Employee.FullName + " " : string.Empty)
                + (autoFire ? "(auto fire) " : string.Empty) + (reFire ? "(re-fire) " : string.Empty)
                + (defs.Check != null && defs.Check.TF_RUSH_ORDER ? "RUSH " : string.Empty) + (defs.Check != null && defs.Check.ChkVip ? "VIP " : string.Empty)
                + DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
            foreach (DbMenuItemDetail item in items)
            {
                lines.Add((item.ParentDetailLink != 0 ? "  " : string.Empty) + (item.SalesCount > 1 ? item.SalesCount.ToString(nfi) + " " : string.Empty) + item.Name);
            }

            object rvcId = defs.RvcConfig != null ? (object)defs.RvcConfig.RevCtrID : null;
            DbOrderDevices devices = dataStore.ReadOrderDevices(rvcId);
            string routed = RoutedOrderDevices(dataStore.ReadWorkstationByID(new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID((int)DataStoreClient.GetWorkstationID())));
            foreach (DbOrderDevice device in devices.Values)
            {
                // The workstation's routing groups name the devices its orders go to (by object number); a device whose
                // output is suspended gets nothing, one redirected sends its orders to the device it is redirected to.
                if ((routed != null && (routed.Length < device.ObjectNumber || routed[device.ObjectNumber - 1] != '1'))
                    || (device.TempRedirectActive && device.PmcRedirectOrderDeviceID == 0))
                {
                    continue;
                }
                DbOrderDevice output = device.TempRedirectActive
                    ? devices.Values.FirstOrDefault(d => (int)d.OrderDeviceID == device.PmcRedirectOrderDeviceID) ?? device : device;
                string name = "OrderDevice" + output.ObjectNumber.ToString(CultureInfo.InvariantCulture);
                OrderDeviceStatus status = new OrderDeviceStatus();
                status.Ident = System.Guid.NewGuid();
                status.PrinterDefs = defs;
                status.Items = items.Select(i => new SortedDetailBase { DetailItem = i, Name = new FixedString(Convert.ToString(i.Name)), Count = i.SalesCount }).ToList();
                status.Status = Write(name, lines) ? OrderDeviceAlertStatus.Ok : OrderDeviceAlertStatus.Failed;
                lock (sStateList.LockObject)
                {
                    sStateList.Add(status);
                    sStateList.Changed();
                }
            }
        }

        /// <summary>
        /// The order devices the workstation's routing groups send to: their masks joined ("1" = sends to the device of
        /// that object number); null when the workstation has no routing group (its orders go to every device).
        /// </summary>
        private static string RoutedOrderDevices(DbWorkstation workstation)
        {
            if (workstation == null || workstation.RoutingGroups == null || workstation.RoutingGroups.Count == 0)
            {
                return null;
            }
            int size = workstation.RoutingGroups.Max(g => (g.OrderDeviceBitMask ?? string.Empty).Length);
            return new string(Enumerable.Range(0, size)
                .Select(i => workstation.RoutingGroups.Any(g => g.OrderDeviceBitMask != null && i < g.OrderDeviceBitMask.Length && g.OrderDeviceBitMask[i] == '1') ? '1' : '0').ToArray());
        }

        /// <summary>
        /// Writes the order to the device's file (and the console); false when the file cannot be written.
        /// </summary>
        private static bool Write(string device, List<string> lines)
        {
            foreach (string line in lines)
            {
                Console.WriteLine("[order device " + device + "] " + line);
            }
            try
            {
                Directory.CreateDirectory(OrderDeviceFolder);
                File.AppendAllLines(Path.Combine(OrderDeviceFolder, device + ".txt"), lines);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    public enum KdsRC
    {
        RC_SUCCESS = 0,
        KDS_RC_SUCCESS = 0,
        RC_FAILURE = 1
    }

    public class KdsUpdateActiveControllerReq : SerializeableBase
    {
        public int sVersion = 1;
        public long mKdsControllerID;
        public bool mBackupIsActive;
        public int mServiceIdToNotify;
    }

    public class KdsGetBackupStatusRsp : SerializeableBase
    {
        public KdsRC mKdsRC;
        public bool mBackupIsActive;
    }

    /// <summary>
    /// The KDS dynamic order mode: each step of a check is told to the KDS (written to the console).
    /// </summary>
    public static class KdsDom
    {
        private static void Tell(string what, object session)
        {
            Console.WriteLine("[kds] " + what);
        }

        public static void CheckOpened(object session)
        {
            Tell("CheckOpened", session);
        }

        public static void CheckOrdering(object session)
        {
            Tell("CheckOrdering", session);
        }

        public static void CheckServiced(object session)
        {
            Tell("CheckServiced", session);
        }

        public static void CheckClosed(object session)
        {
            Tell("CheckClosed", session);
        }

        public static void CheckCancelled(object session)
        {
            Tell("CheckCancelled", session);
        }

        public static void UpdateCheckImage(object session)
        {
            Tell("UpdateCheckImage", session);
        }

        public static void UpdateOrderStatus(object session)
        {
            Tell("UpdateOrderStatus", session);
        }

        public static void ReloadConfigFile(object session)
        {
            Tell("ReloadConfigFile", session);
        }

        public static void KdsThemeActivated(object session, long themeId)
        {
            Tell("KdsThemeActivated " + themeId, session);
        }
    }

    /// <summary>
    /// The link to a KDS controller service: the controller and its backup answer here, keeping whether the backup is
    /// the active one. A status query (message 0, no payload) is answered with it; an update (message 1,
    /// KdsUpdateActiveControllerReq) sets it.
    /// </summary>
    public class KdsMessaging
    {
        private const int GetBackupStatus = 0;
        private const int UpdateBackupStatus = 1;
        private static int sNextOrderId = 1;
        private static bool sBackupIsActive;
        private readonly string mUrl;

        private KdsMessaging(string url)
        {
            mUrl = url;
        }

        public static KdsMessaging GetClient(string url)
        {
            return new KdsMessaging(url);
        }

        public global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC SendSyncRequest(NetDatagram request, out NetDatagram response)
        {
            Console.WriteLine("[kds] request to " + mUrl);
            response = null;
            byte[] answer;
            if (request.mMsgType == GetBackupStatus)
            {
                answer = Serialized(new KdsGetBackupStatusRsp { mKdsRC = KdsRC.KDS_RC_SUCCESS, mBackupIsActive = sBackupIsActive });
            }
            else if (request.mMsgType == UpdateBackupStatus)
            {
                var update = new KdsUpdateActiveControllerReq();
                update.Deserialize(new MemoryStream(request.mData, request.mOffset, request.mLength));
                sBackupIsActive = update.mBackupIsActive;
                Console.WriteLine("[kds] controller " + update.mKdsControllerID + (sBackupIsActive ? " backup active" : " primary active"));
                answer = new byte[0];
            }
            else
            {
                return global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }
            response = new NetDatagram(request.mMsgType, request.mTarget, request.mServiceClass, answer, 0, answer.Length);
            return global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK;
        }

        private static byte[] Serialized(SerializeableBase message)
        {
            using (var stream = new MemoryStream())
            {
                message.Serialize(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A response missing makes a failed call fail.
        /// </summary>
        public static global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC CheckResponse(global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc, NetDatagram request, NetDatagram response)
        {
            return rc;
        }

        /// <summary>
        /// Numbers the check's KDS order.
        /// </summary>
        public static int GetKdsOrderId(object checkSession)
        {
            return System.Threading.Interlocked.Increment(ref sNextOrderId);
        }
    }

    /// <summary>
    /// The cash management header of a receptacle print.
    /// </summary>
    public class ECMHeaderData
    {
        public object SessionID { get; set; }
        public ITranslatableString ReceptacleName { get; set; }
        public object Employee { get; set; }
        public string Reference { get; set; }
        public DateTime LocalPrintTime { get; set; }
        public object ClassName { get; set; }
        public object ChangeOrderID { get; set; }
    }

    public class ReceptacleStatusSummaryValue
    {
        public ReceptacleStatusSummaryValue(long id, string name, string value, bool isTotal)
        {
            Id = id;
            Name = name;
            Value = value;
            IsTotal = isTotal;
        }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public string Value { get; private set; }
        public bool IsTotal { get; private set; }
    }

    public class ReceptacleStatusSummary
    {
        public ReceptacleStatusSummary(string title, int classId, List<ReceptacleStatusSummaryValue> values)
        {
            Title = title;
            ClassId = classId;
            Values = values ?? new List<ReceptacleStatusSummaryValue>();
        }

        public string Title { get; private set; }
        public int ClassId { get; private set; }
        public List<ReceptacleStatusSummaryValue> Values { get; private set; }
    }

    public class ReceptacleStatusData
    {
        public ReceptacleStatusData(object receptacle, DateTime time, decimal amount)
        {
            Receptacle = receptacle;
            Time = time;
            Amount = amount;
            ReceptacleSummaryList = new List<ReceptacleStatusSummary>();
        }

        public object Receptacle { get; private set; }
        public DateTime Time { get; private set; }
        public decimal Amount { get; private set; }
        public List<DbCmItem> ClassList { get; set; }
        public List<ReceptacleStatusSummary> ReceptacleSummaryList { get; private set; }
    }

    /// <summary>
    /// Prints a receptacle's status: the header, then each summary with its values.
    /// </summary>
    public static class ReceptacleStatusPrinting
    {
        /// <summary>Prints the receptacle status chit for the check session given (on the chit printer).</summary>
        public static void Print(IPrintInfo printInfo, ECMHeaderData header, ReceptacleStatusData data)
        {
            List<string> lines = new List<string>();
            if (header != null)
            {
                lines.Add((header.ReceptacleName != null ? header.ReceptacleName.Translate() : string.Empty) + " " + header.Reference + " " + header.LocalPrintTime.ToString("g", CultureInfo.CurrentCulture));
            }
            if (data != null)
            {
                lines.Add(data.Amount.ToString("0.00", CultureInfo.CurrentCulture));
                foreach (ReceptacleStatusSummary s in data.ReceptacleSummaryList)
                {
                    lines.Add(s.Title);
                    lines.AddRange(s.Values.Select(v => "  " + v.Name + " " + v.Value));
                }
            }
            PrintManager.PrintLines("Chit", lines);
        }

        public static void Print(DbPrinter printer, ECMHeaderData header, ReceptacleStatusData data)
        {
            List<string> lines = new List<string>();
            if (header != null)
            {
                lines.Add((header.ReceptacleName != null ? header.ReceptacleName.Translate() : string.Empty) + " " + header.Reference + " " + header.LocalPrintTime.ToString("g", CultureInfo.CurrentCulture));
            }
            if (data != null)
            {
                lines.Add(data.Amount.ToString("0.00", CultureInfo.CurrentCulture));
                foreach (ReceptacleStatusSummary s in data.ReceptacleSummaryList)
                {
                    lines.Add(s.Title);
                    lines.AddRange(s.Values.Select(v => "  " + v.Name + " " + v.Value));
                }
            }
            PrintManager.PrintLines(PrintManager.PrinterName(printer), lines);
        }
    }
}

namespace Elmetor.PosCore.Printing
{
    /// <summary>Control characters of the printer code page.</summary>
    public static class CodePage
    {
        public const string CR = "\r";
        public const string LF = "\n";
    }

    public static class PrintCommon
    {
        /// <summary>
        /// Whether the detail item is a line of check information (text printed on the check).
        /// </summary>
        public static bool IsCheckInfo(object item)
        {
            return item is DbTextDetail;
        }
    }
}
