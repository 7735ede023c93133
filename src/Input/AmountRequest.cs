/*
 * Defines the data objects for operator input prompts and for the results those prompts produce.
 * Request classes derive from BaseInputRequest, which holds the title, the prompt, the allowed
 * entry devices and the length limits; each subclass adds its own result fields, such as Value,
 * InitialValue or Success. The Init overloads build Title and Prompt in one of three ways: as text
 * translated from a TranslatedText table by enum keys, as a translated format with one argument,
 * or as fixed strings. Response classes derived from InputEntryResponseBase carry one typed
 * payload, fixed in the constructor, together with the method of entry.
 */
using System;

using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Groups the entry options for one prompt: which input devices are accepted, whether typed
    /// text is masked, the title and prompt text, and the length and decimal-separator limits. Its
    /// device flag names are close to those on BaseInputRequest but not identical.
    /// </summary>
    public class RequestEntryParameters
    {
        public RequestEntryType RequestEntryType;
        public bool AllowManualEntry;
        public bool AllowBarCode;
        public bool AllowMagCard;
        public bool AllowElmetorEmployeeCard;
        public bool AllowFingerPrint;
        public bool MaskEntry;
        public string Title;
        public string Prompt;
        public int MaxLength;
        public string DecimalSeparator;
    }

    /// <summary>
    /// Common base for every typed input result. EntryMethod records how the operator supplied the
    /// data, and each subclass adds the payload itself.
    /// </summary>
    public class InputEntryResponseBase
    {
        public ResponseEntryMethod    EntryMethod;
    }

    /// <summary>
    /// Each response class here takes its payload in the constructor and exposes it through a
    /// private setter, so the payload cannot change after construction. EntryMethod, by contrast,
    /// is a public field and can be set afterward.
    /// </summary>
    public class InputResponseNumeric:InputEntryResponseBase
    {
        public InputResponseNumeric(long data)
        {
            Data = data;
        }

        public long Data
        {
            get;
            private set;
        }
    }

    public class InputResponseDecimal:InputEntryResponseBase
    {
        public InputResponseDecimal(decimal data)
        {
            Data = data;
        }

        public decimal Data
        {
            get;
            private set;
        }
    }

    public class InputResponseString:InputEntryResponseBase
    {
        public InputResponseString(string data)
        {
            Data = data;
        }

        public string Data
        {
            get;
            private set;
        }
    }
    
    public class InputResponseFingerPrint : InputEntryResponseBase
    {
        public InputResponseFingerPrint(byte[] data)
        {
            Data = data;
        }

        public byte[] Data
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Holds the three magnetic stripe tracks as separate strings, each stored exactly as passed
    /// in.
    /// </summary>
    public class InputResponseMagCard : InputEntryResponseBase
    {
        public InputResponseMagCard(string track1, string track2, string track3)
        {
            Track1 = track1;
            Track2 = track2;
            Track3 = track3;
        }

        public string Track1
        {
            get;
            private set;
        }

        public string Track2
        {
            get;
            private set;
        }

        public string Track3
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries scanned data in two forms, as text in DataString and as raw bytes in Data, each set
    /// from its own argument with no conversion between them.
    /// </summary>
    public class InputResponseScannerData : InputEntryResponseBase
    {
        public InputResponseScannerData(string dataString, byte[] data)
        {
            Data = data;
            DataString = dataString;
        }

        public string DataString
        {
            get;
            private set;
        }

        public byte[] Data
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Unlike the magnetic card response, an employee card result carries a single number rather
    /// than track strings.
    /// </summary>
    public class InputResponseEmployeeMagCard: InputEntryResponseBase
    {
        public InputResponseEmployeeMagCard(long data)
        {
            Data = data;
        }

        public long Data
        {
            get;
            private set;
        }
    }

    public class KeyboardRequest : BaseInputRequest
    {
        public string Value;
    }

    public class PercentRequest : BaseInputRequest
    {
        public decimal Value;
        public string Text;
        /// <summary>
        /// Nullable, so a prompt can start with no value at all, as distinct from starting at zero.
        /// </summary>
        public decimal? InitialValue;

        /// <summary>
        /// Overrides the virtual string Init, so calls made through a BaseInputRequest reference
        /// also reach this version. It builds the title and prompt as FixedString values with no
        /// translation.
        /// </summary>
        public override void Init(string title, string prompt)
        {
            Title = new FixedString(title);
            Prompt = new FixedString(prompt);
        }
    }

    /// <summary>
    /// Holds numbered choices for a search or selection prompt. Entries is keyed by entry number,
    /// SelectedEntry holds a single pick, and SelectedEntries holds several picks keyed by int.
    /// </summary>
    public class SearchRequest : BaseInputRequest
    {
        public System.Collections.Generic.IDictionary<long, SelectionRequestEntry> Entries;
        public SelectionRequestEntry SelectedEntry;
        public System.Collections.Generic.IDictionary<int, SelectionRequestEntry> SelectedEntries =
            new System.Collections.Generic.Dictionary<int, SelectionRequestEntry>();
        public bool isFilter { get; set; }

        public string ResourceName { get; set; }
        public string TemplateName { get; set; }
        
        public bool IsEnhancedNLU { get; set; }

        /// <summary>
        /// Starts Entries as a new SelectionRequestEntryList, so Add can be called straight away.
        /// </summary>
        public SearchRequest()
        {
            Entries = new SelectionRequestEntryList();
        }

        /// <summary>
        /// Keeps the given dictionary itself rather than a copy, so Add writes into the caller's
        /// collection. Passing null leaves Entries null, and Add then throws.
        /// </summary>
        public SearchRequest(System.Collections.Generic.IDictionary<long, SelectionRequestEntry> entries)
        {
            Entries = entries;
        }

        /// <summary>
        /// Builds one entry and stores it under its number. CompareName is the lower-cased ToString
        /// of the text; for example, Fish Tacos becomes fish tacos. A null text throws before
        /// anything is added. Whether a repeated number is rejected depends on the dictionary held
        /// in Entries.
        /// </summary>
        public void Add(long number, ITranslatableString text, long id, object data)
        {
            SelectionRequestEntry entry = new SelectionRequestEntry();
            entry.Number = number;
            entry.Name = text;
            entry.ID = id;
            entry.Data = data;
            entry.CompareName = text.ToString().ToLower();
            Entries.Add(number, entry);
        }

        /// <summary>
        /// The shorter overloads fill a missing id with 0 and missing data with null.
        /// </summary>
        public void Add(long number, ITranslatableString text, long id)
        {
            Add(number, text, id, null);
        }

        public void Add(long number, ITranslatableString text)
        {
            Add(number, text, 0, null);
        }
    }

    public class SimpleNumericInput : BaseInputRequest
    {
        public string Value;
    }

    public class AlphaRequest : BaseInputRequest
    {
        public string Value;
        public string InitialValue;
        public int BufferLength;
        public bool ResetAfterFirstKey;
    }

    public class FormattedRequest : BaseInputRequest
    {
        public bool IsNoteField;
        public string Value;
        public string InitialValue;
        public string DisplayedFormat;
        public string UIElement;
        public object Data;
    }
    public class DateRequest : BaseInputRequest
    {
        public DateTime Value;
        public DateTime InitialValue;
    }

    public class LargeDateRequest : BaseInputRequest
    {
        public DateTime Value;
        public DateTime InitialValue;
        public bool IsCancelled;
        public System.Collections.IEnumerable Years { get; set; }

    }

    public class PeriodDateRequest : BaseInputRequest
    {
        public DateTime Value;
        public DateTime InitialValue;
        public System.Collections.IEnumerable Months;
        public string CurrentMonth;
        public System.Collections.IEnumerable Dates;
        public int CurrentDate;
        public System.Collections.IEnumerable Years;
        public int CurrentYear;

        /// <summary>
        /// Back-dating is allowed unless a caller turns it off.
        /// </summary>
        public bool AllowBackDate = true;
    }

    public class TimeRequest : BaseInputRequest
    {
        public DateTime Value;
        public DateTime InitialValue;
        public int MinuteInterval;
        public bool Is24HrTimeFmt;
    }

    public class TimeSelectorRequest : BaseInputRequest
    {
        public bool Is24HrTimeFmt { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public string AMPM { get; set; }
        public bool Success { get; set; }
    }

    public class DateTimeRequest : BaseInputRequest
    {
        public bool Is24HrTimeFmt { get; set; }
        /// <summary>
        /// Time entry and the Today and Tomorrow buttons start on, while the ASAP and Now buttons
        /// start off.
        /// </summary>
        public bool TimeEnabled = true;
        public bool ShowTodayButton = true;
        public bool ShowTomorrowButton = true;
        public bool ShowAsapButton;
        public bool ShowNowButton;

        public DateTime Value;
        public short MaxDaysToAutoFire { get; set; }
        public double MinDaysToAutoFire { get; set; }
        public DateTime MaxEndDateTime { get; set; }

        public bool Success { get; set; }
    }

    public class DateTimeRangeRequest : BaseInputRequest
    {
        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public DateTime MinStartDateTime { get; set; }

        public DateTime MaxEndDateTime { get; set; }

        public DateTime SelectedDate { get; set; }

        public System.Collections.IEnumerable Months { get; set; }

        public string CurrentMonth { get; set; }

        public System.Collections.IEnumerable Dates { get; set; }

        public int CurrentDate { get; set; }

        public System.Collections.IEnumerable Years { get; set; }

        public int CurrentYear { get; set; }

        public System.Collections.IEnumerable Hours { get; set; }

        public int CurrentHour { get; set; }

        public System.Collections.IEnumerable Minutes { get; set; }

        public int CurrentMinute { get; set; }

        public bool Success { get; set; }
    }

    public class FireTimeChangeRequest : BaseInputRequest
    {
        public Result Value;
        public bool Success { get; set; }
    }

    public class BaseInputRequestExtensibility : BaseInputRequest
    {
        public MagStripeReaderData MagStripeData;
        public ScannerReaderData ScannerData;
        public FingerPrintData FingerPrintData;
        public ResponseEntryMethod EnteredMethod;
        public string Value;
    }

    public class AlphaRequestExtensibility : BaseInputRequestExtensibility
    {
        public string Value;
        public string InitialValue;
    }

    public class SysKbdRequest : BaseInputRequest
    {
        public string Value;
        public string InitialValue;
    }

    public class EventDateSelectRequest : BaseInputRequest
    {
        public DateTime Value;
        public DateTime InitialValue;
        public bool IsCancelled;
    }

    /// <summary>
    /// Amount prompt whose DecimalPlaces can only be set through its Init overloads. Each overload
    /// sets the title and prompt first and then records the decimal count.
    /// </summary>
    public class AmountRequest : BaseInputRequest
    {
        public decimal Value;
        public decimal? InitialValue;
        public int DecimalPlaces { get; private set; }

        /// <summary>
        /// Uses the inherited Init that translates both title and prompt, then stores the decimal
        /// count.
        /// </summary>
        public void Init(TranslatedText tt, Enum title, Enum prompt, int decimalPlaces)
        {
            Init(tt, title, prompt);
            DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Passes stringEntry to the base overload, which makes it the prompt's format argument.
        /// </summary>
        public void Init(TranslatedText tt, Enum title, Enum prompt, ITranslatableString stringEntry, int decimalPlaces)
        {
            base.Init(tt, title, prompt, stringEntry);
            DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Calls the base string Init directly, so an override of that virtual method in a subclass
        /// would be skipped here.
        /// </summary>
        public void Init(string title, string prompt, int decimalPlaces)
        {
            base.Init(title, prompt);
            DecimalPlaces = decimalPlaces;
        }

    }

    class ChangeDueRequest : BaseInputRequest
    {
        public TransTextString Prompt2;
        public TransTextString Prompt3;
        public TransTextString Prompt4;
        public TransTextString Prompt5;
        public TransTextString Prompt6;
        public TransTextString Prompt7;

        /// <summary>
        /// Sets the title and first prompt through the base Init, then translates the six extra
        /// prompts from the same TranslatedText. The amount properties below are not set here.
        /// </summary>
        public void Init(TranslatedText tt, Enum title, Enum prompt1, Enum prompt2, Enum prompt3, Enum prompt4, 
                         Enum prompt5, Enum prompt6, Enum prompt7, int decimalPlaces)
        {
            Init(tt, title, prompt1);
            Prompt2 = new TransTextString(prompt2, tt);
            Prompt3 = new TransTextString(prompt3, tt);
            Prompt4 = new TransTextString(prompt4, tt);
            Prompt5 = new TransTextString(prompt5, tt);
            Prompt6 = new TransTextString(prompt6, tt);
            Prompt7 = new TransTextString(prompt7, tt);
            DecimalPlaces = decimalPlaces;
        }

        public int DecimalPlaces { get; private set; }
        public decimal TotalDue { get; set; }
        public decimal AmountTendered { get; set; }
        public decimal ChangeDue { get; set; }
        public decimal CheckTotal { get; set; }
        public decimal PreviousPaymentTotal { get; set; }
        public int CashDrawerNumber { get; set; }
        public decimal ChangeDispensedInBills { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal RoundingTotal { get; set; }
    }

    class CustomRequest : BaseInputRequest
    {
        public string ResourceName { get; private set; }
        public object Data { get; private set; }
        public object UIData { get; private set; }
        public string DataPropertyName { get; private set; }
        public string MonitorPropertyName { get; private set; }
        public string Value { get; set; }
        public EventHandler OnAsciiInput;

        /// <summary>
        /// Stores the resource, the two data objects and the monitored property name. A non-empty
        /// dataPropertyName is prefixed with Data., so Total becomes Data.Total. A null or empty
        /// name leaves DataPropertyName unchanged, which is null on a new instance. Title and
        /// prompt are not touched.
        /// </summary>
        public void Init(string resourceName, object uiData, object data, string dataPropertyName, string monitorProperty)
        {
            ResourceName = resourceName;
            Data = data;
            UIData = uiData;

            if (dataPropertyName != null &&
                dataPropertyName.Length > 0)
            {
                DataPropertyName = "Data." + dataPropertyName;
            }

            MonitorPropertyName = monitorProperty;
        }

        /// <summary>
        /// Sets a fixed title and prompt plus the resource and data. UIData and both property names
        /// are left unchanged.
        /// </summary>
        public void Init(string title, string prompt, string resourceName, object data)
        {
            base.Init(title, prompt);

            ResourceName = resourceName;
            Data = data;
        }
    }

    /// <summary>
    /// Fields every prompt shares. Manual entry starts enabled, while masking and every reader
    /// device start off until a caller or subclass turns them on.
    /// </summary>
    public class BaseInputRequest
    {
        public ITranslatableString Title;
        public ITranslatableString Prompt;
        public bool IsPassword;
        public bool AllowMagCard;
        public bool AllowBarcode;
        public bool AllowFingerPrintReader;
        public bool AllowElmetorEmployeeCard;
        public bool AllowManualEntry = true;
        public int MaxLength;
        public string DecimalSeparator;

        /// <summary>
        /// Sets only the title; Prompt keeps whatever value it already had.
        /// </summary>
        public void Init(TranslatedText tt, Enum title)
        {
            Title = new TransTextString(title, tt);
        }

        public void Init(TranslatedText tt, Enum title, Enum prompt)
        {
            Title = new TransTextString(title, tt);
            Prompt = new TransTextString(prompt, tt);
        }

        /// <summary>
        /// Builds the prompt as a formatter with stringEntry as its one argument. The title and the
        /// prompt are both translated through the same TranslatedText.
        /// </summary>
        public void Init(TranslatedText tt, Enum title, Enum prompt, ITranslatableString stringEntry)
        {
            Title = new TransTextString(title, tt);
            Prompt = new TranslatableFormatter(prompt, tt, new object[] { stringEntry });
        }

        /// <summary>
        /// Works like the overload above, but the format argument is itself translated from the
        /// text key before it goes into the formatter.
        /// </summary>
        public void Init(TranslatedText tt, Enum title, Enum prompt, Enum text)
        {
            Title = new TransTextString(title, tt);
            Prompt = new TranslatableFormatter(prompt, tt, new object[] { new TransTextString(text, tt) });
        }

        public virtual void Init(string title, string prompt)
        {
            Title = new FixedString(title);
            Prompt = new FixedString(prompt);
        }
        /// <summary>
        /// Stores already built translatable strings as given, without wrapping them.
        /// </summary>
        public virtual void Init(ITranslatableString title, ITranslatableString prompt)
        {
            Title    = title;
            Prompt   = prompt;
        }
    }
    /// <summary>
    /// Input request for the employee Id number (which may also be the employee
    /// number). Which means that the minimum numeric value is 1 and the maximum
    /// is 9,999,999,999. Magnetic strip cards, fingerprint readers and password
    /// entry are enabled.
    /// </summary>
    class EmployeeIDNumberRequest : NumericRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EmployeeIDNumberRequest()
        {
            Minimum = 1;
            Maximum = 9999999999;
            IsPassword = true;
            AllowMagCard = true;
            AllowFingerPrintReader = true;
        }// EmployeeIDNumberRequest

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assignment">The ID number being used for an assignment
        /// such as server, etc. If so, allow the static ID number 0 (zero) to be
        /// entered.</param>
        public EmployeeIDNumberRequest(bool assignment) : this()
        {
            // Runs after the parameterless constructor through this(), so only the minimum
            // changes. The maximum and the enabled devices stay as set there.
            if (assignment)
            {
                Minimum = 0;
            }// if
        }// EmployeeIDNumberRequest
    }// EmployeeIDNumberRequest
}
